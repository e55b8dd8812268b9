using System;
using Microsoft.Xna.Framework;

namespace LorlaRix
{
    /// <summary>
    /// The result of GravitySource.GetGravityAffectedVelocity
    /// </summary>
    public struct GravityReturnData
    {
        public bool bRemoveNow;
        public GravitySource oGreatestAppliedGravitySource;
        public Vector2 vecNewVelocity;
        public float fGreatestAppliedGravityForce;
    }

    /// <summary>
    /// The categories a gravity source pulls; a passive is pulled by the sources whose category is in its bits
    /// </summary>
    [Flags]
    public enum GravitySourceCategory
    {
        Category0 = 1 << 0,
        Category1 = 1 << 1,
        Category2 = 1 << 2,
        Category3 = 1 << 3,
        Category4 = 1 << 4,
        Category5 = 1 << 5,
        Category6 = 1 << 6,
        Category7 = 1 << 7,
        Category8 = 1 << 8,
        Category9 = 1 << 9,
        Category10 = 1 << 10,
        Category11 = 1 << 11,
        AllCategories = ~0
    }
}
