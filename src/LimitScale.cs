/*
 * Each frame caps every local scale axis at maxScale, leaving smaller or negative values alone;
 * e.g. a maximum of (1,1,1) turns (2, 0.5, 3) into (1, 0.5, 1).
 */
using UnityEngine;

public class LimitScale : MonoBehaviour {
	public Vector3 maxScale = Vector3.one;

	private void Update() {
		if(transform.localScale.x > maxScale.x) transform.localScale = new Vector3(maxScale.x, transform.localScale.y, transform.localScale.z);
		if(transform.localScale.y > maxScale.y) transform.localScale = new Vector3(transform.localScale.x, maxScale.y, transform.localScale.z);
		if(transform.localScale.z > maxScale.z) transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, maxScale.z); 
	}
}
