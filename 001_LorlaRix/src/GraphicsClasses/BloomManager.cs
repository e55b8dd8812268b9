using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.Graphics
{
    /// <summary>
    /// Bloom post process on the current render target of RenderTargetManager (the XNA "Bloom Postprocess" sample's component):
    /// extracts the bright parts of the scene, blurs them and combines them with the scene. The result can be inverted, and is
    /// drawn back into the current render target tinted by FinalDrawColor.
    /// </summary>
    public class BloomManager
    {
        // SAMPLE_COUNT of the gaussian blur effect: SampleWeights and SampleOffsets hold this many values
        private const int mc_nBlurSampleCount = 15;

        // Subtracts the image drawn from the target (cleared to white before): inverts the colors
        private static readonly BlendState ms_oInverseBlendState = new BlendState
        {
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Add
        };

        private Effect m_oBloomExtractEffect;
        private Effect m_oGaussianBlurEffect;
        private Effect m_oBloomCombineEffect;

        private RenderTarget2D m_oCombineTarget;
        private RenderTarget2D m_oRenderTarget1;
        private RenderTarget2D m_oRenderTarget2;

        private BloomSettings m_oSettings = BloomSettings.GetPreset(0);
        private bool m_bInverseColors = false;
        private Color m_oFinalDrawColor = Color.White;

        public BloomSettings Settings
        {
            get { return m_oSettings; }
            set { m_oSettings = value; }
        }

        public bool InverseColors
        {
            get { return m_bInverseColors; }
            set { m_bInverseColors = value; }
        }

        public Color FinalDrawColor
        {
            get { return m_oFinalDrawColor; }
            set { m_oFinalDrawColor = value; }
        }

        public BloomManager()
        {
        }

        public void LoadContent()
        {
            m_oBloomExtractEffect = GameCore.mContent.Load<Effect>("Effects\\BloomExtract");
            m_oGaussianBlurEffect = GameCore.mContent.Load<Effect>("Effects\\GaussianBlur");
            m_oBloomCombineEffect = GameCore.mContent.Load<Effect>("Effects\\BloomCombine");

            PresentationParameters pp = GameCore.GraphicsDevice.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;
            SurfaceFormat format = pp.BackBufferFormat;

            // The combined result at full size, the bloom at half size
            m_oCombineTarget = new RenderTarget2D(GameCore.GraphicsDevice, width, height, false, format, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            m_oRenderTarget1 = new RenderTarget2D(GameCore.GraphicsDevice, width / 2, height / 2, false, format, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            m_oRenderTarget2 = new RenderTarget2D(GameCore.GraphicsDevice, width / 2, height / 2, false, format, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
        }

        public void UnloadContent()
        {
            m_oCombineTarget.Dispose();
            m_oRenderTarget1.Dispose();
            m_oRenderTarget2.Dispose();
        }

        public void Draw(GameTime gameTime)
        {
            // The scene is in the current render target
            if (RenderTargetManager.mRenderTargetStack.Count == 0)
            {
                return;
            }
            RenderTarget2D oSceneTarget = RenderTargetManager.mRenderTargetStack.Peek();

            // Pass 1: draw the scene into render target 1, keeping only its brightest parts
            m_oBloomExtractEffect.Parameters["BloomThreshold"]?.SetValue(m_oSettings.BloomThreshold);
            DrawFullscreenQuad(oSceneTarget, m_oRenderTarget1, m_oBloomExtractEffect, BlendState.Opaque);

            // Pass 2: blur render target 1 horizontally into render target 2
            SetBlurEffectParameters(1.0f / (float)m_oRenderTarget1.Width, 0);
            DrawFullscreenQuad(m_oRenderTarget1, m_oRenderTarget2, m_oGaussianBlurEffect, BlendState.Opaque);

            // Pass 3: blur render target 2 vertically back into render target 1
            SetBlurEffectParameters(0, 1.0f / (float)m_oRenderTarget1.Height);
            DrawFullscreenQuad(m_oRenderTarget2, m_oRenderTarget1, m_oGaussianBlurEffect, BlendState.Opaque);

            // Pass 4: combine the bloom with the scene, inverted if asked
            EffectParameterCollection oParameters = m_oBloomCombineEffect.Parameters;
            oParameters["BloomIntensity"]?.SetValue(m_oSettings.BloomIntensity);
            oParameters["BaseIntensity"]?.SetValue(m_oSettings.BaseIntensity);
            oParameters["BloomSaturation"]?.SetValue(m_oSettings.BloomSaturation);
            oParameters["BaseSaturation"]?.SetValue(m_oSettings.BaseSaturation);
            oParameters["BaseTexture"]?.SetValue(oSceneTarget);
            DrawFullscreenQuad(m_oRenderTarget1, m_oCombineTarget, m_oBloomCombineEffect, m_bInverseColors ? ms_oInverseBlendState : BlendState.Opaque);

            // Pass 5: draw the result back into the scene, tinted by the final draw color
            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            GameCore.mSpriteBatch.Draw(m_oCombineTarget, new Rectangle(0, 0, oSceneTarget.Width, oSceneTarget.Height), m_oFinalDrawColor);
            GameCore.mSpriteBatch.End();
        }

        /// <summary>
        /// Draws a texture over the whole of a render target through an effect
        /// </summary>
        private void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect, BlendState blendState)
        {
            RenderTargetManager.PushRenderTarget(renderTarget);

            // White: drawing with the inverse blend state subtracts the image from it
            GameCore.GraphicsDevice.Clear(Color.White);

            GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, blendState, null, null, null, effect);
            GameCore.mSpriteBatch.Draw(texture, new Rectangle(0, 0, renderTarget.Width, renderTarget.Height), Color.White);
            GameCore.mSpriteBatch.End();

            RenderTargetManager.PopRenderTarget();
        }

        /// <summary>
        /// Computes the weights and offsets of the gaussian blur along one direction (dx, dy: one texel)
        /// </summary>
        private void SetBlurEffectParameters(float dx, float dy)
        {
            float[] afSampleWeights = new float[mc_nBlurSampleCount];
            Vector2[] aoSampleOffsets = new Vector2[mc_nBlurSampleCount];

            // The first sample always has a zero offset
            afSampleWeights[0] = ComputeGaussian(0);
            aoSampleOffsets[0] = Vector2.Zero;

            float fTotalWeights = afSampleWeights[0];

            // Pairs of samples, at positive and negative offsets
            for (int i = 0; i < mc_nBlurSampleCount / 2; i++)
            {
                float fWeight = ComputeGaussian(i + 1);

                afSampleWeights[i * 2 + 1] = fWeight;
                afSampleWeights[i * 2 + 2] = fWeight;

                fTotalWeights += fWeight * 2;

                // Sampling between two texels lets the bilinear filter average them for free
                float fSampleOffset = i * 2 + 1.5f;
                Vector2 oDelta = new Vector2(dx, dy) * fSampleOffset;

                aoSampleOffsets[i * 2 + 1] = oDelta;
                aoSampleOffsets[i * 2 + 2] = -oDelta;
            }

            // The weights add up to one
            for (int i = 0; i < afSampleWeights.Length; i++)
            {
                afSampleWeights[i] /= fTotalWeights;
            }

            m_oGaussianBlurEffect.Parameters["SampleWeights"]?.SetValue(afSampleWeights);
            m_oGaussianBlurEffect.Parameters["SampleOffsets"]?.SetValue(aoSampleOffsets);
        }

        /// <summary>
        /// The gaussian bell curve, as wide as BlurAmount
        /// </summary>
        private float ComputeGaussian(float n)
        {
            float theta = m_oSettings.BlurAmount;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) * Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }
}
