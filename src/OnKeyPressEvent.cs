/*
 * Each frame, invokes the UnityEvent when the configured key matches the chosen press type: the
 * first frame it goes down, every frame it is held, or the frame it is released.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnKeyPressEvent : MonoBehaviour {

    public KeyCode key;
    public KeyPressType keyPressType = KeyPressType.Down;
    public UnityEvent onKeyPressEvent;

	void Update ()
    {
        if (keyPressType == KeyPressType.Down && Input.GetKeyDown(key))
        {
            onKeyPressEvent.Invoke();
        }
        if (keyPressType == KeyPressType.Stay && Input.GetKey(key))
        {
            onKeyPressEvent.Invoke();
        }
        if (keyPressType == KeyPressType.Up && Input.GetKeyUp(key))
        {
            onKeyPressEvent.Invoke();
        }
    }
}
