/*
 * Changes one component of this object's local position, scale or Euler rotation at a time from a
 * single float, rebuilding the full vector so the other two components stay as they were. It also
 * offers a recursive search for the deepest descendant transform and a call that destroys the
 * first child.
 */
using UnityEngine;

public class TransformExtensions : MonoBehaviour
{
    public TransformExtensions()
    {

    }

    public void SetLocalPosition_x(float requestedPosition_x)
    {
        transform.localPosition = new Vector3(requestedPosition_x, transform.localPosition.y, transform.localPosition.z);
    }

    public void SetLocalPosition_y(float requestedPosition_y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, requestedPosition_y, transform.localPosition.z);
    }

    public void SetLocalPosition_z(float requestedPosition_z)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, requestedPosition_z);
    }

    public void OffsetLocalPosition_x(float requestedOffset_x)
    {
        transform.localPosition = transform.localPosition + new Vector3(requestedOffset_x, 0, 0);
    }

    public void OffsetLocalPosition_y(float requestedOffset_y)
    {
        transform.localPosition = transform.localPosition + new Vector3(0, requestedOffset_y, 0);
    }

    public void OffsetLocalPosition_z(float requestedOffset_z)
    {
        transform.localPosition = transform.localPosition + new Vector3(0, 0, requestedOffset_z);
    }

    public void SetLocalScale_x(float requestedScale_x)
    {
        transform.localScale = new Vector3(requestedScale_x, transform.localScale.y, transform.localScale.z);
    }

    public void SetLocalScale_y(float requestedScale_y)
    {
        transform.localScale = new Vector3(transform.localScale.x, requestedScale_y, transform.localScale.z);
    }

    public void SetLocalScale_z(float requestedScale_z)
    {
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, requestedScale_z);
    }

    /// <summary>
    /// Unity reports localEulerAngles in normalized form (for example -90 reads back as 270), so
    /// the untouched axes are written back as Unity reports them, not as first set.
    /// </summary>
    public void SetLocalRotation_x(float requestedRotation_x)
    {
        transform.localEulerAngles = new Vector3(requestedRotation_x, transform.localEulerAngles.y, transform.localEulerAngles.z);
    }

    public void SetLocalRotation_y(float requestedRotation_y)
    {
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, requestedRotation_y, transform.localEulerAngles.z);
    }

    public void SetLocalRotation_z(float requestedRotation_z)
    {
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, requestedRotation_z);
    }

    public void ResetLocalPosition_ToZero()
    {
        transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Depth-first recursion that returns the descendant lying deepest below t and puts that depth
    /// in level; a transform with no children returns itself with level 0. Because the comparison
    /// is strict, ties keep the first child found. Example: t has child A, A has child B, and t
    /// also has child C; A's call gives B at 1, plus one makes 2, C gives 1, so the result is B
    /// with level 2.
    /// </summary>
    Transform GetDeepestInHierarchy(Transform t, out int level)
    {
        int childCount = t.childCount;
        int maxChildLevel = 0;
        Transform deepestInHierarchy = t;

        for (int i = 0; i < childCount; i++)
        {
            int childLevel;

            Transform childTransform = GetDeepestInHierarchy(t.GetChild(i), out childLevel);
            // The child's level is counted from the child, so one is added to count from t.
            childLevel += 1;

            if (childLevel > maxChildLevel)
            {
                maxChildLevel = childLevel;
                deepestInHierarchy = childTransform;
            }
        }

        level = maxChildLevel;
        return deepestInHierarchy;
    }

    public void DestroyChild()
    {
        // Only the first child goes, and nothing happens when there are none. Destroy completes at
        // the end of the frame, so childCount still includes that child until then.
        if (transform.childCount > 0)
            Destroy(transform.GetChild(0).gameObject);
    }
}
