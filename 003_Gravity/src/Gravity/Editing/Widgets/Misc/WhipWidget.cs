/*
 * Draws an animated, tapering ribbon that bends along its length and responds to controller slots
 * for bending, rotation and colour. InitGeometry builds the fixed triangle topology and GPU
 * buffers once. UpdateVertices rewrites every vertex position and colour on each Update and on
 * Activate, and Draw renders the buffers with the shared polygon effect. Only the head bend gets a
 * new value each update; the bends then shift one place toward the tip, so a bend travels down the
 * whip over successive frames.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;

namespace Gravity.Editing.Widgets.Misc
{
    class WhipWidget : IWidget
    {
        //Creation Parameters
        private const int mc_nNumCircleParts = 12;
        /// <summary>
        /// Segment count between the 25 rows of three vertices. The vertex, index and bend-array
        /// sizes all derive from it, but UpdateVertices hardcodes 72 (24 × 3) as its last row
        /// start.
        /// </summary>
        private const int mc_nNumSegments = 24;
        /// <summary>
        /// UpdateVertices uses this directly as radians to clamp the head bend. The constructor
        /// passes it through ToRadians, so the initial random bends are far smaller, about 0.0016
        /// rad.
        /// </summary>
        private const float mc_fSubMaxRotation = 0.09f;
        
        private WidgetFloatParameter m_oWidthParam;
        private WidgetFloatParameter m_oLengthParam;

        private ControllerSlot m_oWhipSlot;
        private ControllerSlot m_oRotationSlot;
        private ColorControllerSlot m_oColorSlot;

        //Geometry        
        protected VertexBuffer mVertexBuffer;
        protected IndexBuffer mIndexBuffer;
        protected VertexDeclaration mVertexDeclaration;
        protected VertexPositionColorTexture[] mVerticies;
        protected short[] mIndicies;
        protected int mNumVertices;
        protected int mNumIndices;
        protected int mNumPrimitives;
        protected int mBytesPerVertex;

        //Other
        protected Matrix m_oWorld = Matrix.Identity;
        private float m_fCurrentRotation = 0.0f;
        private float m_fControllerRotationOffset = 0.0f;
        /// <summary>
        /// Bend angle in radians between consecutive rows: entry k turns the direction used for row
        /// k+1. Entry 0 is set on each update, and every other entry is copied from the one before
        /// it.
        /// </summary>
        private float[] m_afSubRotation = new float[mc_nNumSegments];

        public WhipWidget()
        {
            m_oColorSlot = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);

            m_oWidthParam = new WidgetFloatParameter();
            m_oWidthParam.m_Name = "Width";
            m_oWidthParam.m_Value = 20.0f; //Default
            m_oWidthParam.m_Minimum = 5.0f;
            m_oWidthParam.m_Maximum = 40.0f;

            m_oLengthParam = new WidgetFloatParameter();
            m_oLengthParam.m_Name = "Length";
            m_oLengthParam.m_Value = 15.0f; //Default
            m_oLengthParam.m_Minimum = 10.0f;
            m_oLengthParam.m_Maximum = 40.0f;

            m_oWhipSlot = new ControllerSlot();
            m_oWhipSlot.m_Name = "Whipping";
            m_oWhipSlot.m_MinimumMultiplier = 0.1f;
            m_oWhipSlot.m_MaximumMultiplier = 10.0f;
            m_oWhipSlot.m_Multiplier = 1.0f;

            m_oRotationSlot = new ControllerSlot();
            m_oRotationSlot.m_Name = "Rotation";
            m_oRotationSlot.m_MinimumMultiplier = -(float)Math.PI;
            m_oRotationSlot.m_MaximumMultiplier = (float)Math.PI;
            m_oRotationSlot.m_Multiplier = 0.0f;
            m_fCurrentRotation = m_oRotationSlot.m_Multiplier;

            // With 24 segments and 12 fan parts this requests 86 vertices, 108 triangles and 324
            // indices. The geometry must exist before UpdateVertices writes into mVerticies and
            // mVertexBuffer.
            InitGeometry((mc_nNumSegments + 1) * 3 + mc_nNumCircleParts - 1, mc_nNumSegments * 4 + mc_nNumCircleParts, (mc_nNumSegments * 4 + mc_nNumCircleParts) * 3);
            // This runs before the loop below, so it sees the bend array still all zero except the
            // head entry it sets itself. The random values take effect from the next update.
            UpdateVertices(GameCore.mGameTime);

            for (int i = 0; i < mc_nNumSegments - 1; i++)
                m_afSubRotation[i] = UtilityFunctions.RandBet(MathHelper.ToRadians(-mc_fSubMaxRotation), MathHelper.ToRadians(mc_fSubMaxRotation));
        }

        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);
            paramList.Add(m_oWidthParam);
            paramList.Add(m_oLengthParam);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);
            slots.Add(m_oWhipSlot);
            slots.Add(m_oRotationSlot);
            slots.Add(m_oColorSlot);
        }

        public override void Activate()
        {
            base.Activate();
            UpdateVertices(GameCore.mGameTime);
        }

        
        #region Geometry Functions

        /// <summary>
        /// Allocates the vertex and index arrays, writes the fixed triangle topology once and
        /// uploads both arrays to new GPU buffers. Vertices start at the origin and transparent,
        /// and get real positions only from UpdateVertices.
        /// </summary>
        public void InitGeometry(int numVerticies, int numPrimitives, int numIndicies)
        {
            //Get essential information
            mNumVertices = numVerticies;
            mNumPrimitives = numPrimitives;
            mNumIndices = numIndicies;
            mBytesPerVertex = VertexPositionColorTexture.VertexDeclaration.VertexStride;

            //Initialize vertex and index arrays
            mIndicies = new short[mNumIndices];
            mVerticies = new VertexPositionColorTexture[numVerticies];

            for (int i = 0; i < numVerticies; i++)
            {
                mVerticies[i] = new VertexPositionColorTexture(
                    UtilityFunctions.Vector2ToVector3(Vector2.Zero),
                    Color.Transparent,
                    new Vector2(0, 0)  //u,v tex coords
                    );
            }

            // Each pass joins row j (j, j+1, j+2: left edge, spine, right edge) to the next row
            // with four triangles, two per side, all sharing the spine vertex j+1. The loop makes
            // 25 passes and writes 300 entries, but the fan loop below starts at 288 and replaces
            // the last pass's 12 entries.
            int j = 0;
            int nPointPos = 0;
            while (j < (mc_nNumSegments + 1) * 3) {
                mIndicies[nPointPos] = (short)j; //First Point (width - top left)
                mIndicies[nPointPos + 1] = (short)(j + 1); //Second Point (length)
                mIndicies[nPointPos + 2] = (short)(j + 3); //Third Point Start At (width - top right)
                mIndicies[nPointPos + 3] = (short)(j + 1); //Second Point Start At (length)
                mIndicies[nPointPos + 4] = (short)(j + 4); //Start next fan here (length again)
                mIndicies[nPointPos + 5] = (short)(j + 3); //End of first point

                mIndicies[nPointPos + 6] = (short)(j + 1); //Second Point Start At (length)
                mIndicies[nPointPos + 7] = (short)(j + 5); //Start first fan point here (width - bottom right)
                mIndicies[nPointPos + 8] = (short)(j + 4); //End Middle

                mIndicies[nPointPos + 9] = (short)(j + 1); //Second Point Start At (length)
                mIndicies[nPointPos + 10] = (short)(j + 2);
                mIndicies[nPointPos + 11] = (short)(j + 5); //End Middle

                j += 3; nPointPos += 12;
            }

            //Hook up verticies of circular bit
            for (int i = mc_nNumSegments * 12; i < mNumIndices; i += 3)
            {
                if (j == (mc_nNumSegments + 1) * 3)
                {
                    mIndicies[i] = (short)j;
                    mIndicies[i + 1] = (short)(1);
                    mIndicies[i + 2] = (short)(0);
                }
                else if (j == (mc_nNumSegments + 1) * 3 + mc_nNumCircleParts - 1)
                {
                    mIndicies[i] = (short)(2);
                    mIndicies[i + 1] = (short)(1);
                    mIndicies[i + 2] = (short)(j - 1);
                }
                else
                {
                    mIndicies[i] = (short)j;
                    mIndicies[i + 1] = (short)(1);
                    mIndicies[i + 2] = (short)(j - 1);
                }

                j++;
            }

            mVertexDeclaration = VertexPositionColorTexture.VertexDeclaration;
            mVertexBuffer = new VertexBuffer(GameCore.mGraphics.GraphicsDevice, mVertexDeclaration, mNumVertices, BufferUsage.None);
            mVertexBuffer.SetData(mVerticies);

            mIndexBuffer = new IndexBuffer(GameCore.mGraphics.GraphicsDevice, IndexElementSize.SixteenBits, mNumIndices, BufferUsage.None);
            mIndexBuffer.SetData(mIndicies);
        }

        //Update the verticies to be a random range
        public void UpdateVertices(GameTime gameTime)
        {
            // Rebuilds the whole shape on each call, in this order: pick the rotation, set the
            // head bend, walk the 25 rows outward, place the arc, upload, build the world matrix,
            // then shift the bends.
            m_fCurrentRotation = 0.0f;
            if (m_oRotationSlot.m_Connected != null)
            {
                // With a controller, rotation is integrated over time. A value of 2 at 60 updates
                // per second adds about 0.033 rad per update, and the result is wrapped to [-π,
                // π].
                this.m_fControllerRotationOffset += m_oRotationSlot.GetControllerValue() *
                    (float)gameTime.ElapsedGameTime.TotalSeconds;

                this.m_fControllerRotationOffset = MathHelper.WrapAngle(
                    this.m_fControllerRotationOffset
                    );

                m_fCurrentRotation = m_fControllerRotationOffset;
            }
            else
            {
                m_fCurrentRotation = m_oRotationSlot.m_Multiplier;
            }

            if (m_oWhipSlot.m_Connected != null)
            {
                float fX = m_oWhipSlot.GetControllerValueDifference();
                // Moves the head bend halfway toward the controller's change in value, then clamps
                // it to ±0.09 rad. For example, blending 0.02 toward 0.3 gives 0.16, which is
                // clamped to 0.09.
                m_afSubRotation[0] = MathHelper.Lerp(m_afSubRotation[0], fX, 0.5f);
                if (m_afSubRotation[0] < -mc_fSubMaxRotation)
                    m_afSubRotation[0] = -mc_fSubMaxRotation;
                if (m_afSubRotation[0] > mc_fSubMaxRotation)
                    m_afSubRotation[0] = mc_fSubMaxRotation;
            }
            else
            {
                // Without a controller the head jitters randomly. The Whipping multiplier (0.1 to
                // 10) scales the ±0.01 range, so a multiplier of 10 gives ±0.1 before the halfway
                // blend and the clamp.
                float rnd = UtilityFunctions.RandBet(-0.01f, 0.01f) * m_oWhipSlot.m_Multiplier;
                m_afSubRotation[0] = MathHelper.Lerp(m_afSubRotation[0], rnd, 0.5f);

                if (m_afSubRotation[0] < -mc_fSubMaxRotation)
                    m_afSubRotation[0] = -mc_fSubMaxRotation;
                if (m_afSubRotation[0] > mc_fSubMaxRotation)
                    m_afSubRotation[0] = mc_fSubMaxRotation;
            }
            

            Vector2 previousPoint = new Vector2(0, -1);
            Vector2 offsetCenter = new Vector2(1.0f, 0);

            Vector2 currentCenter = Vector2.Zero;
            Vector2 currentPoint = previousPoint;
            Vector2 currentOffset = offsetCenter;

            // i is the first vertex of each row (0, 3, ..., 72). fLevel tapers the half-width from
            // 1 at the root to 0 at the tip; for example, row 12 with Width 20 sits 10 units each
            // side of the spine.
            for (int i = 0; i <= 72; i+=3)
            {
                float fI = i / 3.0f;

                float fLevel = 1.0f - (fI / (float)mc_nNumSegments);
                if (i != 0)
                {
                    // Bends add up because currentPoint carries over from the previous row, so row
                    // k's direction is the start direction turned by the sum of entries 0 to k-1.
                    // The side offset stays perpendicular to that direction.
                    currentPoint = Vector2.Transform(currentPoint, Matrix.CreateRotationZ(
                        m_afSubRotation[(int)(fI - 1.0f)]
                        ));
                    currentOffset = Vector2.Transform(currentPoint, Matrix.CreateRotationZ(
                        (float)Math.PI / 2.0f
                        ));
                }

                // Each row's spine vertex lies one Length step past the previous spine vertex,
                // with the edge vertices on either side. With the default Length of 15, a straight
                // whip's spine ends 375 units out.
                mVerticies[i].Position = UtilityFunctions.Vec2ToVec3(
                    currentCenter - (currentOffset * (fLevel * m_oWidthParam.m_Value)) +
                    (currentPoint * m_oLengthParam.m_Value)
                    );

                mVerticies[i + 1].Position = UtilityFunctions.Vec2ToVec3(
                    currentCenter + (currentPoint * m_oLengthParam.m_Value)
                    );

                mVerticies[i + 2].Position = UtilityFunctions.Vec2ToVec3(
                    currentCenter + (currentOffset * (fLevel * m_oWidthParam.m_Value)) +
                    (currentPoint * m_oLengthParam.m_Value)
                    );

                // The edges are fully transparent and the spine is about 75% opaque with slight
                // random flicker, so the colour fades across the width of the ribbon.
                mVerticies[i].Color = UtilityFunctions.ApplyOpacityToColor(
                    m_oColorSlot.ColorValue,
                    0.0f);

                mVerticies[i + 1].Color = UtilityFunctions.ApplyOpacityToColor(
                    m_oColorSlot.ColorValue,
                    0.75f + UtilityFunctions.RandBet(-0.025f, 0.025f));

                mVerticies[i + 2].Color = UtilityFunctions.ApplyOpacityToColor(
                    m_oColorSlot.ColorValue,
                    0.0f);

                currentCenter = UtilityFunctions.Vec3ToVec2(mVerticies[i + 1].Position);
            }
            

            // Places 11 transparent points at radius Width around the local origin, turned in
            // steps of π/12 from (-Width, 0). These are fan vertices 75 to 85.
            Vector2 circlePoint = -offsetCenter * m_oWidthParam.m_Value;
            for (int i = 0; i < mc_nNumCircleParts - 1; i++)
            {
                Vector2 edgePoint = Vector2.Transform(circlePoint, Matrix.CreateRotationZ(
                    (float)Math.PI / (float)mc_nNumCircleParts * (i + 1) * -1.0f));
                mVerticies[(mc_nNumSegments + 1) * 3 + i].Position = UtilityFunctions.Vec2ToVec3(edgePoint);
                mVerticies[(mc_nNumSegments + 1) * 3 + i].Color = UtilityFunctions.ApplyOpacityToColor(
                    m_oColorSlot.ColorValue,
                    0.0f);
            }

            try
            {
                // Any exception from the upload is swallowed, so the world matrix and the bend
                // shift still run.
                mVertexBuffer.SetData(mVerticies);
            }
            catch (Exception)
            {
                //Protect against thread smashing (that I can't fix)
            }

            //(The initial rotation must be 0, so no sub is here)
            m_oWorld = Matrix.Identity;

            // Rotation is applied before translation, so the whip turns about its own origin and
            // is then placed at ScreenPosition.
            m_oWorld *= Matrix.CreateRotationZ(m_fCurrentRotation);
            m_oWorld *= Matrix.CreateTranslation(UtilityFunctions.Vector2ToVector3(this.ScreenPosition));

            // Copies from the tip end downward so each entry takes its predecessor's old value.
            // Entry 0 keeps its value and is blended again on the next update.
            for (int i = mc_nNumSegments - 1; i > 0; i--)
                m_afSubRotation[i] = m_afSubRotation[i - 1];
        }

        #endregion

        #region Main Widget Functions
        public static WhipWidgetClassDesc m_oClassDesc = new WhipWidgetClassDesc();
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        public override string GetWidgetClassName()
        {
            return m_oClassDesc.GetClassName();
        }

        public override int GetWidgetClassID()
        {
            return m_oClassDesc.GetClassID();
        }

        public override int GetWidgetClassVersion()
        {
            return m_oClassDesc.GetClassVersion();
        }

        public override IWidgetClassDesc GetWidgetClassDesc()
        {
            return m_oClassDesc;
        }

        public override WidgetRenderMode RenderMode
        {
            get 
            {
                return WidgetRenderMode.CustomEarly;
            }
        }

        public override void Draw()
        {
            // Culling is turned off so every triangle draws regardless of its winding.
            GameCore.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            GameCore.mGraphics.GraphicsDevice.SetVertexBuffer(mVertexBuffer);

            GameCore.mGraphics.GraphicsDevice.Indices = mIndexBuffer;

            Effect effect = WidgetResources.PolygonEffect;
            effect.Parameters["world"].SetValue(m_oWorld);
            effect.Parameters["view"].SetValue(GameCore.mCamera.View);
            effect.Parameters["projection"].SetValue(GameCore.mCamera.Projection);
            effect.Parameters["sourceTexture"].SetValue(WidgetResources.WhipTexture);

            for (var pass = 0; pass < effect.CurrentTechnique.Passes.Count; ++pass)
            {
                effect.CurrentTechnique.Passes[pass].Apply();

                // Draws all 108 triangles (324 indices) from the start of both buffers in each
                // effect pass.
                GameCore.mGraphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                  0, 0, mNumPrimitives);
            }

            GameCore.mGraphics.GraphicsDevice.SetVertexBuffer(null);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Passes the global game time rather than the gameTime argument, so rotation
            // integrates over GameCore's elapsed time.
            UpdateVertices(GameCore.mGameTime);
        }

        #endregion
    }
}
