/*
 * Animates a Button's background colour. While the button is focused, the colour pulses between
 * the base and focused colours. After focus is lost, it blends back to the base colour over a set
 * time. bWasFocused keeps the previous frame's focus so the blend can restart from whatever colour
 * the button had when focus left.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.GUI;

namespace Gravity
{
	public class WidgetButtonAnimator : ControlAnimator
	{
		#region Data

		/// <summary>
		/// Focus state as of the previous Animate call, compared against the current state to
		/// detect the moment focus is lost.
		/// </summary>
		private bool bWasFocused = default( bool );

		private float mMinScale = 1;
        private float mMaxScale = 1.25f;

        private Color mBaseColor = Color.Gray;
        private Color mFocusedColor = Color.White;

		private float mLerpToBaseTime = 0.25f;
		/// <summary>
		/// Counts down from mLerpToBaseTime during the blend back; mLerpStartColor holds the colour
		/// the blend starts from.
		/// </summary>
		private float mLerpTimer = 0.25f;
		private Color mLerpStartColor = Color.Gray;

		#endregion
		#region Logic - Constructor

        public WidgetButtonAnimator( Color baseColor, Color focusedColor, float fLerpToBaseTime )
        {
			mMinScale = 1.0f;
			mMaxScale = 1.0f;
			mBaseColor = baseColor;
			mFocusedColor = focusedColor;
			mLerpToBaseTime = fLerpToBaseTime;
			mLerpTimer = fLerpToBaseTime;
			mLerpStartColor = baseColor;
        }

		#endregion
        #region Logic - Animation

        public override void Animate( GameTime gameTime )
        {
            if ( AnimatedControl is Button )
            {
                Button animatedButton = AnimatedControl as Button;

                if ( AnimatedControl.IsFocused )
                {
                    // The weight |sin(ms / 300)| rises and falls between 0 and 1, giving one full
                    // pulse about every 942 ms (pi × 300); a weight of 1 is the focused colour.
                    animatedButton.BackColor = Color.Lerp( mBaseColor, mFocusedColor,
						(float)Math.Abs( Math.Sin( gameTime.TotalGameTime.TotalMilliseconds / 300 ) ) );
                }
				else if ( animatedButton.BackColor != mBaseColor )
				{
					// Only true on the first unfocused frame after a focused one, which restarts
					// the timer from the button's current colour.
					if ( bWasFocused && !AnimatedControl.IsFocused )
					{
						mLerpTimer = mLerpToBaseTime;
						mLerpStartColor = AnimatedControl.BackColor;
					}

					mLerpTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
					// The weight grows as the timer runs down; for example, a lerp time of 0.25
					// after 0.1 s gives a timer of 0.15 and a weight of 0.4.
					animatedButton.BackColor = Color.Lerp( mLerpStartColor, mBaseColor,
						1 - mLerpTimer / mLerpToBaseTime );
				}
            }

			bWasFocused = AnimatedControl.IsFocused;
        }

		#endregion
		#region Logic - Cloning

		public override ControlAnimator Clone()
		{
			// Only the constructor settings are carried over; the timer and focus tracking start
			// fresh in the copy.
			return new WidgetButtonAnimator( mBaseColor, mFocusedColor, mLerpToBaseTime );
		}

		#endregion
	}
}
