/*
 * Turns this object's z rotation toward a target, found by name when no reference is given, by at
 * most angularSpeed degrees a second, the shorter way round.
 */
using UnityEngine;

public class RotateTowards : MonoBehaviour
{
    public GameObject target;
    public string targetName;
    public float angularSpeed = 90f;

    void Start()
    {
        if (!target)
        {
            target = GameObject.Find(targetName);
        }
    }

    void Update()
    {
        if (target)
        {
            float targetAngle = HelperFunctions.GetAngle(target.transform.position - transform.position);
            float angle = Mathf.MoveTowardsAngle(transform.eulerAngles.z, targetAngle, angularSpeed * Time.deltaTime);
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, angle);
        }
    }
}
