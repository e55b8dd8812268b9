/*
 * Implements an editor widget that spawns expanding, fading rings drawn with a shockwave texture
 * centred on its screen position. Each firing of the Creation trigger appends a SubShockwave whose
 * starting velocity comes from the Speed parameter, scaled by the controller's value difference
 * when a controller is connected. Update ages every ring, removes expired ones, and integrates
 * velocity and scale. Draw renders every remaining ring with its own colour, opacity, scale and
 * depth, then calls the base Draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Graphics;
using LorlaRix.GUI;

namespace Gravity.Editing.Widgets
{
	class ShockwaveGeneratorWidget : IWidget
	{
		public static ShockwaveGeneratorClassDesc m_oClassDesc = new ShockwaveGeneratorClassDesc();
		public static WidgetPresetList m_oPresetList = new WidgetPresetList();

		/// <summary>
		/// The minimum spawn delay is also reused as the lower bound of the Lifetime parameter.
		/// </summary>
		private const float mc_fMinSpawnDelay = 0.5f;
		private const float mc_fMaxSpawnDelay = 2.0f;

		private const float mc_fBaseSpawnDelay = 1.0f;

		#region Data

		/// <summary>
		/// A value type, so Update copies each entry out of the list, changes the copy, and stores
		/// it back at the same index; changing the copy alone would leave the list untouched.
		/// </summary>
		public struct SubShockwave
		{
			public float fScale;
			public float fVelocity;
			public float fAcceleration;

			public Color oColor;
			/// <summary>
			/// Opacity from 0 to 1; it stays at 1 until the ring's final quarter second.
			/// </summary>
			public float fOpactiy;

			public float fMaxLifeTime;
			public float fCurrentLifeTime;

			public SubShockwave( float scale, float velocity, float acceleration, Color color, float opacity, float lifeTime )
			{
				fScale = scale;
				fVelocity = velocity;
				fAcceleration = acceleration;

				oColor = color;
				fOpactiy = opacity;

				// The current lifetime counts down from the maximum; Draw uses the ratio of the
				// two to compute the layer depth.
				fCurrentLifeTime = fMaxLifeTime = lifeTime;
			}
		}

		#endregion

		#region Data - General Properties

		/// <summary>
		/// Active rings in creation order; removals in Update keep the remaining order.
		/// </summary>
		private List<SubShockwave> m_oShockwaves = new List<SubShockwave>();

		#endregion
		#region Data - Constructor Parameters

		ColorControllerSlot						m_oColorSlot;

		WidgetFloatParameter					m_oLifeTimeParam;
		WidgetFloatParameter					m_oSpeedParam;

		#endregion
		#region Data - ControllerSlots

		TriggerControllerSlot					m_oCreationSlot;
	
		#endregion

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

		public ShockwaveGeneratorWidget()
		{
			m_oColorSlot = new ColorControllerSlot( 0.5f, 1, 2, 0.05f, 0.5f );

			m_oLifeTimeParam = new WidgetFloatParameter();
			m_oLifeTimeParam.m_Name = "Lifetime";
			m_oLifeTimeParam.Maximum = 4;
			m_oLifeTimeParam.Minimum = mc_fMinSpawnDelay;
			m_oLifeTimeParam.Value = 1.0f;

			m_oSpeedParam = new WidgetFloatParameter();
			m_oSpeedParam.m_Name = "Speed";
			m_oSpeedParam.Maximum = 3;
			m_oSpeedParam.Minimum = 0.25f;
			m_oSpeedParam.Value = 1.0f;

			m_oCreationSlot = new TriggerControllerSlot( mc_fMinSpawnDelay, 1, mc_fMaxSpawnDelay, 0.0225f,
				0.5f, 1.0f, 2.0f );

			m_oCreationSlot.m_Name = "Creation";
		}

		public override void PopulateCreationParameterSet( List<WidgetParameter> paramList )
		{
			base.PopulateCreationParameterSet( paramList );

			paramList.Add( m_oLifeTimeParam );
			paramList.Add( m_oSpeedParam );
		}

		public override void PopulateControllerSlots( List<ControllerSlot> slots )
		{
			base.PopulateControllerSlots( slots );

			slots.Add( m_oCreationSlot );
			slots.Add(m_oColorSlot);
		}

		#endregion
		#region Logic - Update

		public override void Update( GameTime gameTime )
		{
			base.Update( gameTime );

			if ( m_oCreationSlot.TriggerNow )
			{
				m_oCreationSlot.ResetTrigger();

				// Spawn Shockwave!
				if ( m_oCreationSlot.m_Connected != null )
				{
					// The speed is scaled by how far the difference exceeds the slot threshold;
					// for example, Speed 1 with a difference of 0.05 against a threshold of 0.025
					// gives a starting velocity of 2.
					float value = m_oCreationSlot.GetControllerValueDifference();

					// Every ring starts at scale 0.25, full opacity and a negative acceleration of
					// -0.1, so its expansion slows over time.
					m_oShockwaves.Add( new SubShockwave( 0.25f, m_oSpeedParam.Value * ( value / m_oCreationSlot.m_fThreshold ), -0.1f,
						m_oColorSlot.ColorValue, 1.0f, m_oLifeTimeParam.Value ) );
				}
				else
				{
					// Without a connected controller, the starting velocity is just the Speed
					// parameter.
					m_oShockwaves.Add( new SubShockwave( 0.25f, m_oSpeedParam.Value, -0.1f, m_oColorSlot.ColorValue, 1.0f, m_oLifeTimeParam.Value ) );
				}
			}

			// Update Shockwaves
			for ( int i = 0; i < m_oShockwaves.Count; ++i )
			{
				SubShockwave oShockwave = m_oShockwaves[i];

				// Elapsed seconds are subtracted, so a ring lasts about Lifetime seconds of game
				// time.
				oShockwave.fCurrentLifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

				if ( oShockwave.fCurrentLifeTime <= 0 )
				{
					// RemoveAt shifts later entries down by one, so decrementing i makes the loop
					// revisit the same index.
					m_oShockwaves.RemoveAt( i );
					i--;
					continue;
				}

				// The scale step below reads fVelocity from the list entry, which is the value
				// before this frame's acceleration, because the copy is only written back at the
				// end; with velocity 1 and a 0.1 s frame, scale grows by 0.1 while the copy's
				// velocity becomes 0.99.
				oShockwave.fVelocity += m_oShockwaves[i].fAcceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
				oShockwave.fScale += m_oShockwaves[i].fVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

				// Linear fade over the last quarter second; for example, 0.1 s left gives opacity
				// 0.4.
				if ( oShockwave.fCurrentLifeTime < 0.25f )
				{
					oShockwave.fOpactiy = ( oShockwave.fCurrentLifeTime / 0.25f );
				}

				// The modified copy must be written back, or none of this frame's changes persist.
				m_oShockwaves[i] = oShockwave;
			}
		}

		public override void Draw()
		{
			// Draw Shockwaves
			Vector2 vOrigin = new Vector2( WidgetResources.ShockwaveTexture.Width / 2,
				WidgetResources.ShockwaveTexture.Height / 2 );

			// The origin is the texture centre, so each ring scales around ScreenPosition; the
			// layer depth goes from 0 at spawn toward 1 as the remaining lifetime runs out.
			for ( int i = 0; i < m_oShockwaves.Count; ++i )
			{
				GameCore.mSpriteBatch.Draw( WidgetResources.ShockwaveTexture, ScreenPosition, null,
					UtilityFunctions.ApplyOpacityToColor( m_oShockwaves[i].oColor, m_oShockwaves[i].fOpactiy ), 0,
					vOrigin, m_oShockwaves[i].fScale, SpriteEffects.None, 1 - ( m_oShockwaves[i].fCurrentLifeTime / m_oShockwaves[i].fMaxLifeTime ) );
			}

			base.Draw();
		}

		#endregion
		#region Logic - Render Mode

		public override WidgetRenderMode RenderMode
		{
			get
			{
				return WidgetRenderMode.Ordered;
			}
		}

		#endregion
	}
}
