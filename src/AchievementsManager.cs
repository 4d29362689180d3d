/*
 * Collects gameplay counters and flags reported through public methods and, when a condition
 * holds, passes an achievement index to ToUnlock_Eventually. Indices wait in a queue; the first
 * one disables pause and time-freeze handling, slows time, mutes and slows the music and shows a
 * grayscale overlay camera. UnlockNextAchievement unlocks the queue head and spawns its
 * notification; after a delay AchievementNotification_Disappear dequeues it and either shows the
 * next one or restores time and fades music and grayscale back. Once that fade ends with the queue
 * empty, the camera is hidden and the disabled systems return. Some conditions persist across
 * sessions through PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Colorful;
using System.Linq;

public class AchievementsManager : MonoBehaviour
{
    /// <summary>
    /// Only its entry count is read, to know how many Steam achievement IDs ResetSteamAchievements
    /// clears.
    /// </summary>
    public WorldLogEntriesManager worldLogEntriesManager;

    [Header("Achievement Notification Overlay")]

    public GameObject achievementNotifications_accumulator;
    /// <summary>
    /// Prefab cloned for each notification and parented under the accumulator; the previous clone
    /// is destroyed first, so at most one exists at a time.
    /// </summary>
    public GameObject achievementNotification_FG;
    
    /// <summary>
    /// The live notification clone; destroyed when the next one spawns and again when the overlay
    /// camera shuts off.
    /// </summary>
    GameObject achievementNotificationFG_instance;

    /// <summary>
    /// Delay before AchievementNotification_Disappear runs. Invoke counts scaled time, so with the
    /// default 0.1 time scale a value of 1 lasts about 10 real seconds.
    /// </summary>
    [Space(10)] public float achievementNotification_FG_disappearDelay = 1f;

    bool check_achievements_toBeUnlocked; 

    /// <summary>
    /// Child of the Main Camera, active only while notifications are showing.
    /// </summary>
    GameObject achievementNotification_camera;
    Grayscale achievementNotification_cameraGrayscale;

    /// <summary>
    /// The duration below is in real seconds for the grayscale fade and the music volume and pitch
    /// fades, because those tweens use SetUpdate(true) and ignore the slowed time scale.
    /// </summary>
    [Header("Achievement Notification Camera Effects")]

    public float achievementNotification_cameraGrayscale_duration = 1f;

    /// <summary>
    /// Intensity and time are passed to the shaker once per notification.
    /// </summary>
    [Space(10)] public float achievementNotification_cameraShake_intensity;
    public float achievementNotification_cameraShake_time;
    Shaker camerasShaker;

    GameObject aircraftGO;
    /// <summary>
    /// Hidden while the overlay shows and reactivated when the grayscale fade begins.
    /// </summary>
    Transform aircraftGunners;

    /// <summary>
    /// Each unlocked achievement's world log index is appended to this recap screen and to the quit
    /// recap screen below, whichever were found.
    /// </summary>
    LevelRecap levelRecap;
    LevelRecap levelQuit;

    /// <summary>
    /// The time scale below is applied while notifications show and also used as the music pitch,
    /// so 0.1 plays music at pitch 0.1.
    /// </summary>
    [Header("Achievement Notification Time Scale")]
    public float achievementNotification_timeScale = 0.1f;
    /// <summary>
    /// Captured only when the first entry enters an empty queue and restored when it empties, so
    /// entries added meanwhile never save the slowed value as the original.
    /// </summary>
    float achievementNotification_initialTimeScale;

    MusicManager musicManager;

    /// <summary>
    /// Both tweeners are kept so a later fade can kill the previous one before starting.
    /// </summary>
    Tweener BGM_volumeFade_tweener;
    Tweener BGM_pitchFade_tweener;


    /// <summary>
    /// The bool under this header only carries the inspector button that runs
    /// ResetSteamAchievements.
    /// </summary>
    [Header("Steam Settings")]
    [InspectorButton("ResetSteamAchievements", ButtonWidth = 200)]
    public bool resetSteamAchievements;


    //-------------------------------------


    GameObject systems;

    PauseGame pauseGame;
    GameObject pauseGame_GO;
    /// <summary>
    /// Remembers PauseGame's enabled state before the overlay, so it is re-enabled only if it was
    /// on.
    /// </summary>
    bool pauseGame_wasEnabled;


    TimeFreeze timeFreeze;
    /// <summary>
    /// Makes the time freeze cancel once per notification batch; cleared when the overlay camera
    /// shuts down.
    /// </summary>
    bool timeFreezeCancelled = false;

    //-------------------------------------

    public List<Achievement> achievements = new List<Achievement>();

    /// <summary>
    /// Filled at Start from saved unlocks and extended on each unlock; its count drives achievement
    /// 28.
    /// </summary>
    List<Achievement> unlocked_achievements = new List<Achievement>();


    /// <summary>
    /// Indices awaiting display. The head stays queued while its notification is on screen and is
    /// removed only in AchievementNotification_Disappear, so a Count of 1 right after enqueuing
    /// means nothing was showing.
    /// </summary>
    Queue<int> achievements_toBeUnlocked = new Queue<int>();


    /// <summary>
    /// Killed before a new batch starts so an old fade cannot keep lowering Amount.
    /// </summary>
    Tweener achievementNotification_cameraGrayscale_tweener;

    //---- General Achievements ----//

    int general_enemiesKilled = 0;

    //---- Level 1 Achievements ----//

    int achievement0_crusherIsKilled_count = 0; //should be 3

    /// <summary>
    /// A single hit blocks achievement 1 until a restart reset clears it.
    /// </summary>
    bool achievement1_playerHitByBomber = false;
    int achievement1_destroyedBombers = 0; //must be 6

    /// <summary>
    /// Cleared only by the first-restart reset, so switches count across later restarts.
    /// </summary>
    bool achievement7_playerHasSwitchedDefaultGunner = false;

    int achievement10_popcornsKilled = 0;

    //---- Level 2 Achievements ----//
    int achievement11_popcornsKilled = 0;
    int achievement12_popcornsKilled = 0;
    int achievement13_popcornsKilled = 0;
    int achievement14_detonatingShootersKilled = 0;
    int achievement15_targetersKilled = 0;

    /// <summary>
    /// Caller object names, so repeated calls from the same object add to achievement 24 once.
    /// </summary>
    List<string> absorbedGunners = new List<string>();

    /// <summary>
    /// Starts as not trapped; Achievement9_PlayerTrapped clears it and Achievement9_ResetTrap
    /// re-arms it.
    /// </summary>
    bool achievement9_isNotTrapped = true;

    //---- Level 3 Achievements ----//
    bool achievement16_playerHitByBoss = false;
    bool achievement17_playerHitByBoss = false;
    bool achievement18_playerHitByBoss = false;
    bool achievement19_playerHitByBoss = false;
    bool achievement20_playerHitByBoss = false;

    /// <summary>
    /// Set by an Invoke started in Achievement21_StartTimer; a restart reset sets it back to false.
    /// </summary>
    bool achievement21_timerEnded = false;

    /// <summary>
    /// Incremented per fragment but compared only when a spiral is destroyed.
    /// </summary>
    int achievement22_fragmentsDestroyed = 0; //should be 60
    int achievement23_rangerIsKilled_count = 0; //should be 3

    //---- Level x Achievements ----//
    int achievement24_absorbedGunnerProviders = 0; //should be 8; 

    //---- Achievements 25, 26 ----//
    bool achievement25_touchedBorder = false;
    /// <summary>
    /// Cleared after the check queues the unlock, so a later check needs a new failure.
    /// </summary>
    bool achievement26_failedAtLoading = false;

    //---- Achievement 27 ----//
    bool achievement27_safeQuit = true;

    //---- Achievement 28 ----//
    bool achievement28_allAchievementsUnlocked = false;

    //-------------------------

    void Start()
    {
        // References are needed before any unlock can build the overlay.
        Update_SceneReferences();

        // The default of 1 means a first launch with no stored key counts as a safe quit.
        if (PlayerPrefs.GetInt("Achievement27_SafeQuit", 1) == 0) { //If Achievement 27 = 1, then the game was safely quit
            achievement27_safeQuit = false;
        }
        // If the process ends without OnApplicationQuit, this 0 stays stored and the next Start
        // clears achievement27_safeQuit.
        PlayerPrefs.SetInt("Achievement27_SafeQuit", 0); //we set that achievement status as 0 until the game quits.

        

        //catch current unlocked achievements for auto-trigger
        for (int i = 0; i < achievements.Count; i++) {
            // Each achievement learns its list position, the same index every ToUnlock_Eventually
            // call uses.
            achievements[i].SetIndex(i);

            if (achievements[i].IsUnlocked()) {
                unlocked_achievements.Add(achievements[i]);
            }
        }

        
        
    }

    /// <summary>
    /// Looks up scene objects by name; runs at Start and again before a batch when the overlay
    /// camera is missing or inactive. The CamerasShaker and MusicManager lookups are not
    /// null-checked, so those objects must exist whenever this runs; the others are optional.
    /// </summary>
    void Update_SceneReferences() {

        //Achievement Notification Camera
        GameObject mainCamera_GO = GameObject.Find("Main Camera"); //we find it in the scene...

        if (mainCamera_GO) {
            // The overlay camera must be a child named AchievementNotificationCamera under Main
            // Camera.
            achievementNotification_camera = mainCamera_GO.transform.Find("AchievementNotificationCamera").gameObject;
            achievementNotification_cameraGrayscale = achievementNotification_camera.GetComponent<Grayscale>();
        }

        camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();

        musicManager = GameObject.Find("MusicManager").GetComponent<MusicManager>();

        aircraftGO = GameObject.Find("Aircraft");
        if (aircraftGO) {
            aircraftGunners = aircraftGO.transform.Find("Gunners");
        }
        


        //Systems
        systems = GameObject.Find("Systems");

        if (systems != null) {
            // PauseGame is searched globally but only when a Systems object exists.
            pauseGame_GO = GameObject.Find("PauseGame");
            if(pauseGame_GO) {
                pauseGame = pauseGame_GO.GetComponent<PauseGame>();
            }

            timeFreeze = systems.GetComponent<TimeFreeze>();

            // Path relative to Systems, so the quit recap is found only under Systems/PauseGame.
            Transform LevelQuitRecapScreen_T = systems.transform.Find("PauseGame/LevelQuitRecapScreen"); //PauseGame/LevelQuitRecapScreen
            if(LevelQuitRecapScreen_T != null) {
                levelQuit = LevelQuitRecapScreen_T.GetComponent<LevelRecap>();
            }
        }

        GameObject LevelDelimiters = GameObject.Find("LevelDelimiters");
        if(LevelDelimiters) {
            // The end-of-level recap hangs under LevelDelimiters when that object is present.
            levelRecap = LevelDelimiters.transform.Find("LevelRecapScreen").GetComponent<LevelRecap>();
        }

    }


    //------ Achievements Management Functions ------

    public void ToUnlock_Eventually(int achievement_index) {

        //Check if achievement isn't already unlocked and has a worldLog associated
        if (!achievements[achievement_index].IsUnlocked() && !achievements_toBeUnlocked.Contains(achievement_index) && achievements[achievement_index].associated_worldLog != null) {

            //Pseudo-queuing it
            achievements_toBeUnlocked.Enqueue(achievement_index);

            // Reached only for indices not yet unlocked, not already queued and with a world log,
            // so repeated calls from threshold checks are no-ops. Later indices just wait;
            // Disappear reaches them. Example: unlocking 10 and 11 in one frame enqueues both,
            // sets the overlay up once, and shows 11 after 10's delay.
            if (achievements_toBeUnlocked.Count == 1) { //If the queue had only one element, it means that the queueing only had to be there to make sure all achievements got unlocked one by one

                //Set scene references only if necessary
                if(achievementNotification_camera == null) {
                    // Refresh when the cached camera was destroyed (Unity reports it as null) or
                    // is inactive in the hierarchy.
                    Update_SceneReferences();
                }
                else if(!achievementNotification_camera.activeInHierarchy) {
                    Update_SceneReferences();
                }


                //First, we pause the game stating the timescale
                if (pauseGame)
                {
                    // Stored before disabling so AchievementNotification_DisableCamera can restore
                    // the previous state.
                    pauseGame_wasEnabled = pauseGame.enabled;
                    pauseGame.enabled = false;
                }


                if (timeFreeze && timeFreezeCancelled == false)
                {
                    // Flag set before cancelling, so the next entries of this batch skip the
                    // cancel.
                    timeFreezeCancelled = true;
                    timeFreeze.CancelTimeFreeze();
                    timeFreeze.enabled = false;
                }

                // Runs before the overlay setup and reads the just-enqueued index through Peek.
                UnlockNextAchievement();

                //reset camera pitch and grayscale to max
                if(achievementNotification_cameraGrayscale_tweener != null)
                {
                    // Killing the old tween also prevents its OnComplete from hiding the camera
                    // during this batch.
                    achievementNotification_cameraGrayscale_tweener.Kill();
                }
                // Amount 1 is full grayscale; the fade later tweens it to 0.
                achievementNotification_cameraGrayscale.Amount = 1f;

                achievementNotification_camera.SetActive(true);
                
                if(aircraftGunners) {
                    aircraftGunners.gameObject.SetActive(false);
                }
                
                // Captured before the change, e.g. 1 is saved and 0.1 applied.
                achievementNotification_initialTimeScale = Time.timeScale;
                Time.timeScale = achievementNotification_timeScale;
                // When music is playing, its audio pitch matches the slowed time scale and its
                // volume drops to 0 until Disappear fades both back.
                if (musicManager.currentMusic_soundState != null)
                {
                    musicManager.currentMusic_soundState.ActingVariation.VarAudio.pitch = achievementNotification_timeScale;
                    musicManager.currentMusic_soundState.ActingVariation.VarAudio.volume = 0f;
                }

            }
        }
    }

    /// <summary>
    /// Unlocks and announces the queue head without removing it; removal happens in
    /// AchievementNotification_Disappear, which calls back here while entries remain.
    /// </summary>
    public void UnlockNextAchievement() {

        //--- "Physically" Unlock the Achievement ---

        Achievement achievement_toBeUnlocked = achievements[achievements_toBeUnlocked.Peek()]; 

        if(achievements_toBeUnlocked.Count > 0) {
            achievement_toBeUnlocked.Unlock();
            // Added here as well as at Start, so the list counts saved and new unlocks together.
            unlocked_achievements.Add(achievement_toBeUnlocked);

            // Example: with 29 entries, reaching 28 unlocked sets the flag; achievement 28 itself
            // is queued only when Achievement28_CheckIfAllAchievementsUnlocked is called.
            if(unlocked_achievements.Count == achievements.Count - 1) { //all but this all-achievements one
                achievement28_allAchievementsUnlocked = true;
            }
        }

        //--- "Visually" Unlock the Achievement ---
        HelperFunctions.Log("achievement_unlocked: " + achievement_toBeUnlocked.GetIndex(), false);

        // Replaces any notification still on screen so only one clone exists.
        Destroy(achievementNotificationFG_instance);
        achievementNotificationFG_instance = Instantiate(achievementNotification_FG);
        achievementNotificationFG_instance.transform.parent = achievementNotifications_accumulator.transform; //achievementNotification stack ;)

        string scriptTitle = achievement_toBeUnlocked.associated_worldLog.title.ToUpper(); 
        // The prefab must contain these child paths with TextMesh components, or the lookups
        // throw.
        achievementNotificationFG_instance.transform.Find("Entry_Title/Entry_Title_TextMesh_FG").GetComponent<TextMesh>().text = scriptTitle;

        string conditionToGetLog = achievement_toBeUnlocked.condition_text;
        achievementNotificationFG_instance.transform.Find("Entry_Condition/Entry_Condition_TextMesh_FG").GetComponent<TextMesh>().text = conditionToGetLog;


        if (levelRecap)
        {
            // The world log's own index is stored, not the achievement's.
            levelRecap.earnedLogs_indices.Add(achievement_toBeUnlocked.associated_worldLog.GetIndex());
        }
        if (levelQuit)
        {
            levelQuit.earnedLogs_indices.Add(achievement_toBeUnlocked.associated_worldLog.GetIndex());
        }

        camerasShaker.ShakeOrder(achievementNotification_cameraShake_intensity, achievementNotification_cameraShake_time);

        // Keeps a single pending disappear timer, since each run dequeues exactly one entry.
        CancelInvoke("AchievementNotification_Disappear");
        // Scaled time: the delay stretches while time is slowed.
        Invoke("AchievementNotification_Disappear", achievementNotification_FG_disappearDelay);

    }

    /// <summary>
    /// Ends the head notification, removes its index, then either shows the next queued entry or
    /// begins restoring normal play.
    /// </summary>
    void AchievementNotification_Disappear() {

        achievementNotificationFG_instance.GetComponent<DelayedEvent>().Restart();

        // Dequeued only now, after the notification's delay, which keeps ToUnlock_Eventually from
        // starting a second batch meanwhile.
        achievements_toBeUnlocked.Dequeue();

        if (achievements_toBeUnlocked.Count > 0) {
            // The next call destroys the current clone and spawns a new one.
            UnlockNextAchievement();
        }
        else {
            AchievementNotification_FadeOutCameraEffects();
            
            // Time scale snaps back at once while grayscale and music ease back over real time.
            Time.timeScale = achievementNotification_initialTimeScale;
            if(musicManager.currentMusic_soundState != null)
            {
                // Old fades are killed so two tweens never drive the same audio value.
                if(BGM_volumeFade_tweener != null)
                {
                    BGM_volumeFade_tweener.Kill();
                }
                if (BGM_pitchFade_tweener != null)
                {
                    BGM_pitchFade_tweener.Kill();
                }
                // Volume eases from 0 to 1 and pitch back to the saved time scale, e.g. 0.1 to 1,
                // over the grayscale duration in real time.
                BGM_volumeFade_tweener = musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOFade(1f, achievementNotification_cameraGrayscale_duration).SetEase(Ease.InQuad).SetUpdate(true);
                BGM_pitchFade_tweener = musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOPitch(achievementNotification_initialTimeScale, achievementNotification_cameraGrayscale_duration).SetEase(Ease.InQuad).SetUpdate(true);
            }
            
        }
    }

    /// <summary>
    /// Tweens grayscale Amount from its current value to 0 in real time; OnComplete then tries to
    /// shut the overlay down.
    /// </summary>
    void AchievementNotification_FadeOutCameraEffects() {
        achievementNotification_cameraGrayscale_tweener = DOTween.To(() => achievementNotification_cameraGrayscale.Amount, x => achievementNotification_cameraGrayscale.Amount = x, 0f, achievementNotification_cameraGrayscale_duration).SetEase(Ease.InQuad).SetUpdate(true).OnComplete(() => AchievementNotification_DisableCamera());
        if(aircraftGunners) {
            aircraftGunners.gameObject.SetActive(true);

        }
        
    }

    /// <summary>
    /// Leaves everything up if an entry was queued after the fade began, so the new notification
    /// keeps its camera.
    /// </summary>
    void AchievementNotification_DisableCamera() {
        if (achievements_toBeUnlocked.Count == 0) {
            

            achievementNotification_camera.SetActive(false);
            Destroy(achievementNotificationFG_instance);

            if (pauseGame)
            {
                // PauseGame returns only if it was enabled before the batch.
                if (pauseGame_wasEnabled)
                {
                    pauseGame.enabled = true;
                }
            }

            // Re-arms the single cancel for the next batch before TimeFreeze is re-enabled.
            timeFreezeCancelled = false;
            if (timeFreeze)
                timeFreeze.enabled = true;
        }
    }

    //------ Platform-related Achievement Functions ------

    public void ResetSteamAchievements() {
        if (Application.isPlaying) {
            for (int i = 0; i < worldLogEntriesManager.entries.Count; i++) {
                // Steam IDs are 1-based: position i maps to Achievement_(i+1), so 3 entries clear
                // Achievement_1 to Achievement_3.
                Steamworks.SteamUserStats.ClearAchievement("Achievement_" + (i + 1));
            }

        }
        else {
            Debug.Log("This command only works in Play mode");
        }
    }

    public void Check_SteamAchievements_AreUnlocked()
    {
    }

    //------ Achievements-related Functions -----

    public void Reset_CounterVariables_OnFirstLevelRestart() { //Resets all achievement-keeping variables ON A FIRST RESTART! (= not achievement-related)

        // Clears every per-run counter and flag, including the achievement 24 tally and names and
        // the achievement 7 flag that the not-first variant keeps; achievements 26 to 28 are
        // untouched.
        general_enemiesKilled = 0;

        achievement0_crusherIsKilled_count = 0;

        achievement24_absorbedGunnerProviders = 0;
        // Names are cleared with the counter; otherwise the count would restart at 0 while known
        // providers were skipped forever.
        absorbedGunners.Clear();

        achievement10_popcornsKilled = 0;

        achievement1_destroyedBombers = 0;

        achievement11_popcornsKilled = 0;
        achievement12_popcornsKilled = 0;
        achievement13_popcornsKilled = 0;
        achievement14_detonatingShootersKilled = 0;
        achievement15_targetersKilled = 0;

        achievement22_fragmentsDestroyed = 0;
        achievement23_rangerIsKilled_count = 0;
        
        achievement1_playerHitByBomber = false;
        achievement7_playerHasSwitchedDefaultGunner = false;
        achievement9_isNotTrapped = true;

        achievement16_playerHitByBoss = false;
        achievement17_playerHitByBoss = false;
        achievement18_playerHitByBoss = false;
        achievement19_playerHitByBoss = false;
        achievement20_playerHitByBoss = false;

        achievement21_timerEnded = false;

        achievement25_touchedBorder = false;
    }
    public void Reset_CounterVariables_OnNotFirstLevelRestart() { //Resets all achievement-keeping variables BUT CERTAIN ON A NOT FIRST RESTART! (= not achievement-related)

        // Same as the first-restart version minus achievement 24's tally and name list and
        // achievement 7's flag, so those keep accumulating across later restarts.
        general_enemiesKilled = 0;

        achievement0_crusherIsKilled_count = 0;

        achievement10_popcornsKilled = 0;

        achievement1_destroyedBombers = 0;

        achievement11_popcornsKilled = 0;
        achievement12_popcornsKilled = 0;
        achievement13_popcornsKilled = 0;
        achievement14_detonatingShootersKilled = 0;
        achievement15_targetersKilled = 0;

        achievement22_fragmentsDestroyed = 0;
        achievement23_rangerIsKilled_count = 0;

        achievement1_playerHitByBomber = false;
        achievement9_isNotTrapped = true;

        achievement16_playerHitByBoss = false;
        achievement17_playerHitByBoss = false;
        achievement18_playerHitByBoss = false;
        achievement19_playerHitByBoss = false;
        achievement20_playerHitByBoss = false;

        achievement21_timerEnded = false; 

        achievement25_touchedBorder = false; 
    }

    //---- General Functions ----//

    public void General_EnemyKilled() {
        // Feeds the running kill count that Achievement8_PlayerHasHit_Level1Obstacles compares.
        general_enemiesKilled++;
    }

    //---- Specific Level 1 Functions ----//

    public void Achievement0_CrusherKilled(GameObject crusher) {

        // The crusher must carry an EnemyDestroyer with a score emitter.
        ScorePointsEmitter scorePointsEmitter = crusher.GetComponent<EnemyDestroyer>().scorePointsEmitter;

        if (scorePointsEmitter.GetMultiplier() == 3) { //if it's x3
            // Only multiplier-3 kills count; others still run the check below.
            achievement0_crusherIsKilled_count++;
        }

        //Check if achievement can be unlocked
        if (achievement0_crusherIsKilled_count == 3) { //there has to be 3 big red crushers killed with the 3rd drone activated
            // While the tally sits at exactly 3 each call retries, which ToUnlock_Eventually
            // ignores once queued; a fourth x3 kill passes 3 and stops calling.
            ToUnlock_Eventually(0);
        }
    }

    public void Achievement1_PlayerHitByBomber() {
        achievement1_playerHitByBomber = true;
    }

    public void Achievement1_BomberDestroyed() {
        achievement1_destroyedBombers++;

        //Check if achievement can be unlocked
        if (achievement1_destroyedBombers == 6 && !achievement1_playerHitByBomber) {
            // Only the sixth destruction can trigger it, and only with no hit recorded; a hit
            // after the sixth changes nothing.
            ToUnlock_Eventually(1);
        }
    }

    public void Achievement2_Level_1_Finished(LevelStartEndTriggerer.AchievementTriggered_Boolean currentAchievementWasTriggered) {
        // Marks the passed flag object only while achievement 2 is still locked, then queues it;
        // levels 2 to 4 repeat this with 3 to 5.
        if (!achievements[2].IsUnlocked()) {
            currentAchievementWasTriggered.achievementTriggered = true;
        }
        ToUnlock_Eventually(2);
    }

    public void Achievement3_Level_2_Finished(LevelStartEndTriggerer.AchievementTriggered_Boolean currentAchievementWasTriggered) {
        if (!achievements[3].IsUnlocked()) {
            currentAchievementWasTriggered.achievementTriggered = true;
        }
        ToUnlock_Eventually(3);
    }

    public void Achievement4_Level_3_Finished(LevelStartEndTriggerer.AchievementTriggered_Boolean currentAchievementWasTriggered)
    {
        if (!achievements[4].IsUnlocked()) {
            currentAchievementWasTriggered.achievementTriggered = true;
        }
        ToUnlock_Eventually(4);
    }
    public void Achievement5_Level_4_Finished(LevelStartEndTriggerer.AchievementTriggered_Boolean currentAchievementWasTriggered)
    {
        if (!achievements[5].IsUnlocked()) {
            currentAchievementWasTriggered.achievementTriggered = true;
        }
        ToUnlock_Eventually(5);
        // Level 4's finish also settles achievement 25: it is queued only if no border touch was
        // recorded since the last restart reset.
        Achievement25_CheckBorderTouching();
    }

    /// <summary>
    /// Queues nothing now; PlayerPrefs markers are stored that Achievement6_Level_5_Finished_Check
    /// later turns into unlocks, so they persist even across game sessions.
    /// </summary>
    public void Achievement6_Level_5_Finished(LevelStartEndTriggerer.AchievementTriggered_Boolean currentAchievementWasTriggered) {

        if (!achievements[6].IsUnlocked()) {
            currentAchievementWasTriggered.achievementTriggered = true;
        }

        PlayerPrefs.SetInt("Achievement6_EndGame_Queued", 1);

        if (achievement7_playerHasSwitchedDefaultGunner == false) {
            // Written only if the default gunner was never switched during this run.
            PlayerPrefs.SetInt("Achievement7_HasntChangedDefaultGunner", 1);
        }
    }

    public void Achievement6_Level_5_Finished_Check() {

        // Default 0 means no pending marker; each key is deleted after queuing so a marker unlocks
        // once.
        int question_achievement6 = PlayerPrefs.GetInt("Achievement6_EndGame_Queued", 0);

        if (question_achievement6 == 1) {
            ToUnlock_Eventually(6);
            PlayerPrefs.DeleteKey("Achievement6_EndGame_Queued");
        }

        int question_achievement7_nvr = PlayerPrefs.GetInt("Achievement7_HasntChangedDefaultGunner", 0);

        if (question_achievement7_nvr == 1) {

            // Achievement 7 is queued right behind 6 when both markers are present.
            ToUnlock_Eventually(7);
            PlayerPrefs.DeleteKey("Achievement7_HasntChangedDefaultGunner");
        }
    }


    public void Achievement7_PlayerHasSwitchedDefaultGunner()
    {
        achievement7_playerHasSwitchedDefaultGunner = true;
    }

    public void Achievement8_PlayerHasHit_Level1Obstacles() {

        //there has to be ALL enemies_Level1-2 (+9 at least) killed
        if (general_enemiesKilled >= 81)
        {
            // The >= test lets every later hit retry; ToUnlock_Eventually ignores the repeats.
            ToUnlock_Eventually(8);
        }
    }

    public void Achievement9_ResetTrap() {
        achievement9_isNotTrapped = true;
    }
    public void Achievement9_PlayerTrapped() {
        achievement9_isNotTrapped = false;
    }
    public void Achievement9_TriggerAchievement_IfNotTrapped() {
        // Unlocks unless a trap was recorded since the last re-arm or restart reset.
        if (achievement9_isNotTrapped) {
            ToUnlock_Eventually(9);
        }
    }
    public void Achievement10_PopcornKilled(GameObject caller)
    {
        achievement10_popcornsKilled++;

        //Check if achievement can be unlocked
        if (achievement10_popcornsKilled >= 94)
        {
            // Every kill past the threshold retries the unlock, which ToUnlock_Eventually ignores
            // once queued or unlocked; counters 11 to 15 and 24 behave the same.
            ToUnlock_Eventually(10);
        }
    }

    public void Achievement11_PopcornKilled() {
        achievement11_popcornsKilled++;

        //Check if achievement can be unlocked
        if (achievement11_popcornsKilled >= 86) {
            ToUnlock_Eventually(11);
        }
    }

    public void Achievement12_PopcornKilled() {
        achievement12_popcornsKilled++;

        //Check if achievement can be unlocked
        if (achievement12_popcornsKilled >= 60) {
            ToUnlock_Eventually(12);
        }
    }

    public void Achievement13_PopcornKilled() {
        achievement13_popcornsKilled++;

        //Check if achievement can be unlocked
        if (achievement13_popcornsKilled >= 101) {
            ToUnlock_Eventually(13);
        }
    }

    public void Achievement14_DetonatingShooterKilled()
    {
        achievement14_detonatingShootersKilled++;

        //Check if achievement can be unlocked
        if (achievement14_detonatingShootersKilled >= 6)
        {
            ToUnlock_Eventually(14);
        }
    }

    public void Achievement15_TargeterKilled() {
        achievement15_targetersKilled++;

        //Check if achievement can be unlocked
        if (achievement15_targetersKilled >= 44)
        {
            ToUnlock_Eventually(15);
        }
    }

    public void Achievement16_PlayerHitByBoss() {
        achievement16_playerHitByBoss = true;
    }

    public void Achievement16_BossDestroyed() {
        if(!achievement16_playerHitByBoss) {
            // The hit check runs now, and the unlock follows 1 second of scaled game time later.
            Invoke("Achievement16_Unlock", 1f);
        }
    }

    void Achievement16_Unlock() {
        ToUnlock_Eventually(16);
    }

    public void Achievement17_PlayerHitByBoss() {
        achievement17_playerHitByBoss = true;
    }

    public void Achievement17_BossDestroyed() {
        if (!achievement17_playerHitByBoss) {
            Invoke("Achievement17_Unlock", 1f);
        }
    }

    void Achievement17_Unlock() {
        ToUnlock_Eventually(17);
    }

    public void Achievement18_PlayerHitByBoss() {
        achievement18_playerHitByBoss = true;
    }

    public void Achievement18_BossDestroyed() {
        if (!achievement18_playerHitByBoss) {
            Invoke("Achievement18_Unlock", 1f);
        }
    }

    void Achievement18_Unlock() {
        ToUnlock_Eventually(18);
    }

    public void Achievement19_PlayerHitByBoss() {
        achievement19_playerHitByBoss = true;
    }

    public void Achievement19_BossDestroyed() {
        if (!achievement19_playerHitByBoss) {
            Invoke("Achievement19_Unlock", 1f);
        }
    }

    void Achievement19_Unlock() {
        ToUnlock_Eventually(19);
    }

    public void Achievement20_PlayerHitByBoss() {
        achievement20_playerHitByBoss = true;
    }

    public void Achievement20_BossDestroyed() {
        if (!achievement20_playerHitByBoss) {
            // This boss waits 8.5 seconds of scaled time instead of 1.
            Invoke("Achievement20_Unlock", 8.5f);
        }
    }

    void Achievement20_Unlock() {
        ToUnlock_Eventually(20);
    }

    public void Achievement21_StartTimer()
    {
        achievement21_timerEnded = false;

        // Invoke counts scaled time, so a notification's slowed time scale stretches the 17.5
        // second window.
        Invoke("Achievement21_EndTimer", 17.5f);
    }

    void Achievement21_EndTimer()
    {
        achievement21_timerEnded = true;
    }

    public void Achievement21_BossDestroyed()
    {
        // Unlocks only if the boss falls before the timer flag flips; a restart reset also leaves
        // the flag false.
        if(!achievement21_timerEnded)
        {
            ToUnlock_Eventually(21);
        }
    }

    public void Achievement22_FragmentDestroyed() {
        achievement22_fragmentsDestroyed++;
    }

    /// <summary>
    /// The fragment tally is only compared here, so fragments destroyed earlier still count.
    /// </summary>
    public void Achievement22_SpiralDestroyed() {

        //Check if achievement can be unlocked
        if (achievement22_fragmentsDestroyed >= 60) {
            ToUnlock_Eventually(22);
        }
    }

    public void Achievement23_RangerIsKilled(GameObject ranger) { //should be 3

        ScorePointsEmitter scorePointsEmitter = ranger.GetComponent<EnemyDestroyer>().scorePointsEmitter;

        if (scorePointsEmitter.GetMultiplier() == 3) { //if it's x3
            achievement23_rangerIsKilled_count++;
        }

        //Check if achievement can be unlocked
        if (achievement23_rangerIsKilled_count == 3) { //there has to be 3 rangers killed at x3
            ToUnlock_Eventually(23);
        }
    }

    public void Achievement24_AbsorbedGunnerProvider(GameObject caller) {

        if(!absorbedGunners.Contains(caller.name)) { //can only add  if it doesn't contains the parent's name already
            absorbedGunners.Add(caller.name);
            // Distinct caller names only: two calls from the same object count once.
            achievement24_absorbedGunnerProviders++;
        }

        //Check if achievement can be unlocked
        if (achievement24_absorbedGunnerProviders >= 8) {
            ToUnlock_Eventually(24);
        }
    }

    public void Achievement25_TouchedBorder() {
        achievement25_touchedBorder = true;
    }

    /// <summary>
    /// Called from the level 4 finish, after a whole run of border tracking.
    /// </summary>
    void Achievement25_CheckBorderTouching() {

        //Check if achievement can be unlocked
        if (achievement25_touchedBorder == false) {
            ToUnlock_Eventually(25);
        }
    }

    public void Achievement26_FailedAtLoading() {
        achievement26_failedAtLoading = true;
    }

    public void Achievement26_CheckLoadingFailure() {
        if (achievement26_failedAtLoading) {
            // Cleared after queuing, so one failure yields one attempt.
            ToUnlock_Eventually(26);
            achievement26_failedAtLoading = false;
            
        }
    }

    void OnApplicationQuit() {
        // Runs on a normal quit, overwriting the 0 written at Start so the next launch sees a safe
        // quit.
        PlayerPrefs.SetInt("Achievement27_SafeQuit", 1);
    }

    public void Achievement27_CheckSafeQuit() {
        // Queues the unlock when the previous session ended without OnApplicationQuit.
        if(!achievement27_safeQuit) {
            ToUnlock_Eventually(27);
        }
    }

    public void Achievement28_CheckIfAllAchievementsUnlocked() {
        // The flag is set in UnlockNextAchievement and never cleared, so later checks keep
        // retrying harmlessly.
        if(achievement28_allAchievementsUnlocked == true) {
            ToUnlock_Eventually(28);
        }
    }


}
