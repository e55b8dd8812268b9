/*
 * Draws an audio-driven ribbon widget. When the current visualizer is a CustomVis, Update reads
 * its samples, smooths them and tapers both ends to zero. UpdateVertices then bends a strip of 128
 * vertex pairs up and down across the configured width. UpdateTransform rotates the strip, either
 * to a fixed angle or by integrating a connected controller, and places it at the widget's screen
 * position. When the copy trigger fires in border mode 2, the current vertices are snapshotted
 * into one of eight history buffers, which drift along the ribbon's local vertical axis, change
 * scale and fade out over 2.25 seconds. In border mode 0, ForceDraw draws only a plain white
 * rectangle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using LorlaRix;
using Gravity.Visualization.Visualizers;

namespace Gravity.Editing.Widgets.MiniViz
{
    class OscillOpt : IWidget
    {

        const int mc_nDensity = 4;
        /// <summary>
        /// Each of the 128 samples becomes two vertices, one on each edge of the ribbon.
        /// </summary>
        const int mc_nNumSamples = 128;

        /// <summary>
        /// The value arrays hold 256 entries, but only every second entry (index sample * 2) is
        /// read and written.
        /// </summary>
        const int mc_nIncrement = 2;

        /// <summary>
        /// This many samples at each end of the ribbon ramp toward zero height.
        /// </summary>
        const int mc_nTaperDistance = 12;


        #region Parameters

        /// <summary>
        /// Delay bounds passed to the copy trigger slot.
        /// </summary>
        const float mc_fMinSpawnDelay = 0.2f;
        const float mc_fMaxSpawnDelay = 2.000f;

        const float mc_fBaseSpawnDelay = 0.400f;

        /// <summary>
        /// Range of the random per-copy scale rate, in scale units per second. Over a 2.25-second
        /// life, a copy at 0.05 grows from 1.0 to about 1.11.
        /// </summary>
        const float mc_fScaleSpeedMin = -0.05f;
        const float mc_fScaleSpeedMax = 0.05f;

        /// <summary>
        /// Static descriptor and preset list shared by all instances. OscilOptClassDesc.GetPresets
        /// returns this same list.
        /// </summary>
        public static OscilOptClassDesc m_oClassDesc = new OscilOptClassDesc();
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        public WidgetFloatParameter m_oWidthParam;
        public WidgetFloatParameter m_oHeightParam;
        public WidgetFloatParameter m_oThicknessParam;
        #endregion

        ColorControllerSlot m_oColorSlot;

        float m_fControllerRotationOffset;
        public ControllerSlot m_oRotationSlot;

        public TriggerControllerSlot m_oCopySlot;

        #region Internal

        /// <summary>
        /// These arrays form three stages per entry: the latest raw sample, an exponentially
        /// smoothed value, and the end-tapered value that UpdateVertices reads.
        /// </summary>
        float[] m_oLerpTargets = new float[mc_nNumSamples * mc_nIncrement];
        float[] m_oIntermediateValue = new float[mc_nNumSamples * mc_nIncrement];
        float[] m_oCurrentValue = new float[mc_nNumSamples * mc_nIncrement];

        Vector2[] m_aoDirections = new Vector2[mc_nNumSamples];

        protected VertexBuffer mVertexBuffer;
        protected IndexBuffer mIndexBuffer;
        protected VertexDeclaration mVertexDeclaration;
        protected VertexPositionColorTexture[] mVerticies;
        protected short[] mIndicies;

        protected Matrix m_oWorld = Matrix.Identity;

        protected int mNumVertices;
        protected int mNumIndices;
        protected int mNumPrimitives;
        protected int mBytesPerVertex;

        /// <summary>
        /// History data is kept in parallel arrays indexed by slot number. Each history buffer's
        /// Tag stores its slot, so an entry in m_oHistoryActiveBuffers maps back to its timer,
        /// speed, offset and scale.
        /// </summary>
        protected VertexPositionColorTexture[][] m_aoHistoryVerts = new VertexPositionColorTexture[mc_nHistoryLength][];
        protected VertexBuffer[] m_aoHistoryBuffers = new VertexBuffer[mc_nHistoryLength];
        protected float[] m_afHistoryTimer = new float[mc_nHistoryLength];
        protected float[] m_afHistorySpeed = new float[mc_nHistoryLength];
        protected float[] m_afHistoryOffset = new float[mc_nHistoryLength];

        protected float[] m_afHistoryScale = new float[mc_nHistoryLength];
        protected float[] m_afHistoryScaleSpeed = new float[mc_nHistoryLength];

        /// <summary>
        /// Base drift speed of a copy. The negative sign moves it toward the ribbon's local
        /// negative Y.
        /// </summary>
        protected const float mc_fHistoryBaseSpeed = -125.0f;

        /// <summary>
        /// Lifetime of a copy in seconds, which is also the span of its alpha fade.
        /// </summary>
        protected const float mc_fHistoryBaseTime = 2.25f;

        protected const int mc_nHistoryLength = 8;

        /// <summary>
        /// Buffers currently being aged and drawn. A buffer leaves the list when its timer runs out
        /// or when ForceDraw finds it past the camera's extent.
        /// </summary>
        protected List<VertexBuffer> m_oHistoryActiveBuffers = new List<VertexBuffer>(mc_nHistoryLength);

        #endregion

        Vector2[] m_aoInnerCurveVectors = new Vector2[mc_nNumSamples];
        Vector2[] m_aoOuterCurveVectors = new Vector2[mc_nNumSamples];

        public OscillOpt()
            : base()
        {
            // Colour slot that supplies every vertex colour in UpdateVertices.
            m_oColorSlot = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);

            m_oWidthParam = new WidgetFloatParameter();
            m_oWidthParam.m_Name = "Width";
            m_oWidthParam.m_Value = 256.0f;
            m_oWidthParam.m_Minimum = 128.0f;
            m_oWidthParam.m_Maximum = 1200.0f;
            m_oHeightParam = new WidgetFloatParameter();
            m_oHeightParam.m_Name = "Height";
            m_oHeightParam.m_Value = 64.0f;
            m_oHeightParam.m_Minimum = 64.0f;
            m_oHeightParam.m_Maximum = 700.0f;

            m_oThicknessParam = new WidgetFloatParameter();
            m_oThicknessParam.m_Name = "Thickness";
            m_oThicknessParam.m_Value = 4.0f;
            m_oThicknessParam.m_Minimum = 1.0f;
            m_oThicknessParam.m_Maximum = 8.0f;

            m_oRotationSlot = new ControllerSlot();
            m_oRotationSlot.m_Name = "Rotation";
            m_oRotationSlot.m_MinimumMultiplier = -MathHelper.Pi;
            // The rotation range of -π to π also serves as the fixed angle when no controller is
            // connected.
            m_oRotationSlot.m_MaximumMultiplier = MathHelper.Pi;

            m_oCopySlot = new TriggerControllerSlot(0.5f, 1.0f, 4.0f, 0.0225f, mc_fMinSpawnDelay, mc_fBaseSpawnDelay, 2.0f);
            m_oCopySlot.m_Name = "Copy";

            for (int sample = 0; sample < mc_nNumSamples; sample++)
            {
                // The percent runs from 0 to 1 inclusive, so the first and last directions both
                // point along +X.
                float fPercent = ((float)sample / ((float)(mc_nNumSamples - 1.0f)));
                m_aoDirections[sample] = Vector2.Transform(new Vector2(1, 0), Matrix.CreateRotationZ(fPercent * MathHelper.TwoPi));
                m_aoDirections[sample].Normalize();
            }

            // Two vertices per sample and one triangle per vertex: 128 samples give 256 vertices,
            // 256 triangles and 768 indices.
            InitGeometry(mc_nNumSamples * 2, mc_nNumSamples * 2, mc_nNumSamples * 6);
            // Positions are filled once here, so the buffer holds data before the first draw.
            UpdateVertices();
        }

        /// <summary>
        /// Builds a fixed strip topology. Even vertices lie on one edge (V = 0) and odd vertices on
        /// the other (V = 1). Each vertex idx starts a triangle with idx + 1 and idx + 2, and the
        /// odd ones swap the last two so neighbouring triangles share one winding. Positions start
        /// at zero until UpdateVertices sets them.
        /// </summary>
        public void InitGeometry(int numVerticies, int numPrimitives, int numIndicies)
        {
            mNumVertices = numVerticies;
            mNumPrimitives = numPrimitives;
            mNumIndices = numIndicies;

            mBytesPerVertex = VertexPositionColorTexture.VertexDeclaration.VertexStride;

            mIndicies = new short[mNumIndices];

            mVerticies = new VertexPositionColorTexture[numVerticies];
            for (int idx = 0; idx < numVerticies - 2; ++idx)
            {
                // U runs along the strip; with 256 vertices, vertex 128 gets U = 0.5.
                float fPercent = (float)idx / (float)numVerticies;
                if (idx % 2 == 0)
                {
                    mVerticies[idx] = new VertexPositionColorTexture(UtilityFunctions.Vector2ToVector3(Vector2.Zero), Color.White, new Vector2(fPercent, 0.0f));
                    mIndicies[idx * 3] = (short)(idx);
                    mIndicies[idx * 3 + 1] = (short)(idx + 1);
                    mIndicies[idx * 3 + 2] = (short)(idx + 2);
                }
                else
                {
                    mVerticies[idx] = new VertexPositionColorTexture(UtilityFunctions.Vector2ToVector3(Vector2.Zero), Color.White, new Vector2(fPercent, 1.0f));
                    mIndicies[idx * 3] = (short)(idx);
                    mIndicies[idx * 3 + 1] = (short)(idx + 2);
                    mIndicies[idx * 3 + 2] = (short)(idx + 1);
                }
            }

            mVertexDeclaration = VertexPositionColorTexture.VertexDeclaration;
            mVertexBuffer = new VertexBuffer(GameCore.mGraphics.GraphicsDevice, mVertexDeclaration, mNumVertices, BufferUsage.None);
            mVertexBuffer.SetData<VertexPositionColorTexture>(mVerticies);

            mIndexBuffer = new IndexBuffer(GameCore.mGraphics.GraphicsDevice, IndexElementSize.SixteenBits, mNumIndices, BufferUsage.None);
            mIndexBuffer.SetData<short>(mIndicies);

            // History buffers match the live buffer's vertex count, so they can be drawn with the
            // same index buffer. The Tag records the slot for lookup from the active list.
            for (int iii = 0; iii < mc_nHistoryLength; iii++)
            {
                m_aoHistoryVerts[iii] = new VertexPositionColorTexture[numVerticies];
                m_afHistorySpeed[iii] = 0.0f;
                m_afHistoryTimer[iii] = 0.0f;

                m_aoHistoryBuffers[iii] = new VertexBuffer(GameCore.mGraphics.GraphicsDevice, mVertexDeclaration, mNumVertices, BufferUsage.None);
                m_aoHistoryBuffers[iii].SetData<VertexPositionColorTexture>(m_aoHistoryVerts[iii]);
                m_aoHistoryBuffers[iii].Tag = iii;
            }
        }

        public void UpdateVertices()
        {
            // Positions and colours change only when the current visualizer is a CustomVis.
            // Otherwise the previous vertices are uploaded again unchanged.
            CustomVis viz = IVisualizer.CurrentVisualizer as CustomVis;
            if (viz != null)
            {

                Vector2 vUp = new Vector2(0, 1);
                Vector2 vRight = new Vector2(1, 0);

                float fVerticalMovement = 0.0f;

                // Half-width and half-thickness are used because the strip is centred on its local
                // origin.
                float fStretch = m_oWidthParam.m_Value * 0.5f;
                float fWidth = m_oThicknessParam.m_Value * 0.5f;
                for (int iii = 0; iii < mc_nNumSamples; iii++)
                {

                    // The stored value scales half the height parameter; a value of 0.5 at height
                    // 64 gives an offset of 16 units.
                    fVerticalMovement = m_oCurrentValue[iii * mc_nIncrement] * m_oHeightParam.m_Value * 0.5f;

                    // Samples spread evenly across the width; at width 256, sample 0 sits at x =
                    // -128 and sample 127 at x = +128.
                    float x = MathHelper.Lerp(-fStretch, fStretch, (((float)(iii))/(float)(mc_nNumSamples-1)));

                    // The inner vertex sits half the thickness above the sample point and the
                    // outer one half below it; thickness 4 puts them 2 units either side.
                    Vector2 vInnerPos = vUp * fVerticalMovement + vUp * fWidth + vRight * x;
                    Vector2 vOuterPos = vUp * fVerticalMovement - vUp * fWidth + vRight * x;

                    mVerticies[iii * 2].Position = vInnerPos.Vec2ToVec3();
                    mVerticies[iii * 2 + 1].Position = vOuterPos.Vec2ToVec3();

                    mVerticies[iii * 2].Color = m_oColorSlot.ColorValue;
                    mVerticies[iii * 2 + 1].Color = m_oColorSlot.ColorValue;
                }
            }

            // An exception from the upload is caught and ignored, and the widget carries on.
            try
            {
                mVertexBuffer.SetData<VertexPositionColorTexture>(mVerticies);
            }
            catch (Exception)
            {
            }
        }

        #region IWidget


        #region Overrides

        public override string GetWidgetClassName() { return m_oClassDesc.GetClassName(); }
        public override int GetWidgetClassID() { return m_oClassDesc.GetClassID(); }

        public override int GetWidgetClassVersion()
        {
            return m_oClassDesc.GetClassVersion();
        }

        public override IWidgetClassDesc GetWidgetClassDesc() { return m_oClassDesc; }

        /// <summary>
        /// Width, height and thickness are offered as creation parameters after the base class's
        /// own.
        /// </summary>
        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);
            paramList.Add(m_oWidthParam);
            paramList.Add(m_oHeightParam);
            paramList.Add(m_oThicknessParam);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);
            slots.Add(m_oRotationSlot);
            slots.Add(m_oColorSlot);
            slots.Add(m_oCopySlot);
        }

        public override WidgetRenderMode RenderMode
        {
            get { return WidgetRenderMode.CustomEarly; }
        }

        public void ForceDraw(bool bDrawHistory)
        {
            // Nothing is drawn while no game config exists.
            if(Globals.mGameConfig == null)
            {
                return;
            }

            if (Globals.mGameConfig.mBorderMode == 0)
            {
                // No borders mode - just draw a white rectangle that approximates the shape of the viz
                
                GameCore.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // The rectangle is centred on the widget and rotated by the slot's fixed
                // multiplier, not the controller-driven angle. It is sized width + 3 by thickness
                // before sprite scaling, and ignores audio and the height parameter.
                GameCore.mSpriteBatch.Draw(Globals.mWhiteTexture,
                    GameCore.mCamera.WorldToScreenLocation(m_ScreenPosition.Vec2ToVec3()),
                    null,
                    Color.White,
                    m_oRotationSlot.m_Multiplier,
                    new Vector2(0.5f, 0.5f),
                    (new Vector2(m_oWidthParam.Value+3.0f, m_oThicknessParam.Value) * Globals.CurrentSpriteScaling),
                    SpriteEffects.None,
                    0.0f);

                GameCore.mSpriteBatch.End();
                return;
            }

            // Borders mode - draw the ribbon geometry
            DrawVertexBuffer(mVertexBuffer, m_oWorld);

            
            if (bDrawHistory)
            {
                // Walking backward lets RemoveAt drop an entry without skipping the next one.
                for (int i = m_oHistoryActiveBuffers.Count - 1; i >= 0; --i) // http://msdn.microsoft.com/en-us/library/w5kdz4bb.aspx
                {
                    int nHistoryId = (int)m_oHistoryActiveBuffers[i].Tag;
                    // A copy whose drift distance, added to the widget's X, passes the camera's
                    // MaxXExtent is taken off the active list. It is then neither drawn nor aged
                    // by Update.
                    if (ScreenPosition.X + System.Math.Abs(m_afHistoryOffset[nHistoryId]) > (GameCore.mCamera as OrthoCamera).MaxXExtent)
                    {
                        m_oHistoryActiveBuffers.RemoveAt(i);
                        continue;
                    }
                    else
                    {
                        // The copy is scaled about the ribbon's own origin, shifted along local Y
                        // by its offset, then rotated and placed with the ribbon. It therefore
                        // moves perpendicular to the ribbon in the ribbon's rotated frame.
                        DrawVertexBuffer(m_oHistoryActiveBuffers[i],                            Matrix.CreateScale(m_afHistoryScale[nHistoryId]) *                            Matrix.CreateTranslation(0.0f, m_afHistoryOffset[nHistoryId], 0.0f) *
                            m_oWorld);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Draws any of this widget's vertex buffers with the shared index buffer and
        /// PolygonEffect, with culling off so both faces show. It draws mNumPrimitives triangles in
        /// every pass of the current technique, then unbinds the vertex buffer.
        /// </summary>
        private void DrawVertexBuffer(VertexBuffer buffer, Matrix matrix)
        {
            GameCore.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            GameCore.mGraphics.GraphicsDevice.SetVertexBuffer(buffer);
            GameCore.mGraphics.GraphicsDevice.Indices = mIndexBuffer;

            Effect effect = WidgetResources.PolygonEffect;
            effect.Parameters["world"].SetValue(matrix);
            effect.Parameters["view"].SetValue(GameCore.mCamera.View);
            effect.Parameters["projection"].SetValue(GameCore.mCamera.Projection);

            effect.Parameters["sourceTexture"].SetValue(Globals.mWhiteTexture);

            for (int i = 0; i < effect.CurrentTechnique.Passes.Count; ++i)
            {
                effect.CurrentTechnique.Passes[i].Apply();
                GameCore.mGraphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, mNumPrimitives);
            }

            GameCore.mGraphics.GraphicsDevice.SetVertexBuffer(null);
        }

        public void UpdateTransform(GameTime gameTime)
        {
            float fRotation = 0.0f;
            // A connected controller acts as an angular speed in radians per second, wrapped to
            // [-π, π]. A value of 1 held for 0.5 s adds 0.5 rad. Without a controller, the slot's
            // multiplier is used directly as the angle.
            if (m_oRotationSlot.m_Connected != null)
            {
                m_fControllerRotationOffset += m_oRotationSlot.GetControllerValue() * (float)gameTime.ElapsedGameTime.TotalSeconds;
                m_fControllerRotationOffset = MathHelper.WrapAngle(m_fControllerRotationOffset);
                fRotation = m_fControllerRotationOffset;

            }
            else
            {
                fRotation = m_oRotationSlot.m_Multiplier;
            }
            m_oWorld = Matrix.CreateRotationZ(fRotation);

            // Rotation comes before translation, so the ribbon spins about its own centre and is
            // then moved to the widget position.
            m_oWorld *= Matrix.CreateTranslation(ScreenPosition.Vec2ToVec3());
        }

        public void CopyCurrentVerts()
        {
            int useIndex = -1;
            for (int ii = 0; ii < mc_nHistoryLength; ii++)
            {
                // A slot whose timer has run out is free.
                if (m_afHistoryTimer[ii] <= 0) // Just use the first one available
                {
                    useIndex = ii;
                    break;
                }
            }
            if (useIndex == -1) // No more slots available.
            {
                // When all eight slots are busy, the one closest to expiring is reused. Because
                // the test is <=, ties go to the higher slot number.
                float lowTimer = 99999999;
                for (int ii = 0; ii < mc_nHistoryLength; ii++)
                {
                    if (m_afHistoryTimer[ii] <= lowTimer) // find the one that'll expire soonest!
                    {
                        lowTimer = m_afHistoryTimer[ii];
                        useIndex = ii;
                    }
                }
            }
            if (useIndex >= 0)
            {
                m_afHistoryTimer[useIndex] = mc_fHistoryBaseTime;
                // The drift speed scales with how far the controller change reaches relative to
                // the trigger threshold. A difference equal to the threshold gives -125; twice the
                // threshold gives -250.
                m_afHistorySpeed[useIndex] = mc_fHistoryBaseSpeed * (m_oCopySlot.GetControllerValueDifference() / m_oCopySlot.m_fThreshold);
                m_afHistoryOffset[useIndex] = 0;
                m_afHistoryScale[useIndex] = 1.0f;
                m_afHistoryScaleSpeed[useIndex] = UtilityFunctions.RandBet(mc_fScaleSpeedMin, mc_fScaleSpeedMax);

                // Vertex structs are copied one by one, so later changes to the live vertices
                // leave the snapshot alone.
                for (int jjj = 0; jjj < mVerticies.Length; jjj++)
                {
                    m_aoHistoryVerts[useIndex][jjj] = mVerticies[jjj];
                }

                m_oHistoryActiveBuffers.Add(m_aoHistoryBuffers[useIndex]);

                try
                {
                    m_aoHistoryBuffers[useIndex].SetData<VertexPositionColorTexture>(m_aoHistoryVerts[useIndex]);
                }
                catch (Exception)
                {
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // UpdateVertices runs before the sample smoothing below, so the geometry uses the
            // values computed on the previous update.
            UpdateVertices();
            UpdateTransform(gameTime);

            // The trigger is reset whether or not a copy is made, so it does not stay pending in
            // other border modes.
            if (m_oCopySlot.TriggerNow)
            {
                m_oCopySlot.ResetTrigger();
                if (Globals.mGameConfig != null)
                {
                    if (Globals.mGameConfig.mBorderMode == 2) // Upgraded borders only
                    {
                        CopyCurrentVerts();
                    }
                }
            }

            // Iterating backward keeps Remove from skipping entries.
            for (int iii = m_oHistoryActiveBuffers.Count-1; iii >= 0; --iii)
            {
                int nReplayNumber = (int)m_oHistoryActiveBuffers[iii].Tag;
                m_afHistoryTimer[nReplayNumber] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (m_afHistoryTimer[nReplayNumber] <= 0)
                {
                    m_oHistoryActiveBuffers.Remove(m_aoHistoryBuffers[nReplayNumber]);
                    continue;
                }

                m_afHistoryOffset[nReplayNumber] += m_afHistorySpeed[nReplayNumber] * (float)gameTime.ElapsedGameTime.TotalSeconds;
                m_afHistoryScale[nReplayNumber] += m_afHistoryScaleSpeed[nReplayNumber] * (float)gameTime.ElapsedGameTime.TotalSeconds;

                for (int jjj = 0; jjj < m_aoHistoryVerts[nReplayNumber].Length; jjj ++)
                {
                    // Alpha follows the remaining life; with 1.125 s of 2.25 s left, alpha is 127.
                    m_aoHistoryVerts[nReplayNumber][jjj].Color.A = (byte)(255.0f * (m_afHistoryTimer[nReplayNumber] / mc_fHistoryBaseTime));
                }

                try
                {
                    m_aoHistoryBuffers[nReplayNumber].SetData<VertexPositionColorTexture>(m_aoHistoryVerts[nReplayNumber]);
                }
                catch (Exception)
                {
                }
            }

            CustomVis viz = IVisualizer.CurrentVisualizer as CustomVis;
            if (viz != null)
            {
                // Samples must hold at least 255 entries, because the index reaches 127 * 2 = 254.
                ReadOnlyCollection<float> values = viz.m_oControllerDataSet.m_oVisData.Samples;

                for (int sample = 0; sample < mc_nNumSamples; sample++)
                {
                    int index = sample * mc_nIncrement;
                    m_oLerpTargets[index] = values[index];

                    // Each update closes 44% of the gap to the target; starting at 0 with a target
                    // of 1, the value goes to 0.44, then 0.6864.
                    m_oIntermediateValue[index] = MathHelper.Lerp(m_oIntermediateValue[index], m_oLerpTargets[index], 0.44f);

                    if (sample < mc_nTaperDistance)
                    {
                        // Samples 0 to 11 ramp up linearly; sample 6 keeps half its smoothed
                        // value.
                        m_oCurrentValue[index] = MathHelper.Lerp(0.0f, m_oIntermediateValue[index], ((float)sample / (float)mc_nTaperDistance));
                    }
                    else if (sample > mc_nNumSamples - mc_nTaperDistance)
                    {
                        // Samples 117 to 127 ramp down; sample 127 keeps 1/12 of its value, and
                        // sample 116 falls through unchanged.
                        m_oCurrentValue[index] = MathHelper.Lerp(0.0f, m_oIntermediateValue[index], ((float)(mc_nNumSamples - sample) / (float)mc_nTaperDistance));
                    }
                    else
                    {
                        m_oCurrentValue[index] = m_oIntermediateValue[index];
                    }
                }
            }
        }
    }
        #endregion


    #region Mini Visualizer

    /// <summary>
    /// Registers the ribbon with the editor. It provides the name, description, factory, icon,
    /// fixed class ID and version, the Mini_Visualizers category, and the preset list shared with
    /// OscillOpt.
    /// </summary>
    class OscilOptClassDesc : IWidgetClassDesc
    {
        public override string GetClassName()
        {
            return "Ribbon";
        }

        public override string Description
        {
            get { return "A classy circular Ribbon that represents the levels in the song."; }
        }

        public override IWidget Create()
        {
            return new OscillOpt();
        }

        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_Ribbon;
        }

        public override int GetClassID()
        {
            return 15;
        }

        public override int GetClassVersion()
        {
            return 2;
        }

        public override WidgetCategory Category
        {
            get { return WidgetCategory.Mini_Visualizers; }
        }

        public override WidgetPresetList GetPresets()
        {
            return OscillOpt.m_oPresetList;
        }

        public override bool HasPresets()
        {
            return true;
        }
    }

    #endregion

}
