/*
 * Shows one object of the list at a time: each SwitchToNext call hides them all, then shows the
 * next one in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateGOsProgressively : MonoBehaviour {

    int currentIndex;
	public List<GameObject>gameObjects = new List<GameObject>();
	public bool loop = true;

    public void SwitchToNext()
    {
        if (loop)
        {
            // With loop on, passing the end wraps to the first; with it off, calls past the end
            // change nothing and the last stays shown.
            if (currentIndex >= gameObjects.Count)
            {
                currentIndex = 0;
            }
        }
        if (currentIndex < gameObjects.Count)
        {
            for (int j = 0; j < gameObjects.Count; j++)
            {
                gameObjects[j].SetActive(false);
            }
            gameObjects[currentIndex].SetActive(true);
            currentIndex++;
        }
    }

}
