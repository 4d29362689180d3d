/*
 * Relays each Unity lifecycle callback to a matching inspector-assigned UnityEvent and skips
 * unassigned ones. It also exposes a list of extra events that can be called by index.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class EventCaller : MonoBehaviour {
	
	public UnityEvent awake;
	public UnityEvent start;
	public UnityEvent onEnable;
	
	[SpaceAttribute(25.0f)]
	public UnityEvent update;
	public UnityEvent fixedUpdate;
	public UnityEvent lateUpdate;

	[SpaceAttribute(25.0f)]
	public UnityEvent onDisable;
	public UnityEvent onDestroy;

	[SpaceAttribute(25.0f)]
	public List<UnityEvent> customEvents = new List<UnityEvent>();
	
	/// <summary>
	/// Set by OnApplicationQuit so the onDestroy event stays silent while the application shuts
	/// down.
	/// </summary>
	private bool applicationIsQuitting = false;
	
	private void Awake ()
	{
		if(awake != null)
			awake.Invoke();
	}
	
	private void Start ()
	{
		if(start != null)
			start.Invoke();
	}

	/// <summary>
	/// Unity calls this after Awake and again on every re-enable, so this event can fire many
	/// times.
	/// </summary>
	private void OnEnable ()
	{
		if(onEnable != null)
			onEnable.Invoke();
	}
	
	private void Update ()
	{
		if(update != null)
			update.Invoke();
	}

	private void FixedUpdate ()
	{
		if(fixedUpdate != null)
			fixedUpdate.Invoke();
	}

	private void LateUpdate ()
	{
		if(lateUpdate != null)
			lateUpdate.Invoke();
	}
	
	private void OnDisable ()
	{
		if(onDisable != null)
		{
			onDisable.Invoke();
		}
	}
	
	private void OnDestroy ()
	{
		if(!applicationIsQuitting  && onDestroy != null)
			onDestroy.Invoke();
	}

	private void OnApplicationQuit ()
    {
        applicationIsQuitting = true ;
    }

	/// <summary>
	/// Invokes the event at index; an index at or past the end of the list does nothing.
	/// </summary>
	public void CallEvent (int index)
	{
		if(index < customEvents.Count)
			customEvents[index].Invoke();
	}
}
