/*
 * Builds a chain of ray objects that bounce between border colliders. Start uses the object's
 * position and z angle for the first segment. Each CreateRay places a ray prefab at the current
 * point and angle, raycasts to the next border hit, and mirrors the angle. It then calls itself
 * again after rayCreation_delay until a raycast misses.
 */
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;

public class RadicalBouncerBehavior : MonoBehaviour
{
    public LayerMask bordersLayerMask;
    RaycastHit2D raycast;
    List<GameObject> rays = new List<GameObject>();
    public float rayCreation_delay = 1f;

    [Space(10f)]
    public GameObject rayPrefab;
    public string raysAccumulatorName;
    GameObject raysAccumulator;

    Vector2 intersectionPosition;
    float intersectionRotation;

    void Start()
    {
        raysAccumulator = GameObject.Find (raysAccumulatorName);
        intersectionPosition = transform.position;
        intersectionRotation = transform.eulerAngles.z;
        CreateRay ();
    }

    void CreateRay ()
    {
        Vector2 raycastOrigin = intersectionPosition;
        // Angles between 90 and 270 point leftward, so the origin moves 1 unit left, otherwise 1
        // unit right; the cast then does not start exactly at the border point just reached.
        if (intersectionRotation > 90f && intersectionRotation < 270f)
        {
            raycastOrigin -= new Vector2 (1f, 0f);
        }
        else
        {
            raycastOrigin += new Vector2 (1f, 0f);
        }
        // Only colliders on bordersLayerMask within 100 units are hit.
        raycast = Physics2D.Raycast (raycastOrigin, HelperFunctions.GetVector (intersectionRotation), 100f, bordersLayerMask);
        GameObject currentRay = Instantiate (rayPrefab);
        rays.Add (currentRay);
        currentRay.transform.parent = raysAccumulator.transform;
        currentRay.transform.position = intersectionPosition;
        currentRay.transform.eulerAngles = new Vector3 (currentRay.transform.eulerAngles.x, currentRay.transform.eulerAngles.y, intersectionRotation);
        intersectionPosition = raycast.point;
        // Subtracting the angle from 180 mirrors it horizontally: 30 becomes 150 before
        // UnifyAngle.
        intersectionRotation = HelperFunctions.UnifyAngle (-intersectionRotation + 180f);
        // A miss ends the chain, after the ray for this segment has already been created.
        if (raycast)
        {
            Invoke ("CreateRay", rayCreation_delay);
        }
    }
}
