/*
 * Holds the game's shared static state: world bounds and zoom, gravity source category
 * assignments, loaded textures, effects and fonts, run and pause flags, difficulty, config and
 * high score access, and the named game states and state switches. Init shuffles the gameplay tips
 * into RandomGameplayTips. LoadContent fills the texture, effect, font and color fields from
 * GameCore.mContent, and those fields stay null until it runs. Update counts frames and applies a
 * border mode change that SetBorderMode deferred while a game was running. GetBorderMode reports
 * that pending value first, so the new mode is visible at once.
 */
using System.Collections.Generic;
using System.Linq;

using LorlaRix;
using LorlaRix.GUI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Gravity
{
    public static class Globals
    {
        #region Globals
        public static CollisionGrid2D WorldSpaceCollisionGrid;

        /// <summary>
        /// The world spans -500 to 500 on each axis, a 1000 by 1000 square. RandomWorldLocation
        /// draws its points inside these bounds.
        /// </summary>
        public static readonly Vector2 WorldMin = new Vector2(-500f, -500f),
                                       WorldMax = new Vector2(500f, 500f);
        /// <summary>
        /// Zoom is expected to stay between 0.5 and 2.0, but nothing here clamps CurrentZoom, which
        /// starts at the maximum.
        /// </summary>
        public static readonly float   MinZoom = 0.5f,
                                       MaxZoom = 2.0f;
        public static float            CurrentZoom = MaxZoom;
        public static float            CurrentSpriteScaling = 1.0f;                                       

        /// <summary>
        /// Each player takes two consecutive categories, shockwave first and base well second.
        /// Player N's shockwave is Category(2N-2) and its base well is Category(2N-1), so player 3
        /// gets 4 and 5. Categories 8 to 11 go to sources that belong to no player. These fields
        /// are not readonly.
        /// </summary>
        public static GravitySourceCategory GravCat_Player1Shockwave = GravitySourceCategory.Category0,
                                            GravCat_Player1BaseWell = GravitySourceCategory.Category1,
                                            GravCat_Player2Shockwave = GravitySourceCategory.Category2,
                                            GravCat_Player2BaseWell = GravitySourceCategory.Category3,
                                            GravCat_Player3Shockwave = GravitySourceCategory.Category4,
                                            GravCat_Player3BaseWell = GravitySourceCategory.Category5,
                                            GravCat_Player4Shockwave = GravitySourceCategory.Category6,
                                            GravCat_Player4BaseWell = GravitySourceCategory.Category7,
                                            GravCat_InactiveToken = GravitySourceCategory.Category8,
                                            GravCat_GravityWell = GravitySourceCategory.Category9,
                                            GravCat_GravityWellExplosion = GravitySourceCategory.Category10,
                                            GravCat_TokenExplosionWell = GravitySourceCategory.Category11;

        public static bool UseThreads = true,
                           AdvancedContains = true,
                           FadeSpritesBackToDefaultColor = true;

        public static float NormalSpriteColorFadeSpeed = .35f,
                            CustomSpriteColorFadeSpeed = 2f;

        public static Texture2D mWhiteTexture = null;
        public static Texture2D mButtonATexture = null,
                                mButtonBTexture = null,
                                mButtonXTexture = null,
                                mLeftStickTexture = null;
        
        /// <summary>
        /// There are 16 slots, and LoadContent fills every index from 0 to 15.
        /// </summary>
        public static Texture2D[] mControllerTextures = new Texture2D[16];

        #region Visualizer
        public static Texture2D mLogoTexture = null;
        #endregion Visualizer

        /// <summary>
        /// Starts as None until a state is assigned elsewhere.
        /// </summary>
        public static GameState mCurrentGameState = GameState.None;

        #region Gameplay Tips
        public static string[] GameplayTips = new string[] 
        {
            "Use Boost to collect Tokens faster!", "Use Boost to beat your Opponents to the Tokens!",
            "Use Explosion to push your Opponents into Gravity Wells!", "Use Boost and Explosion together to escape Gravity Wells!",
            "Use Explosion to push Comets into your Opponents!", "Use Explosion to push Gravity Wells away from you!", "Use Explosion to push Comets away from you!",
            "Use Space Voids to separate yourself from Gravity Wells!", "Use Explosion to keep your Opponents away from Tokens!",
            "Use Boost to sneak between Gravity Wells!", "Higher Mass means you get pulled into Gravity Wells easier!", "Press A to toggle showing where your player is!",
            "Bonus Score is awarded for performing various feats!"
         };

        /// <summary>
        /// Capacity is preset to the tip count, and Init fills the list in random order. Init adds
        /// to the list without clearing it, so each call adds every tip again.
        /// </summary>
        public static List<string> RandomGameplayTips = new List<string>(GameplayTips.Length);

        /// <summary>
        /// This is an insertion shuffle. Each tip after the first goes in at a random index from 0
        /// to Count inclusive, since Next(n) returns 0..n-1. For example, tip 1 lands at index 0 or
        /// 1, and tip 2 at index 0, 1 or 2. This produces a random permutation of all the tips.
        /// </summary>
        public static void Init()
        {
            RandomGameplayTips.Add(GameplayTips[0]);
            
            for (int i = 1; i < GameplayTips.Length; i++ )
                RandomGameplayTips.Insert(GameCore.mRandom.Next(RandomGameplayTips.Count + 1), GameplayTips[i]);
        }
        #endregion Gameplay Tips

        /// <summary>
        /// Null until a config is assigned elsewhere. CurrentHighScores, GetHighScores, Update,
        /// GetBorderMode and SetBorderMode each check for null before using it.
        /// </summary>
        public static GameConfig mGameConfig = null;

        public static bool bIsPaused = false,
                           bMenuActive = false,
                           GameStarted = false;

        public static bool bGuideVisible = false;

        /// <summary>
        /// PlayerGravityScalar reads only CurrentDifficulty, never NextDifficulty.
        /// </summary>
        public static Difficulty NextDifficulty = Difficulty.Normal,
                                    CurrentDifficulty = Difficulty.Normal;

        public static float GameTimer = 0f;

        /// <summary>
        /// Returns a multiplier for the current difficulty: Easy 0.75, Normal 1, Hard 1.25 and
        /// Extreme 1.75. NumDifficulties and any other value fall back to 1.
        /// </summary>
        public static float PlayerGravityScalar
        {
            get
            {
                switch (CurrentDifficulty)
                {
                    case Difficulty.Easy:
                        return 0.75f;
                    case Difficulty.Normal:
                        return 1f;
                    case Difficulty.Hard:
                        return 1.25f;
                    case Difficulty.Extreme:
                        return 1.75f;
                    case Difficulty.NumDifficulties:
                    default:
                        return 1f;
                }
            }
        }

        /// <summary>
        /// Each axis is drawn on its own through UtilityFunctions.RandBet, using the world minimum
        /// and maximum for that axis.
        /// </summary>
        public static Vector2 RandomWorldLocation()
        {
            return new Vector2(
                UtilityFunctions.RandBet(WorldMin.X, WorldMax.X),
                UtilityFunctions.RandBet(WorldMin.Y, WorldMax.Y));
        }

        #region Visualizer Properties
        /// <summary>
        /// With no config loaded, every access builds a fresh HighScores instance, so nothing
        /// written to the returned object is kept here.
        /// </summary>
        public static HighScores CurrentHighScores
        {
            get
            {
                if (mGameConfig != null)
                    return mGameConfig.mHighScoresDictionary.CurrentHighScores;
                else
                    return new HighScores();
            }
        }

        /// <summary>
        /// Indexes mHighScoreObjects by the integer value of the difficulty, so the array needs an
        /// entry at that index. With no config loaded, it returns a fresh HighScores instance.
        /// </summary>
        public static HighScores GetHighScores(Difficulty difficulty)
        {
            if (mGameConfig != null)
                return mGameConfig.mHighScoresDictionary.mHighScoreObjects[(int)difficulty];
            else
                return new HighScores();
        }

        public static float fTimeSinceVisualizerChanged = 1f;
        #endregion Visualizer Properties

        #region Ship Manager
        /// <summary>
        /// Both gradient effects and their parameters are set in LoadContent. The parameter handles
        /// are looked up by name once there, so later code can set them without another lookup.
        /// </summary>
        public static Effect mGradientQuadEffect = null;
        public static EffectParameter mGradientColorsParam = null,
                                      mGradientNumColorsParam = null;

        public static Effect mTexturedGradientQuadEffect = null;
        public static EffectParameter mTexturedGradientColorsParam = null,
                                      mTexturedGradientNumColorsParam = null;
        #endregion Ship Manager

        #region Controls Screen
        public static Texture2D mButtonYTexture = null;
        public static Texture2D mLeftShoulderTexture = null;
        public static Texture2D mRightShoulderTexture = null;
        public static Texture2D mLeftTriggerTexture = null;
        public static Texture2D mRightTriggerTexture = null;

        public static PlayerIndex mPlayer1Index = PlayerIndex.One;
        public static PlayerIndex InitialJoinPlayer = PlayerIndex.One;
        #endregion Controls Screen

        #region Image Generator
        public static int mNumCollisionChecks = 0;
        #endregion Image Generator

        #region Fonts
        public static SpriteFont mGameFontBoldItalic = null;
        public static SpriteFont mGameFontTitle = null;
        public static SpriteFont mGameFontTitleLarge = null;
        #endregion Fonts

        #region Init Content
        public static Color mGameTokenColor = new Color(25, 255, 25, 255),
                            mGravityWellColor = new Color(255, 25, 25, 255),
                            mMinPointSpriteColor = new Color(12, 12, 12, 255),
                            mMaxPointSpriteColor = new Color(18, 18, 18, 255);

        /// <summary>
        /// The four slots are filled and adjusted in LoadContent.
        /// </summary>
        public static Color[] PlayerColors = new Color[4];

        /// <summary>
        /// Loads every asset through GameCore.mContent using paths relative to the content root. It
        /// registers three fonts as Label alternate fonts, sets the player colors, and finishes by
        /// loading the widget resources. The fonts are added again on every call.
        /// </summary>
        public static void LoadContent()
        {
            mWhiteTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\1x1white");

            mButtonATexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_a");
            mButtonBTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_b");
            mButtonXTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_x");
            mButtonYTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_y");

            mLeftShoulderTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\bumper_left");
            mRightShoulderTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\bumper_right");
            mLeftTriggerTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\trigger_left");
            mRightTriggerTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\trigger_right");
            mLeftStickTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\stick_left");

            // Slot mapping: 0 A, 1 B, 2 X, 3 Y, 4 Start, 5 Back, 6 left trigger, 7 right trigger,
            // 8 left stick, 9 right stick, 10 right bumper, 11 left bumper, 12 to 15 d-pad left,
            // right, up and down. Several of these textures are the same assets already loaded
            // into the named fields above.
            mControllerTextures[0] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_a");
            mControllerTextures[1] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_b");
            mControllerTextures[5] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_back");
            mControllerTextures[15] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\dpad_down");
            mControllerTextures[12] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\dpad_left");
            mControllerTextures[13] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\dpad_right");
            mControllerTextures[14] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\dpad_up");
            mControllerTextures[11] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\bumper_left");
            mControllerTextures[8] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\stick_left");
            mControllerTextures[6] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\trigger_left");
            mControllerTextures[10] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\bumper_right");
            mControllerTextures[9] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\stick_right");
            mControllerTextures[7] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\trigger_right");
            mControllerTextures[4] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_start");
            mControllerTextures[2] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_x");
            mControllerTextures[3] = LorlaRix.GameCore.mContent.Load<Texture2D>("Textures\\Controller Buttons\\button_y");

            // The color bar effect and its Alpha parameter are stored on ColorSelector's static
            // fields rather than here.
            ColorSelector.ms_oColorBarEffect = LorlaRix.GameCore.mContent.Load<Effect>("Effects\\ColorBar");
            ColorSelector.ms_oColorBarAlphaParam = ColorSelector.ms_oColorBarEffect.Parameters["Alpha"];

            mGradientQuadEffect = LorlaRix.GameCore.mContent.Load<Effect>("Effects\\Gradient");
            mGradientColorsParam = mGradientQuadEffect.Parameters["GradientColors"];
            mGradientNumColorsParam = mGradientQuadEffect.Parameters["NumGradientColors"];

            mTexturedGradientQuadEffect = LorlaRix.GameCore.mContent.Load<Effect>("Effects\\TexturedGradient");
            mTexturedGradientColorsParam = mTexturedGradientQuadEffect.Parameters["GradientColors"];
            mTexturedGradientNumColorsParam = mTexturedGradientQuadEffect.Parameters["NumGradientColors"];

            mLogoTexture = LorlaRix.GameCore.mContent.Load<Texture2D>("HUD\\GravityFreestyleLogo");

            mGameFontBoldItalic = LorlaRix.GameCore.mContent.Load<SpriteFont>("Fonts\\GameFontBoldItalic");
            mGameFontTitle = LorlaRix.GameCore.mContent.Load<SpriteFont>("Fonts\\GameFontTitle");
            mGameFontTitleLarge = LorlaRix.GameCore.mContent.Load<SpriteFont>("Fonts\\GameFontTitleLarge");

            // Fonts are added in this order: Title, TitleLarge, BoldItalic.
            Label.AlternateFonts.Add(mGameFontTitle);
            Label.AlternateFonts.Add(mGameFontTitleLarge);
            Label.AlternateFonts.Add(mGameFontBoldItalic);


            PlayerColors[3] = new Color(255, 0, 75);
            PlayerColors[0] = Color.Cyan;
            PlayerColors[2] = new Color(75, 0, 255);
            PlayerColors[1] = new Color(255, 255, 0);

            // Raises every channel below 25 up to 25. For example, Cyan (0,255,255) becomes
            // (25,255,255) and (255,0,75) becomes (255,25,75).
            for (int i = 0; i < 4; i++)
            {
                if (PlayerColors[i].R < 25) PlayerColors[i].R = 25;
                if (PlayerColors[i].G < 25) PlayerColors[i].G = 25;
                if (PlayerColors[i].B < 25) PlayerColors[i].B = 25;
            }

            Gravity.Editing.Widgets.WidgetResources.LoadContent();
        }

        public static void DrawParticleSystems()
        {
        }
        #endregion Init Content

        #region Updates
        /// <summary>
        /// Incremented once per Update call. As a ulong it is not expected to wrap in practice.
        /// </summary>
        public static ulong nFrameNumber = 0;

        /// <summary>
        /// A deferred border mode is applied only when a game has started, a config exists and the
        /// visualizer screen shows no overlay. Otherwise it waits for a later frame. It is then
        /// reset to -1, so the change is applied only once.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            nFrameNumber++;
            
            if (m_nDefferedBorderMode != -1 && GameStarted && mGameConfig != null &&
                GravityCore.Instance.mVisualizerScreen.Overlay == null)
            {
                mGameConfig.mBorderMode     = m_nDefferedBorderMode;
                m_nDefferedBorderMode       = -1;
            }
        }

        public static void UpdateParticleSystems(GameTime gameTime)
        {
        }

        /// <summary>
        /// -1 means no border mode change is pending.
        /// </summary>
        private static int m_nDefferedBorderMode = -1;

        /// <summary>
        /// A pending deferred mode takes precedence over the config value. With nothing pending and
        /// no config loaded, it returns 2.
        /// </summary>
        public static int GetBorderMode()
        {
            if (m_nDefferedBorderMode != -1)
                return m_nDefferedBorderMode;
            else
                return mGameConfig != null ? mGameConfig.mBorderMode : 2;
        }

        /// <summary>
        /// Values above Count - 1 are wrapped by repeated subtraction of Count. With a Count of 3,
        /// for example, 4 becomes 1. Values below the top are passed through as they are.
        /// </summary>
        public static void SetBorderMode(int borderMode)
        {
            while (borderMode > (int)GameConfig.BorderMode.Count - 1)
                borderMode -= (int)GameConfig.BorderMode.Count;

            // While a game is running, the new mode is only stored as pending for Update to apply.
            // Otherwise it is written straight to the config, or dropped if no config is loaded.
            if (GameStarted)
                m_nDefferedBorderMode = borderMode;
            else
            {
                if (mGameConfig != null)
                    mGameConfig.mBorderMode = borderMode;
            }
        }
        #endregion Updates

        public static void ClearParticleSystems()
        {
        }
    }

    /// <summary>
    /// Named GameState instances, each created once from its name string.
    /// </summary>
    public static class GravityGameState
    {
        public static readonly GameState LoadingContent = new GameState("LoadingContent");
        public static readonly GameState MainMenu = new GameState("MainMenu");
        public static readonly GameState Visualizer = new GameState("Visualizer");
        public static readonly GameState SelectingMediaSource = new GameState("SelectingMediaSource");
        public static readonly GameState LoadingMedia = new GameState("LoadingMedia");
        public static readonly GameState MediaHelp = new GameState("MediaHelp");
        public static readonly GameState NoMediaFound = new GameState("NoMediaFound");
        public static readonly GameState GameNotInControl = new GameState("GameNotInControl");
        public static readonly GameState Credits = new GameState("Credits");
        public static readonly GameState Controls = new GameState("Controls");
        public static readonly GameState VisualizerLibrary = new GameState("VisualizerLibrary");
        public static readonly GameState ReceivingVisualizers = new GameState("ReceivingVisualizers");
        public static readonly GameState LoadingCustomVisualizers = new GameState("LoadingCustomVisualizers");
        public static readonly GameState InsufficientPrivileges = new GameState("InsufficientPrivileges");
        public static readonly GameState PlayerSelectScreen = new GameState("PlayerSelectScreen");
        public static readonly GameState GameResultsScreen = new GameState("GameResultsScreen");
        public static readonly GameState HighScoresScreen = new GameState("HighScoresScreen");
        public static readonly GameState OptionsScreen = new GameState("OptionsScreen");
        public static readonly GameState SelectDifficultyScreen = new GameState("SelectDifficultyScreen");
        public static readonly GameState AccomplishmentsScreen = new GameState("AccomplishmentsScreen");
        
    }

    /// <summary>
    /// The GameStateSwitch counterparts of the states above, plus Quit, which has no matching
    /// GameState.
    /// </summary>
    public static class GravityGameStateSwitch
    {
        public static readonly GameStateSwitch LoadingContent = new GameStateSwitch("LoadingContent");
        public static readonly GameStateSwitch MainMenu = new GameStateSwitch("MainMenu");
        public static readonly GameStateSwitch Visualizer = new GameStateSwitch("Visualizer");
        public static readonly GameStateSwitch SelectingMediaSource = new GameStateSwitch("SelectingMediaSource");
        public static readonly GameStateSwitch LoadingMedia = new GameStateSwitch("LoadingMedia");
        public static readonly GameStateSwitch MediaHelp = new GameStateSwitch("MediaHelp");
        public static readonly GameStateSwitch NoMediaFound = new GameStateSwitch("NoMediaFound");
        public static readonly GameStateSwitch GameNotInControl = new GameStateSwitch("GameNotInControl");
        public static readonly GameStateSwitch Quit = new GameStateSwitch("Quit");
        public static readonly GameStateSwitch Credits = new GameStateSwitch("Credits");
        public static readonly GameStateSwitch Controls = new GameStateSwitch("Controls");
        public static readonly GameStateSwitch VisualizerLibrary = new GameStateSwitch("VisualizerLibrary");
        public static readonly GameStateSwitch ReceivingVisualizers = new GameStateSwitch("ReceivingVisualizers");
        public static readonly GameStateSwitch LoadingCustomVisualizers = new GameStateSwitch("LoadingCustomVisualizers");
        public static readonly GameStateSwitch InsufficientPrivileges = new GameStateSwitch("InsufficientPrivileges");
        public static readonly GameStateSwitch PlayerSelectScreen = new GameStateSwitch("PlayerSelectScreen");
        public static readonly GameStateSwitch GameResultsScreen = new GameStateSwitch("GameResultsScreen");
        public static readonly GameStateSwitch HighScoresScreen = new GameStateSwitch("HighScoresScreen");
        public static readonly GameStateSwitch OptionsScreen = new GameStateSwitch("OptionsScreen");
        public static readonly GameStateSwitch SelectDifficultyScreen = new GameStateSwitch("SelectDifficultyScreen");
        public static readonly GameStateSwitch AccomplishmentsScreen = new GameStateSwitch("AccomplishmentsScreen");
    }
    #endregion Globals
}
