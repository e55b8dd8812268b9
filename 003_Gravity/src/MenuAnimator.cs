/*
 * Animates a GUI control by pulsing its grey background brightness and scaling its bounds around a
 * fixed centre, while the control is focused or when focus is ignored. The bounds captured when
 * the control is attached are the fixed reference. Animate derives each frame's size from them and
 * restores them when the control is not animating. HandleInverseLayout mirrors that reference
 * within the parent.
 */
using LorlaRix.GUI;
using Microsoft.Xna.Framework;
using System;

namespace Gravity
{
    public class ResizingFlashingAnimator : ControlAnimator
    {
        float mMinScale = 1;
        float mMaxScale = 1.25f;
        float mScaleDiff;
        /// <summary>
        /// Reference bounds; every frame's size and position is computed from these, never from the
        /// control's current bounds.
        /// </summary>
        Rectangle mOriginalBounds = Rectangle.Empty;
        public bool bIgnoreFocused = false;
        public float fSpeedMod = 1f;

        public ResizingFlashingAnimator(float minScale, float maxScale)
        {
            this.mMinScale = minScale;
            this.mMaxScale = maxScale;

            this.mScaleDiff = this.mMaxScale - this.mMinScale;
        }

        protected override void SetAnimatedControl(Control animatedControl)
        {
            
            // A null control leaves the previous reference bounds in place.
            if (animatedControl != null)
                this.mOriginalBounds = animatedControl.Bounds;
     
            base.SetAnimatedControl(animatedControl);
        }

        public override void HandleInverseLayout(bool bHoriz, bool bVert, Rectangle oParentBounds)
        {
            base.HandleInverseLayout(bHoriz, bVert, oParentBounds);
            
            Point nPos = mOriginalBounds.Location;

            if (bHoriz)
            {
                // Mirrors across the parent's width: parent width 800, X 100 and width 200 give
                // Right 300, so the new X is 500.
                nPos = new Point(oParentBounds.Width - mOriginalBounds.Right,
                    mOriginalBounds.Top);
            }

            if (bVert)
            {
                nPos = new Point(this.mOriginalBounds.Left,
                    oParentBounds.Height - mOriginalBounds.Bottom);
            }

            this.mOriginalBounds = new Rectangle(nPos.X, nPos.Y, this.mOriginalBounds.Width, this.mOriginalBounds.Height);
        }
        public override void Animate(GameTime gameTime)
        {
            if (this.AnimatedControl.IsFocused || bIgnoreFocused)
            {
                // |sin| stays within 0..1, so brightness runs from 55 to 255; at speed 1 it
                // repeats every π/4 seconds.
                byte value = (byte)(Math.Abs(Math.Sin(gameTime.TotalGameTime.TotalSeconds * 4d*fSpeedMod)) * 200 + 55);
                this.AnimatedControl.BackColor = new Microsoft.Xna.Framework.Color(value, value, value, AnimatedControl.BackColor.A);
                // Scale factor runs from mMinScale to mMaxScale: with 1 and 1.25, a 200-wide
                // control grows to as much as 250.
                float newSize = (float)Math.Abs(Math.Sin(gameTime.TotalGameTime.TotalSeconds * 3d*fSpeedMod)) * this.mScaleDiff + this.mMinScale;
                int newWidth = (int)(this.mOriginalBounds.Width * newSize);
                int newHeight = (int)(this.mOriginalBounds.Height * newSize);
                // Shifting by half the growth keeps the centre fixed: width 250 from 200 moves X
                // left by 25.
                int newX = this.mOriginalBounds.X - (newWidth - this.mOriginalBounds.Width) / 2;
                int newY = this.mOriginalBounds.Y - (newHeight - this.mOriginalBounds.Height) / 2;
                this.AnimatedControl.Bounds = new Rectangle(newX, newY, newWidth, newHeight);
            }
            else
            {
                this.AnimatedControl.Bounds = this.mOriginalBounds;
                this.AnimatedControl.BackColor = new Microsoft.Xna.Framework.Color(255, 255, 255, (int)AnimatedControl.BackColor.A);
            }

            if (this.AnimatedControl is LorlaRix.GUI.TrackBar)
            {
                this.AnimatedControl.ForeColor = new Microsoft.Xna.Framework.Color(AnimatedControl.BackColor.R, AnimatedControl.BackColor.G, AnimatedControl.BackColor.B, AnimatedControl.ForeColor.A);
            }
        }

        public override LorlaRix.GUI.ControlAnimator Clone()
        {
            // Only the scale range is copied; the clone starts with the default speed and focus
            // settings.
            return new ResizingFlashingAnimator(this.mMinScale, this.mMaxScale);
        }
    }
}
