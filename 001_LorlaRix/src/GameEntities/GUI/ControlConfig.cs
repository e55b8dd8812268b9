/*
 * Holds a GUI control's appearance and behaviour settings as plain values, so a control can be
 * built or refreshed from it; TrackBar.UpdateFromConfig reads a TrackBarConfig and then passes the
 * same config to the base update. Texture sources are kept as file names, and NormalizeFile turns
 * such a name into a content asset name. Clone copies the settings into a new instance under a
 * fixed name. The Bounds setter reaches into the TrackBarConfig subclass, so setting Bounds after
 * FillBounds replaces the fill area.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.GUI
{
    public class ControlConfig
    {
        /// <summary>
        /// Shared by every config and control: when true, TrackBar.UpdateFromConfig does not load
        /// fill and point textures through the content manager and keeps whatever textures the
        /// track bar already has.
        /// </summary>
        public static bool ms_bLoadTexturesFromFile = false;

        public bool ReadOnly
        {
            get { return m_bReadOnly; }
            set { m_bReadOnly = value; }
        }

        public Rectangle Bounds
        {
            get { return mBounds; }
            set
            {
                mBounds = value;
                // For a track bar config, the fill area is reset to cover the whole new size at
                // the origin; for example, Bounds of 300x40 gives FillBounds (0,0,300,40). Any
                // custom FillBounds must therefore be assigned after Bounds.
                if (this is TrackBarConfig)
                {
                    (this as TrackBarConfig).FillBounds = new Rectangle(0, 0, this.Bounds.Width, this.Bounds.Height);
                }
            }
        }
        public int Left
        {
            get { return this.Bounds.Left; }
        }
        public int Right
        {
            get { return this.Bounds.Right; }
        }
        public int Top
        {
            get { return this.Bounds.Top; }
        }
        public int Bottom
        {
            get { return this.Bounds.Bottom; }
        }
        public Vector2 Center
        {
            get
            {
                // Uses integer division, so odd sizes round down: Left 10 and Width 5 give X 12,
                // not 12.5.
                Rectangle bounds = this.Bounds;
                return new Vector2(bounds.Left + this.Bounds.Width / 2, bounds.Top + this.Bounds.Height / 2);
            }
        }
        public Color ForeColor
        {
            get { return mForeColor; }
            set { mForeColor = value; }
        }
        public Color BackColor
        {
            get { return mBackColor; }
            set { mBackColor = value; }
        }
        public string BackTextureFile
        {
            get { return mBackTextureFile; }
            set { mBackTextureFile = value; }
        }
        public Rectangle BackSourceRectange
        {
            get { return mBackSourceRectange; }
            set { mBackSourceRectange = value; }
        }
        public bool IsFocusable
        {
            // Reads true only when the control is also visible and enabled. The setter stores just
            // the focus flag, so hiding or disabling a control removes its focus without changing
            // that flag.
            get { return bIsFocusable && this.bIsVisible && this.bIsEnabled; }
            set { bIsFocusable = value; }
        }
        public bool IsVisible
        {
            get { return bIsVisible; }
            set { bIsVisible = value; }
        }
        public bool IsEnabled
        {
            get { return bIsEnabled; }
            set { bIsEnabled = value; }
        }
        public virtual float Opacity
        {
            get { return mOpacity; }
            set { mOpacity = value; }
        }
        public bool IgnoreDefaultControlMovement
        {
            get { return this.bIgnoreDefaultControlMovement; }
            set {this.bIgnoreDefaultControlMovement = value;}
        }
        public bool DrawBorder
        {
            get { return bDrawBorder; }
            set {bDrawBorder = value;}
        }
        public int BorderSize
        {
            get { return mBorderSize; }
            set {mBorderSize = value;}
        }
        public Color BorderColor
        {
            get { return mBorderColor; }
            set {mBorderColor  = value;}
        }
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        public bool AutoCreate
        {
            get { return bAutoCreate; }
            set { bAutoCreate = value; }
        }
        public BorderRenderStyle BorderStyle
        {
            get { return mBorderStyle; }
            set { mBorderStyle = value; }
        }

        public static string NormalizeFile(string szFile)
        {
            if (szFile.StartsWith("\\"))
            {
                szFile = szFile.Substring(1);
            }
            szFile = szFile.Substring(0, szFile.Length - 4);
            return szFile;
        }

        /// <summary>
        /// Returns a new ControlConfig that carries over every property except Name, which is set
        /// to a fixed text, and ReadOnly, which is cleared. The result is always the base type;
        /// TrackBarConfig overrides this method so that its own fields are copied too.
        /// </summary>
        public virtual ControlConfig Clone()
        {
            ControlConfig oReturn = new ControlConfig();

            oReturn.Name = "Cloned Control";

            oReturn.ReadOnly = false;
            oReturn.AutoCreate = this.AutoCreate;
            oReturn.BackColor = this.BackColor;
            oReturn.BackSourceRectange = this.BackSourceRectange;
            oReturn.BackTextureFile = this.BackTextureFile;
            oReturn.BorderColor = this.BorderColor;
            oReturn.BorderSize = this.BorderSize;
            oReturn.BorderStyle = this.BorderStyle;
            oReturn.Bounds = this.Bounds;
            oReturn.DrawBorder = this.DrawBorder;
            oReturn.ForeColor = this.ForeColor;
            oReturn.IgnoreDefaultControlMovement = this.IgnoreDefaultControlMovement;
            oReturn.IsEnabled = this.IsEnabled;
            oReturn.IsFocusable = this.IsFocusable;
            oReturn.IsVisible = this.IsVisible;
            oReturn.Opacity = this.Opacity;

            return oReturn;
        }

        protected bool m_bReadOnly = false;
        private bool bIgnoreDefaultControlMovement = false;
        private bool bDrawBorder = false;
        private int mBorderSize = 2;

        private Rectangle mBounds;

        private Color mBorderColor = Color.White;
        private Color mForeColor = Color.White;
        /// <summary>
        /// The default background is an opaque dark grey (RGB 50,50,50).
        /// </summary>
        private Color mBackColor = new Color( 50, 50, 50, 255);
        private string mBackTextureFile = null;
        private Rectangle mBackSourceRectange;
        /// <summary>
        /// Focus, visibility and enabled all start true, so a fresh config reads as focusable.
        /// </summary>
        private bool bIsFocusable = true;
        private bool bIsVisible = true;
        private bool bIsEnabled = true;
        private float mOpacity = 1.0f;

        private string mName = "";
        private bool bAutoCreate = true;

        protected BorderRenderStyle mBorderStyle = BorderRenderStyle.Solid;

    }
}
