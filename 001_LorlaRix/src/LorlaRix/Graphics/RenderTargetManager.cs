/*
 * Keeps a stack of render targets in step with the graphics device. Pushing binds the new target,
 * and popping rebinds the one beneath it, or the back buffer once the stack is empty. Popped
 * targets come back as Texture2D so callers can sample what was drawn into them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorlaRix;

namespace LorlaRix.Graphics
{
    public static class RenderTargetManager
    {
        public static void PushRenderTarget(RenderTarget2D renderTarget)
        {
            mRenderTargetStack.Push(renderTarget);
            GameCore.mGraphics.GraphicsDevice.SetRenderTarget(renderTarget);
        }

        /// <summary>
        /// When the stack is empty, returns null and leaves the device binding untouched.
        /// </summary>
        public static Texture2D PopRenderTarget()
        {
            if(mRenderTargetStack.Count > 0)
            {
                RenderTarget2D renderTarget = mRenderTargetStack.Pop();
                if (mRenderTargetStack.Count > 0)
                {
                    GameCore.mGraphics.GraphicsDevice.SetRenderTarget(mRenderTargetStack.Peek());
                }
                else
                {
                    GameCore.mGraphics.GraphicsDevice.SetRenderTarget(null);
                }
                return renderTarget;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the top target as a texture after popping and re-pushing it. The stack ends
        /// unchanged, but the device is unbound from that target and then bound to it again.
        /// </summary>
        public static Texture2D PeekRenderTarget()
        {
            if(mRenderTargetStack.Count > 0)
            {
                RenderTarget2D renderTarget = mRenderTargetStack.Peek();

                Texture2D texture = PopRenderTarget();
                PushRenderTarget(renderTarget);

                return texture;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Public so callers can read Count and Peek. Pushing or popping it directly skips the
        /// device binding and lets the two drift apart.
        /// </summary>
        public static Stack<RenderTarget2D> mRenderTargetStack = new Stack<RenderTarget2D>();
    }
}
