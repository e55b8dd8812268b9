using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorlaRix;

namespace LorlaRix.Graphics
{
    public abstract class AlteredPostProcessEffect
    {
        protected abstract void LoadEffect();

        private SpriteBlendMode mBlendMode;

        public Effect Effect 
        { 
            get { return mEffect; } 
        }
        
        ///// View Properties /////
        public SpriteBlendMode BlendMode
        {
            get { return mBlendMode; }
            set { mBlendMode = value; }
        }

        ///// Public Methods /////
        public void Initialize()
        {
            // Load effect and initialize effect parameter references
            LoadEffect();
            InitializeParameters();

            // Create back buffer texture used when applying post process to back buffer
            PresentationParameters pp = GameCore.GraphicsDevice.PresentationParameters;

            mBackBufferTexture = new ResolveTexture2D(GameCore.mGraphics.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, SurfaceFormat.Color);

            // Create render target used when applying post processes to render targets
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            m_oRenderTarget1 = new RenderTarget2D(GameCore.GraphicsDevice, width, height, 1, format);

            m_oDepthBuffer1 = new DepthStencilBuffer(GameCore.GraphicsDevice, width, height, pp.AutoDepthStencilFormat);
        }

        protected virtual void InitializeParameters()
        {

        }

        public virtual void Update(GameTime gameTime)
        {

        }

        public virtual void SetParameters()
        {

        }

        public void ApplyPostProcessToBackBuffer()
        {
            GameCore.mGraphics.GraphicsDevice.ResolveBackBuffer(mBackBufferTexture);
            if(mBlendMode == SpriteBlendMode.Additive || mBlendMode == SpriteBlendMode.AlphaBlend)
            {
                GameCore.mSpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                GameCore.mSpriteBatch.Draw(mBackBufferTexture, Vector2.Zero, Color.White);
                GameCore.mSpriteBatch.End();
            }
            GameCore.mSpriteBatch.Begin(mBlendMode, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            ///// Render post process /////
            // Begin effect
            mEffect.Begin();

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Begin Pass
                mEffect.CurrentTechnique.Passes[pass].Begin();

                // Draw texture
                GameCore.mSpriteBatch.Draw(mBackBufferTexture, Vector2.Zero, Color.White);

                // End Pass
                mEffect.CurrentTechnique.Passes[pass].End();
            }

            GameCore.mSpriteBatch.End();
             
            // End effect
            mEffect.End();
        }

        public bool ApplyPostProcessToCurrentRenderTarget(RenderTarget2D renderTarget, SpriteBlendMode eBlendMode)
        {
            // Get current render target
            if(RenderTargetManager.mRenderTargetStack.Count == 0)
            {
                // There is no valid render target
                return false;
            }
            RenderTarget2D oCurrentTarget = RenderTargetManager.mRenderTargetStack.Peek();

            // Get texture from current render target and set as render target
            Texture2D oCurrentTexture = RenderTargetManager.PopRenderTarget();
            RenderTargetManager.PushRenderTarget(renderTarget);

            // Apply current post processing
            GameCore.mSpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            // Begin effect
            mEffect.Begin();

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Begin Pass
                mEffect.CurrentTechnique.Passes[pass].Begin();

                // Draw texture
                GameCore.mSpriteBatch.Draw(oCurrentTexture, new Rectangle(0, 0, renderTarget.Width, renderTarget.Height), Color.White);

                // End Pass
                mEffect.CurrentTechnique.Passes[pass].End();
            }

            GameCore.mSpriteBatch.End();

            // End effect
            mEffect.End();

            // Get texture from second render target
            Texture2D oMainTexture = RenderTargetManager.PopRenderTarget();

            RenderTargetManager.PushRenderTarget(oCurrentTarget);

            // Draw processed texture to first render target
            GameCore.mSpriteBatch.Begin(eBlendMode, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            GameCore.mSpriteBatch.Draw(oMainTexture, 
                                       new Rectangle(0, 0, oCurrentTarget.Width, oCurrentTarget.Height), 
                                       Color.White);
            GameCore.mSpriteBatch.End();

            return true;
        }

        public bool ApplyPostProcessToCurrentRenderTarget(SpriteBlendMode eBlendMode, Color blendColor)
        {
            // Get current render target
            if (RenderTargetManager.mRenderTargetStack.Count == 0)
            {
                // There is no valid render target
                return false;
            }
            RenderTarget2D oCurrentTarget = RenderTargetManager.mRenderTargetStack.Peek();

            // Get texture from current render target and set as render target
            Texture2D oCurrentTexture = RenderTargetManager.PopRenderTarget();
            RenderTargetManager.PushRenderTarget(m_oRenderTarget1);

            DepthStencilBuffer oTempDepthBuffer = GameCore.GraphicsDevice.DepthStencilBuffer;

            GameCore.GraphicsDevice.DepthStencilBuffer = m_oDepthBuffer1;

            // Apply current post processing
            GameCore.mSpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            // Begin effect
            mEffect.Begin();

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Begin Pass
                mEffect.CurrentTechnique.Passes[pass].Begin();

                // Draw texture
                GameCore.mSpriteBatch.Draw(oCurrentTexture, new Rectangle(0, 0, m_oRenderTarget1.Width, m_oRenderTarget1.Height), blendColor);

                // End Pass
                mEffect.CurrentTechnique.Passes[pass].End();
            }

            GameCore.mSpriteBatch.End();

            // End effect
            mEffect.End();

            GameCore.GraphicsDevice.DepthStencilBuffer = oTempDepthBuffer;

            // Get texture from second render target
            Texture2D oMainTexture = RenderTargetManager.PopRenderTarget();

            RenderTargetManager.PushRenderTarget(oCurrentTarget);

            // Draw processed texture to first render target
            GameCore.mSpriteBatch.Begin(eBlendMode, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            GameCore.mSpriteBatch.Draw(oMainTexture,
                                       new Rectangle(0, 0, oCurrentTarget.Width, oCurrentTarget.Height),
                                       Color.White);
            GameCore.mSpriteBatch.End();

            return true;
        }

        public bool ApplyPostProcessToCurrentRenderTarget(SpriteBlendMode eBlendMode)
        {
            return ApplyPostProcessToCurrentRenderTarget(eBlendMode, Color.White);
        }

        public Texture2D ApplyPostProcessToTexture(Texture2D texture, RenderTarget2D renderTarget, SpriteBlendMode eBlendMode, bool bClear)
        {
            RenderTargetManager.PushRenderTarget(renderTarget);
            if(bClear)
            {
                GameCore.GraphicsDevice.Clear(ClearOptions.Target, Color.TransparentBlack, 1.0f, 0);
                GameCore.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.TransparentBlack, 1.0f, 0);
            }

            GameCore.mSpriteBatch.Begin(eBlendMode, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            mEffect.Begin();

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Begin Pass
                mEffect.CurrentTechnique.Passes[pass].Begin();

                // Draw texture
                GameCore.mSpriteBatch.Draw(texture, Vector2.Zero, Color.White);

                // End Pass
                mEffect.CurrentTechnique.Passes[pass].End();
            }

            GameCore.mSpriteBatch.End();
            mEffect.End();

            // Return texture of render target
            return RenderTargetManager.PopRenderTarget();
        }

        public void RenderTextureToScreen(Texture2D texture, Vector2 position, Color color, SpriteBlendMode blendMode)
        {
            GameCore.mSpriteBatch.Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            mEffect.Begin();

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Begin Pass
                mEffect.CurrentTechnique.Passes[pass].Begin();

                // Draw texture
                GameCore.mSpriteBatch.Draw(texture, position, Color.White);

                // End Pass
                mEffect.CurrentTechnique.Passes[pass].End();
            }

            GameCore.mSpriteBatch.End();
            mEffect.End();
        }

        public void RenderTextureToScreen(Texture2D texture, Rectangle region, Color color, SpriteBlendMode blendMode)
        {
            GameCore.mSpriteBatch.Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            mEffect.Begin();

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Begin Pass
                mEffect.CurrentTechnique.Passes[pass].Begin();

                // Draw texture
                GameCore.mSpriteBatch.Draw(texture, region, Color.White);

                // End Pass
                mEffect.CurrentTechnique.Passes[pass].End();
            }

            GameCore.mSpriteBatch.End();
            mEffect.End();
        }

        ///// Protected Variables /////
        protected Effect mEffect;
        protected ResolveTexture2D mBackBufferTexture;

        RenderTarget2D m_oRenderTarget1;
        DepthStencilBuffer m_oDepthBuffer1;
    }
}
