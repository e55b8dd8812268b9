using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix.Graphics;

namespace LorlaRix.GUI
{
    /// <summary>
    /// A Check Box is a Label that also allows for a Check.  This Check can Be
    /// Toggled and / or controlled by Outside Sources.
    /// 
    /// Please NOTE that if you want any Color &amp; Animated Textures to render
    /// you MUST set CheckedBackSourceRectange as well.  Additionally, the Animated
    /// Texture's width and height MUST be a factor of CheckedBackSourceRectange.
    /// 
    /// </summary>
    public class CheckBox : Label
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

        private Texture2D mCheckedBackTexture;
        /// <summary>
        /// The Back Texture of the CheckBox if it is CheckBox.IsChecked
        /// </summary>
        public Texture2D CheckedBackTexture
        {
            get { return mCheckedBackTexture; }
            set { mCheckedBackTexture = value; }
        }
        
        private Rectangle? mCheckedBackSourceRectange = null;
        /// <summary>
        /// The Back SourceRectangle to use when Drawing the CheckedBackTexture.
        /// 
        /// This Must be set to use any BackTextures / Animated Textures when CheckBox.IsChecked.
        /// </summary>
        public Rectangle? CheckedBackSourceRectange
        {
            get { return mCheckedBackSourceRectange; }
            set { mCheckedBackSourceRectange = value; }
        }

        private AnimatedTexture mCheckedAnimatedBackTexture;
        /// <summary>
        /// The current AnimatedTexture to use when the CheckBox IsChecked.
        /// 
        /// This will also update CheckedBackSourceRectange &amp; CheckedBackTexture,
        /// there is No need to set / control either of these two fields.
        /// </summary>
        public AnimatedTexture CheckedAnimatedBackTexture
        {
            get { return mCheckedAnimatedBackTexture; }
            set
            {
                mCheckedAnimatedBackTexture = value;
                // Assigning null leaves the last CheckedBackTexture and CheckedBackSourceRectange
                // in place.
                if (mCheckedAnimatedBackTexture != null)
                {
                    // Copying the current frame right away lets a draw before the first Update
                    // show the animation.
                    CheckedBackTexture = mCheckedAnimatedBackTexture.CurrentTexture;
                    CheckedBackSourceRectange = mCheckedAnimatedBackTexture.SourceRectangle;
                }
            }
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
        private bool m_bCheckOnClick = true;


        /// <summary>
        /// Creates a new CheckBox with the Specified Bounds
        /// </summary>
        /// <param name="bounds">Bounds of the CheckBox</param>
        public CheckBox(Rectangle bounds)
            : base(bounds)
        {
            
        }
        /// <summary>
        /// Creates a new CheckBox with the Specified Bounds
        /// </summary>
        /// <param name="x">StartPoint.X</param>
        /// <param name="y">StartPoint.Y</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public CheckBox(int x, int y, int width, int height)
            : base(x, y, width, height)
        {
            
        }

        /// <summary>
        /// Creates a new CheckBox with the Specified Bounds and ParentFrame
        /// </summary>
        /// <param name="bounds">Bounds of the CheckBox</param>
        /// <param name="parentFrame">ParentFrame to add this Control to.</param>
        public CheckBox(Rectangle bounds, Frame parentFrame)
            : base(bounds, parentFrame)
        {
            
        }

        /// <summary>
        /// Creates a new CheckBox with the Specified Bounds and ParentFrame
        /// </summary>
        /// <param name="x">StartPoint.X</param>
        /// <param name="y">StartPoint.Y</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="parentFrame">ParentFrame to add this Control to.</param>
        public CheckBox(int x, int y, int width, int height, Frame parentFrame)
            : base(x, y, width, height, parentFrame)
        {
            
        }



        /// <summary>
        /// Override Initialize so the CheckBox is Focusable
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Set after base.Initialize so that this value wins over whatever the base assigned.
            IsFocusable = true;
        }

        /// <summary>
        /// Update's this Control's Properties from a Config Class
        /// </summary>
        /// <param name="oConfig">the config to update from</param>
        public override void UpdateFromConfig(ControlConfig oConfig)
        {
            // A null config returns before base.UpdateFromConfig, so nothing at all is applied.
            if (oConfig == null)
            {
                return;
            }
            else if (oConfig is CheckBoxConfig)
            {
                CheckBoxConfig oCB = oConfig as CheckBoxConfig;

                CheckedBackColor = oCB.CheckedBackColor;
                CheckedBackSourceRectange = oCB.CheckedBackSourceRectange;
                CheckedForeColor = oCB.CheckedForeColor;
                CheckOnClick = oCB.CheckOnClick;
                IsChecked = oCB.IsChecked;

                // The texture is loaded through the content manager only when
                // ms_bLoadTexturesFromFile is false and a name is given. Otherwise
                // CheckedBackTexture keeps its current value.
                if (oCB.CheckedBackTextureFile != null && oCB.CheckedBackTextureFile != "" && !ControlConfig.ms_bLoadTexturesFromFile)
                {
                    string sTexture = oCB.CheckedBackTextureFile;
                    CheckedBackTexture = GameCore.mContent.Load<Texture2D>(ControlConfig.NormalizeFile(sTexture));
                }
            }

            // The base runs after the checked fields are set and applies the shared Label and
            // control settings.
            base.UpdateFromConfig(oConfig);
        }

        /// <summary>
        /// Draws the Control, using Opacity and Scale
        /// </summary>
        public override void Draw()
        {
            if (!IsVisible)
            {
                return;
            }

            if (IsChecked)
            {
                // The unchecked values are saved, the checked overrides are swapped in for
                // base.Draw, and then everything is restored. This keeps the unchecked look
                // intact. Any checked value left null falls back to the normal one.
                Color oForeColor = ForeColor;
                Color oBackColor = BackColor;
                Texture2D oBackTexture = BackTexture;
                Rectangle? oSourceRect = BackSourceRectange;

                if (CheckedForeColor != null)
                {
                    ForeColor = (Color)CheckedForeColor;
                }

                if (CheckedBackColor != null)
                {
                    BackColor = (Color)CheckedBackColor;
                }

                if (CheckedBackTexture != null)
                {
                    BackTexture = CheckedBackTexture;
                }

                if (CheckedBackSourceRectange != null)
                {
                    BackSourceRectange = CheckedBackSourceRectange;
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

        /// <summary>
        /// Update's this CheckBox by Updating it's Animated Texture
        /// </summary>
        /// <param name="gameTime">The GameTime for this cycle</param>
        public override void Update(GameTime gameTime)
        {
            // The animation only advances while the box is checked, so it pauses on its current
            // frame when unchecked. Both the texture and the source rectangle are copied every
            // frame, since a frame can change either.
            if (IsChecked && mCheckedAnimatedBackTexture != null)
            {
                mCheckedAnimatedBackTexture.Update(gameTime);

                CheckedBackSourceRectange = mCheckedAnimatedBackTexture.SourceRectangle;
                CheckedBackTexture = mCheckedAnimatedBackTexture.CurrentTexture;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Function Called when the CheckBox Gains a Click.
        /// </summary>
        public override void Click()
        {
            // The toggle happens before base.Click, so anything the base does on click sees the
            // new state.
            if (CheckOnClick)
            {
                IsChecked = !IsChecked;
            }

            base.Click();
        }
    }
}
