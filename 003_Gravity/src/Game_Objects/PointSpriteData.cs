/*
 * Per-sprite record holding velocity, mass and a separate inverse-mass field, opacity, color
 * targeting, the last-update frame number and a removal flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Gravity.Game_Objects
{
    public struct PointSpriteData
    {
        public Vector2 m_oVelocity;
        public float m_fMass;
        public float m_fInverseMass;
        public float m_fOpacity;
        public bool m_bDefaultColorApplied;
        public Color m_oTargetColor;
        public ulong m_nLastUpdateFrame;
        public bool m_bRemoveNow;
    }
}
