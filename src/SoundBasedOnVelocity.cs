using UnityEngine;
using DarkTonic.MasterAudio; //This allows for fading for a particular group of sound.
using DG.Tweening; //This allows for the use of the tweening to change sound pitch.

public class SoundBasedOnVelocity : MonoBehaviour
{
    [Space(10)]
    public GameObject velocitySoundGroup;
    public string velocitySoundGroup_name; //How to pass the name of the sound group of which the group of sounds associated with the game object will be played.
    public bool onStart = true; //Wether to instantly play the sound or wait till another function calling it.
    public float velocitySoundVolume = 1.0f;
    public float velocitySoundMaxSpeed = 1000.0f;
    public float velocitySoundMaxPitch = 3.0f;
    public float defaultPitch = 1.0f;

    [Header ("Start Fade")]
    public bool fadeOnStart;
    public float startFade_duration = 1.0f;
    public Ease startFade_easeType;

    [Space(10)]
    public bool logSpeed;

    float speed;
    Vector3 lastPosition;

    private bool updateSpeed = true;
    private PlaySoundResult velocitySoundState;

    // Use this for initialization
    void Start ()
    {
        lastPosition = transform.position;

        if (onStart)
        {
            PlaySound();
        }
    }

    void Update ()
    {
        //The speed is how far the object went since the last frame, per second; a frame without time keeps the last one.
        if (Time.deltaTime > 0)
        {
            speed = (transform.position - lastPosition).magnitude / Time.deltaTime;
            lastPosition = transform.position;
        }

        if (logSpeed)
        {
            Debug.Log(speed);
        }

        //The pitch goes from defaultPitch when still up to velocitySoundMaxPitch at velocitySoundMaxSpeed and stays there above it.
        if (updateSpeed && velocitySoundState != null)
        {
            velocitySoundState.ActingVariation.VarAudio.pitch = HelperFunctions.ImageOf(speed, new Vector2(0f, defaultPitch), new Vector2(velocitySoundMaxSpeed, velocitySoundMaxPitch), true, Mathf.Max(defaultPitch, velocitySoundMaxPitch), true, Mathf.Min(defaultPitch, velocitySoundMaxPitch));
        }
    }

    public void PlaySound()
    {
        //The group is the one of the assigned sound group object, or else the one named.
        string soundGroupName = velocitySoundGroup ? velocitySoundGroup.name : velocitySoundGroup_name;
        velocitySoundState = MasterAudio.PlaySound(soundGroupName, velocitySoundVolume, defaultPitch);

        if (fadeOnStart && velocitySoundState != null)
        {
            velocitySoundState.ActingVariation.VarAudio.volume = 0;
            velocitySoundState.ActingVariation.VarAudio.DOFade(velocitySoundVolume, startFade_duration).SetEase(startFade_easeType);
        }
    }

    public void EnableSound()
    {
        updateSpeed = true;

        if (velocitySoundState != null)
        {
            velocitySoundState.ActingVariation.VarAudio.UnPause();
        }
    }

    public void DisableSound()
    {
        updateSpeed = false;

        if (velocitySoundState != null)
        {
            velocitySoundState.ActingVariation.Pause();
        }
    }
}
