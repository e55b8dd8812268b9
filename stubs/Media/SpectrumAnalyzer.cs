// Stand-in for the Xbox 360 media library and player: turns the mono PCM MediaPlayer has just played into VisualizationData
// (a 2048-point Hann-windowed radix-2 FFT, read out in 256 bands spaced logarithmically from 20 Hz to 20 kHz, 60 dB shown).
using System;

namespace Microsoft.Xna.Framework.Media
{
    internal sealed class SpectrumAnalyzer
    {
        private const int mc_nFftSize = 2048;
        private const int mc_nFftBits = 11;
        private const float mc_fMinFrequency = 20.0f;
        private const float mc_fMaxFrequency = 20000.0f;
        private const float mc_fDecibelRange = 60.0f; // a full-scale tone shows 1, 60 dB below it shows 0

        private readonly float[] m_afWindow = new float[mc_nFftSize];
        private readonly float[] m_afCos = new float[mc_nFftSize / 2];
        private readonly float[] m_afSin = new float[mc_nFftSize / 2];
        private readonly int[] m_anBitReverse = new int[mc_nFftSize];
        private readonly float[] m_afReal = new float[mc_nFftSize];
        private readonly float[] m_afImag = new float[mc_nFftSize];
        private readonly float[] m_afMagnitude = new float[mc_nFftSize / 2 + 1];
        private readonly float[] m_afBandLow = new float[VisualizationData.mc_nSize];
        private readonly float[] m_afBandHigh = new float[VisualizationData.mc_nSize];
        private int m_nBandSampleRate;

        public SpectrumAnalyzer()
        {
            for (int i = 0; i < mc_nFftSize; i++)
            {
                m_afWindow[i] = 0.5f - 0.5f * (float)Math.Cos(2.0 * Math.PI * i / mc_nFftSize);
                int nReversed = 0;
                for (int nBit = 0; nBit < mc_nFftBits; nBit++)
                {
                    nReversed |= ((i >> nBit) & 1) << (mc_nFftBits - 1 - nBit);
                }
                m_anBitReverse[i] = nReversed;
            }
            for (int i = 0; i < mc_nFftSize / 2; i++)
            {
                m_afCos[i] = (float)Math.Cos(2.0 * Math.PI * i / mc_nFftSize);
                m_afSin[i] = (float)Math.Sin(2.0 * Math.PI * i / mc_nFftSize);
            }
        }

        /// <summary>afHistory is a ring (length a power of two) holding mono frame n at n &amp; (length - 1);
        /// nEndFrame is the frame being heard now; frames before 0 count as silence.</summary>
        public void Analyze(float[] afHistory, long nEndFrame, int nSampleRate, VisualizationData oData)
        {
            int nMask = afHistory.Length - 1;

            for (int i = 0; i < VisualizationData.mc_nSize; i++)
            {
                long nFrame = nEndFrame - VisualizationData.mc_nSize + i;
                float fValue = nFrame >= 0 ? afHistory[nFrame & nMask] : 0.0f;
                oData.m_afSamples[i] = Math.Max(-1.0f, Math.Min(1.0f, fValue));
            }

            for (int i = 0; i < mc_nFftSize; i++)
            {
                long nFrame = nEndFrame - mc_nFftSize + i;
                int nSlot = m_anBitReverse[i];
                m_afReal[nSlot] = nFrame >= 0 ? afHistory[nFrame & nMask] * m_afWindow[i] : 0.0f;
                m_afImag[nSlot] = 0.0f;
            }
            Transform();

            // a Hann-windowed full-scale sine peaks at N/4
            for (int k = 0; k <= mc_nFftSize / 2; k++)
            {
                m_afMagnitude[k] = (float)Math.Sqrt(m_afReal[k] * m_afReal[k] + m_afImag[k] * m_afImag[k]) * 4.0f / mc_nFftSize;
            }

            SetupBands(nSampleRate);
            for (int nBand = 0; nBand < VisualizationData.mc_nSize; nBand++)
            {
                oData.m_afFrequencies[nBand] = ToLevel(BandMagnitude(nBand));
            }
        }

        /// <summary>In-place iterative radix-2 FFT; the input is already in bit-reversed order.</summary>
        private void Transform()
        {
            for (int nSize = 2; nSize <= mc_nFftSize; nSize *= 2)
            {
                int nHalf = nSize / 2;
                int nStep = mc_nFftSize / nSize;
                for (int nStart = 0; nStart < mc_nFftSize; nStart += nSize)
                {
                    for (int k = 0; k < nHalf; k++)
                    {
                        float fWr = m_afCos[k * nStep];
                        float fWi = -m_afSin[k * nStep];
                        int a = nStart + k;
                        int b = a + nHalf;
                        float fTr = fWr * m_afReal[b] - fWi * m_afImag[b];
                        float fTi = fWr * m_afImag[b] + fWi * m_afReal[b];
                        m_afReal[b] = m_afReal[a] - fTr;
                        m_afImag[b] = m_afImag[a] - fTi;
                        m_afReal[a] += fTr;
                        m_afImag[a] += fTi;
                    }
                }
            }
        }

        /// <summary>The FFT bin positions (fractional) where each band starts and ends.</summary>
        private void SetupBands(int nSampleRate)
        {
            if (nSampleRate == m_nBandSampleRate)
            {
                return;
            }
            m_nBandSampleRate = nSampleRate;
            double dRatio = Math.Pow(mc_fMaxFrequency / mc_fMinFrequency, 1.0 / VisualizationData.mc_nSize);
            for (int nBand = 0; nBand < VisualizationData.mc_nSize; nBand++)
            {
                m_afBandLow[nBand] = (float)(mc_fMinFrequency * Math.Pow(dRatio, nBand) * mc_nFftSize / nSampleRate);
                m_afBandHigh[nBand] = (float)(mc_fMinFrequency * Math.Pow(dRatio, nBand + 1) * mc_nFftSize / nSampleRate);
            }
        }

        /// <summary>The loudest bin inside the band, or for a band narrower than a bin the value between its two neighbours.</summary>
        private float BandMagnitude(int nBand)
        {
            int nLastBin = mc_nFftSize / 2;
            float fLow = m_afBandLow[nBand];
            float fHigh = m_afBandHigh[nBand];
            if (fLow >= nLastBin)
            {
                return 0.0f; // above the song's Nyquist frequency
            }

            int nFirst = Math.Max(1, (int)Math.Ceiling(fLow));
            int nLast = Math.Min(nLastBin, (int)Math.Floor(fHigh));
            if (nFirst <= nLast)
            {
                float fMax = 0.0f;
                for (int k = nFirst; k <= nLast; k++)
                {
                    fMax = Math.Max(fMax, m_afMagnitude[k]);
                }
                return fMax;
            }

            float fCentre = Math.Max(1.0f, Math.Min(nLastBin - 1, 0.5f * (fLow + fHigh)));
            int nBin = (int)fCentre;
            float fT = fCentre - nBin;
            return m_afMagnitude[nBin] * (1.0f - fT) + m_afMagnitude[nBin + 1] * fT;
        }

        private static float ToLevel(float fMagnitude)
        {
            if (fMagnitude <= 0.0f)
            {
                return 0.0f;
            }
            float fLevel = 1.0f + 20.0f * (float)Math.Log10(fMagnitude) / mc_fDecibelRange;
            return Math.Max(0.0f, Math.Min(1.0f, fLevel));
        }
    }
}
