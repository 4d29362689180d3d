/*
 * Adds gravityForce to this Rigidbody2D every physics step, scaled by the step length: (0,-100) at
 * 0.02 s adds (0,-2).
 */
using UnityEngine;

public class CustomGravity : MonoBehaviour {

    [Header("Force Settings")]
    public Vector2 gravityForce;

    Rigidbody2D selfRigidbody;

    // -------------------------------------------------- //

    void Start () {
		
        selfRigidbody = GetComponent<Rigidbody2D> ();

	}
	
	void FixedUpdate () {

        selfRigidbody.AddForce (gravityForce * Time.deltaTime);
	
	}
}
