/*
 * Draws each Line of a list as a thick quad in world space with the effect Effects\Line. Init must
 * run before Draw: it loads the effect, looks up its viewProj and lineColor parameters, and builds
 * a dynamic vertex buffer and a fixed index buffer sized for one batch. Draw sets the camera's
 * view-projection, the color and the device states, then takes the lines in batches of up to 256.
 * For each batch it fills the shared vertex array, uploads it and draws every pass of the chosen
 * technique.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix
{
    /// <summary>
    /// Draws thick lines given in world coordinates through the camera (GameCore.mCamera), one quad per line,
    /// with the effect Effects\Line
    /// </summary>
    public class LineManager
    {
        /// <summary>
        /// 256 lines per batch gives 1024 vertices and 1536 indices. The largest index, 1023, fits
        /// in the 16-bit index buffer.
        /// </summary>
        private const int mc_nLinesPerBatch = 256;

        private Effect m_oEffect;
        private EffectParameter m_oViewProjParam;
        private EffectParameter m_oLineColorParam;
        private DynamicVertexBuffer m_oVertexBuffer;
        private IndexBuffer m_oIndexBuffer;
        private VertexPositionColor[] m_aoVertices = new VertexPositionColor[mc_nLinesPerBatch * 4];

        public LineManager()
        {
        }

        /// <summary>
        /// Loads the line effect and builds the vertex and index buffers
        /// </summary>
        public void Init()
        {
            m_oEffect = GameCore.mContent.Load<Effect>("Effects\\Line");
            // The parameter indexer gives null for a name the effect lacks, and Draw then skips
            // that parameter through ?.
            m_oViewProjParam = m_oEffect.Parameters["viewProj"];
            m_oLineColorParam = m_oEffect.Parameters["lineColor"];

            m_oVertexBuffer = new DynamicVertexBuffer(GameCore.GraphicsDevice, typeof(VertexPositionColor), mc_nLinesPerBatch * 4, BufferUsage.WriteOnly);

            // Two triangles per quad
            short[] anIndices = new short[mc_nLinesPerBatch * 6];
            // Quad i owns vertices 4i..4i+3 and forms triangles (0,1,2) and (2,1,3). For example,
            // i = 1 writes indices 6..11 as 4,5,6,6,5,7.
            for (int i = 0; i < mc_nLinesPerBatch; i++)
            {
                anIndices[i * 6 + 0] = (short)(i * 4 + 0);
                anIndices[i * 6 + 1] = (short)(i * 4 + 1);
                anIndices[i * 6 + 2] = (short)(i * 4 + 2);
                anIndices[i * 6 + 3] = (short)(i * 4 + 2);
                anIndices[i * 6 + 4] = (short)(i * 4 + 1);
                anIndices[i * 6 + 5] = (short)(i * 4 + 3);
            }
            m_oIndexBuffer = new IndexBuffer(GameCore.GraphicsDevice, IndexElementSize.SixteenBits, anIndices.Length, BufferUsage.WriteOnly);
            m_oIndexBuffer.SetData(anIndices);
        }

        /// <summary>
        /// Draws the lines lineWidth thick in the given color. techniqueName null draws with the effect's first technique.
        /// </summary>
        public void Draw(List<Line> lines, float lineWidth, Color color, string techniqueName)
        {
            GraphicsDevice oDevice = GameCore.GraphicsDevice;

            m_oEffect.CurrentTechnique = (techniqueName == null) ? m_oEffect.Techniques[0] : m_oEffect.Techniques[techniqueName];
            m_oViewProjParam?.SetValue(GameCore.mCamera.View * GameCore.mCamera.Projection);
            m_oLineColorParam?.SetValue(color.ToVector4());

            // These states are set on every Draw, so whatever earlier drawing left on the device
            // does not apply. Culling is off, so neither triangle winding is dropped.
            oDevice.BlendState = BlendState.NonPremultiplied;
            oDevice.DepthStencilState = DepthStencilState.None;
            oDevice.RasterizerState = RasterizerState.CullNone;
            oDevice.SetVertexBuffer(m_oVertexBuffer);
            oDevice.Indices = m_oIndexBuffer;

            // Example: width 4 gives a half width of 2. A line from (0,0) to (10,0) has Theta 0,
            // along (2,0) and across (0,2), giving corners (-2,-2), (-2,2), (12,-2) and (12,2), a
            // quad 14 by 4.
            float fHalfWidth = lineWidth * 0.5f;
            for (int nFirst = 0; nFirst < lines.Count; nFirst += mc_nLinesPerBatch)
            {
                // Example: 600 lines are drawn in batches of 256, 256 and 88.
                int nCount = Math.Min(mc_nLinesPerBatch, lines.Count - nFirst);
                for (int i = 0; i < nCount; i++)
                {
                    Line oLine = lines[nFirst + i];

                    // Half a width along the line and across it: the ends reach as far as round caps would
                    Vector2 oAlong = new Vector2((float)Math.Cos(oLine.Theta), (float)Math.Sin(oLine.Theta)) * fHalfWidth;
                    Vector2 oAcross = new Vector2(-oAlong.Y, oAlong.X);
                    Vector2 oStart = oLine.P0 - oAlong;
                    Vector2 oEnd = oLine.P1 + oAlong;

                    m_aoVertices[i * 4 + 0] = new VertexPositionColor(new Vector3(oStart - oAcross, 0.0f), color);
                    m_aoVertices[i * 4 + 1] = new VertexPositionColor(new Vector3(oStart + oAcross, 0.0f), color);
                    m_aoVertices[i * 4 + 2] = new VertexPositionColor(new Vector3(oEnd - oAcross, 0.0f), color);
                    m_aoVertices[i * 4 + 3] = new VertexPositionColor(new Vector3(oEnd + oAcross, 0.0f), color);
                }
                // Discard uploads only this batch's nCount*4 vertices and leaves the previous
                // batch's data to the draw already issued.
                m_oVertexBuffer.SetData(m_aoVertices, 0, nCount * 4, SetDataOptions.Discard);

                foreach (EffectPass oPass in m_oEffect.CurrentTechnique.Passes)
                {
                    oPass.Apply();
                    // Two triangles per line. With an empty list the loop never runs, but the
                    // effect parameters and device states are still set.
                    oDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, nCount * 2);
                }
            }
        }
    }
}
