/*
 * Fires a UnityEvent after a delay and can repeat it. Under scaled time it uses
 * MonoBehaviour.Invoke; when ignoreTimeScale is set, an unscaled timer advanced in Update does the
 * counting. Restart arms the first firing, ExecuteEvent fires and re-arms for later waves, and
 * Stop cancels both modes.
 */
using UnityEngine;
using UnityEngine.Events;

public class DelayedEvent : MonoBehaviour {

	[HeaderAttribute("Startup Settings")]
	public bool onStart = true;
	public bool cancelOnDisabled;
	public float delay = 2.0f;
	
	[HeaderAttribute("Time Settings")]
	public bool ignoreTimeScale;
	public float waitTime;
	
	[HeaderAttribute("Loop Settings")]
	public int waves = 1;
	
	[HeaderAttribute("Event Settings")]
	public UnityEvent delayedEvent;
	
	private float realtimeSinceStartup;
	private float lastRealtimeSinceStartup;
	private bool executed = true;
	
	private void Start ()
	{
		if(onStart)
			Restart();
	}
	
	private void Update ()
	{
		if(ignoreTimeScale && !executed)
		{
			float realtimeSinceStartupDelta = Time.realtimeSinceStartup - lastRealtimeSinceStartup;
			realtimeSinceStartup += realtimeSinceStartupDelta;
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			if(realtimeSinceStartup >= delay)
				ExecuteEvent();
		}
	}

	private void ExecuteEvent ()
	{
		executed = true;
		delayedEvent.Invoke();
		if(waves > 0)
			waves -= 1;
		if(waves > 0 || waves <= -1)
		{
			if(ignoreTimeScale)
			{
				// Pre-loads the timer so the next firing comes after waitTime: delay 2 and
				// waitTime 0.5 start it at 1.5.
				realtimeSinceStartup = delay - waitTime;
				executed = false;
			}
			else
				Invoke("ExecuteEvent", waitTime);
		}
	}

	public void Restart ()
	{
		if(!ignoreTimeScale)
		{
			CancelInvoke("ExecuteEvent");
			Invoke("ExecuteEvent", delay);
		}
		else
		{
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			realtimeSinceStartup = 0;
			executed = false;
		}
	}

	public void Stop ()
	{
		CancelInvoke("ExecuteEvent");
		executed = true;
	}
	
	private void OnDisable ()
	{
		if(cancelOnDisabled)
		{
			Stop();
		}
	}
}
