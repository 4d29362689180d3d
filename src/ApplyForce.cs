/*
 * Pushes the assigned Rigidbody2D with AddForce in force_mode, either with force_defaultVector,
 * optionally once in Start, or with a vector passed to Launch.
 */
using UnityEngine;

public class ApplyForce : MonoBehaviour {

    public bool onStart = false;

    public Vector2 force_defaultVector;
    public ForceMode2D force_mode;
    public Rigidbody2D targetRigidbody;

    // -------------------------------------------------- //

    void Start () {
		
        if (onStart) {

            Launch ();

        }

	}
	
    public void Launch() {

        targetRigidbody.AddForce (force_defaultVector, force_mode);

    }

    public void Launch(Vector2 force_vector) {

        targetRigidbody.AddForce (force_vector, force_mode);

    }

}
