/*
 * Blends audioMixer to the snapshot named destinationSnapshot, over transitionDuration or a
 * caller-given duration; onStart runs it once from Start.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;


public class AudioMixerSnapshotTransition : MonoBehaviour {

	public bool onStart;
	[Space(10)]
	public AudioMixer audioMixer;
	public string destinationSnapshot;
    public float transitionDuration;

	void Start(){
		if (onStart) {
			onStart = false;
			Launch ();
		}
	}

	public void Launch () {
		audioMixer.FindSnapshot (destinationSnapshot).TransitionTo (transitionDuration);
	}

	public void Launch_withCustomDuration(float requestedDuration) {
		audioMixer.FindSnapshot (destinationSnapshot).TransitionTo (requestedDuration);
	}
}
