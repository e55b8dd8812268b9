using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;

namespace Gravity
{
    /// <summary>
    /// Various modes that determine how songs should play when the current one
    /// finishes
    /// </summary>
    public enum PlayMode
    {
        // Songs should go in order 1, 2, 3 ... 1 ...
        Normal,

        // Songs should go in a random order
        Shuffle,

        // A song should repeat when it finishes
        Repeat
    }
}
