using UnityEngine;

/* This script acts as an intermediary the activators and a Shaker script. */

public class ShakeOrderer : MonoBehaviour
{
    public Shaker shaker;
	
	public float shakeIntensity = 0.1f;
	public float shakeDuration = 0.1f;

    private void Start()
    {

    }

    public void ShakeOrder()
    {
		if(shaker && shakeDuration > 0f && shakeIntensity > 0f)
			shaker.ShakeOrder(shakeIntensity, shakeDuration);
    }

}
