using System;
using Microsoft.Xna.Framework;
using LorlaRix.GUI;

namespace Gravity.UI
{
    /// <summary>
    /// Constantly enforces a control's starting size, because animation
    /// rounding may cause bad controls over time.
    /// </summary>
    public class ControlSizeEnforcer : ControlAnimator
    {
        #region - Properties -
        public float CurrentScale
        {
            get { return m_fCurrentScale; }
            set
            {
                m_fCurrentScale = value;
                UpdateControlBounds(); // Rewrite to our new current scale.
            }
        }
        #endregion

        #region - Member Variables -
        float m_fInitialWidth  = 64;
        float m_fInitialHeight = 64;
        float m_fInitialCenterX= 64;
        float m_fInitialCenterY= 64;

        /// <summary>
        /// If the control is a label, this is the initial text scale.
        /// </summary>
        float m_fInitialTextScale = 1.0f;

        /// <summary>
        /// How fast should we go back to 1.0 in a second?
        /// </summary>
        float m_fResizeSpeed = 1.0f;

        /// <summary>
        /// What is our current scale relative to our original size? 1.0 = our original size, otherwise
        /// we're not at the proper size. Will work itself up or down to 1.0.
        /// </summary>
        float m_fCurrentScale = 1.0f;
        #endregion

        /// <summary>
        /// Constructor takes a speed at which to enforce control bounds.
        /// </summary>
        /// <param name="fSpeed">How fast should we recover to "proper" size? 1.0 = 1 second, 2.0 = half second.</param>
        public ControlSizeEnforcer(float fSpeed)
        {
            // Speed is in scale units per second, so speed 2 takes a scale of 0.5 back to 1.0 in
            // 0.25 s. With 0 the scale never recovers.
            m_fResizeSpeed = fSpeed;
        }
        /// <summary>
        /// Cache the control's initial X/Y values and Width/Height values.
        /// </summary>
        /// <param name="animatedControl"></param>
        protected override void SetAnimatedControl(Control animatedControl)
        {
            // The initial values are read from AnimatedControl only after the base call, and every
            // later resize is measured from them.
            base.SetAnimatedControl(animatedControl);

            // With a null control the previous values, or the 64 defaults, stay cached.
            if (AnimatedControl != null)
            {
                m_fInitialCenterX = AnimatedControl.Center.X;
                m_fInitialCenterY = AnimatedControl.Center.Y;
                m_fInitialWidth   = AnimatedControl.Bounds.Width;
                m_fInitialHeight  = AnimatedControl.Bounds.Height;
    
                // Only labels store a text scale. Other controls keep 1.0, which
                // UpdateControlBounds never applies to them.
                if (AnimatedControl is LorlaRix.GUI.Label)
                {
                    m_fInitialTextScale = (AnimatedControl as Label).TextScale;
                }
            }
        }

        /// <summary>
        /// Overrides this function, and every frame Animates a slight recovery of the
        /// control's proper size, as determined by m_fCurrentScale.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Animate(GameTime gameTime)
        {
            // We're not at the proper size.
            if (m_fCurrentScale != 1.0f)
            {
                // Shrunk below the proper size, or grown above it.
                if (m_fCurrentScale < 1.0f)
                {
                    // Work the scale towards 1.0, so the proper size.
                    m_fCurrentScale += m_fResizeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // Clamp so a long frame cannot carry the scale past 1.0. For example, 0.9 plus
                    // speed 1 times a 0.25 s frame gives 1.15, which becomes exactly 1.0. Landing
                    // on exactly 1.0 is what lets the != 1.0f check stop further updates.
                    if (m_fCurrentScale > 1.0f)
                        m_fCurrentScale = 1.0f;
                }
                else if(m_fCurrentScale > 1.0f)
                {
                    // Work the scale towards 1.0, so the proper size.
                    m_fCurrentScale -= m_fResizeSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    // Same clamp from above, for example 1.1 minus 0.25 gives 0.85, which becomes
                    // 1.0.
                    if (m_fCurrentScale < 1.0f)
                        m_fCurrentScale = 1.0f;
                }

                // Update our control to the new scale.
                UpdateControlBounds();
            }

        }

        /// <summary>
        /// Updates our control using m_fInitialWidth and m_fInitialHeight, scaled by m_fCurrentScale.
        /// </summary>
        void UpdateControlBounds()
        {
            // Always recomputed from the cached initial size, so rounding never builds up across
            // frames. For example, 64 * 0.9 = 57.6 rounds to 58.
            int NewWidth  = (int)System.Math.Round(m_fInitialWidth * m_fCurrentScale);
            int NewHeight = (int)System.Math.Round(m_fInitialHeight * m_fCurrentScale);
            // Keeps the control centred on its initial centre. Integer division drops half a pixel
            // on odd sizes: centre 100 and width 57 give X = 100 - 28 = 72.
            int NewX      = (int)m_fInitialCenterX - NewWidth  / 2;
            int NewY      = (int)m_fInitialCenterY - NewHeight / 2;
            float NewTextScale = m_fCurrentScale * m_fInitialTextScale;

            if (AnimatedControl != null)
            {
                // The whole rectangle is replaced, so a move made elsewhere is undone whenever the
                // scale is applied.
                AnimatedControl.Bounds = new Rectangle(NewX, NewY, NewWidth, NewHeight);

                if (AnimatedControl is LorlaRix.GUI.Label)
                {
                    (AnimatedControl as Label).TextScale = NewTextScale;
                }
            }
        }

        /// <summary>
        /// Returns a deep copy of this object.
        /// </summary>
        /// <returns></returns>
        public override ControlAnimator Clone()
        {
            // Only the speed is carried over. The copy starts at scale 1.0 and caches sizes from
            // whatever control it is later given.
            return new ControlSizeEnforcer(m_fResizeSpeed); 
        }

    }
}
