/*
 * Stores the settings that TrackBar.UpdateFromConfig copies into a track bar, with textures named
 * by file so they can be loaded there. Its Minimum, Maximum, Increment and Value properties repeat
 * the track bar's own rules: Maximum clamps up to the current Minimum, Increment ignores values
 * that are not positive, the Value setter clamps into the range and the Value getter snaps to the
 * step. Clone builds a new TrackBarConfig from these values and from base settings such as
 * colours, border and bounds.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.GUI
{
    public class TrackBarConfig : ControlConfig
    {
        public float Minimum
        {
            get { return mMinimum; }
            set { mMinimum = value; }
        }
        public float Maximum
        {
            get { return mMaximum; }
            set 
            { 
                mMaximum = value;
                // Clamps against the Minimum already stored, so Minimum must be set first when
                // loading both.
                if (mMaximum < this.Minimum)
                {
                    mMaximum = this.Minimum;
                }
            }
        }
        public float Increment
        {
            get { return mIncrement; }
            set 
            {
                if (value > 0)
                {
                    mIncrement = value;
                }
            }
        }
        public float Value
        {
            // Reads as the nearest multiple of Increment, with halves rounding to an even count
            // (1.25 with step 0.5 gives 1.0), or unchanged when no step is set; the raw value
            // stays stored.
            get 
            {
                if (mIncrement == 0f)
                {
                    return mValue;
                }
                int count = Convert.ToInt32(mValue / mIncrement);
                float remainder = (mValue / mIncrement) - Convert.ToSingle(count);
                if (Math.Abs(remainder) <= 0.5f)
                {
                    return mIncrement * Convert.ToSingle(count);
                }
                else if (count >= 0 && remainder >= 0)
                {
                    return mIncrement * Convert.ToSingle(count + 1);
                }
                else
                {
                    return mIncrement * Convert.ToSingle(count - 1);
                }
            }
            set 
            {
                mValue = value;
                if (mValue < this.Minimum)
                {
                    mValue = this.Minimum;
                }
                if (mValue > this.Maximum)
                {
                    mValue = this.Maximum;
                }
            }
        }
        /// <summary>
        /// File path of the fill texture. TrackBar passes it through NormalizeFile, which drops the
        /// last four characters, so the path must keep its dot and three-letter extension.
        /// </summary>
        public string FillTextureFile
        {
            get { return mFillTextureFile; }
            set { mFillTextureFile = value; }
        }
        public Rectangle FillBounds
        {
            get { return mFillBounds; }
            set { mFillBounds = value; }
        }
        public TrackBarFillDirection FillDirection
        {
            get { return m_eFillDirection; }
            set { m_eFillDirection = value; }
        }

        public bool DrawBackgroundLast
        {
            get { return m_bDrawBackgroundLast; }
            set { m_bDrawBackgroundLast = value; }
        }
        
        public float ChangeSpeed
        {
            get { return m_fChangeSpeed; }
            set { m_fChangeSpeed = value; }
        }

        public TrackBarMode Mode
        {
            get {return m_eMode;}
            set {m_eMode = value;}
        }
        public int PointSize
        {
            get { return m_nPointSize; }
            set { m_nPointSize = value; }
        }
        public float PointRotation
        {
            get { return m_fPointRotation; }
            set { m_fPointRotation = value; }
        }
        public string PointTextureFile
        {
            get { return m_oPointTextureFile; }
            set { m_oPointTextureFile = value; }
        }
        /// <summary>
        /// Returns a TrackBarConfig typed as ControlConfig, so callers cast it to reach the slider
        /// fields. As in the base clone, Name is set to a fixed text and ReadOnly is cleared.
        /// </summary>
        public override ControlConfig Clone()
        {
            TrackBarConfig oReturn = new TrackBarConfig();

            oReturn.Name = "Cloned Track Bar";

            oReturn.ReadOnly = false;
            oReturn.BackColor = this.BackColor;
            oReturn.BackSourceRectange = this.BackSourceRectange;
            oReturn.BackTextureFile = this.BackTextureFile;
            oReturn.BorderColor = this.BorderColor;
            oReturn.BorderSize = this.BorderSize;
            // Bounds is assigned before FillBounds because the Bounds setter resets FillBounds to
            // the full size; the reverse order would lose a custom fill area.
            oReturn.Bounds = this.Bounds;
            oReturn.DrawBorder = this.DrawBorder;
            oReturn.ForeColor = this.ForeColor;
            oReturn.IgnoreDefaultControlMovement = this.IgnoreDefaultControlMovement;
            oReturn.IsEnabled = this.IsEnabled;
            oReturn.IsFocusable = this.IsFocusable;
            oReturn.IsVisible = this.IsVisible;
            oReturn.Opacity = this.Opacity;

            oReturn.ChangeSpeed = this.ChangeSpeed;
            oReturn.FillBounds = this.FillBounds;
            oReturn.FillDirection = this.FillDirection;
            oReturn.FillTextureFile = this.FillTextureFile;
            oReturn.DrawBackgroundLast = this.DrawBackgroundLast;
            // Increment, Minimum and Maximum are copied before Value so that its setter clamps
            // against the copied range. Value copies the snapped reading, so the clone's raw value
            // lands exactly on a step.
            oReturn.Increment = this.Increment;
            oReturn.Minimum = this.Minimum;
            oReturn.Maximum = this.Maximum;
            oReturn.Mode = this.Mode;
            oReturn.PointRotation = this.PointRotation;
            oReturn.PointSize = this.PointSize;
            oReturn.PointTextureFile = this.PointTextureFile;
            oReturn.Value = this.Value;
            oReturn.DrawBackgroundLast = this.DrawBackgroundLast;
            

            return oReturn;
        }

        private float mMinimum;
        /// <summary>
        /// Same defaults as TrackBar: a range of 0 to 1, no step and one unit per second.
        /// </summary>
        private float mMaximum = 1.0f;
        private float mValue;
        private float mIncrement;
        private float m_fChangeSpeed = 1.0f;

        private string mFillTextureFile = null;
        private Rectangle mFillBounds;
        private TrackBarFillDirection m_eFillDirection;

        private TrackBarMode m_eMode;
        /// <summary>
        /// Marker side in pixels, 16 by default.
        /// </summary>
        private int m_nPointSize = 16;
        private float m_fPointRotation;
        private string m_oPointTextureFile;
        private bool m_bDrawBackgroundLast;
    }
}
