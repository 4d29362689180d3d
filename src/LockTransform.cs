/*
 * Freezes world position, z rotation and local scale by undoing in LateUpdate any change since the
 * stored values. The reference is captured in Awake, or in OnEnable when onEnable is set, so
 * re-enabling locks the current pose. With independentOfParent, rotation instead cancels the
 * parent's z rotation change each frame, from the parent's z rotation stored at capture.
 */
using UnityEngine;

public class LockTransform : MonoBehaviour {

	/* Component Vars */
	public bool onEnable;
	public bool independentOfParent;
	public bool lockPosition;
	public bool lockRotation;
	public bool lockScale;

	/* Dependencies */
	private Vector3 previousPosition;
	private float previousRotation;
	private Vector3 previousScale;

	private void Awake() {
		if (!onEnable) {
			previousPosition = transform.position;
			previousRotation = (independentOfParent && lockRotation ? transform.parent : transform).eulerAngles.z;
			previousScale = transform.localScale; }}

	private void OnEnable () { 
		if (onEnable) {
		 	previousPosition = transform.position;
			previousRotation = (independentOfParent && lockRotation ? transform.parent : transform).eulerAngles.z;
			previousScale = transform.localScale; }}

	private void LateUpdate () {
		if (independentOfParent) {
			if (lockPosition){
				// Subtracting the difference returns to the stored position, so the stored value
				// stays the same.
				Vector3 difference = transform.position - previousPosition;
				transform.position = transform.position - difference;
				previousPosition = transform.position; }

			if (lockRotation) {
				// Needs a parent; counter-rotates by the parent's change since the last frame,
				// e.g. a parent going from 10 to 30 turns this object by -20.
				float difference = transform.parent.eulerAngles.z - previousRotation;
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z - difference);
				previousRotation = transform.parent.eulerAngles.z; }

			if (lockScale){
				Vector3 difference = transform.localScale - previousScale;
				transform.localScale = transform.localScale - difference;
				previousScale = transform.localScale; }; }
		else {
			if (lockPosition){
				Vector3 difference = transform.position - previousPosition;
				transform.position = transform.position - difference;
				previousPosition = transform.position; }

			if (lockRotation) {
				// E.g. stored 10 and current 30 give a difference of 20, restoring 10.
				float difference = transform.eulerAngles.z - previousRotation;
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z - difference);
				previousRotation = transform.eulerAngles.z; }

			if (lockScale){
				Vector3 difference = transform.localScale - previousScale;
				transform.localScale = transform.localScale - difference;
				previousScale = transform.localScale; }; }

			}
}
