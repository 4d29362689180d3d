/*
 * Pauses and resumes play by tweening Time.timeScale toward a small target or back to 1 with
 * DOTween. The same call freezes or restores the aircraft found by name, hides or shows the UI
 * camera, fades the audio and, when visuals are wanted, slides bars and text in or out. LateUpdate
 * flips the pause on the Exit bundle or Return, Update can force one resume, and Start can snap
 * straight to a pause with no tween. All tweens use SetUpdate(true), so they run on unscaled time
 * and keep moving while the game is nearly stopped. Each tweener field is shared by the pause and
 * resume paths, which kill the running tween before starting the opposite one.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class PauseGame : MonoBehaviour
{
    [Header("Interpolated Pause")]
    public float pause_timeScaleDestination = 0.001f;
    [Space(10)]
    public bool pauseAtStartup;
    /// <summary>
    /// When set, the first Update calls TogglePause(false). unPausedAtUpdate latches so this
    /// happens only once per component lifetime.
    /// </summary>
    public bool unPauseAtUpdate;
    private bool unPausedAtUpdate;
    public float pauseResume_duration;
    public Ease pause_easeType;
    public Ease resume_easeType;
    /// <summary>
    /// Shared by both branches of TogglePause. It is killed with completion before each new tween,
    /// so the previous tween's OnComplete still fires.
    /// </summary>
    Tweener timeScaleTweener;

    [Header("Pause Bars Tween")]
    public SpriteRenderer pauseBarRight_SP;
    public SpriteRenderer pauseBarLeft_SP;
    [Space(10)]
    public float pauseBarsPauseTween_offsetFromAircraft;
    public float pauseBarsResumeTween_targetPosition;
    public Color pauseBarsPauseTween_color;
    public Color pauseBarsResumeTween_color;
    public float pauseBarsPauseResumeTween_duration;
    public Ease pauseBarsPauseTween_easeType;
    public Ease pauseBarsResumeTween_easeType;
    Tweener pauseBarRight_movementTweener;
    Tweener pauseBarLeft_movementTweener;
    Tweener pauseBarRight_colorTweener;
    Tweener pauseBarLeft_colorTweener;


    /// <summary>
    /// Written as Pausing or Resuming when a time tween starts, and as Paused or Resumed in the
    /// matching completion callback.
    /// </summary>
    enum PauseTweenState
    {
        Resumed,
        Pausing,
        Paused,
        Resuming
    }
    PauseTweenState pauseTweenState;

    [Header("Pause Bars Tween")]
    public VariableTween lofiPalette_pauseVariableTween;
    public VariableTween lofiPalette_resumeVariableTween;

    [Header("Pause Text")]
    public SpriteRenderer pauseText_1;
    public SpriteRenderer pauseText_2;
    [Space(10)]
    public float pauseTextTween_pauseDuration;
    public float pauseTextTween_resumeDuration;
    public Ease pauseTextTween_pauseEaseType;
    public Ease pauseTextTween_resumeEaseType;
    /// <summary>
    /// These three resume targets are captured from pauseText_1 in Start, so they hold the text's
    /// resting state from before any pause.
    /// </summary>
    private float pauseTextTween_resumeOffset;
    public Color pauseTextTween_pauseColor;
    private Color pauseTextTween_resumeColor;
    private float pauseTextTween_resumeScale;
    Tweener pauseTextTween_movementTweener1;
    Tweener pauseTextTween_movementTweener2;
    Tweener pauseTextTween_colorTweener1;
    Tweener pauseTextTween_colorTweener2;
    Tweener pauseTextTween_scaleTweener1;
    Tweener pauseTextTween_scaleTweener2;

    [Header("Events")]
    public UnityEvent pauseEvent_onStart;
    public UnityEvent pauseEvent_onFinish;
    [Space(10)]
    public UnityEvent resumeEvent_onStart;
    public UnityEvent resumeEvent_onFinish;

    [Header("Never Overlap with Screen Edges")]
    public GameObject pauseOverlay_GO;
    /// <summary>
    /// Horizontal distance from centre beyond which the pause overlay is shifted away from the
    /// aircraft; see TogglePause.
    /// </summary>
    public float neverOverlap_distanceIncludedFromCenter = 5;

    [Header("Camera Effects")]
    public CameraEffectsTriggerer cameraEffectsTriggerer;
    public float glitchDuration;

    [Header("Quit Button")]
    public QuitButton quitButton;

    GameObject aircraft;
    Rigidbody2D aircraft_rigidbody;
    MovementModule aircraft_movementModule;
    /// <summary>
    /// Records whether the pause turned the movement module off, so resume re-enables it only in
    /// that case and leaves it off if something else had disabled it.
    /// </summary>
    bool aircraft_movementModuleDeactivated;
    GameObject aircraft_gunners;
    bool aircraft_gunnersDeactivated;
    GameObject UICamera;

    [Header("Audio Fade OUT/IN Settings")]
    public AudioMixerSnapshotTransition audioMixerTransition_fadeOut;
    public AudioMixerSnapshotTransition audioMixerTransition_fadeIn;
    public float audioMixerTransition_fadeOut_duration = 0.3f;
    public float audioMixerTransition_fadeIn_duration = 0.5f;

    [Space(10)]
    public bool takeInput = true;

    /// <summary>
    /// Set at the end of both toggle methods to the requested state, not when the tween finishes.
    /// </summary>
    bool isPaused;

    // Start is called before the first frame update
    void Start()
    {
        aircraft = GameObject.Find("Aircraft");

        if (aircraft)
        {
            aircraft_rigidbody = aircraft.GetComponent<Rigidbody2D>();
            aircraft_movementModule = aircraft.GetComponent<MovementModule>();
            aircraft_gunners = aircraft.transform.Find("Gunners").gameObject;
        }

        UICamera = GameObject.Find("UI Camera");

        // This capture must happen before any TogglePause, because HidePauseText tweens back to
        // these values. The startup pause below uses the undecorated path, so it does not move the
        // text first.
        pauseTextTween_resumeOffset = pauseText_1.transform.position.y;
        pauseTextTween_resumeColor = pauseText_1.color;
        pauseTextTween_resumeScale = pauseText_1.transform.localScale.y;

        if (pauseAtStartup)
        {
            // Snaps Time.timeScale to 0 with no tween. It does not disable the aircraft, camera or
            // audio, and it sets none of the deactivation flags.
            TogglePause_noDecoration(true);
        }
    }



    void Update()
    {
        if (unPauseAtUpdate)
        {
            if (!unPausedAtUpdate)
            {
                // Resumes with visuals, so the bars, text and palette play their resume tweens
                // even if no pause was shown.
                TogglePause(false);
                unPausedAtUpdate = true;
            }
        }
    }

    void LateUpdate()
    {
        if(takeInput)
        {
            // LateUpdate still runs at any time scale, so this input works while paused. Pressing
            // again mid-tween reverses direction, because the new time tween completes the old one
            // first.
            if (InputBundle.GetKeyDown(KeyCodeBundles.Exit) || Input.GetKeyDown(KeyCode.Return))
            {
                TogglePause(!isPaused);
            }
        }
    }

    /// <summary>
    /// If customTimeScaleDestination is -1, customTimeScaleDestination is ignored
    /// </summary>
    public void TogglePause(bool pauseRequest, bool withVisuals = true, float customTimeScaleDestination = -1)
    {
        // Without an aircraft nothing changes, including isPaused, so input toggling has no
        // effect.
        if (aircraft)
        {
            if (pauseRequest)
            {
                #region Set Pause Overlay Position
                if (withVisuals)
                {
                    // Worked example with distance 5: aircraft x = 7 gives overlay x = 5 - 7 = -2,
                    // aircraft x = -7 gives -(5 + -7) = 2, and aircraft x = 3 leaves the overlay
                    // at 0. The overlay shifts opposite the aircraft by the amount the aircraft
                    // passes the threshold.
                    bool isBigger = aircraft.transform.position.x >= neverOverlap_distanceIncludedFromCenter;
                    bool isSmaller = aircraft.transform.position.x <= -neverOverlap_distanceIncludedFromCenter;

                    if (isBigger || isSmaller)
                    {
                        if (isBigger)
                        {
                            pauseOverlay_GO.transform.position = new Vector3(neverOverlap_distanceIncludedFromCenter - aircraft.transform.position.x, 0, 0);
                        }

                        if (isSmaller)
                        {
                            pauseOverlay_GO.transform.position = -new Vector3(neverOverlap_distanceIncludedFromCenter + aircraft.transform.position.x, 0, 0);
                        }
                    }
                    else
                    {
                        pauseOverlay_GO.transform.position = Vector3.zero;
                    }
                }
                #endregion

                #region Core Time Modulation
                float timeScaleDestination = pause_timeScaleDestination;

                // -1 is the sentinel for the default target. Any other value, 0 included, is used
                // as the destination.
                if (customTimeScaleDestination != -1)
                {
                    timeScaleDestination = customTimeScaleDestination;
                }

                // Kill(true) jumps the previous time tween to its end and fires its OnComplete, so
                // a resume cut short still invokes resumeEvent_onFinish. The new tween then starts
                // from whatever Time.timeScale currently is.
                timeScaleTweener.Kill(true);
                timeScaleTweener = DOTween.To(x => Time.timeScale = x, Time.timeScale, timeScaleDestination, pauseResume_duration).SetUpdate(true).SetEase(pause_easeType).OnComplete(InvokePauseEvent_onFinish);
                #endregion
                // onStart fires only with visuals, but onFinish is wired to the tween's OnComplete
                // and fires either way.
                if(withVisuals)
                pauseEvent_onStart.Invoke();

                pauseTweenState = PauseTweenState.Pausing;

                Cursor.visible = true;

                // The enabled state is recorded before disabling, so a second pause while already
                // paused records false. A later resume would then leave the module off.
                if (aircraft_movementModule.enabled)
                {
                    aircraft_movementModule.enabled = false;
                    aircraft_movementModuleDeactivated = true;
                }
                else
                {
                    aircraft_movementModuleDeactivated = false;
                }

                // Clears the aircraft's current velocity so it does not keep drifting at the
                // slowed time scale. Resume does not restore the old velocity.
                aircraft_rigidbody.velocity = Vector2.zero;

                // Works like the movement module flag: gunners are only reactivated on resume if
                // this pause hid them.
                if (aircraft_gunners.activeInHierarchy)
                {
                    aircraft_gunners.SetActive(false);
                    aircraft_gunnersDeactivated = true;
                }
                else
                {
                    aircraft_gunnersDeactivated = false;
                }

                UICamera.SetActive(false);

                if(withVisuals)
                {
                    #region Bars
                    if (pauseBarRight_movementTweener != null)
                        pauseBarRight_movementTweener.Kill(false);
                    if (pauseBarLeft_movementTweener != null)
                        pauseBarLeft_movementTweener.Kill(false);

                    // Bars close in on the aircraft from both sides in local X. For example,
                    // aircraft x = 3 with offset 2 sends the right bar to 5 and the left bar to 1.
                    pauseBarRight_movementTweener = pauseBarRight_SP.transform.DOLocalMoveX(aircraft.transform.position.x + pauseBarsPauseTween_offsetFromAircraft, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsPauseTween_easeType).SetUpdate(true);
                    pauseBarLeft_movementTweener = pauseBarLeft_SP.transform.DOLocalMoveX(aircraft.transform.position.x - pauseBarsPauseTween_offsetFromAircraft, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsPauseTween_easeType).SetUpdate(true);

                    if (pauseBarRight_colorTweener != null)
                        pauseBarRight_colorTweener.Kill(false);
                    if (pauseBarLeft_colorTweener != null)
                        pauseBarLeft_colorTweener.Kill(false);

                    pauseBarRight_colorTweener = pauseBarRight_SP.DOColor(pauseBarsPauseTween_color, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsPauseTween_easeType).SetUpdate(true);
                    pauseBarLeft_colorTweener = pauseBarLeft_SP.DOColor(pauseBarsPauseTween_color, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsPauseTween_easeType).SetUpdate(true);

                    // The resume palette tween is stopped first so the two palette tweens do not
                    // run at the same time.
                    if (lofiPalette_resumeVariableTween.variableTweener != null)
                    {
                        lofiPalette_resumeVariableTween.StopTween();
                    }
                    lofiPalette_pauseVariableTween.Launch();
                    #endregion

                    #region Text
                    if (pauseTextTween_movementTweener1 != null)
                        pauseTextTween_movementTweener1.Kill(false);
                    if (pauseTextTween_movementTweener2 != null)
                        pauseTextTween_movementTweener2.Kill(false);

                    // The quit button appears only when this movement finishes. HidePauseText
                    // kills this tween without completing it, so resuming before the text arrives
                    // skips ShowQuitButton.
                    pauseTextTween_movementTweener1 = pauseText_1.transform.DOLocalMoveY(0, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true).OnComplete(ShowQuitButton);
                    pauseTextTween_movementTweener2 = pauseText_2.transform.DOLocalMoveY(0, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);

                    if (pauseTextTween_colorTweener1 != null)
                        pauseTextTween_colorTweener1.Kill(false);
                    if (pauseTextTween_colorTweener2 != null)
                        pauseTextTween_colorTweener2.Kill(false);

                    pauseTextTween_colorTweener1 = pauseText_1.DOColor(pauseTextTween_pauseColor, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);
                    pauseTextTween_colorTweener2 = pauseText_2.DOColor(pauseTextTween_pauseColor, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);

                    if (pauseTextTween_scaleTweener1 != null)
                        pauseTextTween_scaleTweener1.Kill(false);
                    if (pauseTextTween_scaleTweener2 != null)
                        pauseTextTween_scaleTweener2.Kill(false);

                    // Text grows to a Y scale of 1 while paused. Resume returns it to the scale
                    // captured in Start.
                    pauseTextTween_scaleTweener1 = pauseText_1.transform.DOScaleY(1, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);
                    pauseTextTween_scaleTweener2 = pauseText_2.transform.DOScaleY(1, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);
                    #endregion
                }

                cameraEffectsTriggerer.UseEffect("Glitch", glitchDuration);

                audioMixerTransition_fadeOut.Launch_withCustomDuration(audioMixerTransition_fadeOut_duration);

                // Master volume eases to 0.4 over the same duration as the time tween. This tween
                // is not stored, so later toggles do not kill it.
                DOTween.To(x => MasterAudio.MasterVolumeLevel = x, MasterAudio.MasterVolumeLevel, 0.4f, pauseResume_duration).SetUpdate(true).SetEase(pause_easeType);
            }
            else
            {
                timeScaleTweener.Kill(true);
                // Resume always targets a time scale of 1, whatever custom destination the pause
                // used.
                timeScaleTweener = DOTween.To(x => Time.timeScale = x, Time.timeScale, 1f, pauseResume_duration).SetUpdate(true).SetEase(resume_easeType).OnComplete(InvokeResumeEvent_onFinish);

                if(withVisuals)
                resumeEvent_onStart.Invoke();

                pauseTweenState = PauseTweenState.Resuming;

                Cursor.visible = false;

                // Only parts this script switched off are switched back on, and each flag is
                // cleared once it has been consumed.
                if (aircraft_movementModuleDeactivated)
                {
                    aircraft_movementModule.enabled = true;
                    aircraft_movementModuleDeactivated = false;
                }

                if (aircraft_gunnersDeactivated)
                {
                    aircraft_gunners.SetActive(true);
                    aircraft_gunnersDeactivated = false;
                }

                // The UI camera is reactivated unconditionally, even if it was inactive before the
                // pause.
                UICamera.SetActive(true);

                if(withVisuals)
                {
                    #region Bars
                    HideBars();
                    #endregion

                    #region Print
                    HidePauseText();
                    #endregion

                    #region Lofi Palette
                    if (lofiPalette_pauseVariableTween.variableTweener != null)
                    {
                        lofiPalette_pauseVariableTween.StopTween();
                    }
                    lofiPalette_resumeVariableTween.Launch();
                    #endregion

                    quitButton.Hide();
                }

                audioMixerTransition_fadeIn.Launch_withCustomDuration(audioMixerTransition_fadeIn_duration);

                DOTween.To(x => MasterAudio.MasterVolumeLevel = x, MasterAudio.MasterVolumeLevel, 1, pauseResume_duration).SetUpdate(true).SetEase(resume_easeType);
            }

            isPaused = pauseRequest;
        }
    }

    /// <summary>
    /// Pauses with no visuals, for menu UI panels
    /// </summary>
    public void TogglePause_noDecoration(bool pauseRequest)
    {
        if (aircraft)
        {
            if (pauseRequest)
            {
                // Sets an exact 0 rather than pause_timeScaleDestination. Any running
                // timeScaleTweener is left alive and keeps writing Time.timeScale until it ends.
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }

            isPaused = pauseRequest;
        }
    }

    /// <summary>
    /// OnComplete of the pause time tween, so it runs on unscaled time once the slowdown reaches
    /// its target.
    /// </summary>
    void InvokePauseEvent_onFinish()
    {
        pauseEvent_onFinish.Invoke();

        pauseTweenState = PauseTweenState.Paused;
    }

    /// <summary>
    /// OnComplete of the resume time tween. It also runs early when a new pause kills that tween
    /// with completion.
    /// </summary>
    void InvokeResumeEvent_onFinish()
    {
        resumeEvent_onFinish.Invoke();

        pauseTweenState = PauseTweenState.Resumed;
    }

    /// <summary>
    /// Callback from the first pause text movement only; the second text's tween has no callback.
    /// </summary>
    void ShowQuitButton()
    {
        quitButton.Show();
    }

    /// <summary>
    /// Public so the bars can be retracted without a resume. Each killed tween stops in place, and
    /// the new tweens start from the current position and colour.
    /// </summary>
    public void HideBars()
    {
        if (pauseBarRight_movementTweener != null)
            pauseBarRight_movementTweener.Kill(false);
        if (pauseBarLeft_movementTweener != null)
            pauseBarLeft_movementTweener.Kill(false);

        pauseBarRight_movementTweener = pauseBarRight_SP.transform.DOLocalMoveX(pauseBarsResumeTween_targetPosition, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsResumeTween_easeType).SetUpdate(true);
        // Bars part symmetrically: a target of 10 sends the right bar to 10 and the left bar to
        // -10 in local X.
        pauseBarLeft_movementTweener = pauseBarLeft_SP.transform.DOLocalMoveX(-pauseBarsResumeTween_targetPosition, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsResumeTween_easeType).SetUpdate(true);

        if (pauseBarRight_colorTweener != null)
            pauseBarRight_colorTweener.Kill(false);
        if (pauseBarLeft_colorTweener != null)
            pauseBarLeft_colorTweener.Kill(false);

        pauseBarRight_colorTweener = pauseBarRight_SP.DOColor(pauseBarsResumeTween_color, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsResumeTween_easeType).SetUpdate(true);
        pauseBarLeft_colorTweener = pauseBarLeft_SP.DOColor(pauseBarsResumeTween_color, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsResumeTween_easeType).SetUpdate(true);
    }

    public void HidePauseText()
    {
        if (pauseTextTween_movementTweener1 != null)
            pauseTextTween_movementTweener1.Kill(false);
        if (pauseTextTween_movementTweener2 != null)
            pauseTextTween_movementTweener2.Kill(false);

        // Text 1 returns to the Y captured in Start, and text 2 goes to its negative. For example,
        // a captured 4 sends them to 4 and -4.
        pauseTextTween_movementTweener1 = pauseText_1.transform.DOLocalMoveY(pauseTextTween_resumeOffset, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
        pauseTextTween_movementTweener2 = pauseText_2.transform.DOLocalMoveY(-pauseTextTween_resumeOffset, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);

        if (pauseTextTween_colorTweener1 != null)
            pauseTextTween_colorTweener1.Kill(false);
        if (pauseTextTween_colorTweener2 != null)
            pauseTextTween_colorTweener2.Kill(false);

        pauseTextTween_colorTweener1 = pauseText_1.DOColor(pauseTextTween_resumeColor, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
        pauseTextTween_colorTweener2 = pauseText_2.DOColor(pauseTextTween_resumeColor, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);

        if (pauseTextTween_scaleTweener1 != null)
            pauseTextTween_scaleTweener1.Kill(false);
        if (pauseTextTween_scaleTweener2 != null)
            pauseTextTween_scaleTweener2.Kill(false);

        pauseTextTween_scaleTweener1 = pauseText_1.transform.DOScaleY(pauseTextTween_resumeScale, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
        pauseTextTween_scaleTweener2 = pauseText_2.transform.DOScaleY(pauseTextTween_resumeScale, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
    }

    /// <summary>
    /// Reports the last requested state. It becomes true at the start of a pause tween, not when
    /// the time scale arrives.
    /// </summary>
    public bool IsPaused()
    {
        return isPaused;
    }
}
