/*
 * Applies the same distance-proportional scaling once in Start while editing, so objects placed at
 * different depths in the editor show their corrected size.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaintainPixelPerfectScale_EditMode : MonoBehaviour {

	private RectTransform rectTransform;
	private Vector3 desiredScale;
	private float desiredDistance;
	private float lastDist;
	private float lastZPos;
	private float lastCameraZPos;

	void Start () {
		// With no Update, later z changes in the editor are not followed until Start runs again.
		if(Application.isPlaying) return;			// This script is meant to be run on edit-mode. For runtime, the MaintainPixelPerfectScale.cs script is dedicated.
		ExecuteScaling();
	}

	void ExecuteScaling(){
		rectTransform = GetComponent<RectTransform>();	// If there is no rect transform, we assume we are working with sprites and adapt accordingly.
		// Scale is the object-to-camera distance over the camera's distance to z = 0, e.g. camera
		// z -8 and object z 4 give 12/8 = 1.5; a RectTransform's own z is used when present.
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
