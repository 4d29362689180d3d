/*
 * Keeps the player's health between 0 and maxHealth, and lets an active shield absorb a whole hit
 * instead. Hits raise a short isHit flag for other code to poll. Health reaching 0 while time runs
 * and the level has not ended triggers SelfDestruct. That plays camera effects, shake, explosion
 * and sound, moves the score display and shows the final score, then destroys attached objects and
 * the player.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class PlayerHealthSystem : MonoBehaviour {
    [Header("Health Settings")]
    public float maxHealth;
    public float health;
    public float durationOfInterpolation;
    bool isHit;

    [Header("Effects Settings")]
    public GameObject explosionPrefab;
    public bool activateInsteadOfInstantiate;
    public float shakeIntensity = 0.25f;
    public float shakeTime = 0.25f;
    [Space(10)]
    public float glitchDuration;
    public float negativeDuration;
    public float grayscaleDuration;
    public List<GameObject> attachedGOs = new List<GameObject>();

    [Header("Audio Settings")]
    public GameObject destructionSoundGroup;

    [Header("Dependencies")]
    public PlayerShield playerShield;
    public LevelStartEndTriggerer levelStartEndTriggerer;
    public GameObject destroyedAircraft_newScoreAccumulatorParent;
    GameObject HUD;
    GameObject systems;
    CameraEffectsTriggerer cameraEffectsTriggerer;
    TemporaryObjectsCreator temporaryObjectsCreator;
    Shaker camerasShaker;
    ScorePointsAccumulator scorePointsAccumulator;

    [Header("Events")]
    public UnityEvent onDestroyedEvent;

    void Start() {
        HUD = GameObject.Find("HUD");
        systems = GameObject.Find("Systems");
        // Objects found by name must exist when Start runs.
        temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
        cameraEffectsTriggerer = Camera.main.GetComponent<CameraEffectsTriggerer>();
        camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();
        scorePointsAccumulator = GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>();

        health = maxHealth;
    }

    void Update() {
        if (health < 0)
            health = 0;

        // Zero health while paused or after the level ends waits here. Destruction happens once
        // time resumes, provided the level has not ended.
        if (health == 0 && Time.timeScale != 0 && !levelStartEndTriggerer.LevelEnded())
            SelfDestruct();
    }

    public void AlterHealth(float healthPoints) {
        // An active shield takes the entire loss: with the shield on, -30 only disables it and
        // health stays unchanged.
        if (healthPoints < 0 && playerShield.shieldActivated)
            playerShield.DisableShield();
        else {
            health = health + healthPoints;
            if (health < 0)
                health = 0;
            if (health > maxHealth)
                health = maxHealth;

            if (healthPoints < 0)
                TriggerIsHit();
        }
    }

    void SelfDestruct() {
        cameraEffectsTriggerer.UseEffect("Glitch", glitchDuration);
        cameraEffectsTriggerer.UseEffect("Negative", negativeDuration);
        cameraEffectsTriggerer.UseEffect("Grayscale", grayscaleDuration);
        camerasShaker.ShakeOrder(shakeIntensity, shakeTime);
        // Either shows an existing explosion object or spawns a copy at the player's position.
        if (activateInsteadOfInstantiate)
            explosionPrefab.SetActive(true);
        else
            temporaryObjectsCreator.Create(explosionPrefab, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
        MasterAudio.PlaySound(destructionSoundGroup.name);
        // Reparented before the player is destroyed so the score display is not removed with it.
        scorePointsAccumulator.gameObject.transform.parent = destroyedAircraft_newScoreAccumulatorParent.transform;
        scorePointsAccumulator.ShowFinalScore();
        for (int i = 0; i < attachedGOs.Count; i++)
            Destroy(attachedGOs[i]);
        onDestroyedEvent.Invoke();
        // Destroyed last, after the event, so listeners still find this object.
        Destroy(gameObject);
    }

    public void TriggerIsHit() {
        isHit = true;
        // Earlier pending resets are not cancelled, so overlapping hits clear the flag 0.2 seconds
        // after the first of them.
        Invoke("DeactivateIsHitMessageHolder", 0.2f);
    }

    void DeactivateIsHitMessageHolder() {
        isHit = false;
    }

    public bool IsHit() {
        return isHit;
    }
}
