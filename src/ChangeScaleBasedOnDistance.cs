/*
 * Each frame sets this object's x and y scale from the distance between the target and the self
 * object. Per axis, it passes HelperFunctions.ImageOf the points (minDistance, scale at min) and
 * (maxDistance, scale at max), along with the larger and smaller of the two scales. The z scale is
 * kept.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChangeScaleBasedOnDistance : MonoBehaviour {
    [Header("Target And Self Settings")]
    public GameObject self;
    public GameObject target;

    [Header("Scale Settings")]
    public Vector2 scaleAtMaxDistance;
    public Vector2 scaleAtMinDistance;

    [Header("Distance Settings")]
    public float maxDistance;
    public float minDistance;

    //helper variables
    float distance;
    float scaleX;
    float scaleY;

    void Start() {
        // Falls back to this object when no self object is assigned.
        if (self == null)
            self = this.gameObject;
    }

    void Update() {
        // Without a target nothing is updated and the last scale stays.
        if (target && self) {
            distance = Vector3.Distance(target.transform.position, self.transform.position);
            scaleX = HelperFunctions.ImageOf(distance, new Vector2(minDistance, scaleAtMinDistance.x), new Vector2(maxDistance, scaleAtMaxDistance.x), true, Mathf.Max(scaleAtMaxDistance.x, scaleAtMinDistance.x), true, Mathf.Min(scaleAtMaxDistance.x, scaleAtMinDistance.x));
            scaleY = HelperFunctions.ImageOf(distance, new Vector2(minDistance, scaleAtMinDistance.y), new Vector2(maxDistance, scaleAtMaxDistance.y), true, Mathf.Max(scaleAtMaxDistance.y, scaleAtMinDistance.y), true, Mathf.Min(scaleAtMaxDistance.y, scaleAtMinDistance.y));
            transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
        }
    }
}
