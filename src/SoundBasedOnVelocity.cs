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
    }

    public void PlaySound()
    {

    }

    public void EnableSound()
    {

    }

    public void DisableSound()
    {

    }
}
