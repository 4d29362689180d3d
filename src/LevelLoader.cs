/*
 * Loads gameplay scenes additively and drives what surrounds each load: the launch sequence from
 * the main menu, the loading sprite's appear and disappear tweens, fades to and from black with
 * matching audio volume, restarts after the aircraft is gone, and moves to the next level.
 * LoadLevel, LoadRestartLevel and Actual_LoadNextLevel each start an async load with the per-load
 * flags cleared; Update polls that operation and, once it is done, runs a one-time setup that
 * finds the level's objects by name, fades in, hides the loading sprite and restores the active
 * gunner. After setup, Update watches for the aircraft's destruction and, if replay is on,
 * schedules FadeToBlack, which ends in LoadRestartLevel. StartOneTimeLoading instantiates prefabs
 * and prepares videos with audio muted, then cleans up after a delay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DarkTonic.MasterAudio;



public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Root of the loaded level, found by name after each load and destroyed before the next load
    /// or restart.
    /// </summary>
    private GameObject levelAccumulator;
    private GameObject levelActivator;
    private GameObject player;
    
    [HeaderAttribute("Main Menu")]
    public bool isInMainMenu;


    public Shaker camerasShaker;
    public CameraEffectsTriggerer cameraEffectsTriggerer;


    [SpaceAttribute(10)]
    public ExtendedEvent onLaunchStart_event;
    public ExtendedEvent onLaunch_event;

    [SpaceAttribute(10)]
    public DelayedEvent fadeToBlack_fromMainMenu_delayedEvent;
    

    [HeaderAttribute("Loading Visual Objects Settings")]
    public GameObject loading_GO;
    public SpriteRenderer loading_SP;


    [SpaceAttribute(10)]
    public float loading_appear_destination = 1;
    public float loading_appear_delay = 0.25f;
    public float loading_appear_delayFromMainMenu = 0.25f;
    public float loading_appear_duration = 0.25f;
    public DG.Tweening.Ease loading_appear_easeType;

    [SpaceAttribute(10)]
    public float loading_disappear_destination = 1.25f;
    public float loading_disappear_delay = 0.25f;
    public float loading_disappear_duration = 0.25f;
    public DG.Tweening.Ease loading_disappear_easeType;

    /// <summary>
    /// Kept so each new appear or disappear tween can first kill the previous one; Kill(true)
    /// completes it, so its end values and completion callback apply before the replacement starts.
    /// </summary>
    DG.Tweening.Tweener loading_scale_tweener;
    DG.Tweening.Tweener loading_fade_tweener;




    [HeaderAttribute("Scenes")]
    public List<string> playableLevels;
    /// <summary>
    /// Index into playableLevels: set to 0 by LoadLevel, incremented by Actual_LoadNextLevel, and
    /// reused unchanged by LoadRestartLevel to reload the same level.
    /// </summary>
    private int currentLevel_index;

    public List<GameObject> toDeactivateOnLevelLoad = new List<GameObject>();
    public List<GameObject> toDeactivateOnLevelFinishedLoading = new List<GameObject>();
    public List<GameObject> toDestroyOnLevelLoad = new List<GameObject>();

    public List<GameObject> toActivateOnRestartLevel = new List<GameObject>();


    public List<GameObject> toActivateOnNextLevelLoad = new List<GameObject>();

    public AudioListener audioListener_toDisable;


    [HeaderAttribute("Fading Settings")]
    public VariableTween fadeToBlack_variableTween;
    public VariableTween fadeFromBlack_variableTween;


    [HeaderAttribute("Audio Settings")]
    public string aircraftLaunchStart_sound;


    [SpaceAttribute(10)]
    public string aircraftLaunch_sound_1;
    public string aircraftLaunch_sound_2;

    public string whoosh_sound;



    [HeaderAttribute("Quit Settings")]
    public string wrapperScene_name;


    [HeaderAttribute("Dependencies")]
    public GlobalHighScoreManager globalHighScoreManager;
    public GraphicsManager graphicsManager;
    public AchievementsManager achievementsManager;

    [HeaderAttribute("Player Destruction")]
    public bool playerDestruction_replayLevel = true;
    public float playerDestruction_resetDelay = 2;



    [SpaceAttribute(10)]
    public float launchDelayFromLaunchStart = 5;
    public float aircraftLaunch_shakeIntensity = 0.25f;
    public float aircraftLaunch_effectsTime = 0.25f;



    [SpaceAttribute(10)]
    public float whoosh_sound_delayFromLaunchStart = 3;


    public float loading_appear_delay_resetToMainMenu = 3;


    [SpaceAttribute(10)]
    public bool isFromMainMenuReset;
    public float mainMenuActivationDelay = 1;


    public GameObject mainMenu_GO;




    [HeaderAttribute("One-time Loading")]
    public float oneTimeLoading_cleanDelay = 2;

    [SpaceAttribute(10)]
    public List<GameObject> oneTimeLoading_prefabs = new List<GameObject>();
    private List<GameObject> oneTimeLoading_prefabInstances = new List<GameObject>();
    public GameObject pleaseWait_GO;
    public GameObject oneTimeLoading_prefabInstancesAccumulator;

    public CameraEffectsTriggerer oneTimeLoading_cameraEffectsTriggerer;
    public GameObject oneTimeLoading_popcornEnemyPrefab;
    private GameObject oneTimeLoading_popcornEnemyPrefabInstance;

    [SpaceAttribute(10)]
    public List<UnityEngine.Video.VideoPlayer> oneTimeLoading_videosToPrepare = new List<UnityEngine.Video.VideoPlayer>();





    private GameObject playerInitialParent;

    /// <summary>
    /// Null until the first load starts, so Update does nothing before then.
    /// </summary>
    private UnityEngine.AsyncOperation levelLoadingOperation;

    /// <summary>
    /// Makes post-load setup select gunner 0 instead of the carried-over gunner; set back to true
    /// when restarting level index 0.
    /// </summary>
    private bool thisIsFirstLevelLoad = true;


    private bool levelLoaded;
    private bool levelVariablesInitialized;

    [HideInInspector]
    public bool restartMode;

    /// <summary>
    /// Keeps the destruction check from scheduling more than one restart per load.
    /// </summary>
    private bool playerDestroyed;


    UnityEngine.Canvas canvas;


    /// <summary>
    /// The aircraft's gunner switcher and the gunner index read from it just before the next level
    /// loads, so the new level starts with the same gunner.
    /// </summary>
    GunnerSwitcher current_gunnerSwitcher;
    int current_activatedGunner_index;

    /// <summary>
    /// Holds the name given to LoadNextLevel until the delayed Actual_LoadNextLevel uses it.
    /// </summary>
    string saved_nextLevelName;






    void Start()
    {
        if (isFromMainMenuReset)
        {
            Invoke("ActivateMainMenu", mainMenuActivationDelay);
        }
    }
    



    void Update()
    {
        // Polled every frame because the load is asynchronous; nothing below runs until isDone is
        // true.
        if (levelLoadingOperation != null)
        {
            if (levelLoadingOperation.isDone)
            {
                // The setup block runs once per load, since levelVariablesInitialized stays true
                // until the next load or restart clears it.
                if (!levelVariablesInitialized)
                {
                    levelLoaded = true;




                    for (int i = 0; i < toDeactivateOnLevelFinishedLoading.Count; i++)
                    {
                        toDeactivateOnLevelFinishedLoading[i].SetActive(false);
                    }

                    levelAccumulator = GameObject.Find("LevelAccumulator");


                    // Passing true includes inactive children, which the search needs because
                    // LevelActivator is only activated after being found; the name match ignores
                    // case.
                    Transform[] levelAccumulator_transforms_withInactive = levelAccumulator.GetComponentsInChildren<Transform>(true);
                    levelActivator = Array.Find(levelAccumulator_transforms_withInactive, search => search.name.Equals("LevelActivator", StringComparison.OrdinalIgnoreCase)).gameObject;
                    levelActivator.SetActive(true);

                    player = GameObject.Find("Aircraft");


                    FadeFromBlack();





                    levelVariablesInitialized = true;



                    if (loading_scale_tweener != null)
                    {
                        loading_scale_tweener.Kill(true);
                    }

                    // SetUpdate(true) runs the tween on unscaled time, so it still plays when
                    // Time.timeScale is 0; OnComplete hides loading_GO once the scale reaches its
                    // end.
                    loading_scale_tweener = loading_GO.transform.DOScale(loading_disappear_destination, loading_disappear_duration).SetDelay(loading_disappear_delay).SetEase(loading_disappear_easeType).SetUpdate(true).OnComplete(DisableLoadingGO);

                    if (loading_fade_tweener != null)
                    {
                        loading_fade_tweener.Kill(true);
                    }

                    loading_fade_tweener = loading_SP.DOFade(0, loading_disappear_duration).SetDelay(loading_disappear_delay).SetEase(loading_disappear_easeType).SetUpdate(true);







                    GameObject canvas_GO = GameObject.Find("Canvas");
                    if (canvas_GO)
                    {
                        canvas = canvas_GO.GetComponent<UnityEngine.Canvas>();
                    }







                    globalHighScoreManager.Get_HighScore_FromPlayerPrefs();




                    // Cameras are searched under the newly found LevelActivator, so this must come
                    // after that lookup.
                    graphicsManager.FindCameras(levelActivator);
                    graphicsManager.AdjustCameras(false);


                    if (player)
                    {
                        current_gunnerSwitcher = player.transform.Find("Gunners").Find("Gunners_ShieldON").Find("GunnerSwitcher").GetComponent<GunnerSwitcher>();

                        // A first load or a restart of level 0 starts with gunner 0; later levels
                        // restore the index saved in Actual_LoadNextLevel.
                        if (thisIsFirstLevelLoad)
                        {
                            current_gunnerSwitcher.SwitchToGunner(0);
                        }

                        else
                        {
                            current_gunnerSwitcher.SwitchToGunner(current_activatedGunner_index);
                        }

                        thisIsFirstLevelLoad = false;
                    }

                    else
                    {
                        // No aircraft at load counts as already destroyed, so the check below
                        // schedules no restart for this load.
                        playerDestroyed = true;
                    }
                }

                
                if (levelLoaded)
                {
                    //if the player is destroyed:
                    if (player == null)
                    {
                        // Unity's object comparison treats a destroyed aircraft as null; the flag
                        // lets FadeToBlack be scheduled only once.
                        if (!playerDestroyed)
                        {
                            playerDestroyed = true;

                            if (playerDestruction_replayLevel)
                            {
                                Invoke("FadeToBlack", playerDestruction_resetDelay);
                            }
                        }
                    }
                    
                }
            }
        }
    }










    /// <summary>
    /// Fires the start event and sound now, the whoosh after whoosh_sound_delayFromLaunchStart and
    /// the launch after launchDelayFromLaunchStart; with the defaults 3 and 5, the whoosh plays two
    /// seconds before the launch.
    /// </summary>
    public void LaunchPressed()
    {
        onLaunchStart_event.Invoke();

        Invoke("LaunchAircraft", launchDelayFromLaunchStart);

        Invoke("PlayWhooshSound", whoosh_sound_delayFromLaunchStart);


        if (aircraftLaunchStart_sound != string.Empty)
        {
            MasterAudio.PlaySoundAndForget(aircraftLaunchStart_sound);
        }
    }



    void LaunchAircraft()
    {
        onLaunch_event.Invoke();

        camerasShaker.ShakeOrder(aircraftLaunch_shakeIntensity, aircraftLaunch_effectsTime);

        cameraEffectsTriggerer.UseEffect("Glitch", aircraftLaunch_effectsTime);


        // These two effects last half as long as the glitch: 0.125 seconds with the default 0.25.
        cameraEffectsTriggerer.UseEffect("Negative", aircraftLaunch_effectsTime / 2);
        cameraEffectsTriggerer.UseEffect("Grayscale", aircraftLaunch_effectsTime / 2);



        // The launch also starts the loading sprite's appearance from the menu.
        FadeToBlack_fromMainMenu();

        if (aircraftLaunch_sound_1 != string.Empty)
        {
            MasterAudio.PlaySoundAndForget(aircraftLaunch_sound_1);
        }

        if (aircraftLaunch_sound_2 != string.Empty)
        {
            MasterAudio.PlaySoundAndForget(aircraftLaunch_sound_2);
        }
    }



    void PlayWhooshSound()
    {
        MasterAudio.PlaySoundAndForget(whoosh_sound);
    }







    /// <summary>
    /// Enables the delayed fade event and tweens the loading sprite in on unscaled time, first
    /// completing any running sprite tweens so the new ones start from their end values.
    /// </summary>
    public void FadeToBlack_fromMainMenu()
    {
        fadeToBlack_fromMainMenu_delayedEvent.enabled = true;

        loading_GO.SetActive(true);

        if (loading_scale_tweener != null)
        {
            loading_scale_tweener.Kill(true);
        }

        loading_scale_tweener = loading_GO.transform.DOScale(loading_appear_destination, loading_appear_duration).SetDelay(loading_appear_delayFromMainMenu).SetEase(loading_appear_easeType).SetUpdate(true);

        if (loading_fade_tweener != null)
        {
            loading_fade_tweener.Kill(true);
        }

        loading_fade_tweener = loading_SP.DOFade(1, loading_appear_duration).SetDelay(loading_appear_delayFromMainMenu).SetEase(loading_appear_easeType).SetUpdate(true);
    }







    /// <summary>
    /// Restart path: stops a running fade-in, fades audio from 1 to 0 over the fade-out duration,
    /// runs the visual fade and schedules LoadRestartLevel after delay + duration + 0.5; with delay
    /// 0.5 and duration 1 the reload starts after 2 seconds.
    /// </summary>
    void FadeToBlack()
    {
        if (fadeFromBlack_variableTween.variableTweener != null)
        {
            fadeFromBlack_variableTween.variableTweener.Kill();
        }


        AudioListener.volume = 1;
        DG.Tweening.DOTween.To(() => AudioListener.volume, x => AudioListener.volume = x, 0, fadeToBlack_variableTween.duration).SetEase(fadeToBlack_variableTween.easeType).SetUpdate(true);
        fadeToBlack_variableTween.Launch();


        for (int i = 0; i < toActivateOnRestartLevel.Count; i++)
        {
            toActivateOnRestartLevel[i].SetActive(true);
        }


        Invoke("LoadRestartLevel", fadeToBlack_variableTween.delay + fadeToBlack_variableTween.duration + 0.5f);


        loading_GO.SetActive(true);
    }


    /// <summary>
    /// LoadScene without a mode replaces all loaded scenes with the wrapper scene, and audio is
    /// faded back up from 0 over the fade-out duration.
    /// </summary>
    public void ResetToMainMenu()
    {
        Destroy(GameObject.Find("MasterAudio"));

        SceneManager.LoadScene(wrapperScene_name);

        AudioListener.volume = 0;
        DG.Tweening.DOTween.To(() => AudioListener.volume, x => AudioListener.volume = x, 1, fadeToBlack_variableTween.duration).SetEase(fadeToBlack_variableTween.easeType).SetUpdate(true);


        Invoke("LoadWrapperScene", fadeToBlack_variableTween.delay + fadeToBlack_variableTween.duration + 0.5f);
    }




    /// <summary>
    /// Stores the name and waits half a second before the actual load.
    /// </summary>
    public void LoadNextLevel(string nextLevelName)
    {
        saved_nextLevelName = nextLevelName;

        Invoke("Actual_LoadNextLevel", 0.5f);
    }

    /// <summary>
    /// Clears the per-load flags so Update runs setup again, saves the active gunner index, and
    /// destroys the current level root and the MasterAudio object before loading the next scene
    /// additively.
    /// </summary>
    void Actual_LoadNextLevel()
    {
        currentLevel_index = currentLevel_index + 1;
        restartMode = false;
        levelLoaded = false;
        levelVariablesInitialized = false;
        playerDestroyed = false;



        // Unity's implicit bool conversion makes this true when the reference is null or
        // destroyed, and the switcher is then looked up again on the aircraft.
        if (current_gunnerSwitcher == false)
        {
            current_gunnerSwitcher = player.transform.Find("Gunners").Find("Gunners_ShieldON").Find("GunnerSwitcher").GetComponent<GunnerSwitcher>();
        }

        // Read before the level root is destroyed, while the current gunner switcher still exists.
        current_activatedGunner_index = current_gunnerSwitcher.activated_gunner_index;



        for (int i = 0; i < toActivateOnNextLevelLoad.Count; i++)
        {
            toActivateOnNextLevelLoad[i].SetActive(true);
        }

        DeactivateCanvas();

        Destroy(levelAccumulator);
        Destroy(GameObject.Find("MasterAudio"));

        levelLoadingOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(saved_nextLevelName, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }





    void FadeFromBlack()
    {
        if (fadeToBlack_variableTween.variableTweener != null)
        {
            fadeToBlack_variableTween.variableTweener.Kill();
        }


        AudioListener.volume = 0;
        DG.Tweening.DOTween.To(() => AudioListener.volume, x => AudioListener.volume = x, 1, fadeFromBlack_variableTween.duration).SetEase(fadeFromBlack_variableTween.easeType).SetUpdate(true);
        fadeFromBlack_variableTween.Launch();
    }


    void DisableLoadingGO()
    {
        loading_GO.SetActive(false);
    }

    void DeactivateCanvas()
    {
        if (canvas)
        {
            if (canvas.enabled)
            {
                canvas.enabled = false;
            }
        }
    }







    /// <summary>
    /// Only acts while isInMainMenu is set: destroys and deactivates the menu objects and disables
    /// the menu's audio listener before loading playableLevels[0] additively.
    /// </summary>
    public void LoadLevel()
    {
        if (isInMainMenu)
        {
            for (int i = 0; i < toDestroyOnLevelLoad.Count; i++)
            {
                Destroy(toDestroyOnLevelLoad[i]);
            }

            Destroy(GameObject.Find("MasterAudio"));

            audioListener_toDisable.enabled = false;


            for (int i = 0; i < toDeactivateOnLevelLoad.Count; i++)
            {
                toDeactivateOnLevelLoad[i].SetActive(false);
            }



            currentLevel_index = 0;
            levelLoadingOperation = SceneManager.LoadSceneAsync(playableLevels[currentLevel_index], UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
    }

    /// <summary>
    /// Reloads the level at the current index with restartMode set, after clearing flags and
    /// destroying the current level root and MasterAudio object.
    /// </summary>
    void LoadRestartLevel()
    {
        levelLoaded = false;
        levelVariablesInitialized = false;
        restartMode = true;

        playerDestroyed = false;




        DeactivateCanvas();

        Destroy(levelAccumulator);
        Destroy(GameObject.Find("MasterAudio"));



        // Restarting the first level also restores gunner 0 on load, and achievement counters are
        // reset through a separate call from the one used for later levels.
        if (currentLevel_index == 0)
        {
            thisIsFirstLevelLoad = true;





            achievementsManager.Reset_CounterVariables_OnFirstLevelRestart();
        }

        
        else
        {
            achievementsManager.Reset_CounterVariables_OnNotFirstLevelRestart();
        }

        levelLoadingOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(playableLevels[currentLevel_index], UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }




    public void SetMainMenu(bool requestedMainMenu)
    {
        isInMainMenu = requestedMainMenu;
    }




    /// <summary>
    /// Hides the level root, turns the restart objects on and sets Time.timeScale back to 1.
    /// </summary>
    void ResetTimeScale()
    {
        levelAccumulator.SetActive(false);


        for (int i = 0; i < toActivateOnRestartLevel.Count; i++)
        {
            toActivateOnRestartLevel[i].SetActive(true);
        }


        Time.timeScale = 1;
    }

    void ActivateMainMenu()
    {
        mainMenu_GO.SetActive(true);
    }




    /// <summary>
    /// Instantiates each prefab under the accumulator, spawns the popcorn enemy at (0, 3.5, 0),
    /// plays brief effects, prepares the listed videos and mutes audio; with the default clean
    /// delay of 2, the enemy is destroyed after about 0.67 seconds and CleanOneTimeLoading runs at
    /// 2 seconds.
    /// </summary>
    public void StartOneTimeLoading()
    {
        player = GameObject.Find("Aircraft");


        for (int i = 0; i < oneTimeLoading_prefabs.Count; i++)
        {
            oneTimeLoading_prefabInstances.Add(Instantiate(oneTimeLoading_prefabs[i]));

            // Indexing by i relies on the instances list starting empty, so position i is the
            // instance just added in this iteration.
            oneTimeLoading_prefabInstances[i].transform.parent = oneTimeLoading_prefabInstancesAccumulator.transform;
        }



        oneTimeLoading_popcornEnemyPrefabInstance = Instantiate(oneTimeLoading_popcornEnemyPrefab);

        oneTimeLoading_popcornEnemyPrefabInstance.transform.parent = oneTimeLoading_prefabInstancesAccumulator.transform;

        oneTimeLoading_popcornEnemyPrefabInstance.transform.position = new Vector3(0, 3.5f, 0);




        Invoke("DestroyOneTimeLoadEnemy", oneTimeLoading_cleanDelay / 3);





        cameraEffectsTriggerer.UseEffect("Glitch", 0.25f);
        cameraEffectsTriggerer.UseEffect("Negative", 0.25f);
        cameraEffectsTriggerer.UseEffect("Grayscale", 0.25f);



        for (int i = 0; i < oneTimeLoading_videosToPrepare.Count; i++)
        {
            oneTimeLoading_videosToPrepare[i].Prepare();
        }






        AudioListener.volume = 0;


        Invoke("CleanOneTimeLoading", oneTimeLoading_cleanDelay);
    }

    void CleanOneTimeLoading()
    {
        for (int i = 0; i < oneTimeLoading_prefabInstances.Count; i++)
        {
            Destroy(oneTimeLoading_prefabInstances[i]);
        }

        Destroy(GameObject.Find("ScorePointsTextMover"));



        pleaseWait_GO.GetComponent<DG.Tweening.DOTweenAnimation>().DOPlayById("FadeOut");



        // Moves the aircraft found in StartOneTimeLoading under the main menu object, then
        // restores the audio volume muted there.
        player.transform.parent = mainMenu_GO.transform;




        AudioListener.volume = 1;
    }



    void DestroyOneTimeLoadEnemy()
    {
        oneTimeLoading_popcornEnemyPrefabInstance.GetComponent<EnemyDestroyer>().DestroySelfWithAllEffects();
    }
}
