/*
 * A marker object tied to a targeter enemy. It becomes the target of the targeter's GoToTarget, is
 * destroyed with the targeter through EnemyDestroyer's attached list, and reports when the
 * targeter enters its trigger. SetTargeter must be called before Start, and SetTargeted before
 * UseStickToTarget or a targeted-relative SetPosition.
 */
using UnityEngine;

public class EnemyTarget : MonoBehaviour {

    #region Variables
    private GameObject targeted;
    private GameObject targeter;
    private EnemyDestroyer targeter_enemyDestroyer;
    private bool usesStickToTarget;

    private bool targeterHasEntered;

    private StickToTarget stickToTarget;
    #endregion

    void Start () {
        name = targeter.name + "_Target";
        targeter.GetComponent<GoToTarget>().target = gameObject;
        stickToTarget = GetComponent<StickToTarget>();

        targeter_enemyDestroyer = targeter.GetComponent<EnemyDestroyer>();
        if (targeter_enemyDestroyer)
        {
            targeter_enemyDestroyer.attachedGameObjects.Add(gameObject);
        }

        transform.parent = GameObject.Find("EnemiesTargetsAccumulator_World").transform;
	}

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject == targeter)
        {
            // Trigger callbacks run before Update, so scripts that read TargeterHasEnteredTarget
            // in Update see true for that one frame before LateUpdate clears it.
            targeterHasEntered = true;
        }
    }

    // used for OnTriggerEnter2D. Need to be one line lasting due to OnTriggerEnter2D not enough time to proccess tagetereadEnemy
    void LateUpdate()
    {
        targeterHasEntered = false;
    }

    public void SetTargeted(GameObject requestedGO)
    {
        targeted = requestedGO;
    }

    public void SetTargeter(GameObject requestedGO)
    {
        targeter = requestedGO;
    }

    public void UseStickToTarget(bool requestedBool)
    {
        if (targeted)
        {
            // Assigns the requested value and branches on it.
            if (usesStickToTarget = requestedBool)
            {
                if (!stickToTarget)
                {
                    stickToTarget = gameObject.AddComponent<StickToTarget>();
                }
                GetComponent<StickToTarget>().SetTarget(targeted);

                transform.parent = GameObject.Find("EnemiesTargetsAccumulator_World").transform;
            }
            else
            {
                if (stickToTarget)
                {
                    Destroy(gameObject.GetComponent<StickToTarget>());
                }

                // Without StickToTarget, the marker follows by being a child of the targeted
                // object's container named after it.
                transform.parent = targeted.transform.Find("EnemiesTargetsAccumulator_" + targeted.name);
            }

            // in both cases reset local scale
            transform.localScale = Vector3.one;
        }
    }

    public void SetPosition(Vector2 requestedPosition, bool localToTargeted = false, bool localToTargeter = false, bool localToWorld = true)
    {
        // Each enabled flag overwrites the earlier result, so with localToWorld at its default
        // true the world position wins, and passing false keeps a relative placement. The relative
        // cases add the current z to the base's z, while the world case sets z to 0.
        if (localToTargeted)
        {
            transform.position = targeted.transform.position + new Vector3(requestedPosition.x, requestedPosition.y, transform.position.z);
        }

        if (localToTargeter)
        {
            transform.position = targeter.transform.position + new Vector3(requestedPosition.x, requestedPosition.y, transform.position.z);
        }

        if (localToWorld)
        {
            transform.position = requestedPosition;
        }

    }

    public bool TargeterHasEnteredTarget()
    {
        return targeterHasEntered;
    }
}
