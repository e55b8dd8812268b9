/*
 * Shows a centred, partly transparent dialog saying the game does not control media playback, then
 * sends the player elsewhere. LoadContent builds a frame holding a title, a wrapped description,
 * and an accept label with a button icon. BeginRender fades the frame and each child with
 * mPercentOpened while the screen opens or closes. Update reads input only while the screen is
 * fully open. Each exit path sets mNextState, then calls Close, then returns through the base
 * Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LorlaRix;
using LorlaRix.Sensor;
using LorlaRix.GUI;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Gravity
{
    //*******************************************************************************
    /// <summary>
    ///     Game not in control screen
    /// </summary>
    public class GameNotInControlScreen : Screen
    {
        #region Constants

        /// <summary>
        /// Dialog size in pixels; the literals 200 and 125 in mc_oNormalTopLeft are half of these
        /// two values and must change with them.
        /// </summary>
        private const int mc_nWidth = 400;
        private const int mc_nHeight = 250;

        #endregion

        #region Static Member Variables

        /// <summary>
        /// Centres the dialog by subtracting half its size from the screen centre: for a 1280-wide
        /// drawing area, X = 640 - 200 = 440.
        /// </summary>
        static private readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - 200, GameCore.mFixedDrawingHeight / 2 - 125);

        #endregion

        #region Member Variables

        // Frame
        private Frame m_oMainFrame;

        // Labels
        private Label m_oLblTitle;
        private Label m_oLblInfoText;

        // Back Controls
        private Control m_oCtrlBackIcon;
        private Label m_oLblBackText;

        #endregion

        #region Inizilization

        //=======================================================================
        /// <summary>
        /// Constructor
        /// </summary>
        public GameNotInControlScreen(Game game)
            : base(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight, game, null)
        {
            // Straight-alpha blending, matching the sprite batch in Render and the alpha-200 frame
            // colour.
            mScreenBlendMode = BlendState.NonPremultiplied;
        }

        //=======================================================================
        /// <summary>
        ///     Activates the screen
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            // Clears any switch left from an earlier showing, so reopening the screen does not
            // leave at once.
            mNextState = GameStateSwitch.None;
        }

        //*******************************************************************************
        public override void LoadContent()
        {
            m_oMainFrame = new Frame(Bounds.Left, Bounds.Top, mc_nWidth, mc_nHeight);
            // Alpha 200 of 255 gives a dark backdrop through which the scene stays faintly
            // visible.
            m_oMainFrame.BackColor = new Color(0, 0, 0, 200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            m_oLblTitle = new Label(10, 10, m_oMainFrame.Bounds.Width - 20, 25, m_oMainFrame);
            m_oLblTitle.Font = Globals.mGameFontTitle;
            m_oLblTitle.Text = Strings.MediaPlayerActive;

            // Starts 7 pixels above the title's bottom: the title spans 10 to 35, so the text
            // begins at 28.
            m_oLblInfoText = new Label(m_oLblTitle.Left, m_oLblTitle.Bottom + 8 - 15, m_oMainFrame.Bounds.Width - 20, 200, m_oMainFrame);
            m_oLblInfoText.Font = GameCore.mBasicFont;
            m_oLblInfoText.NewLineMode = NewLineMode.Auto;
            m_oLblInfoText.TextAlign = TextAlign.Left;
            m_oLblInfoText.TextScale = 0.75f;
            // The leading tab indents the first line of the wrapped text.
            m_oLblInfoText.Text = "\t" + Strings.GameNotInControlDesc;

            // Anchored to the frame's bottom-right corner: x = 400 - 85 = 315, y = 250 - 37 = 213.
            m_oLblBackText = new Label(m_oMainFrame.Bounds.Width - 85, m_oMainFrame.Bounds.Height - 32 - 5, 70, 32, m_oMainFrame);
            m_oLblBackText.TextScale = 0.75f;
            m_oLblBackText.TextAlign = TextAlign.Left;
            m_oLblBackText.Text = Strings.DialogAccept;

            // Placed 37 pixels left of the label, so the 32-pixel icon leaves a 5-pixel gap.
            m_oCtrlBackIcon = new Control(m_oLblBackText.Left - 32 - 5, m_oLblBackText.Top, 32, 32, m_oMainFrame);
            m_oCtrlBackIcon.BackColor = Microsoft.Xna.Framework.Color.White;
            m_oCtrlBackIcon.BackTexture = Globals.mButtonATexture;

            base.LoadContent();
        }

        #endregion

        #region Draw

        //*******************************************************************************
        public override void BeginRender()
        {
            // Once the screen is open and already opaque, the fade work is skipped for the rest of
            // its time open.
            if ((mScreenState == ScreenState.Open) &&
                (m_oMainFrame.Opacity == 1.0f))
                return;

            // Each child is given the same opacity in the loop below, so the whole dialog fades as
            // one.
            m_oMainFrame.Opacity = mPercentOpened;
            for (int index = 0; index < m_oMainFrame.Controls.Count; index++)
            {
                m_oMainFrame.Controls[index].Opacity = mPercentOpened;
            }
        }

        //*******************************************************************************
        public override void Render()
        {
            // The frame draws through the shared sprite batch, so the draw call must sit between
            // Begin and End.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draw back sprite
            m_oMainFrame.Draw();

            GameCore.mSpriteBatch.End();

            base.Render();
        }

        //*******************************************************************************
        public override void EndRender()
        {
            
        }

        #endregion

        #region Update

        //=======================================================================
        /// <summary>
        /// Process mouse event
        /// </summary>
        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        #endregion

        //=======================================================================
        /// <summary>
        /// Fully handles an update cycle including (if needed) updating and drawing
        /// </summary>
        /// <returns>Switch for state to change to</returns>
        public override GameStateSwitch Update(GameTime gameTime)
        {
            if (ScreenState == ScreenState.Open)
            {
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                // Both gamepad checks run every frame; a non-null result means any player index
                // pressed the button.
                PlayerIndex? ePlayerIndex = SensorXNAGamePad.WasAJustPressed();
                PlayerIndex? eBPlayerIndex = SensorXNAGamePad.WasBJustPressed();
                bool bExitClick = ((ePlayerIndex != null) || (eBPlayerIndex != null) || (SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter) || SensorXNAKeyboard.WasKeyJustPressed(Keys.Back)));

                if (bExitClick)
                {
                    // The exit check comes first, so a press wins over regained media control on
                    // the same frame.
                    mNextState = GravityGameStateSwitch.MainMenu;
                    Close();
                    return base.Update(gameTime);
                }

                // If the game has control again, go back to the visualizer
                if (MediaPlayer.GameHasControl == true)
                {
                    mNextState = GravityGameStateSwitch.Visualizer;
                    Close();
                    return base.Update(gameTime);
                }
            }

            // Also reached while opening or closing, so the base class can keep advancing the
            // transition.
            return base.Update(gameTime);
        }
    }
}
