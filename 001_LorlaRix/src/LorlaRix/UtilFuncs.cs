/*
 * Derives from UtilityFunctions without adding members, so every static helper is reachable under
 * this name too.
 */
using Microsoft.Xna; using Microsoft.Xna.Framework; using Microsoft.Xna.Framework.Graphics; using Microsoft.Xna.Framework.Audio; using Microsoft.Xna.Framework.Input; using Microsoft.Xna.Framework.Content; using Microsoft.Xna.Framework.Net; using Microsoft.Xna.Framework.Storage; using Microsoft.Xna.Framework.GamerServices; 

namespace LorlaRix
{
    public class UtilFuncs : UtilityFunctions
    {
    }
}
