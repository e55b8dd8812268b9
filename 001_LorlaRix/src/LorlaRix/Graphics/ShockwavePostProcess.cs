/*
 * Sets up a full-screen shockwave distortion post-process on an XNA Effect. Each property caches
 * its value in a field and pushes it to the matching shader parameter. The parameters are looked
 * up in InitializeParameters, which needs the effect that LoadEffect loads. Before that lookup,
 * the null-conditional calls mean setters only store values. Wave color and view direction
 * together pick one of three shader techniques.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorlaRix;

namespace LorlaRix.Graphics
{
    public class ShockwavePostProcess : AlteredPostProcessEffect
    {
        /// <summary>
        /// Static, so all instances share it; LoadEffect reads it, so it must be set before an
        /// instance loads its effect.
        /// </summary>
        public static string EffectPath
        {
            get { return ms_szEffectPath; }
            set { ms_szEffectPath = value; }
        }
        
        public float WaveHalfWidth
        {
            get { return m_fWaveHalfWidth; }
            set
            {
                m_fWaveHalfWidth = value;
                // Assigning WaveDist to itself re-runs its setter, so the five band distances are
                // recomputed with the new half-width.
                WaveDist = WaveDist;
            }
        }

        public float WaveDist
        {
            get { return m_fWaveDist; }
            set
            {
                m_fWaveDist = value;

                // Splits the ring into five distances centred on WaveDist; with the defaults
                // (distance 50, half-width 40) they are 10, 30, 50, 70 and 90.
                m_oStartDistParam?.SetValue(m_fWaveDist - m_fWaveHalfWidth);
                m_oLowerMiddleDistParam?.SetValue(m_fWaveDist - m_fWaveHalfWidth * 0.5f);
                m_oWaveDistParam?.SetValue(m_fWaveDist);
                m_oUpperMiddleDistParam?.SetValue(m_fWaveDist + m_fWaveHalfWidth * 0.5f);
                m_oEndDistParam?.SetValue(m_fWaveDist + m_fWaveHalfWidth);
            }
        }

        public bool ViewDirection
        {
            get { return m_bViewDireciton; }
            set
            {
                // The technique is switched only on an actual change, so repeated assignments of
                // the same value do nothing.
                if(m_bViewDireciton != value)
                {
                    m_bViewDireciton = value;

                    if (m_bViewDireciton)
                    {
                        mEffect.CurrentTechnique = mEffect.Techniques["ShockwaveViewDirection"];
                    }
                    else
                    {
                        // Leaving view-direction mode restores the technique that the current
                        // WaveColor would select.
                        if (WaveColor == Color.White)
                        {
                            mEffect.CurrentTechnique = mEffect.Techniques["Shockwave"];
                        }
                        else
                        {
                            mEffect.CurrentTechnique = mEffect.Techniques["ShockwaveColored"];
                        }
                    }
                }
            }
        }

        public Vector2 WaveOrigin
        {
            get { return m_oWaveOrigin; }
            set
            {
                m_oWaveOrigin = value;

                m_oWavePixelOriginParam?.SetValue(m_oWaveOrigin);
            }
        }

        public Vector2 ScreenSize
        {
            get { return m_oScreenSize; }
            set
            {
                m_oScreenSize = value;
                // The screen diagonal is the farthest a wave can travel; at 1280x720 it is about
                // 1468.6.
                m_fMaxDist = m_oScreenSize.Length();

                m_oScreenSizeParam?.SetValue(m_oScreenSize);
                // Texel size is the per-pixel step in texture coordinates, e.g. 1/1280 by 1/720; a
                // zero component gives infinity.
                m_oTexelSizeParam?.SetValue(new Vector2(1.0f / m_oScreenSize.X, 1.0f / m_oScreenSize.Y));
            }
        }

        public float MaxDist
        {
            get { return m_fMaxDist; }
        }

        public float DistortionPower
        {
            get { return m_fDistortionPower; }
            set
            {
                m_fDistortionPower = value;
                m_oDistortionPowerParam?.SetValue(m_fDistortionPower);
            }
        }

        public Color WaveColor
        {
            get { return m_oWaveColor; }
            set
            {
                // In view-direction mode the technique stays fixed, and only the color value is
                // stored and uploaded.
                if (!m_bViewDireciton)
                {
                    if (m_oWaveColor != value)
                    {
                        // White selects the plain technique and any other color the colored one,
                        // but only when the color differs from the stored one.
                        if (value == Color.White)
                        {
                            mEffect.CurrentTechnique = mEffect.Techniques["Shockwave"];
                        }
                        else
                        {
                            mEffect.CurrentTechnique = mEffect.Techniques["ShockwaveColored"];
                        }
                    }
                }
                // Stored after the technique check, because that check compares against the
                // previous color.
                m_oWaveColor = value;
                m_oWaveColorParam?.SetValue(value.ToVector4());
            }
        }

        protected override void LoadEffect()
        {
            // Loaded through the shared content manager, using the static EffectPath.
            mEffect = GameCore.mContent.Load<Effect>(ms_szEffectPath); 
        }

        protected override void InitializeParameters()
        {
            m_oStartDistParam = mEffect.Parameters["StartDist"];
            m_oLowerMiddleDistParam = mEffect.Parameters["LowerMiddleDist"];
            m_oWaveDistParam = mEffect.Parameters["WaveDist"];
            m_oUpperMiddleDistParam = mEffect.Parameters["UpperMiddleDist"];
            m_oEndDistParam = mEffect.Parameters["EndDist"];
            m_oWavePixelOriginParam = mEffect.Parameters["WavePixelOrigin"];
            m_oScreenSizeParam = mEffect.Parameters["ScreenSize"];
            m_oTexelSizeParam = mEffect.Parameters["TexelSize"];
            m_oDistortionPowerParam = mEffect.Parameters["DistortionPower"];
            m_oWaveColorParam = mEffect.Parameters["WaveColor"];

            // The base class's own parameter setup runs after these lookups.
            base.InitializeParameters();
        }

        
        protected EffectParameter m_oStartDistParam;
        protected EffectParameter m_oLowerMiddleDistParam;
        protected EffectParameter m_oWaveDistParam;
        protected EffectParameter m_oUpperMiddleDistParam;
        protected EffectParameter m_oEndDistParam;

        protected EffectParameter m_oViewDirectionParam;

        bool m_bViewDireciton = false;

        protected EffectParameter m_oWavePixelOriginParam;
        /// <summary>
        /// The defaults assume a 1280x720 screen with the wave starting at its centre, until
        /// ScreenSize and WaveOrigin are set.
        /// </summary>
        float m_fWaveHalfWidth = 40.0f;
        float m_fWaveDist = 50.0f;
        Vector2 m_oScreenSize = new Vector2(1280.0f, 720.0f);
        float m_fMaxDist = new Vector2(1280.0f, 720.0f).Length();
        Vector2 m_oWaveOrigin = new Vector2(1280.0f / 2.0f, 720.0f / 2.0f);
        float m_fDistortionPower = 0.25f;
        Color m_oWaveColor = Color.White;

        protected EffectParameter m_oScreenSizeParam;
        protected EffectParameter m_oTexelSizeParam;
        protected EffectParameter m_oDistortionPowerParam;
        protected EffectParameter m_oWaveColorParam;

        static string ms_szEffectPath = "Shockwave";
    }
}
