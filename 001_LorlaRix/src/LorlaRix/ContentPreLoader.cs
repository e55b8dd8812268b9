/*
 * Each Update pops at most one asset name, the last one pushed, and loads it as T through
 * GameCore's shared content manager.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace LorlaRix
{
    public class ContentPreLoader<T> : BaseContentPreLoader
    {
        public override void Update()
        {
            if (m_oContentStack.Count > 0)
            {
                String pop = m_oContentStack.Pop();
               GameCore.mContent.Load<T>(pop);
            }
        }
    }
}
