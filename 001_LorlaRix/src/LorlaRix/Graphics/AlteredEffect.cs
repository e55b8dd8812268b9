using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;

namespace LorlaRix.Graphics
{
    /// <summary>
    /// An effect loaded by a subclass, with references to its parameters kept by the subclass
    /// </summary>
    public abstract class AlteredEffect
    {
        /// <summary>
        /// Subclasses must assign mEffect here, because InitializeParameters runs right after it.
        /// </summary>
        protected abstract void LoadEffect();

        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        public Effect Effect 
        { 
            get { return mEffect; } 
        }

        ///// Public Methods /////
        public virtual void Initialize()
        {
            // Load effect and initialize effect parameter references
            LoadEffect();
            InitializeParameters();
        }

        protected virtual void InitializeParameters()
        {

        }

        ///// Protected Variables /////
        protected Effect mEffect;
    }
}
