/*
 * Plays and stops music through MasterAudio, choosing a profile from musicProfiles by its tag.
 * PlayMusic starts the first matching profile's sound group with the profile's volume and pitch.
 * It keeps the PlaySoundResult in that profile and records the tag, index and result as the
 * current music. The stop methods find a profile by a given tag, or by the current tag, and either
 * stop it at once or fade its AudioSource volume to zero with DOTween before stopping. Either way
 * they clear the current-music fields. Pause and resume act on profiles whose tag equals the
 * current tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Inspector-edited settings for one track, plus the result of its last PlaySound call.
    /// </summary>
    [System.Serializable]
    public class MusicProfile
    {
        /// <summary>
        /// Key used by every lookup. Only the first profile with a given tag is ever played or
        /// stopped by tag.
        /// </summary>
        public string tag;

        [Space(8)]
        public string soundGroupName;

        public float volume = 1.0f;
        public float pitch = 1.0f;

        public bool isLooping = true;

        [Space(8)]
        public float fadeOutTime = 1.0f;
        public Ease fadeOut_easeType = Ease.InOutQuad;
        /// <summary>
        /// Passed to SetUpdate: true runs the fade on unscaled time, so it still progresses while
        /// Time.timeScale is zero.
        /// </summary>
        public bool fadeOut_ignoreTimeScale = false;

        /// <summary>
        /// When false, only the volume fades and the pitch stays as it is.
        /// </summary>
        public bool pitchFade = true;
        [Space(5)]
        public float pitchFade_destination;

        [HideInInspector] public PlaySoundResult soundState;
    }

    /// <summary>
    /// Reset to empty, -1 and null by the stop paths. The Current methods compare profile tags with
    /// this value.
    /// </summary>
    [HideInInspector] public string currentMusic_tag;
    [HideInInspector] public int currentMusic_index;
    [HideInInspector] public PlaySoundResult currentMusic_soundState;

    public List<MusicProfile> musicProfiles = new List<MusicProfile>();

    /// <summary>
    /// Music already playing is not stopped here. An unknown tag does nothing and leaves the
    /// current-music fields unchanged.
    /// </summary>
    public void PlayMusic(string profileTag)
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if (musicProfiles[i].tag == profileTag)
            {
                // The result is kept so the stop, pause and resume calls can reach the playing
                // variation's AudioSource.
                musicProfiles[i].soundState = MasterAudio.PlaySound(musicProfiles[i].soundGroupName, musicProfiles[i].volume, musicProfiles[i].pitch);

                currentMusic_tag = profileTag;
                currentMusic_index = i;
                currentMusic_soundState = musicProfiles[i].soundState;
                break;
            }
        }
    }

    /// <summary>
    /// profileIndex must be a valid index. Nothing happens when the profile has no sound state or
    /// no acting variation.
    /// </summary>
    public void StopMusic_withCustomValues(int profileIndex, float customFadeOut_duration, float customPitchFade_destination)
    {
        if(musicProfiles[profileIndex].soundState != null && musicProfiles[profileIndex].soundState.ActingVariation != null)
        {
            // StopMusic runs only from OnComplete, so the variation keeps playing, quieter, until
            // the fade ends.
            musicProfiles[profileIndex].soundState.ActingVariation.VarAudio.DOFade(0.0f, customFadeOut_duration).SetEase(musicProfiles[profileIndex].fadeOut_easeType)
                .OnComplete(() =>
                {
                    StopMusic(profileIndex);
                })
                .SetUpdate(musicProfiles[profileIndex].fadeOut_ignoreTimeScale);

            // Uses the same duration, ease and update mode as the volume fade. For example, with
            // duration 1 and destination 0.5, the pitch slides from 1 to 0.5 over one second while
            // the volume falls.
            if (musicProfiles[profileIndex].pitchFade == true)
            {
                musicProfiles[profileIndex].soundState.ActingVariation.VarAudio.DOPitch(customPitchFade_destination, customFadeOut_duration).SetEase(musicProfiles[profileIndex].fadeOut_easeType)
                    .SetUpdate(musicProfiles[profileIndex].fadeOut_ignoreTimeScale);
            }

            // Cleared at once rather than on completion, so the Current methods stop matching this
            // profile while it still fades.
            currentMusic_tag = string.Empty;
            currentMusic_index = -1;
            currentMusic_soundState = null;
        }
    }

    /// <summary>
    /// Uses the profile's own fadeOutTime and pitchFade_destination. An unknown tag does nothing.
    /// </summary>
    public void StopMusic_withFadeOut(string profileTag)
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if (musicProfiles[i].tag == profileTag)
            {
                StopMusic_withCustomValues(i, musicProfiles[i].fadeOutTime, musicProfiles[i].pitchFade_destination);
                break;
            }
        }
    }

    public void StopMusic_withCustomFadeOut(string profileTag, float customFadeOut_duration, float customPitchFade_destination)
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if (musicProfiles[i].tag == profileTag)
            {
                StopMusic_withCustomValues(i, customFadeOut_duration, customPitchFade_destination);
                break;
            }
        }
    }

    public void StopMusicInstantly(string profileTag)
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if (musicProfiles[i].tag == profileTag)
            {
                StopMusicInstantly(i);
                break;
            }
        }
    }

    /// <summary>
    /// Unlike the fade path, the current-music fields are cleared even when the profile has no
    /// sound state.
    /// </summary>
    public void StopMusicInstantly(int profileIndex)
    {
        if (profileIndex < musicProfiles.Count)
        {
            StopMusic(profileIndex);

            currentMusic_tag = string.Empty;
            currentMusic_index = -1;
            currentMusic_soundState = null;
        }
    }

    /// <summary>
    /// Each profile carrying the current tag must have a sound state with an acting variation.
    /// </summary>
    public void PauseCurrentMusicInstantly()
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if(musicProfiles[i].tag == currentMusic_tag)
            {
                // The AudioSource is paused directly, so UnPause in ResumeCurrentMusicInstantly
                // continues from the same point.
                musicProfiles[i].soundState.ActingVariation.VarAudio.Pause();
            }
        }
    }

    public void ResumeCurrentMusicInstantly()
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if (musicProfiles[i].tag == currentMusic_tag)
            {
                musicProfiles[i].soundState.ActingVariation.VarAudio.UnPause();
            }
        }
    }

    /// <summary>
    /// Final step shared by the instant and faded stops. It does nothing without a sound state or
    /// an acting variation.
    /// </summary>
    private void StopMusic(int profileIndex)
    {
        if (musicProfiles[profileIndex].soundState != null && musicProfiles[profileIndex].soundState.ActingVariation != null)
            musicProfiles[profileIndex].soundState.ActingVariation.Pause();
    }

    public void StopCurrentMusic_withFadeOut()
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if (musicProfiles[i].tag == currentMusic_tag)
            {
                StopMusic_withCustomValues(i, musicProfiles[i].fadeOutTime, musicProfiles[i].pitchFade_destination);
                break;
            }
        }
    }

    /// <summary>
    /// Only the duration is custom; the pitch target comes from the profile.
    /// </summary>
    public void StopCurrentMusic_withCustomFadeOut(float customFadeOut_duration)
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if (musicProfiles[i].tag == currentMusic_tag)
            {
                StopMusic_withCustomValues(i, customFadeOut_duration, musicProfiles[i].pitchFade_destination);
                break;
            }
        }
    }

    public void StopCurrentMusic_withCustomPitchFade(float customPitchFade_destination)
    {
        for (int i = 0; i < musicProfiles.Count; i++)
        {
            if (musicProfiles[i].tag == currentMusic_tag)
            {
                StopMusic_withCustomValues(i, musicProfiles[i].fadeOutTime, customPitchFade_destination);
                break;
            }
        }
    }
}
