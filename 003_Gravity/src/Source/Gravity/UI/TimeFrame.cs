/*
 * Shows the end-game countdown in a template-built frame centred near the top of the play area.
 * FadeIn and FadeOut drive a ControlFader and set an active flag, and FadeIn also captures the
 * shared countdown timer. Each Update reformats the time as minutes, seconds and hundredths. While
 * the frame is active and not mid-fade, Update also dims it toward 0.4 whenever a player well or
 * an active game token lies inside its bounds, and restores it to full opacity otherwise.
 */
using System;
using System.Collections.Generic;
using Gravity.Game_Objects;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LorlaRix;
using LorlaRix.GUI;

namespace Gravity.UI
{
    public class TimeFrame : Frame
    {
        private Control m_oCtrlBackground;
        private Label m_oLblTimeText;

        public System.Text.StringBuilder m_oTimeBuilder = new System.Text.StringBuilder();

        private bool m_bActive = false;
        private float m_fCurrentTime = 0;

        public TimeFrame()
            : base(0, 0, 64, 64)
        {
            ApplyOpacityToChildren = true;

            // The template supplies both the final bounds and the child controls, and the two
            // lookups below expect it to define controls named Background and TimeText.
            GUITemplate oTemplate = GameCore.mContent.Load<GUITemplate>("GUI Templates\\TimeFrame");

            this.Bounds = oTemplate.BestBounds;
            AutoCreateChildControls(oTemplate);

            m_oCtrlBackground = AutoCreateDictionary["Background"];
            m_oLblTimeText = AutoCreateDictionary["TimeText"] as Label;
            m_oLblTimeText.ForeColor = Color.Orange;

            base.ControlAnimator = new ControlFader(1.0f);
            // Centres the frame between the inside bounds and places it 10 pixels below their top.
            // It uses the template bounds, so it has to come after they are set.
            this.Location = new Point(
                (int)((GameCore.ms_oInsideUpperLeft.X + GameCore.ms_oInsideLowerRight.X) * 0.5f) - Bounds.Width / 2,
                (int)GameCore.ms_oInsideUpperLeft.Y + 10
            );

            Opacity = 0f;
        }

        public void FadeIn()
        {
            m_bActive = true;
            (this.ControlAnimator as ControlFader).FadeIn();
            // Captured here so the label still has a value once AllPlayersDead stops Update from
            // refreshing it.
            m_fCurrentTime = GravityGame.ms_fEndGameCountDownTimer;
        }

        public void FadeOut()
        {
            m_bActive = false;
            (this.ControlAnimator as ControlFader).FadeOut();
        }

        public override float Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                base.Opacity = value;
                // Cuts the background to 70% of whatever opacity it holds after the base setter,
                // keeping it fainter than the text. Every assignment to Opacity passes through
                // here, including the dimming steps in Update.
                m_oCtrlBackground.Opacity *= 0.7f;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Opacity <= 0 || !IsVisible)
                return;

            // Once all players are dead the displayed time freezes at its last value.
            if (!GravityGame.AllPlayersDead)
            {
                m_fCurrentTime = GravityGame.ms_fEndGameCountDownTimer;
                if (m_fCurrentTime > 30f)
                    m_fCurrentTime = 30f;
            }

            // Example: 27.5 gives minutes 0, seconds 27 and hundredths 50, so the label reads
            // 0:27:50.
            int minutes = (int)(m_fCurrentTime / 60f);
            int seconds = (int)m_fCurrentTime - (minutes * 60);
            int mSeconds = (int)((m_fCurrentTime - ((minutes * 60) + seconds)) * 100.0f);

            m_oTimeBuilder.Remove(0, m_oTimeBuilder.Length);
            m_oTimeBuilder.AppendFormat("{0}:{1:d2}:{2:d2}", minutes, seconds, mSeconds);

            m_oLblTimeText.Text = m_oTimeBuilder.ToString();

            // Skipped while the fader is animating, so this dimming doesn't fight a fade in
            // progress.
            if (m_bActive && (this.ControlAnimator as ControlFader).FadeDirection == FadeDirection.None)
            {
                bool bPointUnderMouse = false;
                for (int i = 0; i < GravityGame.ms_oPlayerWells.Count; i++)
                {
                    Vector2 v2Location = GravityGame.ms_oPlayerWells[i].NonScaledScreenLocation;
                    if (Bounds.Contains(new Point((int)v2Location.X, (int)v2Location.Y)))
                    {
                        bPointUnderMouse = true;
                        break;
                    }
                }

                if (!bPointUnderMouse)
                {
                    for (int i = 0; i < GravityGame.ms_oActiveGameTokens.Count; i++)
                    {
                        Vector2 v2Location = GravityGame.ms_oActiveGameTokens[i].NonScaledScreenLocation;
                        if (Bounds.Contains(new Point((int)v2Location.X, (int)v2Location.Y)))
                        {
                            bPointUnderMouse = true;
                            break;
                        }
                    }
                }

                // Fades down at 3 per second to a floor of 0.4 while something is under the frame,
                // and recovers at 1 per second up to full opacity.
                if (bPointUnderMouse)
                {
                    if (Opacity > 0.4f)
                    {
                        Opacity -= 3.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (Opacity < 0.4f)
                        {
                            Opacity = 0.4f;
                        }
                    }
                }
                else
                {
                    if (Opacity < 1)
                    {
                        Opacity += 1.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (Opacity > 1)
                        {
                            Opacity = 1;
                        }
                    }
                }
            }
        }
    }
}
