/*
 * Bursts particles at random points inside a rectangle centred on the widget's screen position.
 * Each Update refreshes the rectangle, copies the colour slot and size parameter into the widget's
 * particle system, and adds one burst when the trigger slot fires; Draw then renders that system.
 * The width and height parameters are half-extents, and every corner is clamped to the GameCore
 * outside bounds. In edit mode an outline of the rectangle fades in while either area parameter is
 * selected and fades out otherwise. The companion class description supplies the name, ID,
 * version, icon, category and presets for these widgets.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.Utility_Classes;

namespace Gravity.Editing.Widgets.Fireworks
{
	public class SpiderWidget : IWidget
	{
		/// <summary>
		/// The minimum and base delays feed the trigger slot's timing in the constructor.
		/// </summary>
		const float mc_fMinSpawnDelay = 0.2f;
		const float mc_fMaxSpawnDelay = 2.0f;
		const float mc_fBaseSpawnDelay = 0.4f;

		WidgetFloatParameter m_oAreaWidthParam;
		WidgetFloatParameter m_oAreaHeightParam;
		/// <summary>
		/// Outline opacity from 0 to 1, moved by 3 per second, so a full fade in or out takes about
		/// a third of a second.
		/// </summary>
		float m_fAreaRenderAlpha;

		/// <summary>
		/// The corners are kept separately because clamping can move each one on its own.
		/// </summary>
		Vector2 m_oAreaUpperLeft;
		Vector2 m_oAreaUpperRight;
		Vector2 m_oAreaLowerRight;
		Vector2 m_oAreaLowerLeft;

		WidgetFloatParameter m_oParticleSizeParam;
		ColorControllerSlot m_oParticleColorSlot;
		ParticleSystem m_oParticleSystem;

		public TriggerControllerSlot m_oTriggerSlot;

		/// <summary>
		/// With both defaults at 100 the rectangle spans 200 by 200 around the widget, before
		/// clamping.
		/// </summary>
		void SetupAreaParams()
		{
			m_oAreaWidthParam  = new WidgetFloatParameter();
			m_oAreaWidthParam.m_Name = "Area Width";
			m_oAreaWidthParam.m_Maximum = 600.0f;
			m_oAreaWidthParam.m_Minimum = 50.0f;
			m_oAreaWidthParam.m_Value = 100.0f;

			m_oAreaHeightParam  = new WidgetFloatParameter();
			m_oAreaHeightParam.m_Name = "Area Height";
			m_oAreaHeightParam.m_Maximum = 350.0f;
			m_oAreaHeightParam.m_Minimum = 50.0f;
			m_oAreaHeightParam.m_Value = 100.0f;

			UpdateArea();
		}

		/// <summary>
		/// The -1 values never equal a real size, since both minimums are 50, so the first
		/// UpdateArea always computes the corners.
		/// </summary>
		float m_fLastAreaWidth = -1.0f;
		float m_fLastAreaHeight = -1.0f;
		Vector2 m_oLastAreaCenter = new Vector2(-1,-1);

		void UpdateArea()
		{
			// check to see if we need to recalculate the area
			if(m_fLastAreaWidth != m_oAreaWidthParam.m_Value || 
				m_fLastAreaHeight != m_oAreaHeightParam.m_Value ||
				m_oLastAreaCenter != ScreenPosition)
			{
				// Caching the inputs lets the per-frame call skip all work while nothing has moved
				// or changed.
				m_fLastAreaWidth = m_oAreaWidthParam.m_Value;
				m_fLastAreaHeight = m_oAreaHeightParam.m_Value;
				m_oLastAreaCenter = ScreenPosition;

				// Example: centre (400,300) with width 100 and height 50 gives upper left
				// (300,250) and lower right (500,350).
				m_oAreaUpperLeft  = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
				m_oAreaUpperRight = ScreenPosition + new Vector2( m_oAreaWidthParam.m_Value, -m_oAreaHeightParam.m_Value);
				m_oAreaLowerRight = ScreenPosition + new Vector2( m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);
				m_oAreaLowerLeft  = ScreenPosition + new Vector2(-m_oAreaWidthParam.m_Value, m_oAreaHeightParam.m_Value);

				// now clamp them to the outside area as we don't want to cause lag with unnecesary particles

				if(m_oAreaUpperLeft.X < GameCore.ms_oOutsideUpperLeft.X)
					m_oAreaUpperLeft.X = GameCore.ms_oOutsideUpperLeft.X;

				// Each left corner is clamped to the same X bound and each right corner to the
				// same bound, so the corners still form an axis-aligned rectangle.
				if(m_oAreaLowerLeft.X < GameCore.ms_oOutsideUpperLeft.X)
					m_oAreaLowerLeft.X = GameCore.ms_oOutsideUpperLeft.X;

				if(m_oAreaUpperRight.X > GameCore.ms_oOutsideLowerRight.X)
					m_oAreaUpperRight.X = GameCore.ms_oOutsideLowerRight.X;

				if(m_oAreaLowerRight.X > GameCore.ms_oOutsideLowerRight.X)
					m_oAreaLowerRight.X = GameCore.ms_oOutsideLowerRight.X;


				if(m_oAreaUpperLeft.Y < GameCore.ms_oOutsideUpperLeft.Y)
					m_oAreaUpperLeft.Y = GameCore.ms_oOutsideUpperLeft.Y;

				if(m_oAreaUpperRight.Y < GameCore.ms_oOutsideUpperLeft.Y)
					m_oAreaUpperRight.Y = GameCore.ms_oOutsideUpperLeft.Y;

				if(m_oAreaLowerRight.Y > GameCore.ms_oOutsideLowerRight.Y)
					m_oAreaLowerRight.Y = GameCore.ms_oOutsideLowerRight.Y;

				if(m_oAreaLowerLeft.Y > GameCore.ms_oOutsideLowerRight.Y)
					m_oAreaLowerLeft.Y = GameCore.ms_oOutsideLowerRight.Y;
			}
		}

		/// <summary>
		/// Only the upper-left, upper-right and lower-left corners are read, which works because
		/// the clamping keeps paired corners on shared X and Y values.
		/// </summary>
		Vector2 RandomPointInArea()
		{
			return new Vector2(UtilityFunctions.RandBet(m_oAreaUpperLeft.X, m_oAreaUpperRight.X),
							   UtilityFunctions.RandBet(m_oAreaUpperLeft.Y, m_oAreaLowerLeft.Y));
		}

		void RenderArea(GameTime gameTime, WidgetParameter selectedParameter)
		{
			// fade in/out the rendering of the area

			if( selectedParameter == m_oAreaHeightParam ||
				selectedParameter == m_oAreaWidthParam)
			{
				// if we're alreay at max alpha then don't bother
				if(m_fAreaRenderAlpha < 1.0f)
				{
					// Scaling by elapsed seconds keeps the fade independent of frame rate; at 60
					// frames per second each step is 0.05, reaching full opacity after 20 frames.
					m_fAreaRenderAlpha += 3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;

					if(m_fAreaRenderAlpha > 1.0f)
						m_fAreaRenderAlpha = 1.0f;
				}
			} 
			else if(selectedParameter != m_oAreaHeightParam &&
					selectedParameter != m_oAreaWidthParam)
			{
				if(m_fAreaRenderAlpha > 0.0f)
				{
					m_fAreaRenderAlpha -= 3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;

					if(m_fAreaRenderAlpha < 0.0f)
						m_fAreaRenderAlpha = 0.0f;
				}
			}

			// Drawing is skipped entirely once the outline has fully faded.
			if(m_fAreaRenderAlpha > 0.0f)
			{
				// Each edge is drawn twice: first as an 8-pixel light line, then as a 4-pixel dark
				// line on top. Extending the ends by half the line width closes the corners.
				Color darkColor    = UtilityFunctions.ApplyOpacityToColor(Color.Black, m_fAreaRenderAlpha);
				Color lightColor = UtilityFunctions.ApplyOpacityToColor(Color.White, m_fAreaRenderAlpha);

				// first draw a light outline along the sides

				UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(4,0), m_oAreaUpperRight + new Vector2(4,0), 8.0f, lightColor);
				UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0,4), m_oAreaUpperRight - new Vector2(0,4), 8.0f, lightColor);
				UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(4,0), m_oAreaLowerLeft, 8.0f, lightColor);
				UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0,4), m_oAreaLowerLeft + new Vector2(0,4), 8.0f, lightColor);

				// then draw a dark outline over it

				UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(2,0), m_oAreaUpperRight + new Vector2(2,0), 4.0f, darkColor);
				UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight + new Vector2(0,2), m_oAreaUpperRight - new Vector2(0,2), 4.0f, darkColor);
				UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaLowerRight - new Vector2(2,0), m_oAreaLowerLeft + new Vector2(2,0), 4.0f, darkColor);
				UtilityFunctions.Draw2dLineWithQuad(Globals.mWhiteTexture, m_oAreaUpperLeft - new Vector2(0,2), m_oAreaLowerLeft + new Vector2(0,2), 4.0f, darkColor);
			}
		}

		public static SpiderWidgetClassDesc m_oClassDesc = new SpiderWidgetClassDesc();
		public static WidgetPresetList m_oPresetList = new WidgetPresetList();

		public SpiderWidget()
		{
			SetupAreaParams();

			m_oParticleSizeParam = new WidgetFloatParameter();
			m_oParticleSizeParam.m_Name = "Size";
			m_oParticleSizeParam.m_Minimum = 0.5f;
			m_oParticleSizeParam.m_Maximum = 2.0f;
			m_oParticleSizeParam.m_Value = 1.0f;

			m_oParticleColorSlot = new ColorControllerSlot(0.5f, 1.0f, 2.0f, 0.05f, 0.5f);

			m_oParticleSystem = WidgetResources.FWSpiderParticleSystem.Clone();

			// The Explosions trigger decides when Update adds a burst.
			m_oTriggerSlot     = new TriggerControllerSlot(0.5f, 1.0f, 4.0f, 0.05f, mc_fMinSpawnDelay, mc_fBaseSpawnDelay, 2.0f);
			m_oTriggerSlot.m_Name = "Explosions";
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

		/// <summary>
		/// The widget's own parameters follow whatever the base class adds, in the order size,
		/// width, height.
		/// </summary>
		public override void PopulateCreationParameterSet(List<WidgetParameter> paramList)
		{
			 base.PopulateCreationParameterSet(paramList);
			paramList.Add(m_oParticleSizeParam);
			paramList.Add(m_oAreaWidthParam);
			paramList.Add(m_oAreaHeightParam);
		}

		public override void PopulateControllerSlots(List<ControllerSlot> slots)
		{
			base.PopulateControllerSlots(slots);
			slots.Add(m_oParticleColorSlot);
			slots.Add(m_oTriggerSlot);
		}

		public override void Draw()
		{
			// Draw takes no time argument, so the shared GameCore game time is passed to the
			// particle system.
			m_oParticleSystem.Draw(GameCore.mGameTime);
		}

		public override void RenderEditMode(GameTime gameTime, WidgetParameter selectedParameter)
		{
			base.RenderEditMode(gameTime, selectedParameter);
			RenderArea(gameTime, selectedParameter);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Refreshing the area first means a burst this frame uses the current position and
			// size.
			UpdateArea();

			// The slot colour is written both to MaxColor and to the second value of the colour
			// curve; the size parameter sets a scale range up to 1.4 times its value, so 1.0 gives
			// 1.0 to 1.4.
			m_oParticleSystem.MaxColor = m_oParticleColorSlot.ColorValue;
			((ValueCurve<Color>)m_oParticleSystem.ColorCurve).Values[1] =  m_oParticleColorSlot.ColorValue;
			m_oParticleSystem.Scale    = new FloatRange(m_oParticleSizeParam.m_Value, m_oParticleSizeParam.m_Value * 1.4f);

			if(m_oTriggerSlot.TriggerNow)
			{
				// Resetting before spawning makes one firing of the trigger add exactly one burst.
				m_oTriggerSlot.ResetTrigger();
				m_oParticleSystem.AddParticles(RandomPointInArea());
			}

			// The system is updated after adding particles, so a new burst advances in the same
			// frame it appears.
			m_oParticleSystem.Update(gameTime);
		}

		public override WidgetRenderMode RenderMode
		{
			get{return WidgetRenderMode.Custom;}
		}
	}

	/// <summary>
	/// Creates SpiderWidget instances and supplies the metadata the widget returns through its
	/// GetWidgetClass methods.
	/// </summary>
	public class SpiderWidgetClassDesc : IWidgetClassDesc
	{
		public override string GetClassName()
		{
			return "Spider Explosion";
		}

		public override string Description
		{
			get{
				return "A fireworks explosion that creates many sparks in a spherical fashion";
			}
		}

		public override IWidget Create()
		{
			return new SpiderWidget();
		}

		public override Texture2D GetIcon()
		{
			return WidgetResources.icon_SpiderExp;
		}

		public override int GetClassID()
		{
			// SpiderWidget reports this ID through GetWidgetClassID, and the version below through
			// GetWidgetClassVersion.
			return 23;
		}

		public override int GetClassVersion()
		{
			return 3;
		}

		public override WidgetCategory Category
		{
			get{return WidgetCategory.Fireworks;}
		}

		public override bool HasPresets()
		{
			return true;
		}

		public override WidgetPresetList GetPresets()
		{
			// Returns the static list held by SpiderWidget, so every caller works with one shared
			// preset list.
			return SpiderWidget.m_oPresetList;
		}
	}
}
