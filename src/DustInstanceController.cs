using UnityEngine;

/* This script positions the attached gameobject randomly according to its reference position/velocity
 * and the dust controller it is associated with, and repeats the positioning whenever it leaves its area 
 * of activation. (According to the reference position/sector and tha dust controller it is associated with.) */

public class DustInstanceController : MonoBehaviour
{
    /* Scale of the movement along the reference velocity. */
    public float velocityScale;

    public SetRandomScale_Vect setRandomScale_tail;

    /* Parent system of the dust instance. */
    [HideInInspector]
    public AtmosphereDustController dustController;

    [HideInInspector]
    public Vector3 referenceVelocity;
    [HideInInspector]
    public GameObject referenceVelocityGO;
    Vector3 referenceVelocityGO_lastPosition;


    private void Start()
    {
        referenceVelocityGO_lastPosition = referenceVelocityGO.transform.position;
    }

    private void LateUpdate()
    {
        if (Time.deltaTime > 0 && referenceVelocityGO)
        {
            referenceVelocity = (referenceVelocityGO.transform.position - referenceVelocityGO_lastPosition) / Time.deltaTime;
            referenceVelocityGO_lastPosition = referenceVelocityGO.transform.position;
            
            transform.position += new Vector3(referenceVelocity.x, referenceVelocity.y, 0) * velocityScale * Time.deltaTime;

            /* If this gameobject leaves the activation area... */
            if (Vector2.Distance(transform.position, dustController.gameObject.transform.position) > dustController.dustSpawningRadius)
            {
                /* ...reset its position according to reference the reference position/velocity and its dust controller. */
                dustController.ResetDustPosition(this);

                setRandomScale_tail.SetRandomScale();
            }
        }
    }
}
