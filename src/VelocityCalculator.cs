/*
 * Estimates velocity in each LateUpdate from the position change over the frame time.
 */
using UnityEngine;
using DG.Tweening;

public class VelocityCalculator : MonoBehaviour {

    public Vector2 velocity;

    Vector2 currentPosition, lastPosition;

    // -------------------------------------------------- //

    void Start () {

        lastPosition = transform.position;

    }

    void LateUpdate () {

        currentPosition = transform.position;
        // Current minus last: moving from (0,0) to (1,0) in 0.02 s gives (50,0).
        velocity = (currentPosition - lastPosition) / Time.deltaTime;
        lastPosition = currentPosition;

    }

}
