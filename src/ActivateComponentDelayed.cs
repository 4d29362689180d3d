/*
 * Enables the MonoBehaviour named componentType on this object activationDelay seconds after
 * Start.
 */
using UnityEngine;

public class ActivateComponentDelayed : MonoBehaviour {

	public string componentType;
	public float activationDelay;

	void Start () {
		Invoke ("ActivateComponent", activationDelay);
	}

	void ActivateComponent() {
		(GetComponent (componentType) as MonoBehaviour).enabled = true;
	}
}
