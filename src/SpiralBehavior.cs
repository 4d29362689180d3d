/*
 * Creates a ring of fragments around the player's position at spawn radius. Each fragment is
 * tweened to offsetFromCenter and back once, then the whole object removes itself once both legs
 * of the tween have had time to finish. The fragments are children of this object, so they go with
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class SpiralBehavior : MonoBehaviour
{
    [Header("Dependencies")]
    GameObject player;
    public float spawnRadius;
    public GameObject spiralFragment_prefab;
    public int fragmentsNumber;
    public float fragmentsMovement_duration;
    public Ease fragmentsMovement_easeType;

    [Header("Spawn Settings")]
    public bool goToPlayerPosition = true;
    List<GameObject> fragments = new List<GameObject>();

    [Header("Fragment Movement Settings")]
    public float offsetFromCenter = 1f;
	
	// ----------------------
	
	void Start ()
    {
        player = GameObject.Find("Aircraft");

        if (goToPlayerPosition && player)
        {
            transform.position = player.transform.position;
        }

        float angle = 0f;
        // Spaces the fragments evenly. With 4 fragments, the step is 90 degrees.
        float deltaAngle = 360f / fragmentsNumber;

        for (int i = 0; i < fragmentsNumber; i++)
        {
            fragments.Add(Instantiate(spiralFragment_prefab));
            fragments[i].transform.parent = transform;
            // The angle grows before it is used, so with 4 fragments they sit at 90, 180, 270 and
            // 360 degrees, not starting at 0.
            angle += deltaAngle;

            // Placed in world space at spawnRadius around this object, then tweened in local space
            // toward offsetFromCenter.
            fragments[i].transform.position = new Vector2(transform.position.x, transform.position.y) + (spawnRadius * HelperFunctions.GetVector(angle));

            fragments[i].transform.DOLocalMove(offsetFromCenter * HelperFunctions.GetVector(angle), fragmentsMovement_duration)
                .SetEase(fragmentsMovement_easeType)
                .SetLoops(2, LoopType.Yoyo);
        }

        Invoke("DestroySelf", 2f * fragmentsMovement_duration);
    }

    void DestroySelf()
    {
        gameObject.GetComponent<EnemyDestroyer>().DestroySelfWithoutEffects();
    }
}
