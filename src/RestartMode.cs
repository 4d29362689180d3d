/*
 * On a level restart, skips the opening by running time fast until the first enemy spawner
 * attempts a spawn. At that point it returns to normal speed and starts the level. Awake enables
 * this from LevelLoader.restartMode or forceRestartMode, toggles the listed objects and fires
 * events. Update moves through the PreSkip, Skip and PostSkip phases. While fadeCamera is active,
 * the music's pitch and volume follow its Offset, and this stops 2 seconds after the skip ends.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Colorful;
using DG.Tweening;

public class RestartMode : MonoBehaviour
{
    bool enableRestartMode;
    public bool forceRestartMode;

    [Space(10)]
    public float fastForwardTimeScale = 12f;
    SkipLevelPhase phase;
    
    [Space(10)]
    public List<GameObject> toActivate_onLevelStart = new List<GameObject>();
    public List<GameObject> toDeactivate_onLevelStart = new List<GameObject>();
    public EnemySpawner_TimeBased firstEnemySpawner;
    public UnityEvent events_onLevelStart;
    [Space(10)]
    public LevelStartEndTriggerer levelStartEndTriggerer;
    public TVVignette fadeCamera;
    [Space(10)]
    public MusicManager musicManager;
    public bool musicManager_enableFastForwarding = true;
    public float musicManager_fastForwardPitch = 12f;
    bool update_musicProperties = true;

    GameObject aircraft_GO;
    MovementModule aircraft_movementModule;
    GameObject aircraft_gunners;

    OptionsUserPreferences optionsUserPreferences;

    void Awake()
    {
        GameObject levelLoaderGO = GameObject.Find("LevelLoader");
        LevelLoader levelLoader = null;
        if (levelLoaderGO)
        {
            levelLoader = levelLoaderGO.GetComponent<LevelLoader>();
        }
        if (levelLoader != null)
        {
            enableRestartMode = levelLoader.restartMode;
            // Options is looked up only when a LevelLoader exists; otherwise
            // optionsUserPreferences stays null and the music volume uses 1.
            optionsUserPreferences = GameObject.Find("Options").GetComponent<OptionsUserPreferences>();
        }
        enableRestartMode = forceRestartMode ? true : enableRestartMode;

        if (enableRestartMode)
        {
            for (int i = 0; i < toActivate_onLevelStart.Count; i++)
            {
                toActivate_onLevelStart[i].SetActive(true);
            }
            for (int i = 0; i < toDeactivate_onLevelStart.Count; i++)
            {
                toDeactivate_onLevelStart[i].SetActive(false);
            }
            events_onLevelStart.Invoke();

            levelStartEndTriggerer.restartMode = true;
        }
    }

    void Update()
    {
        if (enableRestartMode)
        {
            // Fast forward time
            if (phase == SkipLevelPhase.PreSkip && Time.timeScale == 1f)
            {
                Time.timeScale = fastForwardTimeScale;

                phase = SkipLevelPhase.Skip;
            }

            // Fast forward music
            if (musicManager_enableFastForwarding && update_musicProperties && fadeCamera.gameObject.activeInHierarchy && musicManager.currentMusic_soundState != null)
            {
                // Pitch moves linearly from the fast-forward pitch at Offset 0 to 1 at Offset 1.
                // With the default 12 and Offset 0.5, (1 - 12) * 0.5 + 12 = 6.5. Volume is Offset
                // times the BGM preference, for example 0.5 * 0.8 = 0.4.
                float destinationPitch = (1 - musicManager_fastForwardPitch) * fadeCamera.Offset + musicManager_fastForwardPitch;
                float destinationVolume = fadeCamera.Offset * (optionsUserPreferences != null ? optionsUserPreferences.bgmVolume : 1f);

                musicManager.currentMusic_soundState.ActingVariation.VarAudio.pitch = destinationPitch;
                musicManager.currentMusic_soundState.ActingVariation.VarAudio.volume = destinationVolume;
            }

            // Detect that aircraft has moved at enemy spawner zones -> slow down time
            if (phase == SkipLevelPhase.Skip && firstEnemySpawner.AttemptedSpawning())
            {
                 Time.timeScale = 1f;

                levelStartEndTriggerer.StartLevel_RestartMode();

                phase = SkipLevelPhase.PostSkip;

                // timeScale is already 1 here, so the scaled 2 second delay is 2 real seconds of
                // continued music following.
                Invoke("StopUpdatingMusicProperties", 2f);
            }
        }
    }

    void StopUpdatingMusicProperties()
    {
        update_musicProperties = false;
    }

    /// <summary>
    /// phase defaults to PreSkip as the first member.
    /// </summary>
    enum SkipLevelPhase
    {
        PreSkip,
        Skip,
        PostSkip
    }
}
