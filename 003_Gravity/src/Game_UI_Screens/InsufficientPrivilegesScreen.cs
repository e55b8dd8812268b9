/*
 * A fixed 500 by 225 dialog, centred on the drawing area, that tells the user a feature cannot be
 * used. Activate picks the trial-mode lock message or the privileges message, and it writes to
 * labels that LoadContent creates, so LoadContent must run first. BeginRender fades the frame and
 * its children with the opening progress. While the screen is open, Update closes it on A, B,
 * Enter or Back and requests the Visualizer state.
 */
namespace Gravity
{
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Storage;
    using LorlaRix;
    using LorlaRix.Sensor;
    using LorlaRix.GUI;

    public class InsufficientPrivilegesScreen : Screen
    {
        /// <summary>
        /// Centres the dialog using half its size as literals: 250 is half of mc_nWidth and 225 / 2
        /// is 112 after integer division. Change these together with the size constants or the
        /// dialog stops being centred.
        /// </summary>
        private static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 -
            250, GameCore.mFixedDrawingHeight / 2 - 225 / 2);

        private static readonly string FeatureLockedTitle = "Feature Locked!";
        private static readonly string FeatureLockedText = 
            "\t" + "This feature is locked in the Trial version.  To access " +
            "this feature, exit this screen, then press \"Start\" to access the " +
            "main menu, where the application can be purchased.";

        private static readonly string InsufficientPrivelegesTitle = 
            "Insufficient Privileges!";
        private static readonly string InsufficientPrivelegesText = "\t" + "You have " +
            "insufficient priveleges to download visualizers from other users.  In order to " +
            "use this feature, you must be accessing it with an account that is logged into Xbox " +
            "Live, has a Gold account, and it must have permission to access user created content.";

        private const int mc_nWidth = 500;
        private const int mc_nHeight = 225;

        private Frame m_oMainFrame;
        private Label m_oLblTitle;
        private Label m_oLblInfoText;
        private Control m_oCtrlBackIcon;
        private Label m_oLblBackText;

        public InsufficientPrivilegesScreen(Game game)
            :
            base(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y,
                mc_nWidth, mc_nHeight, game, null)
        {
            mScreenBlendMode = BlendState.NonPremultiplied;
        }

        public override void Activate()
        {
            base.Activate();

            mNextState = GameStateSwitch.None;

            // Gamer services are checked first so Guide.IsTrialMode is read only when they were
            // created. Without gamer services, or outside trial mode, the privileges message is
            // shown.
            if (GravityCore.bGamerServicesCreated && Guide.IsTrialMode)
            {
                m_oLblTitle.Text = FeatureLockedTitle;
                m_oLblInfoText.Text = FeatureLockedText;
            }
            else
            {
                m_oLblTitle.Text = InsufficientPrivelegesTitle;
                m_oLblInfoText.Text = InsufficientPrivelegesText;
            }
        }

        public override void LoadContent()
        {
            m_oMainFrame = new Frame(Bounds.Left, Bounds.Top, mc_nWidth, mc_nHeight);
            // An alpha of 200 out of 255 under the NonPremultiplied blend leaves the frame partly
            // see-through over whatever lies behind it.
            m_oMainFrame.BackColor = new Color((byte)0, (byte)0, (byte)0, (byte)200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            // Child positions are relative to the frame. The 10 pixel inset and the width minus 20
            // keep the text inside the 10 pixel border.
            m_oLblTitle = new Label(10, 10, m_oMainFrame.Bounds.Width - 20, 25, m_oMainFrame);
            m_oLblTitle.Font = Globals.mGameFontTitle;
            // Placeholder text only; Activate replaces both label texts each time the screen is
            // shown.
            m_oLblTitle.Text = InsufficientPrivelegesTitle;

            m_oLblInfoText = new Label(m_oLblTitle.Left, m_oLblTitle.Bottom + 8, m_oMainFrame.Bounds.Width - 20,
                200, m_oMainFrame);
            m_oLblInfoText.Font = GameCore.mBasicFont;
            m_oLblInfoText.NewLineMode = NewLineMode.Auto;
            m_oLblInfoText.TextAlign = TextAlign.Left;
            m_oLblInfoText.VerticalAlign = VerticalAlign.Top;
            m_oLblInfoText.TextScale = 0.75f;
            m_oLblInfoText.Text = InsufficientPrivelegesText;


            // Anchored to the lower-right corner: x = 500 - 85 = 415 and y = 225 - 32 - 5 = 188.
            // The A-button icon then sits 37 pixels to its left, at x = 378.
            m_oLblBackText = new Label(m_oMainFrame.Bounds.Width -85,
                m_oMainFrame.Bounds.Height - 32 - 5, 70, 32, m_oMainFrame);
            m_oLblBackText.TextScale = 0.75f;
            m_oLblBackText.TextAlign = TextAlign.Left;
            m_oLblBackText.Text = Gravity.Strings.DialogClose;

            m_oCtrlBackIcon = new Control(m_oLblBackText.Left - 32 - 5, m_oLblBackText.Top, 
                32, 32, m_oMainFrame);
            m_oCtrlBackIcon.BackColor = Color.White;
            m_oCtrlBackIcon.BackTexture = Globals.mButtonATexture;

            base.LoadContent();
        }

        public override void BeginRender()
        {
            // Once fully open, nothing needs changing, so the per-frame opacity writes are
            // skipped. During opening or closing, opacity tracks mPercentOpened.
            if (mScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
                return;

            m_oMainFrame.Opacity = mPercentOpened;
            // Each child gets the same opacity so the labels and icon fade together with the
            // frame.
            for (int nCounter = 0; nCounter < m_oMainFrame.Controls.Count; nCounter++)
            {
                m_oMainFrame.Controls[nCounter].Opacity = mPercentOpened;
            }
        }

        public override void Render()
        {
            // The frame draws inside its own sprite batch, which is ended before base.Render runs.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            m_oMainFrame.Draw();

            GameCore.mSpriteBatch.End();
            
            base.Render();
        }

        public override void EndRender()
        {
           
        }

        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        public override GameStateSwitch Update(GameTime gameTime)
        {
            // Input is read only while Open, so a press during the fade cannot call Close again.
            if (ScreenState == ScreenState.Open)
            {
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                // With no player argument, each call returns the index of any pad that just
                // pressed the button, or null if none did.
                PlayerIndex? oPlayerIndex = SensorXNAGamePad.WasAJustPressed();
                PlayerIndex? oPlayerIndex2 = SensorXNAGamePad.WasBJustPressed();

                bool bUserHit = oPlayerIndex != null || oPlayerIndex2 != null ||
                    SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter) ||
                    SensorXNAKeyboard.WasKeyJustPressed(Keys.Back);

                if (bUserHit)
                {
                    // Records Visualizer as the destination before closing; Activate resets it to
                    // None for the next showing.
                    mNextState = GravityGameStateSwitch.Visualizer;
                    Close();
                }
            }

            return base.Update(gameTime);
        }
    }
}
