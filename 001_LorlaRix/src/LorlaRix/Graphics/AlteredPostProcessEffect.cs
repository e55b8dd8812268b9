/*
 * Post-processes full-screen images by running every pass of the effect's current technique over a
 * texture. It uses RenderTargetManager's stack to switch where drawing lands. Initialize builds
 * two render targets: a copy buffer at the fixed drawing size and a scratch target at back-buffer
 * size. Each Apply method reads the image on top of the stack and draws it once per pass into
 * another target. Where the result goes back onto the original image, it is composited there, and
 * every method leaves the stack at the depth it found. Calls need Initialize first, since the
 * targets are used without checks.
 */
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
    public abstract class AlteredPostProcessEffect : AlteredEffect
    {
        /// <summary>
        /// Used only by the final effect draw in ApplyPostProcessToBackBuffer; Opaque makes the
        /// effect output replace the frame.
        /// </summary>
        private BlendState mBlendMode = BlendState.Opaque;

        ///// View Properties /////
        public BlendState BlendMode
        {
            get { return mBlendMode; }
            set { mBlendMode = value; }
        }

        ///// Public Methods /////
        public override void Initialize()
        {
            // Load effect and initialize effect parameter references
            base.Initialize();

            // Create back buffer texture used when applying post process to back buffer (the frame is drawn at the fixed drawing size)
            PresentationParameters pp = GameCore.GraphicsDevice.PresentationParameters;

            // Sized to the fixed drawing size rather than the back buffer, so the copy matches the
            // frame's drawn size. It has no depth buffer because only sprites are drawn into it.
            // PreserveContents keeps the copy when this target is bound again.
            mBackBufferTexture = new RenderTarget2D(GameCore.mGraphics.GraphicsDevice, GameCore.mFixedDrawingWidth, GameCore.mFixedDrawingHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            // Create render target used when applying post processes to render targets
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            // Takes the back buffer's size, format and depth format; only the blendColor overload
            // of ApplyPostProcessToCurrentRenderTarget draws into it.
            m_oRenderTarget1 = new RenderTarget2D(GameCore.GraphicsDevice, width, height, false, format, pp.DepthStencilFormat, 0, RenderTargetUsage.PreserveContents);
        }

        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {

        }

        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        public virtual void SetParameters()
        {

        }

        /// <summary>
        /// Post-processes the frame on top of the render target stack in place. The frame is first
        /// stretched into mBackBufferTexture, then drawn back through the effect, so the source
        /// being sampled is never the bound target. An empty stack makes Peek throw
        /// InvalidOperationException.
        /// </summary>
        public void ApplyPostProcessToBackBuffer()
        {
            // The frame is drawn into the current render target: copy it into the back buffer texture
            RenderTarget2D oFrameTarget = RenderTargetManager.mRenderTargetStack.Peek();
            RenderTargetManager.PushRenderTarget(mBackBufferTexture);
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
            GameCore.mSpriteBatch.Draw(oFrameTarget, new Rectangle(0, 0, mBackBufferTexture.Width, mBackBufferTexture.Height), Color.White);
            GameCore.mSpriteBatch.End();
            // Popping the copy buffer rebinds the frame target, so everything below draws into the
            // frame.
            RenderTargetManager.PopRenderTarget();
            // This is a reference comparison, so a separately built BlendState with equal settings
            // skips this step. For these two blends, the unprocessed copy is first drawn back
            // opaquely at its fixed size, so the effect output combines with a known base.
            if(mBlendMode == BlendState.Additive || mBlendMode == BlendState.NonPremultiplied)
            {
                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
                GameCore.mSpriteBatch.Draw(mBackBufferTexture, Vector2.Zero, Color.White);
                GameCore.mSpriteBatch.End();
            }
            // Immediate mode sends each Draw to the device at once, so the pass applied just
            // before it shapes that draw. Deferred mode would hold the draws until End, after the
            // last pass.
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Immediate, mBlendMode);

            ///// Render post process /////
            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Apply Pass
                mEffect.CurrentTechnique.Passes[pass].Apply();

                // Draw texture
                GameCore.mSpriteBatch.Draw(mBackBufferTexture, Vector2.Zero, Color.White);
            }

            GameCore.mSpriteBatch.End();
        }

        /// <summary>
        /// Runs the effect on the top render target, using renderTarget as scratch, and composites
        /// the result back with eBlendMode. Returns false and draws nothing when the stack is
        /// empty. For example, stack [B, A] with A on top becomes [B], then [B, R], [B], and ends
        /// as [B, A].
        /// </summary>
        public bool ApplyPostProcessToCurrentRenderTarget(RenderTarget2D renderTarget, BlendState eBlendMode)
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
            // Popping A first unbinds it so it can be sampled while renderTarget is bound. Between
            // these two calls the device points at the next target down, or at the back buffer.
            RenderTargetManager.PushRenderTarget(renderTarget);

            // Apply current post processing
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);

            // Each pass stretches the source to renderTarget's size, so a scratch target of a
            // different size rescales the image.
            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Apply Pass
                mEffect.CurrentTechnique.Passes[pass].Apply();

                // Draw texture
                GameCore.mSpriteBatch.Draw(oCurrentTexture, new Rectangle(0, 0, renderTarget.Width, renderTarget.Height), Color.White);
            }

            GameCore.mSpriteBatch.End();

            // Get texture from second render target
            Texture2D oMainTexture = RenderTargetManager.PopRenderTarget();

            // Rebinds the original target as top of the stack. The processed image is stretched
            // back to that target's full size.
            RenderTargetManager.PushRenderTarget(oCurrentTarget);

            // Draw processed texture to first render target
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, eBlendMode);
            GameCore.mSpriteBatch.Draw(oMainTexture, 
                                       new Rectangle(0, 0, oCurrentTarget.Width, oCurrentTarget.Height), 
                                       Color.White);
            GameCore.mSpriteBatch.End();

            return true;
        }

        /// <summary>
        /// Follows the same sequence as the overload above, with two differences: the scratch
        /// target is the back-buffer-sized m_oRenderTarget1, and blendColor tints the effect
        /// passes. The composite back still uses white, and a source of another size is rescaled on
        /// the way in and out.
        /// </summary>
        public bool ApplyPostProcessToCurrentRenderTarget(BlendState eBlendMode, Color blendColor)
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

            // Apply current post processing
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Apply Pass
                mEffect.CurrentTechnique.Passes[pass].Apply();

                // Draw texture
                GameCore.mSpriteBatch.Draw(oCurrentTexture, new Rectangle(0, 0, m_oRenderTarget1.Width, m_oRenderTarget1.Height), blendColor);
            }

            GameCore.mSpriteBatch.End();

            // Get texture from second render target
            Texture2D oMainTexture = RenderTargetManager.PopRenderTarget();

            RenderTargetManager.PushRenderTarget(oCurrentTarget);

            // Draw processed texture to first render target
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, eBlendMode);
            GameCore.mSpriteBatch.Draw(oMainTexture,
                                       new Rectangle(0, 0, oCurrentTarget.Width, oCurrentTarget.Height),
                                       Color.White);
            GameCore.mSpriteBatch.End();

            return true;
        }

        public bool ApplyPostProcessToCurrentRenderTarget(BlendState eBlendMode)
        {
            // White leaves the sprite colors untinted.
            return ApplyPostProcessToCurrentRenderTarget(eBlendMode, Color.White);
        }

        /// <summary>
        /// Draws texture through the effect into renderTarget, unscaled from the top-left. It then
        /// unbinds renderTarget and returns it as a texture, with the previous binding restored.
        /// With bClear false, the passes draw over whatever renderTarget already holds.
        /// </summary>
        public Texture2D ApplyPostProcessToTexture(Texture2D texture, RenderTarget2D renderTarget, BlendState eBlendMode, bool bClear)
        {
            RenderTargetManager.PushRenderTarget(renderTarget);
            if(bClear)
            {
                // Color and depth are cleared by separate calls: color to transparent, depth to 1.
                GameCore.GraphicsDevice.Clear(ClearOptions.Target, Color.Transparent, 1.0f, 0);
                GameCore.GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Transparent, 1.0f, 0);
            }

            GameCore.mSpriteBatch.Begin(SpriteSortMode.Immediate, eBlendMode);

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Apply Pass
                mEffect.CurrentTechnique.Passes[pass].Apply();

                // Draw texture
                GameCore.mSpriteBatch.Draw(texture, Vector2.Zero, Color.White);
            }

            GameCore.mSpriteBatch.End();

            // Return texture of render target
            return RenderTargetManager.PopRenderTarget();
        }

        /// <summary>
        /// Draws into whichever target is currently bound, which is the back buffer only when the
        /// stack is empty. The texture is drawn unscaled at position.
        /// </summary>
        public void RenderTextureToScreen(Texture2D texture, Vector2 position, Color color, BlendState blendMode)
        {
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Immediate, blendMode);

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Apply Pass
                mEffect.CurrentTechnique.Passes[pass].Apply();

                // Draw texture
                GameCore.mSpriteBatch.Draw(texture, position, Color.White);
            }

            GameCore.mSpriteBatch.End();
        }

        /// <summary>
        /// Same as the overload above, but the texture is stretched to fill region.
        /// </summary>
        public void RenderTextureToScreen(Texture2D texture, Rectangle region, Color color, BlendState blendMode)
        {
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Immediate, blendMode);

            for (int pass = 0; pass < mEffect.CurrentTechnique.Passes.Count; pass++)
            {
                // Apply Pass
                mEffect.CurrentTechnique.Passes[pass].Apply();

                // Draw texture
                GameCore.mSpriteBatch.Draw(texture, region, Color.White);
            }

            GameCore.mSpriteBatch.End();
        }

        ///// Protected Variables /////
        protected RenderTarget2D mBackBufferTexture;

        /// <summary>
        /// Scratch target for the blendColor overload, created at back-buffer size in Initialize.
        /// </summary>
        RenderTarget2D m_oRenderTarget1;
    }
}
