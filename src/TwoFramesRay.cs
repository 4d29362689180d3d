/*
 * Each physics step sweeps a line or circle from the previous step's position to the current one
 * and stores every hit in the public raycastInfo, so fast objects detect what they passed between
 * frames.
 */
using UnityEngine;
using DG.Tweening;

public class TwoFramesRay : MonoBehaviour {

    Vector2 previousPos, currentPos;

    public bool useCircleCast = false;
    public CircleCollider2D circleCol;

    public LayerMask layerMask;
    public float rayMaxLength = 4f;

    public RaycastHit2D[] raycastInfo;

    // -------------------------------------------------- //

    void Start () {
        
        if (useCircleCast && circleCol == null) {

            circleCol = GetComponent<CircleCollider2D> ();

        }

        currentPos = transform.position;
        raycastInfo = Physics2D.LinecastAll (currentPos, currentPos, layerMask);

        previousPos = transform.position;

    }

    void FixedUpdate () {

        currentPos = transform.position;


        float centerToCenterDistance = Vector2.Distance (previousPos, currentPos);


        // A jump longer than rayMaxLength, such as 5 units against the default 4, gives an empty
        // hit array instead of a cast.
        if (centerToCenterDistance <= rayMaxLength) {

            if (!useCircleCast) {

                raycastInfo = Physics2D.LinecastAll (previousPos, currentPos, layerMask);

            }

            else {

                raycastInfo = Physics2D.CircleCastAll (previousPos, circleCol.radius, currentPos-previousPos, Vector2.Distance (previousPos, currentPos), layerMask);

            }

        }

        else {

            raycastInfo = new RaycastHit2D[0] {};

        }

        // Updated last, so the next step's sweep starts where this one ended.
        previousPos = transform.position;

    }

}
