// Stand-in for Unity's audio types (UnityEngine.AudioSource, AudioListener, AudioReverbZone, and
// UnityEngine.Audio.AudioMixer with its snapshots): they hold their state and play nothing.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioReverbZone : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // Not Unity API: the snapshot of the last transition and its duration.
        public AudioMixerSnapshot transitionedTo;
        public float transitionTime;

        public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name, audioMixer = this }; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            audioMixer.transitionedTo = this;
            audioMixer.transitionTime = timeToReach;
        }
    }
}

namespace UnityEngine.Video
{
    public delegate void EventHandler(VideoPlayer source);

    // Plays nothing; the host raises loopPointReached (a plain delegate field here) itself.
    public sealed class VideoPlayer : Behaviour
    {
        public float targetCameraAlpha = 1f;
        public bool isPrepared { get; private set; }
        public EventHandler loopPointReached;

        public void Prepare() { isPrepared = true; }
    }
}
