/*
 * Moves the object each frame along an ellipse around center in its parent's space, radiusA on x
 * and radiusB on y, advancing the angle by speed per second; the angle plus both offsets goes
 * through HelperFunctions.DegToRad before Mathf.Cos and Mathf.Sin.
 */
using UnityEngine;

public class EllipticalMovement : MonoBehaviour {

	/* Component Vars */
	public Vector3 center = new Vector3(0.0f, 1.0f, 0.0f);
	public float radiusA = 5.0f;
	public float radiusB = 10.0f;
	public float speed = 1.0f;

	private float angle;
	public float angle_offset_1;
	public float angle_offset_2;	// To affect the offset from other scripts.

	private void Update() {
		angle += speed * Time.deltaTime;

		float x = radiusA * Mathf.Cos( HelperFunctions.DegToRad( angle + angle_offset_1 + angle_offset_2));
		float y = radiusB * Mathf.Sin( HelperFunctions.DegToRad( angle + angle_offset_1 + angle_offset_2));
		transform.localPosition = this.center + new Vector3(x, y, 0.0f); }

}
