/*
 * Applies damage to the player and plays the hit feedback. Hit ignores damage of zero or less and
 * hits while invincible. Otherwise it lowers health, starts a flash, and spawns a shockwave and an
 * optional ripple. It then branches on the remaining health: a minor hit gives a slash, a short
 * time freeze and camera effects; a fatal one disables the gunners, spawns a fatal slash, freezes
 * longer, hides the pause object and invokes onFatalHit. Both branches shake the cameras, enable
 * invincibility and may play a sound. Update draws the flash until SetIsFlashingToFalse ends it.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlayerCollisionSystem : MonoBehaviour
{
    [Header ("Dependencies")]
    bool isFlashing;
    bool resetColor;
    SpriteFlash spriteFlash;
    public List<SpriteFlash> extra_spriteFlashes = new List<SpriteFlash>();
    
    GameObject systems;
    Referencer referencer;
    TemporaryObjectsCreator temporaryObjectsCreator;
    TimeFreeze timeFreeze;
    PauseGame pauseGame;
    Shaker camerasShaker;
    PlayerHealthSystem playerHealthSystem;
    Invincibility invincibility;
    RippleEffect rippleEffect;
    CameraEffectsTriggerer cameraEffectsTriggerer;

    /// <summary>
    /// Deactivated on the fatal hit.
    /// </summary>
    public GameObject gunners_GO; //Reference to gunners game object, This will be used to disable shooting on player death.

    [Header("Fatal Hit Effects Settings")]
    public float flashDuration;
    public float timeFreezeDuration;
    public float shakeIntensity;
    public float shakeTime;

    public GameObject shockwavePrefab;
    /// <summary>
    /// Selects the ripple camera object "RippleCamera_" plus this number, so 2 uses RippleCamera_2.
    /// A value of 0 turns the ripple off.
    /// </summary>
    [Range(0, 3)]
    public int shockwaveStrength = 3;

    [Space(10)]
    public ExtendedEvent onFatalHit;

    [Header ("Minor Hit Momentary Effects Settings")]
    public float minorHit_timeFreezeDuration = 0.1f;
    public float minorHit_glitchDuration = 0.25f;
    public float minorHit_negativeDuration = 0.05f;
    public float minorHit_grayscaleDuration = 0.05f;

    private void Start()
    {
        spriteFlash = GetComponent<SpriteFlash>();

        // Objects named "Systems", "CamerasShaker" and "PauseGame" must exist, and the main camera
        // must carry a CameraEffectsTriggerer. This object itself needs a SpriteFlash, because
        // Update uses it without a check.
        systems = GameObject.Find("Systems");

        referencer = systems.GetComponent<Referencer>();
        temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
        timeFreeze = systems.GetComponent<TimeFreeze>();

        camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();

        playerHealthSystem = GetComponent<PlayerHealthSystem>();
        invincibility = GetComponent<Invincibility>();

        pauseGame = GameObject.Find("PauseGame").GetComponent<PauseGame>();

        // Camera.main is the enabled camera tagged MainCamera.
        cameraEffectsTriggerer = Camera.main.GetComponent<CameraEffectsTriggerer>();

        if (shockwaveStrength != 0)
        {
            rippleEffect = GameObject.Find("RippleCamera_" + shockwaveStrength.ToString()).GetComponent<RippleEffect>();
        }        
    }

    private void Update()
    {
        if (isFlashing)
        {
            spriteFlash.FlashByAmount(1.0f); //On being flashed flashAmount goes from 1 to 0 over time.

            //This will help to flash multiple (no.of different objects) sprites renderer and materials.
            for(int i = 0; i < extra_spriteFlashes.Count; i++)
            {
                extra_spriteFlashes[i].FlashByAmount(1.0f);
            }                                
        }

        // Runs once after each flash ends, because resetColor is set at the end.
        if(!isFlashing && resetColor == false)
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

    public void Hit(float damage, GameObject hitter, string collisionSoundGroupName = "")
    {
        // The invincible flag is checked here, and invincibility.Enable near the end of Hit
        // switches it on after each counted hit.
        if (damage > 0.0f && invincibility.invincible == false)
        {
            playerHealthSystem.AlterHealth(-damage);

            isFlashing = true;
            // Cancelling first restarts the flash timer on a repeated hit.
            CancelInvoke("SetIsFlashingToFalse");
            Invoke("SetIsFlashingToFalse", flashDuration);

            // Points from the hitter to the player, so the slash is oriented away from the hitter:
            // a hitter at (0,0) and the player at (2,0) give (2,0).
            Vector2 diffVec = transform.position - hitter.transform.position;
            float angle = HelperFunctions.GetAngle(diffVec);

            //Show shockwave effect.
            temporaryObjectsCreator.Create(shockwavePrefab, transform.position, 0.0f, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0.0f, -1, -1);
            if(shockwaveStrength != 0)
            {
                rippleEffect.EmitRipple(transform.position);
            }            

            // Health is read after the damage above, so a hit that brings health to exactly 0
            // takes the fatal branch.
            if (playerHealthSystem.health > 0)
            {
                //Show the slash.
                temporaryObjectsCreator.Create(referencer.slash, transform.position, angle, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0.0f, -1, -1);

                timeFreeze.FreezeTimeFor(minorHit_timeFreezeDuration);

                //Calling effects from camera effect triggerer.
                cameraEffectsTriggerer.UseEffect("Glitch", minorHit_glitchDuration);
                cameraEffectsTriggerer.UseEffect("Negative", minorHit_negativeDuration);
                // Grayscale and negative run for 0.05 s by default, much shorter than the glitch.
                cameraEffectsTriggerer.UseEffect("Grayscale", minorHit_grayscaleDuration);
            }
            else
            {
                //Disabling shooting script on player, so that on player death player will not fire.
                gunners_GO.SetActive(false);

                temporaryObjectsCreator.Create(referencer.fatalSlash, transform.position, angle, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0.0f, -1, -1);

                timeFreeze.FreezeTimeFor(timeFreezeDuration);

                // Deactivates the whole PauseGame object after a fatal hit.
                pauseGame.gameObject.SetActive(false);

                onFatalHit.Invoke();
            }

            camerasShaker.ShakeOrder(shakeIntensity, shakeTime);

            invincibility.Enable();

            // The sound plays only when the caller gives a sound group name.
            if(collisionSoundGroupName != string.Empty)
            {
                MasterAudio.PlaySound(collisionSoundGroupName);
            }
        }
    }

    /// <summary>
    /// Public so Invoke can call it by name. Clearing resetColor lets Update restore the sprites on
    /// its next frame.
    /// </summary>
    public void SetIsFlashingToFalse()
    {
        isFlashing = false;
        resetColor = false;
    }
}
