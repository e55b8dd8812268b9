using Microsoft.Xna.Framework;

namespace LorlaRix.GUI
{
    /// <summary>
    /// Base for objects that drive a Control each frame. Clone must give a separate animator that
    /// can be attached to another control.
    /// </summary>
    public abstract class ControlAnimator
    {
        private Control mAnimatedControl;
        public Control AnimatedControl
        {
            get { return mAnimatedControl; }
            set { SetAnimatedControl(value); }
        }

        public ControlAnimator()
        {
        }
        /// <summary>
        /// Every assignment to AnimatedControl goes through here, so overrides can react when the
        /// target changes.
        /// </summary>
        protected virtual void SetAnimatedControl(Control animatedControl)
        {
            mAnimatedControl = animatedControl;
        }

        public abstract void Animate(GameTime gameTime);
        public abstract ControlAnimator Clone();

        /// <summary>
        /// Sets the control's animated bounds based on whether it should recieve
        /// horizontal or vertical info by default in its inverse layout.
        /// </summary>
        /// <param name="bHoriz"></param>
        /// <param name="bVert"></param>
        /// <param name="oParentBounds"></param>
        public virtual void HandleInverseLayout(bool bHoriz, bool bVert, Rectangle oParentBounds)
        {
        }
    }
}
