/*
 * Schedules a burst of invokeCount UnityEvent calls over timeSpan seconds, spaced by an animation
 * curve, with tamer cutting off the later share of them.
 */
using UnityEngine;
using UnityEngine.Events;

public class FrequentEvent : MonoBehaviour {

	[SpaceAttribute(10.0f)]
	public float initiationDelay;

	[SpaceAttribute(10.0f)]
	public UnityEvent requestedEvent;

	public bool launch = true;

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
		for(int i = 1; i <= invokeCount; i++)
		{
			// With invokeCount 10 and tamer 0.5, only calls 1 to 5 are scheduled; call i fires at
			// curve(i/10) times timeSpan, with negative results clamped to 0.
			if((float)i / (float)invokeCount <= tamer)
			{
				float delayForInvokeEvent = invokesOverTimeSpan.Evaluate((float)i / (float)invokeCount) * timeSpan;
				Invoke("InvokeEvent", Mathf.Max(0.0f, delayForInvokeEvent));
			}
		}
	}

	private void InvokeEvent ()
	{
		requestedEvent.Invoke();
	}
}
