/*
 * Implements a slider control that holds a float between Minimum and Maximum, can snap it to
 * multiples of Increment, and draws it either as a partial fill or as a single marker along one of
 * four directions. Config objects apply settings in an order that sets the range before Value, so
 * the value is clamped into the new range. Mouse presses or drags on the focused control,
 * left-stick tilt and arrow keys all change the raw stored value and then reassign Value so it is
 * clamped. Draw turns the snapped value into a fraction of the range and sizes the fill or places
 * the marker from it. Update copies that value into a FloatWrapper kept in Tag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using LorlaRix.Sensor;

namespace LorlaRix.GUI
{
    /// <summary>
    /// Slider control whose raw value lives in mValue, while the Value getter returns it snapped to
    /// Increment.
    /// </summary>
    public class TrackBar : Control
    {
        /// <summary>
        /// Shared by every TrackBar: names the one gamepad that UpdateInput reads. When null,
        /// UpdateInput tries player indices One through Four in turn.
        /// </summary>
        public static PlayerIndex? ms_eControllingIndex = PlayerIndex.One;
        public TrackBar(Rectangle bounds) : base(bounds) { }
        public TrackBar(int x, int y, int width, int height) : base(x, y, width, height) { }
        public TrackBar(Rectangle bounds, Frame parentFrame) : base(bounds, parentFrame) { }
        public TrackBar(int x, int y, int width, int height, Frame parentFrame) : base(x, y, width, height, parentFrame) { }

        /// <summary>
        /// Marks the bar as focusable because ProcessMouse only reacts while IsFocused. The default
        /// fill area starts at (0,0) relative to the control and covers all of it.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.IsFocusable = true;
            mFillBounds = new Rectangle(0, 0, this.Bounds.Width, this.Bounds.Height);
        }

        /// <summary>
        /// A null config changes nothing, not even base settings. A config of another type is still
        /// passed on to the base class.
        /// </summary>
        public override void UpdateFromConfig(ControlConfig oConfig)
        {
            if (oConfig == null)
            {//no config given
                return;
            }
            if (oConfig is TrackBarConfig)
            {// make sure the config type matches what it should be
                TrackBarConfig oTrackBarConfig = oConfig as TrackBarConfig;
                this.ChangeSpeed = oTrackBarConfig.ChangeSpeed;
                this.FillBounds = oTrackBarConfig.FillBounds;
                this.FillDirection = oTrackBarConfig.FillDirection;
                // Increment is set before Value. A non-positive config increment is ignored by the
                // setter, so the previous increment stays.
                this.Increment = oTrackBarConfig.Increment;
                // Minimum is set before Maximum because the Maximum setter clamps against the
                // current Minimum. Value comes after both so that the Value setter clamps against
                // the new range.
                this.Minimum = oTrackBarConfig.Minimum;
                this.Maximum = oTrackBarConfig.Maximum;
                this.Mode = oTrackBarConfig.Mode;
                this.PointRotation = oTrackBarConfig.PointRotation;
                this.PointSize = oTrackBarConfig.PointSize;
                this.Value = oTrackBarConfig.Value;
                this.DrawBackgroundLast = oTrackBarConfig.DrawBackgroundLast;
                // Textures load through the shared content manager only when
                // ms_bLoadTexturesFromFile is false. A null or empty file name keeps the current
                // texture.
                if (oTrackBarConfig.FillTextureFile != null && oTrackBarConfig.FillTextureFile != "" && !ControlConfig.ms_bLoadTexturesFromFile)
                {
                    string szFile = oTrackBarConfig.FillTextureFile;
                    this.FillTexture = GameCore.mContent.Load<Texture2D>(ControlConfig.NormalizeFile(szFile));
                }

                if (oTrackBarConfig.PointTextureFile != null && oTrackBarConfig.PointTextureFile != "" && !ControlConfig.ms_bLoadTexturesFromFile)
                {
                    string szFile = oTrackBarConfig.PointTextureFile;
                    this.PointTexture = GameCore.mContent.Load<Texture2D>(ControlConfig.NormalizeFile(szFile));
                }
            }
            base.UpdateFromConfig(oConfig);
        }

        /// <summary>
        /// The setter does not compare against Maximum and does not re-clamp the stored value.
        /// Callers set Minimum first, then Maximum, then Value.
        /// </summary>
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
                // A Maximum below the current Minimum is raised to Minimum. For example, with
                // Minimum 5, setting Maximum to 2 leaves it at 5.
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
                // Zero or negative input is ignored. Because mIncrement starts at 0, snapping
                // stays off until a positive increment is given.
                if (value > 0)
                {
                    mIncrement = value;
                }
            }
        }
        public float Value
        {
            // Returns mValue rounded to the nearest multiple of Increment, but leaves mValue
            // itself unrounded.
            get 
            {
                // An increment of 0 means no snapping, and it also avoids a division by zero
                // below.
                if (mIncrement == 0f)
                {
                    return mValue;
                }
                // count is the nearest whole number of increments. For example, mValue 0.37 with
                // increment 0.25 gives 1.48, so count is 1.
                int count = Convert.ToInt32(mValue / mIncrement);
                float remainder = (mValue / mIncrement) - Convert.ToSingle(count);
                // Continuing that example, the remainder is 0.48, which is within half a step, so
                // the result is 0.25 × 1 = 0.25. mValue 0.4 gives 1.6, count 2, remainder -0.4,
                // and a result of 0.5.
                if (Math.Abs(remainder) <= 0.5f)
                {
                    return mIncrement * Convert.ToSingle(count);
                }
                else if (count >= 0 && remainder >= 0)
                {
                    // This branch handles a positive remainder beyond half a step: it rounds up
                    // one more increment.
                    return mIncrement * Convert.ToSingle(count + 1);
                }
                else
                {
                    // Any other remainder beyond half a step rounds down one increment.
                    return mIncrement * Convert.ToSingle(count - 1);
                }
            }
            // Clamps into [Minimum, Maximum] using the bounds as they are now. mValue keeps the
            // exact clamped input, so snapping happens only when the value is read.
            set 
            {
                mValue = value;
                if (mValue< this.Minimum)
                {
                    mValue = this.Minimum;
                }
                if (mValue > this.Maximum)
                {
                    mValue = this.Maximum;
                }
            }
        }
        public Texture2D FillTexture
        {
            get { return mFillTexture; }
            set { mFillTexture = value; }
        }
        /// <summary>
        /// Offset and size of the fill area. It is relative to the control's FinalBounds, which
        /// Draw adds on.
        /// </summary>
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
        /// <summary>
        /// Value units per second of full input. UpdateInput multiplies it by the frame time, and
        /// by stick tilt for gamepads.
        /// </summary>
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
        /// <summary>
        /// Rotation of the marker in Point mode, passed to SpriteBatch as the rotation argument.
        /// </summary>
        public float PointRotation
        {
            get { return m_fPointRotation; }
            set { m_fPointRotation = value; }
        }
        public Texture2D PointTexture
        {
            get { return m_oPointTexture; }
            set { m_oPointTexture = value; }
        }

        /// <summary>
        /// Chooses whether the base control is drawn under the fill (false) or over it (true).
        /// </summary>
        public bool DrawBackgroundLast
        {
            get { return m_bDrawBackgroundLast; }
            set { m_bDrawBackgroundLast = value; }
        }

        /// <summary>
        /// Draws the base control before or after the fill depending on DrawBackgroundLast. An
        /// invisible bar draws no fill or marker.
        /// </summary>
        public override void Draw()
        {
            if (!this.DrawBackgroundLast)
            {
                base.Draw();
            }
            if (!this.IsVisible)
            {
                return;
            }
            // Fraction of the range that is filled. For example, Minimum 0, Maximum 10 and a
            // snapped Value of 2.5 give 0.25.
            float percent = (this.Value - this.Minimum) / (this.Maximum - this.Minimum);
            // When Minimum equals Maximum the fraction above is 0/0 = NaN. Because Value is
            // clamped to that single point, the bar is then shown as full.
            if (this.Value == this.Minimum && this.Minimum == this.Maximum)
            {
                percent = 1;
            }
            Point fillFinalBoundsCenter = Point.Zero;
            Rectangle fillFinalBounds = Rectangle.Empty;
            // fillFinalBounds is the filled screen rectangle. fillFinalBoundsCenter is the point
            // on the fill's leading edge, centered across the bar, where Point mode puts the
            // marker.
            switch (this.m_eFillDirection)
            {
                case TrackBarFillDirection.LeftToRight:
                    // Left to right: with FillBounds width 200 and percent 0.25, the fill is 50
                    // pixels wide and the marker sits 50 pixels in from the fill's left edge.
                    fillFinalBoundsCenter = new Point(this.FillBounds.X + this.FinalBounds.X + (int)((float)this.FillBounds.Width * percent), this.FillBounds.Y + this.FinalBounds.Y + (this.FillBounds.Height / 2));
                    fillFinalBounds = new Rectangle(this.FillBounds.X + this.FinalBounds.X, this.FillBounds.Y + this.FinalBounds.Y, (int)((float)this.FillBounds.Width * percent), this.FillBounds.Height);
                    break;
                case TrackBarFillDirection.RightToLeft:
                    // Right to left: the fill starts at width × (1 − percent), so it stays
                    // anchored to the right edge. For example, it starts at 150 and is 50 wide for
                    // width 200 and percent 0.25.
                    fillFinalBoundsCenter = new Point(this.FillBounds.X + this.FinalBounds.X + (int)((float)this.FillBounds.Width * (1.0f - percent)), this.FillBounds.Y + this.FinalBounds.Y + (this.FillBounds.Height / 2));
                    fillFinalBounds = new Rectangle(this.FillBounds.X + this.FinalBounds.X + (int)((float)this.FillBounds.Width * (1.0f-percent)), this.FillBounds.Y + this.FinalBounds.Y, (int)((float)this.FillBounds.Width * percent), this.FillBounds.Height);
                    break;
                case TrackBarFillDirection.TopToBottom:
                    // Top to bottom: same as left to right, but along the height, with the marker
                    // centered horizontally.
                    fillFinalBoundsCenter = new Point(this.FillBounds.X + this.FinalBounds.X + (this.FillBounds.Width / 2), this.FillBounds.Y + this.FinalBounds.Y + (int)((float)this.FillBounds.Height * percent));
                    fillFinalBounds = new Rectangle(this.FillBounds.X + this.FinalBounds.X, this.FillBounds.Y + this.FinalBounds.Y, this.FillBounds.Width, (int)((float)this.FillBounds.Height * percent));
                    break;
                case TrackBarFillDirection.BottomToTop:
                    // Bottom to top: the fill starts height × (1 − percent) down, so it grows
                    // upward from the bottom edge.
                    fillFinalBoundsCenter = new Point(this.FillBounds.X + this.FinalBounds.X + (this.FillBounds.Width / 2), this.FillBounds.Y + this.FinalBounds.Y + (int)((float)this.FillBounds.Height * (1.0f - percent)));
                    fillFinalBounds = new Rectangle(this.FillBounds.X + this.FinalBounds.X, this.FillBounds.Y + this.FinalBounds.Y + (int)((float)this.FillBounds.Height * (1.0f -percent)), this.FillBounds.Width, (int)((float)this.FillBounds.Height * percent));
                    break;
            }

            // Fill and marker use ForeColor with the control's opacity applied.
            Color drawColor = this.ApplyOpacityToColor(this.ForeColor);
            switch (this.m_eMode)
            {
                case TrackBarMode.Fill:
                    // With a fill texture, only the same fraction of the texture is sampled. This
                    // shows the texture cropped instead of squeezed into the shorter fill.
                    if (this.FillTexture != null)
                    {
                        Rectangle sourceRectangle = Rectangle.Empty;
                        switch (this.m_eFillDirection)
                        {
                            case TrackBarFillDirection.LeftToRight:
                                sourceRectangle = new Rectangle(0, 0, (int)((float)this.FillTexture.Width * percent), this.FillTexture.Height);
                                break;
                            case TrackBarFillDirection.RightToLeft:
                                // The source crop is taken from the matching side of the texture:
                                // the right part for right to left, and the bottom part for bottom
                                // to top.
                                sourceRectangle = new Rectangle((int)((float)this.FillTexture.Width * (1.0f - percent)), 0, (int)((float)this.FillTexture.Width * percent), this.FillTexture.Height);
                                break;
                            case TrackBarFillDirection.TopToBottom:
                                sourceRectangle = new Rectangle(0, 0, this.FillTexture.Width, (int)((float)this.FillTexture.Height * percent));
                                break;
                            case TrackBarFillDirection.BottomToTop:
                                sourceRectangle = new Rectangle(0, (int)((float)this.FillTexture.Height * (1.0f - percent)), this.FillTexture.Width, (int)((float)this.FillTexture.Height * percent));
                                break;
                        }
                        GameCore.mSpriteBatch.Draw(this.FillTexture, fillFinalBounds, sourceRectangle, drawColor, 0, Vector2.Zero, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // Without a fill texture, the default texture is stretched over the fill
                        // rectangle, tinted by drawColor.
                        GameCore.mSpriteBatch.Draw(Control.DefaultTexture, fillFinalBounds, null, drawColor, 0, Vector2.Zero, SpriteEffects.None, 0);
                    }
                    break;
                // Point mode draws a PointSize square at the leading edge instead of a fill. It
                // falls back to the default texture when PointTexture is null.
                case TrackBarMode.Point:
                    Texture2D pointTexture = Control.DefaultTexture;
                    if (this.PointTexture != null)
                    {
                        pointTexture = this.PointTexture;
                    }
                    // Using the texture's center as the origin centers the marker on
                    // fillFinalBoundsCenter and makes PointRotation turn it about its own middle.
                    GameCore.mSpriteBatch.Draw(pointTexture, new Rectangle(fillFinalBoundsCenter.X, fillFinalBoundsCenter.Y, this.m_nPointSize, this.m_nPointSize), null, drawColor, this.m_fPointRotation, new Vector2((float)pointTexture.Width/2, (float)pointTexture.Height/2), SpriteEffects.None, 0);
                    break;
            }
            if (this.DrawBackgroundLast)
            {
                base.Draw();
            }
        }
        /// <summary>
        /// Sets the value from the mouse position, then always passes the event on to the base
        /// class and returns its result.
        /// </summary>
        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            if (mouseEvent == MouseEvent.MouseDragged || mouseEvent == MouseEvent.MousePressed)
            {
                // Only left-button presses and drags count, and only while the bar has focus, so
                // the bar must gain focus before it moves.
                if (mouseButton == MouseButtons.LeftMouseButton && this.IsFocused)
                {// the user has clicked somewhere on the tracker, read along its fill direction
                    bool bVertical = m_eFillDirection == TrackBarFillDirection.TopToBottom || m_eFillDirection == TrackBarFillDirection.BottomToTop;
                    // The position is measured across the whole FinalBounds, not FillBounds. For
                    // example, Left 100, Width 200 and mouse X 150 give 0.25.
                    float percent = bVertical ? (float)(SensorXNAMouse.MouseYPosition - this.FinalBounds.Top) / (float)this.FinalBounds.Height
                        : (float)(SensorXNAMouse.MouseXPosition - this.FinalBounds.Left) / (float)this.FinalBounds.Width;
                    // Reversed directions flip the fraction so the end where the fill starts maps
                    // to Minimum.
                    if (m_eFillDirection == TrackBarFillDirection.RightToLeft || m_eFillDirection == TrackBarFillDirection.BottomToTop)
                    {
                        percent = 1.0f - percent;
                    }
                    // A pointer dragged past either end clamps to Minimum or Maximum instead of
                    // leaving the range.
                    if (percent < 0.0f)
                    {
                        this.Value = this.Minimum;
                    }
                    else if (percent > 1.0f)
                    {
                        this.Value = this.Maximum;
                    }
                    else
                    {
                        // Linear mapping: with range 0–10 and 0.25, the value becomes 2.5. It is
                        // snapped only when Value is read.
                        this.Value = this.Minimum + (this.Maximum - this.Minimum) * percent;
                    }
                }
            }

            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        /// <summary>
        /// Runs after the base update. A FloatWrapper in Tag receives the snapped Value each frame,
        /// keeping an external float in sync with the bar.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (this.Tag != null && this.Tag is FloatWrapper)
            {
                (this.Tag as FloatWrapper).Value = this.Value;
            }
        }

        /// <summary>
        /// Moves the value by stick or arrow keys for the current frame. It returns true as soon as
        /// one input changes the value, and false if none did.
        /// </summary>
        public override bool UpdateInput()
        {
            switch (m_eFillDirection)
            {
                case TrackBarFillDirection.LeftToRight:
                    // Tries gamepads One to Four in turn. When ms_eControllingIndex is set, every
                    // pass uses that pad, and the final else-if leaves after the first pass.
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex eLocalIndex = (PlayerIndex)i;
                        if (ms_eControllingIndex != null)
                        {
                            eLocalIndex = (PlayerIndex)ms_eControllingIndex;
                        }
                        // The stick must be tilted more than 0.5 either way, so small drift near
                        // the center is ignored.
                        if (SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.X > 0.5f || SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.X < -0.5f)
                        {
                            // Changes mValue directly rather than through the snapped getter, so
                            // steps smaller than Increment still add up. For example, tilt 0.8,
                            // 1/60 s and speed 1 add about 0.0133. Assigning Value afterwards
                            // clamps the result.
                            this.mValue += SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.X * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Left))
                        {
                            // The keyboard is read at full speed with no tilt factor. Left lowers
                            // the value in this direction.
                            this.mValue -= (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Right))
                        {
                            this.mValue += (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (ms_eControllingIndex != null)
                        {
                            // With a fixed controlling pad there is nothing else to try, so the
                            // loop stops after one check.
                            break;
                        }
                    }
                    break;
                // Right to left reverses every sign: stick right and the Right key lower the
                // value, so the control moves toward where the fill grows.
                case TrackBarFillDirection.RightToLeft:
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex eLocalIndex = (PlayerIndex)i;
                        if (ms_eControllingIndex != null)
                        {
                            eLocalIndex = (PlayerIndex)ms_eControllingIndex;
                        }
                        if (SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.X > 0.5f || SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.X < -0.5f)
                        {
                            this.mValue += SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.X * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed * -1.0f;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Left))
                        {
                            this.mValue += (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Right))
                        {
                            this.mValue -= (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (ms_eControllingIndex != null)
                        {
                            break;
                        }
                    }
                    break;
                // Top to bottom uses the vertical stick axis, negated so that pushing down, which
                // is negative Y, raises the value. The Down key also raises it.
                case TrackBarFillDirection.TopToBottom:
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex eLocalIndex = (PlayerIndex)i;
                        if (ms_eControllingIndex != null)
                        {
                            eLocalIndex = (PlayerIndex)ms_eControllingIndex;
                        }
                        if (SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.Y > 0.5f || SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.Y < -0.5f)
                        {
                            this.mValue += SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.Y * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed * -1.0f;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Up))
                        {
                            this.mValue -= (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Down))
                        {
                            this.mValue += (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (ms_eControllingIndex != null)
                        {
                            break;
                        }
                    }
                    break;
                // Bottom to top uses the vertical axis unchanged, so stick up and the Up key raise
                // the value.
                case TrackBarFillDirection.BottomToTop:
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex eLocalIndex = (PlayerIndex)i;
                        if (ms_eControllingIndex != null)
                        {
                            eLocalIndex = (PlayerIndex)ms_eControllingIndex;
                        }
                        if (SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.Y > 0.5f || SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.Y < -0.5f)
                        {
                            this.mValue += SensorXNAGamePad.GetCurrentGamePadState(eLocalIndex).ThumbSticks.Left.Y * (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Up))
                        {
                            this.mValue += (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (SensorXNAKeyboard.IsKeyDown(Keys.Down))
                        {
                            this.mValue -= (float)GameCore.mGameTime.ElapsedGameTime.TotalSeconds * this.ChangeSpeed;
                            this.Value = this.mValue;
                            return true;
                        }
                        else if (ms_eControllingIndex != null)
                        {
                            break;
                        }
                    }
                    break;
            }
            // No pad or key passed its test, so the input is reported as not handled.
            return false;
        }

        /// <summary>
        /// The default range is 0 to 1 with the value at 0.
        /// </summary>
        private float mMinimum;
        private float mMaximum = 1.0f;
        private float mValue;
        /// <summary>
        /// 0 turns snapping off. The Increment setter never stores zero or a negative number.
        /// </summary>
        private float mIncrement;
        /// <summary>
        /// With the default speed, holding a key for one second moves the value by 1.0, the full
        /// default range.
        /// </summary>
        private float m_fChangeSpeed = 1.0f;

        private Texture2D mFillTexture = null;
        /// <summary>
        /// Set by Initialize to cover the whole control unless a config replaces it.
        /// </summary>
        private Rectangle mFillBounds;
        private TrackBarFillDirection m_eFillDirection;

        private TrackBarMode m_eMode;
        /// <summary>
        /// Width and height of the marker square in pixels.
        /// </summary>
        private int m_nPointSize = 16;
        private float m_fPointRotation;
        private Texture2D m_oPointTexture;
        private bool m_bDrawBackgroundLast;
    }
}
