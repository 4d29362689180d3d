/*
 * Switches the Colorful Glitch, Negative and Grayscale camera components on for a set time.
 * UseEffect matches the effect name in any letter case and stores the duration in a shared field.
 * It then runs the matching activate-then-deactivate method, which enables the component and
 * schedules its disable with Invoke. UseEffectDelayed schedules that same method after a delay.
 * Every Invoke and CancelInvoke names its method as a string, so these strings must keep matching
 * the method names.
 */
using UnityEngine;
using Colorful;


public class CameraEffectsTriggerer : MonoBehaviour
{
    public Glitch glitchComponent; //Use this for public ref.
    public Negative negativeComponent;
    public Grayscale grayscaleComponent;

    /// <summary>
    /// Shared by every effect: each activate-then-deactivate method reads the value stored by the
    /// most recent UseEffect or UseEffectDelayed call.
    /// </summary>
    float duration;

	public void UseEffect(string effect, float requestedDuration)
    {
        // A duration of exactly zero does nothing, not even the "No Matching Effect" log.
        if(requestedDuration != 0)
        {
            duration = requestedDuration;
            if (effect.ToLower() == "glitch")
            {
                ActivateThenDeactivate_Glitch();
            }
            else if (effect.ToLower() == "negative")
            {
                ActivateThenDeactivate_Negative();
            }
            else if (effect.ToLower() == "grayscale")
            {
                ActivateThenDeactivate_Grayscale();
            }
            else
            {
                Debug.Log("No Matching Effect");
            }
        }
    }

    private void ActivateGlitch()
    {
        glitchComponent.enabled = true;
    }

    private void DeactivateGlitch()
    {
        glitchComponent.enabled = false;
    }

    private void ActivateNegative()
    {
        negativeComponent.enabled = true;
    }

    private void DeactivateNegative()
    {
        negativeComponent.enabled = false;
    }
        
    private void ActivateGrayscale()
    {
        grayscaleComponent.enabled = true;
    }

    private void DeactivateGrayscale()
    {
        grayscaleComponent.enabled = false;
    }

    private void ActivateThenDeactivate_Glitch()
    {
        ActivateGlitch();
        // Cancelling first makes a repeated call extend the effect rather than end it early:
        // glitch for 0.25 s at time 0 and again at 0.1 stays on until 0.35.
        CancelInvoke("DeactivateGlitch");
        Invoke("DeactivateGlitch", duration);
    }

    private void ActivateThenDeactivate_Negative()
    {
        ActivateNegative();
        CancelInvoke("DeactivateNegative");
        Invoke("DeactivateNegative", duration);
    }

    private void ActivateThenDeactivate_Grayscale()
    {
        ActivateGrayscale();
        CancelInvoke("DeactivateGrayscale");
        Invoke("DeactivateGrayscale", duration);
    }

    /// <summary>
    /// The duration is stored now but read only when the delayed method fires, so a UseEffect call
    /// in between changes it. Unknown names are ignored without a log.
    /// </summary>
    public void UseEffectDelayed(string effect, float requestedDuration, float delay)
    {
        duration = requestedDuration;
        if (effect.ToLower() == "glitch")
        {
            Invoke("ActivateThenDeactivate_Glitch", delay);
        }
        else if (effect.ToLower() == "negative")
        {
            Invoke("ActivateThenDeactivate_Negative", delay);
        }
        else if (effect.ToLower() == "grayscale")
        {
            Invoke("ActivateThenDeactivate_Grayscale", delay);
        }
    }
}
