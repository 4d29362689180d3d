/*
 * Every physics step, rescales the Rigidbody2D's velocity to exactly requestedSpeed in its current
 * direction; a zero velocity stays zero.
 */
using UnityEngine;

public class LockSpeed : MonoBehaviour {

	/* Class Instances */
	private Rigidbody2D selfRigidbody;

	/* Component Vars */
	public float requestedSpeed = 10.0f;

	private void Start () {
		selfRigidbody = GetComponent<Rigidbody2D> (); }
	
	void FixedUpdate () {
		selfRigidbody.velocity = selfRigidbody.velocity.normalized * requestedSpeed; }
}
