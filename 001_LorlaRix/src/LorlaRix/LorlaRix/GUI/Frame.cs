/*
 * Holds an ordered list of child controls, passes update, draw, mouse and disposal calls on to
 * them, and tracks one focused child. Focus moves through the list in a cycle, skipping controls
 * that are not focusable, or along each control's adjacency links. Every real change calls Exit on
 * the old control and Enter on the new one. UpdateInput polls keyboard and gamepads each frame and
 * throttles held directions with a repeat delay that Update advances; it clicks the focused child
 * on A or Enter. A focused child that is itself a Frame gets the input first, so nested frames
 * form a chain.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LorlaRix.Sensor;
using Microsoft.Xna.Framework.Input;

namespace LorlaRix.GUI
{
    /// <summary>
    /// Focus is tracked only among direct children; deeper controls are reached by focusing a child
    /// Frame, which keeps its own focus state.
    /// </summary>
    public class Frame : Control
    {
        #region <| Vars |>

        /// <summary>
        /// Shared by every frame. When set, only that pad is polled; when null, pads One to Four
        /// are each tried in turn and the first one with input wins. Defaults to PlayerIndex.One.
        /// </summary>
        public static PlayerIndex? ms_eControllingIndex = PlayerIndex.One;

        /// <summary>
        /// The child currently holding focus, or null; FocusControl only assigns controls found in
        /// mControls.
        /// </summary>
        protected Control mFocusedControl = null;
        /// <summary>
        /// The control that held focus before the latest change. The focus walk restarts from it
        /// when mFocusedControl is null, and it receives Exit when focus moves away.
        /// </summary>
        protected Control mLastFocusedControl = null;

        /// <summary>
        /// Children in focus and draw order; 20 is only the starting capacity, not a limit.
        /// </summary>
        private List<Control> mControls = new List<Control>(20);
        /// <summary>
        /// When true, ProcessMouse clears focus once the mouse moves or drags off the focused
        /// control.
        /// </summary>
        private bool bClearFocusedControlOnMouseMove = false;

        /// <summary>
        /// Seconds a held direction must wait before moving focus again; with 0.3 a held stick
        /// moves focus a little over three times per second at most.
        /// </summary>
        private float mSelectChangeDelayTime = 0.3f;
        /// <summary>
        /// Seconds since the last accepted move. Update advances it, each move resets it to 0, and
        /// UpdateInput sets it to 1000 when no direction is held.
        /// </summary>
        private float mTimeSinceLastMoveInput = 0.0f;

        /// <summary>
        /// Pad that produced the latest navigation or confirm input; it is passed to the sensor
        /// event handlers.
        /// </summary>
        private PlayerIndex mLastInputIndex = PlayerIndex.One;

        private bool bApplyOpacityToChildren = false;
        /// <summary>
        /// Null until AutoCreateChildControls runs on a non-empty template; after that it maps each
        /// auto-created config key to its control.
        /// </summary>
        private Dictionary<string, Control> mAutoCreateDictionary;

        #endregion

        #region <| Properties |>

        public Control FocusedControl
        {
            get { return mFocusedControl; }
        }

        /// <summary>
        /// Returns the live list itself: adding to it directly skips the ParentFrame assignment and
        /// focusing that AddChildControl performs.
        /// </summary>
        public List<Control> Controls
        {
            get { return mControls; }
        }

        public bool ClearFocusedControlOnMouseMove
        {
            get { return bClearFocusedControlOnMouseMove; }
            set { bClearFocusedControlOnMouseMove = value; }
        }

        public float SelectChangeDelayTime
        {
            get { return mSelectChangeDelayTime; }
            set { mSelectChangeDelayTime = value; }
        }

        public PlayerIndex LastInputIndex
        {
            get { return mLastInputIndex; }
            set { mLastInputIndex = value; }
        }

        public bool ApplyOpacityToChildren
        {
            get { return bApplyOpacityToChildren; }
            set { bApplyOpacityToChildren = value; }
        }

        public override float Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                base.Opacity = value;
                // Children receive the value read back from Opacity after the base setter runs, so
                // they get whatever the base stores. Only direct children are set here; a child
                // Frame passes the value further only if its own flag is true.
                if (bApplyOpacityToChildren)
                {
                    for (int i = 0; i < Controls.Count; i++)
                    {
                        Controls[i].Opacity = Opacity;
                    }
                }
            }
        }

        public Dictionary<string, Control> AutoCreateDictionary
        {
            get { return mAutoCreateDictionary; }
        }

        #endregion
        //____________________________________________________________
        #region <| Code |>

        #region <Creation>

        public Frame(Rectangle bounds) : base(bounds) { }

        public Frame(int x, int y, int width, int height) : base(x, y, width, height) { }

        public Frame(Rectangle bounds, Frame parentFrame) : base (bounds, parentFrame) { }

        public Frame(int x, int y, int width, int height, Frame parentFrame) : base(x, y, width, height, parentFrame) { }

        #endregion
        //____________________________________________________________
        #region <Management>

        public override void InverseLayout(bool bHoriz, bool bVert, Rectangle oParentBounds)
        {
            base.InverseLayout(bHoriz, bVert, oParentBounds);

            // Children get a rectangle at the origin with this frame's size instead of
            // oParentBounds, so they are mirrored within the frame's own local space.
            for (int i = 0; i < Controls.Count; i++)
            {
                Controls[i].InverseLayout(bHoriz, bVert, new Rectangle(0, 0, Bounds.Width, Bounds.Height));
            }
        }

        #endregion
        //____________________________________________________________
        #region <Draw>

        public override void Draw()
        {
            base.Draw();

            if (!IsVisible)
                return;

            // Children draw in list order; those marked DefferedRenderOnly are left for
            // DrawDeferredChildControls.
            for (int i = 0; i < mControls.Count; i++)
            {
                if (mControls[i].DefferedMode != DefferedMode.DefferedRenderOnly)
                {
                    mControls[i].Draw();
                }
            }
        }

        /// <summary>
        /// Second pass for deferred rendering. It draws each child not marked NormalRenderOnly,
        /// then recurses into child frames so nested deferred controls are reached. A child with
        /// any other mode takes part in both passes.
        /// </summary>
        public void DrawDeferredChildControls()
        {
            if (!IsVisible)
                return;

            for (int i = 0; i < mControls.Count; i++)
            {
                if (mControls[i].DefferedMode != DefferedMode.NormalRenderOnly)
                {
                    mControls[i].DrawDeferred();
                }

                // Recursion happens whatever the child frame's own mode is; its visibility is
                // checked at the top of the recursive call.
                if (mControls[i] is Frame)
                {
                    (mControls[i] as Frame).DrawDeferredChildControls();
                }
            }
        }

        #endregion
        //____________________________________________________________
        #region <Control Handling - Mutators>

        public Control AddChildControl(Control childControl)
        {
            // Sets this frame as parent, appends the child and tries to focus it. FocusControl
            // refuses non-focusable children, which leaves focus where it was. The child is
            // returned so the call can be chained.
            childControl.ParentFrame = this;
            mControls.Add(childControl);

            FocusControl(childControl);

            return childControl;
        }

        /// <summary>
        /// Works like the plain overload, then applies the template entry named szConfigName if
        /// present; a missing template or key leaves the control unconfigured. Focusing happens
        /// first, so Enter runs before the config is applied.
        /// </summary>
        public Control AddChildControl(Control childControl, GUITemplate oTemplate, string szConfigName)
        {
            childControl.ParentFrame = this;
            mControls.Add(childControl);

            FocusControl(childControl);

            if (oTemplate != null && oTemplate.ConfigDictionary.ContainsKey(szConfigName))
            {
                childControl.UpdateFromConfig(oTemplate.ConfigDictionary[szConfigName]);
            }

            return childControl;
        }

        /// <summary>
        /// Inserts at index instead of appending, which sets the child's place in focus and draw
        /// order; List.Insert throws for an index below 0 or above Count.
        /// </summary>
        public Control AddChildControl(Control childControl, int index)
        {
            childControl.ParentFrame = this;
            mControls.Insert(index, childControl);

            FocusControl(childControl);

            return childControl;
        }

        /// <summary>
        /// Indexed insert combined with template configuration, in the same order as the other
        /// overloads: parent, insert, focus, config.
        /// </summary>
        public Control AddChildControl(Control childControl, int index, GUITemplate oTemplate, string szConfigName)
        {
            childControl.ParentFrame = this;
            mControls.Insert(index, childControl);

            FocusControl(childControl);

            if (oTemplate != null && oTemplate.ConfigDictionary.ContainsKey(szConfigName))
            {
                childControl.UpdateFromConfig(oTemplate.ConfigDictionary[szConfigName]);
            }

            return childControl;
        }

        /// <summary>
        /// Builds a child for each template entry whose AutoCreate flag is set and records it under
        /// the entry's key. Each call starts a new dictionary, but children made by earlier calls
        /// stay in Controls.
        /// </summary>
        public void AutoCreateChildControls(GUITemplate oTemplate)
        {
            // A missing or empty template returns here and leaves AutoCreateDictionary unchanged,
            // which is null if nothing was created before.
            if (oTemplate == null || oTemplate.ConfigDictionary.Count == 0)
            {
                return;
            }

            mAutoCreateDictionary = new Dictionary<string, Control>();

            Control oCurrentControl;

            foreach (KeyValuePair<string, ControlConfig> kvPair in oTemplate.ConfigDictionary)
            {
                if (kvPair.Value.AutoCreate)
                {
                    oCurrentControl = null;
                    // The 'is' tests run in this order, so a config that derives from one of these
                    // types takes the first branch it matches; anything unmatched gets a plain
                    // Control. Controls start at Rectangle.Empty and take their settings from the
                    // template entry of the same key.
                    if (kvPair.Value is TextBoxConfig)
                    {
                        oCurrentControl = AddChildControl(new TextBox(Rectangle.Empty), oTemplate, kvPair.Key);
                    }
                    else if (kvPair.Value is TrackBarConfig)
                    {
                        oCurrentControl = AddChildControl(new TrackBar(Rectangle.Empty), oTemplate, kvPair.Key);
                    }
                    else if (kvPair.Value is ButtonConfig)
                    {
                        oCurrentControl = AddChildControl(new Button(Rectangle.Empty), oTemplate, kvPair.Key);
                    }
                    else if (kvPair.Value is CheckBoxConfig)
                    {
                        oCurrentControl = AddChildControl(new CheckBox(Rectangle.Empty), oTemplate, kvPair.Key);
                    }
                    else if (kvPair.Value is LabelConfig)
                    {
                        oCurrentControl = AddChildControl(new Label(Rectangle.Empty), oTemplate, kvPair.Key);
                    }
                    else
                    {
                        oCurrentControl = AddChildControl(new Control(Rectangle.Empty), oTemplate, kvPair.Key);
                    }

                    // Keys come from the template dictionary, so they are unique and Add cannot
                    // collide within one call. Each new child is focused as it is added, so focus
                    // ends on the last focusable control created.
                    mAutoCreateDictionary.Add(kvPair.Key, oCurrentControl);
                }
            }
        }

        #endregion
        //____________________________________________________________
        #region <Control Handling - Controls>

        public void FocusNextControl()
        {
            // Moves focus to the next focusable child and wraps from the end of the list to the
            // start. The current focus is first recorded as last-focused, so Exit can be sent to
            // it once the new target is known.
            if (mFocusedControl != null && mFocusedControl != mLastFocusedControl)
            {
                mLastFocusedControl = mFocusedControl;
            }

            if (mFocusedControl != null)
            {
                mFocusedControl.IsFocused = false;
            }
            else
            {
                // With nothing focused, the walk starts from the last-focused control. If that
                // control is null or no longer in the list, no index matches and focus stays null.
                mFocusedControl = mLastFocusedControl;
            }

            // Each pass steps one slot forward, and passes continue while the candidate is not
            // focusable, up to Count + 1 passes. Example: with [A, B (not focusable), C] and A
            // focused, the walk goes to B (nLimit 1), then to C (nLimit 2), and stops on C.
            int nLimit = 0;
            do
            {
                for (int i = 0; i < mControls.Count; i++)
                {
                    if (mControls[i] == mFocusedControl)
                    {
                        if (i == mControls.Count - 1)
                        {
                            mFocusedControl = mControls[0];
                            break;
                        }
                        else
                        {
                            mFocusedControl = mControls[i + 1];
                            break;
                        }
                    }
                }
                nLimit++;
            } while (mFocusedControl != null && !mFocusedControl.IsFocusable && nLimit <= mControls.Count);

            // More than Count passes means a full lap found no focusable child, so focus is
            // cleared. Example: with [A, B (not focusable)] and A focused, the walk reaches A
            // again after 2 passes, which is within the limit, so A keeps focus.
            if (nLimit > mControls.Count)
            {
                mFocusedControl = null;
            }
            else if (mFocusedControl != null)
            {
                mFocusedControl.IsFocused = true;
            }

            // Exit and Enter fire only when focus actually changes; in the single-focusable case
            // above neither is called.
            if (mLastFocusedControl != mFocusedControl)
            {
                if (mLastFocusedControl != null)
                {
                    mLastFocusedControl.Exit();
                }
                if (mFocusedControl != null) 
                {
                    mFocusedControl.Enter();
                }
            }
        }

        /// <summary>
        /// Mirror of FocusNextControl that steps backwards and wraps from index 0 to the last
        /// child; the same pass limit and Exit/Enter rules apply.
        /// </summary>
        public void FocusPreviousControl()
        {
            if (mFocusedControl != null && mFocusedControl != mLastFocusedControl)
            {
                mLastFocusedControl = mFocusedControl;
            }

            if (mFocusedControl != null)
            {
                mFocusedControl.IsFocused = false;
            }
            else
            {
                mFocusedControl = mLastFocusedControl;
            }

            int nLimit = 0;
            do
            {
                for (int i = 0; i < mControls.Count; i++)
                {
                    if (mControls[i] == mFocusedControl)
                    {
                        if (i == 0)
                        {
                            mFocusedControl = mControls[mControls.Count - 1];
                            break;
                        }
                        else
                        {
                            mFocusedControl = mControls[i - 1];
                            break;
                        }
                    }
                }
                nLimit++;
            } while (mFocusedControl != null && !mFocusedControl.IsFocusable && nLimit <= mControls.Count);

            if (nLimit > mControls.Count)
            {
                mFocusedControl = null;
            }
            else if (mFocusedControl != null)
            {
                mFocusedControl.IsFocused = true;
            }

            if (mLastFocusedControl != mFocusedControl)
            {
                if (mLastFocusedControl != null)
                {
                    mLastFocusedControl.Exit();
                }
                if (mFocusedControl != null)
                {
                    mFocusedControl.Enter();
                }
            }
        }

        /// <summary>
        /// Follows the focused control's Up adjacency link through FocusControl, so the target must
        /// be focusable and a direct child of this frame. Returns false when there is no link or
        /// FocusControl refuses it. UpdateInput calls this only while a control is focused.
        /// </summary>
        public virtual bool FocusUpControl()
        {
            if (mFocusedControl.AdjacentControls[(int)Orientation.Up] != null)
            {
                return FocusControl(mFocusedControl.AdjacentControls[(int)Orientation.Up]);
            }

            return false;
        }

        /// <summary>
        /// Same as FocusUpControl, using the Down slot.
        /// </summary>
        public virtual bool FocusDownControl()
        {
            if (mFocusedControl.AdjacentControls[(int)Orientation.Down] != null)
            {
                return FocusControl(mFocusedControl.AdjacentControls[(int)Orientation.Down]);
            }

            return false;
        }

        /// <summary>
        /// Same as FocusUpControl, using the Left slot.
        /// </summary>
        public virtual bool FocusLeftControl()
        {
            if (mFocusedControl.AdjacentControls[(int)Orientation.Left] != null)
            {
                return FocusControl(mFocusedControl.AdjacentControls[(int)Orientation.Left]);
            }

            return false;
        }

        /// <summary>
        /// Same as FocusUpControl, using the Right slot.
        /// </summary>
        public virtual bool FocusRightControl()
        {
            if (mFocusedControl.AdjacentControls[(int)Orientation.Right] != null)
            {
                return FocusControl(mFocusedControl.AdjacentControls[(int)Orientation.Right]);
            }

            return false;
        }

        /// <summary>
        /// Focuses control if it is focusable and a direct child, and returns false otherwise. The
        /// current focus is recorded as last-focused before the checks, so a refused call still
        /// updates mLastFocusedControl.
        /// </summary>
        public bool FocusControl(Control control)
        {
            if (mFocusedControl != null && mFocusedControl != mLastFocusedControl)
            {
                mLastFocusedControl = mFocusedControl;
            }

            if (!control.IsFocusable || !Controls.Contains(control))
            {
                return false;
            }

            if (mFocusedControl != null)
            {
                mFocusedControl.IsFocused = false;
            }

            mFocusedControl = control;
            mFocusedControl.IsFocused = true;

            // Refocusing the control that already has focus leaves IsFocused true and sends
            // neither Exit nor Enter.
            if (mLastFocusedControl != mFocusedControl)
            {
                if (mLastFocusedControl != null)
                {
                    mLastFocusedControl.Exit();
                }
                if (mFocusedControl != null)
                {
                    mFocusedControl.Enter();
                }
            }

            return true;
        }

        /// <summary>
        /// Drops focus entirely and keeps the old control as last-focused, so FocusNextControl or
        /// FocusPreviousControl can resume from it. Exit is called on that control.
        /// </summary>
        public void ClearFocusedControl()
        {
            if (mFocusedControl != null && mFocusedControl != mLastFocusedControl)
            {
                mLastFocusedControl = mFocusedControl;
            }

            if (mFocusedControl != null)
            {
                mFocusedControl.IsFocused = false;
            }

            mFocusedControl = null;

            if (mLastFocusedControl != null && mLastFocusedControl != null)
            {
                mLastFocusedControl.Exit();
            }
        }

        #endregion
        //____________________________________________________________
        #region <Control Handling - Pass-Through>

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Only children that are both enabled and visible are updated; the rest are skipped
            // this frame.
            for (int i = 0; i < mControls.Count; i++)
            {
                if (mControls[i].IsEnabled && mControls[i].IsVisible)
                {
                    mControls[i].Update(gameTime);
                }
            }

            // Advances the repeat-delay timer that UpdateInput checks; without Update calls, a
            // held direction never repeats after its first move.
            mTimeSinceLastMoveInput += (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        /// <summary>
        /// Returns true when this frame or a nested frame used the input. The focused child gets
        /// the first chance. Then held directions move focus with a repeat delay and A or Enter
        /// clicks the focused child. With nothing focused, only fresh Up or Down presses bring
        /// focus back.
        /// </summary>
        public override bool UpdateInput()
        {
            if (!IsEnabled)
                return false;

            bool bHandled = false;

            // A focused child frame is asked first; if it handled the input, this frame returns
            // that result without polling anything itself.
            if (mFocusedControl is Frame)
            {
                bHandled = mFocusedControl.UpdateInput();
            }

            if (!bHandled)
            {
                if (mFocusedControl != null)
                {
                    // The focused control may use the input itself before it is read as
                    // navigation.
                    if (mFocusedControl.UpdateInput())
                    {
                        return true;
                    }

                    bool bGoPrevTemp = false;
                    bool bGoNextTemp = false;
                    bool bGoLeftTemp = false;
                    bool bGoRightTemp = false;
                    bool nButtonPressed = false;

                    // When ms_eControllingIndex is set, eIndex is replaced with it and the loop
                    // breaks after one pass; otherwise pads One to Four are tried in order.
                    // Keyboard keys are checked on every pass, so a key press is credited to the
                    // first pad tried. Directions are tested in the order Up, Down, Left, Right,
                    // and only the first held one counts.
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex eIndex = (PlayerIndex)i;

                        if (ms_eControllingIndex.HasValue)
                        {
                            eIndex = ms_eControllingIndex.Value;
                        }

                        if (SensorXNAGamePad.GetCurrentGamePadState(eIndex).ThumbSticks.Left.Y >= 0.75f ||
                            SensorXNAKeyboard.IsKeyDown(Keys.Up) ||
                            SensorXNAGamePad.GetCurrentGamePadState(eIndex).DPad.Up == ButtonState.Pressed)
                        {
                            // Repeat throttle: a held direction moves focus only once the timer
                            // exceeds the delay. Example with the 0.3 s default: the first press
                            // finds the timer at 1000 and moves at once. Holding on, it moves
                            // again on the first frame where more than 0.3 s has built up.
                            if (mTimeSinceLastMoveInput > mSelectChangeDelayTime)
                            {
                                mTimeSinceLastMoveInput = 0.0f;
                                bGoPrevTemp = true;
                            }
                            else
                            {
                                bGoPrevTemp = false;
                            }

                            mLastInputIndex = eIndex;
                            nButtonPressed = true;
                            break;
                        }
                        else if (SensorXNAGamePad.GetCurrentGamePadState(eIndex).ThumbSticks.Left.Y <= -0.75f ||
                            SensorXNAKeyboard.IsKeyDown(Keys.Down) ||
                            SensorXNAGamePad.GetCurrentGamePadState(eIndex).DPad.Down == ButtonState.Pressed)
                        {
                            if (mTimeSinceLastMoveInput > mSelectChangeDelayTime)
                            {
                                mTimeSinceLastMoveInput = 0.0f;
                                bGoNextTemp = true;
                            }
                            else
                            {
                                bGoNextTemp = false;
                            }

                            mLastInputIndex = eIndex;
                            nButtonPressed = true;
                            break;
                        }
                        else if (SensorXNAGamePad.GetCurrentGamePadState(eIndex).ThumbSticks.Left.X <= -0.75f ||
                            SensorXNAKeyboard.IsKeyDown(Keys.Left) ||
                            SensorXNAGamePad.GetCurrentGamePadState(eIndex).DPad.Left == ButtonState.Pressed)
                        {
                            if (mTimeSinceLastMoveInput > mSelectChangeDelayTime)
                            {
                                mTimeSinceLastMoveInput = 0.0f;
                                bGoLeftTemp = true;
                            }
                            else
                            {
                                bGoLeftTemp = false;
                            }

                            mLastInputIndex = eIndex;
                            nButtonPressed = true;
                            break;
                        }
                        else if (SensorXNAGamePad.GetCurrentGamePadState(eIndex).ThumbSticks.Left.X >= 0.75f ||
                            SensorXNAKeyboard.IsKeyDown(Keys.Right) ||
                            SensorXNAGamePad.GetCurrentGamePadState(eIndex).DPad.Right == ButtonState.Pressed)
                        {
                            if (mTimeSinceLastMoveInput > mSelectChangeDelayTime)
                            {
                                mTimeSinceLastMoveInput = 0.0f;
                                bGoRightTemp = true;
                            }
                            else
                            {
                                bGoRightTemp = false;
                            }

                            mLastInputIndex = eIndex;
                            nButtonPressed = true;
                            break;
                        }

                        if (ms_eControllingIndex.HasValue)
                            break;
                    }

                    // The direction event fires only for a move that passed the throttle, not on
                    // every frame a direction is held.
                    if (nButtonPressed)
                    {
                        if (bGoPrevTemp || bGoNextTemp || bGoLeftTemp || bGoRightTemp)
                        {
                            SensorXNAGamePad.CallDirectionPressEventHandler(mLastInputIndex);
                        }
                    }
                    else
                    {
                        // No direction is held, so the timer is set high and the next press is
                        // accepted at once instead of waiting out the delay.
                        mTimeSinceLastMoveInput = 1000.0f;
                    }

                    // Up and Down follow the focused control's adjacency links when it sets
                    // IgnoreDefaultControlMovement, and previous/next list order otherwise; either
                    // way the input counts as handled, even with no link. Left and Right move
                    // focus only through adjacency links. Without that flag they fall through to
                    // the confirm check below.
                    if (bGoPrevTemp)
                    {
                        if (mFocusedControl.IgnoreDefaultControlMovement)
                        {
                            FocusUpControl();
                        }
                        else
                        {
                            FocusPreviousControl();
                        }
                        return true;
                    }
                    else if (bGoNextTemp)
                    {
                        if (mFocusedControl.IgnoreDefaultControlMovement)
                        {
                            FocusDownControl();
                        }
                        else
                        {
                            FocusNextControl();
                        }
                        return true;
                    }
                    else if (bGoLeftTemp && mFocusedControl.IgnoreDefaultControlMovement)
                    {
                        FocusLeftControl();
                        return true;
                    }
                    else if (bGoRightTemp && mFocusedControl.IgnoreDefaultControlMovement)
                    {
                        FocusRightControl();
                        return true;
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex eIndex = (PlayerIndex)i;

                        if (ms_eControllingIndex.HasValue)
                        {
                            eIndex = ms_eControllingIndex.Value;
                        }

                        // Confirm on a fresh A press (released last frame, pressed now) or on
                        // Enter just pressed. && binds tighter than ||, so Enter alone is enough
                        // on any pass.
                        if (SensorXNAGamePad.GetPreviousGamePadState(eIndex).Buttons.A == ButtonState.Released && 
                            SensorXNAGamePad.GetCurrentGamePadState(eIndex).Buttons.A == ButtonState.Pressed ||
                            SensorXNAKeyboard.WasKeyJustPressed(Keys.Enter))
                        {
                            mLastInputIndex = eIndex;
                            mFocusedControl.Click();
                            SensorXNAGamePad.CallButtonPressEventHandler(mLastInputIndex);
                            return true;
                        }

                        if (ms_eControllingIndex.HasValue)
                            break;
                    }

                    // A frame that itself sets IgnoreDefaultControlMovement reports the input as
                    // handled here, so an enclosing frame does not act on it as well.
                    if (IgnoreDefaultControlMovement)
                    {
                        return true;
                    }
                }
                else
                {
                    // With nothing focused, only an edge on Up or Down brings focus back: the
                    // stick crossing 0.75 since the previous state, or a key just pressed.
                    // FocusPreviousControl or FocusNextControl then starts from the last-focused
                    // control. The repeat timer is not used here, and Left, Right and confirm are
                    // ignored.
                    for (int i = 0; i < 4; i++)
                    {
                        PlayerIndex eIndex = (PlayerIndex)i;

                        if (ms_eControllingIndex.HasValue)
                        {
                            eIndex = ms_eControllingIndex.Value;
                        }

                        if ((SensorXNAGamePad.GetPreviousGamePadState(eIndex).ThumbSticks.Left.Y < 0.75f &&
                             SensorXNAGamePad.GetCurrentGamePadState(eIndex).ThumbSticks.Left.Y >= 0.75f) ||
                            SensorXNAKeyboard.WasKeyJustPressed(Keys.Up))
                        {
                            mLastInputIndex = eIndex;
                            FocusPreviousControl();
                            return true;
                        }

                        else if ((SensorXNAGamePad.GetPreviousGamePadState(eIndex).ThumbSticks.Left.Y > -0.75f &&
                             SensorXNAGamePad.GetCurrentGamePadState(eIndex).ThumbSticks.Left.Y <= -0.75f) ||
                            SensorXNAKeyboard.WasKeyJustPressed(Keys.Down))
                        {
                            mLastInputIndex = eIndex;
                            FocusNextControl();
                            return true;
                        }

                        if (ms_eControllingIndex.HasValue)
                            break;
                    }
                }
            }
            else
            {
                // Reached only when a focused child frame handled the input, so this returns true.
                return bHandled;
            }

            // Unhandled input returns false, so an enclosing frame can go on to use it for its own
            // navigation.
            return false;
        }

        public override bool ProcessMouse(MouseEvent mouseEvent, MouseButtons mouseButton)
        {
            // Every child receives each mouse event, whatever its visibility or enabled state,
            // before this frame handles it.
            for (int i = 0; i < mControls.Count; i++)
            {
                mControls[i].ProcessMouse(mouseEvent, mouseButton);
            }

            // IsMouseOver is read after the children have processed this event. With
            // ClearFocusedControlOnMouseMove set, moving or dragging while the pointer is off the
            // focused control clears focus.
            if (mouseEvent == MouseEvent.MouseMoved || mouseEvent == MouseEvent.MouseDragged)
            {
                if (ClearFocusedControlOnMouseMove && mFocusedControl != null)
                {
                    if (!mFocusedControl.IsMouseOver)
                    {
                        ClearFocusedControl();
                    }
                }
            }

            return base.ProcessMouse(mouseEvent, mouseButton);
        }

        #endregion
        //____________________________________________________________
        #region <IDisposable>

        public override void Dispose()
        {
            // Children are disposed before the frame itself.
            for (int i = 0; i < Controls.Count; i++)
            {
                Controls[i].Dispose();
            }

            base.Dispose();
        }

        #endregion

        #endregion
    }
}
