/*
 * Abstract base for preloaders that hold a stack of asset names, which subclasses work through in
 * Update.
 */
using System.Collections.Generic;

namespace LorlaRix
{
    public abstract class BaseContentPreLoader
    {
        protected Stack<string> m_oContentStack = new Stack<string>();
        public Stack<string> ContentStack { get { return m_oContentStack; } }

        protected BaseContentPreLoader() { }

        public abstract void Update();
    }
}
