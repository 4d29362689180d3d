/*
 * Every physics step, scales a Rigidbody2D's velocity down to maxVelocity when faster, keeping its
 * direction; a missing body is skipped.
 */
using UnityEngine;

public class LimitVelocity : MonoBehaviour {

	/* Dependencies */
	private Rigidbody2D selfRigidbody;

	/* Component Vars */
	public float maxVelocity = 100.0f;

	private void Start () {
		selfRigidbody = GetComponent<Rigidbody2D> (); }

	void FixedUpdate () {
		if (selfRigidbody) {
			if (selfRigidbody.velocity.magnitude > maxVelocity) 
				selfRigidbody.velocity = selfRigidbody.velocity.normalized * maxVelocity; }}
}
