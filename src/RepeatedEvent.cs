/*
 * Plays a list of timed entries, each firing a UnityEvent, an optional MasterAudio sound and an
 * optional camera shake. Trigger schedules one PlayEventAtIndex call per entry with Invoke, and
 * the shared index makes the nth call that fires run the nth entry.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class RepeatedEvent : MonoBehaviour
{

    public bool onStart;

    Shaker camerasShaker;

    /// <summary>
    /// Next entry to play; reset by Trigger and advanced after each call.
    /// </summary>
    int index;

    [System.Serializable]
    public class DelayedEventWithSound
    {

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
    }

    public List<DelayedEventWithSound> delayedEventsWithSound = new List<DelayedEventWithSound>();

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
        index = 0;
        // Pending calls from an earlier Trigger are cancelled so they do not advance the index of
        // this run.
        CancelInvoke("PlayEventAtIndex");

        for (int i = 0; i < delayedEventsWithSound.Count; i++)
        {
            // Calls fire in time order but run entries in list order, so the list must be sorted
            // by ascending delay for each delay to belong to its entry. Example: delays 0.2 and 1
            // play entry 0 at 0.2 s and entry 1 at 1 s.
            Invoke("PlayEventAtIndex", delayedEventsWithSound[i].delay);
        }
    }

    void PlayEventAtIndex()
    {
        if (delayedEventsWithSound[index].firedEvent != null)
        {
            delayedEventsWithSound[index].firedEvent.Invoke();
        }

        if (delayedEventsWithSound[index].sound_name != string.Empty)
        {
            MasterAudio.PlaySoundAndForget(delayedEventsWithSound[index].sound_name, 
                                           delayedEventsWithSound[index].sound_volume, 
                                           delayedEventsWithSound[index].sound_pitch);
        }

        // Shaking needs both a positive duration and intensity, plus a CamerasShaker found in
        // Start.
        if (camerasShaker && delayedEventsWithSound[index].shake_duration > 0 && delayedEventsWithSound[index].shake_intensity > 0)
        {
            camerasShaker.ShakeOrder(delayedEventsWithSound[index].shake_intensity,
                                      delayedEventsWithSound[index].shake_duration);
        }

        index++;
    }

}
