using UnityEngine;

/* This script keeps the gameobject stuck to its assigned gameobject target, in any aspect. 
 * It can update its position according to the position changes of the target, its rotation or both,
 * according to the settings given. It can also just move to the target once at a moment 
 * and then stop updating its position. */

public class StickToTarget : MonoBehaviour
{
    public GameObject target;

    /* If the target of this object is not already set, this object will find the target gameobject via its name.
     * This may be necessary for some gameobjects that are instantiated during the execution of the scene. */
    public string targetName = string.Empty;

    /* If true, this object can get stuck onto its target's position. */
    public bool position = true;
    /* Settings to specify the directions on which this objecy should stuck onto its target's position. */
    public bool x = true;
    public bool y = true;
    public bool z = true;

    /* If true, this object can alter its position once to move on the stuck object, and then stops updating its position. */
    public bool moveToTargetFirst = false;



    /* If true, this object can follow its target's rotation. */
    public bool rotation = false;

    /* If true, this object can alter its rotation once to copy the stuck object, and then stops updating its rotation. */
    public bool rotateToTargetFirst = false;

    private Vector3 lastTargetPosition;
    private Vector3 actualTargetPosition;
    private float lastTargetRotation;
    private float actualTargetRotation;

    /* Checks if the target positions are updated, so that nothing happens at the first frame. */
    private bool lastPositionInitialized = false;
    /* Checks if the target rotations are updated, so that nothing happens at the first frame. */
    private bool lastRotationInitialized = false;

    private Vector3 positionOffset = Vector3.zero;

    private Rigidbody2D selfRigidbody;
    
    private float angleOffset;
    

    private void Start()
    {
        if(!target && targetName.Length > 0)
        {
            target = GameObject.Find(targetName);
        }

        /* If the object starts with "Move to target" enabled... */
        if (moveToTargetFirst)
        {
            /* Move to the target once. */
            MoveToTarget();
        }

        if (rotateToTargetFirst && target)
        {
            transform.localEulerAngles = new Vector3(
                transform.localEulerAngles.x,
                transform.localEulerAngles.y,
                target.transform.localEulerAngles.z);
        }
        
        if(target)
        {
            Vector3 tempVector = Vector3.zero;

            if (x)
            {
                tempVector = new Vector3(target.transform.position.x, tempVector.y, tempVector.z);
            }
            if (y)
            {
                tempVector = new Vector3(tempVector.x, target.transform.position.y, tempVector.z);
            }
            if (z)
            {
                tempVector = new Vector3(tempVector.x, tempVector.y, target.transform.position.z);
            }

            /* Initial positions of the target. */
            lastTargetPosition = tempVector;

            /* Initial rotation of the target. */
            lastTargetRotation = target.transform.localEulerAngles.z;
        }

        selfRigidbody = GetComponent<Rigidbody2D>();
    }

    private void LateUpdate()
    {
        /* If the target is supplied... */
        if (target)
        {
            /* If the object can stuck onto the target's position... */
            if (position)
            {
                // If the target position was not initialized until now...
                if (!lastPositionInitialized)
                {
                    Vector3 tempVector = Vector3.zero;

                    if (x)
                    {
                        tempVector = new Vector3(target.transform.position.x, tempVector.y, tempVector.z);
                    }
                    if (y)
                    {
                        tempVector = new Vector3(tempVector.x, target.transform.position.y, tempVector.z);
                    }
                    if (z)
                    {
                        tempVector = new Vector3(tempVector.x, tempVector.y, target.transform.position.z);
                    }

                    /* Initial positions of the target. */
                    lastTargetPosition = tempVector;
                    
                    lastPositionInitialized = true;
                }
                
                /* Position of the target in the current frame is being retrieved. */
                actualTargetPosition = Vector3.zero;

                /* Check the supplied settings and adjust the x, y and z accordingly. */
                if (x)
                {
                    actualTargetPosition = new Vector3(target.transform.position.x, actualTargetPosition.y, actualTargetPosition.z);
                }
                if (y)
                {
                    actualTargetPosition = new Vector3(actualTargetPosition.x, target.transform.position.y, actualTargetPosition.z);
                }
                if (z)
                {
                    actualTargetPosition = new Vector3(actualTargetPosition.x, actualTargetPosition.y, target.transform.position.z);
                }

                /* Calculate the changes in the position of the target. */
                positionOffset = (actualTargetPosition - lastTargetPosition);

                /* Apply the change in the target's position to this object. */
                transform.position += positionOffset;
                
                /* Save the target position for later reference. */
                lastTargetPosition = actualTargetPosition;
            }

            /* If the object can stuck onto the target's rotation... */
            if (rotation)
            {
                // If the target rotation was not initialized until now...
                if (!lastRotationInitialized)
                {
                    /* Initial rotation of the target. */
                    lastTargetRotation = target.transform.localEulerAngles.z;
                    
                    lastRotationInitialized = true;
                }

                /* Current rotation of the target. */
                actualTargetRotation = target.transform.localEulerAngles.z;
                
                /* Offset between the initial rotation and the final rotation. */
                angleOffset = actualTargetRotation - lastTargetRotation;

                /* Apply the rotation change of the target. */
                transform.RotateAround(target.transform.position, transform.forward, angleOffset);

                /* Save the target rotation for later reference. */
                lastTargetRotation = actualTargetRotation;
            }
        }
    }

    /* Updates the target of the gameobject. */
    public void SetTarget(GameObject requestedTarget)
    {
        target = requestedTarget;

        lastTargetPosition = new Vector3(x ? target.transform.position.x : 0, y ? target.transform.position.y : 0, z ? target.transform.position.z : 0);
        lastTargetRotation = target.transform.localEulerAngles.z;

        lastPositionInitialized = true;
        lastRotationInitialized = true;
    }

    /* Moves the gameobject immdediately onto the target once. */
    public void MoveToTarget()
    {
        if (target)
        {

            Vector3 tempVector = transform.position;

            /* Check the supplied settings and adjust the x, y and z accordingly. */
            if (x)
            {
                tempVector = new Vector3(target.transform.position.x, tempVector.y, tempVector.z);
            }
            if (y)
            {
                tempVector = new Vector3(tempVector.x, target.transform.position.y, tempVector.z);
            }
            if (z)
            {
                tempVector = new Vector3(tempVector.x, tempVector.y, target.transform.position.z);
            }

            transform.position = tempVector;
        }
    }
}
