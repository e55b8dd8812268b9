#region - Using Directives -
using System;
using System.Xml.Serialization;

using LorlaRix;
using LorlaRix.GUI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Gravity.Editing.Widgets
{
    /// <summary>
    /// A color parameter. Has a value.
    /// </summary>
    public class WidgetColorParameter : WidgetParameter
    {
        #region - Member Variables -
        /// <summary>
        /// This public field is what XmlSerializer writes. Value is marked XmlIgnore so the colour
        /// is not stored twice.
        /// </summary>
        public Color m_Value;
        #endregion

        #region - Properties -

        [XmlIgnore]
        public Color Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
        #endregion

        #region - Public Methods -
        /// <summary>
        /// Returns the value in a boxed object.
        /// <returns>An object that represents the boxed value of this parameter.</returns>
        /// </summary>
        public override Object GetValue()
        {
            return (Object)m_Value;
        }
        /// <summary>
        /// Sets the value of this parameter.
        /// </summary>
        /// <param name="Value">An object that represents the value to set. It should be boxed.</param>
        public override void SetValue(Object Value)
        {
            // Unboxing needs a boxed Color exactly. Any other type throws InvalidCastException,
            // and null throws NullReferenceException.
            m_Value = (Color)Value;
        }
        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>A WidgetParameter deep copy of this object.</returns>
        public override WidgetParameter Clone()
        {
            return new WidgetColorParameter()
            {
                m_Name = this.m_Name,
                Value = this.Value
            };
        }

        /// <summary>
        /// Overrides a variable using the specified string value. The string is parsed using built in C# parsing.
        /// </summary>
        /// <param name="szValue">The string representation of the value to set this variable to.</param>
        public override void SetValueFromString(string szValue)
        {
            // We had to override this because Microsoft.XNA.Framework.Graphics.Color
            // doesn't have a static "Parse" method of any kind. So we do the parsing ourselves.
            string[] RGBA = szValue.Split();

            // Expects four whitespace-separated bytes, for example "255 128 0 255". Fewer parts, a
            // repeated space, or a number outside 0-255 throws. A component parsed before the
            // failure has already been written. R/G/B/A can be set in place only because m_Value
            // is a field, not a property.
            m_Value.R = Byte.Parse(RGBA[0]);
            m_Value.G = Byte.Parse(RGBA[1]);
            m_Value.B = Byte.Parse(RGBA[2]);
            m_Value.A = Byte.Parse(RGBA[3]);
        }
        #endregion
    }
}
