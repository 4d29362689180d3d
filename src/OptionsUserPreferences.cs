/*
 * Holds the game's option values (fullscreen, screen multiplier, SFX and BGM volume, focus mode)
 * alongside their inspector defaults. An instance not marked as a copy restores saved values from
 * PlayerPrefs in Awake, but only once a submitted flag has been stored. A copy instance is filled
 * with CloneTo and edited, then passed to ApplyUserPreferences on the active instance. That call
 * copies the values in, pushes graphics and volume changes, and saves.
 */
using UnityEngine;
using System;

public class OptionsUserPreferences : MonoBehaviour
{
    public bool isCopy = false;
    
    
    [Header("Dependencies")]
    public GraphicsManager graphicsManager;

    [Header("Default Values")]
    public bool default_isFullscreen;
    public int default_screenMultiplier = 3;
    public float default_sfxVolume = 1f;
    public float default_bgmVolume = 1f;
    public bool default_focusMode = true;

    [Header("Current Values")]
    public bool isFullscreen;
    bool playerSubmittedTheirOwnPreferences;
    public int screenMultiplier = 3;
    public float sfxVolume = 1f;
    public float bgmVolume = 1f;
    public bool focusMode = true;

    void Awake()
    {
        // If this is the original OptionsUserPreferences script, try to get the saved player preferences in memory to load them as the current preferences
        if (!isCopy)
        {
            // The default of 0 makes a first run read false and keep the inspector values;
            // Convert.ToBoolean turns any nonzero int into true.
            playerSubmittedTheirOwnPreferences = Convert.ToBoolean(PlayerPrefs.GetInt("Options_PlayerSubmittedTheirOwnPreferences", 0));
            if (playerSubmittedTheirOwnPreferences)
            {
                // These reads give no fallback, so a key that was never written comes back as 0;
                // for example a missing volume key loads as silence.
                isFullscreen = Convert.ToBoolean(PlayerPrefs.GetInt("Options_IsFullscreen"));
                screenMultiplier = PlayerPrefs.GetInt("Options_ScreenResolutionMultiplier");
                sfxVolume = PlayerPrefs.GetFloat("Options_SFXVolume");
                bgmVolume = PlayerPrefs.GetFloat("Options_BGMVolume");
                focusMode = Convert.ToBoolean(PlayerPrefs.GetInt("Options_FocusMode"));
            }
            else
            {
                // Default preferences should already use the default values
            }
        }
    }

    /// <summary>
    /// Only the current fields are reset here; nothing reaches the graphics, the audio or
    /// PlayerPrefs until ApplyUserPreferences runs.
    /// </summary>
    public void RevertToDefaults()
    {
        isFullscreen = default_isFullscreen;
        screenMultiplier = default_screenMultiplier;
        sfxVolume = default_sfxVolume;
        bgmVolume = default_bgmVolume;
        focusMode = default_focusMode;            
    }

    /// <summary>
    /// The argument and graphicsManager must both be non-null. The values are copied first so that
    /// ApplyGraphicsChange(this) and ApplyVolumePreferences read the new settings. Fullscreen and
    /// the multiplier go only to graphicsManager; the keys written here are the two volumes, focus
    /// mode and the submitted flag.
    /// </summary>
    public void ApplyUserPreferences(OptionsUserPreferences requested_optionsUserPreferences)
    {
        // User submits the requested preferences from the editable copy OptionsUserPreferences script. This script applys these preferences into active game values
        isFullscreen = requested_optionsUserPreferences.isFullscreen;

        screenMultiplier = requested_optionsUserPreferences.screenMultiplier;

        sfxVolume = requested_optionsUserPreferences.sfxVolume;

        bgmVolume = requested_optionsUserPreferences.bgmVolume;

        focusMode = requested_optionsUserPreferences.focusMode;

        graphicsManager.ApplyGraphicsChange(this);
        ApplyVolumePreferences();
        PlayerPrefs.SetFloat("Options_SFXVolume", sfxVolume);
        PlayerPrefs.SetFloat("Options_BGMVolume", bgmVolume);
        PlayerPrefs.SetInt("Options_FocusMode", focusMode ? 1 : 0);
        PlayerPrefs.SetInt("Options_PlayerSubmittedTheirOwnPreferences", 1);

        playerSubmittedTheirOwnPreferences = true;
    }

    public void ApplyVolumePreferences()
    {
        // Looks the object up by name on every call, so it throws if no object is named
        // "MasterAudio" or if that object lacks the component.
        GameObject.Find("MasterAudio").GetComponent<MasterAudioExtensions_Runtime>().ApplyVolumeOptionsPreferences(sfxVolume, bgmVolume);
    }

    /// <summary>
    /// Copies only the current values, so the clone keeps its own isCopy flag and its own defaults.
    /// </summary>
    public void CloneTo(OptionsUserPreferences clone)
    {
        clone.isFullscreen = isFullscreen;
        clone.screenMultiplier = screenMultiplier;
        clone.sfxVolume = sfxVolume;
        clone.bgmVolume = bgmVolume;
        clone.focusMode = focusMode;
    }
}
