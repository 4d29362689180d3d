/*
 * Runs a two-phase boss fight. On start it tweens into place and schedules its rumble sounds. Each
 * frame of phase 1 it checks the gear guns; once none remain, it blows up the shell and, after the
 * shell's mini-explosion time, exposes the core and turns on the core gunner. Destroying the boss
 * asks the level delimiter to end the level. Awake must find the "Aircraft" object and the core's
 * collider before anything else runs.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class BossBehavior_1 : MonoBehaviour
{
    [Header("Parts")]
    public GameObject core;
    public GameObject shell;
    public GameObject coreGunner;
    public List<GameObject> gearGuns = new List<GameObject>();
    public List<GameObject> gearWheels = new List<GameObject>();

    [Header("Intro Settings")]
    public Vector2 intro_destination;
    public float intro_duration;
    public Ease intro_easeType;

    [Header("End Level Settings")]
    public float endLevelDelay = 1.5f;

    [Header("Audio Settings")]
    public string rumbleIdle_soundGroupName;
    PlaySoundResult rumbleIdle_soundState;
    public float rumbleIdle_soundDelay = 2.5f;
    public string rumbleImpact_soundGroupName;
    /// <summary>
    /// One delay per impact sound; the list length also sets the range used to compute each
    /// impact's volume argument.
    /// </summary>
    public List<float> rumblImpacts_delays = new List<float>();

    [Header("Phase 2 Settings")]
    public float transitionHealthPeronetage = 0.5f;

    Invincibility playerInvincibility;
    LevelStartEndTriggerer levelStartEndTriggerer;
    /// <summary>
    /// 1 while gear guns remain, 2 once the shell has been destroyed; Update does nothing in phase
    /// 2.
    /// </summary>
    int phase = 1;
    Collider2D coreCollider;
    /// <summary>
    /// Counts impact sounds already played, so each call to PlayRumbleImpactSound gets its own
    /// position in the sequence.
    /// </summary>
    int rumbleImpactIndex = 0;
		
	// ----------------------
	
	void Awake ()
    {
        coreCollider = core.GetComponent<Collider2D>();
        // The core cannot be hit until ActivateLastPhase re-enables this collider.
        coreCollider.enabled = false;
        playerInvincibility = GameObject.Find("Aircraft").GetComponent<Invincibility>();
        GameObject levelDelimiter = GameObject.Find("LevelDelimiters");
        // The delimiter is optional; without it, the boss dying never ends the level.
        if (levelDelimiter)
        {
            levelStartEndTriggerer = levelDelimiter.GetComponent<LevelStartEndTriggerer>();
        }
    }

    void Start()
    {
        // SetRelative(false) makes intro_destination an absolute world position, not an offset
        // from where the boss spawned.
        transform.DOMove(intro_destination, intro_duration).SetEase(intro_easeType).SetRelative(false);

        Invoke("PlayRumbleIdleSound", rumbleIdle_soundDelay);
        // Each delay schedules one call, so with delays {1, 2, 3} three impacts play, with
        // rumbleImpactIndex 0, 1 and 2.
        for (int i = 0; i < rumblImpacts_delays.Count; i++)
        {
            Invoke("PlayRumbleImpactSound", rumblImpacts_delays[i]);
        }
    }

    void Update()
    {
        if (phase == 1)
        {
            bool allWeaponsDestroyed = true;
            // The loop stops at the first gun that still exists. An empty list counts as all
            // destroyed, so phase 2 starts on the first frame.
            for (int i = 0; i < gearGuns.Count; i++)
            {
                if (gearGuns[i].gameObject != null)
                {
                    allWeaponsDestroyed = false;
                    break;
                }
            }

            if (allWeaponsDestroyed)
            {
                // Setting phase first stops later frames from destroying the shell and scheduling
                // ActivateLastPhase a second time.
                phase = 2;
                EnemyDestroyer enemyDestroyer = shell.GetComponent<EnemyDestroyer>();
                enemyDestroyer.DestroySelfWithMiniExplosions(true, true, true, true, true, true, true, true, true, true, true);
                // The wait matches the shell's mini-explosion time, so the core opens only once
                // the shell's explosions have run their course.
                Invoke("ActivateLastPhase", enemyDestroyer.miniExplosionsTime);
            }
        }
    }

    void ActivateLastPhase()
    {
        coreCollider.enabled = true;
        coreGunner.SetActive(true);
    }

    void OnDestroy()
    {
        // A disabled triggerer is skipped, so the level is not ended through it.
        if (levelStartEndTriggerer && levelStartEndTriggerer.enabled)
        {
            levelStartEndTriggerer.EndLevelDelayed(endLevelDelay);
        }
    }

    public void OnMiniExplosions()
    {
        playerInvincibility.EnablePermanently();
    }

    void PlayRumbleIdleSound()
    {
        rumbleIdle_soundState = MasterAudio.PlaySound(rumbleIdle_soundGroupName);
    }

    void PlayRumbleImpactSound()
    {
        // The value passed as the volume argument comes from the current impact index and the
        // number of delays, so the index must only advance after the sound plays.
        MasterAudio.PlaySound(rumbleImpact_soundGroupName, HelperFunctions.ImageOf(rumbleImpactIndex, new Vector2(0f, 1f), new Vector2(rumblImpacts_delays.Count - 1, 0.25f), true, 1f, true, 0.25f));
        rumbleImpactIndex++;
    }

    public void PlayFinalRumbleSounds()
    {
        // Relies on PlayRumbleIdleSound having already stored the idle sound's result.
        rumbleIdle_soundState.ActingVariation.FadeOutNow();
        MasterAudio.PlaySound(rumbleImpact_soundGroupName, 1f, 2);
    }
}
