/*
 * Drives a two-phase boss fight with DOTween tweens and name-based Invoke timers. Start moves the
 * boss in. Phase 1 then repeats a cycle: rotate the triangle ring, expand it, close it, warn,
 * punch out, retract, and pause a random time. Update watches the phase-1 triangles, and once all
 * are destroyed ActivateLastPhase switches to phase 2. Phase 2 repeats a warn, haste-punch,
 * retract and random-rotation cycle. The shared phase field gates every scheduled step, so timers
 * still pending from an earlier phase do nothing when they fire.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class BossBehavior_4 : MonoBehaviour
{
    //Phase 1
    //Intro Settings
    [Header("Intro Settings")]
    public Vector2 intro_destination;
    public float intro_duration;
    public Ease intro_easeType;
    //yoyo
    [Header("yoyo Movement Settings")]
    public Vector2 yoyoMovement_offset;
    public float yoyoMovement_duration;
    public Ease yoyoMovement_easeType;
    /// <summary>
    /// Only the phase-1 yoyo tween is stored here at first; StartYoyoMovement_phase2 later replaces
    /// it with the phase-2 yoyo, so Kill and timeScale calls act on whichever is current.
    /// </summary>
    Tweener yoyoMovement_tweener;
    //Triangles Rotation Settings
    [Header("Triangles Rotation Settings")]
    public GameObject trianglesRotator;
    public float trianglesRotation_duration;
    public float trianglesRotation_destination;
    public AnimationCurve trianglesRotation_easeCurve_forth;
    public AnimationCurve trianglesRotation_easeCurve_back;
    public RotateMode trianglesRotation_rotateMode;
    public List<GameObject> triangles_phase1 = new List<GameObject>();
    /// <summary>
    /// Index-aligned with triangles_phase1: Start adds one entry per triangle, a null where the
    /// triangle slot is empty, so index i means the same triangle in both lists.
    /// </summary>
    List<Collider2D> trianglesColliders_phase1 = new List<Collider2D>();
    [Space(10)]
    public float trianglesRotation_minDelay = 1f;
    public float trianglesRotation_maxDelay = 2f;
    //Triangles Expansion and Closing Settings
    //Warning
    public GameObject expansionWarningCircle_prefab;
    //Expansion
    [Space(10)]
    public float trianglesExpansionClosing_offset;
    [Space(10)]
    public float trianglesExpansion_duration;
    public Ease trianglesExpansion_easeType;
    [Header("Triangles Expansion And Closing Settings")]
    public float trianglesExpansion_delayAfterRotating = 2f;
    //Closing
    public float trianglesClosing_duration;
    public Ease trianglesClosing_easeType;
    [Space(10)]
    public float trianglesClosing_delay = 1f;
    /// <summary>
    /// Holds the latest forth or back rotation tween, so ActivateLastPhase can kill whichever one
    /// is running.
    /// </summary>
    Tweener trianglesExpansionRotation_tweener;
    //Triangles Punch Settings
    //Warning
    [Header("Triangles Punch Warning Lasers Settings")]
    public GameObject punchWarningCircle_prefab;
    public float trianglesPunch_delayAfterWarning = 1f;
    public List<DOTweenAnimation> punchWarningLasers_phase1 = new List<DOTweenAnimation>();
    //Punch
    [Header("Triangles Punch Settings")]
    public float trianglesPunchOpeningClosing_offset;
    //Opening
    [Space(10)]
    public float trianglesPunchOpening_duration;
    public Ease trianglesPunchOpening_easeType;
    //Closing
    [Space(10)]
    public float trianglesPunchClosing_duration;
    public Ease trianglesPunchClosing_easeType;
    [Header("Phase 2 Settings")]
    public EnemyDestroyer phase1_enemyDestroyer;
    [Header("Phase 2 Intro Settings")]
    public Vector2 intro_phase2_destination;
    public float intro_phase2_duration;
    public Ease intro_phase2_easeType;
    //yoyo
    [Header("Phase 2 yoyo Movement Settings")]
    public Vector2 yoyoMovement_phase2_offset;
    public float yoyoMovement_phase2_duration;
    public Ease yoyoMovement_phase2_easeType;
    Tweener yoyoMovement_phase2_tweener;
    //Haste Punch
    //Warning
    [Header("Triangles Haste Punch Warning Lasers Settings")]
    public GameObject hastePunchWarningCircle_prefab;
    public float trianglesHastePunch_delayAfterWarning = 1f;
    public List<DOTweenAnimation> hastePunchWarningLasers_phase1 = new List<DOTweenAnimation>();
    //Punch
    [Header("Triangles Haste Punch Settings")]
    public float trianglesHastePunch_startDelay = 4f;
    public float trianglesHastePunch_delay = 2;
    [Space(10)]
    public float trianglesHastePunchOpeningClosing_offset;
    //Opening
    [Space(10)]
    public float trianglesHastePunchOpening_duration;
    public Ease trianglesHastePunchOpening_easeType;
    //Closing
    [Space(10)]
    public float trianglesHastePunchClosing_duration;
    public Ease trianglesHastePunchClosing_easeType;
    public List<GameObject> triangles_phase2 = new List<GameObject>();
    [Space(10)]
    public RotateToRandomAngle trianglesRotateToRandomAngle_phase2;
    //End level
    [Header("End Level Settings")]
    public float endLevelDelay = 1.5f;
    //Audio
    [Header("Audio Settings")]
    public string trianglesPunch_soundName;
    public string trianglesPunchWarning_soundName;
    public string trianglesExpansion_soundName;
    public string trianglesExpansionWarning_soundName;
    public RepeatedEvent trianglesExpansionClosing_repeatedEvent;
    public RepeatedEvent trianglesPunchClosing_repeatedEvent;
    [Space(10)]
    public RepeatedEvent trianglesIntro_phase2_repeatedEvent;
    public string trianglesHastePunch_soundName;
    public string trianglesHastePunchWarning_soundName;
    public RepeatedEvent trianglesPunchClosing_phase2_repeatedEvent;

    /// <summary>
    /// Awake looks up these three references by scene object name; only the level delimiter object
    /// is allowed to be missing.
    /// </summary>
    Invincibility playerInvincibility;
    LevelStartEndTriggerer levelStartEndTriggerer;
    TemporaryObjectsCreator temporaryObjectsCreator;
    //sound based on velocity
    public List<SoundBasedOnVelocity> trianglesMovement_phase2_soundBasedOnVelocity = new List<SoundBasedOnVelocity>();

    /// <summary>
    /// Phase-gated methods compare against 1 or 2. ActivateLastPhase sets 2, and OnMiniExplosions
    /// increments it, so pending Invokes from a finished phase return without acting.
    /// </summary>
    int phase = 1;
    /// <summary>
    /// Either 1 or -1, flipped after each back rotation so consecutive forth swings alternate
    /// direction.
    /// </summary>
    float rotationDirection = 1;

    private void Awake()
    {
        playerInvincibility = GameObject.Find("Aircraft").GetComponent<Invincibility>();
        GameObject levelStartEndTriggererObj = GameObject.Find("LevelDelimiters");
        if (levelStartEndTriggererObj)
        {
            levelStartEndTriggerer = levelStartEndTriggererObj.GetComponent<LevelStartEndTriggerer>();
        }
        temporaryObjectsCreator = GameObject.Find("Systems").GetComponent<TemporaryObjectsCreator>();
    }

    private void Start()
    {
        for (int i = 0; i < triangles_phase1.Count; i++)
        {
            if (triangles_phase1[i] != null)
            {
                trianglesColliders_phase1.Add(triangles_phase1[i].GetComponent<Collider2D>());
            }
            else
            {
                trianglesColliders_phase1.Add(null);
            }
        }
        // Absolute move to the intro point. The yoyo and the attack cycle start only once the boss
        // has arrived.
        transform.DOMove(intro_destination, intro_duration).SetEase(intro_easeType).SetRelative(false).OnComplete(StartYoyoMovement);
    }

    void StartYoyoMovement()
    {
        // Relative with infinite yoyo loops, so the boss bobs between its arrival point and
        // arrival point plus offset.
        yoyoMovement_tweener = transform.DOLocalMove(yoyoMovement_offset,
                                 yoyoMovement_duration).SetEase(yoyoMovement_easeType).SetRelative().SetLoops(-1, LoopType.Yoyo);
        RotateTrianglesForth();
        EnableTrianglesCollider_phase1();
    }

    private void Update()
    {
        // Runs only while phase is 1, so ActivateLastPhase fires once; setting phase to 2 stops
        // further checks.
        if (phase == 1)
        {
            bool allTrianglesHaveBeenDestroyed = true;
            for (int i = 0; i < triangles_phase1.Count; i++)
            {
                // Destroyed Unity objects compare equal to null. An empty list leaves the flag
                // true, so the switch would happen on the first frame.
                if (triangles_phase1[i] != null)
                {
                    allTrianglesHaveBeenDestroyed = false;
                    break;
                }
            }

            if (allTrianglesHaveBeenDestroyed)
            {
                ActivateLastPhase();
            }
        }
    }

    #region Rotation
    void RotateTrianglesForth()
    {
        if (phase == 1)
        {
            // Swings to direction * destination, e.g. destination 90 with direction 1 targets z =
            // 90. RotateTrianglesBack runs when this tween completes.
            trianglesExpansionRotation_tweener = trianglesRotator.transform.DORotate(new Vector3(0, 0, rotationDirection * trianglesRotation_destination),
                                               trianglesRotation_duration,
                                               trianglesRotation_rotateMode).SetEase(trianglesRotation_easeCurve_forth).OnComplete(RotateTrianglesBack);

            // Scheduled from when the forth swing starts, not when it ends, so expansion can
            // overlap the rotation if the rotation takes longer than this delay.
            Invoke("ExpandTriangles", trianglesExpansion_delayAfterRotating);
        }
    }

    void EnableTrianglesCollider_phase1()
    {
        if (phase == 1)
        {
            for (int i = 0; i < triangles_phase1.Count; i++)
            {
                if (triangles_phase1[i] != null)
                {
                    // Looks up the collider by the same index as the triangle, relying on the
                    // alignment built in Start.
                    trianglesColliders_phase1[i].enabled = true;
                }
            }
        }
    }

    void RotateTrianglesBack()
    {
        if (phase == 1)
        {
            // Adds a random 0 to 360 degrees on top of the forth target. E.g. direction 1,
            // destination 90 and a roll of 40 targets z = 130; direction then becomes -1, so the
            // next forth swing goes to -90.
            trianglesExpansionRotation_tweener = trianglesRotator.transform.DORotate(new Vector3(0, 0, rotationDirection * trianglesRotation_destination + Random.Range(0f, 360f)),
                                            trianglesRotation_duration,
                                            trianglesRotation_rotateMode).SetEase(trianglesRotation_easeCurve_back);
            rotationDirection *= -1;
        }
    }
    #endregion

    #region Triangles Expansion
    void ExpandTriangles()
    {
        if (phase == 1)
        {
            // Spawns the expansion warning at the boss position, created through the shared
            // temporary-objects system.
            temporaryObjectsCreator.Create(expansionWarningCircle_prefab, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
            for (int i = 0; i < triangles_phase1.Count; i++)
            {
                if (triangles_phase1[i] != null)
                {
                    // A relative local Y move; CloseTriangles applies the negative offset so each
                    // cycle returns the triangles to where they started.
                    triangles_phase1[i].transform.DOLocalMoveY(trianglesExpansionClosing_offset,
                                                 trianglesExpansion_duration).SetEase(trianglesExpansion_easeType).SetRelative();
                }
            }
            float timeScaleDuration = 0;
            // Zero duration drops the yoyo time scale to 0 at once, freezing the bob while the
            // triangles are expanded; CloseTriangles sets it back to 1.
            DOTween.To(() => yoyoMovement_tweener.timeScale, x => yoyoMovement_tweener.timeScale = x, 0, timeScaleDuration).SetEase(Ease.InOutQuad);
            // Waits for the expansion tween to finish plus the extra delay, so the closing move
            // never overlaps the opening one.
            Invoke("CloseTriangles", trianglesExpansion_duration + trianglesClosing_delay);
            #region Audio
            // An empty sound name skips playback, so each sound can be left unset in the
            // Inspector.
            if (trianglesExpansionWarning_soundName != string.Empty)
            {
                MasterAudio.PlaySoundAndForget(trianglesExpansionWarning_soundName);
            }
            if (trianglesExpansion_soundName != string.Empty)
            {
                MasterAudio.PlaySoundAndForget(trianglesExpansion_soundName);
            }
            #endregion
        }
    }

    void CloseTriangles()
    {
        if (phase == 1)
        {
            for (int i = 0; i < triangles_phase1.Count; i++)
            {
                if (triangles_phase1[i] != null)
                {
                    triangles_phase1[i].transform.DOLocalMoveY(-trianglesExpansionClosing_offset,
                                                trianglesClosing_duration).SetEase(trianglesClosing_easeType).SetRelative();
                }
            }

            // The punch warning starts only when the closing move is due to end.
            Invoke("InvokePunchTriangles", trianglesClosing_duration);
            float timeScaleDuration = 0;
            DOTween.To(() => yoyoMovement_tweener.timeScale, x => yoyoMovement_tweener.timeScale = x, 1, timeScaleDuration).SetEase(Ease.InOutQuad);
            #region Audio
            if (trianglesExpansionClosing_repeatedEvent != null)
            {
                trianglesExpansionClosing_repeatedEvent.Trigger();
            }
            #endregion
        }
    }
    #endregion

    #region Punch Triangles
    void InvokePunchTriangles()
    {
        if (phase == 1)
        {
            GameObject punchWarning = temporaryObjectsCreator.Create(punchWarningCircle_prefab, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
            // Parenting to the boss makes the warning follow the boss while it bobs.
            punchWarning.transform.parent = transform;

            Invoke("PunchTriangles", trianglesPunch_delayAfterWarning);
            for (int i = 0; i < punchWarningLasers_phase1.Count; i++)
            {
                if (punchWarningLasers_phase1[i] != null)
                {
                    // Restarts the DOTween animation tagged "ShowLaser" on each warning laser so
                    // it replays every cycle.
                    punchWarningLasers_phase1[i].DORestartById("ShowLaser");
                }
            }

            #region Audio
            if (trianglesPunchWarning_soundName != string.Empty)
            {
                MasterAudio.PlaySoundAndForget(trianglesPunchWarning_soundName);
            }
            #endregion
        }
    }

    void PunchTriangles()
    {
        if (phase == 1)
        {
            for (int i = 0; i < triangles_phase1.Count; i++)
            {
                if (triangles_phase1[i] != null)
                {
                    // Same offset-and-reverse pattern as expansion: PunchTriangles_Close moves by
                    // the negative offset once this opening time has passed.
                    triangles_phase1[i].transform.DOLocalMoveY(trianglesPunchOpeningClosing_offset,
                                                trianglesPunchOpening_duration).SetEase(trianglesPunchOpening_easeType).SetRelative();
                }
            }

            Invoke("PunchTriangles_Close", trianglesPunchOpening_duration);

            #region Audio
            if (trianglesPunch_soundName != string.Empty)
            {
                MasterAudio.PlaySoundAndForget(trianglesPunch_soundName);
            }
            #endregion
        }
    }

    void PunchTriangles_Close()
    {
        if (phase == 1)
        {
            for (int i = 0; i < triangles_phase1.Count; i++)
            {
                if (triangles_phase1[i] != null)
                {
                    triangles_phase1[i].transform.DOLocalMoveY(-trianglesPunchOpeningClosing_offset,
                                                trianglesPunchClosing_duration).SetEase(trianglesPunchClosing_easeType).SetRelative();

                    // Colliders are off while the triangles retract and come back on through
                    // EnableTrianglesCollider_phase1 after the closing duration.
                    trianglesColliders_phase1[i].enabled = false;
                }
            }

            Invoke("EnableTrianglesCollider_phase1", trianglesPunchClosing_duration);
            // Closes the phase-1 loop: the next rotation starts after a random pause between the
            // min and max delays, measured from the start of the retraction.
            Invoke("RotateTrianglesForth", Random.Range(trianglesRotation_minDelay, trianglesRotation_maxDelay));

            #region Audio
            if (trianglesPunchClosing_repeatedEvent != null)
            {
                trianglesPunchClosing_repeatedEvent.Trigger();
            }
            #endregion
        }
    }
    #endregion

    #region Phase Transitioning
    void ActivateLastPhase()
    {
        phase = 2;
        // Destroys the phase-1 enemy object through its EnemyDestroyer before the phase-2 intro
        // move begins.
        phase1_enemyDestroyer.DestroySelf(true, true, true, true, true, true, true, true, true, true, true);
        transform.DOMove(intro_phase2_destination,
                         intro_phase2_duration).SetEase(intro_phase2_easeType).SetRelative(false).OnComplete(StartYoyoMovement_phase2);

        if (trianglesExpansionRotation_tweener != null)
        {
            // Stops any rotation still running and zeroes only the Z angle, keeping X and Y, so
            // phase 2 starts from a neutral ring orientation.
            trianglesExpansionRotation_tweener.Kill();
            trianglesRotator.transform.localEulerAngles = new Vector3(trianglesRotator.transform.localEulerAngles.x, trianglesRotator.transform.localEulerAngles.y, 0);
        }

        // The first haste-punch warning and the first random rotation are both scheduled with the
        // same start delay.
        Invoke("InvokeHastePunchTriangles", trianglesHastePunch_startDelay);
        trianglesRotateToRandomAngle_phase2.ExecuteRotation(trianglesHastePunch_startDelay);
        #region Audio
        if (trianglesIntro_phase2_repeatedEvent != null)
        {
            trianglesIntro_phase2_repeatedEvent.Trigger();
        }
        #endregion
    }

    void StartYoyoMovement_phase2()
    {
        // Kills the phase-1 yoyo before overwriting the field, so the old infinite tween does not
        // keep moving the boss alongside the new one.
        if (yoyoMovement_tweener != null)
        {
            yoyoMovement_tweener.Kill();
        }
        yoyoMovement_tweener = transform.DOLocalMove(yoyoMovement_phase2_offset,
                                 yoyoMovement_phase2_duration).SetEase(yoyoMovement_phase2_easeType).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
    #endregion

    #region Haste Punch Triangles
    void InvokeHastePunchTriangles()
    {
        if (phase == 2)
        {
            GameObject hastePunchWarning = temporaryObjectsCreator.Create(hastePunchWarningCircle_prefab, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
            hastePunchWarning.transform.parent = transform;

            // Phase 2 uses its own prefab, lists and timings but the same warn-then-punch order as
            // phase 1.
            Invoke("HastePunchTriangles", trianglesHastePunch_delayAfterWarning);
            for (int i = 0; i < hastePunchWarningLasers_phase1.Count; i++)
            {
                if (hastePunchWarningLasers_phase1[i] != null)
                {
                    hastePunchWarningLasers_phase1[i].DORestartById("ShowLaser");
                }
            }

            #region Audio
            if (trianglesHastePunchWarning_soundName != string.Empty)
            {
                MasterAudio.PlaySoundAndForget(trianglesHastePunchWarning_soundName);
            }
            #endregion
        }
    }

    void HastePunchTriangles()
    {
        if (phase == 2)
        {
            for (int i = 0; i < triangles_phase2.Count; i++)
            {
                if (triangles_phase2[i] != null)
                {
                    triangles_phase2[i].transform.DOLocalMoveY(trianglesHastePunchOpeningClosing_offset,
                                                trianglesHastePunchOpening_duration).SetEase(trianglesHastePunchOpening_easeType).SetRelative();
                }
            }

            Invoke("HastePunchTriangles_Close", trianglesHastePunchOpening_duration);

            #region Audio
            if (trianglesHastePunch_soundName != string.Empty)
            {
                MasterAudio.PlaySoundAndForget(trianglesHastePunch_soundName);
            }
            #endregion

            // Velocity-based movement sounds stay muted during the punch and are re-enabled when
            // the random rotation starts.
            for (int i = 0; i < trianglesMovement_phase2_soundBasedOnVelocity.Count; i++)
            {
                trianglesMovement_phase2_soundBasedOnVelocity[i].DisableSound();
            }
        }
    }

    /// <summary>
    /// Unlike the other steps, this one has no phase check, so a pending Invoke still retracts the
    /// triangles and reschedules the loop.
    /// </summary>
    void HastePunchTriangles_Close()
    {
        for (int i = 0; i < triangles_phase2.Count; i++)
        {
            if (triangles_phase2[i] != null)
            {
                triangles_phase2[i].transform.DOLocalMoveY(-trianglesHastePunchOpeningClosing_offset,
                                        trianglesHastePunchClosing_duration).SetEase(trianglesHastePunchClosing_easeType).SetRelative();
            }
        }

        // The rotation runs between the end of the retraction and the next warning. E.g. closing
        // 0.5 and delay 2 rotates from 0.5 s, and the next warning comes at 2.5 s.
        Invoke("RotateToRandomAngle_hastePunchCLosingDuration", trianglesHastePunchClosing_duration);
        Invoke("InvokeHastePunchTriangles", trianglesHastePunchClosing_duration + trianglesHastePunch_delay);
        #region Audio
        if (trianglesPunchClosing_phase2_repeatedEvent != null)
        {
            trianglesPunchClosing_phase2_repeatedEvent.Trigger();
        }
        #endregion
    }

    void RotateToRandomAngle_hastePunchCLosingDuration()
    {
        // Passes the haste-punch delay, the same gap that separates this rotation from the next
        // warning.
        trianglesRotateToRandomAngle_phase2.ExecuteRotation(trianglesHastePunch_delay);
        for (int i = 0; i < trianglesMovement_phase2_soundBasedOnVelocity.Count; i++)
        {
            trianglesMovement_phase2_soundBasedOnVelocity[i].EnableSound();
        }
    }
    #endregion

    private void OnDestroy()
    {
        // The triggerer is optional; the level end is requested only if it was found and is
        // enabled when the boss is destroyed.
        if (levelStartEndTriggerer && levelStartEndTriggerer.enabled)
        {
            levelStartEndTriggerer.EndLevelDelayed(endLevelDelay);
        }
    }

    public void OnMiniExplosions()
    {
        // Makes the player permanently invincible and stops the current yoyo. Incrementing phase
        // from 2 to 3 makes all phase-gated steps return without acting, which halts the
        // haste-punch loop.
        playerInvincibility.EnablePermanently();
        yoyoMovement_tweener.Kill();
        phase++;
    }
}
