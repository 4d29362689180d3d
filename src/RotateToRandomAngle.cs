/*
 * Turns an object about its z axis by a random angle drawn between the minimum and maximum. The
 * turn is either tweened or applied at once. It runs on Start unless onStart is cleared, and
 * callers can also trigger it, optionally giving their own duration.
 */
using UnityEngine;
using DG.Tweening;

public class RotateToRandomAngle : MonoBehaviour {

    [Space(10f)]
    public float minRotationAngle;
    public float maxRotationAngle;
    [Space(10f)]
    public float rotation_duration;
    public Ease rotation_easeType;
    public AnimationCurve rotation_animationCurve;
    public RotateMode rotation_mode;
    public bool onStart = true;

    // ----------------------

    void Start ()
    {
	    if(onStart)
            ExecuteRotation();
	}

    public void ExecuteRotation()
    {
        // The float overload of Random.Range, so any value between the two bounds can come out,
        // not only whole degrees.
        float randomRotationAngle = Random.Range(minRotationAngle, maxRotationAngle);

        if (rotation_duration != 0f)
        {
            // Ease.Unset selects the custom animation curve; any other ease type is used directly.
            if (rotation_easeType == Ease.Unset)
                transform.DORotate(new Vector3(0f, 0f, randomRotationAngle), rotation_duration, rotation_mode).SetEase(rotation_animationCurve).SetRelative();
            else
                transform.DORotate(new Vector3(0f, 0f, randomRotationAngle), rotation_duration, rotation_mode).SetEase(rotation_easeType).SetRelative();
        }
        else
        {
            // With zero duration, the angle is written as the absolute z rotation, while the
            // tweened path adds it to the current rotation. A range of 10 to 20 therefore means a
            // z of 10 to 20 here, but a turn of 10 to 20 degrees there.
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, randomRotationAngle);
        }
    }

    public void ExecuteRotation(float requestedRotationDuration)
    {
        float randomRotationAngle = Random.Range(minRotationAngle, maxRotationAngle);

        // The caller's duration takes the place of rotation_duration, including the zero check
        // that picks the instant path.
        if (requestedRotationDuration != 0f)
        {
            if (rotation_easeType == Ease.Unset)
                transform.DORotate(new Vector3(0f, 0f, randomRotationAngle), requestedRotationDuration, rotation_mode).SetEase(rotation_animationCurve).SetRelative();
            else
                transform.DORotate(new Vector3(0f, 0f, randomRotationAngle), requestedRotationDuration, rotation_mode).SetEase(rotation_easeType).SetRelative();
        }
        else
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, randomRotationAngle);
        }
    }
}
