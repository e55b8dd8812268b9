using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LorlaRix.Sensor
{
    /// <summary>
    /// Polls the keyboard and turns snapshot differences into pressed/typed/released events. Call
    /// Init once, then Update every frame.
    /// </summary>
    public static class SensorXNAKeyboard
    {
        public static bool IsLeftControlDown
        {
            get { return bIsLeftControlDown; }
        }
        public static bool IsRightControlDown
        {
            get { return bIsRightControlDown; }
        }
        public static bool IsControlDown
        {
            get { return IsLeftControlDown || IsRightControlDown; }
        }
        public static bool IsLeftAltDown
        {
            get { return bIsLeftAltDown; }
        }
        public static bool IsRightAltDown
        {
            get { return bIsRightAltDown; }
        }
        public static bool IsAltDown
        {
            get { return IsLeftAltDown || IsRightAltDown; }
        }
        public static bool IsLeftShiftDown
        {
            get { return bIsLeftShiftDown; }
        }
        public static bool IsRightShiftDown
        {
            get { return bIsRightShiftDown; }
        }
        public static bool IsShiftDown
        {
            get { return IsLeftShiftDown || IsRightShiftDown; }
        }
        public static KeyboardEvent LastEventThrown
        {
            get { return mLastEventThrown; }
        }
        public static Keys LastKeyPressed
        {
            get { return mLastKeyPressed; }
        }
        public static bool IsInitialized
        {
            get { return bIsInitialized; }
        }

        private static Keys mLastKeyPressed = Keys.None;
        private static KeyboardEvent mLastEventThrown = KeyboardEvent.NoEvent;
        private static KeyboardEventHandler mKeyboardEventHandler;
        /// <summary>
        /// Two-frame history: [0] holds the keys down at the last Update, [1] the Update before.
        /// </summary>
        private static Keys[][] mLastKeysPressed = null;

        private static bool bIsLeftControlDown = false;
        private static bool bIsRightControlDown = false;
        private static bool bIsLeftAltDown = false;
        private static bool bIsRightAltDown = false;
        private static bool bIsLeftShiftDown = false;
        private static bool bIsRightShiftDown = false;

        private static bool bIsInitialized = false;

        private static KeyboardState mKeyboardState;

        public static event KeyboardEventHandler ProcessKeyboardEvent
        {
            // Synchronized on a static accessor locks on the type, so adds and removes from
            // different threads do not interleave.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mKeyboardEventHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mKeyboardEventHandler -= value;
            }
        }

        public static void KeyPressed(Keys key)
        {
            mLastKeyPressed = key;
            mLastEventThrown = KeyboardEvent.KeyPressed;

            // LastKeyPressed and LastEventThrown are recorded even when nobody is subscribed.
            if (mKeyboardEventHandler != null)
                mKeyboardEventHandler(KeyboardEvent.KeyPressed, key);
        }

        /// <summary>
        /// Unlike KeyPressed, this leaves LastKeyPressed unchanged.
        /// </summary>
        public static void KeyReleased(Keys key)
        {
            mLastEventThrown = KeyboardEvent.KeyReleased;

            if (mKeyboardEventHandler != null)
                mKeyboardEventHandler(KeyboardEvent.KeyReleased, key);
        }

        public static void KeyTyped(Keys key)
        {
            mLastEventThrown = KeyboardEvent.KeyTyped;

            if (mKeyboardEventHandler != null)
                mKeyboardEventHandler(KeyboardEvent.KeyTyped, key);
        }

        /// <summary>
        /// Initializes the XNAKeyboardEvents library
        /// </summary>
        public static void Init()
        {
            bIsInitialized = true;
            // Both slots are seeded with the keys already held, so they are not reported as
            // pressed on the first Update.
            mLastKeysPressed = new Keys[2][];
            mLastKeysPressed[1] = Keyboard.GetState().GetPressedKeys();
            mLastKeysPressed[0] = Keyboard.GetState().GetPressedKeys();
        }

        /// <summary>
        /// Updates the XNAKeyboardEvents library, probably should be called from GameComponent.Update()
        /// </summary>
        public static void Update()
        {
            if (!bIsInitialized)
                return;

            // Holds a key only in the Update it went down. If several go down at once, the last in
            // GetPressedKeys order wins.
            mLastKeyPressed = Keys.None;

            mKeyboardState = Keyboard.GetState();
            Keys[] keysNow = mKeyboardState.GetPressedKeys();

            for (int i = 0; i < keysNow.Length; i++)
            {
                if (!IsKeyInArray(mLastKeysPressed[0], keysNow[i]))
                    KeyPressed(keysNow[i]);
            }
            for (int i = 0; i < mLastKeysPressed[0].Length; i++)
            {
                Keys keyInLastFrame = mLastKeysPressed[0][i];
                // A key that went up and was not down two Updates ago was held for a single Update
                // and is reported as typed, not released. Such a key gets KeyPressed then
                // KeyTyped, never KeyReleased.
                if (!IsKeyInArray(keysNow, keyInLastFrame))
                {
                    if (!IsKeyInArray(mLastKeysPressed[1], keyInLastFrame))
                        KeyTyped(keyInLastFrame);
                    else
                        KeyReleased(keyInLastFrame);
                }

            }
            // Refreshed after the events fire, so handlers reading IsShiftDown etc. see the
            // previous Update's modifiers. IsKeyDown already reflects this one.
            bIsLeftControlDown = IsKeyDown(Keys.LeftControl);
            bIsRightControlDown = IsKeyDown(Keys.RightControl);
            bIsLeftAltDown = IsKeyDown(Keys.LeftAlt);
            bIsRightAltDown = IsKeyDown(Keys.RightAlt);
            bIsLeftShiftDown = IsKeyDown(Keys.LeftShift);
            bIsRightShiftDown = IsKeyDown(Keys.RightShift);

            // History shifts last, so handlers still see the previous snapshots in
            // mLastKeysPressed.
            mLastKeysPressed[1] = mLastKeysPressed[0];
            mLastKeysPressed[0] = keysNow;
        }

        //looks to see if a key is in an array of keys
        private static bool IsKeyInArray(Keys[] keyArray, Keys keyToCheck)
        {
            for (int i = 0; i < keyArray.Length; i++)
            {
                if (keyArray[i] == keyToCheck)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true if the key is currently pressed down.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True if the key is pressed, or false otherwise.</returns>
        public static bool IsKeyDown(Keys key)
        {
            // Before the first Update this reads a default state with no keys down.
            return mKeyboardState.IsKeyDown(key);
        }
        /// <summary>
        /// Returns true if the key was pressed in the last frame.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True is the key was pressed in the last frame, false otherwise.</returns>
        public static bool WasKeyDown(Keys key)
        {
            // Reads the snapshot from the Update before the latest one. Needs Init first, since
            // the history is null until then.
            return IsKeyInArray(mLastKeysPressed[1], key);
        }

        /// <summary>
        /// Returns true if the key is currently up. This is the case
        /// for all keys that are not down, including keys that have
        /// never been pressed.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>True if the key is released, or false otherwise.</returns>
        public static bool IsKeyUp(Keys key)
        {
            return mKeyboardState.IsKeyUp(key);
        }

        /// <summary>
        /// Returns true if the key was up in the last frame.
        /// </summary>
        /// <param name="key">The Key to check</param>
        /// <returns>True if the key was up in the last frame, false otherwise.</returns>
        public static bool WasKeyUp(Keys key)
        {
            return !WasKeyDown(key);
        }
        /// <summary>
        /// Returns true if the key is currently up and the last state was down.
        /// </summary>
        /// <param name="key">The Key to check</param>
        /// <returns>True if the key was just released, false otherwise.</returns>
        public static bool WasKeyJustReleased(Keys key)
        {
            // True for exactly one Update after the release, provided Update runs every frame.
            return WasKeyDown(key) && IsKeyUp(key);
        }
        /// <summary>
        /// Returns true if the key is currently down and the last state was up.
        /// </summary>
        /// <param name="key">The Key to check</param>
        /// <returns>True if the key was just pressed, false otherwise.</returns>
        public static bool WasKeyJustPressed(Keys key)
        {
            return WasKeyUp(key) && IsKeyDown(key);
        }

    }
}
