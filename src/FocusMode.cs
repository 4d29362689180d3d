/*
 * Drives a focus mode that shows a grid and fades in a set of compression effects through DOTween
 * tweens running on unscaled time. Enable and Disable tween two private values, alpha and
 * parasite, and Update copies them into every effect while compressionValues_changing is set.
 * Tween completion callbacks clear that flag and, after hiding, switch the grid and effects off.
 * Shooting calls turn the mode on at once and off after a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;

public class FocusMode : MonoBehaviour {

	public GameObject grid;
	
	private float compression_alpha;
	private float compression_parasite;
	
	[HeaderAttribute("Tween Settings")]
	public float show_duration;
	public Ease show_easeType;
	
	[SpaceAttribute(10.0f)]
	public float hide_duration;
	public Ease hide_easeType;
	
	private Tweener compression_alpha_tweener;
	private Tweener compression_parasite_tweener;
	
	private bool focusMode_enabled;
	private bool compressionValues_changing;
	
	[HeaderAttribute("Events")]
	public UnityEvent onFocusStart_event;
	public UnityEvent onFocusEnd_event;
	
	private OptionsUserPreferences optionsUserPreferences;
	
	private bool isShooting;
	
	[HeaderAttribute("Shooting Settings")]
	public float focusMode_stoppedShooting_disableDelay;
	
	public List<_2dxFX_CompressionFX> compressionEffects = new List<_2dxFX_CompressionFX>();
    public float alphaFactor = 1.0f;
	
	/// <summary>
	/// Deactivates the whole object when the Options preferences turn focus mode off; if no Options
	/// object or component is found, the mode stays available.
	/// </summary>
	private void Start ()
	{
		GameObject optionsNode = GameObject.Find("Options");
		if(optionsNode)
		{
			optionsUserPreferences = optionsNode.GetComponent<OptionsUserPreferences>();
			if(optionsUserPreferences)
			{
				if(!optionsUserPreferences.focusMode)
				{
					enabled = false;
					gameObject.SetActive(false);
				}
			}
		}
	}
	
	public void Enable ()
	{
		focusMode_enabled = true;
		
		// Killing without completing keeps the old tween's OnComplete from firing, so a
		// DisableGrid or DisableCompression pending from an interrupted hide cannot switch things
		// off after this show.
		if(compression_alpha_tweener != null)
			compression_alpha_tweener.Kill(false);
		compression_alpha_tweener = DOTween.To(()=>compression_alpha, x=> compression_alpha = x, alphaFactor, show_duration).SetEase(show_easeType).OnComplete(StopUpdatingCompressionValues).SetUpdate(true);
		
		if(compression_parasite_tweener != null)
			compression_parasite_tweener.Kill(false);
		compression_parasite_tweener = DOTween.To(()=>compression_parasite, x=> compression_parasite = x, 8.0f, show_duration).SetEase(show_easeType).SetUpdate(true);
		
		EnableGrid();
		EnableCompression();
	}
	
	public void Disable ()
	{
		focusMode_enabled = false;
		
		if(compression_alpha_tweener != null)
			compression_alpha_tweener.Kill(false);
		compression_alpha_tweener = DOTween.To(()=>compression_alpha, x=> compression_alpha = x, 0.0f, hide_duration).SetEase(hide_easeType).OnComplete(DisableGrid).SetUpdate(true);
		
		if(compression_parasite_tweener != null)
			compression_parasite_tweener.Kill(false);
		compression_parasite_tweener = DOTween.To(()=>compression_parasite, x=> compression_parasite = x, 128.0f, hide_duration).SetEase(hide_easeType).OnComplete(DisableCompression).SetUpdate(true);
		
		// Effects stay enabled during the hide so the fading values remain visible;
		// DisableCompression switches them off when the parasite tween ends.
		StartUpdatingCompressionValues();
	}

	public void StartedShooting ()
	{
		isShooting = true;
		if(!focusMode_enabled)
			Enable();
	}

	public void StoppedShooting ()
	{
		isShooting = false;
		CancelInvoke("DisableAfterCheckingShooting");
		// Restarting the single pending check means only the last stop counts; calling
		// StartedShooting before the check runs sets isShooting, so the check keeps the mode on.
		Invoke("DisableAfterCheckingShooting", focusMode_stoppedShooting_disableDelay);
	}

	private void DisableAfterCheckingShooting ()
	{
		if(!isShooting)
			Disable();
	}
	
	private void Update ()
	{
		if(compressionValues_changing)
		{
			for(var i=0; i<compressionEffects.Count; i++)
			{
				compressionEffects[i]._Alpha = compression_alpha;
				compressionEffects[i].Parasite = compression_parasite;
			}
		}
	}

	private void EnableCompression ()
	{
		StartUpdatingCompressionValues();
		
		for(var i=0; i<compressionEffects.Count; i++)
		{
			compressionEffects[i].enabled = true;
		}
	}
	
	private void DisableCompression ()
	{
		StopUpdatingCompressionValues();
		
		for(var i=0; i<compressionEffects.Count; i++)
		{
			compressionEffects[i].enabled = false;
		}
	}
	
	private void StartUpdatingCompressionValues ()
	{
		compressionValues_changing = true;
	}
	
	private void StopUpdatingCompressionValues ()
	{
		compressionValues_changing = false;
	}
	
	private void EnableGrid ()
	{
		grid.SetActive(true);
		onFocusStart_event.Invoke();
	}
	
	private void DisableGrid ()
	{
		grid.SetActive(false);
		onFocusEnd_event.Invoke();
	}
}
