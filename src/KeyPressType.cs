/*
 * When OnKeyPressEvent fires: on the frame the key goes down, every frame it is held, or on the
 * frame it is released.
 */
public enum KeyPressType
{
    Down,
    Stay,
    Up
}
