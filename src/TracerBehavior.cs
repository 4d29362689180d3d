/*
 * Steers an enemy toward the player once, in a single pass. Start spawns a target object and
 * records which side of the player the enemy started on, horizontally and vertically. When the
 * enemy comes within the vertical trigger distance, Update puts the target on the player's
 * position and turns on GoToTarget. It turns GoToTarget off again once the enemy crosses the
 * player's x or the target's x. If no player exists, the drift never starts.
 */
using UnityEngine;

public class TracerBehavior : MonoBehaviour
{
    [Header("Settings")]
    public float verticalDistanceToTriggerGoToTarget;

    GameObject player;
    GoToTarget goToTarget;
    GameObject target;
    EnemyTarget enemyTarget;

    /// <summary>
    /// Set once the drift starts, so it can never start a second time.
    /// </summary>
    bool velocityDriftEnabled;
    /// <summary>
    /// Starts true, so the crossing checks stay off until the drift begins.
    /// </summary>
    bool velocityDriftDisabled = true;
    bool isInRightSide;
    bool isInTopSide;
	
	// ----------------------
	
	void Start ()
    {
        player = GameObject.Find("Aircraft");
        goToTarget = GetComponent<GoToTarget>();
        target = Instantiate((UnityEngine.Resources.Load("EnemyTarget") as GameObject));
        enemyTarget = target.GetComponent<EnemyTarget>();

        if (player)
        {
            enemyTarget.SetTargeted(player);
        }
        enemyTarget.SetTargeter(gameObject);
        
        enemyTarget.UseStickToTarget(false);

        if (player)
        {
            // Zero difference counts as the right side; the same holds for the top side below.
            // Both sides are fixed at spawn and decide which way a crossing is detected.
            isInRightSide = (transform.position.x - player.transform.position.x >= 0f);
            isInTopSide = (transform.position.y - player.transform.position.y >= 0f);
        }
    }
	
	void Update ()
    {
        if (player)
        {
            if (! velocityDriftEnabled)
            {
                if ((isInTopSide && Mathf.Abs((transform.position - player.transform.position).y) <= verticalDistanceToTriggerGoToTarget) ||
                    (! isInTopSide && Mathf.Abs((player.transform.position - transform.position).y) <= verticalDistanceToTriggerGoToTarget))
                {
                    EnableVelocityDrift();
                    
                    velocityDriftEnabled = true;
                    velocityDriftDisabled = false;
                }
            }

            if (! velocityDriftDisabled)
            {
                // An enemy that started on the left stops drifting once it reaches or passes the
                // player's x, and one that started on the right stops the same way from its side.
                if ((! isInRightSide && transform.position.x >= player.transform.position.x) ||
                    (isInRightSide && transform.position.x <= player.transform.position.x))
                {
                    DisableVelocityDrift();

                    velocityDriftDisabled = true;
                }
            }
        }

        // Also checks against the target, which was placed where the player stood when the drift
        // began, so drift also stops at that point if the player has moved.
        if (!velocityDriftDisabled)
        {
            if ((!isInRightSide && transform.position.x >= target.transform.position.x) ||
                (isInRightSide && transform.position.x <= target.transform.position.x))
            {
                DisableVelocityDrift();

                velocityDriftDisabled = true;
            }
        }
    }

    void EnableVelocityDrift()
    {
        // Puts the target on the player's position at this moment, so the enemy heads to where the
        // player was, not where they move next.
        enemyTarget.SetPosition(player.transform.position, false, false, true);

        goToTarget.enabled = true;
    }

    void DisableVelocityDrift()
    {
        goToTarget.enabled = false;
    }
}
