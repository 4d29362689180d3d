using UnityEngine;

/* This script shakes the gameobject it is on, if it is ordered to do so. */

public class Shaker : MonoBehaviour
{
    /* If true, shakes the gameobject constantly from its start. */
    public bool shakeOnStart = false;

    /* If true, shakes the gameobject constantly, indefinitely. */
    public bool shakeInfinitely = false;

    /* If true, shakes the gameobject regardless of the global time scale settings. */
    public bool ignoreTimeScale = false;


    /* Amount of time, in seconds, that the gameobject must keep shaking. */
    public float shakeTime = 1;
    /* Intensity of thw shake. */
    public float intensity = 0.1f;
    /* Time, in seconds, that must elapse between two shakes. */
    public float timeBetweenJiggles = 0.01f;
    /* Ratio of shaking magnitudes of the X axis and Y axis. */
    [Space(10f)]
    public Vector2 shakeAxis = Vector2.one;

    /* If true, the object was ordered to shake recently and has not reached its destined duration. */
    private bool shake = false;
    /* If true, resets the object back to its initial position. */
    private bool resetToInitialPosition;
    
    /* Initial position of the gameobject. */
    private Vector3 initialPos;
    
    /* Passed time from once the object starts to shake. */
    private float timeSinceShakeOrder = 0;
    /* Passed time from once the object last shakes. */
    private float timeSincelastJiggle = 0;
	
	private float initialShakeTime;
	private float initialShakeIntensity;

    private float lastRealtimeSinceStartup;

    [HideInInspector]
    public bool currentlyUsingCustomIntensity;


    /* Sets the shake intensity to supplied value. */
    public void SetIntensity(float requestedIntensity)
    {
        intensity = requestedIntensity;
    }

    public void SetShakeTime(float requestedShakeTime)
    {
        shakeTime = requestedShakeTime;
    }
    
    
    private void Awake()
    {
		initialShakeTime = shakeTime;
		initialShakeIntensity = intensity;
		
        initialPos = this.transform.localPosition;
        shake = shakeOnStart;

        lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        
    }

    /* Orders the gameobject to start to shake. */
    public void ShakeOrder()
    {
        /* Take the initial position again. */
        if (!shake)
        {
            initialPos = this.transform.localPosition;
        }

        shake = true;
        timeSinceShakeOrder = 0;

    }
    /* Orders the gameobject to start to shake. */
    public void ShakeOrder(float requestedIntensity, float requestedShakeTime = 1)
    {
        /* If there is no shaking process ongoing or the new intensity is higher than the ongoging one. */
        if (!shake || requestedIntensity >= intensity)
        {
            /* Take the initial position again. */
            if (!shake)
            {
                initialPos = this.transform.localPosition;
            }

            shake = true;
            timeSinceShakeOrder = 0;
            intensity = requestedIntensity;
            shakeTime = requestedShakeTime;
            currentlyUsingCustomIntensity = true;
        }
    }

    public void ShakeOrder_customTime(float requestedShakeTime)
    {
        shakeTime = requestedShakeTime;
        ShakeOrder(intensity, shakeTime);
    }

    public void ShakeOrder_customIntensity(float requestedShakeIntensity)
    {
        intensity = requestedShakeIntensity;
        ShakeOrder(intensity, shakeTime);
    }

    /* Orders the gameobject to stop shaking. */
    public void StopShaking()
    {
        shake = false;
        resetToInitialPosition = true;
    }

    
    private void LateUpdate()
    {
        float deltaTime = 0;

        if (!ignoreTimeScale)
        {
            deltaTime = Time.deltaTime;
        }
        else
        {
            deltaTime = Time.realtimeSinceStartup - lastRealtimeSinceStartup;
            lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        }

        if (shake)
        {
            if (!shakeInfinitely)
            {
                timeSinceShakeOrder += deltaTime;
            }

            timeSincelastJiggle += deltaTime;

            if (timeSinceShakeOrder > shakeTime)
            {
                shake = false;
                timeSincelastJiggle = 0;
                if (!shakeInfinitely)
                {
                    timeSinceShakeOrder += deltaTime;
                }

                resetToInitialPosition = true;
            }
        }
        
        /* If it is time to shake... */
        if (shake && timeSincelastJiggle > timeBetweenJiggles)
        {
            Vector3 shakeForce = Random.insideUnitCircle * intensity;

            shakeForce = new Vector3(shakeForce.x * shakeAxis.x, shakeForce.y * shakeAxis.y, 0);

            this.transform.localPosition = initialPos + shakeForce;

            timeSincelastJiggle = 0;
        }

        /* Reset the object back to its initial position, when the shaking orders ended. */
        if (resetToInitialPosition)
        {
            this.transform.localPosition = initialPos;
            resetToInitialPosition = false;
        }
        
		if(!shake)
		{
			shakeTime = initialShakeTime;
			intensity = initialShakeIntensity;
            currentlyUsingCustomIntensity = false;
        }
	}
}
