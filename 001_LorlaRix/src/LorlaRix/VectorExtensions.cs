/*
 * Exposes the two UtilityFunctions vector conversions as extension methods, callable directly on a
 * Vector2 or Vector3.
 */
using Microsoft.Xna.Framework;

namespace LorlaRix
{
    public static class VectorExtensions
    {
        public static Vector2 Vec3ToVec2(this Vector3 oVector)
        {
            return UtilityFunctions.Vec3ToVec2(oVector);
        }

        public static Vector3 Vec2ToVec3(this Vector2 oVector)
        {
            return UtilityFunctions.Vec2ToVec3(oVector);
        }
    }
}
