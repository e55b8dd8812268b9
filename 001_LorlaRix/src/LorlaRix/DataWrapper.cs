/*
 * Boxes a single float, long, double, bool, Vector2, Vector3, Vector4 or Color in a class that
 * derives from Wrapper. Every holder of the same wrapper instance therefore reads and writes one
 * shared value through Value. Each class keeps one private field behind a plain get/set property
 * with no checks. Each also offers a parameterless constructor and one that takes the starting
 * value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix
{
    public class FloatWrapper : Wrapper
    {
        private float m_fValue;
        public float Value
        {
            get { return m_fValue; }
            set { m_fValue = value; }
        }
        /// <summary>
        /// Without an argument the field keeps the type's default, so Value starts at 0.
        /// LongWrapper, DoubleWrapper and BoolWrapper start at 0, 0.0 and false in the same way.
        /// </summary>
        public FloatWrapper() { }
        public FloatWrapper(float fInitialValue) { m_fValue = fInitialValue; }

    }
    public class LongWrapper : Wrapper
    {
        private long m_lValue;
        public long Value
        {
            get { return m_lValue; }
            set { m_lValue = value; }
        }
        public LongWrapper() { }
        public LongWrapper(long lInitialValue) { m_lValue = lInitialValue; }
    }
    public class DoubleWrapper : Wrapper
    {
        private double m_dValue;
        public double Value
        {
            get { return m_dValue; }
            set { m_dValue = value; }
        }
        public DoubleWrapper() { }
        public DoubleWrapper(double dInitialValue) { m_dValue = dInitialValue; }

    }
    public class BoolWrapper : Wrapper
    {
        private bool m_bValue;
        public bool Value
        {
            get { return m_bValue; }
            set { m_bValue = value; }
        }
        public BoolWrapper() { }
        public BoolWrapper(bool bInitialValue) { m_bValue = bInitialValue; }

    }
    public class Vector2Wrapper : Wrapper
    {
        /// <summary>
        /// Vector2 is a struct, so reading Value yields a copy; to change one component, assign a
        /// whole vector back to Value.
        /// </summary>
        public Vector2 Value
        {
            get { return m_oValue; }
            set { m_oValue = value; }
        }
        private Vector2 m_oValue = Vector2.Zero;
        public Vector2Wrapper() { }
        public Vector2Wrapper(Vector2 oInitialValue) { m_oValue = oInitialValue; }
    }
    public class Vector3Wrapper : Wrapper
    {
        public Vector3 Value
        {
            get { return m_oValue; }
            set { m_oValue = value; }
        }
        private Vector3 m_oValue = Vector3.Zero;
        public Vector3Wrapper() { }
        public Vector3Wrapper(Vector3 oInitialValue) { m_oValue = oInitialValue; }
    }
    public class Vector4Wrapper : Wrapper
    {
        public Vector4 Value
        {
            get { return m_oValue; }
            set { m_oValue = value; }
        }
        
        private Vector4 m_oValue = Vector4.Zero;
        public Vector4Wrapper() { }
        public Vector4Wrapper(Vector4 oInitialValue) { m_oValue = oInitialValue; }
    }
    public class ColorWrapper : Wrapper
    {
        public Color Value
        {
            get { return m_oValue; }
            set { m_oValue = value; }
        }

        /// <summary>
        /// An unset ColorWrapper is Transparent, whose alpha is zero, so drawing with it shows
        /// nothing until a color is assigned.
        /// </summary>
        private Color m_oValue = Color.Transparent;
        public ColorWrapper() { }
        public ColorWrapper(Color oInitialValue) { m_oValue = oInitialValue; }
    }
}
