/*
 * Produces a fading trail effect by keeping a copy of the last frame and drawing it back darkened,
 * and optionally rotated, zoomed and scrolled. UpdateFadeScreen captures the current frame into
 * m_oScreenTexture, either from the render target on top of RenderTargetManager's stack or from
 * the back buffer, and DrawFadeScreen draws that copy at an alpha-scaled brightness. LoadContent
 * must run before either method so the resolve texture and render target exist, and ReloadContent
 * recreates them when the back buffer changes. If DrawFadeScreen draws into the surface that
 * UpdateFadeScreen later captures, the darkening compounds frame after frame.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.Graphics
{
    public class FadeSettings
    {
        /// <summary>
        /// These static defaults are shared by every instance and can be changed at run time; the
        /// constructors below do not read them.
        /// </summary>
        public static float DefaultFadeSpeed = 14f;
        public static float DefaultRotationSpeed = 0f;
        public static float DefaultZoomSpeed = 0f;
        public static Vector2 DefaultScrollSpeed = Vector2.Zero;
        
        public float FadeSpeed;
        public float RotationSpeed;
        public float ZoomSpeed;
        public Vector2 ScrollSpeed;
        
        public FadeSettings()
        {
            FadeSpeed = 4f;
            RotationSpeed = 0f;
            ZoomSpeed = 0f;
            ScrollSpeed = Vector2.Zero;

        }
        
        public FadeSettings(float fadeSpeed, float rotationSpeed, float zoomSpeed, Vector2 scrollSpeed)
        {
            FadeSpeed = fadeSpeed;
            RotationSpeed = rotationSpeed;
            ZoomSpeed = zoomSpeed;
            ScrollSpeed = scrollSpeed;
        }
    }

    public class FadeManager
    {
        private float m_fFadeSpeed = 14f;

        public float FadeSpeed
        {
            get { return m_fFadeSpeed; }
            set { m_fFadeSpeed = value; }
        }

        private Vector2 m_oScrollSpeed = Vector2.Zero;

        public Vector2 ScrollSpeed
        {
            get { return m_oScrollSpeed; }
            set { m_oScrollSpeed = value; }
        }


        
        private float m_fZoomSpeed = 0f;
        public float ZoomSpeed
        {
            get { return m_fZoomSpeed; }
            set { m_fZoomSpeed = value; }
        }

        private float m_fRotationSpeed = 0f;
        public float RotationSpeed
        {
            get { return m_fRotationSpeed; }
            set { m_fRotationSpeed = value; }
        }

        /// <summary>
        /// The getter returns a new snapshot, so changing its fields does not affect this manager;
        /// the setter copies each field and throws on a null value.
        /// </summary>
        public FadeSettings Settings
        {
            get { return new FadeSettings(FadeSpeed, RotationSpeed, ZoomSpeed, ScrollSpeed); }
            set { FadeSpeed = value.FadeSpeed; RotationSpeed = value.RotationSpeed; ZoomSpeed = value.ZoomSpeed; ScrollSpeed = value.ScrollSpeed; }
        }

        private bool m_bPaused = false;
            
        public bool Paused
        {
            get { return m_bPaused; }
            set { m_bPaused = value; }
        }

        /// <summary>
        /// Holds a copy of the back buffer when no render target is pushed; its size must match the
        /// back buffer for GetBackBufferData to fill it.
        /// </summary>
        private Texture2D m_oResolveTarget;

        private Texture2D m_oScreenTexture;

        RenderTarget2D m_oRenderTarget1;


        /// <summary>
        /// Sizes both surfaces from the current back buffer; PreserveContents keeps the target's
        /// pixels when another target is bound.
        /// </summary>
        public void LoadContent()
        {
            PresentationParameters pp = GameCore.GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            m_oResolveTarget = new Texture2D(GameCore.GraphicsDevice, width, height, false, format);

            m_oRenderTarget1 = new RenderTarget2D(GameCore.GraphicsDevice, width, height, false, format, pp.DepthStencilFormat, 0, RenderTargetUsage.PreserveContents);
        }


        /// <summary>
        /// Must follow LoadContent, since UnloadContent disposes the existing surfaces and would
        /// throw on null fields.
        /// </summary>
        public void ReloadContent(PresentationParameters pp)
        {
            UnloadContent();

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            m_oResolveTarget = new Texture2D(GameCore.GraphicsDevice, width, height, false, format);

            m_oRenderTarget1 = new RenderTarget2D(GameCore.GraphicsDevice, width, height, false, format, pp.DepthStencilFormat, 0, RenderTargetUsage.PreserveContents);
        }


        public void UnloadContent()
        {
            m_oResolveTarget.Dispose();
            m_oRenderTarget1.Dispose();
        }


        public void DrawFadeScreen()
        {
            // A negative FadeSpeed turns the effect off here and in UpdateFadeScreen.
            if (m_fFadeSpeed < 0) return;

            if (m_oScreenTexture != null)
            {
                // Brightness drops with frame time, for example speed 14 at 1/60 s gives 1 - 0.233
                // = 0.767, while speed 14 at 0.1 s gives -0.4, which is clamped to 0 (black).
                float fAlpha = (1 - m_fFadeSpeed * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds);
                if (fAlpha < 0f) fAlpha = 0f;

                float fRotation = m_fRotationSpeed * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds;
                float fZoom = 1f + m_fZoomSpeed * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds;
                Vector2 scroll = m_oScrollSpeed * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds;

                // While paused the frozen texture is still drawn and faded, but with no motion.
                if (m_bPaused)
                {
                    fRotation = 0f;
                    fZoom = 1f;
                    scroll = Vector2.Zero;
                }

                // Opaque blending replaces the destination pixels, so the fade comes only from the
                // tinted colour, which scales RGB by fAlpha.
                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);

                // Position and origin are both the texture centre, so rotation and zoom pivot on
                // the middle of the screen and scroll shifts it.
                GameCore.mSpriteBatch.Draw(m_oScreenTexture,
                    new Vector2(m_oScreenTexture.Width/2, m_oScreenTexture.Height/2) + scroll,
                    null,
                    new Color(new Vector4(fAlpha, fAlpha, fAlpha, 1f)),
                    fRotation,
                    new Vector2(m_oScreenTexture.Width / 2, m_oScreenTexture.Height / 2),
                    fZoom,
                    SpriteEffects.None,
                    0f);

                GameCore.mSpriteBatch.End();
            }
        }


        public void UpdateFadeScreen() 
        {
            // Skipping the capture while paused leaves m_oScreenTexture unchanged, freezing the
            // image DrawFadeScreen shows.
            if (m_fFadeSpeed < 0f ||  m_bPaused) return;

            RenderTarget2D rtOld = null;
            Texture2D currentScreen = null;

            if (RenderTargetManager.mRenderTargetStack.Count > 0)
            {
                rtOld = RenderTargetManager.mRenderTargetStack.Peek(); //Store the current render targets before changing, so it can be restored later
            }

            // Popping the active target unbinds it so its contents can be read as a texture; it is
            // pushed back at the end.
            if (rtOld != null)
            {
                currentScreen = RenderTargetManager.PopRenderTarget(); // Get the texture of the current render target
            }
            else
            { // Must be rendering to screen - use a resolving texture
                Color[] aoBackBufferData = new Color[m_oResolveTarget.Width * m_oResolveTarget.Height];
                GameCore.GraphicsDevice.GetBackBufferData(aoBackBufferData);
                m_oResolveTarget.SetData(aoBackBufferData);
                currentScreen = m_oResolveTarget; 
            }

            //Tell XNA to start rendering to our texure render target instead of the screen
            RenderTargetManager.PushRenderTarget(m_oRenderTarget1);
            // Clears the target to black before the copy is drawn into it.
            GameCore.mGraphics.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 1.0f, 0);

            //Draw the screen texture to the render target
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            GameCore.mSpriteBatch.Draw(currentScreen, new Vector2(0.0f, 0.0f),
                new Color(255, 255, 255, 255));
            GameCore.mSpriteBatch.End();

            // The copy is stored in m_oRenderTarget1, so the next capture overwrites the texture
            // DrawFadeScreen uses.
            m_oScreenTexture = RenderTargetManager.PopRenderTarget();// Convert the render target back into a texture

            if (rtOld != null) RenderTargetManager.PushRenderTarget(rtOld); // Restore the old render target, if needed
        }
    }
}
