/*
 * The game's six input commands, each a set of keys plus the joystick axis direction that also
 * presses it. The d-pad buttons are the ones MovementModule reads.
 */
using UnityEngine;

public static class KeyCodeBundles
{
    public static readonly KeyCodeBundle Up = new KeyCodeBundle(new KeyCode[] { KeyCode.UpArrow, KeyCode.JoystickButton12 }, "Vertical", 1);
    public static readonly KeyCodeBundle Down = new KeyCodeBundle(new KeyCode[] { KeyCode.DownArrow, KeyCode.JoystickButton13 }, "Vertical", -1);
    public static readonly KeyCodeBundle Left = new KeyCodeBundle(new KeyCode[] { KeyCode.LeftArrow, KeyCode.JoystickButton14 }, "Horizontal", -1);
    public static readonly KeyCodeBundle Right = new KeyCodeBundle(new KeyCode[] { KeyCode.RightArrow, KeyCode.JoystickButton15 }, "Horizontal", 1);
    public static readonly KeyCodeBundle Fire = new KeyCodeBundle(new KeyCode[] { KeyCode.Z, KeyCode.JoystickButton0 });
    public static readonly KeyCodeBundle Exit = new KeyCodeBundle(new KeyCode[] { KeyCode.Escape, KeyCode.JoystickButton1 });
}
