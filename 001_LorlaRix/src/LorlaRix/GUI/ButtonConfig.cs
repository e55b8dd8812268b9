using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LorlaRix.GUI
{
    /// <summary>
    /// Configuration class that deals in just data for a button control
    /// </summary>
    public class ButtonConfig : LabelConfig
    {
        private Color? mMouseOverBackColor = null;
        /// <summary>
        /// The color used to render the Back of the Control when moused over
        /// </summary>
        public Color? MouseOverBackColor
        {
            get { return mMouseOverBackColor; }
            set { mMouseOverBackColor = value; }
        }

        private Color? mMouseOverForeColor = null;
        /// <summary>
        /// The color used to render the Fore of the Control when moused over
        /// </summary>
        public Color? MouseOverForeColor
        {
            get { return mMouseOverForeColor; }
            set { mMouseOverForeColor = value; }
        }

        private Color? mMouseDownBackColor = null;
        /// <summary>
        /// The color used to render the Back of the Control when the mouse is down on it
        /// </summary>
        public Color? MouseDownBackColor
        {
            get { return mMouseDownBackColor; }
            set { mMouseDownBackColor = value; }
        }

        private Color? mMouseDownForeColor = null;
        /// <summary>
        /// The color used to render the Fore of the Control when the mouse is down on it
        /// </summary>
        public Color? MouseDownForeColor
        {
            get { return mMouseDownForeColor; }
            set { mMouseDownForeColor = value; }
        }

        private string mMouseOverBackTextureFile;
        /// <summary>
        /// The filename for the Back-image behind the Texture when moused over
        /// </summary>
        public string MouseOverBackTextureFile
        {
            get { return mMouseOverBackTextureFile; }
            set { mMouseOverBackTextureFile = value; }
        }
        
        private Rectangle? mMouseOverBackSourceRectange = null;
        /// <summary>
        /// The source rectangle to use when drawing the Mouse Over texture
        /// 
        /// Setting null will draw the entire texture
        /// </summary>
        public Rectangle? MouseOverBackSourceRectange
        {
            get { return mMouseOverBackSourceRectange; }
            set { mMouseOverBackSourceRectange = value; }
        }
        
        private string mMouseDownBackTextureFile;
        /// <summary>
        /// The filename for the Back-image behind the Texture when the mouse is down on it
        /// </summary>
        public string MouseDownBackTextureFile
        {
            get { return mMouseDownBackTextureFile; }
            set { mMouseDownBackTextureFile = value; }
        }

        private Rectangle? mMouseDownBackSourceRectange = null;
        /// <summary>
        /// The source rectangle to use when drawing the Mouse Down texture
        /// 
        /// Setting null will draw the entire texture
        /// </summary>
        public Rectangle? MouseDownBackSourceRectange
        {
            get { return mMouseDownBackSourceRectange; }
            set { mMouseDownBackSourceRectange = value; }
        }
        
        /// <summary>
        /// Creates a Deep duplicate of the current ControlConfig
        /// </summary>
        /// <returns>the Deep duplicate of the current ControlConfig</returns>
        public override ControlConfig Clone()
        {
            // Every property of the base configs is listed by hand. A property added to
            // LabelConfig or ControlConfig must be added here too, or the clone gets its default.
            ButtonConfig oClone = new ButtonConfig();

            // The clone gets a fixed name instead of the original's, and is always writable
            // regardless of the source's ReadOnly.
            oClone.Name = "Cloned Button";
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
            
            // The nullable colors and rectangles are value types and copy over directly. The file
            // names are strings, so sharing them between configs is harmless.
            oClone.MouseDownBackColor = MouseDownBackColor;
            oClone.MouseDownBackSourceRectange = MouseDownBackSourceRectange;
            oClone.MouseDownBackTextureFile = MouseDownBackTextureFile;
            oClone.MouseDownForeColor = MouseDownForeColor;
            oClone.MouseOverBackColor = MouseOverBackColor;
            oClone.MouseOverBackSourceRectange = MouseOverBackSourceRectange;
            oClone.MouseOverBackTextureFile = MouseOverBackTextureFile;
            oClone.MouseOverForeColor = MouseOverForeColor;

            return oClone;
        }
    }
}
