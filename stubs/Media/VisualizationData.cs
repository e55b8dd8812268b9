// Stand-in for the Xbox 360 media library and player: what MediaPlayer.GetVisualizationData fills in place each frame:
// 256 Samples (-1..1, mono, the most recent heard) and 256 Frequencies (0..1, log power, bands logarithmic from 20 Hz to 20 kHz).
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Media
{
    public class VisualizationData
    {
        internal const int mc_nSize = 256;

        internal readonly float[] m_afSamples = new float[mc_nSize];
        internal readonly float[] m_afFrequencies = new float[mc_nSize];
        private readonly ReadOnlyCollection<float> m_oSamples;
        private readonly ReadOnlyCollection<float> m_oFrequencies;

        public VisualizationData()
        {
            m_oSamples = new ReadOnlyCollection<float>(m_afSamples);
            m_oFrequencies = new ReadOnlyCollection<float>(m_afFrequencies);
        }

        public ReadOnlyCollection<float> Samples
        {
            get { return m_oSamples; }
        }

        public ReadOnlyCollection<float> Frequencies
        {
            get { return m_oFrequencies; }
        }

        internal void Clear()
        {
            Array.Clear(m_afSamples, 0, mc_nSize);
            Array.Clear(m_afFrequencies, 0, mc_nSize);
        }
    }
}
