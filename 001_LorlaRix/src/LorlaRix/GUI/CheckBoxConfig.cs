using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LorlaRix.GUI
{
    /// <summary>
    /// Configuration class that deals in just data for a CheckBox control
    /// </summary>
    public class CheckBoxConfig : LabelConfig
    {
        private Color? mCheckedBackColor = null;
        /// <summary>
        /// The Back Color of the CheckBox if it is CheckBox.IsChecked
        /// </summary>
        public Color? CheckedBackColor
        {
            get { return mCheckedBackColor; }
            set { mCheckedBackColor = value; }
        }

        private Color? mCheckedForeColor = null;
        /// <summary>
        /// The Fore Color of the CheckBox if it is CheckBox.IsChecked
        /// </summary>
        public Color? CheckedForeColor
        {
            get { return mCheckedForeColor; }
            set { mCheckedForeColor = value; }
        }

        /// <summary>
        /// CheckBox.UpdateFromConfig loads this through the content manager. Null or empty leaves
        /// the control's texture unchanged.
        /// </summary>
        private string mCheckedBackTextureFile;
        /// <summary>
        /// File Name of the Textures when BackTexture is in effect
        /// </summary>
        public string CheckedBackTextureFile
        {
            get { return mCheckedBackTextureFile; }
            set { mCheckedBackTextureFile = value; }
        }

        private Rectangle? mCheckedBackSourceRectange = null;
        /// <summary>
        /// Source Rectangle or null of the Control's Back Texture
        /// </summary>
        public Rectangle? CheckedBackSourceRectange
        {
            get { return mCheckedBackSourceRectange; }
            set { mCheckedBackSourceRectange = value; }
        }

        private bool m_bIsChecked;
        /// <summary>
        /// The State of the CheckBox.
        /// 
        /// If True, the CheckedBackgroundColor is used over BackColor, CheckedBackTexture is used over BackTexture,
        /// CheckedBackSourceRectange is used over BackSourceRectange, and if the CheckedForeColor != null, it is
        /// overwritten as well.
        /// </summary>
        public bool IsChecked
        {
            get { return m_bIsChecked; }
            set { m_bIsChecked = value; }
        }

        /// <summary>
        /// CheckBox.CheckOnClick be default is true.  This means that
        /// when the CheckBox is clicked, IsChecked will be toggled.
        /// If this value is set to false, the Control must be controlled
        /// by Program Variables.
        /// </summary>
        public bool CheckOnClick
        {
            get { return m_bCheckOnClick; }
            set { m_bCheckOnClick = value; }
        }
        /// <summary>
        /// The default is true, matching CheckBox, so clicks toggle the box unless this is turned
        /// off.
        /// </summary>
        private bool m_bCheckOnClick = true;

        /// <summary>
        /// Default Constructor; see LabelConfig for default values
        /// </summary>
        public CheckBoxConfig()
        {

        }

        /// <summary>
        /// Creates a Deep duplicate of the current ControlConfig
        /// </summary>
        /// <returns>the Deep duplicate of the current ControlConfig</returns>
        public override ControlConfig Clone()
        {
            // Every property of the base configs is listed by hand. A property added to
            // LabelConfig or ControlConfig must be added here too, or the clone gets its default.
            CheckBoxConfig oClone = new CheckBoxConfig();

            // The clone gets a fixed name, is always writable, and keeps the source's checked
            // state.
            oClone.Name = "Cloned CheckBox";
            oClone.ReadOnly = false;
            oClone.BackColor = BackColor;
            oClone.BackSourceRectange = BackSourceRectange;
            oClone.BackTextureFile = BackTextureFile;
            oClone.BorderColor = BorderColor;
            oClone.BorderSize = BorderSize;
            oClone.Bounds = Bounds;
            oClone.DrawBorder = DrawBorder;
            oClone.ForeColor = ForeColor;
            oClone.IgnoreDefaultControlMovement = IgnoreDefaultControlMovement;
            oClone.IsEnabled = IsEnabled;
            oClone.IsFocusable = IsFocusable;
            oClone.IsVisible = IsVisible;
            oClone.Opacity = Opacity;
            
            oClone.NewLineMode = NewLineMode;
            oClone.NewLineSeparation = NewLineSeparation;
            oClone.Text = Text;
            oClone.TextAlign = TextAlign;
            oClone.TextScale = TextScale;
            
            oClone.CheckedBackColor = CheckedBackColor;
            oClone.CheckedBackSourceRectange = CheckedBackSourceRectange;
            oClone.CheckedBackTextureFile = CheckedBackTextureFile;
            oClone.CheckedForeColor = CheckedForeColor;
            oClone.CheckOnClick = CheckOnClick;
            oClone.IsChecked = IsChecked;

            return oClone;
        }
    }
}
