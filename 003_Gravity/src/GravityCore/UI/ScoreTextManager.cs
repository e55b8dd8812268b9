/*
 * Shows short-lived pop-up text from a fixed pool of 60 slots held in parallel arrays, where a
 * slot is active while its timer is above 0. AddText claims the first idle slot. Update counts
 * each active timer down, derives opacity and scale from the fade-in, hold and fade-out phases,
 * and drifts the text upward. Draw renders active slots as shadowed, centred text, inverting
 * colors when the game config asks for it. Text added while all slots are busy is dropped.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LorlaRix;
using LorlaRix.GUI;
#endregion

namespace Gravity.UI
{
    public class ScoreTextManager
    {
        public const int mc_nMaxScoreText = 60;
        /// <summary>
        /// Defaults for the short AddText overload: 1.1 s lifetime with 0.25 s fade-in and
        /// fade-out, rising 25 units per second at base scale 0.8.
        /// </summary>
        public const float mc_fTotalTime = 1.1f;
        public const float mc_fFadeInTime = 0.25f;
        public const float mc_fFadeOutTime = 0.25f;
        public const float mc_fMoveSpeed = 25f;
        public const float mc_fTextScale = .8f;

        /// <summary>
        /// Parallel arrays indexed by slot number; every entry for a slot is rewritten when AddText
        /// claims it.
        /// </summary>
        private string[] m_aszText = new string[mc_nMaxScoreText];
        private Vector2[] m_aoPosition = new Vector2[mc_nMaxScoreText];
        private Color[] m_aoColor = new Color[mc_nMaxScoreText];
        private float[] m_afTimer = new float[mc_nMaxScoreText];
        private float[] m_afTotalTime = new float[mc_nMaxScoreText];
        private float[] m_afFadeInTime = new float[mc_nMaxScoreText];
        private float[] m_afFadeOutTime = new float[mc_nMaxScoreText];
        private float[] m_afScale = new float[mc_nMaxScoreText];
        private float[] m_afOpacity = new float[mc_nMaxScoreText];
        private float[] m_afMoveSpeed = new float[mc_nMaxScoreText];
        private float[] m_afBaseTextScale = new float[mc_nMaxScoreText];

        public ScoreTextManager()
        {
            for (int i = 0; i < mc_nMaxScoreText; i++)
            {
                m_aszText[i] = "";
                m_aoPosition[i] = Vector2.Zero;
                m_aoColor[i] = Color.Black;
                m_afTimer[i] = 0;
                m_afTotalTime[i] = 0;
                m_afFadeInTime[i] = 0;
                m_afFadeOutTime[i] = 0;
                m_afOpacity[i] = 0;
                m_afScale[i] = 0;
                m_afMoveSpeed[i] = 0;
            }
        }

        /// <summary>
        /// During fade-in the scale shrinks from 1 + 4 = 5 down to 1 as opacity rises to 1.
        /// </summary>
        public const float mc_fMaxTextScaleMult = 4.0f;

        /// <summary>
        /// The timer counts down from the total time, so fade-in covers the first FadeInTime
        /// seconds and fade-out the last FadeOutTime seconds.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < mc_nMaxScoreText; i++)
            {
                if (m_afTimer[i] > 0)
                {
                    m_afTimer[i] -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if ( m_afTimer[i] > (m_afTotalTime[i] - m_afFadeInTime[i])   )
                    {
                        // With total 1.1 and fade-in 0.25, a timer of 1.0 gives (1.0 − 0.85) /
                        // 0.25 = 0.6, so opacity 0.4 and scale 1 + 0.6 × 4 = 3.4.
                        m_afOpacity[i] = m_afTimer[i] - (m_afTotalTime[i] - m_afFadeInTime[i]);
                        m_afOpacity[i] /= m_afFadeInTime[i];
                        m_afOpacity[i] = 1.0f - m_afOpacity[i];

                        m_afScale[i] = 1.0f + ((1.0f - m_afOpacity[i]) * mc_fMaxTextScaleMult);
                    }
                    else if (m_afTimer[i] < m_afFadeOutTime[i])
                    {
                        // Opacity falls linearly to 0 as the timer runs out: a timer of 0.1 with
                        // fade-out 0.25 gives 0.4.
                        m_afOpacity[i] = m_afTimer[i] / m_afFadeOutTime[i];

                        m_afScale[i] = 1f;
                    }
                    else
                    {
                        m_afOpacity[i] = 1.0f;

                        m_afScale[i] = 1.0f;
                    }
                    // Text drifts upward because screen Y decreases.
                    m_aoPosition[i].Y -= m_afMoveSpeed[i] * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
            }

        }

        public void Draw()
        {
            for (int i = 0; i < mc_nMaxScoreText; i++)
            {
                if (m_afTimer[i] > 0)
                {
                    Color col = m_aoColor[i];
                    // A missing game config leaves the color unchanged.
                    if (Globals.mGameConfig != null && Globals.mGameConfig.bInvertColors)
                        col = UtilityFunctions.InvertColor(col);

                    // Final scale is base × phase scale × 0.5, e.g. 0.8 × 1 × 0.5 = 0.4 once the
                    // fade-in ends.
                    UtilityFunctions.DrawShadowedText(m_aoPosition[i], m_afBaseTextScale[i] * m_afScale[i] * .5f, m_aszText[i],
                        Globals.mGameFontTitleLarge, TextAlign.Center, UtilityFunctions.ApplyOpacityToColor( col, m_afOpacity[i]));
                }
            }
        }

        /// <summary>
        /// Uses the class defaults and does not force the text, so the pop-up text setting decides.
        /// </summary>
        public void AddText(Vector2 position, string text, Color color)
        {
            AddText(position, text, color, mc_fTextScale, mc_fMoveSpeed, mc_fTotalTime, mc_fFadeInTime, mc_fFadeOutTime, false);
        }

        public void AddText(Vector2 position, string text, Color color, float fBaseTextScale, float fMoveSpeed, float fTotalTime, float fFadeInTime, float fFadeOutTime, bool bForceText)
        {
            // Nothing is added when no game config exists, or when pop-up text is off and
            // bForceText is false.
            if (Globals.mGameConfig != null)
            {
                if (Globals.mGameConfig.bShowPopUpText || bForceText)
                {
                    for (int i = 0; i < mc_nMaxScoreText; i++)
                    {
                        // Takes the first idle slot; setting its timer to the total time marks it
                        // active.
                        if (m_afTimer[i] <= 0)
                        {
                            m_afTimer[i] = fTotalTime;
                            m_afOpacity[i] = 0f;
                            m_afScale[i] = mc_fMaxTextScaleMult;
                            m_aoColor[i] = color;
                            m_aoPosition[i] = position;
                            m_aszText[i] = text;
                            m_afTotalTime[i] = fTotalTime;
                            m_afFadeInTime[i] = fFadeInTime;
                            m_afFadeOutTime[i] = fFadeOutTime;
                            m_afMoveSpeed[i] = fMoveSpeed;
                            m_afBaseTextScale[i] = fBaseTextScale;
                            return;
                        }
                    }
                }
            }
        }
    }
}
