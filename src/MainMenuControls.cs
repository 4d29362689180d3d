/*
 * Runs a main menu with three key-driven controls (launch, logs, options) and a quit input, each
 * moving from idle to hover on key down and to press on key up. CreateControls builds a fresh
 * control set from a prefab, copies its parts out of a MainMenuControlsReferencer, resets every
 * input flag and schedules each control's reveal with Invoke. Update polls input only while the
 * level loader reports the main menu. Hovering one control fades the others out and shuts off
 * their input, so only one control can be pressed. Pressing logs or options starts a fade tween
 * and, after a delay, spawns the elites log or options screen; the elites log can lead on to a
 * world log and back. Leaving a screen only sets a request flag here, and the screen is destroyed
 * when Finish_ReturnToMainMenu or Destroy_WorldLog runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// Main Menu Controls: Display The Launching Button In The Middle As A Gun | + Play Animations After Getting Hovered | +  Press These Anims After Pressing | + On Button Up => Load Level

public class MainMenuControls : MonoBehaviour
{

	[Header("Dependencies")]

	public GameObject controlsAccumulator_prefab;
	/// <summary>
	/// The spawned control set; CreateControls destroys the previous one before making a new one,
	/// so this component keeps at most one set under its transform.
	/// </summary>
	GameObject controlsAccumulator_currentInstance;

	public LevelLoader levelLoader;

	public Shaker camerasShaker;

	public CameraEffectsTriggerer cameraEffectsTriggerer;

	[Space(10)]

	public UnityEngine.Events.UnityEvent launchControl_onShowEvent;

	/// <summary>
	/// Each control has idle, hover and press objects; Update changes state by deactivating one and
	/// activating the next, and reads activeInHierarchy as the current state.
	/// </summary>
	GameObject launchControl_idle;
	GameObject launchControl_hover;
	GameObject launchControl_press;

	DOTweenAnimation launchControl_disappearTween;

	/// <summary>
	/// The accept flags gate each control's input and are set only by the Show methods or
	/// SetInputValidity; the hovered flag makes a key up count only after a key down on the same
	/// control.
	/// </summary>
	bool accept_launchControl_input = false;
	bool launchControl_hovered = false;

	[Space(10)]

	public UnityEngine.Events.UnityEvent logsControl_onShowEvent;

	GameObject logsControl_idle;
	GameObject logsControl_hover;
	GameObject logsControl_press;

	[Space(10)]

	public DOTweenAnimation logsControl_fadeRectangleTween;
	public DOTweenAnimation worldLog_fadeRectangleTween;

	DOTweenAnimation logsControl_disappearTween;

	[Space(10)]

	public GameObject elitesLog_prefab;
	public GameObject worldLog_prefab;

	public ObjectSpawner elitesLog_spawner;
	public ObjectSpawner worldLog_spawner;

	ElitesLog elitesLog_currentInstance;
	WorldLog worldLog_currentInstance;

	/// <summary>
	/// True from the Left press in the elites log until a new elites log is spawned, so a held or
	/// repeated Left schedules at most one world log.
	/// </summary>
	bool elitesLog_creationInvoked = false;

	bool accept_logsControl_input = false;
	bool logsControl_hovered = false;

	/// <summary>
	/// Shared by the elites log and options screen returns; it blocks repeat requests and is
	/// cleared by CreateControls and by both Finish_ReturnToMainMenu_From methods.
	/// </summary>
	bool requestedReturnToMainMenu = false;
	bool requestedToReturnToElitesLog = false;

	[Space(10)]

	public UnityEngine.Events.UnityEvent optionsControl_onShowEvent;

	GameObject optionsControl_idle;
	GameObject optionsControl_hover;
	GameObject optionsControl_press;

	[Space(10)]

	public DOTweenAnimation optionsControl_fadeRectangleTween;

	DOTweenAnimation optionsControl_disappearTween;

	[Space(10)]

	public GameObject optionsScreen_prefab;

	public ObjectSpawner optionsScreen_spawner;

	OptionsScreen optionsScreen_currentInstance;

	bool accept_optionsControl_input = false;
	bool optionsControl_hovered = false;

	[Space(10)]

	public QuitGame quitGame;


	[Header("Achievements Settings")]

	public UnityEngine.Events.UnityEvent checkAchievementsEvent;


	[Header("Launch Control Settings")]

	public float launchControls_show_delay = 1;

	[Space(10)]

	public float launchControl_hover_shakeIntensity = 0.25f;
	public float launchControl_hover_effectsTime = 0.25f;

	public float launchControl_press_shakeIntensity = 0.25f;
	public float launchControl_press_effectsTime = 0.25f;


	[Header("Logs Control Settings")]

	public float logsControls_show_delay = 1;

	[Space(10)]

	public float logsControl_hover_shakeIntensity = 0.25f;
	public float logsControl_hover_effectsTime = 0.25f;

	public float logsControl_press_shakeIntensity = 0.25f;
	public float logsControl_press_effectsTime = 0.25f;

	/// <summary>
	/// Seconds from starting a fade tween to spawning the next screen; these are used as Invoke
	/// delays.
	/// </summary>
	public float logsControl_elitesLogSpawn_delayFromFade = 1f;
	public float logsControl_worldLogSpawn_delayFromFade = 1f;

	public float worldLog_elitesLogSpawn_delayFromFade = 1f;


	[Header("Options Control Settings")]

	public float optionsControls_show_delay = 1;

	[Space(10)]

	public float optionsControl_hover_shakeIntensity = 0.25f;
	public float optionsControl_hover_effectsTime = 0.25f;

	public float optionsControl_press_shakeIntensity = 0.25f;
	public float optionsControl_press_effectsTime = 0.25f;

	public float optionsControl_optionsScreenSpawn_delayFromFade = 1f;


	[Header("Quit Control Settings")]

	public float quitControls_show_delay = 1;


	public void CreateControls_Delayed(float requestedDelay)
	{
		// Invoke looks the method up by its name string, so renaming CreateControls breaks this
		// call without a compile error.
		Invoke("CreateControls", requestedDelay);

	} // CreateControls_Delayed () End

	public void CreateControls ()
	{
		// Removes the old set so a repeated call does not leave two sets of controls under this
		// transform.
		if(controlsAccumulator_currentInstance != null) Destroy(controlsAccumulator_currentInstance);

		controlsAccumulator_currentInstance = Instantiate(controlsAccumulator_prefab);
		// Parenting first and then zeroing localPosition places the set at this object's origin.
		controlsAccumulator_currentInstance.transform.parent = transform;
		controlsAccumulator_currentInstance.transform.localPosition = Vector3.zero;


		// The prefab root must carry this component; if GetComponent returns null, the reads below
		// throw NullReferenceException.
		MainMenuControlsReferencer referencer = controlsAccumulator_currentInstance.GetComponent<MainMenuControlsReferencer>();

		launchControl_idle = referencer.launchControl_idle;
		launchControl_hover = referencer.launchControl_hover;
		launchControl_press = referencer.launchControl_press;

		launchControl_disappearTween = referencer.launchControl_disappearTween;


		logsControl_idle = referencer.logsControl_idle;
		logsControl_hover = referencer.logsControl_hover;
		logsControl_press = referencer.logsControl_press;

		logsControl_disappearTween = referencer.logsControl_disappearTween;


		optionsControl_idle = referencer.optionsControl_idle;
		optionsControl_hover = referencer.optionsControl_hover;
		optionsControl_press = referencer.optionsControl_press;

		optionsControl_disappearTween = referencer.optionsControl_disappearTween;


		// All flags start false, so no control reacts before its own show delay has elapsed.
		accept_launchControl_input = false;
		launchControl_hovered = false;

		accept_logsControl_input = false;
		logsControl_hovered = false;
		requestedReturnToMainMenu = false;

		accept_optionsControl_input = false;
		optionsControl_hovered = false;

		quitGame.AllowTakingInput(false);


		// Four independent timers, each with its own delay; for example, delays of 1, 1.5 and 2
		// reveal launch, then logs, then options.
		Invoke("LaunchControl_Show", launchControls_show_delay);

		Invoke("LogsControl_Show", logsControls_show_delay);

		Invoke("OptionsControl_Show", optionsControls_show_delay);

		Invoke("QuitControl_Show", quitControls_show_delay);


		// Runs at once, not after the show delays.
		checkAchievementsEvent.Invoke();

	} // CreateControls () End

	/// <summary>
	/// Makes the idle state visible and fires the show event before enabling input, so input only
	/// works once the control can be seen.
	/// </summary>
	public void LaunchControl_Show ()
	{
		launchControl_idle.SetActive(true);

		launchControl_onShowEvent.Invoke();

		// Unlock Controls Input => (InputBundle.GetKeyDown(KeyCodeBundles.Fire)
        accept_launchControl_input = true;

	} // LaunchControl_Show () End

	public void LogsControl_Show ()
	{
		logsControl_idle.SetActive(true);

		logsControl_onShowEvent.Invoke();

		// Unlock Controls Input => (InputBundle.GetKeyDown(KeyCodeBundles.Fire)
		accept_logsControl_input = true;

	} // LogsControl_Show () End

	public void OptionsControl_Show ()
	{
		optionsControl_idle.SetActive(true);

		optionsControl_onShowEvent.Invoke();

		// Unlock Controls Input => (InputBundle.GetKeyDown(KeyCodeBundles.Fire)
		accept_optionsControl_input = true;

	} // OptionsControl_Show () End

	public void QuitControl_Show ()
	{
		quitGame.AllowTakingInput(true);

	} // QuitControl_Show () End


	// inputValidity()'dependent updates

	void Update ()
    {
    	// Outside the main menu no menu input is read at all, including the returns from open
    	// screens.
    	if(levelLoader.isInMainMenu)
    	{
    		if(accept_launchControl_input)
    		{
		    	// Both Up and Fire hover the launch control; requiring idle active and hover
		    	// inactive stops a held key from triggering again.
		    	if(InputBundle.GetKeyDown(KeyCodeBundles.Up) || InputBundle.GetKeyDown(KeyCodeBundles.Fire))
				{
					if(launchControl_idle.activeInHierarchy && !launchControl_hover.activeInHierarchy)
					{
						launchControl_idle.SetActive(false);
						launchControl_hover.SetActive(true);
						camerasShaker.ShakeOrder(launchControl_hover_shakeIntensity, launchControl_hover_effectsTime);

						// Hovering launch commits to it: the other two controls play their
						// Disappear tween and lose input, and quit input is turned off.
						logsControl_disappearTween.DORestartById("Disappear");
						optionsControl_disappearTween.DORestartById("Disappear");

						accept_logsControl_input = false;
						accept_optionsControl_input = false;
						quitGame.AllowTakingInput(false);

						launchControl_hovered = true;
					}
				}

				if(InputBundle.GetKeyUp(KeyCodeBundles.Up) || InputBundle.GetKeyUp(KeyCodeBundles.Fire))
				{
					// Either key's release counts, but only after this control was hovered and
					// before it is pressed.
					if(launchControl_hover.activeInHierarchy && !launchControl_press.activeInHierarchy && launchControl_hovered)
					{
						launchControl_hover.SetActive(false);
						launchControl_press.SetActive(true);
						camerasShaker.ShakeOrder(launchControl_press_shakeIntensity, launchControl_press_effectsTime);
						cameraEffectsTriggerer.UseEffect("Glitch", launchControl_press_effectsTime);

						// Launch input is then closed, so a second release cannot call
						// LaunchPressed again.
						levelLoader.LaunchPressed();

						accept_launchControl_input = false;
					}
				}
			}

			if(accept_logsControl_input)
    		{
		    	if(InputBundle.GetKeyDown(KeyCodeBundles.Left))
				{
					// The check is against the launch control's hover state, so Left cannot hover
					// logs while launch is hovered.
					if(logsControl_idle.activeInHierarchy && !launchControl_hover.activeInHierarchy)
					{
						logsControl_idle.SetActive(false);
						logsControl_hover.SetActive(true);
						camerasShaker.ShakeOrder(logsControl_hover_shakeIntensity, logsControl_hover_effectsTime);

						launchControl_disappearTween.DORestartById("Disappear");
						optionsControl_disappearTween.DORestartById("Disappear");

						accept_launchControl_input = false;
						accept_optionsControl_input = false;
						quitGame.AllowTakingInput(false);

						logsControl_hovered = true;
					}
				} // InputBundle.GetKeyDown(KeyCodeBundles.Left) End

				// Releasing Left after a logs hover presses it, starts the MoveForth fade and
				// schedules the elites log spawn after the configured delay.
				if(InputBundle.GetKeyUp(KeyCodeBundles.Left) && logsControl_hover.activeInHierarchy && !logsControl_press.activeInHierarchy && logsControl_hovered)
				{
					logsControl_hover.SetActive(false);
					logsControl_press.SetActive(true);
					camerasShaker.ShakeOrder(logsControl_press_shakeIntensity, logsControl_press_effectsTime);
					cameraEffectsTriggerer.UseEffect("Glitch", logsControl_press_effectsTime);

					logsControl_fadeRectangleTween.DORestartById("MoveForth");
					Invoke("Finish_LeftToRightFade", logsControl_elitesLogSpawn_delayFromFade);

					accept_logsControl_input = false;
				}
			}

			if(elitesLog_currentInstance != null)
			{
				// && binds tighter than ||, so this reads as Right with swiping allowed, or Exit
				// with exit-key swiping allowed.
				if(InputBundle.GetKeyDown(KeyCodeBundles.Right) && elitesLog_currentInstance.PlayerIsAllowedToSwipe() || InputBundle.GetKeyDown(KeyCodeBundles.Exit) && elitesLog_currentInstance.PlayerIsAllowedToSwipe_WithExitKey())
				{
					if(!requestedReturnToMainMenu)
					{
						// Only the MoveBack fade starts here; the elites log stays until
						// Finish_ReturnToMainMenu destroys it.
						logsControl_fadeRectangleTween.DORestartById("MoveBack");

						requestedReturnToMainMenu = true;

						elitesLog_currentInstance.Screen1_Hide_RightArrow();

						// Disable Swiping
						elitesLog_currentInstance.enabled = false;
					}
				}
			}

			// Left inside the elites log opens the world log; the old elites log is hidden and
			// disabled but its reference is kept.
			if(elitesLog_currentInstance != null && !elitesLog_creationInvoked)
			{
				if(elitesLog_currentInstance.PlayerIsAllowedToSwipe() && InputBundle.GetKeyDown(KeyCodeBundles.Left))
				{
					worldLog_fadeRectangleTween.DORestartById("MoveForth");

					// Hide Vital Parts On Elites Log Instance + Disable Swiping
					elitesLog_currentInstance.Screen1_Hide_LeftArrow();
					elitesLog_currentInstance.enabled = false;

					elitesLog_creationInvoked = true;

					Invoke("Finish_LeftToRightFade_ToWorldLog", logsControl_worldLogSpawn_delayFromFade);
				}
			}

			// Returning from the world log schedules a new elites log spawn, while the world log
			// itself waits for Destroy_WorldLog.
			if(worldLog_currentInstance != null)
			{
				if(InputBundle.GetKeyDown(KeyCodeBundles.Right) && worldLog_currentInstance.PlayerIsAllowedToSwipe() || InputBundle.GetKeyDown(KeyCodeBundles.Exit) && worldLog_currentInstance.PlayerIsAllowedToSwipe_WithExitKey())
				{
					if(!requestedToReturnToElitesLog)
					{
						worldLog_fadeRectangleTween.DORestartById("MoveBack");

						requestedToReturnToElitesLog = true;

						Invoke("Finish_FromWorldLogSwipe", worldLog_elitesLogSpawn_delayFromFade);

						// Hide Vital Parts On World Log Instance + Disable Swiping
						worldLog_currentInstance.Screen1_Hide_RightArrow();
						worldLog_currentInstance.enabled = false;
					}
				}
			}


			// Mirrors the logs control with Right, leading to the options screen.
			if(accept_optionsControl_input)
    		{
		    	if(InputBundle.GetKeyDown(KeyCodeBundles.Right))
				{
					if(optionsControl_idle.activeInHierarchy && !launchControl_hover.activeInHierarchy)
					{
						optionsControl_idle.SetActive(false);
						optionsControl_hover.SetActive(true);
						camerasShaker.ShakeOrder(optionsControl_hover_shakeIntensity, optionsControl_hover_effectsTime);

						launchControl_disappearTween.DORestartById("Disappear");
						logsControl_disappearTween.DORestartById("Disappear");

						accept_launchControl_input = false;
						accept_logsControl_input = false;
						quitGame.AllowTakingInput(false);

						optionsControl_hovered = true;
					}
				} // InputBundle.GetKeyDown(KeyCodeBundles.Right) End

				if(InputBundle.GetKeyUp(KeyCodeBundles.Right) && optionsControl_hover.activeInHierarchy && !optionsControl_press.activeInHierarchy && optionsControl_hovered)
				{
					optionsControl_hover.SetActive(false);
					optionsControl_press.SetActive(true);
					camerasShaker.ShakeOrder(optionsControl_press_shakeIntensity, optionsControl_press_effectsTime);
					cameraEffectsTriggerer.UseEffect("Glitch", optionsControl_press_effectsTime);

					optionsControl_fadeRectangleTween.DORestartById("MoveForth");
					Invoke("Finish_RightToLeftFade", optionsControl_optionsScreenSpawn_delayFromFade);

					accept_optionsControl_input = false;
				}
			}

			if(optionsScreen_currentInstance != null)
			{
				// The options screen returns with Left or Exit, the opposite of the elites log.
				if(InputBundle.GetKeyDown(KeyCodeBundles.Left) && optionsScreen_currentInstance.PlayerIsAllowedToSwipe() || InputBundle.GetKeyDown(KeyCodeBundles.Exit) && optionsScreen_currentInstance.PlayerIsAllowedToSwipe_WithExitKey())
				{
					if(!requestedReturnToMainMenu)
					{
						optionsControl_fadeRectangleTween.DORestartById("MoveBack");

						requestedReturnToMainMenu = true;

						optionsScreen_currentInstance.Screen1_Hide_LeftArrow();

						// Disable Swiping
						optionsScreen_currentInstance.enabled = false;
					}
				}
			}

		}
    }

	/// <summary>
	/// The elites log is checked first, so if both screens exist only the elites log is removed;
	/// with neither, nothing happens.
	/// </summary>
	public void Finish_ReturnToMainMenu ()
	{
		if(elitesLog_currentInstance != null)
		{
			Finish_ReturnToMainMenu_FromLeft();
		}
		else if(optionsScreen_currentInstance != null)
		{
			Finish_ReturnToMainMenu_FromRight();
		}
		
	} // Finish_ReturnToMainMenu () End

	/// <summary>
	/// Passing true to SetMoon_FromLeftOrRight marks entry from the main menu;
	/// Finish_FromWorldLogSwipe passes false for entry from the world log.
	/// </summary>
	void Finish_LeftToRightFade ()
	{
		elitesLog_currentInstance = elitesLog_spawner.SpawnAsChild_Returns(elitesLog_prefab).GetComponent<ElitesLog>();

		elitesLog_currentInstance.SetMoon_FromLeftOrRight(true);

		// Clears the world log guard so Left can open the world log from this new instance.
		elitesLog_creationInvoked = false;

	} // Finish_LeftToRightFade () End

	void Finish_LeftToRightFade_ToWorldLog ()
	{
		worldLog_currentInstance = worldLog_spawner.SpawnAsChild_Returns(worldLog_prefab).GetComponent<WorldLog>();

	} // Finish_LeftToRightFade_ToWorldLog () End

	/// <summary>
	/// Resets the world log's text scroller before the new elites log appears; the null check
	/// covers a world log already removed by Destroy_WorldLog.
	/// </summary>
	void Finish_FromWorldLogSwipe ()
	{
		if(worldLog_currentInstance != null)
		{
			worldLog_currentInstance.entryContent_textScroller.transform.localPosition = Vector3.zero;
		}

		// Overwrites the elites log reference, so from here the disabled earlier instance is no
		// longer tracked by this class.
		elitesLog_currentInstance = elitesLog_spawner.SpawnAsChild_Returns(elitesLog_prefab).GetComponent<ElitesLog>();

		elitesLog_currentInstance.SetMoon_FromLeftOrRight(false);

		// Both flags are cleared so the world log can be requested and left again.
		requestedToReturnToElitesLog = false;

		elitesLog_creationInvoked = false;

	} // Finish_FromWorldLogSwipe () End

	/// <summary>
	/// Only reached through Finish_ReturnToMainMenu, which has already checked that the elites log
	/// exists.
	/// </summary>
	void Finish_ReturnToMainMenu_FromLeft ()
	{
		requestedReturnToMainMenu = false;

		Destroy(elitesLog_currentInstance.gameObject);

		elitesLog_currentInstance = null;

	} // Finish_ReturnToMainMenu_FromLeft () End

	void Finish_RightToLeftFade ()
	{
		optionsScreen_currentInstance = optionsScreen_spawner.SpawnAsChild_Returns(optionsScreen_prefab).GetComponent<OptionsScreen>();

	} // Finish_RightToLeftFade () End

	void Finish_ReturnToMainMenu_FromRight ()
	{
		requestedReturnToMainMenu = false;

		Destroy(optionsScreen_currentInstance.gameObject);

		optionsScreen_currentInstance = null;
		
	} // Finish_ReturnToMainMenu_FromRight () End

	/// <summary>
	/// Needs a live world log; with a null reference the .gameObject access throws.
	/// </summary>
	public void Destroy_WorldLog ()
	{
		Destroy(worldLog_currentInstance.gameObject);

		worldLog_currentInstance = null;

	} // Destroy_WorldLog () End

	public void ShakeScreen (float shakeIntensity)
	{
		// Always a 0.1 second shake with the given intensity.
		camerasShaker.ShakeOrder(shakeIntensity, .1f);

	} // ShakeScreen () End

	public void GlitchScreen (float glitchDUration)
	{
		cameraEffectsTriggerer.UseEffect("Glitch", glitchDUration);

	} // GlitchScreen () End

	/// <summary>
	/// Sets the three accept flags directly; the quit input and the hovered flags are left as they
	/// are.
	/// </summary>
	public void SetInputValidity (bool requested_accept_launchControl_input, bool requested_accept_logsControl_input, bool requested_accept_optionsControl_input)
	{
		accept_launchControl_input = requested_accept_launchControl_input;
		accept_logsControl_input = requested_accept_logsControl_input;
		accept_optionsControl_input = requested_accept_optionsControl_input;

	} // SetInputValidity () End

}
