/*
 * Fades a GUI control's back and fore colors toward target colors over time. Each LerpTo or
 * LerpFromAndTo overload reads the control's current colors as the start, picks a target, sets the
 * fade duration and resets elapsed time to zero. Animate, run once per frame with GameTime, adds
 * elapsed seconds and writes interpolated colors back to the control until it matches the targets.
 * AnimatedControl must be assigned before any of these calls, since each one reads it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LorlaRix;
using LorlaRix.GUI;

namespace Gravity
{
    public class ControlColorLerper : ControlAnimator
    {
        public float PercentLerp { get { return mTimeThisLerp / mCurrentLerpTime; } }
        /// <summary>
        /// Judged by comparing the control's actual colors with the targets, not by elapsed time,
        /// so a fade whose start already equals its target reports false at once.
        /// </summary>
        public bool IsLerping { get { return ((AnimatedControl.BackColor != mLerpToBackColor) || (!bIgnoreForeColor && AnimatedControl.ForeColor != mLerpToForeColor)); } }

        protected float mDefaultLerpTime, mCurrentLerpTime, mTimeThisLerp;

        protected Color
            mLerpFromBackColor = Color.White,
            mLerpToBackColor = Color.White,
            mLerpFromForeColor = Color.White,
            mLerpToForeColor = Color.White;

        /// <summary>
        /// Public base colors that the percentage overloads darken toward black; Clone does not
        /// carry them over.
        /// </summary>
        public Color
            mDefaultBackColor = Color.White,
            mDefaultForeColor = Color.White;

        protected bool bIgnoreForeColor;

        public ControlColorLerper(float lerpTime)
        {
            mCurrentLerpTime = mDefaultLerpTime = lerpTime;
        }

        public ControlColorLerper(float lerpTime, Color defaultBackColor, Color defaultForeColor)
        {
            mDefaultBackColor = defaultBackColor;
            mDefaultForeColor = defaultForeColor;
            mCurrentLerpTime = mDefaultLerpTime = lerpTime;
        }

        /// <summary>
        /// fColorPerc scales from black to the default colors: 1 targets the defaults, 0 targets
        /// black, and 0.5 with a white default gives about half-brightness grey at full alpha.
        /// </summary>
        public void LerpTo(float fColorPerc)
        {
            mCurrentLerpTime = mDefaultLerpTime;
            mLerpFromBackColor = AnimatedControl.BackColor;
            mLerpFromForeColor = AnimatedControl.ForeColor;

            mLerpToBackColor = Color.Lerp(Color.Black, mDefaultBackColor, fColorPerc);
            mLerpToForeColor = Color.Lerp(Color.Black, mDefaultForeColor, fColorPerc);
            mTimeThisLerp = 0;
            bIgnoreForeColor = false;
        }

        public void LerpTo(float fColorPerc, float fFadeTime)
        {
            mCurrentLerpTime = fFadeTime;
            mLerpFromBackColor = AnimatedControl.BackColor;
            mLerpFromForeColor = AnimatedControl.ForeColor;

            mLerpToBackColor = Color.Lerp(Color.Black, mDefaultBackColor, fColorPerc);
            mLerpToForeColor = Color.Lerp(Color.Black, mDefaultForeColor, fColorPerc);
            mTimeThisLerp = 0;
            bIgnoreForeColor = false;
        }

        public void LerpTo(float fColorPerc, float fFadeTime, bool ignoreForeColor)
        {
            mCurrentLerpTime = fFadeTime;
            mLerpFromBackColor = AnimatedControl.BackColor;
            mLerpFromForeColor = AnimatedControl.ForeColor;

            mLerpToBackColor = Color.Lerp(Color.Black, mDefaultBackColor, fColorPerc);
            mLerpToForeColor = Color.Lerp(Color.Black, mDefaultForeColor, fColorPerc);
            mTimeThisLerp = 0;
            bIgnoreForeColor = ignoreForeColor;
        }

        /// <summary>
        /// Both start points come from the current BackColor, so the fore color fades from the back
        /// color rather than its own, and both end at lerpTo.
        /// </summary>
        public void LerpTo(Color lerpTo)
        {
            mCurrentLerpTime = mDefaultLerpTime;
            mLerpFromBackColor = mLerpFromForeColor = AnimatedControl.BackColor;
            mLerpToBackColor = mLerpToForeColor = lerpTo;
            mTimeThisLerp = 0;
            bIgnoreForeColor = false;
        }

        public void LerpTo(Color lerpTo, float fFadeTime)
        {
            mCurrentLerpTime = fFadeTime;
            mLerpFromBackColor = mLerpFromForeColor = AnimatedControl.BackColor;
            mLerpToBackColor = mLerpToForeColor = lerpTo;
            mTimeThisLerp = 0;
            bIgnoreForeColor = false;
        }

        /// <summary>
        /// BackColor is set to lerpFrom at once, but ForeColor is not, so on the first Animate it
        /// jumps to near lerpFrom as well.
        /// </summary>
        public void LerpFromAndTo(Color lerpFrom, Color lerpTo)
        {
            mCurrentLerpTime = mDefaultLerpTime;
            AnimatedControl.BackColor = lerpFrom;
            mLerpFromBackColor = mLerpFromForeColor = AnimatedControl.BackColor;
            mLerpToBackColor = mLerpToForeColor = lerpTo;
            mTimeThisLerp = 0;
            bIgnoreForeColor = false;
        }

        public void LerpFromAndTo(Color lerpFrom, Color lerpTo, float fFadeTime)
        {
            mCurrentLerpTime = fFadeTime;
            AnimatedControl.BackColor = lerpFrom;
            mLerpFromBackColor = mLerpFromForeColor = AnimatedControl.BackColor;
            mLerpToBackColor = mLerpToForeColor = lerpTo;
            mTimeThisLerp = 0;
            bIgnoreForeColor = false;
        }

        public override void Animate(GameTime gameTime)
        {
            // Once every tracked color reaches its target, time stops accumulating and the control
            // is left alone.
            if (AnimatedControl.BackColor == mLerpToBackColor && (bIgnoreForeColor || AnimatedControl.ForeColor == mLerpToForeColor)) return;

            mTimeThisLerp += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Clamping makes the last frame land exactly on the target. With a 0.5 s fade, elapsed
            // 0.3 + 0.3 becomes 0.5, the ratio is 1, and the next call returns early.
            if (mTimeThisLerp > mCurrentLerpTime)
                mTimeThisLerp = mCurrentLerpTime;

            AnimatedControl.BackColor = Color.Lerp(mLerpFromBackColor, mLerpToBackColor, mTimeThisLerp / mCurrentLerpTime);
            if (!bIgnoreForeColor)
            {
                AnimatedControl.ForeColor = Color.Lerp(mLerpFromForeColor, mLerpToForeColor, mTimeThisLerp / mCurrentLerpTime);
            }
        }

        /// <summary>
        /// Only the default lerp time is copied. The new animator starts with white defaults and no
        /// fade in progress.
        /// </summary>
        public override ControlAnimator Clone()
        {
            return new ControlColorLerper(mDefaultLerpTime);
        }
    }
}
