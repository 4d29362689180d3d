/*
 * Destroys its GameObject lifetime seconds after Start when onStart is set; DestroySelf accepts
 * any delay.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour {

	public bool onStart = true;
    public float lifetime = 5.0f;

    private void Start ()
    {
		if(onStart)
        	DestroySelf(lifetime);
    }

    public void DestroySelf (float delay)
    {
        Destroy(gameObject, delay);
    }
}
