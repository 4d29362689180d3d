/*
 * Scales an object in proportion to its distance from the main camera so it keeps the on-screen
 * size it would have at z = 0 under a perspective camera. Start scales once, and Update rescales
 * only when the object's or camera's z has changed since the last check.
 */
using UnityEngine;

public class MaintainPixelPerfectScale : MonoBehaviour {

	private RectTransform rectTransform;
	private Vector3 desiredScale;
	private float desiredDistance;
	private float lastDist;
	private float lastZPos;
	private float lastCameraZPos;

	void Start () {
		ExecuteScaling();
	}
	
	void Update () {
		// The stored z values start at 0, so a camera away from z = 0 triggers a rescale on the
		// first Update.
		if (transform.position.z != lastZPos || Camera.main.transform.position.z != lastCameraZPos){		// If zPos of the gameObject or camera acquire different value...
			ExecuteScaling();											// ...resize again.
			lastZPos = transform.position.z;
			lastCameraZPos = Camera.main.transform.position.z; }
	}

	void ExecuteScaling(){
		rectTransform = GetComponent<RectTransform>();	// If there is no rect transform, we assume we are working with sprites and adapt accordingly.
		// E.g. camera z -10 and object z 5 give a reference distance of 10 and a distance of 15,
		// so scale becomes 1.5; at exactly the reference distance the scale is left as it is.
		if (!rectTransform) {
			/* Store the original size for reference. */
			desiredScale = new Vector3(1, 1, 1);
			/* Store the original distance for reference. */
			desiredDistance = -Camera.main.transform.position.z;
			/* Get the distance from the camera to the object. */
			float dist = transform.position.z - Camera.main.transform.position.z;
			/* If the object isn't at the original distance... */
			if (dist != desiredDistance) {
				/* ...adjust the objects scale accordingly. */
				transform.localScale = desiredScale / desiredDistance * dist;}
		}
		else {
			/* Store the original size for reference. */
			desiredScale = new Vector3(1, 1, 1);
			/* Store the original distance for reference. */
			desiredDistance = -Camera.main.transform.position.z;
			/* Get the distance from the camera to the object. */
			float dist = rectTransform.position.z - Camera.main.transform.position.z;
			/* If the object isn't at the original distance... */
			if (dist != desiredDistance) {
				/* ...adjust the objects scale accordingly. */
				rectTransform.localScale = desiredScale / desiredDistance * dist;}	
		}
	}
}
