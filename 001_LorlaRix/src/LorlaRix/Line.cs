using System;
using Microsoft.Xna.Framework;

namespace LorlaRix
{
    /// <summary>
    /// A line between two points in world space, drawn thick by LineManager
    /// </summary>
    public class Line
    {
        private Vector2 m_oP0;
        private Vector2 m_oP1;
        /// <summary>
        /// Cached so drawing needs no Atan2 per line per frame. Recalc refreshes it.
        /// </summary>
        private float m_fTheta;

        public Vector2 P0
        {
            get { return m_oP0; }
        }

        public Vector2 P1
        {
            get { return m_oP1; }
        }

        /// <summary>
        /// Angle of the line from P0 to P1, in radians
        /// </summary>
        public float Theta
        {
            get { return m_fTheta; }
        }

        public Line(Vector2 p0, Vector2 p1)
        {
            m_oP0 = p0;
            m_oP1 = p1;
            Recalc();
        }

        /// <summary>
        /// Recomputes the cached angle from the end points
        /// </summary>
        public void Recalc()
        {
            Vector2 oDelta = m_oP1 - m_oP0;
            // The range is -pi to pi. Equal end points give 0, so a zero-length line is drawn
            // along +X.
            m_fTheta = (float)Math.Atan2(oDelta.Y, oDelta.X);
        }
    }
}
