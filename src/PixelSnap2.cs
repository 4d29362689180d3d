/*
 * Snaps the world position each late frame, after Update movement, onto a grid of unitsPerPixel on
 * all three axes.
 */
using UnityEngine;

public class PixelSnap2 : MonoBehaviour {

	/* Component Vars */
	public float unitsPerPixel = 0.05f;

	void Start () {
	}

	/* Snaps position every frame to a value corresponding to multiples of unitsPerPixel. */
	void LateUpdate () {
		/* Get the current position of the target. */
		var position = transform.position;

		/* Get the position corresponding to our current position to the nearest pixel. */
		var near = transform.position;

		var xNear = RoundToS (position.x, unitsPerPixel);
		var yNear = RoundToS (position.y, unitsPerPixel);
		// z is snapped too, so depth also lands on a grid multiple.
		var zNear = RoundToS (position.z, unitsPerPixel);

		/* Work out on which axes the original position and the pixel-snapped position differ. */
		var snapToNearX = position.x == xNear ? false : true;   // (Checks if the axis is to be assigned in the first place; if not, it stays false and that axis is left untouched.)
		var snapToNearY = position.y == yNear ? false : true;
		var snapToNearZ = position.z == zNear ? false : true;

		/* Assign the newly moved position to the target. */
		if(snapToNearX) near = new Vector3(xNear, near.y, near.z);
		if(snapToNearY) near = new Vector3(near.x, yNear, near.z);
		if(snapToNearZ) near = new Vector3(near.x, near.y, zNear);

		transform.position = near;
	}

		/// <summary>
		/// Divides by the step, rounds to the nearest integer and multiplies back, e.g. 1.03 with
		/// 0.05 gives 20.6, rounded to 21, so 1.05.
		/// </summary>
		float RoundToS(float f, float s){
		/* Round a float value to an arbitrary multiple. */
		return Mathf.RoundToInt (f / s) * s;}
}
