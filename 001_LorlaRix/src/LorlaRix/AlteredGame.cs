/*
 * Input, frame timing and optional fixed-size drawing for the game. Update refreshes the keyboard,
 * mouse and gamepad sensors before the base update. When UseDrawScaling is on, BeginDraw pushes a
 * render target of GameCore's fixed drawing size onto RenderTargetManager, so the frame is drawn
 * into it; EndDraw pops it and letterboxes it into the back buffer. The two methods share
 * m_bDrawingTargetPushed, so each push is popped exactly once. EndDraw also counts frames for FPS,
 * and RenderSafeArea shades the band between GameCore's outside and inside rectangles.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix.Graphics;
using LorlaRix.Sensor;

namespace LorlaRix
{
    /// <summary>
    /// A Game that pumps the input sensors, counts frames per second, and draws each frame at the
    /// fixed drawing size into a render target that is scaled to the back buffer.
    /// </summary>
    public class AlteredGame : Game
    {
        private bool m_bUseDrawScaling = false;
        private bool m_bUpdateInput = true;
        private RenderTarget2D m_oDrawingTarget = null;
        /// <summary>
        /// Records whether this frame's BeginDraw pushed the target. EndDraw tests this flag rather
        /// than UseDrawScaling, so changing that setting in the middle of a frame cannot cause a
        /// pop without a matching push.
        /// </summary>
        private bool m_bDrawingTargetPushed = false;
        private Texture2D m_oWhiteTexture = null;

        /// <summary>
        /// Frames are counted until the timer passes one second, then the count is published to
        /// m_nFPS.
        /// </summary>
        private int m_nFPS = 0;
        private int m_nFramesThisSecond = 0;
        private float m_fFPSTimer = 0.0f;

        #region Properties

        /// <summary>
        /// Draw into a GameCore.mFixedDrawingWidth x mFixedDrawingHeight target and scale it to the back buffer
        /// </summary>
        public bool UseDrawScaling
        {
            get { return m_bUseDrawScaling; }
            set { m_bUseDrawScaling = value; }
        }

        /// <summary>
        /// Update the keyboard, mouse and gamepad sensors each frame
        /// </summary>
        public bool UpdateInput
        {
            get { return m_bUpdateInput; }
            set { m_bUpdateInput = value; }
        }

        public int FPS
        {
            get { return m_nFPS; }
        }

        #endregion

        protected virtual void PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
        }

        protected override void Update(GameTime gameTime)
        {
            if (m_bUpdateInput)
            {
                // The sensors are refreshed before base.Update, so the game components updated
                // there see this frame's input.
                float fElapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                SensorXNAKeyboard.Update();
                SensorXNAMouse.Update(fElapsedSeconds);
                SensorXNAGamePad.Update(fElapsedSeconds);
            }

            base.Update(gameTime);
        }

        protected override bool BeginDraw()
        {
            if (m_bUseDrawScaling)
            {
                // Created on the first scaled frame and kept for every later frame.
                if (m_oDrawingTarget == null)
                {
                    m_oDrawingTarget = new RenderTarget2D(GraphicsDevice, GameCore.mFixedDrawingWidth, GameCore.mFixedDrawingHeight,
                        false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);
                }
                RenderTargetManager.PushRenderTarget(m_oDrawingTarget);
                m_bDrawingTargetPushed = true;
            }
            // When base.BeginDraw returns false, XNA skips Draw and EndDraw for the frame, so the
            // push must be undone here or the render target stack would grow by one.
            if (!base.BeginDraw())
            {
                if (m_bDrawingTargetPushed)
                {
                    m_bDrawingTargetPushed = false;
                    RenderTargetManager.PopRenderTarget();
                }
                return false;
            }
            return true;
        }

        protected override void EndDraw()
        {
            if (m_bDrawingTargetPushed)
            {
                m_bDrawingTargetPushed = false;
                RenderTargetManager.PopRenderTarget();

                // letterbox the fixed size frame into the back buffer
                int nBackBufferWidth = GraphicsDevice.PresentationParameters.BackBufferWidth;
                int nBackBufferHeight = GraphicsDevice.PresentationParameters.BackBufferHeight;
                // The smaller ratio keeps the whole frame visible. Example: a 1280x720 frame into
                // a 1920x1200 back buffer gives min(1.5, 1.667) = 1.5, so 1920x1080 at offset (0,
                // 60), with 60-pixel black bars above and below.
                float fScale = Math.Min((float)nBackBufferWidth / GameCore.mFixedDrawingWidth, (float)nBackBufferHeight / GameCore.mFixedDrawingHeight);
                int nWidth = (int)(GameCore.mFixedDrawingWidth * fScale);
                int nHeight = (int)(GameCore.mFixedDrawingHeight * fScale);

                // Runs after the pop, so it clears the target beneath the drawing target, not the
                // frame itself.
                GraphicsDevice.Clear(Color.Black);
                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
                GameCore.mSpriteBatch.Draw(m_oDrawingTarget, new Rectangle((nBackBufferWidth - nWidth) / 2, (nBackBufferHeight - nHeight) / 2, nWidth, nHeight), Color.White);
                GameCore.mSpriteBatch.End();
            }

            // Counts frames whether or not scaling is on.
            m_nFramesThisSecond++;
            m_fFPSTimer += (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds;
            if (m_fFPSTimer >= 1.0f)
            {
                // Subtracting keeps the overshoot. A timer at 1.02 carries 0.02 into the next
                // second instead of losing it.
                m_fFPSTimer -= 1.0f;
                m_nFPS = m_nFramesThisSecond;
                m_nFramesThisSecond = 0;
            }

            base.EndDraw();
        }

        /// <summary>
        /// Shades the area outside the title safe area
        /// </summary>
        public void RenderSafeArea()
        {
            // A 1x1 white pixel is created once; tinting it when drawing gives each strip its
            // color.
            if (m_oWhiteTexture == null)
            {
                m_oWhiteTexture = new Texture2D(GraphicsDevice, 1, 1);
                m_oWhiteTexture.SetData(new Color[] { Color.White });
            }

            Rectangle oOutside = new Rectangle((int)GameCore.ms_oOutsideUpperLeft.X, (int)GameCore.ms_oOutsideUpperLeft.Y,
                (int)(GameCore.ms_oOutsideLowerRight.X - GameCore.ms_oOutsideUpperLeft.X), (int)(GameCore.ms_oOutsideLowerRight.Y - GameCore.ms_oOutsideUpperLeft.Y));
            Rectangle oInside = new Rectangle((int)GameCore.ms_oInsideUpperLeft.X, (int)GameCore.ms_oInsideUpperLeft.Y,
                (int)(GameCore.ms_oInsideLowerRight.X - GameCore.ms_oInsideUpperLeft.X), (int)(GameCore.ms_oInsideLowerRight.Y - GameCore.ms_oInsideUpperLeft.Y));
            // Red at alpha 64, drawn with non-premultiplied blending, lays roughly a
            // quarter-strength tint over the scene.
            Color oShade = new Color(255, 0, 0, 64);

            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The top and bottom strips span the full outside width, while the left and right
            // strips cover only the inside height, so the corners are not shaded twice. For
            // 1280x720 with the 0.1 margin, the inside is 128,72 to 1152,648, so the top strip is
            // 1280x72 and the left strip is 128x576.
            GameCore.mSpriteBatch.Draw(m_oWhiteTexture, new Rectangle(oOutside.Left, oOutside.Top, oOutside.Width, oInside.Top - oOutside.Top), oShade);
            GameCore.mSpriteBatch.Draw(m_oWhiteTexture, new Rectangle(oOutside.Left, oInside.Bottom, oOutside.Width, oOutside.Bottom - oInside.Bottom), oShade);
            GameCore.mSpriteBatch.Draw(m_oWhiteTexture, new Rectangle(oOutside.Left, oInside.Top, oInside.Left - oOutside.Left, oInside.Height), oShade);
            GameCore.mSpriteBatch.Draw(m_oWhiteTexture, new Rectangle(oInside.Right, oInside.Top, oOutside.Right - oInside.Right, oInside.Height), oShade);
            GameCore.mSpriteBatch.End();
        }
    }
}
