/*
 * Drives the achievement system and the world log through the engine test host. Each test loads a
 * level and builds an achievements manager, then calls its rule methods or simulates key presses.
 * It advances host time so queued notifications and tweens finish, then checks saved preferences,
 * scene objects and host logs. Unlock state is read back from PlayerPrefs keys named
 * Achievement<n>_Unlocked. Steps within a test must keep their order, because later checks rely on
 * state left by earlier ones, such as an achievement already unlocked or the log strip resting on
 * a given entry.
 */
using System;
using DarkTonic.MasterAudio;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Every fact ends with NoExceptions after its last assertion, so anything it reports from the
/// frames run earlier fails that test.
/// </summary>
public class AchievementTests : EngineTest
{
    /// <summary>
    /// Audio is set up before the level loads, and the two notification timings are shortened
    /// before the single Host.Frame. The tests rely on a 0.05 s foreground delay and a 0.2 s
    /// grayscale fade so that Settle's three seconds are enough for queued notifications to finish.
    /// </summary>
    static AchievementsManager Manager(out GameObject ship)
    {
        Audio();
        ship = LoadLevel();
        AchievementsManager manager = Achievements(29);
        manager.achievementNotification_FG_disappearDelay = 0.05f;
        manager.achievementNotification_cameraGrayscale_duration = 0.2f;
        Host.Frame();
        return manager;
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so an achievement that was never stored
    /// counts as locked.
    /// </summary>
    static bool Unlocked(int index) { return PlayerPrefs.GetInt("Achievement" + index + "_Unlocked") == 1; }

    // Lets the queued notifications go one by one.
    static void Settle() { Host.Run(3f); }

    [Fact]
    public void AnUnlockIsShownInSlowMotionAndGrayThenEverythingIsRestored()
    {
        AchievementsManager manager = Manager(out GameObject ship);
        MusicManager music = GameObject.Find("MusicManager").GetComponent<MusicManager>();
        // Registering a Level profile on the Music sound group gives PlayMusic a current
        // variation, so the pitch and volume changes made during a notification can be read from
        // it.
        music.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Level", soundGroupName = "Music" });
        music.PlayMusic("Level");
        GameObject notificationCamera = GameObject.Find("Main Camera").transform.Find("AchievementNotificationCamera").gameObject;
        LevelStartEndTriggerer.AchievementTriggered_Boolean triggered = new LevelStartEndTriggerer.AchievementTriggered_Boolean();

        // The unlock is expected to set the passed flag and start the effect at once: time scale
        // 0.1, the grayscale camera active at full amount, gunners hidden, music pitch 0.1 and
        // volume 0, and pausing disabled.
        manager.Achievement2_Level_1_Finished(triggered);
        Assert.True(triggered.achievementTriggered && Unlocked(2));
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(notificationCamera.activeSelf);
        Assert.Equal(1f, notificationCamera.GetComponent<Colorful.Grayscale>().Amount);
        Assert.False(ship.transform.Find("Gunners").gameObject.activeSelf);
        Assert.Equal(new[] { 0.1f, 0f }, new[] { music.currentMusic_soundState.ActingVariation.VarAudio.pitch, music.currentMusic_soundState.ActingVariation.VarAudio.volume });
        Transform notification = GameObject.Find("AchievementNotifications").transform.GetChild(0);
        // Title and condition text come from the entries loaded with the level, so index 2 shows
        // LOG 2 and Condition 2.
        Assert.Equal("LOG 2", notification.Find("Entry_Title/Entry_Title_TextMesh_FG").GetComponent<TextMesh>().text);
        Assert.Equal("Condition 2", notification.Find("Entry_Condition/Entry_Condition_TextMesh_FG").GetComponent<TextMesh>().text);
        Assert.Contains("achievement_unlocked: 2", Host.Logs);
        Assert.False(GameObject.Find("PauseGame").GetComponent<PauseGame>().enabled);

        // Once the queue drains, every change made on unlock is undone and the notification object
        // is gone, leaving AchievementNotifications with no children.
        Settle();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(notificationCamera.activeSelf);
        Assert.True(ship.transform.Find("Gunners").gameObject.activeSelf);
        Assert.Equal(new[] { 1f, 1f }, new[] { music.currentMusic_soundState.ActingVariation.VarAudio.pitch, music.currentMusic_soundState.ActingVariation.VarAudio.volume });
        Assert.True(GameObject.Find("PauseGame").GetComponent<PauseGame>().enabled);
        Assert.Equal(0, GameObject.Find("AchievementNotifications").transform.childCount);

        // An unlocked achievement is not unlocked again, and its level end no longer waits for it.
        triggered = new LevelStartEndTriggerer.AchievementTriggered_Boolean();
        manager.Achievement2_Level_1_Finished(triggered);
        Assert.False(triggered.achievementTriggered);
        Assert.Equal(1f, Time.timeScale);
        NoExceptions();
    }

    [Fact]
    public void EachRuleUnlocksItsAchievementAtItsCondition()
    {
        AchievementsManager manager = Manager(out GameObject ship);
        // A notification time scale of 1 keeps the many queued unlocks below from slowing game
        // time.
        manager.achievementNotification_timeScale = 1f;
        // One enemy instance is passed to every rule that takes a killed object.
        GameObject crusher = UnityEngine.Object.Instantiate(Level.EnemyPrefab());
        // Runs a step n times; for example, times(6, manager.Achievement1_BomberDestroyed) calls
        // the bomber rule six times.
        Action<int, Action> times = (n, step) => { for (int i = 0; i < n; i++) step(); };
        LevelStartEndTriggerer.AchievementTriggered_Boolean triggered = new LevelStartEndTriggerer.AchievementTriggered_Boolean();

        // Conditions broken: hit by a bomber, trapped, hit by the boss, too slow, border touched.
        manager.Achievement1_PlayerHitByBomber();
        times(6, manager.Achievement1_BomberDestroyed);
        manager.Achievement9_PlayerTrapped();
        manager.Achievement9_TriggerAchievement_IfNotTrapped();
        manager.Achievement16_PlayerHitByBoss();
        manager.Achievement16_BossDestroyed();
        manager.Achievement25_TouchedBorder();
        // Level 4's rule unlocks even with the other conditions broken, which is why the last
        // value in the expected array is true.
        manager.Achievement5_Level_4_Finished(triggered);
        // Five popcorn kills and one spiral fall short of what achievements 10 and 22 need below,
        // so both stay locked.
        times(5, () => manager.Achievement10_PopcornKilled(crusher));
        manager.Achievement22_SpiralDestroyed();
        Settle();
        Assert.Equal(new[] { false, false, false, false, true }, new[] { Unlocked(1), Unlocked(9), Unlocked(16), Unlocked(25), Unlocked(5) });
        Assert.False(Unlocked(10) || Unlocked(22));

        // Conditions met; the crusher still at x3.
        crusher = UnityEngine.Object.Instantiate(Level.EnemyPrefab());
        Host.Frame();
        manager.Reset_CounterVariables_OnFirstLevelRestart();
        times(3, () => manager.Achievement0_CrusherKilled(crusher));
        times(6, manager.Achievement1_BomberDestroyed);
        manager.Achievement2_Level_1_Finished(triggered);
        manager.Achievement3_Level_2_Finished(triggered);
        manager.Achievement4_Level_3_Finished(triggered);
        manager.Achievement6_Level_5_Finished(triggered);
        // After this check and the run that follows, the Achievement6_EndGame_Queued preference is
        // expected to be back at 0.
        manager.Achievement6_Level_5_Finished_Check();
        times(81, manager.General_EnemyKilled);
        manager.Achievement8_PlayerHasHit_Level1Obstacles();
        manager.Achievement9_ResetTrap();
        manager.Achievement9_TriggerAchievement_IfNotTrapped();
        times(94, () => manager.Achievement10_PopcornKilled(crusher));
        manager.Achievement10_PopcornKilled(crusher); // past the count while it is still queued
        times(86, manager.Achievement11_PopcornKilled);
        times(60, manager.Achievement12_PopcornKilled);
        times(101, manager.Achievement13_PopcornKilled);
        times(6, manager.Achievement14_DetonatingShooterKilled);
        times(44, manager.Achievement15_TargeterKilled);
        manager.Achievement16_BossDestroyed();
        manager.Achievement17_BossDestroyed();
        manager.Achievement18_BossDestroyed();
        manager.Achievement19_BossDestroyed();
        manager.Achievement20_BossDestroyed();
        manager.Achievement21_StartTimer();
        manager.Achievement21_BossDestroyed();
        times(60, manager.Achievement22_FragmentDestroyed);
        manager.Achievement22_SpiralDestroyed();
        times(3, () => manager.Achievement23_RangerIsKilled(crusher));
        // Each provider is named from the frame count and a random value, so the eight absorbed
        // providers are distinct objects with different names.
        times(8, () => manager.Achievement24_AbsorbedGunnerProvider(new GameObject("Provider_" + Time.frameCount + "_" + UnityEngine.Random.value)));
        manager.Achievement5_Level_4_Finished(triggered);
        manager.Achievement26_FailedAtLoading();
        manager.Achievement26_CheckLoadingFailure();
        // Nine seconds of host time let the whole queue of notifications play out before
        // achievements 0 through 26 are checked.
        Host.Run(9f);
        for (int i = 0; i <= 26; i++) Assert.True(Unlocked(i), "achievement " + i);
        // The extra popcorn kill made while achievement 10 was still queued must not log a second
        // unlock, so exactly one matching log line is expected.
        Assert.Single(Host.Logs.FindAll(l => l == "achievement_unlocked: 10"));
        Assert.Equal(0, PlayerPrefs.GetInt("Achievement6_EndGame_Queued"));
        // With 27 still locked, the all-achievements rule leaves 28 locked.
        manager.Achievement28_CheckIfAllAchievementsUnlocked();
        Settle();
        Assert.False(Unlocked(28));
        // With every other one unlocked, the last rule unlocks the all-achievements one.
        manager.ToUnlock_Eventually(27);
        Settle();
        manager.Achievement28_CheckIfAllAchievementsUnlocked();
        Settle();
        Assert.True(Unlocked(28));
        NoExceptions();
    }

    [Fact]
    public void AnUnsafeQuitIsNoticedOnTheNextRunAndSteamAchievementsReset()
    {
        // On the first run no unsafe quit is found. Saving the preferences lets the run after
        // Host.Reset read what this one stored.
        Manager(out GameObject ship).Achievement27_CheckSafeQuit();
        Settle();
        Assert.False(Unlocked(27));
        PlayerPrefs.Save();

        // The game stopped without quitting: the next run unlocks the safe-quit log... 
        Host.Reset();
        AchievementsManager manager = Manager(out ship);
        manager.Achievement27_CheckSafeQuit();
        Settle();
        Assert.True(Unlocked(27));
        // Quitting through the host ends this run properly before the next reset.
        Host.Quit();

        // ...and after a proper quit it stays quiet.
        PlayerPrefs.DeleteKey("Achievement27_Unlocked");
        PlayerPrefs.Save();
        Host.Reset();
        manager = Manager(out ship);
        manager.Achievement27_CheckSafeQuit();
        Settle();
        Assert.False(Unlocked(27));

        // The achieved set is seeded with two names. In play mode ResetSteamAchievements empties
        // it. With isPlaying false it only logs the play-mode message and leaves the one remaining
        // name.
        SteamUserStats.Achieved.UnionWith(new[] { "Achievement_1", "Achievement_29" });
        manager.ResetSteamAchievements();
        Assert.Empty(SteamUserStats.Achieved);
        SteamUserStats.Achieved.Add("Achievement_1");
        Application.isPlaying = false;
        manager.ResetSteamAchievements();
        Assert.Contains("This command only works in Play mode", Host.Logs);
        Assert.Single(SteamUserStats.Achieved);
        NoExceptions();
    }

    [Fact]
    public void TheWorldLogIsBrowsedAndItsUnlockedEntriesRead()
    {
        // Achievement 2 is marked unlocked, so the third entry, the last one reached later, opens,
        // and its text of 99 newlines makes it far taller than the others.
        WorldLogWorld();
        PlayerPrefs.SetInt("Achievement2_Unlocked", 1);
        GameObject.Find("WorldLogEntriesManager").GetComponent<WorldLogEntriesManager>().entries[2].text = new string('\n', 99);
        WorldLog log = UnityEngine.Object.Instantiate(WorldLogPrefab()).GetComponent<WorldLog>();
        // A small pixel-to-height factor keeps scroll distances short; with 99 lines, the last
        // entry is expected to scroll to about 5 units.
        log.entryContent_scroll_text_pixelToHeight = 0.01f;
        int lockedPresses = 0, refusals = 0;
        // These counters record locked-entry presses and refused strip moves for later assertions.
        log.onPressLockedEntry_event.AddListener(() => lockedPresses++);
        log.onStripMovementPrevention_event.AddListener(() => refusals++);
        Host.Frame();
        log.Strip_ShowEntries();
        log.Strip_AllowInput(true);
        Transform strip = log.strip_entries_accumulator.transform;
        Transform descriptions = log.entryDescription_accumulator.transform;
        // Labels count from 1, so the selected entry 0 shows #1 with its Minus marker hidden, and
        // the description added last belongs to it.
        Assert.Equal("#1", strip.GetChild(0).Find("Center").GetComponent<TextMesh>().text);
        Assert.False(strip.GetChild(0).Find("Minus").gameObject.activeSelf);
        Assert.Equal("LOG 0".ToLower(), descriptions.GetChild(descriptions.childCount - 1).Find("Title").GetComponent<TextMesh>().text.ToLower());

        // Right to the locked second entry: its condition shows, and Fire is refused.
        Tap(KeyCode.RightArrow);
        Host.Run(0.3f);
        Transform description = descriptions.GetChild(descriptions.childCount - 1);
        Assert.Equal("LockedDescription(Clone)", description.name);
        Assert.Equal("Condition 1", description.Find("Achievement").GetComponent<TextMesh>().text);
        Assert.Equal("#2", strip.GetChild(strip.childCount - 1).Find("Center").GetComponent<TextMesh>().text);
        // Fire on a locked entry must add no content child and raise the locked-entry event once.
        int childrenBefore = log.entryContent_accumulator.transform.childCount;
        Tap(KeyCode.Z);
        Host.Run(0.3f);
        Assert.Equal(childrenBefore, log.entryContent_accumulator.transform.childCount);
        Assert.Equal(1, lockedPresses);

        // Back left to the first entry; one more Left is refused with a shake.
        Tap(KeyCode.LeftArrow);
        Host.Run(0.3f);
        Host.Press(KeyCode.LeftArrow);
        Host.Frame();
        Host.Release(KeyCode.LeftArrow);
        // The refused move shows as a shaker intensity of 0.15 and a single refusal event.
        Assert.Equal(0.15f, GameObject.Find("CamerasShaker").GetComponent<Shaker>().intensity);
        Assert.Equal(1, refusals);
        Host.Run(0.3f);

        // Fire opens the unlocked entry, its colour markers turned into colour tags.
        Tap(KeyCode.Z);
        Host.Run(0.6f);
        Transform opened = log.entryContent_accumulator.transform.GetChild(0);
        Assert.Equal("Log 0", opened.Find("Title").GetComponent<TextMesh>().text);
        UnityEngine.UI.Text text = GameObject.Find("WorldLog_Text_Accumulator/Text").GetComponent<UnityEngine.UI.Text>();
        // The colour markers in the entry text become color tags only in this Text component.
        Assert.Equal("A <color=#00e756>link</color> and <color=#008751>more</color>.", text.text);

        // Down scrolls the text, Up brings it back, Exit closes the entry.
        Host.Press(KeyCode.DownArrow);
        Host.Run(0.2f);
        Host.Release(KeyCode.DownArrow);
        Host.Frame();
        // After 0.2 s of Down the content sits between 0.5 and 1.1. Holding Up for twice as long
        // brings it to 0 or below.
        Assert.InRange(opened.localPosition.y, 0.5f, 1.1f);
        Host.Press(KeyCode.UpArrow);
        Host.Run(0.4f);
        Host.Release(KeyCode.UpArrow);
        Host.Frame();
        Assert.True(opened.localPosition.y <= 0f);
        Host.Press(KeyCode.Escape);
        Host.Frame();
        // On Escape the plain text stays in the NonColored component while the coloured one is
        // emptied.
        Assert.Equal("A link and more.", GameObject.Find("WorldLog_Text_Accumulator/NonColored").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("", text.text);
        Host.Run(0.5f);
        Assert.True(opened == null);
        // After the half-second run the content object is destroyed and the retro pixel effect on
        // the UI camera is off.
        Assert.True(GameObject.Find("UI Camera NoEffects").GetComponent<AlpacaSound.RetroPixel>().enabled == false);

        // The last entry is read from the other text list, and scrolls as far as its own text.
        Tap(KeyCode.RightArrow);
        Host.Run(0.3f);
        Tap(KeyCode.RightArrow);
        Host.Run(0.3f);
        Tap(KeyCode.Z);
        Host.Run(0.6f);
        Transform last = log.entryContent_accumulator.transform.GetChild(0);
        // Holding Down for a full second moves this entry to between 4.5 and 5.5, far past the
        // short entry's range, so its scroll limit depends on the entry's own text height.
        Host.Press(KeyCode.DownArrow);
        Host.Run(1f);
        Assert.InRange(last.localPosition.y, 4.5f, 5.5f);
        NoExceptions();
    }
}
