/*
 * Reads the XNA mouse once per Update call, or steers a virtual cursor with the first game pad's
 * thumbstick, and keeps the cursor position, button states, scroll wheel change and world position
 * in static fields shared by every caller. Each Update compares the new snapshot with what the
 * fields held from the previous call. It turns the differences into entered, moved or dragged,
 * exited, button, and scrolled notifications raised through ProcessMouseEvent, in that order
 * within a frame. Per-button timers advanced by the elapsed seconds decide clicks, double clicks
 * and holds. DrawCursor renders a texture at the screen-relative cursor position inside an already
 * begun sprite batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LorlaRix.Sensor
{
    public static class SensorXNAMouse
    {

        /// <summary>
        /// Raw cursor coordinates, including any Update offsets and not reduced by the current
        /// screen's bounds; the public position properties subtract those bounds.
        /// </summary>
        private static int mMouseX = 0;
        private static int mMouseY = 0;
        /// <summary>
        /// Cumulative wheel value copied from MouseState, not a per-frame change; ScrollWheelDiff
        /// holds the change between two Update calls.
        /// </summary>
        private static float mScrollWheelValue = 0;
        private static float mLastScrollWheelValue = 0;
        private static float mScrollWheelDiff = 0;
        /// <summary>
        /// Position before the latest Update; with the game pad cursor and the lock both on, Update
        /// leaves this untouched, so it can lag more than one frame behind.
        /// </summary>
        private static int mLastMouseX = 0;
        private static int mLastMouseY = 0;

        /// <summary>
        /// Visible area size from Init; IsPointInVisibleArea treats it as inclusive on both ends,
        /// so before Init both are zero and only the point (0, 0) counts as inside.
        /// </summary>
        private static int mWidth;
        private static int mHeight;
        
        /// <summary>
        /// These flags are the previous-frame button state that Update compares against MouseState;
        /// only MousePressed and MouseReleased change them.
        /// </summary>
        private static bool bIsLeftMouseButtonDown = false;
        private static bool bIsMiddleMouseButtonDown = false;
        private static bool bIsRightMouseButtonDown = false;
        /// <summary>
        /// Also exposed through LastMouseButtonPressed; it is written only on a press, so it keeps
        /// the last pressed button after release.
        /// </summary>
        public static MouseButtons mLastMouseButtonPressed = MouseButtons.NoMouseButton;
        public static MouseEvent mLastEventThrown = MouseEvent.NoEvent;
        private static bool bIsInitialized = false;
        /// <summary>
        /// When true, the thumbstick moves the cursor and the hardware mouse coordinates are
        /// ignored; buttons and wheel still come from the mouse.
        /// </summary>
        private static bool bUseGamePadCursor = false;
        /// <summary>
        /// Pixels per Update at full thumbstick deflection; the movement is not scaled by elapsed
        /// time, so cursor speed depends on the update rate.
        /// </summary>
        private static float mGamePadCursorSpeed = 5f;
        private static ThumbSticks mGamePadCursorThumbstick = ThumbSticks.Left;
        private static Vector3 mCursorWorldPosition = Vector3.Zero;
        private static Vector3 mLastCursorWorldPosition = Vector3.Zero;

        /// <summary>
        /// When set, its Bounds origin is subtracted from the reported positions, making them
        /// relative to that screen; null leaves them raw.
        /// </summary>
        private static Screen mCurrentScreen = null;
        /// <summary>
        /// Longest press-to-release time, in seconds, that still counts as a click.
        /// </summary>
        private static float mMouseClickTime = 0.25f;
        /// <summary>
        /// Longest gap, in seconds, between a counted click and the next one for the second to
        /// count as a double click.
        /// </summary>
        private static float mMouseDoubleClickTime = 0.5f;
        /// <summary>
        /// Seconds a button must stay down before MouseHeld starts firing.
        /// </summary>
        private static float mMouseHoldTime = 0.5f;
        /// <summary>
        /// Seconds since the last press and since the last counted click, indexed 0, 1, 2 for left,
        /// middle, right; Init primes both with 1000 so, at the default times, the first click is
        /// not taken as half of a double click.
        /// </summary>
        private static float[] mTimeSinceLastMouseDown = new float[3];
        private static float[] mTimeSinceLastMouseClick = new float[3];

        /// <summary>
        /// With the hardware mouse the old coordinates are kept; with the game pad cursor Update
        /// skips the whole position step.
        /// </summary>
        private static bool mLockMousePosition = false;

        public static Screen CurrentScreen
        {
            get { return mCurrentScreen; }
            set { mCurrentScreen = value; }
        }

        /// <summary>
        /// Example: raw X 300 with a screen whose Bounds.X is 100 gives 200.
        /// </summary>
        public static int MouseXPosition
        {
            get { return mMouseX - (CurrentScreen != null ? CurrentScreen.Bounds.X : 0); }
        }
        public static int MouseYPosition
        {
            get { return mMouseY - (CurrentScreen != null ? CurrentScreen.Bounds.Y : 0); }
        }
        /// <summary>
        /// The screen bounds are subtracted at read time, so changing CurrentScreen shifts the last
        /// and the current position by the same amount.
        /// </summary>
        public static int LastMouseXPosition
        {
            get { return mLastMouseX - (CurrentScreen != null ? CurrentScreen.Bounds.X : 0); }
        }
        public static int LastMouseYPosition
        {
            get { return mLastMouseY - (CurrentScreen != null ? CurrentScreen.Bounds.Y : 0); }
        }
        public static float ScrollWheelValue
        {
            get
            {
                return mScrollWheelValue;
            }
        }
        public static float LastScrollWheelValue
        {
            get
            {
                return mLastScrollWheelValue;
            }
        }
        /// <summary>
        /// Sign follows the wheel direction; zero means no MouseScrolled event this frame.
        /// </summary>
        public static float ScrollWheelDiff
        {
            get
            {
                return mScrollWheelDiff;
            }
        }
        public static bool IsLeftMouseButtonDown
        {
            get
            {
                return bIsLeftMouseButtonDown;
            }
        }
        public static bool IsMiddleMouseButtonDown
        {
            get { return bIsMiddleMouseButtonDown; }
        }
        public static bool IsRightMouseButtonDown
        {
            get
            {
                return bIsRightMouseButtonDown;
            }
        }
        /// <summary>
        /// Set even when no handler is attached, so it reflects the last event Update detected
        /// whether or not anyone listened.
        /// </summary>
        public static MouseEvent LastEventThrown
        {
            get
            {
                return mLastEventThrown;
            }
        }
        public static MouseButtons LastMouseButtonPressed
        {
            get
            {
                return mLastMouseButtonPressed;
            }
        }
        public static bool IsInitialized
        {
            get
            {
                return bIsInitialized;
            }
        }

        /// <summary>
        /// Gets/Sets whether or not to use the game pad to change the location of the mouse cursor
        /// </summary>
        public static bool UseGamePadCursor
        {
            get
            {
                return bUseGamePadCursor;
            }
            set
            {
                bUseGamePadCursor = value;
            }
        }
        /// <summary>
        /// Gets/Sets the gamepad thumbstick to use for controlling the mouse cursor
        /// </summary>
        public static ThumbSticks GamePadCursorThumbstick
        {
            get
            {
                return mGamePadCursorThumbstick;
            }
            set
            {
                mGamePadCursorThumbstick = value;
            }
        }
        /// <summary>
        /// Gets/Sets the game pad cursor speed
        /// </summary>
        public static float GamePadCursorSpeed
        {
            get
            {
                return mGamePadCursorSpeed;
            }
            set
            {
                mGamePadCursorSpeed = value;
            }
        }

        /// <summary>
        /// Gets the cursor's world position.
        /// This is only updated while GameCore.mCamera is set.
        /// </summary>
        public static Vector3 CursorWorldPosition
        {
            get
            {
                return mCursorWorldPosition;
            }
        }
        /// <summary>
        /// Gets the cursor's last world position.
        /// This is only updated while GameCore.mCamera is set.
        /// </summary>
        public static Vector3 LastCursorWorldPosition
        {
            get
            {
                return mLastCursorWorldPosition;
            }
        }

        public static float MouseClickTime
        {
            get
            {
                return mMouseClickTime;
            }
            set
            {
                mMouseClickTime = value;
            }
        }
        public static float MouseDoubleClickTime
        {
            get
            {
                return mMouseDoubleClickTime;
            }
            set
            {
                mMouseDoubleClickTime = value;
            }
        }
        public static float MouseHoldTime
        {
            get
            {
                return mMouseHoldTime;
            }
            set
            {
                mMouseHoldTime = value;
            }
        }

        //Gets/sets whether or not to lock the mouse position
        public static bool LockMousePosition
        {
            get
            {
                return mLockMousePosition;
            }
            set
            {
                mLockMousePosition = value;
            }
        }
        
        /// <summary>
        /// One static event shared by all listeners; each notification passes the event kind and
        /// the related button, with NoMouseButton for scrolling and for moves with no button held.
        /// </summary>
        public static event MouseEventHandler ProcessMouseEvent;

        #region Mouse Event Functions

        /// <summary>
        /// Called on each Update while a button stays pressed past MouseHoldTime, so handlers get a
        /// held event every frame, not a single one.
        /// </summary>
        private static void MouseHeld(MouseButtons mouseButton)
        {
            mLastEventThrown = MouseEvent.MouseHeld;
            // The down-flag check means a held event is raised only for a button this class has
            // already recorded as pressed.
            if (mouseButton == MouseButtons.LeftMouseButton && IsLeftMouseButtonDown && ProcessMouseEvent != null) 
            {
                ProcessMouseEvent(MouseEvent.MouseHeld, MouseButtons.LeftMouseButton);
            }
            if (mouseButton == MouseButtons.MiddleMouseButton && bIsMiddleMouseButtonDown && ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseHeld, MouseButtons.MiddleMouseButton);
            }
            if (mouseButton == MouseButtons.RightMouseButton && IsRightMouseButtonDown && ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseHeld, MouseButtons.RightMouseButton);
            }
        }
        /// <summary>
        /// The down flag is set before the event is raised, so handlers reading
        /// IsLeftMouseButtonDown and the like already see the new state.
        /// </summary>
        private static void MousePressed(MouseButtons mouseButton) 
        {
            mLastEventThrown = MouseEvent.MousePressed;
            mLastMouseButtonPressed = mouseButton;
            if (mouseButton == MouseButtons.LeftMouseButton)
            {
                bIsLeftMouseButtonDown = true;
            }
            if (mouseButton == MouseButtons.MiddleMouseButton)
            {
                bIsMiddleMouseButtonDown = true;
            }
            if (mouseButton == MouseButtons.RightMouseButton)
            {
                bIsRightMouseButtonDown = true;
            }
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MousePressed, mouseButton);
            }
        }
        /// <summary>
        /// The button passed is whichever one is being held, which lets handlers tell a plain entry
        /// from one made while dragging.
        /// </summary>
        private static void MouseEntered(MouseButtons mouseButton)
        {
            mLastEventThrown = MouseEvent.MouseEntered;
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseEntered, mouseButton);
            }
        }
        private static void MouseExited(MouseButtons mouseButton)
        {
            mLastEventThrown = MouseEvent.MouseExited;
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseExited, mouseButton);
            }
        }
        /// <summary>
        /// Raised only after MouseReleased for the same button and before any MouseDoubleClicked,
        /// so a double click delivers released, clicked and double clicked in that order.
        /// </summary>
        private static void MouseClicked(MouseButtons mouseButton)
        {
            mLastEventThrown = MouseEvent.MouseClicked;
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseClicked, mouseButton);
            }
        }
        private static void MouseDoubleClicked(MouseButtons mouseButton)
        {
            mLastEventThrown = MouseEvent.MouseDoubleClicked;
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseDoubleClicked, mouseButton);
            }
        }
        /// <summary>
        /// Clears the flag before notifying, so handlers already see the button as up.
        /// </summary>
        private static void MouseReleased(MouseButtons mouseButton)
        {
            mLastEventThrown = MouseEvent.MouseReleased;
            if (mouseButton == MouseButtons.LeftMouseButton)
            {
                bIsLeftMouseButtonDown = false;
            }
            if (mouseButton == MouseButtons.MiddleMouseButton)
            {
                bIsMiddleMouseButtonDown = false;
            }
            if (mouseButton == MouseButtons.RightMouseButton)
            {
                bIsRightMouseButtonDown = false;
            }
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseReleased, mouseButton);
            }
        }
        private static void MouseScrolled()
        {
            mLastEventThrown = MouseEvent.MouseScrolled;
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseScrolled, MouseButtons.NoMouseButton);
            }
        }
        private static void MouseMoved(MouseButtons mouseButton)
        {
            mLastEventThrown = MouseEvent.MouseMoved;
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseMoved, mouseButton);
            }
        }
        /// <summary>
        /// Raised instead of MouseMoved when a button was down before this frame's button checks;
        /// the button reported is the first held one in left, middle, right order.
        /// </summary>
        private static void MouseDragged(MouseButtons mouseButton)
        {
            mLastEventThrown = MouseEvent.MouseDragged;
            if (ProcessMouseEvent != null)
            {
                ProcessMouseEvent(MouseEvent.MouseDragged, mouseButton);
            }
        }


        #endregion Mouse Event Functions

        /// <summary>
        /// Initializes the mouse (Must be called before SensorXNAMouse.Update() is called)
        /// </summary>
        public static void Init(int visibleAreaWidth, int visibleAreaHeight)
        {
            // Calling it again resizes the visible area and also resets all six timers.
            bIsInitialized = true;
            mWidth = visibleAreaWidth;
            mHeight = visibleAreaHeight;
            
			for (int i = 0; i < 3; ++i)
            {
                mTimeSinceLastMouseDown[i] = 1000;
                mTimeSinceLastMouseClick[i] = 1000;
            }
        }

        /// <summary>
        /// Works on raw coordinates, so the area is measured from the window origin plus any Update
        /// offsets, not from CurrentScreen.
        /// </summary>
        private static bool IsPointInVisibleArea(int x, int y)
        {
            // Example: with width 800, x of 0 and 800 are both inside and 801 is outside.
            if (x >= 0 && x <= mWidth &&
                y >= 0 && y <= mHeight)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the mouse real quick
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // Passes the frame's elapsed seconds with no offsets.
            Update(0, 0, (float)gameTime.ElapsedGameTime.TotalSeconds);
        }
        /// <summary>
        /// Checks the mouse real quick
        /// </summary>
        public static void Update(float elapsedSeconds)
        {
            Update(0, 0, elapsedSeconds);
        }
        /// <summary>
        /// Checks the mouse real quick
        /// </summary>
        public static void Update(int xOffset, int yOffset, float elapsedSeconds)
        {
            // Read once and used for position, all three buttons and the wheel, so they all come
            // from the same snapshot.
            MouseState oMouseState = Mouse.GetState();
            // Saved before the position changes so the enter, exit and move checks compare this
            // frame with the last, whatever the lock and game pad paths do to mLastMouseX.
            int nPreviousMouseX = mMouseX;
            int nPreviousMouseY = mMouseY;

            // Advanced before the button checks, so a press made this frame starts at zero and
            // counts time from the next Update on.
            for (int i = 0; i < 3; ++i)
            {
                mTimeSinceLastMouseDown[i] += elapsedSeconds;
                mTimeSinceLastMouseClick[i] += elapsedSeconds;
            }

            // When the game pad cursor and the lock are both on, neither branch runs, so
            // positions, last positions and world positions all stay as they were.
            if (UseGamePadCursor &&
                !LockMousePosition)
            {
                // Reads player one's pad only; the thumbstick components run from -1 to 1.
                Vector2 gamePadDirectionVector = mGamePadCursorThumbstick == ThumbSticks.Left ?
                    SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.One).ThumbSticks.Left :
                    SensorXNAGamePad.GetCurrentGamePadState(PlayerIndex.One).ThumbSticks.Right;
                

                mLastMouseX = mMouseX;
                mLastMouseY = mMouseY;
                // Truncated toward zero each frame: at speed 5 a deflection of 0.5 gives 2.5 and
                // moves 2 pixels, and anything below 0.2 moves nothing.
                mMouseX += (int)(GamePadCursorSpeed * gamePadDirectionVector.X);
                // Subtracted because pushing the stick up gives a positive Y while screen Y grows
                // downward; the cursor can leave the visible area this way, which raises
                // MouseExited.
                mMouseY -= (int)(GamePadCursorSpeed * gamePadDirectionVector.Y);

                // The world position is rebuilt from raw coordinates only while GameCore.mCamera
                // is set; otherwise it keeps its old value and the last and current world
                // positions become equal.
                mLastCursorWorldPosition = mCursorWorldPosition;
                if (GameCore.mCamera != null)
                {
                    mCursorWorldPosition = GameCore.mCamera.ScreenToWorldLocation(new Vector3(mMouseX,mMouseY,0));
                }
            }
            else if (!UseGamePadCursor)
            {
                // Copied even when locked, so while locked the last and current positions match
                // and no move event fires.
                mLastMouseX = mMouseX;
                mLastMouseY = mMouseY;
                if (!LockMousePosition)
                {
                    // The offsets shift the hardware coordinates into the caller's space before
                    // any screen bounds are subtracted.
                    mMouseX = oMouseState.X + xOffset;
                    mMouseY = oMouseState.Y + yOffset;
                }

                // Same world-position step as the game pad path, run even while the position is
                // locked.
                mLastCursorWorldPosition = mCursorWorldPosition;
                if (GameCore.mCamera != null)
                {
                    mCursorWorldPosition = GameCore.mCamera.ScreenToWorldLocation(new Vector3(mMouseX, mMouseY, 0));
                }
            }

            // The button held while moving makes a drag (left, then middle, then right)
            MouseButtons eHeldButton = bIsLeftMouseButtonDown ? MouseButtons.LeftMouseButton :
                (bIsMiddleMouseButtonDown ? MouseButtons.MiddleMouseButton :
                (bIsRightMouseButtonDown ? MouseButtons.RightMouseButton : MouseButtons.NoMouseButton));

            // Comparing old and new containment raises enter or exit only on the frame the cursor
            // crosses the edge, not on every frame spent outside.
            bool bWasInVisibleArea = IsPointInVisibleArea(nPreviousMouseX, nPreviousMouseY);
            bool bIsInVisibleArea = IsPointInVisibleArea(mMouseX, mMouseY);
            if (!bWasInVisibleArea && bIsInVisibleArea)
            {
                MouseEntered(eHeldButton);
            }

            // One move event per frame however far the cursor went; LastMouseXPosition and
            // LastMouseYPosition give the start of that step.
            if (mMouseX != nPreviousMouseX || mMouseY != nPreviousMouseY)
            {
                if (eHeldButton == MouseButtons.NoMouseButton)
                {
                    MouseMoved(eHeldButton);
                }
                else
                {
                    MouseDragged(eHeldButton);
                }
            }

            // Raised after the move or drag, so handlers see the final motion before learning the
            // cursor left.
            if (bWasInVisibleArea && !bIsInVisibleArea)
            {
                MouseExited(eHeldButton);
            }

            // Index 0, 1, 2 = left, middle, right = MouseButtons 1, 2, 3
            for (int i = 0; i < 3; ++i)
            {
                MouseButtons eButton = (MouseButtons)(i + 1);
                // Picks the MouseState field for this index so all three buttons run through the
                // same checks.
                ButtonState eState = i == 0 ? oMouseState.LeftButton : (i == 1 ? oMouseState.MiddleButton : oMouseState.RightButton);
                // Read fresh each iteration, so a change made for one button does not affect the
                // checks for the others.
                bool bWasDown = i == 0 ? bIsLeftMouseButtonDown : (i == 1 ? bIsMiddleMouseButtonDown : bIsRightMouseButtonDown);

                if (eState == ButtonState.Pressed && !bWasDown)
                {
                    // Starts the press timer that the release and hold checks read.
                    mTimeSinceLastMouseDown[i] = 0;
                    MousePressed(eButton);
                }
                else if (eState == ButtonState.Released && bWasDown)
                {
                    MouseReleased(eButton);

                    // Example with defaults: a release 0.1 s after the press gives a click; one
                    // after 0.3 s gives only a release.
                    if (mTimeSinceLastMouseDown[i] <= MouseClickTime)
                    {
                        MouseClicked(eButton);

                        // Example with defaults: click at 0.1 s, press again at 0.3 s, release at
                        // 0.4 s; the click timer reads about 0.3, within 0.5, so a double click
                        // fires.
                        if (mTimeSinceLastMouseClick[i] <= MouseDoubleClickTime)
                        {
                            // Pushing the timer far out keeps a third quick click from pairing
                            // with the second as another double click.
                            mTimeSinceLastMouseClick[i] = 1000;
                            MouseDoubleClicked(eButton);
                        }
                        else
                        {
                            // A click that is not part of a double click opens the window for the
                            // next one.
                            mTimeSinceLastMouseClick[i] = 0;
                        }
                    }
                }
                else if (eState == ButtonState.Pressed && mTimeSinceLastMouseDown[i] >= MouseHoldTime)
                {
                    // Reached only when the button was already down, since a new press takes the
                    // first branch; with the 0.5 s default it fires on every Update from half a
                    // second after the press until release.
                    MouseHeld(eButton);
                }
            }

            // Shifted before reading the new value so the difference covers exactly one Update;
            // the first call compares against 0.
            mLastScrollWheelValue = mScrollWheelValue;
            mScrollWheelValue = oMouseState.ScrollWheelValue;
            // Example: 240 last frame and 120 now gives -120.
            mScrollWheelDiff = mScrollWheelValue - mLastScrollWheelValue;
            if (mScrollWheelDiff != 0)
            {
                MouseScrolled();
            }
        }

        #region Drawing Mouse Cursor

        /// <summary>
        /// The point of the cursor texture that is placed on the mouse position.
        /// </summary>
        public enum MouseCursorAlignment
        {
            TopLeft,
            TopCenter,
            TopRight,

            MiddleLeft,
            MiddleCenter,
            MiddleRight,

            BottomLeft,
            BottomCenter,
            BottomRight,
        }

        /// <summary>
        /// When null, DrawCursor falls back to GUI.Control.DefaultTexture.
        /// </summary>
        private static Texture2D ms_oCursorTexture = null;
        private static MouseCursorAlignment ms_eCursorAlignment = MouseCursorAlignment.MiddleCenter;
        /// <summary>
        /// Passed to SpriteBatch.Draw as a uniform scale; scaling is around the alignment origin,
        /// so the anchored point stays on the mouse.
        /// </summary>
        private static float ms_fCursorScale = 1.0f;

        /// <summary>
        /// Gets/Sets the cursor's texture
        /// </summary>
        public static Texture2D CursorTexture
        {
            get { return ms_oCursorTexture; }
            set { ms_oCursorTexture = value; }
        }
        /// <summary>
        /// Gets/Sets the alignment for drawing the cursor texture
        /// </summary>
        public static MouseCursorAlignment CursorAlignment
        {
            get { return ms_eCursorAlignment; }
            set { ms_eCursorAlignment = value; }
        }
        /// <summary>
        /// Gets/Sets the scale for drawing the cursor
        /// </summary>
        public static float CursorScale
        {
            get { return ms_fCursorScale; }
            set { ms_fCursorScale = value; }
        }

        /// <summary>
        /// Draw the Mouse Cursor (Have to call GameCore.mSpriteBatch.Begin() first)
        /// </summary>
        public static void DrawCursor()
        {
            Texture2D cursorAvatar = ms_oCursorTexture;
            if (cursorAvatar == null)
            {
                // If this fallback is also null, nothing is drawn.
                cursorAvatar = GUI.Control.DefaultTexture;
            }

            if (cursorAvatar != null)
            {
                // Origin in texture pixels; integer division rounds halves down, so a texture 15
                // pixels wide centres at 7.
                Vector2 alignment = Vector2.Zero;             

                switch (ms_eCursorAlignment)
                {
                    case MouseCursorAlignment.TopLeft :
                        alignment = Vector2.Zero;
                        break;
                    case MouseCursorAlignment.TopCenter :
                        alignment = new Vector2(cursorAvatar.Width / 2, 0);
                        break;
                    case MouseCursorAlignment.TopRight :
                        alignment = new Vector2(cursorAvatar.Width, 0);
                        break;
                    case MouseCursorAlignment.MiddleLeft:
                        alignment = new Vector2(0, cursorAvatar.Height / 2);
                        break;
                    case MouseCursorAlignment.MiddleCenter:
                        alignment = new Vector2(cursorAvatar.Width / 2, cursorAvatar.Height / 2);
                        break;
                    case MouseCursorAlignment.MiddleRight:
                        alignment = new Vector2(cursorAvatar.Width, cursorAvatar.Height / 2);
                        break;
                    case MouseCursorAlignment.BottomLeft:
                        alignment = new Vector2(0, cursorAvatar.Height);
                        break;
                    case MouseCursorAlignment.BottomCenter:
                        alignment = new Vector2(cursorAvatar.Width / 2, cursorAvatar.Height);
                        break;
                    case MouseCursorAlignment.BottomRight:
                        alignment = new Vector2(cursorAvatar.Width, cursorAvatar.Height);
                        break;
                    default :
                        break;
                }

                // Draws at the screen-relative position, so with CurrentScreen set the cursor is
                // shifted by that screen's bounds origin; the white tint leaves the texture
                // colours as they are.
                GameCore.mSpriteBatch.Draw(cursorAvatar, new Vector2(MouseXPosition, MouseYPosition),null, Color.White, 0, alignment, ms_fCursorScale, SpriteEffects.None, 0);
            }
        }

        #endregion Drawing Mouse Cursor
    }
}
