/*
 * On the frame the chosen key goes down, shifts the world position by offset and, if
 * logLocalPosition is set, logs the local x and y.
 */
using UnityEngine;

public class IncreasePositionThroughCommand : MonoBehaviour {

	/* Component Vars */
	public Vector3 offset;
	public KeyCode keyCode;
	public bool logLocalPosition;

	void Start () {
	}
	
	void Update () {
		if (Input.GetKeyDown(keyCode)) {
			transform.position = transform.position + offset;
			if(logLocalPosition) Debug.Log(transform.localPosition.x + ", " + transform.localPosition.y); }}
}
