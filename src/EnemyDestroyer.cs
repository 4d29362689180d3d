/*
 * Runs an enemy's death sequence: optional timed mini explosions, then explosion prefabs, shake,
 * screen effects, time freeze, damage to a nearby player, sound, ripple, score and achievement
 * messages, and finally removal of the object. DestroySelf and DestroySelfWithMiniExplosions copy
 * their requested flags into fields, because the later stages run through Invoke by method name
 * and take no arguments. The mini path disables the collider and emits timed score, then
 * LaunchMiniExplosion reschedules itself until the count is reached and hands over to
 * DestroySelfWithSomeEffects. Scene lookups happen in Start, and the effect stages depend on them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Events;

public class EnemyDestroyer : MonoBehaviour
{
    // Usage: activate given amount of mini-explosions before the real destruction
    // then disable the target's collider
    // next, the real destruction

    #region Dependencies
    private GameObject aircraft;
    private Shaker camerasShaker;
    private RippleEffect rippleEffect;
    private CameraEffectsTriggerer cameraEffectsTriggerer;
    private TimeFreeze timeFreeze;
    /// <summary>
    /// Static, so all instances share it, and each Start reassigns it by searching the scene.
    /// </summary>
    private static GameObject systems;
    private TemporaryObjectsCreator temporaryObjectsCreator;
    private EnemyIdentity enemyIdentity;
    #endregion


    #region Variables
    /// <summary>
    /// Copied from EnemyIdentity in Start. Without that component these stay false or zero, which
    /// turns off both the player damage and the tripled shake.
    /// </summary>
    private bool harmfulDestruction;
    private float harmfulDestructionRadius;
    private float harmfulDestructionDamage;
    private GameObject explosionPrefab;

    [Header("Effects Settings")]
    [Space(10)]
    public float freezeTime = 0.1f;
    public float shakeTime = 0.25f;
    public float glitchTime = 0.25f;
    public float negativeTime = 0.05f;
    public float grayscaleTime = 0.05f;
    [Space(10)]
    public float shakeIntensity = 0.5f;
    [Range(0, 3)]
    public int shockwaveStrength = 3;
    [Space(10)]
    public List<GameObject> attachedGameObjects = new List<GameObject>();
    /// <summary>
    /// Lists that hold this enemy. On destruction it removes itself from each one so that none
    /// keeps a reference to it.
    /// </summary>
    public List<List<GameObject>> attachedArrays = new List<List<GameObject>>();

    [Header("Explosion Settings")]
    [Space(10)]
    public string explosionPrefabName = "EnemyExplosion_1[Prefab]";
    public int explosionsNumber = 3;
    public float explosionsExtent = 3f;
    public string explosionSoundGroupName = "Explosion_1";
    public float explosionSoundGroupVolume = 1f;
    public UnityEngine.Events.UnityEvent onExplosionEvent;
    public Vector2 explosionOffset;

    [Header("Mini Explosions Settings")]
    [Space(10)]
    public bool useMiniExplosionsForStandardDestroy = false;
    [Space(10)]
    public string miniExplosionPrefabName = "EnemyExplosion_1[Prefab]";
    private GameObject miniExplosionPrefab;
    public int miniExplosionsNumber = 3;
    public float miniExplosionsTime = 1f; // in seconds, spread over all mini explosions
    /// <summary>
    /// Pause between the end of the mini explosions and the final destruction stage.
    /// </summary>
    public float explosionDelayAfterMini = 0f;
    public float miniExplosionsExtent = 3f;
    public string miniExplosionSoundGroupName = "Explosion_1";
    /// <summary>
    /// Maps the progress of the mini explosions (launched count divided by total) to the volume of
    /// each one.
    /// </summary>
    public AnimationCurve explosionSoundGroupVolumeOverTime = AnimationCurve.Linear(0f, 1f, 1f, 1f);
    public UnityEvent onMiniExplosionsEvent;
    public UnityEvent onMiniExplosionsFinishEvent;

    [Header("Score Settings")]
    [Space(10)]
    public ScorePointsEmitter scorePointsEmitter;

    [Header("Achievement Settings")]
    [Space(10)]
    public bool achievementsManager_sendMessage_despiteNoScoreEmitted = false;
    public string achievementsManager_onDestruction_message;
    public string achievementsManager_harmfulDestruction_hitPlayer_message;
    private GameObject achievementsManager_GO;
    private AchievementsManager achievementsManager;

    // not instansiate-dependent:
    private bool destructionInvoked;
    // for mini explosions (requested):
    private bool explode;
    private bool useTimeFreeze;
    private bool shake;
    private bool useGlitchEffect;
    private bool useNegativeEffect;
    private bool useGrayscaleEffect;
    private bool emitExplosionSound;
    private bool emitMiniExplosionsSound;
    private bool harmfulDestructionIfAvailable;
    /// <summary>
    /// Starts true because DestroySelfWithMiniExplosions never assigns it, so a direct mini call
    /// still fires onExplosionEvent.
    /// </summary>
    private bool executeExplosionsEvent = true;
    private bool useShockwave;
    private bool emitScore;


    /// <summary>
    /// Counts the mini explosions launched so far. It is never reset, since the sequence ends by
    /// destroying the object.
    /// </summary>
    private int launchedMiniExplosions;
    #endregion
    /// <summary>
    /// Objects named "Systems" and "CamerasShaker" and a main camera must exist, because their
    /// lookups are used unchecked. The aircraft, the ripple camera and AchievementsManager are
    /// optional and are checked before use.
    /// </summary>
    void Start ()
    {
        systems = GameObject.Find("Systems");
        aircraft = GameObject.Find("Aircraft");

        enemyIdentity = GetComponent<EnemyIdentity>();
        if (enemyIdentity)
        {
            harmfulDestruction = enemyIdentity.harmfulDestruction;
            harmfulDestructionRadius = enemyIdentity.harmfulDestructionRadius;
            harmfulDestructionDamage = enemyIdentity.harmfulDestructionDamage;
        }

        temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
        explosionPrefab = Resources.Load(explosionPrefabName) as GameObject;
        miniExplosionPrefab = Resources.Load(miniExplosionPrefabName) as GameObject;

        camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();
        
        if (shockwaveStrength != 0)
        {
            // Example: strength 2 looks for "RippleCamera_2". If that object is missing,
            // rippleEffect stays null and the ripple is skipped.
            GameObject rippleCamera = GameObject.Find("RippleCamera_" + shockwaveStrength);
            if (rippleCamera)
            {
                rippleEffect = rippleCamera.GetComponent<RippleEffect>();
            }
        } 

        cameraEffectsTriggerer = Camera.main.GetComponent<CameraEffectsTriggerer>();
        timeFreeze = systems.GetComponent<TimeFreeze>();

        achievementsManager_GO = GameObject.Find("AchievementsManager");
        if (achievementsManager_GO)
        {
            achievementsManager = achievementsManager_GO.GetComponent<AchievementsManager>();
        }
    }

    // Default DestroySelf method (INITIALLY WITHOUT MINI EXPLOSIONS)
    public void DestroySelf
        (
        bool requested_explode = true,
        bool requested_useTimeFreeze = true,
        bool requested_shake = true,
        bool requested_useGlitchEffect = true,
        bool requested_useNegativeEffect = true,
        bool requested_useGrayscaleEffect = true,
        bool requested_emitExplosionSound = true,
        bool requested_harmfulDestructionIfAvailable = true,
        bool requested_executeExplosionsEvent = true,
        bool requested_useShockwave = true,
        bool requested_emitScore = true
        )
    {
        // Only the first call takes effect, so a later call (for example a second hit in the same
        // frame) is ignored. The mini path returns at once while its explosions continue through
        // Invoke.
        if (!destructionInvoked)
        {
            #region Pass the parameters into member variables
            // Kept in fields because the final stage may run later through Invoke, with no
            // arguments, and it reads them from here.
            explode = requested_explode;
            useTimeFreeze = requested_useTimeFreeze;
            shake = requested_shake;
            useGlitchEffect = requested_useGlitchEffect;
            useNegativeEffect = requested_useNegativeEffect;
            useGrayscaleEffect = requested_useGrayscaleEffect;
            emitExplosionSound = requested_emitExplosionSound;
            harmfulDestructionIfAvailable = requested_harmfulDestructionIfAvailable;
            executeExplosionsEvent = requested_executeExplosionsEvent;
            useShockwave = requested_useShockwave;
            emitScore = requested_emitScore;
            #endregion

            if (useMiniExplosionsForStandardDestroy)
            {
                // The explosion-sound request is passed both as the final sound and as the mini
                // sound. executeExplosionsEvent is not a parameter there, so the value stored
                // above applies.
                DestroySelfWithMiniExplosions(explode, useTimeFreeze, shake, useGlitchEffect, useNegativeEffect, useGrayscaleEffect, emitExplosionSound, emitExplosionSound, harmfulDestructionIfAvailable, useShockwave, emitScore);
            }
            else
            {
                DestroySelfWithSomeEffects();
            }

            destructionInvoked = true;
        }
    }

    // DestroySelf with effects and without Mini Explosions <- used as real destruction
    private void DestroySelfWithSomeEffects()
    {
        // Reads only the stored request fields, so it behaves the same whether it is called
        // directly or invoked after the mini explosions.
        if (explode)
        {
            for (int i = 0; i < explosionsNumber; i++)
            {
                // Each explosion lands at a random point within explosionsExtent of the position
                // plus explosionOffset. For example, extent 3 and offset (0, 1) give centers up to
                // 3 units from a point one unit above the enemy.
                Vector2 flyingExplosionOffset = explosionOffset + explosionsExtent * UnityEngine.Random.insideUnitCircle;
                temporaryObjectsCreator.Create(explosionPrefab, new Vector2(transform.position.x, transform.position.y) + flyingExplosionOffset, 0f, TemporaryObjectsCreator.DestructionMethod.EternalTime);
            }         
        }

        if (useTimeFreeze)
        {
            timeFreeze.FreezeTimeFor(freezeTime);
        }

        if (shake)
        {
            // A harmful destruction shakes three times harder, so intensity 0.5 becomes 1.5 for
            // the same duration.
            if (harmfulDestruction)
            {
                camerasShaker.ShakeOrder(shakeIntensity * 3f, shakeTime);
            }
            else
            {
                camerasShaker.ShakeOrder(shakeIntensity, shakeTime);
            }
        }

        if (useGlitchEffect)
        {
            cameraEffectsTriggerer.UseEffect("Glitch", glitchTime);
        }

        if (useNegativeEffect)
        {
            cameraEffectsTriggerer.UseEffect("Negative", negativeTime);
        }

        if (useGrayscaleEffect)
        {
            cameraEffectsTriggerer.UseEffect("Grayscale", grayscaleTime);
        }

        if (harmfulDestructionIfAvailable)
        {
            #region harmfulDestructionDamage on destruction impact zone
            // The player is hit only when strictly closer than the radius, so with a radius of 0
            // no distance qualifies.
            if (
                harmfulDestruction &&
                aircraft &&
                Vector2.Distance(aircraft.transform.position, transform.position) < harmfulDestructionRadius
            )
            {
                aircraft.GetComponent<PlayerCollisionSystem>().Hit(harmfulDestructionDamage, gameObject);

                // An empty name skips the notification. SendMessage calls the manager's method of
                // that name with this enemy as the argument.
                if (achievementsManager && achievementsManager_harmfulDestruction_hitPlayer_message != string.Empty)
                {
                    achievementsManager.SendMessage(achievementsManager_harmfulDestruction_hitPlayer_message, gameObject);
                }
            }
            #endregion
        }

        for (int i = 0; i < attachedGameObjects.Count; i++) // attached GameObjects cleaner
        {
            Destroy(attachedGameObjects[i]);
        }

        for (int i = 0; i < attachedArrays.Count; i++) // attached arrays cleaner
        {
            // Remove leaves a list unchanged when it does not hold this object.
            attachedArrays[i].Remove(gameObject);
        }

        if (emitExplosionSound && explosionSoundGroupName != string.Empty)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(explosionSoundGroupName, explosionSoundGroupVolume);
        }

        if(executeExplosionsEvent && onExplosionEvent != null)
        {
            onExplosionEvent.Invoke();
        }

        // ripple
        if (shockwaveStrength != 0 && useShockwave && rippleEffect)
        {
            rippleEffect.EmitRipple(transform.position);
        }

        if (emitScore && scorePointsEmitter != null && scorePointsEmitter.gameObject.activeInHierarchy)
        {
            // A zero emitsTimeSpan means the score is granted only here, in full.
            if (scorePointsEmitter.emitsTimeSpan == 0f)
            {
                scorePointsEmitter.EmitScore();
            }

            // Nonzero spans differ by path. Without mini explosions the score is emitted here.
            // With them it was already emitted when the sequence began, so only the multiplier
            // text is shown.
            if (!useMiniExplosionsForStandardDestroy && scorePointsEmitter.emitsTimeSpan != 0f)
            {
                scorePointsEmitter.EmitScore(false); // false = do not emit prefab because of fun effect existence
            }

            // shows the flying message about destroyed multiplier
            if (useMiniExplosionsForStandardDestroy && scorePointsEmitter.emitsTimeSpan != 0f)
            {
                scorePointsEmitter.ShowDestroyedMultiplierText();
            }

            // achievementsManager 1st part:
            if (achievementsManager && scorePointsEmitter.scorePoints != 0)
            {
                // A kill counts only for enemies worth points. An emitter that exists but is
                // inactive triggers neither this part nor the second one.
                achievementsManager.General_EnemyKilled();
                if (achievementsManager_onDestruction_message != string.Empty)
                {
                    achievementsManager.SendMessage(achievementsManager_onDestruction_message, gameObject);
                }
            }
        }

        // achievementsManager 2nd part:
        if (achievementsManager && achievementsManager_sendMessage_despiteNoScoreEmitted && scorePointsEmitter == null)
        {
            // Covers enemies that have no score emitter at all, and only when the flag allows it.
            achievementsManager.General_EnemyKilled();
            if (achievementsManager_onDestruction_message != string.Empty)
            {
                achievementsManager.SendMessage(achievementsManager_onDestruction_message, gameObject);
            }
        }

        // destroy the object at the end
        Destroy(gameObject);
    }

    // custom behaviours
    public void DestroySelfWithoutEffects() // DestroySelf wrappers
    {
        // Arguments follow DestroySelf's parameter order: everything is off except the explosion
        // event, which is the ninth. If useMiniExplosionsForStandardDestroy is set, the mini path
        // still disables the collider, fires its events and keeps its timing, without visuals or
        // sound.
        DestroySelf(false, false, false, false, false, false, false, false, true, false, false);
    }
    public void DestroySelfWithoutEffects_WithScore()
    {
        // Same as above, but the score, the last argument, is on.
        DestroySelf(false, false, false, false, false, false, false, false, true, false, true);
    }
    public void DestroySelfWithoutEffects_NoEvents() // DestroySelf wrappers
    {
        // Also turns off the explosion event. Only removal remains, plus the mini path's own steps
        // when that path is enabled.
        DestroySelf(false, false, false, false, false, false, false, false, false, false, false);
    }
    public void DestroySelfWithoutEffectsDelayed(float delay)
    {
        // The delayed call goes through DestroySelf's guard, so it does nothing if destruction was
        // already requested.
        Invoke("DestroySelfWithoutEffects", delay);
    }
    public void DestroySelfWithAllEffects()
    {
        DestroySelf();
    }
    public void DestroySelfWithAllEffects_NoEvents()
    {
        // Setting these fields to null makes the null checks further on skip both events.
        onMiniExplosionsEvent = null;
        onExplosionEvent = null;
        DestroySelf();
    }

    // mini explosions DestroySelf
    public void DestroySelfWithMiniExplosions
        (
        bool requested_explode = true,
        bool requested_useTimeFreeze = true,
        bool requested_shake = true,
        bool requested_useGlitchEffect = true,
        bool requested_useNegativeEffect = true,
        bool requested_useGrayscaleEffect = true,
        bool requested_emitExplosionSound = true,
        bool requested_emitMiniExplosionsSound = true,
        bool requested_harmfulDestructionIfAvailable = true,
        bool requested_useShockwave = true,
        bool requested_emitScore = true
        )
    {
        #region Pass the parameters into member variables
        explode = requested_explode;
        useTimeFreeze = requested_useTimeFreeze;
        shake = requested_shake;
        useGlitchEffect = requested_useGlitchEffect;
        useNegativeEffect = requested_useNegativeEffect;
        useGrayscaleEffect = requested_useGrayscaleEffect;
        emitExplosionSound = requested_emitExplosionSound;
        emitMiniExplosionsSound = requested_emitMiniExplosionsSound;
        harmfulDestructionIfAvailable = requested_harmfulDestructionIfAvailable;
        useShockwave = requested_useShockwave;
        emitScore = requested_emitScore;
        #endregion

        // set enabled false for Collider2D if exists
        Collider2D collider2D = GetComponent<Collider2D>();
        if(collider2D)
        {
            // Disabled so that the enemy cannot be hit or collide again while its mini explosions
            // play out.
            collider2D.enabled = false;
        }

        if(onMiniExplosionsEvent != null)
        {
            onMiniExplosionsEvent.Invoke();
        }

        // Score with a nonzero emitsTimeSpan is granted here, before the explosions. Zero-span
        // score waits for the final stage.
        if (emitScore && scorePointsEmitter != null && scorePointsEmitter.gameObject.activeInHierarchy)
        {
            scorePointsEmitter.PreventSwitchingToNextMultiplier();

            if (scorePointsEmitter.emitsTimeSpan != 0f)
            {
                scorePointsEmitter.EmitScore();
            }
        }

        // Starts the self-rescheduling chain, and the real destruction happens only when that
        // chain ends.
        LaunchMiniExplosion();
    }

    private void LaunchMiniExplosion()
    {
        // condition: if not reached anough explosions number - Invoke next one - EXHAUSTING
        if(launchedMiniExplosions < miniExplosionsNumber)
        {
            if (explode)
            {
                Vector2 flyingExplosionOffset = explosionOffset + miniExplosionsExtent * UnityEngine.Random.insideUnitCircle;
                temporaryObjectsCreator.Create(miniExplosionPrefab, new Vector2(transform.position.x, transform.position.y) + flyingExplosionOffset, 0f, TemporaryObjectsCreator.DestructionMethod.EternalTime);
            }

            if (emitMiniExplosionsSound && miniExplosionSoundGroupName != string.Empty)
            {
                // For three explosions the progress runs 0, 1/3 and 2/3, so the curve's value at 1
                // is never reached.
                float soundVolume = explosionSoundGroupVolumeOverTime.Evaluate((float)launchedMiniExplosions / (float)miniExplosionsNumber);
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(miniExplosionSoundGroupName, soundVolume);
            }

            // increment the counter
            launchedMiniExplosions++;

            // Invoke again after defined delay
            Invoke("LaunchMiniExplosion", miniExplosionsTime / miniExplosionsNumber);
        }
        else // if number reached - call final DestroySelf method
        {
            onMiniExplosionsFinishEvent.Invoke();
            // The final stage is invoked by name and uses the request fields stored when the
            // sequence started.
            Invoke("DestroySelfWithSomeEffects", explosionDelayAfterMini);
        }
    }
}
