/*
 * Logs the real time elapsed since startup once, on the frame whose Time.frameCount equals 1.
 */
using UnityEngine;

public class StartTimeCounter : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        if (Time.frameCount == 1)
        {
            Debug.Log("Startup Time : " + Time.realtimeSinceStartup);
        }

	}
}
