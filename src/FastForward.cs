/*
 * While fastForwardKey is held, sets Time.timeScale to fastForward_factor and, if enabled and
 * assigned, calls EnablePermanently on the aircraft Invincibility. Releasing the key restores
 * scale 1 and calls Disable.
 */
using UnityEngine;

public class FastForward : MonoBehaviour {

	[HeaderAttribute("Keyboard Settings")]
	public KeyCode fastForwardKey;

	[HeaderAttribute("Aircraft Invincibility")]
	public bool enableAircraftInvincibility;
	public Invincibility aircraftInvincibility;

    [HeaderAttribute("Time Settings")]
    public float fastForward_factor = 15.0f;
	private float factor = 1.0f;
		
	private void Update ()
	{
		if(Input.GetKeyDown(fastForwardKey))
		{
			factor = fastForward_factor;
			if(enableAircraftInvincibility && aircraftInvincibility)
				aircraftInvincibility.EnablePermanently();
			Time.timeScale = factor;
		}
		
		if(Input.GetKeyUp(fastForwardKey))
		{
			factor = 1.0f;
			if(enableAircraftInvincibility && aircraftInvincibility)
				aircraftInvincibility.Disable();
			Time.timeScale = factor;
		}
	}
}
