// Stand-in for the Master Audio middleware (DarkTonic.MasterAudio): a MasterAudio component on the
// GameObject named "MasterAudio"; the static calls play a sound group by name as a variation (a
// child object with an AudioSource carrying volume and pitch) that stays playing until stopped,
// paused or faded out, and every play is kept in a list that a run can read. No sound is made.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    // Not Master Audio API: one play, as the host reads it.
    public struct PlayedSound
    {
        public string group;
        public float volume;
        public float pitch;
        public float time;
    }

    public class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation { get; internal set; }
    }

    public class SoundGroupVariation : MonoBehaviour
    {
        public float fadeOutTime = 1f;

        public AudioSource VarAudio { get { return GetComponent<AudioSource>(); } }

        public bool IsPlaying { get { return VarAudio.isPlaying; } }

        public void Pause() { VarAudio.Pause(); }

        public void Stop() { VarAudio.Stop(); }

        public void FadeOutNow() { VarAudio.DOFade(0f, fadeOutTime).OnComplete(Stop); }
    }

    public class MasterAudio : MonoBehaviour
    {
        // Not Master Audio API: what was played, and each bus's volume.
        public static readonly List<PlayedSound> Played = new List<PlayedSound>();
        public static readonly Dictionary<string, float> BusVolumes = new Dictionary<string, float>();

        static MasterAudio()
        {
            Host.Resetting += () => { Played.Clear(); BusVolumes.Clear(); MasterVolumeLevel = 1f; };
        }

        public static float MasterVolumeLevel { get; set; } = 1f;

        static MasterAudio Instance
        {
            get
            {
                GameObject go = GameObject.Find("MasterAudio");
                MasterAudio instance = go != null ? go.GetComponent<MasterAudio>() : null;
                if (instance == null) Debug.LogError("There is no MasterAudio prefab in this Scene.");
                return instance;
            }
        }

        static bool Record(string sType, float volumePercentage, float? pitch)
        {
            if (Instance == null) return false;
            Played.Add(new PlayedSound { group = sType, volume = volumePercentage, pitch = pitch ?? 1f, time = Time.time });
            return true;
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return Record(sType, volumePercentage, pitch);
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            if (!Record(sType, volumePercentage, pitch)) return null;
            GameObject go = new GameObject(sType);
            go.transform.SetParent(Instance.transform, false);
            AudioSource source = go.AddComponent<AudioSource>();
            source.volume = volumePercentage;
            source.pitch = pitch ?? 1f;
            source.Play();
            return new PlaySoundResult { ActingVariation = go.AddComponent<SoundGroupVariation>() };
        }

        public static void PauseSoundGroup(string sType)
        {
            MasterAudio instance = Instance;
            if (instance == null) return;
            foreach (SoundGroupVariation variation in instance.GetComponentsInChildren<SoundGroupVariation>())
                if (variation.name == sType) variation.Pause();
        }

        public static void SetBusVolumeByName(string busName, float newVolume)
        {
            BusVolumes[busName] = newVolume;
        }
    }
}
