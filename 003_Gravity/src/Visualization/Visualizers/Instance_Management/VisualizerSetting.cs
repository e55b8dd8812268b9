/*
 * Describes one adjustable visualizer setting: a name plus a value object, and for float settings
 * a range, step and change speed. The values are fixed by the constructors and the properties only
 * read them. Colour and blank settings keep the defaults: an unbounded float range, zero increment
 * and a change speed of 1.
 */
using System;
using LorlaRix;

namespace Gravity
{
    public class VisualizerSetting
    {
        private string m_szSettingName;
        private float m_fMinFloat = float.MinValue;
        private float m_fMaxFloat = float.MaxValue;
        private float m_fIncrement;
        private float m_fChangeSpeed = 1.0f;

        /// <summary>
        /// Holds a ColorWrapper, a FloatWrapper, or null for the blank setting. Callers must check
        /// its type through Object before use.
        /// </summary>
        private object m_oSettingObject;

            public String Name
        {
            get { return m_szSettingName; }
        }

        public object Object
        {
            get { return m_oSettingObject; }
        }

        public float MinFloat
        {
            get { return m_fMinFloat; }
        }

        public float MaxFloat
        {
            get { return m_fMaxFloat; }
        }
    
        public float Increment
        {
            get { return this.m_fIncrement; }
        }

        public float ChangeSpeed
        {
            get { return m_fChangeSpeed; }
        }
    
        /// <summary>
        /// The parameterless form names the setting "Blank" and carries no value.
        /// </summary>
        public VisualizerSetting()
        {
            m_szSettingName = "Blank";
            m_oSettingObject = null;
        }

        public VisualizerSetting(string szSettingName, ColorWrapper oSettingObject)
        {
            m_szSettingName = szSettingName;
            m_oSettingObject = oSettingObject;
        }

        public VisualizerSetting(string szSettingName, FloatWrapper oSettingObject, float fMinFloat, float fMaxFloat, float fIncrement, float fChangeSpeed)
        {
            m_szSettingName = szSettingName;
            m_oSettingObject = oSettingObject;
            m_fMinFloat = fMinFloat;
            m_fMaxFloat = fMaxFloat;
            m_fIncrement = fIncrement;
            m_fChangeSpeed = fChangeSpeed;
        }
    }
}
