/*
 * Disables the MonoBehaviour named componentType on this object deactivationDelay seconds after
 * Start.
 */
using UnityEngine;

public class DeactivateComponentDelayed : MonoBehaviour {

	public string componentType;
	public float deactivationDelay;

	void Start () {
		Invoke ("DeactivateComponent", deactivationDelay);
	}

	void DeactivateComponent() {
		(GetComponent (componentType) as MonoBehaviour).enabled = false;
	}

}
