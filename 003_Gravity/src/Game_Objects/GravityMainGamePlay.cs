/*
 * Lists the three states of main gameplay: not started, in progress and game over.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using Gravity.Editing.Widgets;

namespace Gravity.Game_Objects
{
    public enum GravityMainGameState
    {
        NotStarted,
        InProgress,
        GameOver
    }
}
