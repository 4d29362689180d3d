/*
 * Plays a named MasterAudio sound several times over timeSpan, spaced by a curve. Volume and pitch
 * for each play are read from curves at that play's progress through the count.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class FrequentSoundEvent : MonoBehaviour {

	public bool launch = true;

	[SpaceAttribute(10.0f)]
	public float initiationDelay;

	[SpaceAttribute(10.0f)]
	public string soundName;
	[SpaceAttribute(10.0f)]
	public AnimationCurve volumeOverInvokes;
	
	public AnimationCurve pitchOverInvokes;
	
	/// <summary>
	/// Counts plays since the last Launch and is shared by all pending calls, so calling Launch
	/// again mid-burst restarts the volume and pitch curves.
	/// </summary>
	private int currentInvokeCount;

	public float timeSpan = 2.0f;
	public int invokeCount = 10;
	
	public AnimationCurve invokesOverTimeSpan = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	
	[RangeAttribute(0.0f, 1.0f)]
	public float tamer = 1.0f;

	private void Start ()
	{
		if(launch)
		{
			Invoke("Launch", initiationDelay);
			launch = false;
		}
	}

	public void Launch ()
	{
		currentInvokeCount = 0;
		
		for(int i = 1; i <= invokeCount; i++)
		{
			if((float)i / (float)invokeCount <= tamer)
			{
				float delayForInvokeEvent = invokesOverTimeSpan.Evaluate((float)i / (float)invokeCount) * timeSpan;
				Invoke("InvokeSoundEvent", Mathf.Max(0.0f, delayForInvokeEvent));
			}
		}
	}

    private void InvokeSoundEvent ()
    {
        currentInvokeCount += 1;
        // Progress divides by invokeCount even when tamer limits the plays, so with tamer 0.5 the
        // curves are read only up to 0.5.
        float progress = (float) currentInvokeCount / (float) invokeCount;
        float volume = volumeOverInvokes.Evaluate(progress);
        float pitch = pitchOverInvokes.Evaluate(progress);
        MasterAudio.PlaySoundAndForget(soundName, volume, pitch);
    }
}
