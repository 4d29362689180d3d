/*
 * Spawns a shield pickup on a circle around the camera, steers its drift by its distance from the
 * aircraft, and grants the player's shield on contact. Start places it spawningRadius from the
 * camera in a random direction. Each frame, Update recalculates the GoToTarget drift speed from
 * that distance. When the player touches it while the PlayerShield exists, it disables its world
 * collider, shrinks and fades, enables the shield and destroys itself when the shrink finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ShieldProvider : MonoBehaviour
{
    [Header("Spawn Settings")]
    public float spawningRadius;

    [Header("Velocity Shift Settings")]
    public float distanceFromAircraft_1;
    public float velocityShift_1;

    public float distanceFromAircraft_2;
    public float velocityShift_2;

    [Header("Tween Settings")]
    public float sucking_scaleDestination;
    public float sucking_duration;
    public Ease sucking_easeType;

    [Header("Dependencies")]
    public Collider2D worldCollider;

    public List<SpriteRenderer> attachedSpriteRenderers = new List<SpriteRenderer>();

    GameObject aircraft;
    PlayerShield playerShield;
    Kick kick;
    GoToTarget goToTarget;
    /// <summary>
    /// Guards OnTriggerEnter2D so the shield is enabled only once per pickup.
    /// </summary>
    bool suckingInvoked;
    Tweener suckingMovementTween;

    // Start is called before the first frame update
    void Start()
    {
        aircraft = GameObject.Find("Aircraft");
        if (aircraft)
        {
            // The shield component is looked up only when Aircraft exists; without it playerShield
            // stays null and contact does nothing.
            playerShield = GameObject.Find("Shields").GetComponent<PlayerShield>();
        }

        kick = GetComponent<Kick>();

        goToTarget = GetComponent<GoToTarget>();

        // Normalizing the in-circle sample gives a unit direction, so the pickup sits exactly
        // spawningRadius from the camera; e.g. radius 12 puts it 12 units away.
        Vector3 spawnOffset_randomized = Random.insideUnitCircle.normalized * spawningRadius;
        transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0f) + spawnOffset_randomized;
    }

    void OnTriggerExit2D(Collider2D returnedCollider)
    {
        if (returnedCollider.tag == "Border")
        {
            // After leaving a Border trigger, the world collider is re-enabled one second later.
            Invoke("EnableWorldCollider", 1f);
        }
    }

    void OnTriggerEnter2D(Collider2D returnedCollider)
    {
        if (playerShield != null) //if shield system is operational.
        {
            if (suckingInvoked == false)
            {
                if (returnedCollider.name == "Player_WorldCollider" || returnedCollider.tag == "Player")
                {
                    // Disabling the world collider first keeps the shrinking pickup from colliding
                    // while the tween plays.
                    worldCollider.enabled = false;
                    transform.DOScale(sucking_scaleDestination, sucking_duration).SetEase(sucking_easeType).OnComplete(DestroySelf);

                    for (int i = 0; i < attachedSpriteRenderers.Count; i++)
                    {
                        attachedSpriteRenderers[i].DOFade(0f, sucking_duration).SetEase(sucking_easeType);
                    }

                    playerShield.EnableShield();
                    suckingInvoked = true;
                }
            }
        }
    }

    void Update()
    {
        if (aircraft)
        {
            float distanceFromAircraft_currentFrame = Vector2.Distance(transform.position, aircraft.transform.position);
            // Passes the current distance, the two (distance, shift) points and the larger and
            // smaller shift to HelperFunctions.ImageOf; the result drives GoToTarget's angular
            // drift speed every frame.
            goToTarget.velocityDriftAngularSpeed = HelperFunctions.ImageOf(distanceFromAircraft_currentFrame,
                                                                                                        new Vector2(distanceFromAircraft_1, velocityShift_1),
                                                                                                        new Vector2(distanceFromAircraft_2, velocityShift_2),
                                                                                                        true,
                                                                                                        Mathf.Max(velocityShift_1, velocityShift_2),
                                                                                                        true,
                                                                                                        Mathf.Min(velocityShift_1, velocityShift_2));
        }
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }

    void EnableWorldCollider()
    {
        worldCollider.enabled = true;
    }
}
