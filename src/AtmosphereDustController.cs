using UnityEngine;
using System.Collections.Generic;

/* This script activates the dust instances among the atmosphere and responsible from the resetting of the dust instances
 * when they leave the offsets of the gameobject this script is on. */

using DG.Tweening;

public class AtmosphereDustController : MonoBehaviour
{
    /* Number of the dust instances. */
    public int dustAmount = 10;

    /* Size of the intervals between the angles the dust instance positions are going to be placed into. 
     * Each angle interval will be decreased by the size of "excludedAngle" to make sure there's a space
     * between the reference velocity and the location of the dust instance. */
    public float spawnAngleInterval = 45;

    /* Factors of the spawning processes. */
    [Header("Factors")]
    public float dustSpawningRadius;
    /* Angle of the area around the reference position/velocity on which the dust instances can be spawned. */
    public float excludedAngle = 10;
    /* Amount of the difference the dust instances can spawn away from the supplied spawn radius as a range*/
    public float radiusMaxOffset = 1.5f;


    /* Dust instance prefab. */
    public GameObject dustPrefab;
    /* Parent gameobject for the dust instances. */
    public GameObject dustAccumulator;
    
    /* List of all the dust instances among the atmosphere. */
    private List<DustInstanceController> dustInstances = new List<DustInstanceController>();

    /* The position the instances are going to move relatively. */
    public GameObject referenceVelocityGO;

    private bool initialized = false;


    private void Start()
    {
        for(int i = 0; i < dustAmount; i++)
        {
            dustInstances.Add(Instantiate(dustPrefab).GetComponent<DustInstanceController>());
            dustInstances[i].referenceVelocityGO = referenceVelocityGO;
            dustInstances[i].dustController = this;

            dustInstances[i].transform.parent = dustAccumulator.transform;
            dustInstances[i].transform.position = new Vector2(transform.position.x, transform.position.y) + Random.insideUnitCircle * dustSpawningRadius;
        }
    }

    /* Resets the position of a dust instance according to its reference position/velocity. */
    public void ResetDustPosition(DustInstanceController dustInstanceController)
    {
        /* Get the position of the reference position/velocity onto a Vector2 variable for ease of access. */
        Vector2 dustVelocity = (Vector2)dustInstanceController.referenceVelocity;

        if (dustVelocity.magnitude != 0)
        {
            /* Generate a random position that is going to be on the general direction of the reference position/velocity. */
            /* Randomize an integer to decide on a side to spawn. */
            int whichSide = Random.Range(0, 2);
            if (whichSide == 0)
            {
                whichSide = -1;
            }

            /* Get the angle of the reference velocity to understand where it is located. */
            float controllerAngle = HelperFunctions.RadToDeg(Mathf.Atan2(dustVelocity.y, dustVelocity.x));

            /* Randomize an angle on the selected side. */
            float destinationAngle = HelperFunctions.UnifyAngle(controllerAngle + whichSide * Random.Range(excludedAngle, spawnAngleInterval));

            /* Randomize an offset that is going to be added to the spawn radius so the instances do not spawn on the same circle radius. */
            float currentRadiusOffset = Random.Range(0, radiusMaxOffset);

            /* Move the dust instance to the randomized position. */
            dustInstanceController.transform.position = new Vector2(transform.position.x, transform.position.y) + (dustSpawningRadius - currentRadiusOffset) * 
                new Vector2(Mathf.Cos(HelperFunctions.DegToRad(destinationAngle)), Mathf.Sin(HelperFunctions.DegToRad(destinationAngle)));
        }
    }

    public void FadeInDustInstances(float duration)
    {
        for(int i=0; i<dustAmount; i++)
        {
        }
    }

    public void FadeOutDustInstances(float duration)
    {
        for (int i = 0; i < dustAmount; i++)
        {
        }
    }
}
