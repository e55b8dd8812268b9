/*
 * Pairs a settings object with a post-process effect loaded from the "Effects\InversePP" asset.
 * Assigning Settings selects technique 0 when InvertColors is true and technique 1 otherwise.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gravity
{
    /// <summary>
    /// Settings for the inverse post processing effect.
    /// </summary>
    public class PostProcessSettings
    {
        bool m_InvertColors = true;
        Color m_BlendColor = Color.White;

        public bool InvertColors { get { return m_InvertColors; } set { m_InvertColors = value; } }
        public Color BlendColor { get { return m_BlendColor; } set { m_BlendColor = value; } }

        public PostProcessSettings()
        {
            this.InvertColors = true;
            this.BlendColor = Color.White;
        }

        public PostProcessSettings(bool bInvertColors, Color blendColor)
        {
            InvertColors = bInvertColors;
            this.BlendColor = blendColor;
        }
    }

    public class InversePostProcess : LorlaRix.Graphics.AlteredPostProcessEffect
    {
        public PostProcessSettings m_oSettings = new PostProcessSettings();
        public PostProcessSettings Settings
        {
            get { return m_oSettings; }
            set 
            { 
                m_oSettings = value;
                // The technique changes only when Settings is assigned; changing InvertColors on
                // the current object has no effect until it is assigned again. mEffect must
                // already be loaded.
                mEffect.CurrentTechnique = mEffect.Techniques[m_oSettings.InvertColors ? 0 : 1];
            }
        }

        /// <summary>
        /// Load the inverse effect
        /// </summary>
        protected override void LoadEffect()
        {
            mEffect = LorlaRix.GameCore.mContent.Load<Effect>(@"Effects\InversePP");
        }
    }
}
