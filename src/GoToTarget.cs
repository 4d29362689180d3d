/*
 * Steers a Rigidbody2D toward a target by turning its velocity direction a limited number of
 * degrees per second while keeping its speed. Start resolves the target by name when no reference
 * is set and caches the body; LateUpdate then rotates the velocity every frame, and
 * SetVelocityDriftAngularSpeed lets other scripts change the turn rate.
 */
using UnityEngine;

public class GoToTarget : MonoBehaviour {

	/* Class Instances */
	private Rigidbody2D selfRigidbody;

	/* Component Vars */
	public GameObject target;
	public string targetName;
	public float velocityDriftAngularSpeed;

	/* Script Functions */
	void Start () {
		if (!target) target = GameObject.Find (targetName);

		selfRigidbody = GetComponent<Rigidbody2D> (); }

		void LateUpdate () {
			if (target) {
				/* Old velocity */
				float oldVelocityAngle = Mathf.Atan2 (selfRigidbody.velocity.normalized.y, selfRigidbody.velocity.normalized.x) * Mathf.Rad2Deg;

				// Atan2 returns -180 to 180, so adding 360 and taking the remainder maps it into 0
				// to 360, e.g. -90 becomes 270.
				oldVelocityAngle += 360.0f;
				oldVelocityAngle %= 360.0f;

				/* Perfect Angle */
				Vector2 aimDirection = target.transform.position - transform.position;
				float aimAngle = Mathf.Atan2 (aimDirection.y, aimDirection.x) * Mathf.Rad2Deg;

				aimAngle += 360.0f;
				aimAngle %= 360.0f;

				/* Interpolate from old velocity to perfect angle */
				float newVelocityAngle = Mathf.MoveTowardsAngle (oldVelocityAngle, aimAngle, velocityDriftAngularSpeed * Time.deltaTime);
				newVelocityAngle += 360.0f;
				newVelocityAngle %= 360.0f;

				/* New velocity */
				Vector2 newVelocity = selfRigidbody.velocity.magnitude * new Vector2 (Mathf.Cos (newVelocityAngle * Mathf.Deg2Rad), Mathf.Sin (newVelocityAngle * Mathf.Deg2Rad));

				selfRigidbody.velocity = newVelocity;}}

		public void SetVelocityDriftAngularSpeed(float requestedVelocityDriftAngularSpeed){
		velocityDriftAngularSpeed = requestedVelocityDriftAngularSpeed; }
}
