using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorlaRix;
using LorlaRix.Sensor;
using LorlaRix.Graphics;

namespace LorlaRix.GUI
{
    public class Control
    {
        /// <summary>
        /// A single static delegate shared by every control. GlobalControlEvent handlers receive
        /// events from all controls.
        /// </summary>
        private static ControlEventHandler d;
        public static event ControlEventHandler GlobalControlEvent
        {
            // Synchronized on a static accessor locks on the type, so adding and removing handlers
            // are serialized.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                d += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                d -= value;
            }
        }

        /// <summary>
        /// Used as the background when BackTexture is null and for solid borders. It must be set
        /// before any control draws.
        /// </summary>
        public static Texture2D DefaultTexture = null;       
        public static Texture2D BorderVertSideTexture = null;
        public static Texture2D BorderHorizSideTexture = null;
        public static Texture2D BorderCornerTexture = null;

        /// <summary>
        /// What frame does this control belong too.
        /// </summary>
        protected Frame mParentFrame;
        /// <summary>
        /// Helps with frame events that wait until an actual click happens, like a button click.
        /// </summary>
        protected bool bIsLeftMouseDownAndOver;

        /// <summary>
        /// Adjacent controls. Calculated from ControlFactory.UpdateAdjacentControls in a GUI layout.
        /// </summary>
        protected Control[] mAdjacentControls = new Control[4];
        /// <summary>
        /// If true, then the various functions that process keyboard inputs to figure out
        /// which controls are adjacent will disregard this control. By default all controls
        /// should be at least considered.
        /// </summary>
        protected bool bIgnoreDefaultControlMovement;
        /// <summary>
        /// Should this control at least draw a base border/outline. Might not be
        /// used by some controls.
        /// </summary>
        protected bool bDrawBorder;
        /// <summary>
        /// How thick is the border. Might not be used for some controls.
        /// </summary>
        protected int mBorderSize = 2;
        /// <summary>
        /// The inverted colors are initialized here because the defaults do not go through the
        /// setters that normally compute them.
        /// </summary>
        private Color mBorderColor = Color.White;
        private Color mBorderColorInverted = Color.Black;
        /// <summary>
        /// What style do we want to draw our border with?
        /// </summary>
        protected BorderRenderStyle mBorderStyle;

        private Color mForeColor = Color.White;
        private Color mForeColorInverted = Color.Black;
        private Color mBackColor = Color.Transparent;
        private Color mBackColorInverted = new Color(255, 255, 255, 0);
        private bool m_bInvertForeColor;
        private bool m_bInvertBackColor;
        private bool m_bInvertBorderColor;

        /// <summary>
        /// Simple location of where this control should be in a frame. Bounds/FinalBounds vary depending on whether or not
        /// this control belongs to a frame though.
        /// </summary>
        private Point mLocation;
        /// <summary>
        /// The bounds, as of seen relative to a parent frames top left corner (if a parent is specified).
        /// </summary>
        private Rectangle mBounds;

        private Texture2D mBackTexture;
        /// <summary>
        /// Should the source rectangle be used in the Draw function? Rectangle must belong to BackTexture.
        /// </summary>
        private Rectangle? mBackSourceRectange = null;
        private AnimatedTexture mAnimatedBackTexture;

        /// <summary>
        /// Helper boolean that is set by the frame, depending on whether or not the mouse x and y
        /// position collides with this GUI control.
        /// </summary>
        private bool bIsMouseOver;
        
        /// <summary>
        /// Helper boolean to denote, by itself, whether or not this control can be focused.
        /// This does NOT include supporting checks from parent frame though.
        /// </summary>
        private bool bIsFocusable;
        private bool bIsFocused;
        private bool bIsVisible = true;
        private bool bIsEnabled = true;

        private float mOpacity = 1.0f;

        private ControlAnimator mControlAnimator;
        private ControlAnimator mPreviousControlAnimator;

        /// <summary>
        /// A helper tag of sorts where the specified owner of the GUI/LCD/etc can attach other data (objects) to
        /// be cross referenced easily.
        /// </summary>
        private object mTag;

        /// <summary>
        /// Handlers for this control only, fired before the global ones.
        /// </summary>
        private ControlEventHandler f;

        public Control(Rectangle bounds)
        {
            // Bounds is set before Initialize, so a subclass's Initialize can use it.
            Bounds = bounds;
            Initialize();
        }

        public Control(Rectangle bounds, Frame parentFrame)
        {
            Bounds = bounds;
            Initialize();
            // The control is added to the frame only after Initialize has run. A null parentFrame
            // throws here, after the control is already initialized.
            parentFrame.AddChildControl(this);
        }

        public Control(int x, int y, int width, int height)
        {
            Bounds = new Rectangle(x, y, width, height);
            Initialize();
        }

        public Control(int x, int y, int width, int height, Frame parentFrame)
        {
            Bounds = new Rectangle(x, y, width, height);
            Initialize();
            parentFrame.AddChildControl(this);
        }

        /// <summary>
        /// Intended to be overridden when a subclass needs special initialization steps.
        /// </summary>
        protected virtual void Initialize()
        { }

        public virtual void UpdateFromConfig(ControlConfig oConfig)
        {
            // A null config leaves the control unchanged.
            if (oConfig == null)
                return;

            ForeColor = oConfig.ForeColor;
            BackColor = oConfig.BackColor;
            DrawBorder = oConfig.DrawBorder;
            BorderColor = oConfig.BorderColor;
            BorderSize = oConfig.BorderSize;
            BorderStyle = oConfig.BorderStyle;
            Bounds = oConfig.Bounds;
            IgnoreDefaultControlMovement = oConfig.IgnoreDefaultControlMovement;
            // When the control is currently focused and has a parent, clearing IsEnabled,
            // IsFocusable or IsVisible can move the parent's focus to another control.
            IsEnabled = oConfig.IsEnabled;
            IsFocusable = oConfig.IsFocusable;
            IsVisible = oConfig.IsVisible;
            Opacity = oConfig.Opacity;

            // An empty file name clears the source rectangle but keeps the current BackTexture.
            if (oConfig.BackTextureFile != null && oConfig.BackTextureFile != "")
            {
                // If the ControlConfig class is not loading content from file just by itself
                // (we can call it and do it ourselves), then we need to separately do it
                if (!ControlConfig.ms_bLoadTexturesFromFile)
                {
                    string sFile = oConfig.BackTextureFile;
                    try
                    {
                        BackTexture = GameCore.mContent.Load<Texture2D>(ControlConfig.NormalizeFile(sFile));
                    }
                    catch
                    {
                        // A failed load falls back to DefaultTexture, which may itself be null.
                        BackTexture = DefaultTexture;
                    }
                }

                // The source rectangle is kept only if it is non-empty and smaller than the whole
                // texture. Otherwise the previous value stays.
                if (BackTexture != null && oConfig.BackSourceRectange != Rectangle.Empty && oConfig.BackSourceRectange != new Rectangle(0, 0, BackTexture.Width, BackTexture.Height))
                    BackSourceRectange = oConfig.BackSourceRectange;
            }
            else
                BackSourceRectange = null;
        }

        /// <summary>
        /// Mirrors the location of this control within the parent bounds horizontally and/or vertically,
        /// and lets the control animators adjust to the mirrored layout as well.
        /// </summary>
        /// <param name="bHoriz">Mirror the location horizontally.</param>
        /// <param name="bVert">Mirror the location vertically.</param>
        /// <param name="oParentBounds">The bounds the location is mirrored within.</param>
        public virtual void InverseLayout(bool bHoriz, bool bVert, Rectangle oParentBounds)
        {
            // Mirrors within the parent's width only, because Location is relative to the parent.
            // For example, width 800 with Left 100 and Right 300 moves the control to X = 500.
            if (bHoriz)
                Location = new Point(oParentBounds.Width - Right, Top);

            // When both flags are set, this uses the Left already mirrored above.
            if (bVert)
                Location = new Point(Left, oParentBounds.Height - Bottom);

            if (ControlAnimator != null)
                ControlAnimator.HandleInverseLayout(bHoriz, bVert, oParentBounds);
            // Skipped when both fields hold the same animator, so it is not mirrored twice.
            if (PreviousControlAnimator != null && ControlAnimator != PreviousControlAnimator)
                PreviousControlAnimator.HandleInverseLayout(bHoriz, bVert, oParentBounds);
        }

        /// <summary>
        /// Processes a mouse event for this control, tracking when the mouse enters or exits it, clicks
        /// made with the left button and scrolling while focused.
        /// </summary>
        /// <param name="mouseEvent">The mouse event that happened.</param>
        /// <param name="mouseButton">The mouse button involved in the event.</param>
        /// <returns>True if the mouse has entered or exited the control.</returns>
        public virtual bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            // While hidden or disabled, no mouse state is updated.
            if (!IsVisible || !IsEnabled)
                return false;

            if (mouseEvent == MouseEvent.NoEvent)
                return false;

            if (mouseEvent == MouseEvent.MouseMoved || mouseEvent == MouseEvent.MouseDragged)
            {
                bool bWasMouseOver = bIsMouseOver;
                // Tested against FinalBounds because the mouse position is in screen coordinates.
                // Focus is requested on every move over the control, not only on entering.
                bIsMouseOver = FinalBounds.Contains(SensorXNAMouse.MouseXPosition, SensorXNAMouse.MouseYPosition);
                if (IsMouseOver && mParentFrame != null)
                    mParentFrame.FocusControl(this);

                // Returns true only on the frame the mouse crosses the edge.
                if (!bWasMouseOver && bIsMouseOver)
                {
                    Enter();
                    return true;
                }
                if (bWasMouseOver && !bIsMouseOver)
                {
                    Exit();
                    return true;
                }
            }
            else if (mouseEvent == MouseEvent.MousePressed && mouseButton == MouseButtons.LeftMouseButton && IsMouseOver)
                bIsLeftMouseDownAndOver = true;
            else if (mouseEvent == MouseEvent.MouseReleased && mouseButton == MouseButtons.LeftMouseButton)
            {
                // A click needs both the press and the release over the control. Any left release
                // clears the pending press.
                if (bIsLeftMouseDownAndOver && IsMouseOver)
                    Click();
                bIsLeftMouseDownAndOver = false;
            }
            else if (mouseEvent == MouseEvent.MouseScrolled && IsFocused)
                Scroll();

            return false;
        }

        /// <summary>When the control is clicked by the user. rules of on mouse released by the mouse and it is
        /// still over the control. Then the event fires.</summary>
        public virtual void Click()
        {
            // Instance handlers run first, then global ones. Neither runs while the control or its
            // parent is disabled.
            if (f != null && IsEnabled) f(this, ControlEvents.Click);
            if (d != null && IsEnabled) d(this, ControlEvents.Click);
        }
        /// <summary>When the control is scrolled over (mouse scrolled) while the frame is focused (The mouse over the control).
        /// This is the event that is fired for that.
        /// </summary>
        public virtual void Scroll()
        {
            if (f != null && IsEnabled) f(this, ControlEvents.Scroll);
            if (d != null && IsEnabled) d(this, ControlEvents.Scroll);
        }
        /// <summary>Right when the mouse enters the control, this event fires</summary>
        public virtual void Enter()
        {
            if (f != null && IsEnabled) f(this, ControlEvents.Enter);
            if (d != null && IsEnabled) d(this, ControlEvents.Enter);
        }
        /// <summary>Right when the mouse exits the control this event fires</summary>
        public virtual void Exit()
        {
            if (f != null && IsEnabled) f(this, ControlEvents.Exit);
            if (d != null && IsEnabled) d(this, ControlEvents.Exit);
        }

        /// <summary>
        /// Convience function to apply a new alpha value to a color based on the control's opacity.
        /// </summary>
        /// <param name="baseColor">The base color.</param>
        /// <returns>A new color that mirrors the old one but with the alpha channel merged with the control's
        /// opacity.</returns>
        public Color ApplyOpacityToColor(Color baseColor)
        {
            // Only alpha is scaled, and RGB is kept. For example, A = 200 at opacity 0.5 gives
            // 100.
            if (mOpacity == 1.0f)
                return baseColor;

            return new Color(baseColor.R, baseColor.G, baseColor.B, (byte)(baseColor.A * mOpacity));
        }

        /// <summary>Convenience function to show the control.</summary>
        public virtual void Show()
        {
            IsVisible = true;
        }

        /// <summary>Convenience function for hiding the control.</summary>
        public virtual void Hide()
        {
            IsVisible = false;
        }

        public virtual void Draw()
        {
            // Also skipped when the parent frame is hidden.
            if (!IsVisible || Opacity <= 0.0f)
                return;

            // Draw issues SpriteBatch calls without Begin or End, so the caller must already have
            // a batch open.
            if (BackTexture == null)
                GameCore.mSpriteBatch.Draw(DefaultTexture, FinalBounds, ApplyOpacityToColor(BackColor));
            else
            {
                if (!mBackSourceRectange.HasValue)
                    GameCore.mSpriteBatch.Draw(BackTexture, FinalBounds, ApplyOpacityToColor(BackColor));
                else
                    GameCore.mSpriteBatch.Draw(BackTexture, FinalBounds, mBackSourceRectange, ApplyOpacityToColor(BackColor));
            }

            DrawBorderToScreen();
        }

        protected void DrawBorderToScreen()
        {
            // The border lies outside FinalBounds, BorderSize pixels on each side, so it adds to
            // the control's drawn area.
            if (bDrawBorder)
            {
                // The textured border needs all three textures. Any other case draws the solid
                // border below.
                if (BorderStyle == BorderRenderStyle.Texture && BorderCornerTexture != null
                    && BorderVertSideTexture != null && BorderHorizSideTexture != null)
                {
                    // Draw the corner textures
                    // Upper left corner
                    GameCore.mSpriteBatch.Draw(BorderCornerTexture, new Rectangle(FinalBounds.Left - BorderSize, FinalBounds.Top - BorderSize, BorderSize, BorderSize),
                        null, ApplyOpacityToColor(BorderColor));
                    // Upper right corner - flip horizontal
                    GameCore.mSpriteBatch.Draw(BorderCornerTexture, new Rectangle(FinalBounds.Right, FinalBounds.Top - BorderSize, BorderSize, BorderSize),
                        null, ApplyOpacityToColor(BorderColor), 0.0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0.0f);
                    // Lower left corner - flip vertical
                    GameCore.mSpriteBatch.Draw(BorderCornerTexture, new Rectangle(FinalBounds.Left - BorderSize, FinalBounds.Bottom, BorderSize, BorderSize),
                        null, ApplyOpacityToColor(BorderColor), 0.0f, Vector2.Zero, SpriteEffects.FlipVertically, 0.0f);
                    // Lower right corner - flip horizontal/vert
                    GameCore.mSpriteBatch.Draw(BorderCornerTexture, new Rectangle(FinalBounds.Right, FinalBounds.Bottom, BorderSize, BorderSize),
                        null, ApplyOpacityToColor(BorderColor), 0.0f, Vector2.Zero, SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically, 0.0f);

                    // Draw the side textures
                    // Upper border
                    GameCore.mSpriteBatch.Draw(BorderHorizSideTexture, new Rectangle(FinalBounds.Left, FinalBounds.Top - BorderSize, FinalBounds.Width, BorderSize),
                        null, ApplyOpacityToColor(BorderColor));
                    // Bottom border
                    GameCore.mSpriteBatch.Draw(BorderHorizSideTexture, new Rectangle(FinalBounds.Left, FinalBounds.Bottom, FinalBounds.Width, BorderSize),
                        null, ApplyOpacityToColor(BorderColor), 0.0f, Vector2.Zero, SpriteEffects.FlipVertically, 0.0f);
                    // Left border
                    GameCore.mSpriteBatch.Draw(BorderVertSideTexture, new Rectangle(FinalBounds.Left - BorderSize, FinalBounds.Top, BorderSize, FinalBounds.Height),
                        null, ApplyOpacityToColor(BorderColor));
                    // Right border
                    GameCore.mSpriteBatch.Draw(BorderVertSideTexture, new Rectangle(FinalBounds.Right, FinalBounds.Top, BorderSize, FinalBounds.Height),
                        null, ApplyOpacityToColor(BorderColor), 0.0f, Vector2.Zero, SpriteEffects.FlipHorizontally, 0.0f);
                }
                else
                {
                    // The left and right strips are 2 * BorderSize taller so they fill the
                    // corners. With FinalBounds (10, 10, 100, 50) and size 2, the top strip is
                    // (10, 8, 100, 2) and the right strip is (110, 8, 2, 54).
                    GameCore.mSpriteBatch.Draw(DefaultTexture, new Rectangle(FinalBounds.Left, FinalBounds.Top - BorderSize, FinalBounds.Width, BorderSize), ApplyOpacityToColor(BorderColor));
                    GameCore.mSpriteBatch.Draw(DefaultTexture, new Rectangle(FinalBounds.Right, FinalBounds.Top - BorderSize, BorderSize, FinalBounds.Height + BorderSize * 2), ApplyOpacityToColor(BorderColor));
                    GameCore.mSpriteBatch.Draw(DefaultTexture, new Rectangle(FinalBounds.Left, FinalBounds.Bottom, FinalBounds.Width, BorderSize), ApplyOpacityToColor(BorderColor));
                    GameCore.mSpriteBatch.Draw(DefaultTexture, new Rectangle(FinalBounds.Left - BorderSize, FinalBounds.Top - BorderSize, BorderSize, FinalBounds.Height + BorderSize * 2), ApplyOpacityToColor(BorderColor));
                }
            }
        }

        /// <summary>
        /// Used in overriden subcass calls. Currently is assumed to come last in the chain (overriden last called).
        /// </summary>
        public virtual void DrawDeferred()
        { }


        /// <summary>
        /// The animator runs before the background update.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // Handle any control animations that might be currently playing
            if (mControlAnimator != null)
                mControlAnimator.Animate(gameTime);

            // Handle the updating of any controls that might have animated backgrounds
            if (mAnimatedBackTexture != null)
            {
                // The background is copied only on the frames when AnimatedTexture.Update returns
                // true.
                if (mAnimatedBackTexture.Update(gameTime))
                {
                    BackSourceRectange = mAnimatedBackTexture.SourceRectangle;
                    BackTexture = mAnimatedBackTexture.CurrentTexture;
                }
            }
        }

        /// <summary>
        /// Specifies if a control handles any sort of keyboard input. It should not interfere with movement controls such
        /// as arrows, WASD, tab, return, etc (which should be handled in the base Frame), unless it has intercepted
        /// those. Otherwise it can handle almost any other key. For our purpose it could be useful
        /// to give a TextBox control a more full fledged handling period but currently all textboxes revolve around
        /// some sort of resource file that is preconfigured before hand so typing is generally not needed.
        /// </summary>
        /// <returns>Whether or not this control has processed the input.</returns>
        /// <remarks>
        /// In fact, this method should not be called at all in a constant polling fashion, but only
        /// when Frame.UpdateInput is called and it thinks somebody (ie, AlteredBaseHUD) is intercepting
        /// key strokes to redirect the typing capabilities to a frame control.
        /// </remarks>
        public virtual bool UpdateInput()
        {
            return false;
        }

        /// <summary>
        /// Helper/convenience function to quickly return the control animator to what it was before it
        /// was overriden. If it was, for example, running a fading in animation when the overide happened
        /// but the overided animation was a puff like animation that queued it's own previously configured
        /// completion animation after it finished, it would have modified the AnimatedControl properties
        /// of the fade animation. This function will allow use to restore it if we want.
        /// </summary>
        public void RestorePreviousControlAnimator()
        {
            // The setter stores the current animator as previous, so calling this twice swaps back
            // to the first one.
            ControlAnimator = PreviousControlAnimator;
        }

        /// <summary>Empty virtual function. Called when the owner of this GUI component is terminating and would like
        /// to signal a disposal here.</summary>
        public virtual void Dispose()
        { }

        public override string ToString()
        {
            if (Tag != null && Tag is ControlConfig)
                return (Tag as ControlConfig).Name;
            else
                return base.ToString();
        }

        /// <summary>
        /// Where is the top left corner of this control. It is relative to a frame instead of default XNA
        /// 0,0 coordinates.
        /// </summary>
        public Point Location
        {
            get { return mLocation; }
            // Keeps the size. The Bounds setter keeps mLocation in step, so both fields always
            // agree.
            set
            {
                mLocation = value;
                mBounds = new Rectangle(mLocation.X, mLocation.Y, mBounds.Width, mBounds.Height);
            }
        }

        /// <summary>
        /// The bounds (left, top, width, height) of this control relative to the parent frame's, hence top left is 0, 0,
        /// or if no parent frame exists is the same as final bounds.
        /// </summary>
        public virtual Rectangle Bounds
        {
            get
            {
                return mBounds;
            }
            set
            {
                mBounds = value;
                mLocation = new Point(mBounds.Left, mBounds.Top);
            }
        }
        /// <summary>
        /// The actual, XNA recognized bounds of this control, relative to XNA 0,0 on screen. It takes into account any
        /// modification made by a parent frame (if any).
        /// </summary>
        public Rectangle FinalBounds
        {
            get
            {
                // Recursive through the parents. For example, a parent at final (100, 50) and
                // Bounds (10, 20, 30, 40) give (110, 70, 30, 40).
                if (ParentFrame == null)
                    return Bounds;

                return new Rectangle(Bounds.Left + ParentFrame.FinalBounds.Left,
                    Bounds.Top + ParentFrame.FinalBounds.Top, Bounds.Width, Bounds.Height);
            }
        }

        /// <summary>The left (x) location of the bounds.</summary>
        public int Left
        {
            get
            {
                return Bounds.Left;
            }
        }

        /// <summary>The right (x) location of the bounds</summary>
        public int Right
        {
            get
            {
                return Bounds.Right;
            }
        }

        /// <summary>The upper (y) location of the bounds</summary>
        public int Top
        {
            get
            {
                return Bounds.Top;
            }
        }

        /// <summary>The bottom (y) location of the bounds</summary>
        public int Bottom
        {
            get
            {
                return Bounds.Bottom;
            }
        }

        public Vector2 Center
        {
            get
            {
                // Integer division happens before the float conversion, so a width of 5 puts the
                // center 2 pixels in, not 2.5.
                return new Vector2(Bounds.Left + Bounds.Width / 2, Bounds.Top + Bounds.Height / 2);
            }
        }

        public Vector2 FinalCenter
        {
            get
            {
                return new Vector2(FinalBounds.Left + FinalBounds.Width / 2, FinalBounds.Top + FinalBounds.Height / 2);
            }
        }

        /// <summary>
        /// The text color, if this control needs to display any.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                // The inverted colors are computed in the setters, so this getter only picks one.
                if (InvertForeColor)
                    return mForeColorInverted;

                return mForeColor;
            }
            set
            {
                mForeColor = value;
                mForeColorInverted = UtilityFunctions.InvertColor(mForeColor);
            }
        }
        /// <summary>
        /// The background color, if this control should render it.
        /// </summary>
        public Color BackColor
        {
            get
            {
                if (InvertBackColor)
                    return mBackColorInverted;

                return mBackColor;
            }
            set
            {
                mBackColor = value;
                mBackColorInverted = UtilityFunctions.InvertColor(mBackColor);
            }
        }

        public AnimatedTexture AnimatedBackTexture
        {
            get
            {
                return mAnimatedBackTexture;
            }
            set
            {
                mAnimatedBackTexture = value;
                // Assigning null leaves the current BackTexture and source rectangle as they are.
                if (mAnimatedBackTexture != null)
                {
                    this.BackTexture = mAnimatedBackTexture.CurrentTexture;
                    this.BackSourceRectange = mAnimatedBackTexture.SourceRectangle;
                }
            }
        }

        /// <summary>
        /// The (semi) transparent texture to draw using BackColor.
        /// </summary>
        public Texture2D BackTexture
        {
            get
            {
                return mBackTexture;
            }
            set
            {
                mBackTexture = value;
            }
        }

        /// <summary>
        /// A source rectangle that points to the exact area within BackTexture to draw.
        /// </summary>
        public Rectangle? BackSourceRectange
        {
            get
            {
                return mBackSourceRectange;
            }
            set
            {
                mBackSourceRectange = value;
            }
        }

        public Frame ParentFrame
        {
            get { return mParentFrame; }
            set { mParentFrame = value; }
        }

        /// <summary>
        /// Is the mouse over this control.
        /// </summary>
        public bool IsMouseOver
        {
            get { return bIsMouseOver; }
        }

        /// <summary>
        /// Is this control able to become focus. This is specific to either this control, or it's frame. For example,
        /// if a control is not visible, it can't be focusable either. If a control is disabled, it then can't be focused,
        /// or the frame/parent are not enabled.
        /// </summary>
        public bool IsFocusable
        {
            // Uses this control's own visible and enabled fields, not the parent-aware IsVisible
            // and IsEnabled.
            get { return bIsFocusable && bIsVisible && bIsEnabled; }
            set
            {
                bIsFocusable = value;
                // Making a focused control unfocusable moves the parent's focus onward.
                if (!bIsFocusable && IsFocused && mParentFrame != null)
                    mParentFrame.FocusNextControl();
            }
        }

        public bool IsFocused
        {
            get { return bIsFocused; }
            set
            {
                bIsFocused = value;
            }
        }

        public bool IsVisible
        {
            get
            {
                // A hidden parent hides the child whatever its own flag. The setter changes only
                // the child's flag.
                if (mParentFrame != null && !mParentFrame.IsVisible)
                    return false;

                return bIsVisible;
            }
            set
            {
                bIsVisible = value;
                if (!bIsVisible && IsFocused && mParentFrame != null)
                    mParentFrame.FocusNextControl();
            }
        }

        public bool IsEnabled
        {
            get
            {
                if (mParentFrame != null && !mParentFrame.IsEnabled)
                    return false;

                return bIsEnabled;
            }
            set
            {
                bIsEnabled = value;
                if (!bIsEnabled && IsFocused && mParentFrame != null)
                    mParentFrame.FocusNextControl();
            }
        }

        public virtual DefferedMode DefferedMode
        {
            get
            {
                // Subclasses override this to take part in deferred rendering.
                return LorlaRix.GUI.DefferedMode.NormalRenderOnly;
            }
        }

        public ControlAnimator ControlAnimator
        {
            get { return mControlAnimator; }
            set
            {
                // The old animator is detached and remembered. Assigning null still records it,
                // and assigning the same animator makes it its own previous.
                if (mControlAnimator != null)
                {
                    mControlAnimator.AnimatedControl = null;
                    this.mPreviousControlAnimator = mControlAnimator;
                }

                mControlAnimator = value;

                if (mControlAnimator != null)
                {
                    mControlAnimator.AnimatedControl = this;
                }
            }
        }

        public ControlAnimator PreviousControlAnimator
        {
            get { return mPreviousControlAnimator; }
            set { mPreviousControlAnimator = value; }
        }

        public virtual float Opacity
        {
            get
            {
                return mOpacity;
            }
            set
            {
                mOpacity = value;
            }
        }

        /// <summary>
        /// An array of adjacent controls, top, right, bottom, left.
        /// </summary>
        public Control[] AdjacentControls
        {
            // Returns the array itself, always of length 4, so callers can fill it in place.
            get { return mAdjacentControls; }
        }

        public bool IgnoreDefaultControlMovement
        {
            get { return bIgnoreDefaultControlMovement; }
            set { bIgnoreDefaultControlMovement = value; }
        }

        public object Tag
        {
            get { return mTag; }
            set { mTag = value; }
        }

        public bool DrawBorder
        {
            get { return bDrawBorder; }
            set { bDrawBorder = value; }
        }

        public int BorderSize
        {
            get { return mBorderSize; }
            set { mBorderSize = value; }
        }

        public Color BorderColor
        {
            get
            {
                if (InvertBorderColor)
                    return mBorderColorInverted;

                return mBorderColor;
            }
            set
            {
                mBorderColor = value;
                mBorderColorInverted = UtilityFunctions.InvertColor(mBorderColor);
            }
        }

        public BorderRenderStyle BorderStyle
        {
            get { return mBorderStyle; }
            set { mBorderStyle = value; }
        }

        /// <summary>
        /// Should the BorderColor property be (or not) inverted that call's return ouput.
        /// </summary>
        public bool InvertBorderColor
        {
            get { return m_bInvertBorderColor; }
            set { m_bInvertBorderColor = value; }
        }

        /// <summary>
        /// Should the BackColor property be (or not) inverted that call's return ouput.
        /// </summary>
        public bool InvertBackColor
        {
            get { return m_bInvertBackColor; }
            set { m_bInvertBackColor = value; }
        }

        /// <summary>
        /// Should the ForeColor property be (or not) inverted that call's return ouput.
        /// </summary>
        public bool InvertForeColor
        {
            get { return m_bInvertForeColor; }
            set { m_bInvertForeColor = value; }
        }

        public event ControlEventHandler ControlEvent
        {
            // Synchronized on an instance accessor locks on this control while handlers are added
            // or removed.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                f += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                f -= value;
            }
        }
    }

    public delegate void ControlEventHandler(Control who, ControlEvents evt);

    /// <summary>
    /// Signals how the control's border should be rendered to the screen. Which isn't
    /// necessarily used by every control.
    /// </summary>
    public enum BorderRenderStyle
    {
        /// <summary>Border is not rendered.</summary>
        None,

        /// <summary>Border is rendered with DefaultTexture/BorderColor (solid color)</summary>
        Solid,

        /// <summary>Border should be rendered using the uniqur border textures.</summary>
        Texture,
    }
}
