/*
 * Tracks one frequency band of a shared VisualizationData. Each Update averages the band's levels
 * that reach the threshold and records how far that average moved since the previous Update. Reset
 * runs a single Update so the stored previous level matches the current data.
 */
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using LorlaRix;

namespace Gravity
{
    public class VisualizationGroup
    {
        private VisualizationData m_oVisData;
        private int m_nFreqIndexMin;
        private int m_nFreqIndexMax;
        private float m_fPreviousLevel;
        private float m_fLevelDifference;
        private float m_fAverageLevel;
        private float m_fThreshold;

        public float LevelDifference
        {
            get { return m_fLevelDifference; }
        }

        public float FreqIndexMin
        {
            get { return m_nFreqIndexMin; }
        }

        public float FreqIndexMax
        {
            get { return m_nFreqIndexMax; }
        }

        public float AverageLevel
        {
            get { return m_fAverageLevel; }
        }

        public float Threshold
        {
            get { return m_fThreshold; }
        }

        public VisualizationGroup(VisualizationData oVisData, int nFreqIndexMin, int nFreqIndexMax, float fThreshold)
        {
            m_oVisData = oVisData;
            m_nFreqIndexMin = nFreqIndexMin;
            m_nFreqIndexMax = nFreqIndexMax;
            m_fThreshold = fThreshold;
        }

        public void Update(GameTime gameTime)
        {
            float fLevelSum = 0.0f;
            int nNumLevels = 0;
            // The band is inclusive at both ends and cut off at the data's length. Levels below
            // the threshold are skipped rather than counted as zero; for example, levels 0.2, 0.6
            // and 0.8 with a threshold of 0.5 average 0.7.
            for (int i = m_nFreqIndexMin; i <= m_nFreqIndexMax && i < m_oVisData.Frequencies.Count; i++)
            {
                if (m_oVisData.Frequencies[i] >= m_fThreshold)
                {
                    nNumLevels++;
                    fLevelSum += m_oVisData.Frequencies[i];
                }
            }

            if (nNumLevels == 0) //Prevent divide by zero error
                m_fAverageLevel = 0.0f;
            else
                m_fAverageLevel = fLevelSum / nNumLevels;

            // Continuing the example, a previous average of 0.4 gives a difference of 0.3.
            m_fLevelDifference = m_fAverageLevel - m_fPreviousLevel;
            m_fPreviousLevel = m_fAverageLevel;
        }

        public void Reset()
        {
            Update(GameCore.mGameTime);
        }
    }
}
