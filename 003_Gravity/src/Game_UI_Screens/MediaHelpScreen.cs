/*
 * A 650 by 400 help dialog that shows two paragraphs of media help text and a Back prompt. It is
 * built, faded and drawn the same way as the other dialog screens. While it is open, A, B, Enter
 * or Back closes it and requests a return to SelectingMediaSource.
 */
namespace Gravity
{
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

    public class MediaHelpScreen : Screen
    {
        /// <summary>
        /// Per-language top-left corners. Each one centres a 650-wide box (325 is half its width)
        /// and subtracts half that language's height, so for English Y = height / 2 - 200.
        /// </summary>
        private static readonly Point mc_oNormalTopLeftEn = new Point(GameCore.mFixedDrawingWidth / 2 -
            325, GameCore.mFixedDrawingHeight / 2 - mc_nHeightEn / 2);
        private static readonly Point mc_oNormalTopLeftEs = new Point(GameCore.mFixedDrawingWidth / 2 -
            325, GameCore.mFixedDrawingHeight / 2 - mc_nHeightEs / 2);
        private static readonly Point mc_oNormalTopLeftFr = new Point(GameCore.mFixedDrawingWidth / 2 -
            325, GameCore.mFixedDrawingHeight / 2 - mc_nHeightFr / 2);
        private static readonly Point mc_oNormalTopLeftIt = new Point(GameCore.mFixedDrawingWidth / 2 -
            325, GameCore.mFixedDrawingHeight / 2 - mc_nHeightIt / 2);

        private const int mc_nWidthEn = 650;
        private const int mc_nHeightEn = 400;
        private const int mc_nWidthEs = 650;
        private const int mc_nHeightEs = 500;
        private const int mc_nWidthFr = 650;
        private const int mc_nHeightFr = 500;
        private const int mc_nWidthIt = 650;
        private const int mc_nHeightIt = 430;

        private Frame m_oMainFrame;
        private Label m_oLblTitle;
        private Label m_oLblHelpText;
        private Control m_oCtrlBackIcon;
        private Label m_oLblBackText;

        public MediaHelpScreen(Game game)
            :
            base(0, 0, 1, 1, game, null)
        {
            // The base receives a 1 by 1 rectangle at the origin, then mBounds is set to the
            // centred English rectangle.
            mBounds = new Rectangle(mc_oNormalTopLeftEn.X, mc_oNormalTopLeftEn.Y,
                mc_nWidthEn, mc_nHeightEn);
            mScreenBlendMode = BlendState.NonPremultiplied;
        }

        public override void Activate()
        {
            base.Activate();

            // Clears any destination left from an earlier close, so the screen does not switch
            // state again before the user acts.
            mNextState = GameStateSwitch.None;
        }

        public override void LoadContent()
        {
            m_oMainFrame = new Frame(Bounds.Left, Bounds.Top, mc_nWidthEn, mc_nHeightEn);
            m_oMainFrame.BackColor = new Color((byte)0, (byte)0, (byte)0, (byte)200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            m_oLblTitle = new Label(10, 10, m_oMainFrame.Bounds.Width - 20, 25, m_oMainFrame);
            m_oLblTitle.Font = Globals.mGameFontTitle;
            m_oLblTitle.Text = Gravity.Strings.MediaHelpTitle;

            // The net offset is 8 - 10 = -2 from the title's bottom, which sets the help text 10
            // pixels higher than the +8 spacing used elsewhere.
            m_oLblHelpText = new Label(m_oLblTitle.Left, m_oLblTitle.Bottom + 8 - 10, m_oMainFrame.Bounds.Width - 20,
                300, m_oMainFrame);
            m_oLblHelpText.Font = GameCore.mBasicFont;
            m_oLblHelpText.NewLineMode = NewLineMode.Auto;
            m_oLblHelpText.TextAlign = TextAlign.Left;
            m_oLblHelpText.VerticalAlign = VerticalAlign.Top;
            m_oLblHelpText.TextScale = 0.75f;
            // Each paragraph begins with a tab, and a blank line separates the two description
            // strings.
            m_oLblHelpText.Text = "\t" + Gravity.Strings.MediaHelpDesc1 + "\n\n\t" +
                Gravity.Strings.MediaHelpDesc2;

            // Lower-right placement: x = 650 - 80 = 570 and y = 400 - 32 - 5 = 363. The B-button
            // icon then sits 37 pixels to the left, at x = 533.
            m_oLblBackText = new Label(m_oMainFrame.Bounds.Width - 80,
                m_oMainFrame.Bounds.Height - 32 - 5, 55, 32, m_oMainFrame);
            m_oLblBackText.TextScale = 0.75f;
            m_oLblBackText.TextAlign = TextAlign.Left;
            m_oLblBackText.Text = Gravity.Strings.DialogBack;

            m_oCtrlBackIcon = new Control(m_oLblBackText.Left - 32 - 5, m_oLblBackText.Top, 
                32, 32, m_oMainFrame);
            m_oCtrlBackIcon.BackColor = Color.White;
            m_oCtrlBackIcon.BackTexture = Globals.mButtonBTexture;

            base.LoadContent();
        }

        public override void BeginRender()
        {
            // Opacity is written only while opening or closing; once it reaches 1 in the Open
            // state the loop is skipped.
            if (mScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
                return;

            m_oMainFrame.Opacity = mPercentOpened;
            for (int nCounter = 0; nCounter < m_oMainFrame.Controls.Count; nCounter++)
            {
                m_oMainFrame.Controls[nCounter].Opacity = mPercentOpened;
            }
        }

        public override void Render()
        {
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
            // Frame updates and key checks run only in the Open state, which keeps a fading dialog
            // from closing twice.
            if (ScreenState == ScreenState.Open)
            {
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                PlayerIndex? oPlayerIndex = SensorXNAGamePad.WasAJustPressed();
                PlayerIndex? oPlayerIndex2 = SensorXNAGamePad.WasBJustPressed();

                bool bUserHit = oPlayerIndex != null || oPlayerIndex2 != null ||
                    SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter) ||
                    SensorXNAKeyboard.WasKeyJustPressed(Keys.Back);

                if (bUserHit)
                {
                    // Returns to media source selection; Activate clears this again the next time
                    // the screen opens.
                    mNextState = GravityGameStateSwitch.SelectingMediaSource;
                    Close();
                }
            }

            return base.Update(gameTime);
        }
    }
}
