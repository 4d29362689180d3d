/*
 * Repeats one configured action, made of a UnityEvent, an optional MasterAudio sound and an
 * optional camera shake, once for each value in delays. Trigger waits delay seconds and then
 * Trigger_WithoutDelay schedules every repetition at once with Invoke, each timed from that
 * moment.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class RepeatedSameEvent : MonoBehaviour
{

    public bool onStart;

    public float delay;

    [Space(10)]
    public UnityEvent firedEvent;

    [Space(10)]
    public string sound_name;

    public float sound_volume = 1;
    public float sound_pitch = 1;

    [Space(10)]
    public float shake_intensity;
    public float shake_duration;

    Shaker camerasShaker;

    int index;

    [Space(10)]
    public List<float> delays = new List<float>();

    void Start()
    {
        GameObject camerasShaker_go = GameObject.Find("CamerasShaker");

        if (camerasShaker_go)
        {
            camerasShaker = camerasShaker_go.GetComponent<Shaker>();
        }

        if (onStart)
        {
            Trigger();
        }
    }

    public void Trigger()
    {
        // Example: delay 0.5 and delays {0, 1, 2} fire the action at 0.5, 1.5 and 2.5 seconds
        // after Trigger.
        Invoke("Trigger_WithoutDelay", delay);
    }

    public void Trigger_WithoutDelay()
    {
        index = 0;

        for (int i = 0; i < delays.Count; i++)
        {
            Invoke("PlayEventAtIndex", delays[i]);
        }
    }

    void PlayEventAtIndex()
    {
        if (firedEvent != null)
        {
            firedEvent.Invoke();
        }

        // The sound is skipped when no name is set.
        if (sound_name != string.Empty)
        {
            MasterAudio.PlaySoundAndForget(sound_name,
                                           sound_volume,
                                           sound_pitch);
        }

        // Shaking needs both a positive duration and intensity, plus the CamerasShaker found in
        // Start.
        if (camerasShaker && shake_duration > 0 && shake_intensity > 0)
        {
            camerasShaker.ShakeOrder(shake_intensity,
                                      shake_duration);
        }

        index++;
    }
}
