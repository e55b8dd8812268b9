/*
 * Animates a GUI control each frame by driving one of its colors from a sine wave of total game
 * time, with a different effect for each control kind. Buttons pulse the alpha of their mouse-over
 * background, labels pulse their text alpha within a high band, and focused track bars and color
 * selectors pulse between gray and white. Unfocused track bars and color selectors are reset to
 * plain white each frame. Clone builds a new animator with the same two scale values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LorlaRix.GUI;


namespace Gravity
{
    public class ButtonFocusAnimator : ControlAnimator
    {
        private float mMinScale = 1f;
        private float mMaxScale = 1.25f;

        public ButtonFocusAnimator(float minScale, float maxScale)
        {
            mMinScale = minScale;
            mMaxScale = maxScale;
        }

        public override void Animate(GameTime gameTime)
        {
            // The control kinds are tested in order and the first match wins. A control that is
            // none of the four kinds is left unchanged.
            if (AnimatedControl is Button)
            {
                Button button = AnimatedControl as Button;
                
                // (sin + 1) spans 0..2, so the alpha spans 0..255 over a period of 200π ms (about
                // 628 ms). For example, sin = 0 gives 127.
                int colorFloat = (int)(((System.Math.Sin(gameTime.TotalGameTime.TotalMilliseconds / 100.0) + 1) * 255) / 2);
                button.MouseOverBackColor = new Color(255, 255, 255, (int)colorFloat);
            }
            else if (AnimatedControl is Label)
            {
                Label label = AnimatedControl as Label;
                int colorFloat = (int)(((System.Math.Sin(gameTime.TotalGameTime.TotalMilliseconds / 200.0) + 1) * 255) / 2);
                // This remaps 0..255 into a narrower band: 0 gives 168 and 255 gives 252, so the
                // label text never fades below an alpha of 168.
                colorFloat = (int)(colorFloat * .33f + 168.3f);
                label.ForeColor = new Color(255, 255, 255, (int)colorFloat);
            }
            else if (AnimatedControl is TrackBar)
            {
                TrackBar trackBar = AnimatedControl as TrackBar;

                if (trackBar.IsFocused)
                {
                    // |sin| spans 0..1, so each channel spans 80..255. The period of |sin| is 225π
                    // ms (about 707 ms), so the gray is darkest at 80 and brightest at 255.
                    int color = (int)(System.Math.Abs(System.Math.Sin(gameTime.TotalGameTime.TotalMilliseconds / 225.0)) * 175 + 80);
                    trackBar.BackColor = trackBar.BorderColor = new Color((int)color, (int)color, (int)color, 255);
                }
                else
                    trackBar.BackColor = trackBar.BorderColor = new Color(255, 255, 255, 255);
            }
            else if (AnimatedControl is ColorSelector)
            {
                ColorSelector colorSelector = AnimatedControl as ColorSelector;
                
                if (colorSelector.IsFocused)
                {
                    int color = (int)(System.Math.Abs(System.Math.Sin(gameTime.TotalGameTime.TotalMilliseconds / 225.0)) * 175 + 80);
                    colorSelector.BackColor = new Color((int)color, (int)color, (int)color, 255);
                }
                else
                    colorSelector.BackColor = new Color(255, 255, 255, 255);
            }
        }

        public override ControlAnimator Clone()
        {
            return new ButtonFocusAnimator(mMinScale, mMaxScale);
        }
    }
}
