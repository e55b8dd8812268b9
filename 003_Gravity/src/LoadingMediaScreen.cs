/*
 * Shows a small framed message while the media library loads, then closes itself and asks for the
 * main menu. Update polls shared static flags on VisualizerScreen. Once a load was requested, the
 * library is unlocked and it is non-null, the screen shows a success message and starts a
 * one-second countdown. When the countdown runs out, or B or Enter is pressed, it sets MainMenu as
 * the next state and closes. While the screen is Closed, Update lets the base class open it and
 * calls VisualizerScreen.LoadMedia with ms_oTargetMediaSource in the frame it becomes Open, so
 * that field must be set before the screen opens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using LorlaRix;
using LorlaRix.Sensor;
using LorlaRix.GUI;

namespace Gravity
{
    public class LoadingMediaScreen : Screen
    {
        #region Data
        private const int mc_nWidth = 400;
        private const int mc_nHeight = 95;

        /// <summary>
        /// The offsets 200 and 47 are half of mc_nWidth and mc_nHeight (95 / 2 rounds down to 47),
        /// so the frame is centred on the fixed drawing area.
        /// </summary>
        static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - 200, GameCore.mFixedDrawingHeight / 2 - 47);

        /// <summary>
        /// Seconds the result message stays up before the screen closes itself.
        /// </summary>
        private const float mc_fCloseCountDownTime = 1.0f;

        /// <summary>
        /// Each value is the length of one frame, in seconds, at the named rate (1/60, 1/45, 1/30,
        /// 1/15).
        /// </summary>
        private const float mc_f60FPSTime  = 0.0166666681f;
        private const float mc_f45FPSTime  = 0.0222222228f;
        private const float mc_f30FPSTime  = 0.0333333351f;
        private const float mc_f15FPSTime   = 0.0666666701f;

        private Frame m_oMainFrame;
        private Label m_oLblTitle;
        private Label m_oLblStatus;
        #endregion

        #region Variables
        /// <summary>
        /// Passed to VisualizerScreen.LoadMedia when this screen finishes opening, so callers set
        /// it before activating the screen.
        /// </summary>
        public static MediaSource ms_oTargetMediaSource = null;

        /// <summary>
        /// Set when the library is seen as ready; after that B or Enter may close the screen early.
        /// </summary>
        private bool m_bLibraryLoaded;
        private bool m_bStartCloseCountDown;
        private float m_fCloseCountDown = mc_fCloseCountDownTime;
        #endregion

        #region ScreenManipulation
        public LoadingMediaScreen(Game game)
           :base(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight, game, null)
        {
            this.mScreenBlendMode = BlendState.NonPremultiplied; ;
        }

        /// <summary>
        /// Restores the waiting text and a full countdown so a reopened screen starts fresh. The
        /// status label is created in LoadContent, so that must run first. m_bStartCloseCountDown
        /// is not reset here; Update clears it when it closes the screen.
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            m_oLblStatus.ForeColor = Color.White;
            m_oLblStatus.Text = "Please wait while your Media Library loads...";
            
            m_fCloseCountDown = mc_fCloseCountDownTime;
            mNextState = GameStateSwitch.None;
            m_bLibraryLoaded = false;
        }

        /// <summary>
        /// Builds the frame from the "LoadingMedia" GUI template, then moves it to the centred
        /// position. The labels are looked up by the template keys "Title" and "Status"; a missing
        /// key or a non-Label control leaves the field unusable.
        /// </summary>
        public override void LoadContent()
        {
            GUITemplate oTemplate = GameCore.mContent.Load<GUITemplate>(@"GUI Templates\LoadingMedia");

            m_oMainFrame = new Frame(oTemplate.BestBounds);
            m_oMainFrame.Location = mc_oNormalTopLeft;
            m_oMainFrame.BackColor = new Color(0, 0, 0, 200);
            m_oMainFrame.ApplyOpacityToChildren = true;
            m_oMainFrame.AutoCreateChildControls(oTemplate);            
            
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            m_oLblTitle = m_oMainFrame.AutoCreateDictionary["Title"] as Label;
            m_oLblStatus = m_oMainFrame.AutoCreateDictionary["Status"] as Label;

            base.LoadContent();
        }

        /// <summary>
        /// Fades the frame and each direct child to mPercentOpened while the screen opens or
        /// closes. It returns early once the screen is open and fully opaque, so nothing is
        /// reassigned every frame.
        /// </summary>
        public override void BeginRender()
        {
            if (mScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
                return;

            m_oMainFrame.Opacity = mPercentOpened;

            for (int i = 0; i < m_oMainFrame.Controls.Count; i++)
            {
                m_oMainFrame.Controls[i].Opacity = mPercentOpened;
            }
        }

        public override void Render()
        {
            // Uses its own non-premultiplied batch to match the frame's straight-alpha background
            // (alpha 200).
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            m_oMainFrame.Draw();
            GameCore.mSpriteBatch.End();

            base.Render();
        }

        public override void EndRender()
        {
        }
        #endregion
        #region InputIO
        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            return base.ProcessMouse(mouseEvent, mouseButton);
        }
        #endregion
        #region Update
        public override GameStateSwitch Update(GameTime gameTime)
        {
            if (ScreenState == ScreenState.Open)
            {
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                // Runs only once per load: the countdown flag stays set until the screen closes,
                // which keeps the success text from being rewritten every frame.
                if (!m_bStartCloseCountDown && VisualizerScreen.ms_bMediaLoadRequested && !VisualizerScreen.ms_bIsMediaLibraryLocked && VisualizerScreen.ms_oMediaLibrary != null)
                {                    
                    m_bLibraryLoaded = true;
                    bool bTimeOut = false;
                    bool bSuccess = false;

                    // ElapsedGameTime is the length of this one update step. This branch runs only
                    // when a single step spans more than 30 seconds. In that case it clears the
                    // shared request, lock and library so that a new load can be requested.
                    if (gameTime.ElapsedGameTime.TotalSeconds > 30.0f)
                    {
                        bTimeOut = true;

                        VisualizerScreen.ms_bMediaLoadRequested = false;
                        VisualizerScreen.ms_bIsMediaLibraryLocked = false;
                        VisualizerScreen.ms_oMediaLibrary = null;
                    }                    
                    else
                    {
                        bSuccess = true;
                    }
                    
                    if (bTimeOut)
                    {
                        m_oLblStatus.ForeColor = new Color(255, 50, 50);
                        m_oLblStatus.Text = "An error has occurred while connecting to your Library!";
                        m_bStartCloseCountDown = true;
                    }
                    else if (bSuccess)
                    {
                        m_oLblStatus.ForeColor = Color.White;
                        m_oLblStatus.Text = "Your Media Library has been Loaded!";
                        m_bStartCloseCountDown = true;
                    }
                }

                // Close input and the countdown only matter after the library result has been
                // reported.
                if (m_bLibraryLoaded || m_bStartCloseCountDown)
                {
                    PlayerIndex? accept = SensorXNAGamePad.WasBJustPressed();

                    bool bClose = accept.HasValue || SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter);

                    if (m_bStartCloseCountDown)
                    {
                        // At 60 updates a second each step subtracts about 0.0167, so the 1.0
                        // countdown drops below zero after roughly 61 steps.
                        m_fCloseCountDown -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    
                    if (m_fCloseCountDown < 0.0f || (bClose && m_bLibraryLoaded))
                    {                        
                        // The countdown flag is cleared so the next activation does not start
                        // counting at once; Activate restores the countdown value.
                        m_bStartCloseCountDown = false;
                        m_fCloseCountDown = 0.0f;
                        mNextState = GravityGameStateSwitch.MainMenu;

                        Close();
                    }
                }
            }

            // While Closed, base.Update drives the opening. The check afterwards starts the media
            // load in the same step the screen reaches Open.
            if (ScreenState == ScreenState.Closed)
            {
                GameStateSwitch state = base.Update(gameTime);

                if (ScreenState == ScreenState.Open)
                {
                    VisualizerScreen.LoadMedia(ms_oTargetMediaSource);
                }
                return state;
            }

            return base.Update(gameTime);
        }
        #endregion
    }
}
