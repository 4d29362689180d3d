/*
 * When an object on a layer in layerMask collides with this one, turns that collider's object to
 * face along its Rigidbody2D velocity; the default mask has only bit 10 set.
 */
using UnityEngine;

public class Propel : MonoBehaviour {

	public LayerMask layerMask = (1 << 10);
	
	void Start () {
}

	void OnCollisionEnter2D(Collision2D returnedCollision) {
		// OR-ing in the layer bit leaves the mask unchanged only when that bit was already set.
		if (layerMask == (layerMask | (1 << returnedCollision.gameObject.layer))) {
			Rigidbody2D collidedRigidbody = returnedCollision.collider.GetComponent<Rigidbody2D> (); 
			if (collidedRigidbody){
				float rotationAngle = HelperFunctions.GetAngle(collidedRigidbody.velocity);
				returnedCollision.collider.transform.eulerAngles = new Vector3 (returnedCollision.collider.transform.eulerAngles.x, returnedCollision.collider.transform.eulerAngles.y, rotationAngle); }}}
	}
