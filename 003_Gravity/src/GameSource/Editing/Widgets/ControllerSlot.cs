using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.GUI;

namespace Gravity.Editing.Widgets
{
	/// <summary>
	/// a slot that widgets can expose for connecting controllers to animate the widget
	/// in some way (game data changes, music changes, random numbers... etc)
	/// </summary>
	public class ControllerSlot : WidgetParameter
	{
		/// <summary>
		/// Null means no controller is connected. Every getter then returns 0.
		/// </summary>
		public Controller m_Connected;

		public float m_Multiplier = 1.0f;

		public float m_MinimumMultiplier = -1000.0f;
		public float m_MaximumMultiplier = 1000.0f;

		public int m_LoadTimeControllerIndex = -1;

		/// <summary>
		/// Returns the raw value of the controller slot, without the multiplier applied.
		/// </summary>
		/// <returns>Float.</returns>
		public float GetRawValue()
		{
			if(m_Connected == null)
			{
				return 0.0f;
			}
			return m_Connected.GetCurrentValue();
		}

		/// <summary>
		/// Returns the previous value of the controller slot, without the multiplier applied.
		/// </summary>
		/// <returns>Float.</returns>
		public float GetPreviousRawValue()
		{
			if(m_Connected == null)
			{
				return 0.0f;
			}
			return m_Connected.GetPreviousValue();
		}

		/// <summary>
		/// Returns the raw value minus the previous value, without multiplier applied.
		/// </summary>
		/// <returns>Float.</returns>
		public float GetRawValueDifference()
		{
			return GetRawValue() - GetPreviousRawValue();
		}

		/// <summary>
		/// Returns the controller value with the multiplier applied.
		/// </summary>
		/// <returns>Float.</returns>
		public float GetControllerValue()
		{
			if (m_Connected == null)
			{
				return 0.0f;
			}
			return m_Connected.GetCurrentValue() * m_Multiplier;
		}

		/// <summary>
		/// Gets the previous controller value, times the multiplier.
		/// </summary>
		/// <returns>Float.</returns>
		public float GetPreviousControllerValue()
		{
			if (m_Connected == null)
			{
				return 0.0f;
			}
			return m_Connected.GetPreviousValue() * m_Multiplier;
		}

		/// <summary>
		/// Gets the controller value difference, times the multiplier.
		/// </summary>
		/// <returns>Float.</returns>
		public float GetControllerValueDifference()
		{
			return GetControllerValue() - GetPreviousControllerValue();
		}

		public override WidgetParameter Clone()
		{
			// This is a shallow copy, so the clone shares the same connected Controller instance.
			return (WidgetParameter)MemberwiseClone();
		}

		/// <summary>
		/// Updates the controller slot.
		/// </summary>
		/// <param name="gameTime">Game time.</param>
		public virtual void Update(GameTime gameTime) {}
	}

	/// <summary>
	/// A controller slot for a color-animating widget.
	/// </summary>
	public class ColorControllerSlot : ControllerSlot
	{
		private Color m_oLerpFromColor = Color.White, m_oLerpToColor = Color.White, m_oColor = Color.White;
		private float m_fThreshold;

		private float m_fTotalLerpTime, m_fLerpTimer;

		/// <summary>
		/// the resulting colour from this controller
		/// </summary>
		public Color ColorValue
		{
			get { return m_oColor; }
			set { m_oColor = value; }
		}

		public ColorControllerSlot(float fMinMult, float fBaseMult, float fMaxMult, float fThreshold, float fLerpTime)
		{
			m_Name = "Color";
			ColorValue = Color.White;
			m_MaximumMultiplier = fMaxMult;
			m_MinimumMultiplier = fMinMult;
			m_Multiplier = fBaseMult;
			m_fThreshold = fThreshold;

			m_fTotalLerpTime = fLerpTime;
		}

		/// <summary>
		/// Without a controller the color stays where it is.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			if (m_Connected != null)
			{
				// lerping
				if (m_oLerpToColor != m_oColor)
				{
					m_fLerpTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

					if (m_fLerpTimer < m_fTotalLerpTime) // still gotta lerp some stuff
					{
						// The fade runs from 0 to 1 over the lerp time. With a 0.5 s fade, 0.2 s
						// elapsed gives 40%.
						float proportion = m_fLerpTimer / m_fTotalLerpTime;
						m_oColor = Color.Lerp(m_oLerpFromColor, m_oLerpToColor, proportion);
					}
					else
					{
						m_oColor = m_oLerpToColor; // done lerping
					}
				}

				// assigning new lerp to color
				float change = m_Connected.GetValueDifference();
				change *= m_Multiplier;
				// Only a rise in the value larger than the threshold picks a new color. A negative
				// multiplier turns falls into triggers. Fading from the current color avoids a
				// jump mid-fade.
				if (change > m_fThreshold)
				{
					m_oLerpFromColor = m_oColor;
					m_oLerpToColor = ColorSelector.GetRandomColor();
					m_fLerpTimer = 0.0f;
				}
			}
		}
	}

	/// <summary>
	/// a controller slot for a trigger-animating widget
	/// </summary>
	public class TriggerControllerSlot : ControllerSlot
	{
		private float
			m_fMinTriggerDelay,
			m_fMaxTriggerDelay,
			m_fBaseTriggerDelay,
			m_fSpawnDelayTimer;

		public float m_fThreshold;

		private bool m_bTriggerActive;
		public bool TriggerNow
		{
			get { return m_bTriggerActive; }
		}

		public TriggerControllerSlot(float fMinMult, float fBaseMult, float fMaxMult, float fThreshold, float fMinDelay, float fBaseDelay, float fMaxDelay)
		{
			m_Name = "Trigger";

			m_MaximumMultiplier = fMaxMult;
			m_MinimumMultiplier = fMinMult;
			m_Multiplier = fBaseMult;

			m_fThreshold = fThreshold;

			m_fMinTriggerDelay = fMinDelay;
			m_fMaxTriggerDelay = fMaxDelay;
			m_fBaseTriggerDelay = fBaseDelay;

			// The first delay is random between 0 and the base delay, which spreads out the first
			// triggers of slots created together.
			m_fSpawnDelayTimer = m_fBaseTriggerDelay * (float)GameCore.mRandom.NextDouble();
		}

		public override void Update(GameTime gameTime)
		{
			m_fSpawnDelayTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

			// When connected, a rise above the threshold fires once the delay has elapsed. When
			// not connected, it fires whenever the delay has elapsed. The caller consumes it with
			// ResetTrigger, which restarts the delay.
			if ((m_Connected != null) && (m_fSpawnDelayTimer <= 0.0f))
			{
				float change = m_Connected.GetValueDifference();

				change *= m_Multiplier;

				if (change > m_fThreshold)
				{
					m_bTriggerActive = true;
				}
			}
			else if ((m_Connected == null) && (m_fSpawnDelayTimer <= 0.0f))
			{
				m_bTriggerActive = true;
			}
			else
			{
				m_bTriggerActive = false;
			}
		}

		public void ResetTrigger()
		{
			m_bTriggerActive = false;
			if (m_Connected != null)
			{
				m_fSpawnDelayTimer = m_fBaseTriggerDelay;
			}
			else
			{
				// The denominator is negative. With a multiplier range of 0 to 2, a multiplier of
				// 0 gives intensity 1 and the maximum delay, 1 gives 0.5, and 2 gives 0 and the
				// minimum delay.
				float intensity = (m_Multiplier - m_MinimumMultiplier) / (m_MinimumMultiplier - m_MaximumMultiplier);
				intensity = 1.0f - Math.Abs(intensity);
				m_fSpawnDelayTimer = MathHelper.Lerp(m_fMinTriggerDelay, m_fMaxTriggerDelay, intensity);
			}
		}
	}
}
