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
    /// A float parameter. Has a value and bounds.
    /// </summary>
    public class WidgetFloatParameter : WidgetParameter
    {
        #region - Member Variables -
        /// <summary>
        /// Only the value is serialized. Minimum and Maximum are XmlIgnore and must be set again
        /// after loading.
        /// </summary>
        public float m_Value;
        #endregion

        #region - Member Variables -
        [XmlIgnore]
        public float m_Minimum;
        [XmlIgnore]
        public float m_Maximum;
        #endregion

        #region - Properties -
        /// <summary>
        /// The minimum value of this parameter.
        /// </summary>
        [XmlIgnore]
        public float Minimum
        {
            get { return m_Minimum; }
            set { m_Minimum = value; }
        }

        /// <summary>
        /// The maximum value of this parameter.
        /// </summary>
        [XmlIgnore]
        public float Maximum
        {
            get { return m_Maximum; }
            set { m_Maximum = value; }
        }

        /// <summary>
        /// The value of this parameter.
        /// </summary>
        [XmlIgnore]
        public float Value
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
            // Needs a boxed float exactly. A boxed double or int throws InvalidCastException.
            m_Value = (float)Value;
        }
        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        /// <returns>A WidgetParameter deep copy of this object.</returns>
        public override WidgetParameter Clone()
        {
            // The bounds are copied here because serialization does not keep them.
            return new WidgetFloatParameter()
            {
                m_Name   = this.m_Name,
                Maximum  = this.Maximum,
                Minimum  = this.Minimum,
                Value    = this.Value
            };
        }
        /// <summary>
        /// Overrides a variable using the specified string value. The string is parsed using built in C# parsing.
        /// </summary>
        /// <param name="szValue">The string representation of the value to set this variable to.</param>
        public override void SetValueFromString(string szValue)
        {
            // float.Parse follows the current culture, so "1.5" can fail where a comma is the
            // decimal separator. The result is not clamped to Minimum/Maximum.
            this.Value = float.Parse(szValue);
        }
        #endregion
    }
}
