/*
 * Switches a ship's engine thrust effect on and off. Enable shows the accumulator, scales two
 * object lists up, starts an endless screen shake and plays the engine sounds. Disable shrinks the
 * lists, stops the shake and hides the accumulator once the shrink time is over. The idle sound is
 * tracked through the result returned when it was played. The fade helpers share one fade tween
 * and the loudest volume saved when a fade-out starts, and a later fade-in returns to that volume.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEngineThrust : MonoBehaviour {

    public GameObject accumulator;

    [Header("Tweens Main Dependencies")]
    public List<GameObject> tweenedObjects_1 = new List<GameObject>();
    public List<GameObject> tweenedObjects_2 = new List<GameObject>();

    [Header("Enable Tween")]
    public float enable_duration;
    public Ease enable_easeType;

    [Header("Disable Tween")]
    public float disable_duration;
    public Ease disable_easeType;

    [Header("Enable ScreenShake Settings")]
    public Shaker camerasShaker;
    public float shakeIntensity;

    [Header("Audio Settings")]
    public GameObject engineEnable_soundGroup;
    public GameObject engineIdle_soundGroup;
    public GameObject engineDisable_soundGroup;

    private PlaySoundResult engineIdle_SoundState;
    private Tweener engineIdleSoundFade_tweener;
    private float engineIdleSound_initialVolume;

    public float engineDisable_idleSoundFadeOutDuration = 1.5f;

    private bool thrustEnabled;

    public void Enable(bool withEnableSound = true,bool withIdleSound = true)
    {
        // The flag is re-read from the accumulator, so if the accumulator is already active the
        // whole sequence is skipped and only the flag is set; an accumulator that a Disable is
        // about to hide counts as inactive, and stays shown.
        thrustEnabled = accumulator.activeInHierarchy && !IsInvoking("DisableAccumulator");
        CancelInvoke("DisableAccumulator");

        if (!thrustEnabled)
        {
            //Thrust Sequence Animation

            accumulator.SetActive(true);

            
            for(int i =0;i<tweenedObjects_1.Count;i++)
            {
                tweenedObjects_1[i].transform.DOScale(new Vector2(1, 1), enable_duration).SetEase(enable_easeType);
            }

            for (int i = 0; i < tweenedObjects_2.Count; i++)
            {
                tweenedObjects_2[i].transform.DOScale(new Vector2(1, 1), enable_duration).SetEase(enable_easeType);
            }

            //ScreenShake
            camerasShaker.ShakeOrder(shakeIntensity, Mathf.Infinity);

            #region Audio

            // The idle sound is nested under the enable group, so while that group is unassigned
            // the idle sound never starts and engineIdle_SoundState keeps its earlier value.
            if (engineEnable_soundGroup)
            {
                //Sound EngineEnable

                if (withEnableSound)
                {
                    MasterAudio.PlaySoundAndForget(engineEnable_soundGroup.name);
                }

                //Sound EngineIdle

                if (engineIdle_soundGroup && withIdleSound)
                {
                    // A Disable's pending pause is done now, on the idle sound that it faded.
                    if (IsInvoking("PauseEngineIdleSound"))
                    {
                        CancelInvoke("PauseEngineIdleSound");
                        PauseEngineIdleSound();
                    }
                    engineIdle_SoundState = MasterAudio.PlaySound(engineIdle_soundGroup.name);
                }
            }

            #endregion
        }

        thrustEnabled = true;

    }

    public void Disable()
    {
        
        // Runs only after Enable has set the flag, so a repeated Disable plays no sound and
        // restarts no tweens.
        if (thrustEnabled)
        {
            //Deactivate Tween

            for (int i = 0; i < tweenedObjects_1.Count; i++)
            {
                tweenedObjects_1[i].transform.DOScale(new Vector2(0, 0), disable_duration).SetEase(disable_easeType);
            }

            for (int i = 0; i < tweenedObjects_2.Count; i++)
            {
                // The first list shrinks to nothing, while this list collapses only vertically and
                // keeps its width.
                tweenedObjects_2[i].transform.DOScale(new Vector2(1, 0), disable_duration).SetEase(disable_easeType);
            }

            // Invoke looks the method up by name, so renaming DisableAccumulator stops the
            // accumulator from ever hiding. The delay matches the shrink tween.
            Invoke("DisableAccumulator", disable_duration);

            //Stop ScreenShake
            camerasShaker.StopShaking();

            #region Audio

            if (engineDisable_soundGroup)
            {
                MasterAudio.PlaySoundAndForget(engineDisable_soundGroup.name);

                if (engineIdle_soundGroup && engineIdle_SoundState != null)
                {
                    // The earlier fade is killed first so that two volume tweens never drive the
                    // same source.
                    engineIdleSoundFade_tweener.Kill();
                    engineIdleSoundFade_tweener = engineIdle_SoundState.ActingVariation.VarAudio.DOFade(0, engineDisable_idleSoundFadeOutDuration).SetEase(Ease.Linear);
                    // This is read right after the fade is created, before it has advanced, so it
                    // saves the volume that FadeInEngineIdleSound restores; a fade-out that follows
                    // another keeps the louder volume saved before.
                    engineIdleSound_initialVolume = Mathf.Max(engineIdleSound_initialVolume, engineIdle_SoundState.ActingVariation.VarAudio.volume);
                    // Only this fade-out also lowers pitch to zero over the same time; the pitch
                    // is put back once the sound is silent, so a resumed sound plays at its own
                    // pitch.
                    AudioSource idleSource = engineIdle_SoundState.ActingVariation.VarAudio;
                    float idlePitch = idleSource.pitch;
                    idleSource.DOPitch(0,engineDisable_idleSoundFadeOutDuration).SetEase(Ease.Linear).OnComplete(() => idleSource.pitch = idlePitch);
                    // The variation is paused rather than stopped, so PlayEngineIdleSound can
                    // resume it.
                    Invoke("PauseEngineIdleSound", engineDisable_idleSoundFadeOutDuration);
                }
            }
            #endregion
        }

        thrustEnabled = false;
    }

    void DisableAccumulator()
    {
        accumulator.SetActive(false);
    }

    //Note: We can fade only already played variations - playing group requires more elaborate solution...
    public void FadeInEngineIdleSoundDelayed(float delay)
    {
        Invoke("FadeInEngineIdleSound", delay);
    }

    public void PlayEngineIdleSound()
    {
        if (engineIdle_soundGroup)
        {
            // When a result is stored, a paused variation is resumed and its fades are toggled,
            // so a call made during a fade pauses the fade. Only when nothing is stored does the
            // group start fresh.
            if (engineIdle_SoundState != null)
            {
                //Resume if Paused - for now, simplyply toggle
                engineIdle_SoundState.ActingVariation.VarAudio.UnPause();
                engineIdle_SoundState.ActingVariation.VarAudio.DOTogglePause();
            }
            else
            {
                engineIdle_SoundState = MasterAudio.PlaySound(engineIdle_soundGroup.name);
            }
            
        }
    }

    public void FadeOutEngineIdleSoundWithPausing(float fadeOutDuration=-1f)
    {
        if (engineIdle_soundGroup)
        {
            float fadeoutDurationFinal = fadeOutDuration;

            // The default of -1 means use engineDisable_idleSoundFadeOutDuration. The test is an
            // exact match, so any other value is used as given.
            if(fadeOutDuration == -1f)
            {
                fadeoutDurationFinal = engineDisable_idleSoundFadeOutDuration;
            }

            engineIdleSoundFade_tweener.Kill();
            engineIdleSoundFade_tweener = engineIdle_SoundState.ActingVariation.VarAudio.DOFade(0, fadeoutDurationFinal).SetEase(Ease.Linear);
            engineIdleSound_initialVolume = Mathf.Max(engineIdleSound_initialVolume, engineIdle_SoundState.ActingVariation.VarAudio.volume);

            Invoke("PauseEngineIdleSound", fadeoutDurationFinal);
        }
    }

    void PauseEngineIdleSound()
    {
        engineIdle_SoundState.ActingVariation.Pause();
    }

    /// <summary>
    /// Unlike the pausing version, this leaves the variation playing at zero volume.
    /// </summary>
    public void FadeOutEngineIdleSound(float fadeOutDuration = -1f)
    {
        if (engineIdle_soundGroup)
        {
            float fadeoutDurationFinal = fadeOutDuration;

            if (fadeOutDuration == -1f)
            {
                fadeoutDurationFinal = engineDisable_idleSoundFadeOutDuration;
            }

            engineIdleSoundFade_tweener.Kill();
            engineIdleSoundFade_tweener = engineIdle_SoundState.ActingVariation.VarAudio.DOFade(0, fadeoutDurationFinal).SetEase(Ease.Linear);
            engineIdleSound_initialVolume = Mathf.Max(engineIdleSound_initialVolume, engineIdle_SoundState.ActingVariation.VarAudio.volume);
        }
    }

    public void FadeInEngineIdleSound()
    {
        engineIdleSoundFade_tweener.Kill();
        // Fades back to the volume saved by the last fade-out, always over
        // engineDisable_idleSoundFadeOutDuration.
        engineIdleSoundFade_tweener = engineIdle_SoundState.ActingVariation.VarAudio.DOFade(engineIdleSound_initialVolume, engineDisable_idleSoundFadeOutDuration).SetEase(Ease.Linear);
    }
}
