/*
 * Controllers produce one value per frame, nominally between 0 and 1, that widgets read through
 * slots. Each Update first copies the current value into the previous one, then the subclass
 * writes a new value, so GetValueDifference reports the change made by the latest Update. The sine
 * controller derives its value from total game time, the random controller eases toward a random
 * target re-chosen on a timer, and the frequency controller blends levels from chosen groups of
 * the data set passed to Update.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using LorlaRix;
using LorlaRix.GUI;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Gravity.Editing
{
	public abstract class Controller
	{
        public string m_Name = "Controller";
		public float m_PreviousValue, m_Value; // between 0.0 and 1.0
		public int m_Index;
		
		protected Controller() {}

		/// <summary>
		/// Overrides call this before writing m_Value; calling it afterwards would copy the new
		/// value into the previous one and make the difference zero.
		/// </summary>
		public virtual void Update(GameTime gameTime, ControllerDataSet currentDataSet) 
        {
            m_PreviousValue = m_Value;
        }
        
		public virtual float GetCurrentValue() 
        {
            return m_Value;
        }
        
		public virtual float GetPreviousValue() 
        {
            return m_PreviousValue;
        }
        
		public virtual float GetValueDifference() 
        {
            return m_Value - m_PreviousValue; 
        }
	}
	
	public class SineWaveController : Controller
	{
        public float m_fRate = 1.0f;
        
        public SineWaveController() {}
        
		public override void Update(GameTime gameTime, ControllerDataSet currentDataSet)
		{
            base.Update(gameTime, currentDataSet);
			// Abs folds the negative half-wave, so the value repeats every 1/m_fRate seconds; with
			// rate 1 it is 1 at 0.5 s and 0 at 1 s.
			m_Value = (float)Math.Abs(Math.Sin(gameTime.TotalGameTime.TotalSeconds * MathHelper.Pi * m_fRate));
		}
	}
	
	public class RandomValueController : Controller
	{
		public float m_fTimer, m_fCurrentVal;
		public float m_fNewValTime = 0.25f;
		
		public RandomValueController()
		{
			m_fTimer = m_fNewValTime;
			m_fCurrentVal = (float)GameCore.mRandom.NextDouble();
			// Current and previous start equal, so no change is reported before the first Update.
			m_Value = m_fCurrentVal;
			m_PreviousValue = m_Value;
		}

		public override void Update(GameTime gameTime, ControllerDataSet currentDataSet)
		{
            base.Update(gameTime, currentDataSet);
			// Moves 40% of the remaining gap on every call regardless of frame time, e.g. 0.2
			// toward 0.7 gives 0.4.
			m_Value = MathHelper.Lerp(m_Value, m_fCurrentVal, 0.4f);
			
			m_fTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (m_fTimer <= 0.0f)
			{
				// The timer resets to the full interval, so any overshoot below zero is dropped
				// rather than carried over.
				m_fTimer = m_fNewValTime;
				m_fCurrentVal = (float)GameCore.mRandom.NextDouble();
			}
		}
	}

	public class SimpleFreqController : Controller
	{
		/// <summary>
		/// Indices into currentDataSet.m_FrequencyDataGroups; each must be a valid index there.
		/// </summary>
		public List<int> m_ActiveDataSets;
        public SimpleFreqBlendType m_BlendType;
        public float m_fAttenuator = 1.0f;
        public float m_fCutoff = 1.0f;
		
		public SimpleFreqController()
		{
			m_Value = 0.0f;
			m_ActiveDataSets = new List<int>();
		    m_BlendType = SimpleFreqBlendType.Average;
            m_Name = "FreqSimple";
		}
		
		public override void Update(GameTime gameTime, ControllerDataSet currentDataSet)
		{
            base.Update(gameTime, currentDataSet);
		    
			// With no groups chosen the value is 0 and the attenuator and cutoff are skipped.
			if (m_ActiveDataSets.Count == 0)
			{
				m_Value = 0;
				return;
			}

			if (m_BlendType == SimpleFreqBlendType.Average)
			{
				float accum = 0.0f;
				for (int i = 0; i < m_ActiveDataSets.Count; ++i)
				{
					accum += currentDataSet.m_FrequencyDataGroups[m_ActiveDataSets[i]].AverageLevel;
				}
                // Levels 0.2 and 0.6 average to 0.4.
                m_Value = accum / m_ActiveDataSets.Count;
			}
			else if (m_BlendType == SimpleFreqBlendType.Maximum)
			{
                // Starting at 0 means negative samples never win the maximum.
                m_Value = 0.0f;
				for (int i = 0; i < m_ActiveDataSets.Count; ++i)
				{
					float sample = currentDataSet.m_FrequencyDataGroups[m_ActiveDataSets[i]].AverageLevel;
					if (sample > m_Value)
                    {
                        m_Value = sample;
                    }
				}
            }
            else if (m_BlendType == SimpleFreqBlendType.Minimum)
            {
                // Starting at 1 means samples above 1 never win the minimum.
                m_Value = 1.0f;
                for (int i = 0; i < m_ActiveDataSets.Count; ++i)
                {
                    float sample = currentDataSet.m_FrequencyDataGroups[m_ActiveDataSets[i]].AverageLevel;
                    if (sample < m_Value)
                    {
                        m_Value = sample;
                    }
                }
            }
            // E.g. 0.8 with attenuator 0.5 gives 0.4, which a cutoff of 0.3 clamps to 0.3; the
            // clamp also floors negatives at 0.
            m_Value *= m_fAttenuator;
            m_Value = MathHelper.Clamp(m_Value, 0.0f, m_fCutoff);
		}
	}
}
