/*
 * Base for a named, editable widget parameter: by default GetValue returns a boxed 0 and SetValue
 * and SetValueFromString ignore their input, so each subclass overrides what it supports, and
 * Clone lets presets keep their own copies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix.Graphics;
using LorlaRix.GUI;
using LorlaRix;

namespace Gravity.Editing.Widgets
{
    public abstract class WidgetParameter
    {
        #region Public Properties
        /// <summary>
        /// Preset code treats names starting with "_Controller" specially, applying those values
        /// through the widget by name instead of by position.
        /// </summary>
        public String m_Name;
        #endregion

        #region Constructors

        protected WidgetParameter()
            :base()
        {
        }

        #endregion

        #region Functions

        public abstract WidgetParameter Clone();

        public virtual object GetValue()
        {
            return 0;
        }

        public virtual void SetValue(object Value)
        {

        }

        /**
         * Call this function following a load to properly set the values of everything...
         */
        public virtual void SetValueFromString(String szValue)
        {

        }

        #endregion
    }
}
