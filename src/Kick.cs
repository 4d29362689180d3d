/*
 * Gives a Rigidbody2D one velocity at a random angle and speed when ExecuteKick is called or the
 * kick flag is set. The angle is a random offset from the angle range added to the direction
 * toward another object, to the object's own z rotation, or to nothing; the speed is random within
 * the imprecision band or derived from the object's scale. Setters let other scripts change the
 * reference object, range and base speed.
 */
using UnityEngine;

public class Kick : MonoBehaviour {

	/* Class Instances */
	private Rigidbody2D selfRigidbody;

	/* Component Vars */
	public bool kick;
	public float impulsiveStartingVelocity;
	public float impulsiveStartingVelocity_imprecision;
	[Space(10.0f)]

	public bool kickBasedOnScale;
	public float scaleOnMinKick = 0.1f;
	public float scaleOnMaxKick = 1.0f;
	[Space(10.0f)]

	public bool relativeToSelfRotation;
	public GameObject rotationRelativeGameObject;
	public string rotationRelativeGameObject_name;
	[Space(10.0f)]

	public float angleRangeMin;
	public float angleRangeMax;
	public bool rotateTowardsAngle;

	/* Script Functions */
	private void Start () {
		selfRigidbody = GetComponent<Rigidbody2D> ();
		// The name lookup runs only when no reference is assigned, a name is given and
		// self-relative mode is off, since an assigned reference takes priority in ExecuteKick.
		if(rotationRelativeGameObject == false && rotationRelativeGameObject_name != string.Empty && !relativeToSelfRotation)
			rotationRelativeGameObject = GameObject.Find (rotationRelativeGameObject_name); }

	private void Update () {
		if (kick) {
			ExecuteKick (); 
			// Clearing the flag makes each setting of it fire exactly one kick.
			kick = false; }}

	public void ExecuteKick() {
		float angle = 0.0f;
		// Atan2 of the reference position minus this position gives the direction toward the
		// reference object.
		if (rotationRelativeGameObject) angle = HelperFunctions.UnifyAngle (Random.Range (angleRangeMin, angleRangeMax) + HelperFunctions.RadToDeg(Mathf.Atan2 (-transform.position.y + rotationRelativeGameObject.transform.position.y, -transform.position.x + rotationRelativeGameObject.transform.position.x)));		// Assuming right-hand coordinates
		else if (relativeToSelfRotation) angle = HelperFunctions.UnifyAngle (Random.Range (angleRangeMin, angleRangeMax) + transform.eulerAngles.z);
		else angle = HelperFunctions.UnifyAngle (Random.Range (angleRangeMin, angleRangeMax));

		float velocity = 0.0f;
		// E.g. a base of 10 with imprecision 2 gives speeds from 8 to 12.
		float velocityMin = impulsiveStartingVelocity - impulsiveStartingVelocity_imprecision;
		float velocityMax = impulsiveStartingVelocity + impulsiveStartingVelocity_imprecision;

		if(!kickBasedOnScale) velocity = Random.Range (velocityMin, velocityMax);
		else {
			// The mean of local x and y scale is mapped through HelperFunctions.ImageOf between
			// (scaleOnMinKick, velocityMin) and (scaleOnMaxKick, velocityMax).
			float meanScale = (transform.localScale.x + transform.localScale.y) / 2.0f;
			velocity = HelperFunctions.ImageOf (meanScale, new Vector2 (scaleOnMinKick, velocityMin), new Vector2 (scaleOnMaxKick, velocityMax), true, velocityMax, true, velocityMin); }

		selfRigidbody.velocity = new Vector2 (Mathf.Cos (HelperFunctions.DegToRad (angle)) * velocity, Mathf.Sin (HelperFunctions.DegToRad (angle)) * velocity);

		// Turns the object to point along the kick direction.
		if (rotateTowardsAngle) transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, angle); }

	public void SetRotationRelativeGO(GameObject requestedGO) {
		rotationRelativeGameObject = requestedGO; }

	public void SetRotationRelativeGO_name(string requestedName) {
		rotationRelativeGameObject_name = requestedName; 
		if (rotationRelativeGameObject_name != string.Empty) rotationRelativeGameObject = GameObject.Find (rotationRelativeGameObject_name); }

	public void SetAngleRangeMin(float requestedAngleRangeMin) {
		angleRangeMin = requestedAngleRangeMin; }

	public void SetAngleRangeMax(float requestedAngleRangeMax) {
		angleRangeMax = requestedAngleRangeMax; }

	public void SetImpulsiveStartingVelocity (float requestedSpeed) {
		impulsiveStartingVelocity = requestedSpeed; }
}
