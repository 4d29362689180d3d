/*
 * Exercises the menu and level flow: options editing, the quit dialog, pausing and quitting a
 * level, the main menu's screens, the level loader, a level's start, end and recap, and restart
 * mode. Each test builds its objects with the EngineTest helpers, wiring fields inside Spawn's
 * setup so they are in place before Awake. It then alternates key taps and Host time steps with
 * assertions on active objects, texts, PlayerPrefs, audio and Time.timeScale. Small local builders
 * supply the pieces that several tests share, and every test ends by asserting that no exception
 * was recorded.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class MenuTests : EngineTest
{
    // The user's preferences, their editable copy and the graphics manager with its cameras.
    static OptionsUserPreferences OptionsWorld()
    {
        // The camera sits under an object named Cameras; its pixelRect is what the apply step
        // checks once the screen-size multiplier is saved.
        GameObject cameras = new GameObject("Cameras");
        new GameObject("GameCamera").AddComponent<Camera>().transform.SetParent(cameras.transform);
        GraphicsManager graphics = Spawn<GraphicsManager>("GraphicsManager", g => g.adjustCamerasFromOptions_overlay = new GameObject("Overlay"));
        // The copy is spawned before the real preferences. Edits land only in the copy:
        // options.focusMode stays true while the screen reads OFF, and changes only after Apply.
        Spawn<OptionsUserPreferences>("Options_UserPreferences_Copy", o => o.isCopy = true);
        return Spawn<OptionsUserPreferences>("Options", o => o.graphicsManager = graphics);
    }

    [Fact]
    public void OptionsAreChangedOnTheCopyAppliedAndReverted()
    {
        Audio().gameObject.AddComponent<MasterAudioExtensions_Runtime>();
        CamerasShaker();
        MainCamera();
        OptionsUserPreferences options = OptionsWorld();
        // Fill runs first so the screen's texts, cursors and button states exist; the two sound
        // group names are the ones PlayCount counts below.
        OptionsScreen screen = Spawn<OptionsScreen>("OptionsScreen", o => { Fill(o); o.sfxVolume_soundGroupName = "Tick"; o.sfxVolume_soundGroupName_excess = "Bump"; });
        Host.Frame();
        // Header selection and swiping are switched on by hand, and swiping is confirmed allowed
        // before any key is sent.
        screen.AllowToSelectHeader();
        screen.AllowSwiping(true);
        Assert.True(screen.PlayerIsAllowedToSwipe());
        Host.Frame();
        // These are also the values Defaults must bring back at the end.
        Assert.Equal(new[] { "OFF", "3", "ON" }, new[] { screen.fullscreen_inputText.text, screen.screenSize_inputText.text, screen.focusMode_inputText.text });

        // Fullscreen on; the screen multiplier round the allowed ones, 3 to 4 to 1 and back to 4.
        Tap(KeyCode.DownArrow);
        Assert.True(screen.fullscreen_header_ON.activeSelf);
        Tap(KeyCode.RightArrow);
        Assert.Equal("ON", screen.fullscreen_inputText.text);
        Tap(KeyCode.DownArrow);
        // From 3, two Rights give 4 and then 1, so the multiplier wraps after 4; one Left from 1
        // wraps back to 4.
        Tap(KeyCode.RightArrow);
        Tap(KeyCode.RightArrow);
        Assert.Equal("1", screen.screenSize_inputText.text);
        Tap(KeyCode.LeftArrow);
        Assert.Equal("4", screen.screenSize_inputText.text);
        // SFX up past 1 is held at 1 with a bump; down once; BGM down to 0 and no further.
        Tap(KeyCode.DownArrow);
        // SFX starts at its top, so this Right cannot raise it and plays the Bump group instead.
        Tap(KeyCode.RightArrow);
        Assert.Equal(new[] { 1, 1 }, new[] { PlayCount("Bump"), PlayCount("Tick") });
        Tap(KeyCode.LeftArrow);
        // The gauge cursor's x is the volume minus 0.5: one Left takes SFX from 1 to 0.9, which
        // puts the cursor at 0.4, and Defaults later put it back at 0.5.
        Assert.Equal(0.4f, screen.sfxVolume_gaugeCursor.transform.localPosition.x, 4);
        Tap(KeyCode.DownArrow);
        // The cursor ends at x = -0.5, which is volume 0 on the same scale, and the BGM bus later
        // reads 0, so Lefts past 0 change nothing.
        for (int i = 0; i < 11; i++) Tap(KeyCode.LeftArrow);
        Assert.Equal(-0.5f, screen.bgmVolume_gaugeCursor.transform.localPosition.x, 4);
        Tap(KeyCode.DownArrow);
        Tap(KeyCode.LeftArrow);
        // The screen shows OFF while the real preferences still hold true, because the change
        // lives only in the copy until Apply.
        Assert.Equal("OFF", screen.focusMode_inputText.text);
        Assert.True(options.focusMode);

        // Apply: saved, cameras sized, volumes on the buses.
        Tap(KeyCode.DownArrow);
        // Two more Downs from focus mode land on Apply.
        Tap(KeyCode.DownArrow);
        Assert.True(screen.applyButton_ON.activeSelf);
        // Z applies, and 0.1 s passes before PlayerPrefs and the buses are read.
        Tap(KeyCode.Z);
        Host.Run(0.1f);
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("Options_SFXVolume"), 4);
        // Saved values: focus mode 0 (off), multiplier 4, fullscreen 1 (on), and the flag that the
        // player submitted their own preferences.
        Assert.Equal(new[] { 0, 4, 1, 1 }, new[] { PlayerPrefs.GetInt("Options_FocusMode"), PlayerPrefs.GetInt("Options_ScreenResolutionMultiplier"), PlayerPrefs.GetInt("Options_IsFullscreen"), PlayerPrefs.GetInt("Options_PlayerSubmittedTheirOwnPreferences") });
        // Bus volumes go through FloatEquality, within 1e-4, because 0.9 reached by 0.1 steps need
        // not be exact as a float.
        Assert.Equal(new[] { 0.9f, 0f }, new[] { MasterAudio.BusVolumes["SFX"], MasterAudio.BusVolumes["BGM"] }, new FloatEquality());
        Assert.Equal(new Rect(0, 0, 600, 800).width, GameObject.Find("GameCamera").GetComponent<Camera>().pixelRect.width);
        // Only now does the real preferences object see focus mode off.
        Assert.False(options.focusMode);

        // Defaults bring the preferences and the copy back.
        Tap(KeyCode.UpArrow);
        // Up from Apply reaches the defaults button. Z there restores the real preferences (focus
        // mode true) and the copy shown on screen, with the SFX cursor back at 0.5.
        Tap(KeyCode.Z);
        Host.Frame();
        Assert.True(options.focusMode);
        Assert.Equal(new[] { "OFF", "3", "ON" }, new[] { screen.fullscreen_inputText.text, screen.screenSize_inputText.text, screen.focusMode_inputText.text });
        Assert.Equal(0.5f, screen.sfxVolume_gaugeCursor.transform.localPosition.x, 4);
        NoExceptions();
    }

    /// <summary>
    /// Compares floats in Assert.Equal within a 1e-4 tolerance.
    /// </summary>
    class FloatEquality : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return Mathf.Abs(a - b) < 1e-4f; }
        /// <summary>
        /// A single constant hash keeps values that Equals treats as equal from hashing apart; a
        /// tolerance allows no finer consistent hash.
        /// </summary>
        public int GetHashCode(float f) { return 0; }
    }

    static MusicManager Music()
    {
        // One profile maps the tag Menu to the MenuMusic sound group. PlayMusic starts it at once,
        // so tests can take its AudioSource from currentMusic_soundState.
        MusicManager music = Spawn<MusicManager>("MusicManager", m => m.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Menu", soundGroupName = "MenuMusic" }));
        music.PlayMusic("Menu");
        return music;
    }

    [Fact]
    public void TheQuitDialogOpensChoosesAndQuits()
    {
        Audio();
        MusicManager music = Music();
        // Fill hides every *_ON child it creates, so NO is switched to ON and its OFF twin hidden
        // by hand, making NO the choice the dialog opens on.
        GameObject screen = Host.Prefab("QuitGameScreen");
        Fill(screen.AddComponent<QuitGameReferencer>());
        screen.transform.Find("quitGame_input_NO_ON").gameObject.SetActive(true);
        screen.transform.Find("quitGame_input_NO_OFF").gameObject.SetActive(false);
        // Disabled, so it gets no Update and does not read the taps; the QuitGame only holds it as
        // a reference.
        MainMenuControls controls = Spawn<MainMenuControls>("MainMenuControls", c => c.enabled = false);
        QuitGame quit = Spawn<QuitGame>("QuitGame", q =>
        {
            q.quitGameScreen_prefab = screen; q.musicManager = music; q.mainMenuControls = controls;
            // Volume 0.2 and pitch 0.5 are the music's targets while the dialog is open.
            q.musicVolume_destiantion = 0.2f; q.musicPitch_destiantion = 0.5f;
            q.quitGame_launchControl_gradientOverlay = new GameObject("Gradient").AddComponent<DOTweenAnimation>();
        });
        // Taking input is switched on before the first tap.
        quit.AllowTakingInput(true);
        // The AudioSource is taken before the dialog opens, so the same source can be checked for
        // the restored volume and pitch.
        AudioSource musicSource = music.currentMusic_soundState.ActingVariation.VarAudio;

        Tap(KeyCode.DownArrow);
        Assert.True(quit.hasAppeared);
        // After 0.3 s the dialog has slowed time to a quarter and moved the music to its targets.
        Host.Run(0.3f);
        Assert.Equal(0.25f, Time.timeScale, 3);
        Assert.Equal(new[] { 0.2f, 0.5f }, new[] { musicSource.volume, musicSource.pitch }, new FloatEquality());
        // The spawned dialog is the QuitGame's first child.
        Transform dialog = quit.transform.GetChild(0);
        Tap(KeyCode.LeftArrow);
        // Left selects YES: YES shows its ON state and NO its OFF state.
        Assert.True(dialog.Find("quitGame_input_YES_ON").gameObject.activeSelf && dialog.Find("quitGame_input_NO_OFF").gameObject.activeSelf);
        Tap(KeyCode.RightArrow);
        Assert.True(dialog.Find("quitGame_input_NO_ON").gameObject.activeSelf);

        // Fire on NO closes the dialog and gives time and music back.
        Tap(KeyCode.Z);
        Host.Run(0.4f);
        Assert.False(quit.hasAppeared);
        // Unity's overloaded == reports a destroyed object as null, while Assert.Null checks the
        // raw reference. So == is used here and for the other destroyed screens.
        Assert.True(dialog == null);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new[] { 1f, 1f }, new[] { musicSource.volume, musicSource.pitch });
        Assert.False(Host.QuitRequested);

        // Exit opens it again; YES fades to black and quits.
        Tap(KeyCode.Escape);
        // The first dialog is gone, so a new one is opened with Escape and later looked up again
        // as the first child.
        Host.Run(0.3f);
        Tap(KeyCode.LeftArrow);
        Host.Press(KeyCode.Z);
        Host.Frame();
        Assert.True(quit.transform.GetChild(0).Find("quitGame_input_YES_PRESS").gameObject.activeSelf);
        // The quit request comes after the fade to black: it has not come 3.5 s after the press,
        // but it has by 4.1 s.
        Host.Run(3.5f);
        Assert.False(Host.QuitRequested);
        Host.Run(0.6f);
        Assert.True(Host.QuitRequested);
        NoExceptions();
    }

    // A tween of a float field, here a lo-fi palette's amount.
    static VariableTween Variable(string name)
    {
        return Spawn<VariableTween>(name, v =>
        {
            // The palette is the component the tween reaches by name through
            // referenceComponentName and variableName.
            v.gameObject.AddComponent<Colorful.LoFiPalette>();
            v.referenceComponentName = "LoFiPalette"; v.variableName = "Amount";
            // Not launched on start; when a script starts it, it plays once over 0.2 s.
            v.launch = false; v.loops = 1; v.duration = 0.2f;
        });
    }

    static AudioMixerSnapshotTransition Transition(string snapshot)
    {
        // Each transition gets its own mixer, and the object is named after its snapshot, so a
        // test can read the name of the snapshot the mixer moved to.
        return Spawn<AudioMixerSnapshotTransition>(snapshot, t => { t.audioMixer = new AudioMixer(); t.destinationSnapshot = snapshot; });
    }

    [Fact]
    public void PauseStopsTheLevelAndHoldingDownQuitsToTheRecap()
    {
        Audio();
        // The loaded level supplies the ship, PositionIndicator, PauseGame, LevelDelimiters and
        // ScoreSucker used below.
        GameObject ship = LoadLevel();
        new GameObject("UI Camera");
        Transform indicator = GameObject.Find("PositionIndicator").transform;
        // Adds named children under PositionIndicator, an Arrows/Arrow (1) and an
        // Events/DisappearPermanently DelayedEvent, plus a UI Camera, for the scripts that find
        // them by name.
        new GameObject("Arrows").transform.SetParent(indicator);
        new GameObject("Arrow (1)").transform.SetParent(indicator.Find("Arrows"));
        new GameObject("Events").transform.SetParent(indicator);
        new GameObject("DisappearPermanently").AddComponent<DelayedEvent>().transform.SetParent(indicator.Find("Events"));
        // Fill wires only the PauseGame's unset references and keeps the ones the level already
        // set.
        PauseGame pause = Fill(GameObject.Find("PauseGame").GetComponent<PauseGame>());
        pause.takeInput = true;
        // All pause and resume tweens last 0.2 s, so the 0.3 s runs below see them finished.
        pause.pauseResume_duration = pause.pauseTextTween_pauseDuration = pause.pauseTextTween_resumeDuration = pause.pauseBarsPauseResumeTween_duration = 0.2f;
        pause.lofiPalette_pauseVariableTween = Variable("LofiPause");
        pause.lofiPalette_resumeVariableTween = Variable("LofiResume");
        pause.cameraEffectsTriggerer = Camera.main.GetComponent<CameraEffectsTriggerer>();
        pause.audioMixerTransition_fadeOut = Transition("Paused");
        pause.audioMixerTransition_fadeIn = Transition("Playing");
        // Assigned inside the quit button's setup, where the recap is created.
        LevelRecap recap = null;
        pause.quitButton = Spawn<QuitButton>("QuitButton", q =>
        {
            q.pauseGame = pause;
            q.showTween_position = 2f; q.showTween_duration = q.hideTween_duration = 0.1f; q.showTween_startScale = Vector2.one;
            q.progressBar = new GameObject("ProgressBar");
            // The bar starts empty (y scale 0) and fills over the 0.3 s linear start tween while
            // Down is held.
            q.progressBar.transform.localScale = new Vector3(1f, 0f, 1f);
            q.progressBar.AddComponent<SpriteRenderer>();
            q.progressBar.AddComponent<ColorGradientTween>().launch = false;
            q.quitBG_shaker = Spawn<Shaker>("QuitBackground", b => { b.gameObject.AddComponent<SpriteRenderer>(); b.gameObject.AddComponent<ColorGradientTween>().launch = false; });
            q.progressBarStartTween_duration = 0.3f; q.progressBarStartTween_easeType = Ease.Linear;
            // The quit delay of 0.2 s and the recap delay of 0.3 s both fall inside the 0.9 s that
            // Down is held before the recap is checked.
            q.quitDelay = 0.2f; q.showLevelQuitRecap_delay = 0.3f;
            q.masterMixer_fadeOutLevelTransition = Transition("LevelQuit");
            q.levelQuitRecap_GO = new GameObject("LevelQuitRecapScreen");
            // The recap starts inactive; becoming active is the sign that the quit went through.
            q.levelQuitRecap_GO.SetActive(false);
            recap = Fill(q.levelQuitRecap_GO.AddComponent<LevelRecap>());
            recap.fastForwardFeature = false;
        });
        // One frame lets Start run on the new objects before the first key.
        Host.Frame();

        Tap(KeyCode.Escape);
        Host.Run(0.3f);
        Assert.True(pause.IsPaused());
        // Paused time is slowed to 0.001, not stopped. The ship's movement and gunners are off,
        // the master volume is at 0.4, and the mixer has gone to the Paused snapshot.
        Assert.Equal(0.001f, Time.timeScale, 4);
        Assert.False(ship.GetComponent<MovementModule>().enabled || ship.transform.Find("Gunners").gameObject.activeSelf);
        Assert.Equal(0.4f, MasterAudio.MasterVolumeLevel, 3);
        Assert.Equal("Paused", pause.audioMixerTransition_fadeOut.audioMixer.transitionedTo.name);
        Assert.Equal(2f, pause.quitButton.transform.localPosition.y, 3);
        Assert.Equal(0f, pause.pauseText_1.transform.localPosition.y, 3);

        // Return resumes: time, ship, volume and the quit button's position all come back.
        Tap(KeyCode.Return);
        Host.Run(0.3f);
        Assert.False(pause.IsPaused());
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ship.GetComponent<MovementModule>().enabled && ship.transform.Find("Gunners").gameObject.activeSelf);
        Assert.Equal(1f, MasterAudio.MasterVolumeLevel, 3);
        Assert.Equal(0f, pause.quitButton.transform.localPosition.y, 3);

        // Paused again, Down held fills the bar and quits to the recap with the score registered
        // (the optional fade to black is left unassigned).
        GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>().IncrementScore(null);
        // A point was scored before this second pause. The recap must show it added to a total of
        // 0, and it must be saved as the high score.
        Tap(KeyCode.Escape);
        Host.Run(0.3f);
        Host.Press(KeyCode.DownArrow);
        Host.Run(0.2f);
        // 0.2 s into the 0.3 s linear start tween the bar is about 0.67 full, checked within
        // 0.5–0.8.
        Assert.InRange(pause.quitButton.progressBar.transform.localScale.y, 0.5f, 0.8f);
        Host.Run(0.7f);
        Assert.True(recap.gameObject.activeSelf);
        // Leaving the level puts time back to 1 and stops the pause from taking input.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal("0", recap.initialTotalScore_textMesh.text);
        Assert.Equal("1", recap.addedScore_textMesh.text);
        Assert.False(pause.takeInput);
        NoExceptions();
    }

    // Two tween animations on one object, played by id; the one going back calls `back` at its end.
    static DOTweenAnimation Fade(string name, System.Action back)
    {
        GameObject fade = new GameObject(name);
        foreach (string id in new[] { "MoveForth", "MoveBack" })
        {
            DOTweenAnimation animation = fade.AddComponent<DOTweenAnimation>();
            // Relative local moves of 0.2 s that don't start by themselves.
            animation.id = id; animation.autoPlay = false; animation.duration = 0.2f; animation.isRelative = true;
            animation.animationType = DOTweenAnimationType.LocalMove;
            // Only MoveBack has the callback, so the menu's return or the world log's removal
            // happens at the end of the backward move.
            if (id == "MoveBack") animation.onComplete.AddListener(back);
        }
        return fade.GetComponent<DOTweenAnimation>();
    }

    /// <summary>
    /// Finds the first T on the spawner or its children; the result is null when no such screen is
    /// there.
    /// </summary>
    static T Screen<T>(Transform spawner) { return spawner.GetComponentInChildren<T>(); }

    [Fact]
    public void TheMainMenuOpensTheLogsTheOptionsAndLaunches()
    {
        WorldLogWorld();
        ElitesLogWorld();
        OptionsWorld();
        int launches = 0;
        // Fill supplies the loader's objects. launches counts onLaunchStart, which the final Up
        // press must raise once.
        LevelLoader loader = Spawn<LevelLoader>("LevelLoader", l => { Fill(l); l.isInMainMenu = true; l.onLaunchStart_event.AddListener(() => launches++); });
        QuitGame quit = Spawn<QuitGame>("QuitGame");
        GameObject controls = Host.Prefab("Controls");
        Fill(controls.AddComponent<MainMenuControlsReferencer>());
        // All controls start hidden, so their appearance after the 0.1 s show delays can be
        // checked.
        foreach (Transform t in controls.transform) t.gameObject.SetActive(false);
        GameObject options = Host.Prefab("OptionsScreen");
        Fill(options.AddComponent<OptionsScreen>());
        // Starts as null because the Fade callbacks capture it inside its own Spawn call; they run
        // only later, once the variable holds the menu.
        MainMenuControls menu = null;
        menu = Spawn<MainMenuControls>("MainMenu", m =>
        {
            m.controlsAccumulator_prefab = controls; m.levelLoader = loader; m.quitGame = quit;
            m.camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>(); m.cameraEffectsTriggerer = MainCamera();
            m.launchControls_show_delay = m.logsControls_show_delay = m.optionsControls_show_delay = m.quitControls_show_delay = 0.1f;
            // Screens spawn 0.2 s after their fades start, so each 0.3 s run below sees the screen
            // in place.
            m.logsControl_elitesLogSpawn_delayFromFade = m.logsControl_worldLogSpawn_delayFromFade = m.worldLog_elitesLogSpawn_delayFromFade = m.optionsControl_optionsScreenSpawn_delayFromFade = 0.2f;
            // The logs and options fades call Finish_ReturnToMainMenu on their way back. The world
            // log's fade calls Destroy_WorldLog instead, which returns to the elites log.
            m.logsControl_fadeRectangleTween = Fade("LogsFade", () => menu.Finish_ReturnToMainMenu());
            m.worldLog_fadeRectangleTween = Fade("WorldLogFade", () => menu.Destroy_WorldLog());
            m.optionsControl_fadeRectangleTween = Fade("OptionsFade", () => menu.Finish_ReturnToMainMenu());
            m.elitesLog_prefab = ElitesLogPrefab(); m.worldLog_prefab = WorldLogPrefab(); m.optionsScreen_prefab = options;
            m.elitesLog_spawner = Spawn<ObjectSpawner>("ElitesLogSpawner");
            m.worldLog_spawner = Spawn<ObjectSpawner>("WorldLogSpawner");
            m.optionsScreen_spawner = Spawn<ObjectSpawner>("OptionsSpawner");
        });
        // Kept for Screen lookups, since each screen is spawned under its spawner.
        Transform logs = menu.elitesLog_spawner.transform, world = menu.worldLog_spawner.transform, settings = menu.optionsScreen_spawner.transform;
        menu.CreateControls();
        MainMenuControlsReferencer shown = menu.GetComponentInChildren<MainMenuControlsReferencer>();
        // Nothing shows right after CreateControls; 0.2 s later the launch, logs and options
        // controls are all idle.
        Assert.False(shown.launchControl_idle.activeSelf);
        Host.Run(0.2f);
        Assert.True(shown.launchControl_idle.activeSelf && shown.logsControl_idle.activeSelf && shown.optionsControl_idle.activeSelf);

        // Left: the elites log; from it, Left again: the world log; Exit there: back to the elites log.
        Tap(KeyCode.LeftArrow);
        // Left first shows the logs control pressed; the elites log then comes in from the left.
        Assert.True(shown.logsControl_press.activeSelf);
        Host.Run(0.3f);
        ElitesLog elites = Screen<ElitesLog>(logs);
        Assert.True(elites.screen1_moon_fromLeft_GO.activeSelf);
        // Swiping is allowed by hand on each spawned screen before it takes a tap.
        elites.AllowSwiping(true);
        Tap(KeyCode.LeftArrow);
        Host.Run(0.3f);
        WorldLog worldLog = Screen<WorldLog>(world);
        // The world log opens over the elites log, which is disabled rather than destroyed.
        Assert.False(elites.enabled);
        worldLog.Strip_ShowEntries();
        Tap(KeyCode.Escape);
        Host.Run(0.3f);
        Assert.True(worldLog == null);
        // The enabled ElitesLog is picked among the spawner's children, and it now enters from the
        // right.
        elites = System.Array.Find(logs.GetComponentsInChildren<ElitesLog>(), e => e.enabled);
        Assert.True(elites.screen1_moon_fromRight_GO.activeSelf);

        // Right from the elites log goes back to the menu.
        elites.AllowSwiping(true);
        Tap(KeyCode.RightArrow);
        Host.Run(0.3f);
        // The elites log is destroyed on the way back to the menu.
        Assert.True(elites == null);

        // Right: the options; Left there goes back.
        menu.CreateControls();
        // CreateControls is called again and shown is looked up anew before the next choice.
        Host.Run(0.2f);
        shown = menu.GetComponentInChildren<MainMenuControlsReferencer>();
        Tap(KeyCode.RightArrow);
        Host.Run(0.3f);
        // Right opened the options screen under its spawner; Left closes it.
        OptionsScreen optionsScreen = Screen<OptionsScreen>(settings);
        optionsScreen.AllowSwiping(true);
        Tap(KeyCode.LeftArrow);
        Host.Run(0.3f);
        Assert.True(optionsScreen == null);

        // Up, or Fire: launch.
        menu.CreateControls();
        Host.Run(0.2f);
        shown = menu.GetComponentInChildren<MainMenuControlsReferencer>();
        Tap(KeyCode.UpArrow);
        // Up on the menu shows the launch control pressed and raises the launch-start event once.
        Assert.True(shown.launchControl_press.activeSelf);
        Assert.Equal(1, launches);
        NoExceptions();
    }

    // A playable level: its accumulator with the inactive activator, and the ship with two gunners.
    static void PlayableLevel(string name)
    {
        // Registers a scene under name, built when loaded. It holds LevelAccumulator with
        // LevelActivator and a LevelCamera, the Aircraft with
        // Gunners/Gunners_ShieldON/GunnerSwitcher and two gunners, and a name+Marker object by
        // which tests tell which level is loaded.
        Host.AddScene(name, () =>
        {
            GameObject accumulator = new GameObject("LevelAccumulator");
            GameObject activator = Go("LevelActivator", accumulator.transform, false);
            Go("LevelCamera", activator.transform).AddComponent<Camera>();
            GameObject ship = Go("Aircraft", accumulator.transform);
            Transform gunners = Go("Gunners_ShieldON", Go("Gunners", ship.transform).transform).transform;
            GunnerSwitcher switcher = Go("GunnerSwitcher", gunners).AddComponent<GunnerSwitcher>();
            // The list is filled in order, so index 0 is Gunner_0 and index 1 is Gunner_1.
            switcher.gunners_GO.Add(Go("Gunner_0", gunners, false));
            switcher.gunners_GO.Add(Go("Gunner_1", gunners, false));
            Go(name + "Marker", accumulator.transform);
        });
    }

    [Fact]
    public void TheLevelLoaderLaunchesLoadsRestartsAndGoesOn()
    {
        Audio();
        CamerasShaker();
        CameraEffectsTriggerer effects = MainCamera();
        // No achievements are needed, only the AchievementsManager object that the loader is wired
        // to.
        Achievements(0);
        foreach (string level in new[] { "Level_A", "Level_B" }) PlayableLevel(level);
        // The wrapper scene the loader returns to, recognised by MenuMarker.
        Host.AddScene("Menu", () => new GameObject("MenuMarker"));
        int launchStarts = 0, launches = 0;
        GameObject menuOnly = new GameObject("MenuOnly");
        LevelLoader loader = Spawn<LevelLoader>("LevelLoader", l =>
        {
            Fill(l);
            l.isInMainMenu = true; l.camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>(); l.cameraEffectsTriggerer = effects;
            l.playableLevels = new System.Collections.Generic.List<string> { "Level_A", "Level_B" };
            l.wrapperScene_name = "Menu";
            // Launch fires 1 s after launch start and the whoosh at 0.5 s, so the 1.1 s run below
            // has played launch start, whoosh and launch once each.
            l.launchDelayFromLaunchStart = 1f; l.whoosh_sound_delayFromLaunchStart = 0.5f;
            l.aircraftLaunchStart_sound = "LaunchStart"; l.aircraftLaunch_sound_1 = "Launch"; l.whoosh_sound = "Whoosh";
            l.onLaunchStart_event.AddListener(() => launchStarts++); l.onLaunch_event.AddListener(() => launches++);
            l.fadeToBlack_variableTween = Variable("FadeToBlack"); l.fadeFromBlack_variableTween = Variable("FadeFromBlack");
            l.globalHighScoreManager = Spawn<GlobalHighScoreManager>("GlobalHighScoreManager", g => g.highScore_textMesh = g.gameObject.AddComponent<TextMesh>());
            l.graphicsManager = Spawn<GraphicsManager>("GraphicsManager");
            l.achievementsManager = GameObject.Find("AchievementsManager").GetComponent<AchievementsManager>();
            l.audioListener_toDisable = l.gameObject.AddComponent<AudioListener>();
            l.toDeactivateOnLevelLoad.Add(menuOnly);
            // The loading object starts hidden; it shows after launch and hides again once the
            // level is up.
            l.loading_GO.SetActive(false);
            l.playerDestruction_resetDelay = 0.2f;
        });

        loader.LaunchPressed();
        // LaunchPressed raises the launch-start event at once; the launch itself waits for its 1 s
        // delay.
        Assert.Equal(new[] { 1, 0 }, new[] { launchStarts, launches });
        Host.Run(1.1f);
        Assert.Equal(1, launches);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { PlayCount("LaunchStart"), PlayCount("Whoosh"), PlayCount("Launch") });
        Assert.True(effects.grayscaleComponent.enabled && loader.loading_GO.activeSelf);
        Host.Run(0.6f);
        // After 0.6 s more the loading sprite is fully opaque.
        Assert.Equal(1f, loader.loading_SP.color.a);

        // The first level loads beside the menu and starts with gunner 0.
        loader.LoadLevel();
        // LoadLevel deactivates the menu-only object and the loader's AudioListener at once,
        // before the scene arrives on the next frame.
        Assert.False(menuOnly.activeSelf || loader.audioListener_toDisable.enabled);
        Host.Frame();
        // GameObject.Find returns a true null, so Assert.Null works here; the MasterAudio object
        // is gone once the level has loaded.
        Assert.Null(GameObject.Find("MasterAudio"));
        Assert.NotNull(GameObject.Find("Level_AMarker"));
        Assert.True(GameObject.Find("LevelAccumulator/LevelActivator").activeSelf);
        GunnerSwitcher switcher = GameObject.Find("Aircraft/Gunners/Gunners_ShieldON/GunnerSwitcher").GetComponent<GunnerSwitcher>();
        // The first load starts on gunner 0, with that gunner's object active.
        Assert.Equal(0, switcher.activated_gunner_index);
        Assert.True(switcher.gunners_GO[0].activeSelf);
        Host.Run(0.6f);
        Assert.False(loader.loading_GO.activeSelf);

        // The ship destroyed: the level comes again, in restart mode.
        GameObject firstShip = GameObject.Find("Aircraft");
        // Destroy takes effect at the end of the frame; 1.5 s later the loader has brought the
        // same level back in restart mode.
        Object.Destroy(firstShip);
        Host.Run(1.5f);
        Assert.True(loader.restartMode);
        Assert.True(GameObject.Find("Aircraft") != null && GameObject.Find("LevelAccumulator/Level_AMarker") != null);

        // The next level keeps the gunner in use.
        GameObject.Find("Aircraft/Gunners/Gunners_ShieldON/GunnerSwitcher").GetComponent<GunnerSwitcher>().SwitchToGunner(1);
        // Gunner 1 was chosen before loading Level_B. After loading, the new switcher still has
        // index 1 and restart mode is off.
        loader.LoadNextLevel("Level_B");
        Host.Run(0.6f);
        Assert.False(loader.restartMode);
        Assert.Null(GameObject.Find("Level_AMarker"));
        Assert.NotNull(GameObject.Find("Level_BMarker"));
        Assert.Equal(1, GameObject.Find("Aircraft/Gunners/Gunners_ShieldON/GunnerSwitcher").GetComponent<GunnerSwitcher>().activated_gunner_index);

        // Back to the menu: everything goes, the menu scene comes.
        loader.ResetToMainMenu();
        // One frame after ResetToMainMenu the menu scene is in, the level's objects are gone, and
        // the loader itself has been destroyed.
        Host.Frame();
        Assert.NotNull(GameObject.Find("MenuMarker"));
        Assert.True(loader == null);
        Assert.Null(GameObject.Find("Level_BMarker"));
        NoExceptions();
    }

    // The level's recap screen, its logs and fast-forward audio, as the level's scene holds it.
    static LevelRecap Recap(GameObject screen)
    {
        // Built on an existing screen object, as the level's scene holds it.
        LevelRecap recap = Fill(screen.AddComponent<LevelRecap>());
        recap.scoreTextTweening_duration = 0.5f;
        recap.scoreTextTweening_easeType = Ease.Linear;
        // Both log kinds use one prefab, with a LogIndex TextMesh that the recap writes into.
        recap.logObject_prefab = recap.finalLogObject_prefab = Host.Prefab("LogObject");
        Go("LogIndex", recap.logObject_prefab.transform).AddComponent<TextMesh>();
        recap.logObjects_spawnInterval = recap.pressZ_activationDelay_withLogs = 0.1f;
        // The final log's text is this start, then the prefix and an index, which is how the later
        // check reads LOGS #3 followed by a line break.
        recap.finalLogText_start = "LOGS "; recap.finalLogText_indexPrefix = "#";
        recap.fastForwardON_AudioMixerTransition = Transition("FastForwardOn");
        recap.fastForwardOFF_AudioMixerTransition = Transition("FastForwardOff");
        // The scene the recap goes on to, 0.2 s after Fire.
        recap.nextLevel_sceneName = "Level_B";
        recap.loadNextLevel_delay = 0.2f;
        return recap;
    }

    [Fact]
    public void TheLevelStartsEndsAndShowsItsRecap()
    {
        Audio();
        GameObject ship = LoadLevel();
        LevelStartEndTriggerer flow = GameObject.Find("LevelDelimiters").GetComponent<LevelStartEndTriggerer>();
        // The recap is built on the screen object that the level's start/end triggerer shows at
        // the end.
        LevelRecap recap = Recap(flow.levelRecapScreen);
        // Three achievements give the recap logs to bring; their notifications disappear after
        // 0.05 s.
        Achievements(3).achievementNotification_FG_disappearDelay = 0.05f;
        // Disabled until the recap is ready for Fire.
        LevelLoader loader = Spawn<LevelLoader>("LevelLoader", l => l.enabled = false);
        flow.levelStartFade_transitionMaterial = new Material();
        // One transition with distort on; StartLevel must set the material's _Distort to 1.
        flow.levelStartFade_transitions.Add(new LevelStartEndTriggerer.TransitionProperties { transitionTexture = new RenderTexture(), distort = true });
        flow.playerLaunchingDelay = 0.2f;
        // The launch is a 0.2 s wait, then 0.3 s to y = -4; finishing the start moves the ship 0.3
        // s more, to y = -2.
        flow.levelStart_playerMovement_destination_vertical = -4f; flow.levelStart_playerMovement_duration = 0.3f;
        flow.finishLevelStart_playerMovement_destination_vertical = -2f; flow.finishLevelStart_playerMovement_duration = 0.3f;
        flow.levelEnd_playerMovement_duration = 0.5f;
        flow.levelRecapScreen_delay = 0.5f;
        flow.playerColliders.Add(ship.GetComponent<Collider2D>());
        flow.isLastLevel = true;
        flow.achievementsManager_onLevelEnd_message = "Achievement2_Level_1_Finished";
        Host.Frame();
        // After the first frame the ship's collider is off until the start is finished.
        Assert.False(ship.GetComponent<Collider2D>().enabled);

        // Start: the ship is launched in, then the level hands it over.
        Time.timeScale = 0f;
        // Time is stopped before StartLevel, which must set it back to 1.
        flow.StartLevel();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, flow.levelStartFade_transitionMaterial.GetFloat("_Distort"));
        // The 0.2 s launching delay plus the 0.3 s move fit in the 0.6 s run, leaving the ship at
        // y = -4 with its engine thrust shown.
        Host.Run(0.6f);
        Assert.True(flow.PlayerLaunched());
        Assert.Equal(-4f, ship.transform.position.y, 3);
        Assert.True(ship.GetComponent<PlayerEngineThrust>().accumulator.activeSelf);
        flow.Finish_StartLevel();
        Host.Run(0.4f);
        // Finishing the start turns the collider back on and leaves the ship at y = -2.
        Assert.True(flow.StartLevelFinished() && ship.GetComponent<Collider2D>().enabled);
        Assert.Equal(-2f, ship.transform.position.y, 3);

        // End: the ship flies out, the scores are kept, the achievement told, the recap shown.
        GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>().IncrementScore(null);
        // EndLevel hides the gunners and turns off the collider at once, then flies the ship out
        // over 0.5 s.
        flow.EndLevel();
        Assert.False(flow.playerGunners.activeSelf || ship.GetComponent<Collider2D>().enabled);
        Host.Run(0.6f);
        Assert.Equal(12f, ship.transform.position.y, 3);
        // By then the high score, the moon score and achievement 2's unlock flag are saved as 1.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { PlayerPrefs.GetInt("HighScore"), PlayerPrefs.GetInt("MoonScore"), PlayerPrefs.GetInt("Achievement2_Unlocked") });
        // After the 0.5 s recap delay the ship has stopped, and the recap shows a total of 0 with
        // 1 added.
        Host.Run(2f);
        Assert.Equal(0f, ship.GetComponent<MovementModule>().movementSpeed, 2);
        Assert.True(recap.gameObject.activeSelf);
        Assert.Equal("0", recap.initialTotalScore_textMesh.text);
        Assert.Equal("1", recap.addedScore_textMesh.text);

        // The recap counts the score up and brings the earned logs; Fire goes to the next level.
        recap.TweenScoreText_toTotalScore();
        // The 0.5 s linear count moves the point from added to total, and log objects spawn 0.1 s
        // apart, all within the 0.6 s run.
        recap.StartSpawningLogObjects();
        Host.Run(0.6f);
        Assert.Equal(new[] { "1", "0" }, new[] { recap.initialTotalScore_textMesh.text, recap.addedScore_textMesh.text });
        Assert.Equal("LOGS #3\n", recap.logObjects_accumulator.transform.GetChild(1).Find("LogIndex").GetComponent<TextMesh>().text);
        Assert.True(recap.pressZ_GO.activeSelf);
        // Only now is the loader enabled, so Fire on the recap can go on to the next level.
        loader.enabled = true;
        Tap(KeyCode.Z);
        Host.Run(0.3f);
        Assert.Equal(1f, Time.timeScale);
        NoExceptions();
    }
}

/// <summary>
/// After a death, level time runs fast until the first enemy spawner acts, and then the player gets
/// control back.
/// </summary>
public class RestartModeTests : EngineTest
{
    [Fact]
    public void AfterADeathTimeRunsFastUntilTheFirstSpawnerFires()
    {
        GameObject ship = LoadLevel();
        Audio();
        // Disabled; it only marks the run as a restart.
        Spawn<LevelLoader>("LevelLoader", l => { l.enabled = false; l.restartMode = true; });
        Spawn<OptionsUserPreferences>("Options", o => o.bgmVolume = 0.8f);
        MusicManager music = Spawn<MusicManager>("MusicManager", m => m.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Level", soundGroupName = "LevelMusic" }));
        music.PlayMusic("Level");
        LevelStartEndTriggerer flow = GameObject.Find("LevelDelimiters").GetComponent<LevelStartEndTriggerer>();
        flow.restartMode_fadeFromBlackTween = Spawn<VariableTween>("FadeFromBlack", v =>
        {
            v.gameObject.AddComponent<Colorful.LoFiPalette>();
            v.referenceComponentName = "LoFiPalette"; v.variableName = "Amount";
            // A fade from black ending at Amount 0, checked once control is handed over.
            v.launch = false; v.loops = 1; v.duration = 0.2f; v.endValue = 0f;
        });
        flow.finishLevelStart_playerMovement_destination_vertical = -2f;
        // Collider and movement start off, so the handover can be seen turning them on.
        ship.GetComponent<Collider2D>().enabled = ship.GetComponent<MovementModule>().enabled = false;
        flow.playerColliders.Add(ship.GetComponent<Collider2D>());
        Spawn<RadarSystem>("RadarSystem");
        EnemySpawner_TimeBased spawner = Spawn<EnemySpawner_TimeBased>("FirstSpawner", s =>
        {
            Go("Positioner", s.transform);
            s.enemy_prefab = Host.Prefab("Enemy");
            // The spawner acts 12 s of level time after startup, with no extra delay, offsets or
            // radar arrow.
            s.gameStartupDelay = 12f; s.delay = 0f; s.offsets = new float[0]; s.radar_addArrow = false;
        });
        Colorful.TVVignette fade = Go("FadeCamera").AddComponent<Colorful.TVVignette>();
        fade.Offset = 0.5f;
        GameObject shown = Go("ShownOnRestart"); shown.SetActive(false);
        RestartMode restart = Spawn<RestartMode>("RestartMode", r =>
        {
            r.toActivate_onLevelStart.Add(shown); r.toDeactivate_onLevelStart.Add(flow.playerGunners);
            r.firstEnemySpawner = spawner; r.levelStartEndTriggerer = flow; r.fadeCamera = fade; r.musicManager = music;
        });
        // Restart mode takes effect as soon as it is spawned: the restart object shows, the
        // gunners hide, and the flow is in restart mode.
        Assert.True(shown.activeSelf && !flow.playerGunners.activeSelf && flow.restartMode);

        Host.Frame();
        // At 12x speed the 12 s startup delay takes about one real second; the ship already sits
        // at the -2 finishing height.
        Assert.Equal(12f, Time.timeScale);
        Assert.Equal(-2f, ship.transform.position.y, 3);
        AudioSource musicSource = music.currentMusic_soundState.ActingVariation.VarAudio;
        // The 0.4 volume matches bgmVolume 0.8 times the vignette offset 0.5; the forced case
        // below gives 0.25 for offset 0.25 at full volume.
        Assert.Equal(new[] { 6.5f, 0.4f }, new[] { musicSource.pitch, musicSource.volume });

        // 12 seconds of level time pass in one real second; then the level is handed over.
        Host.Run(0.9f);
        Assert.False(spawner.AttemptedSpawning() || ship.GetComponent<Collider2D>().enabled);
        Host.Run(0.2f);
        Assert.True(spawner.AttemptedSpawning());
        // Once the spawner has acted, time is back to 1 and the collider, movement and gunners are
        // on.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ship.GetComponent<Collider2D>().enabled && ship.GetComponent<MovementModule>().enabled && flow.playerGunners.activeSelf);
        Host.Run(0.3f);
        // The 0.2 s fade from black has ended at Amount 0.
        Assert.Equal(0f, flow.restartMode_fadeFromBlackTween.GetComponent<Colorful.LoFiPalette>().Amount, 3);

        // Forced in a scene without a level loader, the music follows the fade at full volume.
        Host.Run(2f);
        // DestroyImmediate removes the loader at once, so the restart mode spawned next finds
        // none.
        Object.DestroyImmediate(GameObject.Find("LevelLoader"));
        fade.Offset = 0.25f;
        // forceRestartMode starts restart mode without a loader.
        Spawn<RestartMode>("ForcedRestartMode", r => { r.forceRestartMode = true; r.firstEnemySpawner = spawner; r.levelStartEndTriggerer = flow; r.fadeCamera = fade; r.musicManager = music; });
        Host.Frame();
        Assert.Equal(0.25f, musicSource.volume);
        NoExceptions();
    }
}
