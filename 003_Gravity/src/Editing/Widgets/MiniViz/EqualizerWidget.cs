/*
 * Draws a bar-graph equalizer from the current visualizer's frequency data, and describes that
 * widget class to the editor. EqualizerWidgetClassDesc reports the class's name, ID, version,
 * icon, category and presets, and creates new EqualizerWidget instances. Each Update samples
 * evenly spaced frequency bins into a smoothed buffer. Draw reads that buffer back at the same
 * spacing and draws one line per bar around ScreenPosition, oriented by the Orientation parameter.
 * Both steps do nothing unless the current visualizer is a CustomVis.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LorlaRix;


namespace Gravity.Editing.Widgets.MiniViz
{
    /// <summary>
    /// Describes the Equalizer class to the editor and acts as its factory; EqualizerWidget answers
    /// its own class name, ID and version queries through a static instance of this class.
    /// </summary>
    class EqualizerWidgetClassDesc : IWidgetClassDesc
    {
        public override string GetClassName()
        {
            return "Equalizer";
        }

        public override string Description
        {
            get { return "A configurable Graphic Equalizer."; }
        }

        public override IWidget Create()
        {
            return new EqualizerWidget();
        }

        public override Texture2D GetIcon()
        {
            return WidgetResources.icon_Equalizer;
        }

        public override int GetClassID()
        {
            return 11;
        }

        public override int GetClassVersion()
        {
            return 3;
        }

        public override WidgetCategory Category
        {
            get
            {
                return WidgetCategory.Mini_Visualizers;
            }
        }

        public override WidgetPresetList GetPresets()
        {
            // Every Equalizer shares this one static preset list, which lives on EqualizerWidget.
            return EqualizerWidget.m_oPresetList;
        }

        public override bool HasPresets()
        {
            return true;
        }
    }

    class EqualizerWidget : IWidget
    {
        public static EqualizerWidgetClassDesc m_oClassDesc = new EqualizerWidgetClassDesc();
        public static WidgetPresetList m_oPresetList = new WidgetPresetList();

        private ColorControllerSlot m_oColorSlot;
        private WidgetIntParameter m_oDensity;
        private WidgetFloatParameter m_oWidthParam;
        private WidgetFloatParameter m_oHeightParam;
        private WidgetFloatParameter m_oThicknessParam;
        private WidgetIntParameter m_oRotation;
        private float m_fControllerRotationOffset = 0.0f;

        /// <summary>
        /// Per-bin buffers of 256 entries: m_oLerpTargets holds the latest sampled magnitude and
        /// m_oCurrentValue holds the smoothed value that Draw uses.
        /// </summary>
        private float[] m_oLerpTargets = new float[256];
        private float[] m_oCurrentValue = new float[256];

        public EqualizerWidget()
        {
            m_oColorSlot = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);

            // The bar count is Density * 32, so the 1..8 range gives 32 to 256 bars.
            m_oDensity = new WidgetIntParameter();
            m_oDensity.m_Name = "Density";
            m_oDensity.m_Value = 1;
            m_oDensity.m_Minimum = 1;
            m_oDensity.m_Maximum = 8;

            m_oWidthParam = new WidgetFloatParameter();
            m_oWidthParam.m_Name = "Width";
            m_oWidthParam.m_Value = 256;
            m_oWidthParam.m_Minimum = 128;
            m_oWidthParam.m_Maximum = 1200;

            m_oHeightParam = new WidgetFloatParameter();
            m_oHeightParam.m_Name = "Height";
            m_oHeightParam.m_Value = 64;
            m_oHeightParam.m_Minimum = 64;
            m_oHeightParam.m_Maximum = 700;

            m_oThicknessParam = new WidgetFloatParameter();
            m_oThicknessParam.m_Name = "Thickness";
            m_oThicknessParam.m_Value = 4;
            m_oThicknessParam.m_Minimum = 1;
            m_oThicknessParam.m_Maximum = 8;

            // Values 0-3 turn the graph by that many quarter turns. Values 4-7 give the same four
            // turns (4 quarter turns is a full circle) with the bar order mirrored.
            m_oRotation = new WidgetIntParameter();
            m_oRotation.m_Name = "Orientation";
            m_oRotation.m_Minimum = (int)0;
            m_oRotation.m_Maximum = (int)7;
            m_oRotation.m_Value = (int)0;
        }


        public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
        {
            base.PopulateCreationParameterSet(paramList);
            paramList.Add(m_oWidthParam);
            paramList.Add(m_oHeightParam);
            paramList.Add(m_oThicknessParam);
            paramList.Add(m_oDensity);
            paramList.Add(m_oRotation);
        }

        public override void PopulateControllerSlots(List<ControllerSlot> slots)
        {
            base.PopulateControllerSlots(slots);
            slots.Add(m_oColorSlot);
        }

        public override WidgetRenderMode RenderMode
        {
            get { return WidgetRenderMode.Instant; }
        }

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

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            Gravity.Visualization.Visualizers.CustomVis eViz =
                IVisualizer.CurrentVisualizer as Gravity.Visualization.Visualizers.CustomVis;

            if (eViz != null)
            {
                System.Collections.ObjectModel.ReadOnlyCollection<float> eFreqs = eViz.m_oControllerDataSet.m_oVisData.Frequencies;

                // The bar count is nFreqDenominator and the bin step is nFreqIteration, computed
                // the same way as in Draw so that both read the same bins. Density 1 gives 32 bars
                // and step 8, Density 3 gives 96 and 2 (integer division), and Density 5 or more
                // gives step 1.
                int nFreqDenominator = m_oDensity.m_Value * 32;
                int nFreqIteration = 256 / nFreqDenominator;

                for (int i = 0; i < eFreqs.Count; i += nFreqIteration)
                {
                    float fReference = eFreqs[i];

                    // Bins between the sampled ones are not touched and keep their earlier values.
                    m_oLerpTargets[i] = fReference;
                    
                    // Smooth the wave.
                    m_oCurrentValue[i] = MathHelper.Lerp(m_oCurrentValue[i], m_oLerpTargets[i], 0.5f);
                }
            }
        }

        public override void Draw()
        {
            Gravity.Visualization.Visualizers.CustomVis eViz =
                IVisualizer.CurrentVisualizer as Gravity.Visualization.Visualizers.CustomVis;

            // Orientation 5 gives 5 * pi/2, which is one quarter turn past a full circle, and
            // bMirror is true.
            float fRotation = ((float)m_oRotation.m_Value) * (MathHelper.Pi / 2.0f);
            bool bMirror = m_oRotation.m_Value > 3;
            Vector2 vRemappedDirection = UtilityFunctions.GetVectorOfAngle(fRotation - (MathHelper.Pi / 2.0f));
            // A further quarter turn about Z makes vXDirection perpendicular to the bar direction,
            // so bars are spaced along it.
            Vector2 vXDirection = Vector2.Transform(vRemappedDirection, Matrix.CreateRotationZ(MathHelper.Pi / 2.0f));

            if (eViz != null)
            {
                int nFreqDenominator = m_oDensity.m_Value * 32;
                int nFreqIteration = 256 / nFreqDenominator;

                int nThickness = (int)m_oThicknessParam.m_Value;

                float fCurrMag = 0.0f;
                float fHalfOfScreen = m_oWidthParam.m_Value / 2.0f;

                for (int i = 0; i < nFreqDenominator; i++)
                {
                    // Bar i reads bin i * nFreqIteration, which is the bin Update wrote. The + 4
                    // keeps a silent bin visible as a 4-unit stub.
                    fCurrMag = (m_oCurrentValue[i * nFreqIteration]) * m_oHeightParam.m_Value + 4;

                    // Bars are spread evenly across Width and centred on ScreenPosition. With 32
                    // bars and Width 256, bar 0 sits at -128, bar 31 at +128, and the spacing is
                    // 256/31 ≈ 8.26. The divisor is at least 31, so it is never zero.
                    float fSplitScreenHalf = MathHelper.Lerp(-fHalfOfScreen, fHalfOfScreen, ((float)i) / ((float)(nFreqDenominator - 1)));

                    // Mirroring negates the offset, which reverses the left-to-right order of the
                    // bars without changing which way they grow.
                    Vector2 vRectLoc = ScreenPosition + (vXDirection * (bMirror ? -fSplitScreenHalf : fSplitScreenHalf));
                    Vector2 vTopLoc = ScreenPosition + (vRemappedDirection * fCurrMag) + (vXDirection * (bMirror ? -fSplitScreenHalf : fSplitScreenHalf));

                    UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, vRectLoc, vTopLoc, (float)nThickness, m_oColorSlot.ColorValue);
                }
            }
        }
    }
}
