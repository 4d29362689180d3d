/*
 * Recolours the attached camera's background to the inspector-set colour on request.
 */
using UnityEngine;
public class CameraExtensions : MonoBehaviour {
	Camera camera;
	public Color registeredColor = new Color();
	// Use this for initialization
	void Start () {
		camera = GetComponent<Camera>();
	}
	
	/// <summary>
	/// Requires Start to have run, since camera is only assigned there.
	/// </summary>
	public void SwitchTo_RegisteredColor () {
		camera.backgroundColor = registeredColor;
	}
}
