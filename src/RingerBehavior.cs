/*
 * Sets up a ringer hazard. The ringer spawns on the player and spreads its fragments outward, then
 * marks a destination on the far side of the world origin with a line and a marker. After a delay
 * it travels there at a fixed speed, waits, then drifts its fragments apart and fades them out.
 * Control is chained through tween completion callbacks and Invoke calls, in the order Start,
 * MoveDelayed, Move, DelayedDisappear, Disappear, DestroySelf. Fragment 0 drives the first step,
 * and the first surviving fragment drives the last.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class RingerBehavior : MonoBehaviour
{
    [Header("Dependencies")]
    GameObject player;
    public float spawnRadius;

    [Header("Getting Near Settings")]
    public float offsetFromCenter;
    public float gettingNear_duration;
    public Ease gettingNear_easeType;
    public string attaching_soundGroupName;

    [Header("Moving Settings")]
    public float moving_radius;
    public float moving_delay;
    /// <summary>
    /// Used with SetSpeedBased, so this is units per second, not a duration.
    /// </summary>
    public float moving_speed;
    public Ease moving_easeType;
    public string moving_soundGroupName;

    [Header("Disappearing Settings")]
    public float disappearing_delay;
    public float disappearing_duration;
    public float disappearing_offset;
    public Ease disappearing_easeType;
    public string detaching_soundGroupName;

    [Header("Movement Line Settings")]
    public GameObject movementLine;
    public GameObject movementDestination;

    [Header("Spawn Settings")]
    public List<GameObject> fragments = new List<GameObject>();
    public bool goToPlayerPosition = true;
    public List<GameObject> GOs_toDeactivate = new List<GameObject>();
    public List<Collider2D> cols_toDeactivate = new List<Collider2D>();

    GameObject enemiesHelperObjects_accumulator;
    /// <summary>
    /// Set in MoveDelayed and read by Move, so Move must not run before MoveDelayed.
    /// </summary>
    Vector3 moving_position;
	
	// ----------------------
	
	void Start()
    {
        player = GameObject.Find("Aircraft");
        enemiesHelperObjects_accumulator = GameObject.Find("EnemiesHelperObjectsAccumulator");

        if (goToPlayerPosition && player)
        {
            transform.position = player.transform.position;
        }

        for (int i = 0; i < fragments.Count; i++)
        {
            // Each fragment moves outward along the direction of its own z rotation, so the
            // fragments' rotations decide the shape they spread into.
            Vector2 toPosition = offsetFromCenter * HelperFunctions.GetVector(fragments[i].transform.localEulerAngles.z);

            // Only fragment 0 gets the completion callback, so MoveDelayed runs once. If the list
            // is empty, the ringer never moves.
            if (i == 0)
                fragments[i].transform.DOLocalMove(toPosition, gettingNear_duration).SetEase(gettingNear_easeType).OnComplete(MoveDelayed);
            else
                fragments[i].transform.DOLocalMove(toPosition, gettingNear_duration).SetEase(gettingNear_easeType);
        }
    }

    void MoveDelayed()
    {
        MasterAudio.PlaySound(attaching_soundGroupName);
        Invoke("Move", moving_delay);

        // The destination is the point opposite the origin at distance moving_radius. At (3, 4)
        // with a radius of 10, it is (-6, -8).
        moving_position = -transform.position.normalized * moving_radius;
        movementLine.SetActive(true);
        // Reparenting the line and the marker keeps them in place while the ringer itself moves.
        movementLine.transform.parent = enemiesHelperObjects_accumulator.transform;
        // The line is stretched to the travel distance. From (3, 4) to (-6, -8), the offset is
        // (-9, -12), so the x scale is 15.
        movementLine.transform.localScale = new Vector3((moving_position - transform.position).magnitude, 1f, 1f);
        float angle = HelperFunctions.GetAngle(-transform.position);
        // The line's angle comes from -position, the direction toward the origin, which is also
        // the direction of travel.
        movementLine.transform.localEulerAngles = new Vector3(movementLine.transform.localEulerAngles.x, movementLine.transform.localEulerAngles.y, angle);
        movementDestination.SetActive(true);
        movementDestination.transform.parent = enemiesHelperObjects_accumulator.transform;
        movementDestination.transform.position = moving_position;
    }

    void Move()
    {
        MasterAudio.PlaySound(moving_soundGroupName);
        transform.DOMove(moving_position, moving_speed).SetSpeedBased(true)
            .SetEase(moving_easeType)
            .OnComplete(DelayedDisappear);
    }

    void DelayedDisappear()
    {
        Invoke("Disappear", disappearing_delay);
    }

    void Disappear()
    {
        bool atLeastOnePieceDetached = false;

        for (int i = 0; i < fragments.Count; i++)
        {
            if (fragments[i])
            {
                atLeastOnePieceDetached = true;

                // SetRelative makes this an offset from where each fragment currently is, along
                // its rotation plus 45 degrees.
                fragments[i].transform.DOLocalMove(disappearing_offset * HelperFunctions.GetVector(fragments[i].transform.localEulerAngles.z + 45f), disappearing_duration)
                    .SetEase(disappearing_easeType)
                    .SetRelative();

                // FindIndex with an implicit bool finds the first fragment that still exists, so
                // exactly one fade triggers DestroySelf. If none exist, nothing here destroys the
                // ringer.
                if (i == fragments.FindIndex(fragment => fragment))
                    fragments[i].GetComponent<SpriteRenderer>().DOFade(0f, disappearing_duration).SetEase(disappearing_easeType).OnComplete(DestroySelf);
                else
                    fragments[i].GetComponent<SpriteRenderer>().DOFade(0f, disappearing_duration).SetEase(disappearing_easeType);
            }
        }

        // The detach sound plays once, and only if at least one fragment was still there to move.
        if (atLeastOnePieceDetached)
            MasterAudio.PlaySound(detaching_soundGroupName);

        for (int i = 0; i < GOs_toDeactivate.Count; i++)
        {
            if (GOs_toDeactivate[i])
                GOs_toDeactivate[i].SetActive(false);
        }

        for (int i = 0; i < cols_toDeactivate.Count; i++)
        {
            if (cols_toDeactivate[i] != null)
                cols_toDeactivate[i].enabled = false;
        }
    }

    void DestroySelf()
    {
        gameObject.GetComponent<EnemyDestroyer>().DestroySelfWithoutEffects();
    }
}
