/*
 * A widget that draws the current visualizer's raw samples as a connected line. The constructor
 * builds the size, thickness and density parameters and the color and rotation slots, which the
 * Populate methods hand to the editor. Update picks a number of evenly spaced samples from the
 * 256-entry buffer and eases each stored value toward its new sample. Draw joins consecutive
 * stored values with line quads centered on the widget's screen position, along axes rotated
 * either by a fixed angle or by an angle that accumulates the rotation controller's value over
 * time. Samples are read and drawn only when the current visualizer is a CustomVis.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using LorlaRix;
using LorlaRix.GUI;
using LorlaRix.Graphics;
using Gravity.Editing.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Gravity.Editing.Widgets.MiniViz
{
	class Oscilloscope : IWidget
	{
		public static OscilloscopeWidgetClassDesc m_oClassDesc = new OscilloscopeWidgetClassDesc();
		public static WidgetPresetList m_oPresetList = new WidgetPresetList();

		// creation/creation parameters
		public WidgetFloatParameter m_oWidthParam;
		public WidgetFloatParameter m_oHeightParam;
		public WidgetFloatParameter m_oThicknessParam;
		public ColorControllerSlot m_oColorSlot;
        public WidgetIntParameter m_oDensity;
        public ControllerSlot m_oRotationSlot;
        private float m_fControllerRotationOffset;

		/// <summary>
		/// Indexed by i * dataStep, so at lower densities only every dataStep-th entry is used.
		/// </summary>
		private float[] m_oLerpTargets = new float[256];
		private float[] m_oCurrentValue = new float[256];

		public Oscilloscope()
			: base()
		{
			// Color changes when the controller's rise times a multiplier of 0.5 to 2 (base 1)
			// exceeds 0.05, fading over 0.5 seconds.
			m_oColorSlot = new ColorControllerSlot(0.5f, 1f, 2f, 0.05f, 0.5f);
            m_oDensity = new WidgetIntParameter();
            m_oDensity.m_Name = "Density";
            m_oDensity.m_Value = 1;
            m_oDensity.m_Minimum = 1;
            // Density 1 to 8 gives 32 to 256 points, which keeps indices inside the 256-entry
            // arrays.
            m_oDensity.m_Maximum = 8;

			m_oWidthParam = new WidgetFloatParameter();
			m_oWidthParam.m_Name = "Width";
			m_oWidthParam.m_Value = (256.0f);
			m_oWidthParam.m_Minimum = (128.0f);
			m_oWidthParam.m_Maximum = (1200.0f);

			m_oHeightParam = new WidgetFloatParameter();
			m_oHeightParam.m_Name = "Height";
			m_oHeightParam.m_Value = (64.0f);
			m_oHeightParam.m_Minimum = (64.0f);
			m_oHeightParam.m_Maximum = (700.0f);

			m_oThicknessParam = new WidgetFloatParameter();
			m_oThicknessParam.m_Name = "Thickness";
			m_oThicknessParam.m_Value = (4.0f);
			m_oThicknessParam.m_Minimum = (1.0f);
			m_oThicknessParam.m_Maximum = (8.0f);

            m_oRotationSlot = new ControllerSlot();
            m_oRotationSlot.m_Name = "Rotation";
            // Without a controller the multiplier is the angle in radians; with one, the
            // controller value times it is used as a rate.
            m_oRotationSlot.m_MinimumMultiplier = -MathHelper.Pi;
            m_oRotationSlot.m_MaximumMultiplier = MathHelper.Pi;
            m_oRotationSlot.m_Multiplier = 0.0f;
		}

		#region IWidget Functionality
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

		public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
		{
			base.PopulateCreationParameterSet(paramList);
			paramList.Add(m_oWidthParam);
			paramList.Add(m_oHeightParam);
			paramList.Add(m_oThicknessParam);
            paramList.Add(m_oDensity);
		}

		public override void PopulateControllerSlots(List<ControllerSlot> slots)
		{
			base.PopulateControllerSlots(slots);
			slots.Add(m_oColorSlot);
            slots.Add(m_oRotationSlot);
		}

		public override WidgetRenderMode RenderMode { get { return WidgetRenderMode.Instant; } }

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

            int numPoints = m_oDensity.m_Value * 32;
            // Integer division: density 3 gives 96 points and a step of 2, so indices run 0 to
            // 190; density 8 gives step 1 over all 256.
            int dataStep = 256 / numPoints;

            Gravity.Visualization.Visualizers.CustomVis csVis = IVisualizer.CurrentVisualizer as Gravity.Visualization.Visualizers.CustomVis;

			if (csVis != null)
			{
				System.Collections.ObjectModel.ReadOnlyCollection<float> oSamples = csVis.m_oControllerDataSet.m_oVisData.Samples;

                for (int i = 0; i < numPoints; i++)
                {
                    // Reads Samples at indices up to 255.
                    m_oLerpTargets[i * dataStep] = oSamples[i * dataStep];

                    // Each Update closes 44% of the gap to the new sample, smoothing the line.
                    m_oCurrentValue[i * dataStep] = MathHelper.Lerp(m_oCurrentValue[i * dataStep], m_oLerpTargets[i * dataStep], 0.44f);
                }
			}
		}

		public override void Draw()
		{
			Gravity.Visualization.Visualizers.CustomVis csVis = IVisualizer.CurrentVisualizer as Gravity.Visualization.Visualizers.CustomVis;

            float rotation = 0.0f;

            if (m_oRotationSlot.m_Connected != null)
            {
                // Controller value times multiplier acts as radians per second, integrated using
                // the global game time because Draw receives none.
                m_fControllerRotationOffset += m_oRotationSlot.GetControllerValue() * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds;
                // Keeps the accumulated angle in the -pi to pi range.
                m_fControllerRotationOffset = MathHelper.WrapAngle(m_fControllerRotationOffset);
                rotation = m_fControllerRotationOffset;
            }
            else
            {
                rotation = m_oRotationSlot.m_Multiplier;
            }
            Vector2 upVec = UtilityFunctions.GetVectorOfAngle(rotation - MathHelper.PiOver2);
            // rightVec is upVec turned a further quarter turn; amplitudes go along upVec and width
            // along rightVec.
            Vector2 rightVec = Vector2.Transform(upVec, Matrix.CreateRotationZ(MathHelper.PiOver2));

			if (csVis != null)
			{
                int numPoints = m_oDensity.m_Value * 32;
                int dataStep = 256 / numPoints;

                float width = m_oWidthParam.m_Value;
                float height = m_oHeightParam.m_Value;

				// Scaled then truncated to whole pixels.
				int thickness = (int)(m_oThicknessParam.m_Value * Globals.CurrentSpriteScaling);

				Vector2 startPoint, endPoint;

				float amp1 = 0.0f, amp2 = 0.0f;

				float halfWidth = width / 2.0f;
                // numPoints points give numPoints - 1 segments spanning -halfWidth to +halfWidth;
                // width 256 with 32 points gives about 8.26 units per segment.
                for (int i = 0; i < numPoints - 1; i++)
				{
					// A stored value of 1 reaches half the height from the center line.
					amp1 = m_oCurrentValue[i * dataStep] * height * 0.5f;
                    amp2 = m_oCurrentValue[(i + 1) * dataStep] * height * 0.5f;

                    float x1 = MathHelper.Lerp(-halfWidth, halfWidth, (float)i / (numPoints - 1));
                    float x2 = MathHelper.Lerp(-halfWidth, halfWidth, (float)(i + 1) / (numPoints - 1));

					Vector2 pos = GameCore.mCamera.WorldToScreenLocation(UtilityFunctions.Vec2ToVec3(ScreenPosition));
                    startPoint = pos + (upVec * amp1 * Globals.CurrentSpriteScaling + rightVec * x1 * Globals.CurrentSpriteScaling);
                    endPoint = pos + (upVec * amp2 * Globals.CurrentSpriteScaling + rightVec * x2 * Globals.CurrentSpriteScaling);

					UtilityFunctions.Draw2dLineWithQuad(
						Globals.mWhiteTexture,
						startPoint,
						endPoint,
						thickness,
						m_oColorSlot.ColorValue);
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Describes the widget type to the editor: class ID 10, version 2, Mini_Visualizers category,
	/// creating new Oscilloscope instances and sharing its static preset list.
	/// </summary>
	class OscilloscopeWidgetClassDesc : IWidgetClassDesc
	{
		public override string GetClassName()
		{
			return "Oscilloscope";
		}

		public override string Description
		{
			get { return "A configurable Oscilloscope - presents the music's raw data in waves."; }
		}

		public override IWidget Create()
		{
			return new Oscilloscope();
		}

		public override Texture2D GetIcon()
		{
			return WidgetResources.icon_Oscilloscope;
		}

		public override WidgetPresetList GetPresets()
		{
			return Oscilloscope.m_oPresetList;
		}

		public override bool HasPresets()
		{
			return true;
		}

		public override int GetClassID() { return 10; }
		public override int GetClassVersion() { return 2; }
		public override WidgetCategory Category { get { return WidgetCategory.Mini_Visualizers; } }
	}
}
