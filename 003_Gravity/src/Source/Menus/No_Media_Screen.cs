/*
 * Shows a centered 500×250 dialog saying no music was found, with a hint for accepting. The frame
 * and its controls fade with the screen's open percentage. Once fully open, pressing A or B on a
 * gamepad, or Enter or Backspace, sets the next state to the visualizer, calls the visualizer
 * screen's demo method and closes the dialog.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Sensor;
using Microsoft.Xna.Framework.Storage;

namespace Gravity
{
    public class NoMediaFoundScreen : Screen
    {
        #region Constants
        private const int mc_nWidth = 500;
        private const int mc_nHeight = 250;
        /// <summary>
        /// Centers the dialog in the fixed drawing area; a 1280×720 area would give a top-left of
        /// (390, 235).
        /// </summary>
        private static readonly Point mc_oNormalTopLeft = new Point(GameCore.mFixedDrawingWidth / 2 - mc_nWidth / 2, 
            GameCore.mFixedDrawingHeight / 2 - mc_nHeight / 2);
        #endregion

        #region Member Variables
        private Frame m_oMainFrame;

        private Label m_oLblTitle;
        private Label m_oLblInfoText;
        private Control m_oCtrlBackIcon;
        private Label m_oLblBackText;
        #endregion

        #region Constructs and Destructors
        public NoMediaFoundScreen(Game game)
            : base(mc_oNormalTopLeft.X, mc_oNormalTopLeft.Y, mc_nWidth, mc_nHeight, game, null)
        {
            // Matches the NonPremultiplied blend used in Render.
            mScreenBlendMode = BlendState.NonPremultiplied;
        }
        #endregion

        #region Overriden Methods
        public override void Activate()
        {
            base.Activate();

            // Reset on activation so an earlier accept does not carry over.
            mNextState = GameStateSwitch.None;
        }

        public override void LoadContent()
        {

            m_oMainFrame = new Frame(Bounds.Left, Bounds.Top, mc_nWidth, mc_nHeight);
            // Black at alpha 200 of 255, so the scene behind shows faintly through.
            m_oMainFrame.BackColor = new Color((byte)0, (byte)0, (byte)0, (byte)200);
            m_oMainFrame.DrawBorder = true;
            m_oMainFrame.BorderSize = 10;
            m_oMainFrame.BorderStyle = BorderRenderStyle.Texture;

            m_oLblTitle = new Label(10, 10, m_oMainFrame.Bounds.Width - 20, 25, m_oMainFrame);
            m_oLblTitle.Font = Globals.mGameFontTitle;
            m_oLblTitle.Text = Strings.NoMusicFoundTitle;            


            // Placed 7 pixels above the title's bottom: title y 10 plus height 25 gives 35, so
            // this label starts at 28 and overlaps the title.
            m_oLblInfoText = new Label(m_oLblTitle.Left, m_oLblTitle.Bottom + 8 - 15, m_oMainFrame.Bounds.Width - 20, 200, m_oMainFrame);
            m_oLblInfoText.Font = GameCore.mBasicFont;
            m_oLblInfoText.NewLineMode = NewLineMode.Auto;
            m_oLblInfoText.TextAlign = TextAlign.Left;
            m_oLblInfoText.TextScale = 0.75f;
            m_oLblInfoText.Text = "\t" + Strings.NoMusicFoundDesc + "  The G! Soundtrack will now play.";

            // Bottom-right corner: x is 500 − 85 = 415 and y is 250 − 37 = 213, leaving 15 pixels
            // on the right.
            m_oLblBackText = new Label(m_oMainFrame.Bounds.Width - 85, m_oMainFrame.Bounds.Height - 32 - 5, 70, 32, m_oMainFrame);
            m_oLblBackText.TextScale = 0.75f;
            m_oLblBackText.TextAlign = TextAlign.Left;
            m_oLblBackText.Text = Strings.DialogAccept;
            

            // The icon sits 5 pixels left of the accept text, at x 378, and shares its top.
            m_oCtrlBackIcon = new Control(m_oLblBackText.Left - 32 - 5, m_oLblBackText.Top, 32, 32, m_oMainFrame);
            m_oCtrlBackIcon.BackColor = Color.White;
            m_oCtrlBackIcon.BackTexture = Globals.mButtonATexture;


            base.LoadContent();
        }

        public override void BeginRender()
        {
            

            // Once open and fully opaque there is nothing left to fade, so opacity updates stop.
            if (ScreenState == ScreenState.Open && m_oMainFrame.Opacity == 1.0f)
                return;

            m_oMainFrame.Opacity = mPercentOpened;
            // Each child control's opacity is set along with the frame's.
            for (int i = 0; i < m_oMainFrame.Controls.Count; i++)
            {
                m_oMainFrame.Controls[i].Opacity = mPercentOpened;
            }           
           
        }

        public override void Render()
        {
            // Uses its own batch with NonPremultiplied blending, ended before base rendering runs.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            m_oMainFrame.Draw();            
            
            GameCore.mSpriteBatch.End();
            base.Render();
        }

        public override void EndRender()
        {
            
        }

        public override bool ProcessMouse(LorlaRix.Sensor.MouseEvent mouseEvent, LorlaRix.Sensor.MouseButtons mouseButton)
        {
            
            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        public override GameStateSwitch Update(GameTime gameTime)
        {
            // Input is read only when fully open, so presses while opening or closing are ignored.
            if (ScreenState == ScreenState.Open)
            {
                m_oMainFrame.Update(gameTime);
                m_oMainFrame.UpdateInput();

                PlayerIndex? iPlayer1 = SensorXNAGamePad.WasAJustPressed();
                PlayerIndex? iPlayer2 = SensorXNAGamePad.WasBJustPressed();
                // A or B on any pad, or Enter or Backspace, all count as accepting.
                bool bAccept = (iPlayer1.HasValue || iPlayer2.HasValue || SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter)
                    || SensorXNAKeyboard.WasKeyJustPressed(Keys.Back));
                if (bAccept)
                {
                    mNextState = GravityGameStateSwitch.Visualizer;
                    GravityCore.Instance.mVisualizerScreen.PlayDjSelverixDemo();
                    Close();
                }
            }

            return base.Update(gameTime);
        }


        #endregion

    }
}
