using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Gravity.Editing.Widgets;
using LorlaRix.GUI;
using LorlaRix;

namespace Gravity
{
    public class ControlFader : ControlAnimator
    {
        /// <summary>
        /// The full amount of seconds this object will take to fade in or fade out at any time during the game.
        /// </summary>
        protected float mDefaultFadeTime;

        /// <summary>
        /// The current seconds this object will take to fade in or fade out (based on the prior full exent).
        /// </summary>
        protected float mCurrentFadeTime;

        /// <summary>
        /// The number of seconds this object has been fading-in/-out for the current fade-in/-out.
        /// </summary>
        protected float mTimeThisFade;

        protected FadeDirection mFadeDirection = FadeDirection.None;

        /// <summary>
        /// The percentage that this object is faded in or out. Ranges from 0.0f to 1.0f.
        /// </summary>
        public float PercentFaded { get { return mTimeThisFade / mCurrentFadeTime; } }

        /// <summary>
        /// Whether or not this object is currently fading in/out.
        /// </summary>
        public bool IsFading { get { return !(mFadeDirection.Equals(FadeDirection.None)); } }

        /// <summary>
        /// The direction this object is currently fading in.
        /// </summary>
        public FadeDirection FadeDirection { get { return mFadeDirection; } }

        /// <summary>
        /// Immediately skips to the finished state of fading in/out.
        /// </summary>
        public void FinishNow()
        {
            mTimeThisFade = mCurrentFadeTime;
            // Animate clamps the added elapsed time back to the full length and runs the finish
            // branch. Nothing happens when no fade is running.
            Animate(GameCore.mGameTime);
        }

        /// <summary>
        /// The final percentage of opacity this object should be after the Animate() code has finished.
        /// </summary>
        public float mTargetOpactiy = 1.0f;

        /// <summary>
        /// Create a new object that fades in and out.
        /// </summary>
        /// <param name="fadeTime">How many seconds this object will take to fade </param>
        public ControlFader(float fadeTime)
        {
            mCurrentFadeTime = mDefaultFadeTime = fadeTime;
        }

        public void FadeIn()
        {
            // Restores the default, since FadeIn(float) or FadeOut(float) may have replaced it.
            mCurrentFadeTime = mDefaultFadeTime;
            // Starts from transparent whatever the current opacity, so interrupting a fade-out
            // jumps instead of reversing.
            AnimatedControl.Opacity = 0.0f;
            mTimeThisFade = 0.0f;
            mFadeDirection = FadeDirection.In;

            AnimatedControl.IsVisible = true;
        }

        public void FadeOut(float fFadeTime)
        {
            mCurrentFadeTime = fFadeTime;
            AnimatedControl.Opacity = 1.0f;
            mTimeThisFade = 0.0f;
            mFadeDirection = FadeDirection.Out;
        }

        public void FadeIn(float fFadeTime)
        {
            mCurrentFadeTime = fFadeTime;
            AnimatedControl.Opacity = 0.0f;
            mTimeThisFade = 0.0f;
            mFadeDirection = FadeDirection.In;

            AnimatedControl.IsVisible = true;
        }

        public void FadeOut()
        {
            // Keeps whatever length mCurrentFadeTime last held, possibly one passed to
            // FadeOut(float) or FadeIn(float).
            AnimatedControl.Opacity = 1.0f;
            mTimeThisFade = 0.0f;
            mFadeDirection = FadeDirection.Out;
        }

        /// <summary>
        /// Quick function to quickly jump to the final opacity desired.
        /// This is useful for the first Animate() frame, so that the window will
        /// be in the correct location, rather than appearing to "pop" into the final position on its first frame.
        /// </summary>
        public void SetTargetOpacity()
        {
            AnimatedControl.Opacity = mTargetOpactiy;
        }

        public override void Animate(GameTime gameTime)
        {
            if (mFadeDirection == FadeDirection.None) { return; }

            mTimeThisFade += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Clamping keeps the ratio at most 1 and makes the equality test below exact.
            if (mTimeThisFade > mCurrentFadeTime) { mTimeThisFade = mCurrentFadeTime; }

            if (mFadeDirection == FadeDirection.In) // Fading In
            {
                // Example: 0.2 s into a 0.5 s fade gives 0.4 fading in and 0.6 fading out.
                mTargetOpactiy = AnimatedControl.Opacity = mTimeThisFade / mCurrentFadeTime;
            }
            else if (mFadeDirection == FadeDirection.Out) // Fading Out
            {
                mTargetOpactiy = AnimatedControl.Opacity = 1.0f - mTimeThisFade / mCurrentFadeTime;
            }

            // With a zero fade time the ratios above are NaN, but this branch runs in the same
            // call and overwrites them.
            if (mTimeThisFade == mCurrentFadeTime) // We have finished the fade
            {
                if (mFadeDirection == FadeDirection.In) // Finished Fading In
                {
                    mTargetOpactiy = AnimatedControl.Opacity = 1.0f;
                }
                else if (mFadeDirection == FadeDirection.Out) // Finished Fading Out
                {
                    mTargetOpactiy = AnimatedControl.Opacity = 0.0f;
                    AnimatedControl.IsVisible = false;
                }
                mFadeDirection = FadeDirection.None;
            }
        }

        /// <summary>
        /// Only the default fade time carries over; no fade state is copied.
        /// </summary>
        public override ControlAnimator Clone()
        {
            return new ControlFader(mDefaultFadeTime);
        }
    } // end class ControlFader

    public class SlidingControlFader : ControlFader
    {
        private float m_fMaxSlideDist;

        private SlideDirection m_eSlideDirection = SlideDirection.None;

        /// <summary>
        /// The initial location of the control that is being animated.
        /// </summary>
        public int m_nInitialControlX;

        /// <summary>
        /// The initial location of the control that is being animated.
        /// </summary>
        public int m_nInitialControlY;

        public SlidingControlFader(float fMaxSlideDist, float fFadeTime)
            : base(fFadeTime)
        {
            m_fMaxSlideDist = fMaxSlideDist;
        }

        /// <summary>
        /// All slide offsets are measured from this position, so moving the control after attaching
        /// it needs these fields updated.
        /// </summary>
        protected override void SetAnimatedControl(Control animatedControl)
        {
            base.SetAnimatedControl(animatedControl);
            if (AnimatedControl != null)
            {
                m_nInitialControlX = AnimatedControl.Left;
                m_nInitialControlY = AnimatedControl.Top;
            }
        }

        /// <summary>
        /// Example, max 40 at PercentFaded 0.25: fading in Up gives 30 and fading out Up gives -10.
        /// Right and Down flip the sign, and None takes Up's. When no fade is running the offset is
        /// 0.
        /// </summary>
        private float GetSlidingOffset()
        {
            if (FadeDirection == FadeDirection.In) // Fading In
            {
                if (m_eSlideDirection == SlideDirection.None || m_eSlideDirection == SlideDirection.Up)
                {
                    return m_fMaxSlideDist * (1.0f - PercentFaded);
                }
                else if (m_eSlideDirection == SlideDirection.Right || m_eSlideDirection == SlideDirection.Down)
                {
                    return -1.0f * m_fMaxSlideDist * (1.0f - PercentFaded);
                }
            }
            else if (FadeDirection == FadeDirection.Out) // Fading Out
            {
                if (m_eSlideDirection == SlideDirection.None || m_eSlideDirection == SlideDirection.Up)
                {
                    return -1.0f * m_fMaxSlideDist * PercentFaded;
                }
                else if (m_eSlideDirection == SlideDirection.Right || m_eSlideDirection == SlideDirection.Down)
                {
                    return m_fMaxSlideDist * PercentFaded;
                }
            }
            return 0.0f;
        }
        public override void Animate(GameTime gameTime)
        {
            // Read before base.Animate, which sets FadeDirection to None on the last frame.
            // Checking afterwards would skip that frame's move back to the initial location, where
            // the offset is 0 once no fade runs.
            var oldFade = FadeDirection;
            base.Animate(gameTime);
            if (oldFade != FadeDirection.None)
                UpdateControlLocation();

        }
        private void UpdateControlLocation()
        {
            // None slides along X like Right, with Up's sign. Only one axis moves; the other keeps
            // the current position.
            if (m_eSlideDirection == SlideDirection.None || m_eSlideDirection == SlideDirection.Right)
            {
                AnimatedControl.Bounds = new Rectangle(m_nInitialControlX + (int)GetSlidingOffset(),
                    AnimatedControl.Top,
                    AnimatedControl.Bounds.Width,
                    AnimatedControl.Bounds.Height);
            }
            else if (m_eSlideDirection == SlideDirection.Up || m_eSlideDirection == SlideDirection.Down)
            {
                AnimatedControl.Bounds = new Rectangle(AnimatedControl.Left,
                    m_nInitialControlY + (int)GetSlidingOffset(),
                    AnimatedControl.Bounds.Width,
                    AnimatedControl.Bounds.Height);
            }
        }
        public void FadeIn(SlideDirection eSlideDirection)
        {
            m_eSlideDirection = eSlideDirection;
            FadeIn();
            // PercentFaded is 0 after FadeIn, so this places the control the full slide distance
            // away before the first Animate.
            UpdateControlLocation();
        }
        public void FadeOut(SlideDirection eSlideDirection)
        {
            m_eSlideDirection = eSlideDirection;
            FadeOut();
            UpdateControlLocation();
        }
    } // end class SlidingControlFader
}
