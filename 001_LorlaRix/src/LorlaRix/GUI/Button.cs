using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.GUI
{
    /// <summary>
    /// A Button is a Label that changes its look while the mouse is over it (or it is focused)
    /// and while the left mouse button is down on it.  Clicking it raises ControlEvents.Click.
    /// </summary>
    public class Button : Label
    {
        private Color? mMouseOverBackColor = null;
        /// <summary>
        /// The Back Color of the Button while moused over or focused
        /// </summary>
        public Color? MouseOverBackColor
        {
            get { return mMouseOverBackColor; }
            set { mMouseOverBackColor = value; }
        }

        private Color? mMouseOverForeColor = null;
        /// <summary>
        /// The Fore Color of the Button while moused over or focused
        /// </summary>
        public Color? MouseOverForeColor
        {
            get { return mMouseOverForeColor; }
            set { mMouseOverForeColor = value; }
        }

        private Color? mMouseDownBackColor = null;
        /// <summary>
        /// The Back Color of the Button while the left mouse button is down on it
        /// </summary>
        public Color? MouseDownBackColor
        {
            get { return mMouseDownBackColor; }
            set { mMouseDownBackColor = value; }
        }

        private Color? mMouseDownForeColor = null;
        /// <summary>
        /// The Fore Color of the Button while the left mouse button is down on it
        /// </summary>
        public Color? MouseDownForeColor
        {
            get { return mMouseDownForeColor; }
            set { mMouseDownForeColor = value; }
        }

        private Texture2D mMouseOverBackTexture;
        /// <summary>
        /// The Back Texture of the Button while moused over or focused
        /// </summary>
        public Texture2D MouseOverBackTexture
        {
            get { return mMouseOverBackTexture; }
            set { mMouseOverBackTexture = value; }
        }

        private Rectangle? mMouseOverBackSourceRectange = null;
        /// <summary>
        /// The Back SourceRectangle to use when Drawing the MouseOverBackTexture
        /// </summary>
        public Rectangle? MouseOverBackSourceRectange
        {
            get { return mMouseOverBackSourceRectange; }
            set { mMouseOverBackSourceRectange = value; }
        }

        private Texture2D mMouseDownBackTexture;
        /// <summary>
        /// The Back Texture of the Button while the left mouse button is down on it
        /// </summary>
        public Texture2D MouseDownBackTexture
        {
            get { return mMouseDownBackTexture; }
            set { mMouseDownBackTexture = value; }
        }

        private Rectangle? mMouseDownBackSourceRectange = null;
        /// <summary>
        /// The Back SourceRectangle to use when Drawing the MouseDownBackTexture
        /// </summary>
        public Rectangle? MouseDownBackSourceRectange
        {
            get { return mMouseDownBackSourceRectange; }
            set { mMouseDownBackSourceRectange = value; }
        }

        /// <summary>
        /// Creates a new Button with the Specified Bounds
        /// </summary>
        /// <param name="bounds">Bounds of the Button</param>
        public Button(Rectangle bounds)
            : base(bounds)
        {

        }
        /// <summary>
        /// Creates a new Button with the Specified Bounds
        /// </summary>
        /// <param name="x">StartPoint.X</param>
        /// <param name="y">StartPoint.Y</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public Button(int x, int y, int width, int height)
            : base(x, y, width, height)
        {

        }

        /// <summary>
        /// Creates a new Button with the Specified Bounds and ParentFrame
        /// </summary>
        /// <param name="bounds">Bounds of the Button</param>
        /// <param name="parentFrame">ParentFrame to add this Control to.</param>
        public Button(Rectangle bounds, Frame parentFrame)
            : base(bounds, parentFrame)
        {

        }

        /// <summary>
        /// Creates a new Button with the Specified Bounds and ParentFrame
        /// </summary>
        /// <param name="x">StartPoint.X</param>
        /// <param name="y">StartPoint.Y</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="parentFrame">ParentFrame to add this Control to.</param>
        public Button(int x, int y, int width, int height, Frame parentFrame)
            : base(x, y, width, height, parentFrame)
        {

        }

        /// <summary>
        /// Override Initialize so the Button is Focusable
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            IsFocusable = true;
        }

        /// <summary>
        /// Update's this Control's Properties from a Config Class
        /// </summary>
        /// <param name="oConfig">the config to update from</param>
        public override void UpdateFromConfig(ControlConfig oConfig)
        {
            if (oConfig == null)
            {
                return;
            }
            else if (oConfig is ButtonConfig)
            {
                ButtonConfig oButton = oConfig as ButtonConfig;

                MouseOverBackColor = oButton.MouseOverBackColor;
                MouseOverForeColor = oButton.MouseOverForeColor;
                MouseOverBackSourceRectange = oButton.MouseOverBackSourceRectange;
                MouseDownBackColor = oButton.MouseDownBackColor;
                MouseDownForeColor = oButton.MouseDownForeColor;
                MouseDownBackSourceRectange = oButton.MouseDownBackSourceRectange;

                if (oButton.MouseOverBackTextureFile != null && oButton.MouseOverBackTextureFile != "" && !ControlConfig.ms_bLoadTexturesFromFile)
                {
                    string sTexture = oButton.MouseOverBackTextureFile;
                    MouseOverBackTexture = GameCore.mContent.Load<Texture2D>(ControlConfig.NormalizeFile(sTexture));
                }

                if (oButton.MouseDownBackTextureFile != null && oButton.MouseDownBackTextureFile != "" && !ControlConfig.ms_bLoadTexturesFromFile)
                {
                    string sTexture = oButton.MouseDownBackTextureFile;
                    MouseDownBackTexture = GameCore.mContent.Load<Texture2D>(ControlConfig.NormalizeFile(sTexture));
                }
            }

            base.UpdateFromConfig(oConfig);
        }

        /// <summary>
        /// Draws the Control, with the mouse over look while moused over or focused,
        /// and the mouse down look while the left mouse button is down on it
        /// </summary>
        public override void Draw()
        {
            if (!IsVisible)
            {
                return;
            }

            bool bMouseOver = IsMouseOver || IsFocused;
            bool bMouseDown = bIsLeftMouseDownAndOver;

            if (bMouseOver || bMouseDown)
            {
                Color oForeColor = ForeColor;
                Color oBackColor = BackColor;
                Texture2D oBackTexture = BackTexture;
                Rectangle? oSourceRect = BackSourceRectange;

                if (bMouseOver)
                {
                    if (MouseOverForeColor != null)
                    {
                        ForeColor = (Color)MouseOverForeColor;
                    }

                    if (MouseOverBackColor != null)
                    {
                        BackColor = (Color)MouseOverBackColor;
                    }

                    if (MouseOverBackTexture != null)
                    {
                        BackTexture = MouseOverBackTexture;
                        BackSourceRectange = MouseOverBackSourceRectange;
                    }
                }

                if (bMouseDown)
                {
                    if (MouseDownForeColor != null)
                    {
                        ForeColor = (Color)MouseDownForeColor;
                    }

                    if (MouseDownBackColor != null)
                    {
                        BackColor = (Color)MouseDownBackColor;
                    }

                    if (MouseDownBackTexture != null)
                    {
                        BackTexture = MouseDownBackTexture;
                        BackSourceRectange = MouseDownBackSourceRectange;
                    }
                }

                base.Draw();

                ForeColor = oForeColor;
                BackColor = oBackColor;
                BackTexture = oBackTexture;
                BackSourceRectange = oSourceRect;
            }
            else
            {
                base.Draw();
            }
        }
    }
}
