/*
 * Centres every camera found under the Cameras and Intro objects in a pixel rect scaled by a
 * stored multiplier, and writes Unity's Screenmanager PlayerPrefs keys. Start reads the last
 * listed resolution, syncs those keys and lists the multipliers that fit. ApplyGraphicsChange
 * stores the chosen options as request flags, and OnApplicationQuit turns those flags into
 * Screenmanager keys for later launches.
 */
using UnityEngine;
using System.Collections.Generic;

public class GraphicsManager : MonoBehaviour {
	
	public Resolution fullscreenResolution;
	private OptionsUserPreferences options_userPreferences_copy;
	public GameObject adjustCamerasFromOptions_overlay;
	
	private List<Camera> cameras = new List<Camera>();
	public List<int> allowedScreenMultipliers = new List<int>();
	
	private void Start ()
	{
		// Takes the last entry of Screen.resolutions as the fullscreen size; all later rect and
		// multiplier arithmetic uses it.
		fullscreenResolution = Screen.resolutions[Screen.resolutions.Length-1];
		
		cameras = new List<Camera>();
		
		FindCameras(GameObject.Find("Cameras"));
		FindCameras(GameObject.Find("Intro"));
		
		// Defaults to fullscreen when no preference is stored.
		if(PlayerPrefs.GetInt("Options_IsFullscreen", 1) == 1)
		{
			PlayerPrefs.SetInt("Screenmanager Resolution Width", fullscreenResolution.width);
			PlayerPrefs.SetInt("Screenmanager Resolution Height", fullscreenResolution.height);
			PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 1);
		}
		else
		PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
	
		AdjustCameras();

		int howManyScreenMultipliersPossible = 1;
		bool searching = true;

		// Counts how many whole multiples of 150 by 200 fit. At 1920 by 1080 the height overflows
		// at 6 (1200), so it steps back to 5 and offers multipliers 1 to 5; a screen too small
		// even for 1 still gets 1.
		while(searching)
		{
			if(150 * howManyScreenMultipliersPossible > fullscreenResolution.width || 200 * howManyScreenMultipliersPossible > fullscreenResolution.height)
			{
				if(howManyScreenMultipliersPossible > 1)
					howManyScreenMultipliersPossible-=1;
				searching = false;
			}
			else
			howManyScreenMultipliersPossible+=1;
		}
		
		for(int i = 0; i < howManyScreenMultipliersPossible; i++)
		{
			allowedScreenMultipliers.Add(i + 1);
		}
	}
	
	public void FindCameras (GameObject camerasParent) {
		
		if(camerasParent != null)
		{
			cameras.AddRange(camerasParent.transform.GetComponentsInChildren<Camera>(true));
		}
	}
	
	public void AdjustCameras (bool fromOptions = false) {

		int fullscreenSetting = PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1);
	
		// Nothing is changed in windowed mode.
		if(fullscreenSetting == 1)
		{
			if(fromOptions)
			{
				adjustCamerasFromOptions_overlay.SetActive(true);
				// From the options screen the overlay is shown first, and
				// ReadjustCameras_FromOptions sets the rects a moment later and then hides it
				// again.
				Invoke("ReadjustCameras_FromOptions", 0.025f);
			}
			else
			{
				Vector2 screenMulti = HelperFunctions.GetNativeScreenSize(false) * PlayerPrefs.GetInt("Options_ScreenResolutionMultiplier", 3);
				
				for(int i = 0; i < cameras.Count; i++) {
					
					if(cameras[i] != null)
					{
						// Centres the rect: a 750 by 1000 rect on 1920 by 1080 starts at (585,
						// 40).
						cameras[i].pixelRect = new Rect((fullscreenResolution.width-screenMulti.x)/2.0f, (fullscreenResolution.height-screenMulti.y)/2.0f, screenMulti.x, screenMulti.y);
					}
				}
			}
		}
	}
	
	private void ReadjustCameras_FromOptions ()
	{
		Vector2 screenMulti = HelperFunctions.GetNativeScreenSize(false) * PlayerPrefs.GetInt("Options_ScreenResolutionMultiplier", 3);
		
		for(int i = 0; i < cameras.Count; i++) {
			
			if(cameras[i] != null)
			{
				cameras[i].pixelRect = new Rect((fullscreenResolution.width-screenMulti.x)/2.0f, (fullscreenResolution.height-screenMulti.y)/2.0f, screenMulti.x, screenMulti.y);
			}
		}
		
		adjustCamerasFromOptions_overlay.SetActive(false);
	}

	public void ApplyGraphicsChange(OptionsUserPreferences options_userPreferences)
	{
		// Kept so OnApplicationQuit can size the window from its screenMultiplier.
		options_userPreferences_copy = options_userPreferences;
	
		PlayerPrefs.SetInt("Options_ScreenResolutionMultiplier", options_userPreferences_copy.screenMultiplier);
		
		if(options_userPreferences_copy.isFullscreen)
		{
			PlayerPrefs.SetInt("Options_RequestedEnteringFullscreen", 1);
			PlayerPrefs.SetInt("Options_RequestedExitingFullscreen", 0);
			PlayerPrefs.SetInt("Options_IsFullscreen", 1);			
		}
		else
		{
			PlayerPrefs.SetInt("Options_RequestedExitingFullscreen", 1);
			PlayerPrefs.SetInt("Options_RequestedEnteringFullscreen", 0);
			PlayerPrefs.SetInt("Options_IsFullscreen", 0);
		}
		
		int fullscreenSetting = PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1);
	
		if(fullscreenSetting == 1)
			AdjustCameras(true);
	}
	
	private void OnApplicationQuit ()
	{
		int requestedEnteringFullscreen = PlayerPrefs.GetInt("Options_RequestedEnteringFullscreen");
		int requestedExitingFullscreen = PlayerPrefs.GetInt("Options_RequestedExitingFullscreen");
		
		// Entering takes precedence when both flags are set; exiting sets a window of multiplier
		// times 150 by 200, so multiplier 4 gives 600 by 800.
		if(requestedEnteringFullscreen == 1)
		{
			PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 1);
			PlayerPrefs.SetInt("Screenmanager Resolution Width", fullscreenResolution.width);
			PlayerPrefs.SetInt("Screenmanager Resolution Height", fullscreenResolution.height);
		}
		else if(requestedExitingFullscreen == 1)
		{
			PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
			PlayerPrefs.SetInt("Screenmanager Resolution Width", options_userPreferences_copy.screenMultiplier * 150);
			PlayerPrefs.SetInt("Screenmanager Resolution Height", options_userPreferences_copy.screenMultiplier * 200);
		}
		
		// Clearing both flags means a later quit without a new change leaves the Screenmanager
		// keys alone.
		PlayerPrefs.SetInt("Options_RequestedEnteringFullscreen", 0);
		PlayerPrefs.SetInt("Options_RequestedExitingFullscreen", 0);
	}
}
