/*
 * An inspector event, set up and invoked like a UnityEvent.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class ExtendedEvent : UnityEvent
{
}
