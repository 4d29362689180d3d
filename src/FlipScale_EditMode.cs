/*
 * Carries horizontal and vertical flip flags plus private helpers that mirror the object by
 * negating its local x or y scale; applying one twice restores the scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FlipScale_EditMode : MonoBehaviour {

	/* Component Vars */
	public bool flipHorizontal = false;   
	public bool flipVertical = false;	  

	private void FlipHorizontal() {
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(-scale.x, scale.y, scale.z); }

	private void FlipVertical() {
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(scale.x, -scale.y, scale.z); }
}
