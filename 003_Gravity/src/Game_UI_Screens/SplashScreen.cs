/*
 * A full-screen splash that draws a centred logo on black and moves to LoadingContent after
 * mTimeToDisplay seconds of being open. A mouse press, Start or A on any of the four pads, Space
 * or Enter skips the wait. Every exit path sets LoadingContent and calls Close. The input paths
 * skip this while already Closing, and the timer path acts only while Open.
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

    public class SplashScreen : Screen
    {
        /// <summary>
        /// Measured in seconds of game time, compared against mTimeThisDisplay.
        /// </summary>
        public const float mTimeToDisplay = 2.0f;

        #region Content References

        public Texture2D mLogoTexture;

        #endregion

        /// <summary>
        /// Accumulated seconds spent in the Open state.
        /// </summary>
        public float mTimeThisDisplay = 0;

        public SplashScreen(Game game)
            : base(0, 0, GameCore.mFixedDrawingWidth, GameCore.mFixedDrawingHeight, game, null)
        {

        }


        public override void LoadContent()
        {
            mLogoTexture = GameCore.mContent.Load<Texture2D>(@"Textures\AlteredLogo");

            base.LoadContent();
        }

        public override void Render()
        {
            GameCore.mGraphics.GraphicsDevice.Clear(Color.Black);

            // The second clear touches only the render target, filling it black with depth 1 and
            // stencil 0.
            GameCore.mGraphics.GraphicsDevice.Clear(Microsoft.Xna.Framework.Graphics.ClearOptions.Target, Color.Black,
                1.0f, 0);

            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Integer division centres the logo on each axis. For example, a 400-wide logo on a
            // 1280-wide area gives X = 640 - 200 = 440.
            GameCore.mSpriteBatch.Draw(mLogoTexture, new Vector2(GameCore.mFixedDrawingWidth / 2 - mLogoTexture.Width / 2, 
                GameCore.mFixedDrawingHeight / 2 - mLogoTexture.Height / 2), Color.White);


            GameCore.mSpriteBatch.End();

            base.Render();
        }

        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            // Presses that arrive while the screen is closing are ignored, so Close is not started
            // again.
            if (mouseEvent == MouseEvent.MousePressed && mScreenState != ScreenState.Closing)
            {
                mNextState = GravityGameStateSwitch.LoadingContent;
                Close();
            }

            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        public override GameStateSwitch Update(GameTime gameTime)
        {

            // Each of the four player indices is checked one by one, so any connected pad can skip
            // the splash.
            if (SensorXNAGamePad.WasStartJustPressed(PlayerIndex.One) ||
                SensorXNAGamePad.WasAJustPressed(PlayerIndex.One) ||
                SensorXNAGamePad.WasStartJustPressed(PlayerIndex.Two) ||
                SensorXNAGamePad.WasAJustPressed(PlayerIndex.Two) ||
                SensorXNAGamePad.WasStartJustPressed(PlayerIndex.Three) ||
                SensorXNAGamePad.WasAJustPressed(PlayerIndex.Three) ||
                SensorXNAGamePad.WasStartJustPressed(PlayerIndex.Four) ||
                SensorXNAGamePad.WasAJustPressed(PlayerIndex.Four) ||
                SensorXNAKeyboard.WasKeyJustPressed(Keys.Space) ||
                SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter))
            {

                if (mScreenState != ScreenState.Closing)
                {
                    mNextState = GravityGameStateSwitch.LoadingContent;
                    Close();
                }
            }

            // Only open time counts, so the opening fade does not shorten the display. At 60
            // frames per second about 1/60 s is added each frame, and the strict > means the close
            // comes just after 2.0 seconds, not at exactly 2.0.
            if (mScreenState == ScreenState.Open)
            {
                mTimeThisDisplay = mTimeThisDisplay + (float)gameTime.ElapsedGameTime.TotalSeconds;

                // After Close the state is no longer Open, so this branch does not fire again on
                // later frames.
                if (mTimeThisDisplay > mTimeToDisplay)
                {
                    mNextState = GravityGameStateSwitch.LoadingContent;
                    Close();
                }
            }

            return base.Update(gameTime);
        }

    }
}
