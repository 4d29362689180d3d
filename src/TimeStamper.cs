/*
 * Can log Time.time every frame, and on each press of stampKey logs a numbered stamp counting from
 * 0, such as 0 : 3.5.
 */
using UnityEngine;

public class TimeStamper : MonoBehaviour {

    public bool logTime = false;

    [Space(10)]

    public bool logStamp = false;

    public KeyCode stampKey;
    int stampIndex = 0;

    // -------------------------------------------------- //

    void Start () {
		
	}
	
	void Update () {

        if (logTime) {

            Debug.Log (Time.time);

        }


        if (logStamp && Input.GetKeyDown(stampKey)) {

            Debug.Log (stampIndex + " : " + Time.time);

            stampIndex += 1;

        }
        	
	}
}
