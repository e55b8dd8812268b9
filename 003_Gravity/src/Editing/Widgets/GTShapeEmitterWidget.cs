/*
 * Defines an editor widget that emits particles from its screen position, working on a particle
 * system obtained by cloning a shared template in WidgetResources. The constructor builds two
 * creation parameters (shape index and size) and two controller slots (particle color and an
 * add-particles trigger), and the Populate overrides append them to the lists the base class
 * fills. Each Update copies the current slot and parameter values onto the particle system, adds
 * particles when the trigger fires, then advances the system. Draw only renders the particle
 * system.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.GUI;

namespace Gravity.Editing.Widgets.GeometryTheme
{
	class GTShapeEmitterWidget : IWidget
	{
		/// <summary>
		/// One descriptor shared by every instance; the class name, ID and version getters all
		/// delegate to it.
		/// </summary>
		public static GTShapeEmitterWidgetClassDesc m_oClassDesc = new GTShapeEmitterWidgetClassDesc();
		/// <summary>
		/// Preset list shared by all emitter instances and handed out by the descriptor's
		/// GetPresets.
		/// </summary>
		public static WidgetPresetList m_oPresetList = new WidgetPresetList();

		#region Data

		/// <summary>
		/// Spawn delay bounds passed to the trigger slot; the minimum is also reused as the lower
		/// bound of the Size parameter.
		/// </summary>
		private const float mc_fMinSpawnDelay = 0.2f;
		private const float mc_fMaxSpawnDelay = 2.0f;

		#endregion

		#region Data - Constructor Parameters

		WidgetIntParameter						m_oShapeIndexParam;
		WidgetFloatParameter					m_oParticleSizeParam;
		ColorControllerSlot						m_oParticleColorSlot;

		#endregion
		#region Data - ControllerSlots

		#endregion

		private ParticleSystem					m_oParticleSystem;

		/// <summary>
		/// Middle spawn delay passed to the trigger slot alongside the minimum and maximum.
		/// </summary>
		private const float						mc_fBaseSpawnDelay = 0.04f;
		public TriggerControllerSlot			m_AddParticlesSlot;

		#region Logic - General Property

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

		#endregion
		#region Logic - Constructor

		public GTShapeEmitterWidget()
		{
			m_oShapeIndexParam = new WidgetIntParameter();
			m_oShapeIndexParam.m_Value = 0;
			m_oShapeIndexParam.m_Name = "Shape";
			m_oShapeIndexParam.m_Minimum = 0;
			// The maximum is the last valid index into GeometryThemeParticleShapes, which Update
			// indexes with this value; for example, four shapes give a range of 0 to 3.
			m_oShapeIndexParam.m_Maximum = WidgetResources.GeometryThemeParticleShapes.Length - 1;

			m_oParticleSizeParam = new WidgetFloatParameter();
			m_oParticleSizeParam.m_Name = "Size";
			m_oParticleSizeParam.m_Minimum = mc_fMinSpawnDelay;
			m_oParticleSizeParam.m_Maximum = 2;
			m_oParticleSizeParam.m_Value = 1.0f;

			m_oParticleColorSlot = new ColorControllerSlot( 0.5f, 1, 2, 0.05f, 0.5f );

			// All later property changes in Update go to the object returned by Clone, not to
			// WidgetResources.GTParticleSystem directly.
			m_oParticleSystem = WidgetResources.GTParticleSystem.Clone();

			m_AddParticlesSlot = new TriggerControllerSlot( 0.5f, 0.1f, 2, 0.0225f,
				mc_fMinSpawnDelay, mc_fBaseSpawnDelay, mc_fMaxSpawnDelay );
			m_AddParticlesSlot.m_Name = "Add Particles";
		}

		public override void PopulateCreationParameterSet( List<WidgetParameter> paramList )
		{
			base.PopulateCreationParameterSet( paramList );

			paramList.Add( m_oShapeIndexParam );
			paramList.Add( m_oParticleSizeParam );
		}

		public override void PopulateControllerSlots( List<ControllerSlot> slots )
		{
			base.PopulateControllerSlots( slots );

			slots.Add( m_oParticleColorSlot );
			slots.Add( m_AddParticlesSlot );
		}

		#endregion
		#region Logic - Render Mode

		public override WidgetRenderMode RenderMode
		{
			get
			{
				return WidgetRenderMode.Custom;
			}
		}

		#endregion 
		#region Logic - Update

		public override void Draw()
		{
			m_oParticleSystem.Draw( GameCore.mGameTime );
		}

		public override void Update( GameTime gameTime )
		{
			base.Update( gameTime );

			// Min and max get the same color, and the scale range below gets the same size for
			// both ends, so particles share one color and one size.
			m_oParticleSystem.MinColor = m_oParticleColorSlot.ColorValue;
			m_oParticleSystem.MaxColor = m_oParticleColorSlot.ColorValue;

			// Re-read every frame so that changes to the Shape parameter take effect; the index
			// relies on the value staying within the 0..Length-1 range set in the constructor.
			m_oParticleSystem.SetTexture( WidgetResources.GeometryThemeParticleShapes[m_oShapeIndexParam.m_Value] );
			m_oParticleSystem.Scale = new FloatRange( m_oParticleSizeParam.m_Value, m_oParticleSizeParam.m_Value );

			// The trigger is reset before particles are added, so one firing adds one batch,
			// placed at the widget's current ScreenPosition.
			if ( m_AddParticlesSlot.TriggerNow )
			{
				m_AddParticlesSlot.ResetTrigger();
				m_oParticleSystem.AddParticles( ScreenPosition );
			}

			// Runs after any AddParticles call above, so a batch added this frame is part of this
			// frame's update.
			m_oParticleSystem.Update( gameTime );
		}

		#endregion
	}
}
