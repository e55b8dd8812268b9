using Microsoft.Xna.Framework.Input;

namespace LorlaRix.Sensor
{
    /// <summary>
    /// The mouse events SensorXNAMouse raises through ProcessMouseEvent
    /// </summary>
    public enum MouseEvent
    {
        NoEvent = 0,
        MouseMoved,
        MouseDragged,
        MousePressed,
        MouseReleased,
        MouseScrolled,
        MouseHeld,
        MouseEntered,
        MouseExited,
        MouseClicked,
        MouseDoubleClicked,
    }

    /// <summary>
    /// The mouse buttons SensorXNAMouse tracks
    /// </summary>
    public enum MouseButtons
    {
        NoMouseButton = 0,
        LeftMouseButton,
        MiddleMouseButton,
        RightMouseButton,
    }

    /// <summary>
    /// The game pad thumbsticks
    /// </summary>
    public enum ThumbSticks
    {
        Left,
        Right,
    }

    /// <summary>
    /// The keyboard events SensorXNAKeyboard raises through ProcessKeyboardEvent
    /// </summary>
    public enum KeyboardEvent
    {
        NoEvent = 0,
        KeyPressed,
        KeyReleased,
        KeyTyped,
    }

    public delegate void MouseEventHandler(MouseEvent mouseEvent, MouseButtons mouseButton);

    public delegate void KeyboardEventHandler(KeyboardEvent keyboardEvent, Keys key);
}
