/*
 * Polls the four XNA gamepad slots once per frame and keeps a current and a previous GamePadState
 * for each, so every query compares the two snapshots to find edges such as a button going down or
 * a stick crossing a threshold. Init must run before Update or any query, because it allocates
 * both state arrays. Update then shifts current into previous, reads fresh states, optionally
 * rewrites the left stick from the D-pad, raises connect and disconnect events, and drives the
 * motors. Per-player queries translate a player slot through mActiveControllers, which Update
 * fills with One to Four on its first call, while the any-player and threshold queries scan the
 * raw slots 0 to 3 and return the lowest match. Vibration is held per slot as a level and a
 * per-second decay rate, written by SetVibration and then sent to the pad and reduced on each
 * Update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace LorlaRix.Sensor
{
    /// <summary>
    /// Signature for handlers told that a gamepad slot became connected; Update passes the slot
    /// number cast to PlayerIndex.
    /// </summary>
    public delegate void GamePadConnectedEventHandler(PlayerIndex playerIndex);
    /// <summary>
    /// Same shape as the connect handler, raised by Update when a slot stops reporting as
    /// connected.
    /// </summary>
    public delegate void GamePadDisconnectedEventHandler(PlayerIndex playerIndex);
    /// <summary>
    /// Handler for ButtonPressEvent, which the any-player press scans and the trigger-over queries
    /// raise with the slot that crossed.
    /// </summary>
    public delegate void ButtonPressEventHandler(PlayerIndex playerIndex);
    /// <summary>
    /// Handler for DirectionPressEvent, raised by the stick "brought over" scans when a stick axis
    /// crosses its threshold.
    /// </summary>
    public delegate void DirectionPressEventHandler(PlayerIndex playerIndex);
    public static class SensorXNAGamePad
    {
        /// <summary>
        /// Set by Init and never cleared in this class, so callers can read it to learn whether the
        /// state arrays exist yet.
        /// </summary>
        static bool bIsInitialized = false;
        public static bool IsInitialized { get { return bIsInitialized; } }

        /// <summary>
        /// Latest snapshot per slot, indexed 0 to 3 in the same order as PlayerIndex; it stays null
        /// until Init runs, so any read before that throws NullReferenceException. After Update it
        /// may hold D-pad aliased stick values rather than what the pad reported.
        /// </summary>
        static GamePadState[] mCurrentState;
        /// <summary>
        /// Returns the live array reference, so writes through it change what every query sees
        /// until the next Update overwrites that slot.
        /// </summary>
        public static GamePadState[] CurrentState { get { return mCurrentState; } }
        /// <summary>
        /// Snapshot from the frame before; Update copies the current array into it element by
        /// element, so after an Update it holds exactly what current held, aliasing included.
        /// </summary>
        static GamePadState[] mPreviousState;
        public static GamePadState[] PreviousState { get { return mPreviousState; } }

        /// <summary>
        /// Maps a player slot (the index passed to the per-player queries) to the physical
        /// PlayerIndex whose state is read. It is empty until the first Update, which adds One,
        /// Two, Three and Four in that order, so the mapping is identity unless other code reorders
        /// the list through the public property. Its Count also bounds the loops in Update and
        /// ClearVibration.
        /// </summary>
        private static List<PlayerIndex> mActiveControllers = new List<PlayerIndex>(4);
        public static List<PlayerIndex> ActiveControllers { get { return mActiveControllers; } }

        /// <summary>
        /// Current strength per slot for the left motor; Update sends it to the pad each frame
        /// before lowering it by the matching decay rate.
        /// </summary>
        static float[] mLeftMotorVibration = new float[4];
        public static float[] LeftMotorVibration { get { return mLeftMotorVibration; } }

        /// <summary>
        /// Right motor counterpart of the left level, sent and decayed in the same Update step.
        /// </summary>
        static float[] mRightMotorVibration = new float[4];
        public static float[] RightMotorVibration { get { return mRightMotorVibration; } }

        /// <summary>
        /// Amount per second subtracted from the matching left motor level. SetVibration sets it to
        /// amount divided by timeToDecay, so the level reaches zero after that many seconds of
        /// Update calls.
        /// </summary>
        static float[] mLeftMotorVibrationDecay = new float[4];
        public static float[] LeftMotorVibrationDecay { get { return mLeftMotorVibrationDecay; } }

        /// <summary>
        /// Right motor decay rate, set by the same division as the left one.
        /// </summary>
        static float[] mRightMotorVibrationDecay = new float[4];
        public static float[] RightMotorVibrationDecay { get { return mRightMotorVibrationDecay; } }

        /// <summary>
        /// These read the raw slots directly, with no player mapping, and throw if Init has not run
        /// because mCurrentState is still null.
        /// </summary>
        public static bool IsIndexOneConnected { get { return mCurrentState[0].IsConnected; } }
        public static bool IsIndexTwoConnected { get { return mCurrentState[1].IsConnected; } }
        public static bool IsIndexThreeConnected { get { return mCurrentState[2].IsConnected; } }
        public static bool IsIndexFourConnected { get { return mCurrentState[3].IsConnected; } }

        /// <summary>
        /// The Count check comes first so the list index is never out of range; while the list is
        /// empty, as before the first Update, all four report false. Otherwise the player's mapped
        /// slot is read from the current snapshot.
        /// </summary>
        public static bool IsPlayerOneConnected { get { return mActiveControllers.Count >= 1 && mCurrentState[(int)mActiveControllers[0]].IsConnected; } }
        public static bool IsPlayerTwoConnected { get { return mActiveControllers.Count >= 2 && mCurrentState[(int)mActiveControllers[1]].IsConnected; } }
        public static bool IsPlayerThreeConnected { get { return mActiveControllers.Count >= 3 && mCurrentState[(int)mActiveControllers[2]].IsConnected; } }
        public static bool IsPlayerFourConnected { get { return mActiveControllers.Count >= 4 && mCurrentState[(int)mActiveControllers[3]].IsConnected; } }

        /// <summary>
        /// When false, Update sends zero to every motor each frame and both SetVibration overloads
        /// ignore calls, but stored levels and rates are kept.
        /// </summary>
        static bool bVibrationEnabled = true;
        public static bool VibrationEnabled { get { return bVibrationEnabled; } set { bVibrationEnabled = value; } }

        /// <summary>
        /// When true, Update overwrites the left stick axes with full deflection while the matching
        /// D-pad direction is held.
        /// </summary>
        static bool bAliasDPadToLeftStick = false;
        public static bool AliasDPadToLeftStick { get { return bAliasDPadToLeftStick; } set { bAliasDPadToLeftStick = value; } }

        /// <summary>
        /// Raised from Update for each slot whose IsConnected went from false to true between the
        /// two snapshots.
        /// </summary>
        public static event GamePadConnectedEventHandler GamePadConnectedEvent;
        /// <summary>
        /// Raised from Update for each slot whose IsConnected went from true to false.
        /// </summary>
        public static event GamePadDisconnectedEventHandler GamePadDisconnectedEvent;
        /// <summary>
        /// Raised by the any-player press scans, the trigger-over queries and
        /// CallButtonPressEventHandler; the released queries never raise it.
        /// </summary>
        public static event ButtonPressEventHandler ButtonPressEvent;
        /// <summary>
        /// Raised by the stick "brought over" scans and CallDirectionPressEventHandler; the level
        /// and "brought under" queries never raise it.
        /// </summary>
        public static event DirectionPressEventHandler DirectionPressEvent;

        /// <summary>
        /// Because Update copies current into previous before polling, pads already connected when
        /// Init runs produce no connect event on the first Update; the previous-state reads here
        /// only matter for queries made before that first Update. Calling Init again replaces both
        /// arrays with fresh reads.
        /// </summary>
        public static void Init()
        {
            bIsInitialized = true;

            mPreviousState = new GamePadState[4];
            mPreviousState[0] = GamePad.GetState(PlayerIndex.One);
            mPreviousState[1] = GamePad.GetState(PlayerIndex.Two);
            mPreviousState[2] = GamePad.GetState(PlayerIndex.Three);
            mPreviousState[3] = GamePad.GetState(PlayerIndex.Four);

            mCurrentState = new GamePadState[4];
            mCurrentState[0] = GamePad.GetState(PlayerIndex.One);
            mCurrentState[1] = GamePad.GetState(PlayerIndex.Two);
            mCurrentState[2] = GamePad.GetState(PlayerIndex.Three);
            mCurrentState[3] = GamePad.GetState(PlayerIndex.Four);
        }

        /// <summary>
        /// Converts the frame's elapsed time to seconds as a float and hands it to the float
        /// overload, which does all the work.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// Must be called once per frame after Init, and the order of its steps matters: the edge
        /// queries compare the two snapshots it leaves behind. Calling it twice with no input
        /// change in between makes previous equal current and hides every edge for that frame.
        /// </summary>
        public static void Update(float elapsedSeconds)
        {
            // Copying before reading is what turns the old current into previous; GamePadState is
            // a struct, so each element is copied by value.
            for (int i = 0; i < 4; ++i) mPreviousState[i] = mCurrentState[i];

            mCurrentState[0] = GamePad.GetState(PlayerIndex.One);
            mCurrentState[1] = GamePad.GetState(PlayerIndex.Two);
            mCurrentState[2] = GamePad.GetState(PlayerIndex.Three);
            mCurrentState[3] = GamePad.GetState(PlayerIndex.Four);

            // Filling the list here rather than in Init means per-player queries made before the
            // first Update fall back to PlayerIndex.One.
            if( mActiveControllers.Count == 0 )
            {
                mActiveControllers.Add(PlayerIndex.One);
                mActiveControllers.Add(PlayerIndex.Two);
                mActiveControllers.Add(PlayerIndex.Three);
                mActiveControllers.Add(PlayerIndex.Four);
            }

            // Runs before the connection and vibration loop, so the aliased stick becomes part of
            // current and, one frame later, of previous, which lets the stick threshold queries
            // see D-pad presses as crossings.
            if( bAliasDPadToLeftStick )
            {
                for(int i=0; i<4; ++i)
                {
                    // Left wins over Right if both are held, setting X to -1; the Y axis, right
                    // stick, triggers, buttons and D-pad are carried into a new GamePadState
                    // unchanged. Example: D-pad Left held with the left stick at (0.2, 0.5) yields
                    // (-1, 0.5).
                    if(mCurrentState[i].DPad.Left == ButtonState.Pressed)
                    {
                        GamePadThumbSticks leftStickConverted = new GamePadThumbSticks(new Vector2(-1f, mCurrentState[i].ThumbSticks.Left.Y), mCurrentState[i].ThumbSticks.Right);
                        mCurrentState[i] = new GamePadState(leftStickConverted, mCurrentState[i].Triggers, mCurrentState[i].Buttons, mCurrentState[i].DPad);
                    }
                    else if(mCurrentState[i].DPad.Right == ButtonState.Pressed)
                    {
                        GamePadThumbSticks leftStickConverted = new GamePadThumbSticks(new Vector2(1f, mCurrentState[i].ThumbSticks.Left.Y), mCurrentState[i].ThumbSticks.Right);
                        mCurrentState[i] = new GamePadState(leftStickConverted, mCurrentState[i].Triggers, mCurrentState[i].Buttons, mCurrentState[i].DPad);
                    }

                    // The vertical check reads the state already rewritten by the horizontal
                    // branch, so holding Left and Down gives a left stick of (-1, -1). Down wins
                    // over Up.
                    if (mCurrentState[i].DPad.Down == ButtonState.Pressed)
                    {
                        GamePadThumbSticks leftStickConverted = new GamePadThumbSticks(new Vector2(mCurrentState[i].ThumbSticks.Left.X, -1f), mCurrentState[i].ThumbSticks.Right);
                        mCurrentState[i] = new GamePadState(leftStickConverted, mCurrentState[i].Triggers, mCurrentState[i].Buttons, mCurrentState[i].DPad);
                    }
                    else if (mCurrentState[i].DPad.Up == ButtonState.Pressed)
                    {
                        GamePadThumbSticks leftStickConverted = new GamePadThumbSticks(new Vector2(mCurrentState[i].ThumbSticks.Left.X, 1f), mCurrentState[i].ThumbSticks.Right);
                        mCurrentState[i] = new GamePadState(leftStickConverted, mCurrentState[i].Triggers, mCurrentState[i].Buttons, mCurrentState[i].DPad);
                    }
                }
            }

            // Walks slots 0 up to Count-1 by raw index; with the list at its usual four entries
            // every slot gets its connection check and motor update.
            for(int i=0; i<mActiveControllers.Count; ++i)
            {
                // An edge, not a level: the event fires only on the frame where previous was
                // disconnected and current is connected, so once per plug-in.
                if (mPreviousState[i].IsConnected == false && mCurrentState[i].IsConnected == true)
                {
                    if (GamePadConnectedEvent != null)
                        GamePadConnectedEvent((PlayerIndex)i);
                }

                if (mPreviousState[i].IsConnected == true && mCurrentState[i].IsConnected == false)
                {
                    if (GamePadDisconnectedEvent != null)
                        GamePadDisconnectedEvent((PlayerIndex)i);
                }

                // The continue also skips the decay below, so a level stored while vibration is
                // off stays where it was and resumes when it is turned back on.
                if (VibrationEnabled == false)
                {
                    // just in case it gets toggled off halfway through a decay, it should immediately feel like the vibration has stopped
                    GamePad.SetVibration((PlayerIndex)i, 0f, 0f);
                    continue;
                }

                // The pad receives this frame's level before decay is applied, so a fresh
                // SetVibration is felt at full strength for at least one frame.
                GamePad.SetVibration((PlayerIndex)i, mLeftMotorVibration[i], mRightMotorVibration[i]);

                // Both values must be positive: a zero rate leaves the level constant, and a zero
                // or negative level is not touched. Example: level 0.8 with rate 0.4 at 1/60 s per
                // frame drops to about 0.7933 after one frame and reaches 0 after 2 seconds, where
                // the clamp stops it at 0 instead of a small negative value.
                if (mLeftMotorVibrationDecay[i] > 0f && mLeftMotorVibration[i] > 0f)
                {
                    mLeftMotorVibration[i] -= mLeftMotorVibrationDecay[i] * elapsedSeconds;
                    if (mLeftMotorVibration[i] < 0f) mLeftMotorVibration[i] = 0f;
                }

                // Same rule for the right motor, using its own level and rate.
                if (mRightMotorVibrationDecay[i] > 0f && mRightMotorVibration[i] > 0f)
                {
                    mRightMotorVibration[i] -= mRightMotorVibrationDecay[i] * elapsedSeconds;
                    if (mRightMotorVibration[i] < 0f) mRightMotorVibration[i] = 0f;
                }
            }
        }

        /// <summary>
        /// Resolves the player slot through mActiveControllers, or to One when the list is empty,
        /// and returns that pad's previous snapshot. Indexing the list with a slot at or past its
        /// Count throws ArgumentOutOfRangeException.
        /// </summary>
        public static GamePadState GetPreviousGamePadState(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            // The switch turns the enum into its array position; One to Four are 0 to 3, the same
            // numbers the raw-slot methods use.
            switch (actualPlayerIndex)
            {
                case PlayerIndex.One: return mPreviousState[0];
                case PlayerIndex.Two: return mPreviousState[1];
                case PlayerIndex.Three: return mPreviousState[2];
                case PlayerIndex.Four: return mPreviousState[3];
            }
            // Reached only for a PlayerIndex value outside One to Four, which yields the default
            // GamePadState.
            return default(GamePadState);
        }

        /// <summary>
        /// Mirror of the previous-state lookup for the current snapshot; the button queries call
        /// the two together to detect edges.
        /// </summary>
        public static GamePadState GetCurrentGamePadState(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            switch (actualPlayerIndex)
            {
                case PlayerIndex.One: return mCurrentState[0];
                case PlayerIndex.Two: return mCurrentState[1];
                case PlayerIndex.Three: return mCurrentState[2];
                case PlayerIndex.Four: return mCurrentState[3];
            }
            return default(GamePadState);
        }

        /// <summary>
        /// Reads the mapped pad's left stick vector from the current snapshot, D-pad aliasing
        /// included, and returns whatever UtilityFunctions.GetAngleOfVector computes for it.
        /// </summary>
        public static float GetAngleOfLeftThumbStick(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            return UtilityFunctions.GetAngleOfVector(mCurrentState[(int)actualPlayerIndex].ThumbSticks.Left);
        }

        /// <summary>
        /// Right stick counterpart; the D-pad aliasing in Update never alters the right stick.
        /// </summary>
        public static float GetAngleOfRightThumbStick(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            return UtilityFunctions.GetAngleOfVector(mCurrentState[(int)actualPlayerIndex].ThumbSticks.Right);
        }

        /// <summary>
        /// Returns the stored level, which may already be lower than the value given to
        /// SetVibration if Update has decayed it since.
        /// </summary>
        public static float GetLeftMotorVibration(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            return mLeftMotorVibration[(int)actualPlayerIndex];
        }

        public static float GetRightMotorVibration(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            return mRightMotorVibration[(int)actualPlayerIndex];
        }

        /// <summary>
        /// Rate in level units per second as stored by SetVibration; it is zero after
        /// ClearVibration.
        /// </summary>
        public static float GetLeftMotorVibrationDecay(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            return mLeftMotorVibrationDecay[(int)actualPlayerIndex];
        }

        public static float GetRightMotorVibrationDecay(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            return mRightMotorVibrationDecay[(int)actualPlayerIndex];
        }

        /// <summary>
        /// Without a timeToDecay this passes 1000 seconds, so the rate is the amount divided by
        /// 1000: a level of 1 falls by 0.001 per second and needs 1000 seconds to reach zero.
        /// </summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotorAmount, float rightMotorAmount)
        {
            if (VibrationEnabled == false) return;
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            SetVibration(actualPlayerIndex, leftMotorAmount, rightMotorAmount, 1000f);
        }

        /// <summary>
        /// Overwrites both levels and rates for the mapped slot; nothing reaches the pad until the
        /// next Update. Example: amounts 0.6 and 0.3 over 3 seconds store rates 0.2 and 0.1 per
        /// second. A zero timeToDecay is a float division by zero, giving an infinite rate for a
        /// positive amount, so the level is sent once and then cleared by the first Update with
        /// positive elapsed time.
        /// </summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotorAmount, float rightMotorAmount, float timeToDecay)
        {
            if (VibrationEnabled == false) return;
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            mLeftMotorVibration[(int)actualPlayerIndex] = leftMotorAmount;
            mRightMotorVibration[(int)actualPlayerIndex] = rightMotorAmount;
            mLeftMotorVibrationDecay[(int)actualPlayerIndex] = leftMotorAmount / timeToDecay;
            mRightMotorVibrationDecay[(int)actualPlayerIndex] = rightMotorAmount / timeToDecay;
        }

        /// <summary>
        /// Unlike SetVibration this ignores VibrationEnabled, and it sends zero to the pad at once
        /// instead of waiting for Update.
        /// </summary>
        public static void ClearVibration(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            mLeftMotorVibration[(int)actualPlayerIndex] = 0f;
            mRightMotorVibration[(int)actualPlayerIndex] = 0f;
            mLeftMotorVibrationDecay[(int)actualPlayerIndex] = 0f;
            mRightMotorVibrationDecay[(int)actualPlayerIndex] = 0f;
            GamePad.SetVibration(actualPlayerIndex, 0f, 0f);
        }

        /// <summary>
        /// Calls the per-player overload for each slot 0 to Count-1; with an empty list, as before
        /// the first Update, it does nothing.
        /// </summary>
        public static void ClearVibration()
        {
            for (int i = 0; i < mActiveControllers.Count; ++i)
                ClearVibration((PlayerIndex)i);
        }

        /// <summary>
        /// A press edge: true only when Back was released in the previous snapshot and pressed in
        /// the current one, so holding the button returns true on a single frame. Both snapshots
        /// are fetched through the lookup methods for the resolved index.
        /// </summary>
        public static bool WasBackJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.Back == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.Back == ButtonState.Pressed)
                    return true;

            return false;
        }
        /// <summary>
        /// Same released-to-pressed test applied to Start.
        /// </summary>
        public static bool WasStartJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.Start == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.Start == ButtonState.Pressed)
                    return true;

            return false;
        }
        /// <summary>
        /// Same edge test for the X face button; X here is the button, not a stick axis.
        /// </summary>
        public static bool WasXJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.X == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.X == ButtonState.Pressed)
                    return true;

            return false;
        }
        public static bool WasYJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.Y == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.Y == ButtonState.Pressed)
                    return true;

            return false;
        }
        public static bool WasBJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.B == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.B == ButtonState.Pressed)
                    return true;

            return false;
        }
        public static bool WasAJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.A == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.A == ButtonState.Pressed)
                    return true;

            return false;
        }
        /// <summary>
        /// Shoulder buttons are digital entries in GamePadState.Buttons, so the same
        /// released-to-pressed test applies; the analog triggers are handled by the trigger
        /// threshold queries further down.
        /// </summary>
        public static bool WasLeftShoulderJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.LeftShoulder == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.LeftShoulder == ButtonState.Pressed)
                    return true;

            return false;
        }
        public static bool WasRightShoulderJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.RightShoulder == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.RightShoulder == ButtonState.Pressed)
                    return true;

            return false;
        }
        /// <summary>
        /// Stick clicks are the LeftStick and RightStick buttons, not stick movement; movement
        /// crossings are handled by the stick threshold queries.
        /// </summary>
        public static bool WasLeftStickJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.LeftStick == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.LeftStick == ButtonState.Pressed)
                    return true;

            return false;
        }
        public static bool WasRightStickJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.RightStick == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.RightStick == ButtonState.Pressed)
                    return true;

            return false;
        }
        /// <summary>
        /// D-pad directions live in GamePadState.DPad rather than Buttons; the aliasing in Update
        /// only rewrites the thumbsticks, so these still see the real D-pad.
        /// </summary>
        public static bool WasDPadLeftJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.DPad.Left == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).DPad.Left == ButtonState.Pressed)
                    return true;

            return false;
        }
        public static bool WasDPadRightJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.DPad.Right == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).DPad.Right == ButtonState.Pressed)
                    return true;

            return false;
        }
        public static bool WasDPadUpJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.DPad.Up == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).DPad.Up == ButtonState.Pressed)
                    return true;

            return false;
        }
        public static bool WasDPadDownJustPressed(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.DPad.Down == ButtonState.Released)
                if (GetCurrentGamePadState(actualPlayerIndex).DPad.Down == ButtonState.Pressed)
                    return true;

            return false;
        }

        /// <summary>
        /// Scans slots 0 through 3 (PlayerIndex.Four is 3) and stops at the first slot whose Back
        /// press edge is true, raising ButtonPressEvent once for it. If two players press on the
        /// same frame, only the lower slot is returned and reported; null means no slot pressed.
        /// </summary>
        public static PlayerIndex? WasBackJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasBackJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        /// <summary>
        /// Start counterpart; because it returns at the first match, a caller that needs every
        /// player's press must use the per-player overload instead.
        /// </summary>
        public static PlayerIndex? WasStartJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasStartJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasXJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasXJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasYJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasYJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasBJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasBJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        /// <summary>
        /// Same first-match scan for A; calling it also raises ButtonPressEvent, so each call that
        /// finds a press reports it again.
        /// </summary>
        public static PlayerIndex? WasAJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasAJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasLeftShoulderJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasLeftShoulderJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasRightShoulderJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasRightShoulderJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasLeftStickJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasLeftStickJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasRightStickJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasRightStickJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        /// <summary>
        /// D-pad scans report through ButtonPressEvent like the face buttons, not through
        /// DirectionPressEvent.
        /// </summary>
        public static PlayerIndex? WasDPadLeftJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasDPadLeftJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasDPadRightJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasDPadRightJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasDPadUpJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasDPadUpJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasDPadDownJustPressed()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasDPadDownJustPressed((PlayerIndex)i))
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent((PlayerIndex)i);
                    return (PlayerIndex)i;
                }
            return null;
        }

        /// <summary>
        /// Release edge, the inverse of the press test: pressed in the previous snapshot and
        /// released in the current one. Example: a button held on frames 1 to 3 and let go on frame
        /// 4 gives true only on frame 4.
        /// </summary>
        public static bool WasBackJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.Back == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.Back == ButtonState.Released)
                    return true;

            return false;
        }
        /// <summary>
        /// Same pressed-to-released test for Start.
        /// </summary>
        public static bool WasStartJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.Start == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.Start == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasXJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.X == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.X == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasYJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.Y == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.Y == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasBJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.B == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.B == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasAJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.A == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.A == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasLeftShoulderJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.LeftShoulder == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.LeftShoulder == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasRightShoulderJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.RightShoulder == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.RightShoulder == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasLeftStickJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.LeftStick == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.LeftStick == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasRightStickJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.Buttons.RightStick == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).Buttons.RightStick == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasDPadLeftJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.DPad.Left == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).DPad.Left == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasDPadRightJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.DPad.Right == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).DPad.Right == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasDPadUpJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.DPad.Up == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).DPad.Up == ButtonState.Released)
                    return true;

            return false;
        }
        public static bool WasDPadDownJustReleased(PlayerIndex playerIndex)
        {
            PlayerIndex actualPlayerIndex = (mActiveControllers.Count > 0) ? mActiveControllers[(int)playerIndex] : PlayerIndex.One;
            GamePadState PreviousState = GetPreviousGamePadState(actualPlayerIndex);
            if (PreviousState.DPad.Down == ButtonState.Pressed)
                if (GetCurrentGamePadState(actualPlayerIndex).DPad.Down == ButtonState.Released)
                    return true;

            return false;
        }

        /// <summary>
        /// Returns the lowest slot whose Back release edge is true, or null; unlike the press scans
        /// it raises no event.
        /// </summary>
        public static PlayerIndex? WasBackJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasBackJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasStartJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasStartJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasXJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasXJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasYJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasYJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasBJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasBJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasAJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasAJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasLeftShoulderJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasLeftShoulderJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasRightShoulderJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasRightShoulderJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasLeftStickJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasLeftStickJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasRightStickJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasRightStickJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        /// <summary>
        /// D-pad release scan with the same lowest-slot-first order and no event.
        /// </summary>
        public static PlayerIndex? WasDPadLeftJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasDPadLeftJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasDPadRightJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasDPadRightJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasDPadUpJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasDPadUpJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }
        public static PlayerIndex? WasDPadDownJustReleased()
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (WasDPadDownJustReleased((PlayerIndex)i))
                {
                    return (PlayerIndex)i;
                }
            return null;
        }

        /// <summary>
        /// The threshold's sign picks the direction: for fX at or above zero it detects the stick
        /// moving up to at least fX, and for a negative fX it detects moving down to at most fX.
        /// Example: fX 0.5 with previous 0.3 and current 0.6 returns that slot; fX -0.5 with
        /// previous -0.2 and current -0.7 does too. States are indexed by raw slot, not through
        /// mActiveControllers, and the first match raises DirectionPressEvent.
        /// </summary>
        public static PlayerIndex? WasLeftStickXValueJustBroughtOver(float fX)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fX >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Left.X >= fX)
                        if (mPreviousState[i].ThumbSticks.Left.X < fX)
                        {
                            if (DirectionPressEvent != null)
                                DirectionPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Left.X <= fX)
                        if (mPreviousState[i].ThumbSticks.Left.X > fX)
                        {
                            if (DirectionPressEvent != null)
                                DirectionPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }
        /// <summary>
        /// Level test rather than edge: returns the first slot whose current X is at or beyond fX
        /// in the direction its sign chooses, on every frame it stays there, and raises no event.
        /// </summary>
        public static PlayerIndex? IsLeftStickXValueOver(float fX)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fX >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Left.X >= fX)
                    {
                        return (PlayerIndex)i;
                    }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Left.X <= fX)
                    {
                        return (PlayerIndex)i;
                    }
                }

            return null;
        }
        /// <summary>
        /// Opposite edge to BroughtOver: for fX at or above zero the stick drops from at least fX
        /// to below it, and for negative fX it rises from at most fX to above it. Example: fX 0.5,
        /// previous 0.6, current 0.4 returns the slot. No event is raised.
        /// </summary>
        public static PlayerIndex? WasLeftStickXValueJustBroughtUnder(float fX)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fX >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Left.X < fX)
                        if (mPreviousState[i].ThumbSticks.Left.X >= fX)
                        {
                            return (PlayerIndex)i;
                        }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Left.X > fX)
                        if (mPreviousState[i].ThumbSticks.Left.X <= fX)
                        {
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }

        /// <summary>
        /// Same crossing rules as the X version, applied to the left stick's Y axis. With D-pad
        /// aliasing on, pressing Up sets Y to 1, so a stick resting below the threshold crosses any
        /// fY up to 1 on the frame Up goes down.
        /// </summary>
        public static PlayerIndex? WasLeftStickYValueJustBroughtOver(float fY)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fY >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Left.Y >= fY)
                        if (mPreviousState[i].ThumbSticks.Left.Y < fY)
                        {
                            if (DirectionPressEvent != null)
                                DirectionPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Left.Y <= fY)
                        if (mPreviousState[i].ThumbSticks.Left.Y > fY)
                        {
                            if (DirectionPressEvent != null)
                                DirectionPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }
        /// <summary>
        /// Level test on the left stick's Y axis, signed the same way as the X version and without
        /// an event.
        /// </summary>
        public static PlayerIndex? IsLeftStickYValueOver(float fY)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fY >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Left.Y >= fY)
                    {
                        return (PlayerIndex)i;
                    }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Left.Y <= fY)
                    {
                        return (PlayerIndex)i;
                    }
                }

            return null;
        }
        /// <summary>
        /// Left stick Y leaving the threshold region, with the same sign rule as the X version and
        /// no event.
        /// </summary>
        public static PlayerIndex? WasLeftStickYValueJustBroughtUnder(float fY)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fY >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Left.Y < fY)
                        if (mPreviousState[i].ThumbSticks.Left.Y >= fY)
                        {
                            return (PlayerIndex)i;
                        }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Left.Y > fY)
                        if (mPreviousState[i].ThumbSticks.Left.Y <= fY)
                        {
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }

        /// <summary>
        /// Right stick X uses the same sign rule and raises DirectionPressEvent on the first
        /// crossing; D-pad aliasing never moves this stick.
        /// </summary>
        public static PlayerIndex? WasRightStickXValueJustBroughtOver(float fX)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fX >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Right.X >= fX)
                        if (mPreviousState[i].ThumbSticks.Right.X < fX)
                        {
                            if (DirectionPressEvent != null)
                                DirectionPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Right.X <= fX)
                        if (mPreviousState[i].ThumbSticks.Right.X > fX)
                        {
                            if (DirectionPressEvent != null)
                                DirectionPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }
        /// <summary>
        /// Level test on the right stick's X axis, first matching slot wins.
        /// </summary>
        public static PlayerIndex? IsRightStickXValueOver(float fX)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fX >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Right.X >= fX)
                    {
                        return (PlayerIndex)i;
                    }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Right.X <= fX)
                    {
                        return (PlayerIndex)i;
                    }
                }

            return null;
        }
        /// <summary>
        /// Right stick X leaving the threshold region; no event.
        /// </summary>
        public static PlayerIndex? WasRightStickXValueJustBroughtUnder(float fX)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fX >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Right.X < fX)
                        if (mPreviousState[i].ThumbSticks.Right.X >= fX)
                        {
                            return (PlayerIndex)i;
                        }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Right.X > fX)
                        if (mPreviousState[i].ThumbSticks.Right.X <= fX)
                        {
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }

        /// <summary>
        /// Right stick Y crossing into the threshold region, raising DirectionPressEvent for the
        /// first slot found.
        /// </summary>
        public static PlayerIndex? WasRightStickYValueJustBroughtOver(float fY)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fY >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Right.Y >= fY)
                        if (mPreviousState[i].ThumbSticks.Right.Y < fY)
                        {
                            if (DirectionPressEvent != null)
                                DirectionPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Right.Y <= fY)
                        if (mPreviousState[i].ThumbSticks.Right.Y > fY)
                        {
                            if (DirectionPressEvent != null)
                                DirectionPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }
        /// <summary>
        /// Level test on the right stick's Y axis.
        /// </summary>
        public static PlayerIndex? IsRightStickYValueOver(float fY)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fY >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Right.Y >= fY)
                    {
                        return (PlayerIndex)i;
                    }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Right.Y <= fY)
                    {
                        return (PlayerIndex)i;
                    }
                }

            return null;
        }
        /// <summary>
        /// Right stick Y leaving the threshold region; no event.
        /// </summary>
        public static PlayerIndex? WasRightStickYValueJustBroughtUnder(float fY)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fY >= 0f)
                {
                    if (mCurrentState[i].ThumbSticks.Right.Y < fY)
                        if (mPreviousState[i].ThumbSticks.Right.Y >= fY)
                        {
                            return (PlayerIndex)i;
                        }
                }
                else
                {
                    if (mCurrentState[i].ThumbSticks.Right.Y > fY)
                        if (mPreviousState[i].ThumbSticks.Right.Y <= fY)
                        {
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }

        /// <summary>
        /// Triggers are only tested with a nonnegative threshold: a negative fValue skips every
        /// slot and returns null. Otherwise it returns the first raw slot whose left trigger fell
        /// from at least fValue to below it.
        /// </summary>
        public static PlayerIndex? WasLeftTriggerValueJustBroughtUnder(float fValue)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fValue >= 0f)
                {
                    if (mCurrentState[i].Triggers.Left < fValue)
                        if (mPreviousState[i].Triggers.Left >= fValue)
                        {
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }
        /// <summary>
        /// Per-player form indexes the state arrays directly with playerIndex, bypassing
        /// mActiveControllers, and returns false for a negative fValue.
        /// </summary>
        public static bool WasLeftTriggerValueJustBroughtUnder(PlayerIndex playerIndex, float fValue)
        {
            if (fValue >= 0f)
            {
                if (mCurrentState[(int)playerIndex].Triggers.Left < fValue)
                    if (mPreviousState[(int)playerIndex].Triggers.Left >= fValue)
                    {
                        return true;
                    }
            }

            return false;
        }
        /// <summary>
        /// Right trigger counterpart with the same nonnegative-threshold rule and direct indexing.
        /// </summary>
        public static bool WasRightTriggerValueJustBroughtUnder(PlayerIndex playerIndex, float fValue)
        {
            if (fValue >= 0f)
            {
                if (mCurrentState[(int)playerIndex].Triggers.Right < fValue)
                    if (mPreviousState[(int)playerIndex].Triggers.Right >= fValue)
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Uses strict greater-than in current and at-most in previous, so fValue 0.5 with previous
        /// 0.5 and current 0.6 counts, while a current of exactly 0.5 does not. The first slot
        /// found raises ButtonPressEvent, so a trigger pull is reported like a button press.
        /// </summary>
        public static PlayerIndex? WasLeftTriggerValueJustBroughtOver(float fValue)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fValue >= 0f)
                {
                    if (mCurrentState[i].Triggers.Left > fValue)
                        if (mPreviousState[i].Triggers.Left <= fValue)
                        {
                            if (ButtonPressEvent != null)
                                ButtonPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }
        /// <summary>
        /// Unlike the scanning form this has no check on fValue's sign; it indexes the arrays
        /// directly with playerIndex and raises ButtonPressEvent with that same index.
        /// </summary>
        public static bool WasLeftTriggerValueJustBroughtOver(PlayerIndex playerIndex, float fValue)
        {
            if (mCurrentState[(int)playerIndex].Triggers.Left > fValue)
                if (mPreviousState[(int)playerIndex].Triggers.Left <= fValue)
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent(playerIndex);
                    return true;
                }
            return false;
        }
        /// <summary>
        /// Right trigger counterpart, also raising ButtonPressEvent on the crossing.
        /// </summary>
        public static bool WasRightTriggerValueJustBroughtOver(PlayerIndex playerIndex, float fValue)
        {
            if (mCurrentState[(int)playerIndex].Triggers.Right > fValue)
                if (mPreviousState[(int)playerIndex].Triggers.Right <= fValue)
                {
                    if (ButtonPressEvent != null)
                        ButtonPressEvent(playerIndex);
                    return true;
                }

            return false;
        }
        /// <summary>
        /// Scans raw slots for the right trigger falling below a nonnegative fValue; no event.
        /// </summary>
        public static PlayerIndex? WasRightTriggerValueJustBroughtUnder(float fValue)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fValue >= 0f)
                {
                    if (mCurrentState[i].Triggers.Right < fValue)
                        if (mPreviousState[i].Triggers.Right >= fValue)
                        {
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }
        /// <summary>
        /// Scans raw slots for the right trigger rising past a nonnegative fValue and raises
        /// ButtonPressEvent for the first one.
        /// </summary>
        public static PlayerIndex? WasRightTriggerValueJustBroughtOver(float fValue)
        {
            for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
                if (fValue >= 0f)
                {
                    if (mCurrentState[i].Triggers.Right > fValue)
                        if (mPreviousState[i].Triggers.Right <= fValue)
                        {
                            if (ButtonPressEvent != null)
                                ButtonPressEvent((PlayerIndex)i);
                            return (PlayerIndex)i;
                        }
                }

            return null;
        }

        /// <summary>
        /// C# only lets the declaring class invoke an event, so this is how other code can raise
        /// DirectionPressEvent; it does nothing when no handler is attached.
        /// </summary>
        public static void CallDirectionPressEventHandler(PlayerIndex playerIndex)
        {
            if (DirectionPressEvent != null)
                DirectionPressEvent(playerIndex);
        }
        /// <summary>
        /// Same for ButtonPressEvent, skipping the call when no handler is attached.
        /// </summary>
        public static void CallButtonPressEventHandler(PlayerIndex playerIndex)
        {
            if (ButtonPressEvent != null)
                ButtonPressEvent(playerIndex);
        }
    }
}
