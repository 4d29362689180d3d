/*
 * Tracks an object's crossings of triggers tagged OffscreenDestroyer: leaving one sets a lasting
 * flag and clears isOffscreen, and OffscreenDestroyer reads the flag on later entry.
 */
using UnityEngine;

public class OffscreenDestroyFlag : MonoBehaviour {

	public float offscreenDestructionDelay;
	bool flag;
	bool isOffscreen;

	void OnTriggerExit2D(Collider2D returnedCollider)
	{
		if (returnedCollider.tag == "OffscreenDestroyer") {
			flag = true;
			isOffscreen = false;
		}
	}

	public bool GetFlag()
	{
		return flag;
	}

	public void SetOffscreen(bool requestedOffscreen)
	{
		isOffscreen = requestedOffscreen;
	}

	public bool IsOffscreen()
	{
		return isOffscreen;
	}
}
