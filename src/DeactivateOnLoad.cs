/*
 * Deactivates its own GameObject in Start, after its Awake and OnEnable have run.
 */
using UnityEngine;

public class DeactivateOnLoad : MonoBehaviour {

	// Use this for initialization
	void Start () {
        gameObject.SetActive(false);
    }
	
}
