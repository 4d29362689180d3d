/*
 * Wraps MasterAudio playback for one object. PlaySound and PlaySound_withFade keep the returned
 * PlaySoundResult, so later calls can fade, pause or stop that variation through its AudioSource
 * with DOTween. PlaySound_withoutAlloc keeps nothing, and those later calls cannot reach that
 * sound. Disabling or destroying the object can stop the kept sound, optionally with a fade-out.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class SoundPlayer : MonoBehaviour
{

    public float volume = 1;
    /// <summary>
    /// -1 marks that no pitch is given, so the volume-only PlaySound overload is used.
    /// </summary>
    public float pitch = -1;

    public float registered_delay;

    [Header("Fade Settings")]
    public float fade_destination = 1;
    public float fade_duration = 1;
    public Ease fade_easeType = Ease.OutQuad;
    public float fade_delay;

    [Space(5)]
    public bool pitchFading;
    public float pitchFade_destination = 1;

    [Space(5)]
    public bool stopSoundOnDisable;
    public bool stopSoundOnDestroy = true;

    PlaySoundResult currentSoundState;

    string registered_soundGroupName;

    Tweener volumeFade_tweener;
    Tweener pitchFade_tweener;
    bool applicationIsQuitting;

    public void PlaySound(string soundGroupName)
    {
        if (soundGroupName != string.Empty)
        {
            if (pitch == -1)
            {
                currentSoundState = MasterAudio.PlaySound(soundGroupName, volume);
            }
            else
            {
                currentSoundState = MasterAudio.PlaySound(soundGroupName, volume, pitch);
            }
        }
    }

    public void PlaySound_withRegisteredDelay(string soundGroupName)
    {
        registered_soundGroupName = soundGroupName;
        // The group name is stored because Invoke cannot pass arguments; a second call before the
        // delay ends replaces it.
        Invoke("PlayRegisteredSound", registered_delay);
    }

    void PlayRegisteredSound()
    {
        PlaySound(registered_soundGroupName);
    }

    public void PlaySound_withoutAlloc(string soundGroupName)
    {
        if (soundGroupName != string.Empty)
        {
            if (pitch == -1)
            {
                MasterAudio.PlaySound(soundGroupName, volume);
            }
            else
            {
                MasterAudio.PlaySound(soundGroupName, volume, pitch);
            }
        }
    }

    public void PauseSound(string soundGroupName)
    {
        if (soundGroupName != string.Empty)
        {
            MasterAudio.PauseSoundGroup(soundGroupName);
        }
    }

    public void PlaySound_withFade(string soundGroupName)
    {
        if (soundGroupName != string.Empty)
        {
            // Plays at volume 1, then sets the AudioSource to 0 and tweens it to fade_destination
            // after fade_delay.
            currentSoundState = MasterAudio.PlaySound(soundGroupName, 1);
            if (currentSoundState == null || currentSoundState.ActingVariation == null)
            {
                return;
            }
            currentSoundState.ActingVariation.VarAudio.volume = 0;

            if (volumeFade_tweener != null)
            {
                // Kill(true) completes the old fade, jumping its AudioSource to the old end value
                // before the new fade starts.
                volumeFade_tweener.Kill(true);
            }
            volumeFade_tweener = currentSoundState.ActingVariation.VarAudio.DOFade(fade_destination, fade_duration).SetEase(fade_easeType).SetDelay(fade_delay);


            if (pitchFading)
            {
                // With pitchFading the pitch also starts at 0 and rises to pitchFade_destination
                // over the same duration and delay.
                currentSoundState.ActingVariation.VarAudio.pitch = 0;

                if (pitchFade_tweener != null)
                {
                    pitchFade_tweener.Kill(true);
                }
                pitchFade_tweener = currentSoundState.ActingVariation.VarAudio.DOPitch(pitchFade_destination, fade_duration).SetEase(fade_easeType).SetDelay(fade_delay);

            }
        }

    }

    public void PauseCurrentSound_withFade()
    {
        if (currentSoundState != null)
        {
            if (volumeFade_tweener != null)
            {
                volumeFade_tweener.Kill(true);
            }
            volumeFade_tweener = currentSoundState.ActingVariation.VarAudio.DOFade(0, fade_duration).SetEase(fade_easeType).SetDelay(fade_delay);

            if (pitchFading)
            {
                if (pitchFade_tweener != null)
                {
                    pitchFade_tweener.Kill(true);
                }
                pitchFade_tweener = currentSoundState.ActingVariation.VarAudio.DOPitch(0, fade_duration).SetEase(fade_easeType).SetDelay(fade_delay);
            }

            // The pause waits for the fade to finish. Example: fade_delay 0.5 and fade_duration 1
            // pause at 1.5 s.
            Invoke("PauseCurrentSound", fade_delay + fade_duration);
        }
    }

    public void PauseCurrentSound()
    {
        if (currentSoundState != null)
        {
            currentSoundState.ActingVariation.Pause();
        }
    }

    public void FadeCurrentSoundToVOlume(float requestedVolume)
    {
        if (currentSoundState != null)
        {
            currentSoundState.ActingVariation.VarAudio.DOFade(requestedVolume, fade_duration).SetEase(fade_easeType);
        }
    }

    public void SetVolume(float requested_volume)
    {
        volume = requested_volume;

    }

    private void OnDisable()
    {
        if (stopSoundOnDisable)
        {
            StopSound();
        }   
    }

    private void OnDestroy()
    {
        if (stopSoundOnDestroy)
        {
            // Stopping is skipped during application shutdown, because OnApplicationQuit runs
            // before the objects are destroyed.
            if (!applicationIsQuitting)
            {
                StopSound();
            }
        }
    }

    public float onDestroy_fadeOutTime;
    public Ease onDestroy_fadeOutEaseType = Ease.InOutQuad;

    void StopSound()
    {
        if (currentSoundState != null)
        {
            if (currentSoundState.ActingVariation != null)
            {
                if (currentSoundState.ActingVariation.IsPlaying)
                {
                    // A fade-out time of 0 stops at once; otherwise the volume fades to 0 and the
                    // variation stops when the fade completes.
                    if (onDestroy_fadeOutTime != 0)
                    {
                        currentSoundState.ActingVariation.VarAudio.DOFade(0, onDestroy_fadeOutTime).SetEase(onDestroy_fadeOutEaseType).OnComplete(currentSoundState.ActingVariation.Stop);
                    }
                    else
                    {
                        currentSoundState.ActingVariation.Stop();
                    }
                }
            }
        }
    }

    void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
