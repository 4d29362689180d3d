/*
 * Tilts the object away from 90 degrees of local z rotation when horizontal movement stops and
 * resumes in the opposite direction, then tweens it back to 90. FixedUpdate derives velocity from
 * position change, sums horizontal distance, and on such a reversal maps that sum to a lean angle.
 * A delayed CancelValidityOFAccumulatedDistance zeroes the sum if the stop outlasts
 * timeOfAccumulationValidity.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MovementChangeLean : MonoBehaviour {

	/* Class Instances */
	Tweener goingBackTweener;

	/* Component Vars */
	[Header("Lean Settings")]
	public float accumulatedDistance_atFullLeanAngle = 5.0f;
	public float fullLeanAngle = 45.0f;
	public float timeOfAccumulationValidity = 0.2f;
	public int directionSign = 1;

	[Header("Going Back Tween Settings")]
	public float goingBackTween_duration;
	public Ease goingBackTween_easeType;
	public RotateMode goingBackTween_rotateMode;
	private bool incrementAccumulatedDistance = true;

	/* Dependencies */
	private Vector2 velocity;
	Vector2 lastPosition = Vector2.zero;
	Vector2 lastVelocity = Vector2.zero;
	Vector2 velocityBeforeStop = Vector2.zero;

	private bool validityOfAccumulatedDistance_cancelled = false;
	private float accumulatedHorizontalDistance;
	private float leanAngle;

	private void Start () { lastPosition = transform.position; }

    	void FixedUpdate () {
		/* Get our velocity using distance/time. */
		velocity = (new Vector2 (transform.position.x, transform.position.y) - lastPosition) / Time.fixedDeltaTime;

		if (incrementAccumulatedDistance) accumulatedHorizontalDistance += Mathf.Abs(lastPosition.x - transform.position.x);

		/* If velocity.x was at no movement, start a timer that keeps accumulatedDistance valid for a small window. */
		if (lastVelocity.x == 0) {			// Player was idle at the previous frame.
			if (!validityOfAccumulatedDistance_cancelled){
				Invoke ("CancelValidityOFAccumulatedDistance", timeOfAccumulationValidity);
				validityOfAccumulatedDistance_cancelled = true; }

			/* If velocity.x has returned to movement in the opposite direction within the time window, acknowledge the movement change. */
			if (lastVelocity.x != velocity.x && velocityBeforeStop.x*velocity.x<0) {		// Player has changed direction at this frame and it was idle before.
				leanAngle = HelperFunctions.ImageOf(accumulatedHorizontalDistance, new Vector2(0, 0), new Vector2(accumulatedDistance_atFullLeanAngle, fullLeanAngle), true, fullLeanAngle, true, 0);

				// Completing the previous tween first snaps the object to 90 before the new lean
				// is applied.
				if (goingBackTweener != null) goingBackTweener.Kill (true);

				// E.g. leanAngle 30, directionSign 1 and pure leftward motion (normalized x -1)
				// give z 60, which then tweens back to 90.
				transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x, transform.localEulerAngles.y, 90 + directionSign * leanAngle * velocity.normalized.x);
				goingBackTweener = transform.DOLocalRotate(new Vector3 (transform.localEulerAngles.x, transform.localEulerAngles.y, 90), goingBackTween_duration, goingBackTween_rotateMode).SetEase(goingBackTween_easeType);

				accumulatedHorizontalDistance = 0;
			}
		}

		// Any horizontal movement cancels the pending expiry and resumes accumulation.
		if(velocity.x != 0) {
			velocityBeforeStop = velocity;
			CancelInvoke ("CancelValidityOFAccumulatedDistance"); 
			validityOfAccumulatedDistance_cancelled = false;
			incrementAccumulatedDistance = true;
		}

		/* Store this frames positions and velocities before we run FixedUpdate() again. */
		lastPosition = transform.position;
		lastVelocity = velocity;
	}

	private void CancelValidityOFAccumulatedDistance() {
		// Accumulation stays off until x movement resumes.
		accumulatedHorizontalDistance = 0; 
		incrementAccumulatedDistance = false;
	}
}
