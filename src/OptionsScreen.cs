/*
 * Runs a keyboard-driven options menu with six rows: fullscreen, screen size, SFX volume, BGM
 * volume, focus mode, a Defaults button and an Apply button. Every change is made on a working
 * copy of the player's preferences, cloned from the live preferences in Start; the live object
 * changes only when Defaults or Apply is released. Each frame, Update first moves the highlighted
 * row with Up/Down, then lets the highlighted row react to Left/Right or Fire. Pressing an arrow
 * or Fire locks row navigation until that key is released. Each row's displayed value is loaded
 * once, on the first frame its widget is visible, and is loaded again after a revert.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class OptionsScreen : MonoBehaviour
{
    /// <summary>
    /// Supplies allowedScreenMultipliers, which is used to clamp the imported screen size and to
    /// step through the sizes.
    /// </summary>
    private GraphicsManager graphicsManager;
    /// <summary>
    /// The first is the live preferences object; the second is a working copy that the arrows edit.
    /// ApplyChanges pushes the copy into the live object, and RevertToDefaults resets the live
    /// object and clones it back over the copy.
    /// </summary>
    private OptionsUserPreferences optionsUserPreferences, optionsUserPreferences_copy;

    /// <summary>
    /// Each flag is false until its row has shown the stored value once; RevertToDefaults clears
    /// all five so the rows reload on their next visible frame.
    /// </summary>
    private bool fullscreen_preferencesImported, screenSize_preferencesImported, sfxVolume_preferencesImported, bgmVolume_preferencesImported, focusMode_preferencesImported;

    /// <summary>
    /// Camera shake and the "Glitch" camera effect give feedback on button presses and releases,
    /// and shake also marks a volume step that goes past 0 or 1.
    /// </summary>
    private Shaker shaker;
    private CameraEffectsTriggerer cameraEffectsTriggerer;

    /// <summary>
    /// Restarted by Screen1_Hide_LeftArrow through its "Disappear" tween id.
    /// </summary>
    [Header("Intro Settings")]
    public DOTweenAnimation screen1_leftArrowTweener;

    /// <summary>
    /// Exposed through the accessor pair below; in this class, only moving Up from the Fullscreen
    /// row changes allowSwiping, and it clears it.
    /// </summary>
    private bool allowSwiping, allowSwiping_withExitKey;

    /// <summary>
    /// Shake used when a volume step is clamped at either end of the gauge.
    /// </summary>
    [Space(10)]
    public float horizontalMovement_shakeDuration;
    public float horizontalMovement_shakeIntensity;

    /// <summary>
    /// Navigation order from Fullscreen down to ApplyButton, wrapping at both ends; None is the
    /// state before any row is highlighted.
    /// </summary>
    private enum SelectedHeader { None, Fullscreen, ScreenSize, SFXVolume, BGMVolume, FocusMode, DefaultsButton, ApplyButton }
    private SelectedHeader selectedHeader;
    /// <summary>
    /// Starts false, so Up/Down do nothing until AllowToSelectHeader is called. It is also cleared
    /// while an arrow or Fire is held, because key-up is handled only for the highlighted row;
    /// changing rows mid-press would leave the ON sprite lit and would block the opposite arrow on
    /// the old row.
    /// </summary>
    private bool allowedToSelectHeader;

    [Header("Fullscreen Settings")]
    public GameObject fullscreen_header_OFF;
    public GameObject fullscreen_header_ON;
    [Space(10)]
    public TextMesh fullscreen_inputText;
    [Space(10)]
    public GameObject fullscreen_arrowRight_OFF;
    public GameObject fullscreen_arrowRight_ON;
    [Space(10)]
    public GameObject fullscreen_arrowLeft_OFF;
    public GameObject fullscreen_arrowLeft_ON;

    [Header("Screen Size Settings")]
    public GameObject screenSize_header_OFF;
    public GameObject screenSize_header_ON;
    [Space(10)]
    public TextMesh screenSize_inputText;
    [Space(10)]
    public GameObject screenSize_arrowRight_OFF;
    public GameObject screenSize_arrowRight_ON;
    [Space(10)]
    public GameObject screenSize_arrowLeft_OFF;
    public GameObject screenSize_arrowLeft_ON;

    /// <summary>
    /// Holds the multiplier value itself, not a list index, but the stepping code in Update also
    /// uses it to compute the next index.
    /// </summary>
    private int selectedScreenMultiplier;

    [Header("SFX Volume Settings")]
    public GameObject sfxVolume_header_OFF;
    public GameObject sfxVolume_header_ON;
    [Space(10)]
    public GameObject sfxVolume_gaugeCursor;
    [Space(10)]
    public GameObject sfxVolume_arrowRight_OFF;
    public GameObject sfxVolume_arrowRight_ON;
    [Space(10)]
    public GameObject sfxVolume_arrowLeft_OFF;
    public GameObject sfxVolume_arrowLeft_ON;
    [Space(10)]
    public string sfxVolume_soundGroupName;
    /// <summary>
    /// Played on top of the normal sound when a step tries to push the volume outside 0..1.
    /// </summary>
    public string sfxVolume_soundGroupName_excess;

    [Header("BGM Volume Settings")]
    public GameObject bgmVolume_header_OFF;
    public GameObject bgmVolume_header_ON;
    [Space(10)]
    public GameObject bgmVolume_gaugeCursor;
    [Space(10)]
    public GameObject bgmVolume_arrowRight_OFF;
    public GameObject bgmVolume_arrowRight_ON;
    [Space(10)]
    public GameObject bgmVolume_arrowLeft_OFF;
    public GameObject bgmVolume_arrowLeft_ON;
    [Space(10)]
    public string bgmVolume_soundGroupName;
    /// <summary>
    /// Same role as the SFX excess group, for the BGM gauge.
    /// </summary>
    public string bgmVolume_soundGroupName_excess;

    [Header("Focus Mode Settings")]
    public GameObject focusMode_header_OFF;
    public GameObject focusMode_header_ON;
    [Space(10)]
    public TextMesh focusMode_inputText;
    [Space(10)]
    public GameObject focusMode_arrowRight_OFF;
    public GameObject focusMode_arrowRight_ON;
    [Space(10)]
    public GameObject focusMode_arrowLeft_OFF;
    public GameObject focusMode_arrowLeft_ON;

    [Header("Defaults Button Settings")]
    public GameObject defaultsButton_OFF;
    public GameObject defaultsButton_ON;
    public GameObject defaultsButton_Press;

    [Space(10)]
    public float defaultsButton_press_shakeDuration;
    public float defaultsButton_press_shakeIntensity;
    public float defaultsButton_press_glitchDuration;

    [Space(10)]
    public float defaultsButton_release_shakeDuration;
    public float defaultsButton_release_shakeIntensity;
    public float defaultsButton_release_glitchDuration;

    [Header("Apply Button Settings")]
    public GameObject applyButton_OFF;
    public GameObject applyButton_ON;
    public GameObject applyButton_Press;

    [Space(10)]
    public float applyButton_press_shakeDuration;
    public float applyButton_press_shakeIntensity;
    public float applyButton_press_glitchDuration;

    [Space(10)]
    public float applyButton_release_shakeDuration;
    public float applyButton_release_shakeIntensity;
    public float applyButton_release_glitchDuration;

    /// <summary>
    /// volume_gaugeBar_length is the cursor's full travel in local X units.
    /// volume_gaugeCursor_volumeOffset is the volume change per arrow press.
    /// </summary>
    [Header("Volume Gauge Settings")]
    public float volume_gaugeBar_length = 1;
    public float volume_gaugeCursor_volumeOffset = 0.1f;

    /// <summary>
    /// Getters and setters for the swipe flags, which other components can toggle or query.
    /// </summary>
    public void AllowSwiping(bool allow = true) { allowSwiping = allow; }
    public bool PlayerIsAllowedToSwipe() { return allowSwiping; }
    public void AllowSwiping_WithExitKey(bool allow = true) { allowSwiping_withExitKey = allow; }
    public bool PlayerIsAllowedToSwipe_WithExitKey() { return allowSwiping_withExitKey; }

    /// <summary>
    /// Turns on Up/Down navigation; nothing else in this class turns it on before the first row is
    /// chosen.
    /// </summary>
    public void AllowToSelectHeader() { allowedToSelectHeader = true; }

    /// <summary>
    /// Looks up its collaborators by scene object name, so objects named "Options",
    /// "Options_UserPreferences_Copy", "GraphicsManager", "CamerasShaker" and "Main Camera" must
    /// exist with the matching components.
    /// </summary>
    void Start()
    {
        optionsUserPreferences = GameObject.Find("Options").GetComponent<OptionsUserPreferences>();
        optionsUserPreferences_copy = GameObject.Find("Options_UserPreferences_Copy").GetComponent<OptionsUserPreferences>();

        // Seeds the working copy from the live preferences so that edits start from the saved
        // state.
        optionsUserPreferences.CloneTo(optionsUserPreferences_copy);

        graphicsManager = GameObject.Find("GraphicsManager").GetComponent<GraphicsManager>();
        shaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();
        cameraEffectsTriggerer = GameObject.Find("Main Camera").GetComponent<CameraEffectsTriggerer>();
    }

    /// <summary>
    /// Navigation runs before the per-row handlers, so a row highlighted by Up/Down this frame
    /// already receives this frame's Left/Right or Fire.
    /// </summary>
    void Update()
    {
        if (allowedToSelectHeader)
        {
            // From the unselected state, Up jumps to the last row (Apply) and Down jumps to the
            // first (Fullscreen), matching the wrap-around order used below.
            if (selectedHeader == SelectedHeader.None)
            {
                // Up and Down are separate ifs, so each branch turns off the current row's ON
                // sprite and turns on the target's.
                if (InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    applyButton_OFF.SetActive(false);
                    applyButton_ON.SetActive(true);

                    selectedHeader = SelectedHeader.ApplyButton;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    fullscreen_header_OFF.SetActive(false);
                    fullscreen_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.Fullscreen;
                }
            }

            else if (selectedHeader == SelectedHeader.Fullscreen)
            {
                // Wraps from the first row to Apply, and also withdraws swipe permission.
                if (InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    fullscreen_header_OFF.SetActive(true);
                    fullscreen_header_ON.SetActive(false);

                    applyButton_OFF.SetActive(false);
                    applyButton_ON.SetActive(true);

                    selectedHeader = SelectedHeader.ApplyButton;
                    AllowSwiping(false);
                }

                // Down from Fullscreen moves to Screen Size; every branch below follows the same
                // pattern, deactivating the current row's ON sprite and activating the next one.
                if (InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    fullscreen_header_OFF.SetActive(true);
                    fullscreen_header_ON.SetActive(false);

                    screenSize_header_OFF.SetActive(false);
                    screenSize_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.ScreenSize;
                }
            }

            else if (selectedHeader == SelectedHeader.ScreenSize)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    fullscreen_header_OFF.SetActive(false);
                    fullscreen_header_ON.SetActive(true);

                    screenSize_header_OFF.SetActive(true);
                    screenSize_header_ON.SetActive(false);

                    selectedHeader = SelectedHeader.Fullscreen;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    screenSize_header_OFF.SetActive(true);
                    screenSize_header_ON.SetActive(false);

                    sfxVolume_header_OFF.SetActive(false);
                    sfxVolume_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.SFXVolume;
                }
            }

            else if (selectedHeader == SelectedHeader.SFXVolume)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    sfxVolume_header_OFF.SetActive(true);
                    sfxVolume_header_ON.SetActive(false);

                    screenSize_header_OFF.SetActive(false);
                    screenSize_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.ScreenSize;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    sfxVolume_header_OFF.SetActive(true);
                    sfxVolume_header_ON.SetActive(false);

                    bgmVolume_header_OFF.SetActive(false);
                    bgmVolume_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.BGMVolume;
                }
            }

            else if (selectedHeader == SelectedHeader.BGMVolume)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    bgmVolume_header_OFF.SetActive(true);
                    bgmVolume_header_ON.SetActive(false);

                    sfxVolume_header_OFF.SetActive(false);
                    sfxVolume_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.SFXVolume;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    bgmVolume_header_OFF.SetActive(true);
                    bgmVolume_header_ON.SetActive(false);

                    focusMode_header_OFF.SetActive(false);
                    focusMode_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.FocusMode;
                }
            }

            else if (selectedHeader == SelectedHeader.FocusMode)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    focusMode_header_OFF.SetActive(true);
                    focusMode_header_ON.SetActive(false);

                    bgmVolume_header_OFF.SetActive(false);
                    bgmVolume_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.BGMVolume;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    focusMode_header_OFF.SetActive(true);
                    focusMode_header_ON.SetActive(false);

                    defaultsButton_OFF.SetActive(false);
                    defaultsButton_ON.SetActive(true);

                    selectedHeader = SelectedHeader.DefaultsButton;
                }
            }

            else if (selectedHeader == SelectedHeader.DefaultsButton)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    // The Press sprite is also hidden, so a button never stays in its pressed look
                    // after losing the highlight.
                    defaultsButton_OFF.SetActive(true);
                    defaultsButton_ON.SetActive(false);
                    defaultsButton_Press.SetActive(false);

                    focusMode_header_OFF.SetActive(false);
                    focusMode_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.FocusMode;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    defaultsButton_OFF.SetActive(true);
                    defaultsButton_ON.SetActive(false);
                    defaultsButton_Press.SetActive(false);

                    applyButton_OFF.SetActive(false);
                    applyButton_ON.SetActive(true);

                    selectedHeader = SelectedHeader.ApplyButton;
                }
            }

            else if (selectedHeader == SelectedHeader.ApplyButton)
            {
                // Leaving Apply upward re-highlights Defaults and resets all three Apply sprites.
                if (InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    defaultsButton_OFF.SetActive(false);
                    defaultsButton_ON.SetActive(true);
                    defaultsButton_Press.SetActive(false);

                    applyButton_OFF.SetActive(true);
                    applyButton_ON.SetActive(false);
                    applyButton_Press.SetActive(false);

                    selectedHeader = SelectedHeader.DefaultsButton;
                }

                // Down from the last row wraps to Fullscreen.
                if (InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    applyButton_OFF.SetActive(true);
                    applyButton_ON.SetActive(false);
                    applyButton_Press.SetActive(false);

                    fullscreen_header_OFF.SetActive(false);
                    fullscreen_header_ON.SetActive(true);

                    selectedHeader = SelectedHeader.Fullscreen;
                }
            }
        }

        // Each row's block runs only while its widget is visible in the hierarchy; the import flag
        // makes the stored value load on the first such frame.
        if (fullscreen_inputText.gameObject.activeInHierarchy)
        {
            if (!fullscreen_preferencesImported)
            {
                // Fullscreen reads from the working copy, which Start has already cloned from the
                // live preferences.
                fullscreen_inputText.text = optionsUserPreferences_copy.isFullscreen == false ? "OFF" : "ON";
                fullscreen_preferencesImported = true;
            }

            if (selectedHeader == SelectedHeader.Fullscreen)
            {
                // Right is ignored while the left arrow is lit, so holding one arrow and pressing
                // the other cannot change the value twice.
                if (InputBundle.GetKeyDown(KeyCodeBundles.Right) && !fullscreen_arrowLeft_ON.activeInHierarchy)
                {
                    fullscreen_arrowRight_OFF.SetActive(false);
                    fullscreen_arrowRight_ON.SetActive(true);

                    // With only two states, both arrows just flip the flag.
                    optionsUserPreferences_copy.isFullscreen = !optionsUserPreferences_copy.isFullscreen;
                    fullscreen_inputText.text = optionsUserPreferences_copy.isFullscreen == false ? "OFF" : "ON";

                    // Locks row navigation until this arrow's key-up below restores it.
                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Left) && !fullscreen_arrowRight_ON.activeInHierarchy)
                {
                    fullscreen_arrowLeft_OFF.SetActive(false);
                    fullscreen_arrowLeft_ON.SetActive(true);

                    optionsUserPreferences_copy.isFullscreen = !optionsUserPreferences_copy.isFullscreen;
                    fullscreen_inputText.text = optionsUserPreferences_copy.isFullscreen == false ? "OFF" : "ON";

                    allowedToSelectHeader = false;
                }

                // Releasing either arrow restores its OFF sprite and re-enables navigation.
                if (InputBundle.GetKeyUp(KeyCodeBundles.Right))
                {
                    fullscreen_arrowRight_OFF.SetActive(true);
                    fullscreen_arrowRight_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Left))
                {
                    fullscreen_arrowLeft_OFF.SetActive(true);
                    fullscreen_arrowLeft_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }
            }
        }

        if (screenSize_inputText.gameObject.activeInHierarchy)
        {
            if (!screenSize_preferencesImported)
            {
                // Screen size is imported from the live preferences. If the stored value is above
                // the largest allowed multiplier (the list's last entry), it is lowered to that
                // entry and the copy is updated; otherwise the copy keeps its cloned value.
                selectedScreenMultiplier = optionsUserPreferences.screenMultiplier;

                // Example: stored 5 with an allowed list ending in 3 gives a displayed value of 3,
                // and the copy is set to 3.
                if (selectedScreenMultiplier > graphicsManager.allowedScreenMultipliers[graphicsManager.allowedScreenMultipliers.Count - 1])
                {
                    selectedScreenMultiplier = graphicsManager.allowedScreenMultipliers[graphicsManager.allowedScreenMultipliers.Count - 1];
                    optionsUserPreferences_copy.screenMultiplier = selectedScreenMultiplier;
                }

                screenSize_inputText.text = selectedScreenMultiplier.ToString();
                screenSize_preferencesImported = true;
            }

            if (selectedHeader == SelectedHeader.ScreenSize)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Right) && !screenSize_arrowLeft_ON.activeInHierarchy)
                {
                    screenSize_arrowRight_OFF.SetActive(false);
                    screenSize_arrowRight_ON.SetActive(true);

                    // The current value is used as an index, which treats value v as stored at
                    // index v-1, so list[v] is the next size. With a list [1,2,3]: 2 reads index 2
                    // and becomes 3; 3 is not below Count 3, so it reads index 0 and wraps to 1.
                    selectedScreenMultiplier = graphicsManager.allowedScreenMultipliers[selectedScreenMultiplier < (graphicsManager.allowedScreenMultipliers.Count) ? selectedScreenMultiplier : 0];
                    optionsUserPreferences_copy.screenMultiplier = selectedScreenMultiplier;

                    screenSize_inputText.text = selectedScreenMultiplier.ToString();

                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Left) && !screenSize_arrowRight_ON.activeInHierarchy)
                {
                    screenSize_arrowLeft_OFF.SetActive(false);
                    screenSize_arrowLeft_ON.SetActive(true);

                    // Stepping down reads index v-2, the entry before v under the same layout.
                    // With [1,2,3]: 2 reads index 0 and becomes 1; 1 is not above 1, so it reads
                    // the last index and wraps to 3.
                    selectedScreenMultiplier = graphicsManager.allowedScreenMultipliers[selectedScreenMultiplier > 1 ? (selectedScreenMultiplier - 2) : graphicsManager.allowedScreenMultipliers.Count - 1];
                    optionsUserPreferences_copy.screenMultiplier = selectedScreenMultiplier;

                    screenSize_inputText.text = selectedScreenMultiplier.ToString();

                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Right))
                {
                    screenSize_arrowRight_OFF.SetActive(true);
                    screenSize_arrowRight_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Left))
                {
                    screenSize_arrowLeft_OFF.SetActive(true);
                    screenSize_arrowLeft_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }
            }
        }

        if (sfxVolume_gaugeCursor.gameObject.activeInHierarchy)
        {
            if (!sfxVolume_preferencesImported)
            {
                // Volume cursors are positioned from the live preferences on import, while later
                // steps read and write the copy.
                Translate_VolumeToCursorPosition(sfxVolume_gaugeCursor, optionsUserPreferences.sfxVolume);
                sfxVolume_preferencesImported = true;
            }

            if (selectedHeader == SelectedHeader.SFXVolume)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Right) && !sfxVolume_arrowLeft_ON.activeInHierarchy)
                {
                    sfxVolume_arrowRight_OFF.SetActive(false);
                    sfxVolume_arrowRight_ON.SetActive(true);

                    // Adds one step and clamps at 1. Example: 0.95 plus 0.1 gives 1.05, which is
                    // clamped to 1, triggers the shake and plays the excess sound before the
                    // normal sound.
                    optionsUserPreferences_copy.sfxVolume += volume_gaugeCursor_volumeOffset;
                    if (optionsUserPreferences_copy.sfxVolume > 1)
                    {
                        optionsUserPreferences_copy.sfxVolume = 1;

                        HorizontalMovementShake();
                        MasterAudio.PlaySoundAndForget(sfxVolume_soundGroupName_excess);
                    }
                    // Plays the row's sound with the new volume as its volume argument, so the
                    // player hears the level just chosen.
                    MasterAudio.PlaySoundAndForget(sfxVolume_soundGroupName, optionsUserPreferences_copy.sfxVolume);

                    // Moves the cursor to match the new (possibly clamped) volume.
                    Translate_VolumeToCursorPosition(sfxVolume_gaugeCursor, optionsUserPreferences_copy.sfxVolume);

                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Left) && !sfxVolume_arrowRight_ON.activeInHierarchy)
                {
                    sfxVolume_arrowLeft_OFF.SetActive(false);
                    sfxVolume_arrowLeft_ON.SetActive(true);

                    // Subtracts one step and clamps at 0, with the same shake and excess sound
                    // when the floor is hit.
                    optionsUserPreferences_copy.sfxVolume -= volume_gaugeCursor_volumeOffset;
                    if (optionsUserPreferences_copy.sfxVolume < 0)
                    {
                        optionsUserPreferences_copy.sfxVolume = 0;

                        HorizontalMovementShake();
                        MasterAudio.PlaySoundAndForget(sfxVolume_soundGroupName_excess);
                    }
                    MasterAudio.PlaySoundAndForget(sfxVolume_soundGroupName, optionsUserPreferences_copy.sfxVolume);

                    Translate_VolumeToCursorPosition(sfxVolume_gaugeCursor, optionsUserPreferences_copy.sfxVolume);

                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Right))
                {
                    sfxVolume_arrowRight_OFF.SetActive(true);
                    sfxVolume_arrowRight_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Left))
                {
                    sfxVolume_arrowLeft_OFF.SetActive(true);
                    sfxVolume_arrowLeft_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }
            }
        }

        // The BGM gauge mirrors the SFX gauge, using the BGM volume and sound groups.
        if (bgmVolume_gaugeCursor.gameObject.activeInHierarchy)
        {
            if (!bgmVolume_preferencesImported)
            {
                Translate_VolumeToCursorPosition(bgmVolume_gaugeCursor, optionsUserPreferences.bgmVolume);
                bgmVolume_preferencesImported = true;
            }

            if (selectedHeader == SelectedHeader.BGMVolume)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Right) && !bgmVolume_arrowLeft_ON.activeInHierarchy)
                {
                    bgmVolume_arrowRight_OFF.SetActive(false);
                    bgmVolume_arrowRight_ON.SetActive(true);

                    // Example: 0.05 minus 0.1 on the Left branch below gives -0.05, which is
                    // clamped to 0; here 1.05 is clamped to 1. Either clamp triggers the shake.
                    optionsUserPreferences_copy.bgmVolume += volume_gaugeCursor_volumeOffset;
                    if (optionsUserPreferences_copy.bgmVolume > 1)
                    {
                        optionsUserPreferences_copy.bgmVolume = 1;

                        HorizontalMovementShake();
                        MasterAudio.PlaySoundAndForget(bgmVolume_soundGroupName_excess);
                    }
                    MasterAudio.PlaySoundAndForget(bgmVolume_soundGroupName, optionsUserPreferences_copy.bgmVolume);

                    Translate_VolumeToCursorPosition(bgmVolume_gaugeCursor, optionsUserPreferences_copy.bgmVolume);
                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Left) && !bgmVolume_arrowRight_ON.activeInHierarchy)
                {
                    bgmVolume_arrowLeft_OFF.SetActive(false);
                    bgmVolume_arrowLeft_ON.SetActive(true);

                    optionsUserPreferences_copy.bgmVolume -= volume_gaugeCursor_volumeOffset;
                    if (optionsUserPreferences_copy.bgmVolume < 0)
                    {
                        optionsUserPreferences_copy.bgmVolume = 0;

                        HorizontalMovementShake();
                        MasterAudio.PlaySoundAndForget(bgmVolume_soundGroupName_excess);
                    }
                    MasterAudio.PlaySoundAndForget(bgmVolume_soundGroupName, optionsUserPreferences_copy.bgmVolume);

                    Translate_VolumeToCursorPosition(bgmVolume_gaugeCursor, optionsUserPreferences_copy.bgmVolume);
                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Right))
                {
                    bgmVolume_arrowRight_OFF.SetActive(true);
                    bgmVolume_arrowRight_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Left))
                {
                    bgmVolume_arrowLeft_OFF.SetActive(true);
                    bgmVolume_arrowLeft_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }
            }
        }

        if (focusMode_inputText.gameObject.activeInHierarchy)
        {
            if (!focusMode_preferencesImported)
            {
                // Focus mode is imported from the working copy and toggled by either arrow, like
                // fullscreen.
                focusMode_inputText.text = optionsUserPreferences_copy.focusMode == false ? "OFF" : "ON";
                focusMode_preferencesImported = true;
            }

            if (selectedHeader == SelectedHeader.FocusMode)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Right) && !focusMode_arrowLeft_ON.activeInHierarchy)
                {
                    focusMode_arrowRight_OFF.SetActive(false);
                    focusMode_arrowRight_ON.SetActive(true);

                    optionsUserPreferences_copy.focusMode = !optionsUserPreferences_copy.focusMode;
                    focusMode_inputText.text = optionsUserPreferences_copy.focusMode == false ? "OFF" : "ON";

                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyDown(KeyCodeBundles.Left) && !focusMode_arrowRight_ON.activeInHierarchy)
                {
                    focusMode_arrowLeft_OFF.SetActive(false);
                    focusMode_arrowLeft_ON.SetActive(true);

                    optionsUserPreferences_copy.focusMode = !optionsUserPreferences_copy.focusMode;
                    focusMode_inputText.text = optionsUserPreferences_copy.focusMode == false ? "OFF" : "ON";

                    allowedToSelectHeader = false;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Right))
                {
                    focusMode_arrowRight_OFF.SetActive(true);
                    focusMode_arrowRight_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }

                if (InputBundle.GetKeyUp(KeyCodeBundles.Left))
                {
                    focusMode_arrowLeft_OFF.SetActive(true);
                    focusMode_arrowLeft_ON.SetActive(false);

                    allowedToSelectHeader = true;
                }
            }
        }

        // The Defaults and Apply handlers check only selectedHeader, not a widget's visibility.
        if (selectedHeader == SelectedHeader.DefaultsButton)
        {
            if (InputBundle.GetKeyDown(KeyCodeBundles.Fire))
            {
                // The Press-sprite check stops a repeated key-down from replaying the press shake
                // and glitch while the button is already shown pressed.
                if (!defaultsButton_Press.activeInHierarchy)
                {
                    defaultsButton_ON.SetActive(false);
                    defaultsButton_Press.SetActive(true);

                    shaker.ShakeOrder(defaultsButton_press_shakeIntensity, defaultsButton_press_shakeDuration);
                    cameraEffectsTriggerer.UseEffect("Glitch", defaultsButton_press_glitchDuration);

                    allowedToSelectHeader = false;
                }
            }

            // The revert happens on release, not on press; the release shake and glitch follow it,
            // and navigation is re-enabled.
            if (InputBundle.GetKeyUp(KeyCodeBundles.Fire))
            {
                defaultsButton_ON.SetActive(true);
                defaultsButton_Press.SetActive(false);

                // Resets both preference objects and clears the import flags, so every visible row
                // re-displays the default values next frame.
                RevertToDefaults();

                shaker.ShakeOrder(defaultsButton_release_shakeIntensity, defaultsButton_release_shakeDuration);
                cameraEffectsTriggerer.UseEffect("Glitch", defaultsButton_release_glitchDuration);

                allowedToSelectHeader = true;
            }
        }

        if (selectedHeader == SelectedHeader.ApplyButton)
        {
            if (InputBundle.GetKeyDown(KeyCodeBundles.Fire))
            {
                if (!applyButton_Press.activeInHierarchy)
                {
                    applyButton_ON.SetActive(false);
                    applyButton_Press.SetActive(true);

                    shaker.ShakeOrder(applyButton_press_shakeIntensity, applyButton_press_shakeDuration);
                    cameraEffectsTriggerer.UseEffect("Glitch", applyButton_press_glitchDuration);

                    allowedToSelectHeader = false;
                }
            }

            // Changes are committed on Fire release. The working copy is left as is, so later
            // edits continue from the applied values.
            if (InputBundle.GetKeyUp(KeyCodeBundles.Fire))
            {
                applyButton_ON.SetActive(true);
                applyButton_Press.SetActive(false);

                ApplyChanges();

                shaker.ShakeOrder(applyButton_release_shakeIntensity, applyButton_release_shakeDuration);
                cameraEffectsTriggerer.UseEffect("Glitch", applyButton_release_glitchDuration);

                allowedToSelectHeader = true;
            }
        }
    }

    /// <summary>
    /// Shake used when a volume step is clamped.
    /// </summary>
    private void HorizontalMovementShake()
    {
        shaker.ShakeOrder(horizontalMovement_shakeIntensity, horizontalMovement_shakeDuration);
    }

    /// <summary>
    /// Maps a 0..1 volume to a local X offset centred on the gauge, keeping the cursor's Y and Z.
    /// </summary>
    private void Translate_VolumeToCursorPosition(GameObject requested_gaugeCursor, float requestedVolume)
    {
        // Example: with length 1, a volume of 0 gives -0.5, 0.5 gives 0, 1 gives 0.5, and 0.3
        // gives -0.2.
        float volume_cursorTranslation = (requestedVolume * volume_gaugeBar_length) - (volume_gaugeBar_length / 2);
        requested_gaugeCursor.transform.localPosition = new Vector3(volume_cursorTranslation, requested_gaugeCursor.transform.localPosition.y, requested_gaugeCursor.transform.localPosition.z);
    }

    /// <summary>
    /// Order matters: the live object is reset first and then cloned over the copy, so the copy
    /// holds defaults rather than the pending edits.
    /// </summary>
    private void RevertToDefaults()
    {
        optionsUserPreferences.RevertToDefaults();
        optionsUserPreferences.CloneTo(optionsUserPreferences_copy);

        // Clearing these flags makes each row reload its displayed value on its next visible
        // frame, since the arrow handlers do not refresh it.
        fullscreen_preferencesImported = false;
        screenSize_preferencesImported = false;
        sfxVolume_preferencesImported = false;
        bgmVolume_preferencesImported = false;
        focusMode_preferencesImported = false;
    }

    /// <summary>
    /// Hands the working copy to the live preferences object, which performs the commit.
    /// </summary>
    private void ApplyChanges()
    {
        optionsUserPreferences.ApplyUserPreferences(optionsUserPreferences_copy);
    }

    /// <summary>
    /// Restarts the intro left-arrow's tween that has the "Disappear" id.
    /// </summary>
    public void Screen1_Hide_LeftArrow()
    {
        screen1_leftArrowTweener.DORestartById("Disappear");
    }
}
