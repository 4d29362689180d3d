/*
 * Plays one MasterAudio group with volume and pitch set from two curves over time. PlaySound
 * starts it and zeroes both, then Update moves along the curves by t = elapsed / durationOfSound.
 * Example: with durationOfSound 4, after 2 seconds both curves are read at 0.5. Destroying the
 * object stops the variation.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SoundWithCurvedVolumeAndPitch : MonoBehaviour
{
    PlaySoundResult soundState;

    [Space (10)]
    public string soundGroupName;
    public AnimationCurve volumeOverDuration;
    public AnimationCurve pitchOverDuration;

    float elapsedTimeSinceLaunch;

    public bool onStart = true;
    public float durationOfSound = 4;

    void Start()
    {
        if (onStart)
        {
            PlaySound();
        }
    }

    public void PlaySound()
    {
        soundState = MasterAudio.PlaySound(soundGroupName, 1);
        if (soundState != null && soundState.ActingVariation != null)
        {
            soundState.ActingVariation.VarAudio.pitch = 0;
            soundState.ActingVariation.VarAudio.volume = 0;
        }

        elapsedTimeSinceLaunch = 0;
    }
	
	// Update is called once per frame
	void Update()
	{
        if (soundState != null)
        {
            if (soundState.ActingVariation != null ) 
            {
               // Elapsed time uses scaled deltaTime, so the curves pause when Time.timeScale is 0.
               // Past t = 1 the curves' own wrap modes decide the values.
               elapsedTimeSinceLaunch += Time.deltaTime;

               float tAxis = elapsedTimeSinceLaunch / durationOfSound;

               soundState.ActingVariation.VarAudio.volume = volumeOverDuration.Evaluate(tAxis);

               soundState.ActingVariation.VarAudio.pitch = pitchOverDuration.Evaluate(tAxis);
            }
        }
	}

    void OnDestroy()
    {
        if (soundState != null)
        {
            if (soundState.ActingVariation != null)
            {
                soundState.ActingVariation.Stop();
            }
        }
    }
}
