/*
 * Runs the game's start-up, screen switching and saved-configuration handling on top of the
 * AlteredGame loop. Start-up spans several frames: the first Draw shows a loading message, and
 * later Updates add gamer services, show the splash and loading-content screens while the
 * preloaders and queued delegates build the remaining screens and prompts, and then move to the
 * visualizer. After that, each Update asks the current screen for a GravityGameStateSwitch and
 * maps it to a menu overlay on the visualizer, a return to the bare visualizer, or exit, unless a
 * pop-up prompt is visible. Storage is picked through the asynchronous Guide selector, whose
 * callback loads or rebuilds Globals.mGameConfig, and SaveConfig writes it back or asks for a
 * device again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.Sensor;
using Gravity.Visualization.Visualizers;
using Gravity.Screens;
using LorlaRix.GUI;
using Gravity.Game_Objects;
using System.IO.Compression;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using System.Reflection;



namespace Gravity
{
  /// <summary>
  /// Most state here is public or static and is read directly by screens and helpers, so the order
  /// in which the flags below change drives the whole start-up sequence.
  /// </summary>
  public class GravityCore : AlteredGame
  {
    /// <summary>
    /// Screen that Update and Draw forward to. Menus do not replace it; they are attached as the
    /// visualizer's Overlay through SetOverlay.
    /// </summary>
    public Screen mCurrentScreen;

    /// <summary>
    /// Only the splash and loading-content screens are built in LoadContent. All the others, and
    /// the four prompts, stay null until their queued delegate has run.
    /// </summary>
    public SplashScreen mSplashScreen;
    public LoadingContentScreen mLoadingContentScreen;
    public MainMenuScreen mMainMenuScreen;
    public LoadingMediaScreen mLoadingMediaScreen;
    public VisualizerScreen mVisualizerScreen;
    public MediaHelpScreen mMediaHelpScreen;
    public NoMediaFoundScreen mNoMediaFoundScreen;
    public InsufficientPrivilegesScreen mInsufficientPrivilegesScreen;
    public GameNotInControlScreen mGameNotInControlScreen;
    public SelectMediaSourceScreen mSelectMediaSourceScreen;
    public CreditsScreen mCreditsScreen;
    public HowToPlayScreen mHowToPlayScreen;
    public PlayerSelectScreen mPlayerSelectScreen;
    public GameResultsScreen mGameResultsScreen;
    public HighScoresScreen mHighScoresScreen;
    public OptionsScreen mOptionsScreen;
    public SelectDifficultyScreen mSelectDifficultyScreen;
    public AccomplishmentsScreen mAccomplishmentsScreen;

    /// <summary>
    /// Set by the first Draw. Update does nothing until this is true, and LoadContent only runs its
    /// body while it is still false.
    /// </summary>
    public bool bFirstFrameRendered = false;
    public bool bContentLoaded = false;
    /// <summary>
    /// Set in LoadContent and cleared only once the loading-content screen reports that preloading
    /// is done.
    /// </summary>
    public bool bContentPreLoadInProgress = false;
    /// <summary>
    /// True on frames whose elapsed time was replaced by the 17 ms clamp in Update.
    /// </summary>
    public bool bFrameRateRegulated = false;
    /// <summary>
    /// Makes the next full Update stop right after base.Update, so Globals and the screens first
    /// run one frame later.
    /// </summary>
    public bool bLoadingJustFinished = false;

    /// <summary>
    /// Static and set once, when the GamerServicesComponent is added; Guide is not queried before
    /// then.
    /// </summary>
    public static bool bGamerServicesCreated = false;

    /// <summary>
    /// Uses an "as" cast, so it yields null if GameCore.mGame holds some other game type.
    /// </summary>
    public static GravityCore Instance
    {
      get { return GameCore.mGame as GravityCore; }
    }

    /// <summary>
    /// Null until a device is chosen. Update sets it back to null when it sees the device
    /// disconnect.
    /// </summary>
    static public StorageDevice ms_oMainStorageDevice = null;
    /// <summary>
    /// Set when the player declines a device. It stops SaveConfig from prompting and stops Update
    /// from raising the disconnect prompt. PromptForStorageDevice clears it.
    /// </summary>
    static public bool ms_bIgnoreStorageDevice = false;
    /// <summary>
    /// Keeps a second selector from opening while one is still pending; the selection callback
    /// clears it.
    /// </summary>
    static public bool ms_bStorageDeviceSelectionActive = false;

    /// <summary>
    /// Returns false before gamer services exist, otherwise Guide.IsVisible. Any exception is
    /// treated as "visible", which pauses input and triggers a pending save in Update.
    /// </summary>
    public bool IsGuideVisible()
    {
      try
      {
        if (GravityCore.bGamerServicesCreated)
          return Guide.IsVisible;
        else
          return false;
      }
      catch (Exception e)
      {
        //suppress any disposed object exceptions,
        //can't actually get a reference to the exception
        //type AFAIK...
        return true;
      }
    }

    /// <summary>
    /// When true, the selection callback throws away whatever device was chosen and takes the
    /// no-device path.
    /// </summary>
    static public bool ms_bSimulateDeviceNotObtained = false;
    /// <summary>
    /// While this is set and the Guide is visible, Update calls SaveConfig(false), which clears it.
    /// </summary>
    static public bool ms_bSaveNeeded = false;
    static public bool ms_bSimulateInsufficientPrivelges = false;
    /// <summary>
    /// Toggled by F1 in Update; Draw then calls RenderSafeArea.
    /// </summary>
    public bool bShowSafeArea = false;

    /// <summary>
    /// While any of these four is visible, Update stops updating the current screen. All four are
    /// built by the last queued delegates.
    /// </summary>
    public PopUpPrompt mSavePrompt;
    public PopUpPrompt mStorageDeviceLostPrompt;
    public PopUpPrompt mPurchasePrompt;
    public PopUpPrompt mInvalidPurchasePrompt;
    /// <summary>
    /// Filled in a fixed order by the static constructor below.
    /// </summary>
    public static List<BaseContentPreLoader> msPreLoaders = new List<BaseContentPreLoader>();
    public static int msPreloaderIndex = 0;

    /// <summary>
    /// Static field initializers run before the static constructor body, so the preloaders declared
    /// further down are already assigned when they are added here.
    /// </summary>
    static GravityCore()
    {
      msPreLoaders.Add(msTexturePreLoader);
      msPreLoaders.Add(msGUITemplatePreLoader);
      msPreLoaders.Add(msParticleSystemPreLoader);
      msPreLoaders.Add(msFontPreLoader);
      msPreLoaders.Add(msSongPreLoader);
      msPreLoaders.Add(msVideoPreLoader);
      msPreLoaders.Add(msSpriteSheetPreLoader);
      msPreLoaders.Add(msEffectPreLoader);
    }

    /// <summary>
    /// Does nothing if a selector is already pending or the Guide is showing. Otherwise it closes
    /// any menu overlay on the visualizer so it stops taking input, then opens the selector
    /// asynchronously.
    /// </summary>
    public void PromptForStorageDevice()
    {
      if (!ms_bStorageDeviceSelectionActive && !IsGuideVisible())
      {
        if (mCurrentScreen == mVisualizerScreen)
        {
          if (mVisualizerScreen.Overlay != null)
          {
            // The overlay is closed at once and detached before the reference is dropped, so no
            // half-closed menu is left drawing behind the selector.
            mVisualizerScreen.Overlay.CloseInstantly();
            mVisualizerScreen.ParentScreen = null;
            mVisualizerScreen.Overlay.Deactive();
          }
          mVisualizerScreen.Overlay = null;
        }
        // Clearing the ignore flag here means a later disconnect of the newly chosen device will
        // be reported again.
        ms_bIgnoreStorageDevice = false;
        ms_bStorageDeviceSelectionActive = true;
        // Rumble is stopped before the Guide takes over the screen.
        SensorXNAGamePad.ClearVibration();
        // Returns immediately. MainStorageDeviceSelected is the completion callback.
        Guide.BeginShowStorageDeviceSelector(MainStorageDeviceSelected, null);
      }
    }

    /// <summary>
    /// Completion callback for the device selector. It stores the result, warns when there is none,
    /// and when a connected device exists it loads the config or builds a new one.
    /// </summary>
    private void MainStorageDeviceSelected(IAsyncResult result)
    {
      // Null here means the player closed the selector without choosing a device.
      ms_oMainStorageDevice = Guide.EndShowStorageDeviceSelector(result);

      if (ms_bSimulateDeviceNotObtained)
        ms_oMainStorageDevice = null;

      // Update reads this prompt's answer: true sets ms_bIgnoreStorageDevice and ensures a config
      // exists, false opens the selector again.
      if (ms_oMainStorageDevice == null)
        mSavePrompt.Show(Strings.NoStorageDeviceTitle, "\t" + Strings.NoStorageDeviceDesc);




      // A device that is no longer connected is treated like no device: no config is loaded, and
      // the selection flag is still cleared below.
      if (ms_oMainStorageDevice != null && ms_oMainStorageDevice.IsConnected)
      {
        // Only the Build part of the assembly version is compared with the stored mBuildNumber.
        Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
        //load from file
        Globals.mGameConfig = GameConfig.LoadFromFile(ms_oMainStorageDevice, "Gravity", Settings.GameConfigFile);
        // LoadFromFile returning null is taken to mean the game has never saved a config.
        if(Globals.mGameConfig == null)
        {
          //this is the first time the game has run, setup a default config
          Globals.mGameConfig = new GameConfig();
        }
        else if(currentVersion.Build != Globals.mGameConfig.mBuildNumber)
        {
          //the build is out of date, so lets discard most of the config
          //except for the high score and various 'unlockables' we might have
          HighScoresDictionary oldHighScoresDictionary = Globals.mGameConfig.mHighScoresDictionary;
          Globals.mGameConfig = new GameConfig();
          // Example: old and new dictionaries both holding 4 entries keep the old scores; 4 old
          // against 5 new keeps the fresh defaults.
          if (Globals.mGameConfig.mHighScoresDictionary.mHighScoreObjects.Length == oldHighScoresDictionary.mHighScoreObjects.Length)
          {
            //only set the high score dictionary if the new version has the same number
            //of game modes...
            Globals.mGameConfig.mHighScoresDictionary = oldHighScoresDictionary;
          }
        }

        //always update the buildnumber...
        Globals.mGameConfig.mBuildNumber = currentVersion.Build;


        // The saved game-rumble choice is pushed to the gamepad, while UI rumble is switched off
        // after every load whatever was saved.
        SensorXNAGamePad.VibrationEnabled = Globals.mGameConfig.mGameRumbleEnabled;
        Globals.mGameConfig.mUIRumbleEnabled = false;
      }
      // Reached on every path, including no device, so a later PromptForStorageDevice can open the
      // selector again.
      ms_bStorageDeviceSelectionActive = false;
    }



    /// <summary>
    /// Toggled by the button combination on pad two in Update and read by Draw.
    /// </summary>
    static public bool ms_bDrawFPS = false;

    #region Initialization



    /// <summary>
    /// Assigned only by the IrisVersion constructor; the parameterless constructor leaves its
    /// default.
    /// </summary>
    public readonly IrisVersion mVersion;

    public GravityCore(IrisVersion eVersion)
      : this()
    {
      mVersion = eVersion;
    }

    /// <summary>
    /// Builds the per-player arrays, sets up graphics and content, queues the loading steps and
    /// subscribes to sign-in events. Camera, input and Globals set-up wait until Initialize.
    /// </summary>
    public GravityCore()
    {
      // Four slots, one per PlayerIndex value, indexed by casting PlayerIndex to int.
      m_oSignedInGamers = new SignedInGamer[4];
      m_oSignedInProfiles = new GamerProfile[4];

      Label.mOnString = Strings.LabelOn;
      Label.mOffString = Strings.LabelOff;

      Content.RootDirectory = "Content";

      //set up the main display resolution
      GameCore.Initialize(new GraphicsDeviceManager(this), Content, Settings.StartDrawingWidth, Settings.StartDrawingHeight);
      // With a variable time step, Update runs once per frame with the real elapsed time, which is
      // why Update clamps very long frames.
      IsFixedTimeStep = false;
      GameCore.mGraphics.PreferMultiSampling = true;
      GameCore.mGraphics.SynchronizeWithVerticalRetrace = true;

      UseDrawScaling = true;
      // Routes device setup through the PreparingDeviceSettings override below, which sets the
      // multisample count.
      GameCore.mGraphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(PreparingDeviceSettings);

      // Makes GravityCore.Instance resolve to this object.
      GameCore.mGame = this;

      MediaPlayer.Stop();
      ContentPreloading.SetupContentPreload();
      // Only queues the steps. The second step uses GameCore.mLineManager, which is created in
      // Initialize, so none of them may run before Initialize.
      SetupNewObjectDelegateQueue();

      // The handlers keep the two arrays in step with sign-ins, using PlayerIndex as the slot.
      SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
      SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
      for (int nPlayer = 0; nPlayer < 4; nPlayer++)
      {
        m_oSignedInGamers[nPlayer] = null;
        m_oSignedInProfiles[nPlayer] = null;
      }

    }
    public SignedInGamer[] m_oSignedInGamers;
    public GamerProfile[] m_oSignedInProfiles;
    /// <summary>
    /// Stores the gamer at once. The profile arrives later, and the gamer is passed as AsyncState
    /// so the callback can find the slot by its PlayerIndex.
    /// </summary>
    void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
    {
      m_oSignedInGamers[(int)e.Gamer.PlayerIndex] = e.Gamer;
      e.Gamer.BeginGetProfile(delegate(IAsyncResult result)
      {
        m_oSignedInProfiles[(int)((result.AsyncState as SignedInGamer).PlayerIndex)] = (result.AsyncState as SignedInGamer).EndGetProfile(result);
      }, e.Gamer);
    }
    /// <summary>
    /// Clears both slots. The slot stays empty until the next sign-in on that index.
    /// </summary>
    void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
    {
      m_oSignedInGamers[(int)e.Gamer.PlayerIndex] = null;
      m_oSignedInProfiles[(int)e.Gamer.PlayerIndex] = null;
    }

    /// <summary>
    /// Sets a 720-line resolution whose width follows the display's aspect ratio, then builds the
    /// orthographic camera, input sensors and line manager before base.Initialize.
    /// </summary>
    protected override void Initialize()
    {
      // Example: a 16:9 display gives 720 * 1.777... = 1280, and a 4:3 display gives 960; the cast
      // to int drops any fraction.
      int nNativeResolutionWidth = (int)((float)720 * GameCore.GraphicsDevice.DisplayMode.AspectRatio);
      int nNativeResolutionHeight = 720;

      GameCore.SetResolution(nNativeResolutionWidth, nNativeResolutionHeight);
      // The camera is sized from the fixed drawing size that SetResolution has just set.
      GameCore.mCamera = new OrthoCamera(this, GameCore.mFixedDrawingWidth, GameCore.mFixedDrawingHeight);

      this.Components.Add(GameCore.mCamera);

      GameCore.mCamera.Position = new Vector3(0.0f, 0.0f, 100.0f);
      GameCore.mCamera.Rotation = new Vector3(0.0f, -MathHelper.PiOver2, 0.0f);

      (GameCore.mCamera as OrthoCamera).ViewPortZoomFactor = 1.6f;
      (GameCore.mCamera as OrthoCamera).ViewPortXOffset = 0;
      (GameCore.mCamera as OrthoCamera).ViewPortYOffset = 0;

      // The mouse is sized from the preferred back buffer dimensions.
      SensorXNAMouse.Init(GameCore.mGraphics.PreferredBackBufferWidth, GameCore.mGraphics.PreferredBackBufferHeight); //set to window mode
      SensorXNAKeyboard.Init();
      SensorXNAGamePad.Init();
      SensorXNAGamePad.AliasDPadToLeftStick = true;

      // Keyboard and mouse events are passed on only to the current screen; see ProcessKeyboard
      // and ProcessMouse.
      SensorXNAKeyboard.ProcessKeyboardEvent += new KeyboardEventHandler(ProcessKeyboard);
      SensorXNAMouse.ProcessMouseEvent += new MouseEventHandler(ProcessMouse);

      GameCore.mLineManager = new LineManager();
      Globals.Init();
      // Clears which player controls frames, colour selectors and track bars, so any pad can use
      // them at first.
      Frame.ms_eControllingIndex = null;
      ColorSelector.ms_eControllingIndex = null;
      TrackBar.ms_eControllingIndex = null;

      // The XNA base Initialize calls LoadContent, so the first LoadContent runs here, after the
      // camera and line manager exist.
      base.Initialize();
    }

    #endregion

    #region UnInitialization

    /// <summary>
    /// Writes the config when a connected device exists. Otherwise it may open the selector, unless
    /// the player chose to play without a device.
    /// </summary>
    public void SaveConfig(bool bPromptForDeviceIfNeeded)
    {
      // Cleared before anything else, so a save that cannot be written is not retried by Update.
      ms_bSaveNeeded = false;
      if (Globals.mGameConfig != null)
      {
        if (ms_oMainStorageDevice != null && ms_oMainStorageDevice.IsConnected)
        {
          Globals.mGameConfig.SaveToFile(ms_oMainStorageDevice, "Gravity", Settings.GameConfigFile);
        }
        else
        {
          if (bPromptForDeviceIfNeeded && !ms_bIgnoreStorageDevice)
          {
            PromptForStorageDevice();
          }
        }
      }

    }

    /// <summary>
    /// Saves without prompting, stops PointSpriteGrid's background threads, then lets the base
    /// class dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      SaveConfig(false);
      PointSpriteGrid.StopOrphanThreads();

      base.Dispose(disposing);
    }

    #endregion

    protected override void PreparingDeviceSettings(object sender,
      PreparingDeviceSettingsEventArgs e)
    {
      // Asks for 2x multisampling before the base class handles the event.
      e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 2;
      base.PreparingDeviceSettings(sender, e);
    }


    /// <summary>
    /// One preloader per content type, all put into msPreLoaders by the static constructor.
    /// </summary>
    public static ContentPreLoader<Texture2D> msTexturePreLoader = new ContentPreLoader<Texture2D>();
    public static ContentPreLoader<GUITemplate> msGUITemplatePreLoader = new ContentPreLoader<GUITemplate>();
    public static ContentPreLoader<ParticleSystem> msParticleSystemPreLoader = new ContentPreLoader<ParticleSystem>();
    public static ContentPreLoader<SpriteFont> msFontPreLoader = new ContentPreLoader<SpriteFont>();

    public static ContentPreLoader<SpriteSheet> msSpriteSheetPreLoader = new ContentPreLoader<SpriteSheet>();
    public static ContentPreLoader<Effect> msEffectPreLoader = new ContentPreLoader<Effect>();
    public static ContentPreLoader<Song> msSongPreLoader = new ContentPreLoader<Song>();
    public static ContentPreLoader<Video> msVideoPreLoader = new ContentPreLoader<Video>();
    /// <summary>
    /// Body runs only before the first frame has been drawn. It creates the sprite batch, default
    /// font, GUI textures, video player, and the splash and loading-content screens that Update
    /// shows during preloading.
    /// </summary>
    protected override void LoadContent()
    {
      if (!bFirstFrameRendered)
      {
        GameCore.mSpriteBatch = new SpriteBatch(GameCore.GraphicsDevice);
        // Draw's first-frame loading message depends on this font and the sprite batch created
        // above.
        Label.DefaultFont = GameCore.mBasicFont = GameCore.mContent.Load<SpriteFont>("Fonts\\GameFont");

        bContentPreLoadInProgress = true;

        // These two screens must exist before Update starts preloading; all other screens come
        // from the delegate queue.
        mSplashScreen = new SplashScreen(this);
        mLoadingContentScreen = new LoadingContentScreen(this);
        mSplashScreen.LoadContent();
        mLoadingContentScreen.LoadContent();

        base.LoadContent();

        Control.DefaultTexture = GameCore.mContent.Load<Texture2D>("Textures\\1x1white");
        Control.BorderCornerTexture = base.Content.Load<Texture2D>("HUD//Border//BorderCorner");
        Control.BorderHorizSideTexture = base.Content.Load<Texture2D>("HUD//Border//BorderHorizSide");
        Control.BorderVertSideTexture = base.Content.Load<Texture2D>("HUD//Border//BorderVertSide");

        msVideoPlayer = new Microsoft.Xna.Framework.Media.VideoPlayer();

        // Sets the gravity categories particle systems react to by default: the two gravity-well
        // categories joined with a bitwise OR.
        ParticleSystem.DefaultGravityInteractionBits = Globals.GravCat_GravityWell | Globals.GravCat_GravityWellExplosion;
      }
    }

    /// <summary>
    /// Each queued delegate performs one loading step, so heavy loading can be split into small
    /// pieces, taken in first-in, first-out order.
    /// </summary>
    public delegate void NewObjectDelegate();
    public static Queue<NewObjectDelegate> msDelegateQueue = new Queue<NewObjectDelegate>();
    /// <summary>
    /// Enqueues in dependency order: sounds, then global content and line-manager set-up,
    /// accomplishments, every screen, and finally the four prompts.
    /// </summary>
    public void SetupNewObjectDelegateQueue()
    {
      msDelegateQueue.Enqueue(delegate()
      {
        Sounds.Initialize();
      });


      // Requires Initialize to have created GameCore.mLineManager.
      msDelegateQueue.Enqueue(delegate()
      {
        SensorXNAMouse.CursorTexture = GameCore.mContent.Load<Texture2D>("HUD\\vista_cursor2");
        Globals.LoadContent();

        GameCore.mLineManager.Init();
      });

      msDelegateQueue.Enqueue(delegate()
      {
        Accomplishments.LoadContent();
      });

      msDelegateQueue.Enqueue(delegate()
      {
        mMainMenuScreen = new MainMenuScreen(this);
        mMainMenuScreen.LoadContent();
      });

      msDelegateQueue.Enqueue(delegate()
      {
        mLoadingMediaScreen = new LoadingMediaScreen(this);
        mLoadingMediaScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mVisualizerScreen = new VisualizerScreen(this);
        mVisualizerScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mMediaHelpScreen = new MediaHelpScreen(this);
        mMediaHelpScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mSelectMediaSourceScreen = new SelectMediaSourceScreen(this);
        mSelectMediaSourceScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mNoMediaFoundScreen = new NoMediaFoundScreen(this);
        mNoMediaFoundScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mCreditsScreen = new CreditsScreen(this);
        mCreditsScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mHowToPlayScreen = new HowToPlayScreen(this);
        mHowToPlayScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mGameNotInControlScreen = new GameNotInControlScreen(this);
        mGameNotInControlScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mInsufficientPrivilegesScreen = new InsufficientPrivilegesScreen(this);
        mInsufficientPrivilegesScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mPlayerSelectScreen = new PlayerSelectScreen(this);
        mPlayerSelectScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mGameResultsScreen = new GameResultsScreen(this);
        mGameResultsScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mHighScoresScreen = new HighScoresScreen(this);
        mHighScoresScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mOptionsScreen = new OptionsScreen(this);
        mOptionsScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mSelectDifficultyScreen = new SelectDifficultyScreen(this);
        mSelectDifficultyScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mAccomplishmentsScreen = new AccomplishmentsScreen(this);
        mAccomplishmentsScreen.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        // The prompts come last, but Update reads all four on every frame once loading ends, so
        // the queue must be fully run by then.
        mSavePrompt = new PopUpPrompt(500,200);
        mSavePrompt.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mStorageDeviceLostPrompt = new PopUpPrompt(500, 240);
        mStorageDeviceLostPrompt.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mPurchasePrompt = new PopUpPrompt(520, 200);
        mPurchasePrompt.LoadContent();
      });
      msDelegateQueue.Enqueue(delegate()
      {
        mInvalidPurchasePrompt = new PopUpPrompt(385, 200);
        mInvalidPurchasePrompt.LoadContent();
      });
   
    }

     /// <summary>
     /// Created in LoadContent; BeginDraw reads its state every frame.
     /// </summary>
     static public VideoPlayer msVideoPlayer = null;
     static public Texture2D msVideoTexture = null;

    /// <summary>
    /// Unloads everything loaded through GameCore.mContent, then runs the base unload.
    /// </summary>
    protected override void UnloadContent()
    {
      GameCore.mContent.Unload();
      base.UnloadContent();
    }
    private bool bAutoHostStarted = false;
    float fTimeSinceAutoHostStartAttempted = 0;
    public OrthoCamera m_oLineCamera;




    #region Update and Draw

    /// <summary>
    /// Works through start-up in stages, returning early at each: gamer services, splash and
    /// preloading, completion of loading, one skipped frame. Only then does it run the normal loop
    /// of time clamping, audio, prompts and screen state switching.
    /// </summary>
    protected override void Update(GameTime gameTime)
    {
      GameCore.mGameTime = gameTime;

      GameStateSwitch eGameStatus;


      if (bFirstFrameRendered)
      {
        // Gamer services are added on the first Update after the first Draw, and this frame
        // returns at once.
        if (GravityCore.bGamerServicesCreated == false)
        {
          this.Components.Add(new GamerServicesComponent(this));
          GravityCore.bGamerServicesCreated = true;
          return;
        }

        if (bContentPreLoadInProgress)
        {
          //leave some time for the main screen to be rendered once...
          if (mCurrentScreen == null)
          {
            // The splash is opened on the first preload frame, and Update returns so it can be
            // rendered once before any further work.
            SetCurrentScreen(mSplashScreen);
            mCurrentScreen.Open();
          }
          else
          {
            // The splash signals the hand-off by returning LoadingContent.
            eGameStatus = mCurrentScreen.Update(GameCore.mGameTime);
            if (eGameStatus == GravityGameStateSwitch.LoadingContent)
            {
              SetCurrentScreen(mLoadingContentScreen);
            }
            if (mLoadingContentScreen == mCurrentScreen)
            {
              // Preloading counts as finished only when the loading-content screen says so while
              // it is the current screen.
              if (mLoadingContentScreen.bPreloadingDone())
                bContentPreLoadInProgress = false;
            }
          }
          return;
        }

        // Runs once. LoadContent's body is guarded by bFirstFrameRendered, which is already true
        // here.
        if (bContentLoaded == false)
        {
          bContentLoaded = true;
          LoadContent();
          bLoadingJustFinished = true;

          // When the loading-content screen next switches, it asks for the visualizer, which the
          // state switch below makes the current screen.
          mLoadingContentScreen.mNextState = GravityGameStateSwitch.Visualizer;
          return;
        }

        // Frames longer than 499 ms are treated as 17 ms. Example: a 2-second stall gives an
        // ElapsedGameTime of 17 ms, so the simulation does not take one huge step.
        TimeSpan maxFrameRate = new TimeSpan(0, 0, 0, 0, 499);
        if (gameTime.ElapsedGameTime.Ticks > maxFrameRate.Ticks)
        {
          gameTime = new GameTime(gameTime.TotalGameTime, new TimeSpan(0, 0, 0, 0, 17));
          bFrameRateRegulated = true;
        }
        else
        {
          bFrameRateRegulated = false;
        }

        GameCore.mGameTime = gameTime;
        //update our audio engine first
        if (GameCore.mAudioEngine != null)
        {
          GameCore.mAudioEngine.Update();
        }

        // Uses the time the Guide covers the game to write a pending config change.
        if (IsGuideVisible() && ms_bSaveNeeded)
        {
          SaveConfig(false);
        }

        // Updates the registered components, such as the camera and gamer services.
        base.Update(gameTime);

        if (bLoadingJustFinished)
        {
          bLoadingJustFinished = false;
          return;
        }

        Globals.Update(gameTime);

        // Reset every frame; while the Guide is visible, base input updates are switched off.
        Globals.bGuideVisible = false;
        if (GravityCore.bGamerServicesCreated)
        {
          Globals.bGuideVisible = IsGuideVisible();
          UpdateInput = !Globals.bGuideVisible;
        }

        //this is pretty hacky, just package this somewhere up in visualizer screen...
        if (SensorXNAGamePad.IsIndexTwoConnected)
        {
          // Pressing B on pad two while it holds Start, up on the D-pad or full-up left stick, the
          // left shoulder and a fully pulled right trigger toggles the FPS counter.
          if (SensorXNAGamePad.CurrentState[1].Buttons.Start == ButtonState.Pressed)
          {
            if (SensorXNAGamePad.CurrentState[1].DPad.Up == ButtonState.Pressed || SensorXNAGamePad.CurrentState[1].ThumbSticks.Left.Y == 1.0f)
            {
              if (SensorXNAGamePad.CurrentState[1].Buttons.LeftShoulder == ButtonState.Pressed)
              {
                if (SensorXNAGamePad.CurrentState[1].Triggers.Right >= 1.0f)
                {
                  if (SensorXNAGamePad.WasBJustPressed(PlayerIndex.Two))
                  {
                    ms_bDrawFPS = !ms_bDrawFPS;
                  }
                }
              }
            }
          }
        }
        // A storage disconnect is only checked while the visualizer is the current screen and the
        // disconnect prompt is not already up.
        if (mCurrentScreen == mVisualizerScreen)
        {
          if (mStorageDeviceLostPrompt.Visible == false)
          {
            if (ms_bIgnoreStorageDevice == false && GravityCore.ms_oMainStorageDevice != null && !GravityCore.ms_oMainStorageDevice.IsConnected)
            {
              if (mVisualizerScreen.Overlay != null)
              {
                mVisualizerScreen.Overlay.CloseInstantly();
                mVisualizerScreen.ParentScreen = null;
                mVisualizerScreen.Overlay.Deactive();
              }
              mVisualizerScreen.Overlay = null;
              mStorageDeviceLostPrompt.Show("Storage Device Disconnected!", "\tYour selected storage device has been disconnected, any unsaved data you have has been lost.  Would you like to reconnect another storage device?  If only one device is connected, it will choose that device automatically...would you like to reconnect?");
              // Dropping the device stops this check from firing again, and later SaveConfig calls
              // will prompt for a new one.
              GravityCore.ms_oMainStorageDevice = null;
            }
          }
        }


        if (mCurrentScreen != null)
        {
          // Any visible prompt freezes the current screen's logic; the prompts are still updated
          // further down.
          if (mSavePrompt.Visible == false && mStorageDeviceLostPrompt.Visible == false && mPurchasePrompt.Visible == false && mInvalidPurchasePrompt.Visible == false)
          {
            // Each switch value either overlays one screen on the visualizer, returns to the bare
            // visualizer, or exits. None and any unlisted value do nothing.
            eGameStatus = mCurrentScreen.Update(GameCore.mGameTime);

            if (eGameStatus == GravityGameStateSwitch.MainMenu)
            {
              SetOverlay(mVisualizerScreen, mMainMenuScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.LoadingMedia)
            {
              SetOverlay(mVisualizerScreen, mLoadingMediaScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.MediaHelp)
            {
              SetOverlay(mVisualizerScreen, mMediaHelpScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.NoMediaFound)
            {
              SetOverlay(mVisualizerScreen, mNoMediaFoundScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.InsufficientPrivileges)
            {
              SetOverlay(mVisualizerScreen, mInsufficientPrivilegesScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.GameNotInControl)
            {
              SetOverlay(mVisualizerScreen, mGameNotInControlScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.Credits)
            {
              SetOverlay(mVisualizerScreen, mCreditsScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.Controls)
            {
              SetOverlay(mVisualizerScreen, mHowToPlayScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.SelectingMediaSource)
            {
              SetOverlay(mVisualizerScreen, mSelectMediaSourceScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.PlayerSelectScreen)
            {
              SetOverlay(mVisualizerScreen, mPlayerSelectScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.GameResultsScreen)
            {
              SetOverlay(mVisualizerScreen, mGameResultsScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.HighScoresScreen)
            {
              SetOverlay(mVisualizerScreen, mHighScoresScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.OptionsScreen)
            {
              SetOverlay(mVisualizerScreen, mOptionsScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.SelectDifficultyScreen)
            {
              SetOverlay(mVisualizerScreen, mSelectDifficultyScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.AccomplishmentsScreen)
            {
              SetOverlay(mVisualizerScreen, mAccomplishmentsScreen);
            }
            else if (eGameStatus == GravityGameStateSwitch.Visualizer)
            {
              // Going back to the visualizer clears the overlay and menu flag. SoundVolume is then
              // assigned its own value, which only has an effect through its setter, right after
              // bMenuActive changes.
              SetCurrentScreen(mVisualizerScreen);
              if (mVisualizerScreen.Overlay != null)
              {
                mVisualizerScreen.Overlay.Deactive();
              }
              mVisualizerScreen.Overlay = null;
              mMainMenuScreen.ParentScreen = null;
              Globals.bMenuActive = false;
              if (Globals.mGameConfig != null)
                Globals.mGameConfig.SoundVolume = Globals.mGameConfig.SoundVolume;
            }
            else if (eGameStatus == GravityGameStateSwitch.Quit)
            {
              this.Exit();
            }
          }
          else
          {
            // While a prompt is up, a screen in the Overlay state still advances its opening
            // animation.
            if (mCurrentScreen.ScreenState == ScreenState.Overlay)
              mCurrentScreen.UpdateOpening(gameTime);
          }
        }

        // All four prompts are updated every frame, so they can open, animate and close even while
        // the screen is frozen.
        mSavePrompt.Update(gameTime);
        mStorageDeviceLostPrompt.Update(gameTime);
        mPurchasePrompt.Update(gameTime);
        mInvalidPurchasePrompt.Update(gameTime);

        // This else-if chain handles at most one prompt's closing per frame.
        if (mSavePrompt.PromptJustClosed == true)
        {
          mSavePrompt.PromptJustClosed = false;
          if (mSavePrompt.Result == true)
          {
            // Choosing to go on without a device stops future prompts and ensures there is a
            // config to change in memory.
            GravityCore.ms_bIgnoreStorageDevice = true;
            if (Globals.mGameConfig == null)
              Globals.mGameConfig = new GameConfig();

          }
          else
          {
            PromptForStorageDevice();
          }
        }
        else if (mPurchasePrompt.PromptJustClosed == true)
        {
          if (mPurchasePrompt.Result == true)
          {
            // Stays true unless the player who answered the prompt is signed in with purchase
            // permission, in which case the Marketplace opens for that player.
            bool bInvalidSignInCondition = true;
            // PlayerIndex.Four + 1 is 4, so indices 0 to 3 are checked.
            for (int nCounter = 0; nCounter < (int)PlayerIndex.Four + 1; nCounter++)
            {
              PlayerIndex eCurIndex = (PlayerIndex)nCounter;
              if (Gamer.SignedInGamers[eCurIndex] != null)
              {
                if (Gamer.SignedInGamers[eCurIndex].PlayerIndex == mPurchasePrompt.LastInputIndex)
                {
                  if (Gamer.SignedInGamers[eCurIndex].Privileges.AllowPurchaseContent == true)
                  {
                    bInvalidSignInCondition = false;
                    SensorXNAGamePad.ClearVibration();
                    Guide.ShowMarketplace(mPurchasePrompt.LastInputIndex);
                  }
                }
              }
            }
            if(bInvalidSignInCondition == true)
              mInvalidPurchasePrompt.ShowTip(Strings.InvalidPurchaseTitle, "\t" + Strings.InvalidPurchaseDesc, Strings.InvalidPurchasePrompt);
          }
        }
        else if (mStorageDeviceLostPrompt.PromptJustClosed == true)
        {
          //jump to a default visualizer if we're currently using a custom one...

          for (int nCounter = 0; nCounter < mVisualizerScreen.Visualizers.Count; nCounter++)
          {
            // Switches to the first non-custom visualizer, so a custom visualizer is not left
            // running after the device that held it is gone.
            if (mVisualizerScreen.Visualizers[nCounter] is CustomVis == false)//not custom...
            {
              mVisualizerScreen.SetActiveVisualizer(mVisualizerScreen.Visualizers[nCounter]);
              mVisualizerScreen.SetActiveVisualizer(mVisualizerScreen.Visualizers[nCounter]);
              break;
            }
          }

          //clear out all custom visualizers that we installed...
          for (int nCounter = mVisualizerScreen.CustomVisualizers.Count - 1; nCounter >= 0; nCounter--)
          {
            CustomVis cVis = mVisualizerScreen.CustomVisualizers[nCounter];
            // Custom visualizers marked as content visualizers are kept; all others are removed
            // from both lists.
            if (cVis.IsContentVisualizer == false)//not a content visualizer...clear it out...
            {
              mVisualizerScreen.Visualizers.Remove(cVis);
              mVisualizerScreen.CustomVisualizers.Remove(cVis);
            }
          }



          // Yes opens the selector again; no keeps playing and suppresses further disconnect
          // checks.
          if (mStorageDeviceLostPrompt.Result == true)
          {
            PromptForStorageDevice();
          }
          else
          {
            GravityCore.ms_bIgnoreStorageDevice = true;
          }
        }
        if (SensorXNAKeyboard.WasKeyJustPressed(Keys.F1))
        {
          bShowSafeArea = !bShowSafeArea;
        }

        return;
      }
    }


    /// <summary>
    /// While a video is playing, its current frame is copied into msVideoTexture before each draw.
    /// </summary>
    protected override bool BeginDraw()
    {
      if(msVideoPlayer.State == MediaState.Playing)
      {
        msVideoTexture = msVideoPlayer.GetTexture();
      }
      return base.BeginDraw();
    }
    /// <summary>
    /// Dot count and countdown for the animated loading text in Draw.
    /// </summary>
    int nNumDots = 3;
    float fLoadingTimer = .25f;
    int nNumEstimatedXboxGC = 0;
    int nXboxGCThreshold = 100000;
    long nLastXboxMemory = 0;
    /// <summary>
    /// Draws the loading message on the very first frame, then either the current screen or
    /// animated dots until loading is done, and finally the full scene: screen, shockwaves,
    /// prompts, safe area and FPS.
    /// </summary>
    protected override void Draw(GameTime gameTime)
    {
      GameCore.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
      GameCore.mGraphics.GraphicsDevice.Clear(Color.Black);

      if (!bFirstFrameRendered)
      {
        // Setting this lets Update begin start-up on the next frame.
        bFirstFrameRendered = true;
        Vector2 vTextSize;
        //Just draw a message saying loading is in progress, until something is rendered
        GameCore.mGraphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1.0f, 0);

        GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

        vTextSize = GameCore.mBasicFont.MeasureString(Strings.GameLoading + "...");
        GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont, Strings.GameLoading + "...",
                              new Vector2(GameCore.mFixedDrawingWidth / 2 - (int)(vTextSize.X / 2.0f),
                                          GameCore.mFixedDrawingHeight / 2 - (int)(vTextSize.Y / 2.0f)),
                              Color.White);
        GameCore.mSpriteBatch.End();

        base.Draw(gameTime);
        return;
      }

      // Still loading while textures remain queued, gamer services are missing, or the full load
      // has not yet run.
      if (msTexturePreLoader.ContentStack.Count > 0 || GravityCore.bGamerServicesCreated == false || bContentLoaded == false)
      {
        if (mCurrentScreen != null)
        {
          GameCore.mGraphics.GraphicsDevice.Clear(Color.Black);

          mCurrentScreen.BeginRender();
          mCurrentScreen.Render();
          mCurrentScreen.EndRender();

          base.Draw(gameTime);
        }
        else
        {
          //Just draw a message saying loading is in progress
          fLoadingTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
          // Every 0.25 s the count advances 0, 1, 2, 3 and wraps to 0. Adding rather than
          // resetting keeps the leftover time, e.g. a timer at -0.05 becomes 0.20.
          if (fLoadingTimer <= 0)
          {
            fLoadingTimer += .25f;
            nNumDots++;
            if (nNumDots > 3)
              nNumDots = 0;
          }

          string stringToDraw = Strings.GameLoading;
          switch (nNumDots)
          {
            case 1:
              stringToDraw = stringToDraw + ".";
              break;
            case 2:
              stringToDraw = stringToDraw + "..";
              break;
            case 3:
              stringToDraw = stringToDraw + "...";
              break;
            default:
              break;
          }
          GameCore.mGraphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1.0f, 0);

          GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

          // The text is measured with all three dots, so its left edge stays put while the dots
          // change.
          Vector2 vTextSize = GameCore.mBasicFont.MeasureString(Strings.GameLoading + "...");
          GameCore.mSpriteBatch.DrawString(GameCore.mBasicFont, stringToDraw,
                                new Vector2(GameCore.mFixedDrawingWidth / 2 - (int)(vTextSize.X / 2.0f),
                                            GameCore.mFixedDrawingHeight / 2 - (int)(vTextSize.Y / 2.0f)),
                                Color.White);
          GameCore.mSpriteBatch.End();
        }
        return;
      }

      GameCore.mGraphics.GraphicsDevice.Clear(Color.Black);

      // Render counters are reset before the screen draws so they reflect only this frame.
      GameObject.mVerticiesRendered = 0;
      Particle.mParticlesRendered = 0;

      if (mCurrentScreen != null)
      {
        mCurrentScreen.BeginRender();
        mCurrentScreen.Render();
        mCurrentScreen.EndRender();
      }

      // Shockwaves are applied through the visualizer screen's post-process object whenever any
      // exist, whatever the current screen is.
      if (ShockwaveManager.Shockwaves.Count > 0)
        ShockwaveManager.RenderShockwaves(mVisualizerScreen.m_oShockwavePP);

      // Prompts are drawn after the screen and shockwaves so they appear on top.
      mSavePrompt.Draw();
      mStorageDeviceLostPrompt.Draw();
      mPurchasePrompt.Draw();
      mInvalidPurchasePrompt.Draw();

      if (bShowSafeArea)
        RenderSafeArea();


      // The FPS text is drawn at (60, 180): 60 plus this 120 offset.
      float fFPSOffset = 120.0f;
      if (ms_bDrawFPS)
      {
        GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

        UtilityFunctions.DrawShadowedText(new Vector2(60.0f, 60.0f + fFPSOffset), 1.0f, FPS.ToString() + " FPS", GameCore.mBasicFont, TextAlign.Left, Color.Orange);

        GameCore.mSpriteBatch.End();
      }

      GameObject.mVerticiesRendered = 0;
      GameCore.mGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
      base.Draw(gameTime);
    }


    /// <summary>
    /// Ignores a request for the screen that is already current. Otherwise it resets and
    /// deactivates the old screen, then activates and opens the new one.
    /// </summary>
    public void SetCurrentScreen(Screen newScreen)
    {
      if (newScreen == mCurrentScreen)
        return;
      if (mCurrentScreen != null)
      {
        // The old screen's pending switch is cleared, so it does not fire again if that screen
        // becomes current later.
        mCurrentScreen.mNextState = GameStateSwitch.None;
        mCurrentScreen.Deactive();
      }

      mCurrentScreen = newScreen;
      if (mCurrentScreen != null)
      {
        mCurrentScreen.Activate();
        mCurrentScreen.Open();

        if (mCurrentScreen == mVisualizerScreen)
        {
          // On entering the visualizer it is updated and rendered three times at once, using the
          // time stored in GameCore.mGameTime.
          mVisualizerScreen.Update(GameCore.mGameTime);
          mVisualizerScreen.BeginRender();
          mVisualizerScreen.Render();
          mVisualizerScreen.EndRender();

          mVisualizerScreen.Update(GameCore.mGameTime);
          mVisualizerScreen.BeginRender();
          mVisualizerScreen.Render();
          mVisualizerScreen.EndRender();

          mVisualizerScreen.Update(GameCore.mGameTime);
          mVisualizerScreen.BeginRender();
          mVisualizerScreen.Render();
          mVisualizerScreen.EndRender();
        }
      }
    }

    /// <summary>
    /// Replaces topScreen's overlay only if it is different, deactivating the old one and wiring
    /// the parent link before activating and opening the new one. The menu flag and volume refresh
    /// run on every call.
    /// </summary>
    public void SetOverlay(Screen topScreen, Screen newOverlay)
    {
      if (topScreen.Overlay != newOverlay)
      {
        if (topScreen.Overlay != null)
        {
          topScreen.Overlay.Deactive();
        }

        topScreen.Overlay = newOverlay;
        // The parent link is set before Activate and Open run on the new overlay.
        newOverlay.ParentScreen = topScreen;
        topScreen.Overlay.Activate();
        topScreen.Overlay.Open();
      }
      // Marks a menu as active even when the same overlay was requested again.
      Globals.bMenuActive = true;
      if (Globals.mGameConfig != null)
        Globals.mGameConfig.SoundVolume = Globals.mGameConfig.SoundVolume;
    }

    /// <summary>
    /// Mouse events go only to the current screen; with no screen they are dropped.
    /// </summary>
    public void ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
    {
      if (mCurrentScreen != null)
        mCurrentScreen.ProcessMouse(mouseEvent, mouseButton);
    }

    /// <summary>
    /// Keyboard events go only to the current screen; with no screen they are dropped.
    /// </summary>
    public void ProcessKeyboard(KeyboardEvent keyboardEvent, Keys key)
    {
      if (mCurrentScreen != null)
        mCurrentScreen.ProcessKeyboard(keyboardEvent, key);
    }

    #endregion

  }


}
