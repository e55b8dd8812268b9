/*
 * Shows a fixed-size credits panel whose controls are built from a content template, fades it in
 * and out with the screen's open percentage, and returns to the main menu on any confirm or back
 * input. LoadContent builds the frame. BeginRender copies mPercentOpened into the frame and each
 * of its children. Render draws the frame inside its own sprite batch. Update reads input only
 * while the screen is fully open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using LorlaRix;
using LorlaRix.Sensor;
using LorlaRix.GUI;

namespace Gravity
{
    public class CreditsScreen : Screen
    {
        //----------------------------------------------------------------------
        private static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - 200, GameCore.mFixedDrawingHeight / 2 - 260);
        /// <summary>
        /// Width and height match the offsets in mc_oNormalTopLeft: 400 / 2 = 200 horizontally, and
        /// 521 is about 2 × 260 vertically, so the panel lands near the middle of the fixed drawing
        /// area.
        /// </summary>
        private const int mc_nWidth = 400;
        private const int mc_nHeight = 521;
        //----------------------------------------------------------------------

        Frame m_oMainFrame;

        //========================================================================================

        public CreditsScreen(Game game) :
            base(0, 0, 1, 1, game, null)
        {
            //position is NOT center
            this.mBounds = new Rectangle(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight);
            this.mScreenBlendMode = BlendState.NonPremultiplied;
        }

        //========================================================================================

        public override void Activate()
        {
            base.Activate();

            // Resets the requested state on each activation so a MainMenu request from a previous
            // visit does not carry over.
            this.mNextState = GameStateSwitch.None;
        }

        public override void LoadContent()
        {
            #region Set-up Main Control Frame
            m_oMainFrame = new Frame(this.Bounds.Left, this.Bounds.Top, mc_nWidth, mc_nHeight);
            
            // The child controls come from the Credits GUI template, so the panel's text and
            // layout are defined in content rather than in code.
            m_oMainFrame.AutoCreateChildControls(GameCore.mContent.Load<GUITemplate>(@"GUI Templates\Credits"));

            m_oMainFrame.BackColor = new Color(0, 0, 0, 200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;
            #endregion Set-up Main Control Frame

            base.LoadContent();
        }

        public override void BeginRender()
        {
            // Once the screen is open and the frame is already fully opaque there is nothing left
            // to fade, so the per-control loop is skipped.
            if (mScreenState == ScreenState.Open && this.m_oMainFrame.Opacity == 1.0f)
            {
                return;
            }

            // While opening or closing, the frame and every child follow mPercentOpened; for
            // example, 0.5 halfway through gives half-transparent text.
            this.m_oMainFrame.Opacity = mPercentOpened;

            for (int i = 0; i < m_oMainFrame.Controls.Count; i++)
            {
                m_oMainFrame.Controls[i].Opacity = mPercentOpened;
            }
        }


        public override void Render()
        {
            // Non-premultiplied blending matches the frame's straight-alpha back colour (alpha
            // 200).
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            this.m_oMainFrame.Draw();

            GameCore.mSpriteBatch.End();

            base.Render();
        }

        public override void EndRender()
        {
            //Don't remove...
        }

        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {

            return base.ProcessMouse(mouseEvent, mouseButton);
        }


        public override GameStateSwitch Update(GameTime gameTime)
        {
            if (this.ScreenState == ScreenState.Open)
            {
                this.m_oMainFrame.Update(gameTime);
                this.m_oMainFrame.UpdateInput();

                // The gamepad checks return the pressing player's index or null. A, B, Enter and
                // Back all leave the credits.
                PlayerIndex? oPIndex = SensorXNAGamePad.WasAJustPressed();
                PlayerIndex? oPIndex2 = SensorXNAGamePad.WasBJustPressed();
                bool bGoBack = (oPIndex != null ||
                    oPIndex2 != null ||
                    SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter) ||
                    SensorXNAKeyboard.WasKeyJustPressed(Keys.Back));
                if (bGoBack)
                {
                    this.mNextState = GravityGameStateSwitch.MainMenu;
                    this.Close();
                }
            }

            return base.Update(gameTime);
        }
    }
}
