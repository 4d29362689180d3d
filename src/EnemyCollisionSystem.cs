/*
 * Handles this enemy touching the player and this enemy taking damage. A trigger or collision with
 * an object tagged "Player" sends contactDamage to the player's PlayerCollisionSystem.Hit, then
 * blocks further contacts for 0.5 s. Hit reduces incoming damage by resistance and applies it to
 * EnemyHealthSystem. It also starts a flash that Update draws every frame, until
 * SetIsFlashingToFalse runs after flashDuration; Update then restores the sprites once.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyCollisionSystem : MonoBehaviour
{
    [Header ("Achievement Settings")]
    public string achievementsManager_onPlayerHit_message; //Function to be called when hitting player.
    private GameObject achievementsManager_GO;
    private AchievementsManager achievementsManager;

    /// <summary>
    /// True during the window after a counted contact. Both contact handlers check it, so one touch
    /// raising several events, or repeated touches within aircraftInvincibilityTime, deals damage
    /// once.
    /// </summary>
    bool aircraftHit;
    /// <summary>
    /// isFlashing is set by Hit and cleared by SetIsFlashingToFalse. resetColor records that Update
    /// has already put the sprites back, so the reset happens once per flash instead of every
    /// frame.
    /// </summary>
    bool isFlashing;
    bool resetColor;
    public float flashDuration;
    float aircraftInvincibilityTime = 0.5f;    
    GameObject player;
    SpriteFlash spriteFlash;
    public List<SpriteFlash> extra_spriteFlashes = new List<SpriteFlash>();
    EnemyIdentity enemyIdentity;
    EnemyHealthSystem enemyHealthSystem;
    PlayerCollisionSystem playerCollisionSystem;
    public string collisionSoundGroupName;

    public float fatalImpact_scale = 0.45f;
    /// <summary>
    /// Fraction of incoming damage removed in Hit: 0.25 turns 40 into 30. A value of 1 or more
    /// leaves nothing positive, so the hit is dropped.
    /// </summary>
    public float resistance;
    public bool immuneToBullets;

    private void Start()
    {
        // The player is found by the object name "Aircraft". If none exists, playerCollisionSystem
        // stays null and CollideWithAircraft deals no damage.
        player = GameObject.Find("Aircraft");
        spriteFlash = GetComponent<SpriteFlash>();

        enemyIdentity = GetComponent<EnemyIdentity>();
        enemyHealthSystem = GetComponent<EnemyHealthSystem>();

        if (player)
        {
            playerCollisionSystem = player.GetComponent<PlayerCollisionSystem>();
        }

        // Optional: without this object, no achievement message is sent.
        achievementsManager_GO = GameObject.Find("AchievementsManager");
        if (achievementsManager_GO)
        {
            achievementsManager = achievementsManager_GO.GetComponent<AchievementsManager>();
        }
    }

    void OnTriggerEnter2D(Collider2D returnedCollider)
    {
        // Once a hit counts, contact is locked and ResetAircraftHit is scheduled to reopen it.
        if(aircraftHit == false && returnedCollider.tag == "Player")
        {
            CollideWithAircraft();

            aircraftHit = true;
            Invoke("ResetAircraftHit", aircraftInvincibilityTime);
        }
    }

    void OnCollisionEnter2D(Collision2D returnedCollision)
    {
        if (aircraftHit == false && returnedCollision.collider.tag == "Player")
        {
            CollideWithAircraft();

            aircraftHit = true;
            Invoke("ResetAircraftHit", aircraftInvincibilityTime);
        }
    }

    private void Update()
    {
        // Without a SpriteFlash on this object, the extra SpriteFlash components are not flashed
        // either.
        if(isFlashing && spriteFlash)
        {
            spriteFlash.FlashByAmount(1.0f); //On being flashed flashAmount goes from 1 to 0 over time.

            //This will help to flash multiple (no.of different objects) sprites renderer and materials.
            for (int i = 0; i < extra_spriteFlashes.Count; i++)
            {
                extra_spriteFlashes[i].FlashByAmount(1.0f);
            }
        }

        // Runs on the first frame after a flash ends. Setting resetColor skips this on later
        // frames until the next flash clears it.
        if (!isFlashing && resetColor == false && spriteFlash)
        {
            spriteFlash.FlashByAmount(0.0f);

            //This will help to return to their original (no.of different objects) sprites renderer and materials.
            for (int i = 0; i < extra_spriteFlashes.Count; i++)
            {
                extra_spriteFlashes[i].FlashByAmount(0.0f);
            }

            resetColor = true;
        }
    }

    void CollideWithAircraft()
    {
        // Damage needs an EnemyIdentity with positive contactDamage and a found player collision
        // system. The achievement message is sent only in that case.
        if(enemyIdentity && enemyIdentity.contactDamage > 0 && playerCollisionSystem != null)
        {
            playerCollisionSystem.Hit(enemyIdentity.contactDamage, gameObject, collisionSoundGroupName);

            if (achievementsManager_onPlayerHit_message != string.Empty && achievementsManager)
            {
                // SendMessage calls the method of that name on the achievements manager's object
                // and passes this enemy as the argument.
                achievementsManager.SendMessage(achievementsManager_onPlayerHit_message, gameObject);
            }
        }
    }

    public void Hit(float damage, bool byAircraft)
    {
        // An immune enemy gets neither damage nor a flash.
        if (immuneToBullets == false)
        {
            damage *= (1.0f - resistance);

            if (damage > 0.0f)
            {
                if (enemyHealthSystem)
                {
                    // Without an EnemyHealthSystem the hit is ignored, with no flash.
                    enemyHealthSystem.AlterHealth(-damage, byAircraft);

                    isFlashing = true;
                    // Cancelling the pending reset restarts the flash timer: with flashDuration
                    // 0.2, hits at 0 and 0.15 keep the flash on until 0.35.
                    CancelInvoke("SetIsFlashingToFalse");
                    Invoke("SetIsFlashingToFalse", flashDuration);
                    
                    isFlashing = true;
                }                
            }
        }
    }

    /// <summary>
    /// Public so it can be invoked by name. Clearing resetColor lets Update restore the sprites on
    /// its next frame.
    /// </summary>
    public void SetIsFlashingToFalse()
    {
        isFlashing = false;
        resetColor = false;
    }

    void ResetAircraftHit()
    {
        aircraftHit = false;
    }
}
