/*
 * Assembles the elites log and world log from empty GameObjects, text meshes, tweens and delayed
 * events, wiring each serialized field the screens read. Go is the base of the others: it names,
 * parents and activates a new object. TextChild, PrefabWithChildren and ListEntry build on Go and
 * Host.Prefab. MainCamera and ElitesLogWorld reuse objects found by name, so repeated calls do not
 * duplicate the camera or global manager. The child names that WorldLogWorld puts in the scene
 * must match the names the text entries of WorldLogPrefab look up.
 */
using DG.Tweening;
using UnityEngine;

// The elites log and world log screens: the scene objects they find, and their prefabs as the
// menu spawns them.
public abstract partial class EngineTest
{
    /// <summary>
    /// Parenting uses worldPositionStays false, so the child keeps its default local transform
    /// under the parent. Objects created inactive give the screens their initially hidden states.
    /// </summary>
    protected static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static TextMesh TextChild(string name, Transform parent) { return Go(name, parent).AddComponent<TextMesh>(); }

    /// <summary>
    /// Children are plain active objects, and callers rely only on their names.
    /// </summary>
    static GameObject PrefabWithChildren(string name, params string[] children)
    {
        GameObject prefab = Host.Prefab(name);
        foreach (string child in children) Go(child, prefab.transform);
        return prefab;
    }

    /// <summary>
    /// Builds one elites log row: the three text meshes the row fills, plus a DelayedEvent with
    /// onStart off, which fires only once it is restarted.
    /// </summary>
    static GameObject ListEntry(string name)
    {
        GameObject entry = Host.Prefab(name);
        ElitesLogListEntry values = entry.AddComponent<ElitesLogListEntry>();
        values.rank_textMesh = TextChild("Rank", entry.transform);
        values.score_textMesh = TextChild("Score", entry.transform);
        values.name_textMesh = TextChild("Name", entry.transform);
        entry.AddComponent<DelayedEvent>().onStart = false;
        return entry;
    }

    // The main camera with its effects, unless there is one.
    protected static CameraEffectsTriggerer MainCamera()
    {
        // An existing camera is reused as it is, and whatever CameraEffectsTriggerer it carries is
        // returned.
        GameObject found = GameObject.Find("Main Camera");
        if (found != null) return found.GetComponent<CameraEffectsTriggerer>();
        // The MainCamera tag is what Camera.main looks for.
        Camera camera = Spawn<Camera>("Main Camera", c => c.tag = "MainCamera");
        CameraEffectsTriggerer effects = camera.gameObject.AddComponent<CameraEffectsTriggerer>();
        effects.glitchComponent = camera.gameObject.AddComponent<Colorful.Glitch>();
        effects.negativeComponent = camera.gameObject.AddComponent<Colorful.Negative>();
        effects.grayscaleComponent = camera.gameObject.AddComponent<Colorful.Grayscale>();
        return effects;
    }

    // The leaderboard manager under the global high score manager.
    protected static LeaderboardManager ElitesLogWorld()
    {
        // Ensures a main camera exists before the leaderboard is built.
        MainCamera();
        GameObject found = GameObject.Find("GlobalHighScoreManager");
        // Reuses a global manager already in the scene. Otherwise it spawns one with the text mesh
        // that the manager writes the high score into.
        GlobalHighScoreManager global = found != null ? found.GetComponent<GlobalHighScoreManager>()
            : Spawn<GlobalHighScoreManager>("GlobalHighScoreManager", g => g.highScore_textMesh = g.gameObject.AddComponent<TextMesh>());
        // Spawned as a child of the global manager and given that manager as its reference.
        LeaderboardManager leaderboard = Spawn<LeaderboardManager>("Leaderboard_Manager", l => l.globalHighScoreManager = global, global.transform);
        // Returned inactive, so it stays idle until the caller activates it.
        leaderboard.gameObject.SetActive(false);
        return leaderboard;
    }

    protected static GameObject ElitesLogPrefab()
    {
        GameObject prefab = Host.Prefab("ElitesLog");
        ElitesLog e = prefab.AddComponent<ElitesLog>();
        Transform t = prefab.transform;
        e.shaker = prefab.AddComponent<Shaker>();
        // Of the press-Z states only Idle starts active, and both moon objects start hidden.
        e.screen1_GO = Go("Screen1", t);
        e.screen1_pressZ_idle = Go("Idle", e.screen1_GO.transform);
        e.screen1_pressZ_hover = Go("Hover", e.screen1_GO.transform, false);
        e.screen1_pressZ_press = Go("Press", e.screen1_GO.transform, false);
        e.screen1_moon_fromLeft_GO = Go("MoonFromLeft", e.screen1_GO.transform, false);
        e.screen1_moon_fromRight_GO = Go("MoonFromRight", e.screen1_GO.transform, false);
        // The label and each arrow get a Disappear tween that waits to be played. They are then
        // found below by these same names, so renaming one here breaks that lookup.
        foreach (string arrow in new[] { "Text", "LeftArrow", "RightArrow" })
        {
            DOTweenAnimation animation = Go(arrow, e.screen1_GO.transform).AddComponent<DOTweenAnimation>();
            animation.id = "Disappear";
            animation.autoPlay = false;
        }
        e.screen1_pressZ_elitesLogText = e.screen1_GO.transform.Find("Text").GetComponent<DOTweenAnimation>();
        e.screen1_pressZ_leftArrowTweener = e.screen1_GO.transform.Find("LeftArrow").GetComponent<DOTweenAnimation>();
        e.screen1_pressZ_rightArrowTweener = e.screen1_GO.transform.Find("RightArrow").GetComponent<DOTweenAnimation>();
        e.screen2_prefab = Host.Prefab("Loading");
        e.screen2_accumulator = Go("Screen2", t);
        // The failure prefab's children must carry the three names assigned on the next line.
        e.screen3_prefab = PrefabWithChildren("Failure", "Idle", "Hover", "Press");
        e.screen3_pressZ_idle_name = "Idle"; e.screen3_pressZ_hover_name = "Hover"; e.screen3_pressZ_press_name = "Press";
        e.screen3_accumulator = Go("Screen3", t);
        e.screen35_GO = Go("Screen35", t, false);
        Transform s = e.screen35_GO.transform;
        e.screen35_rank = TextChild("Rank", s);
        e.screen35_score = TextChild("Score", s);
        e.screen35_name = TextChild("Name", s);
        e.screen35_nonPressZVersion_accumulator = Go("Question", s);
        e.screen35_pressZVersion_accumulator = Go("PressZVersion", s, false);
        // The registration question and the non-press-Z accumulator are one and the same object.
        e.screen35_registrationQuestion_GO = e.screen35_nonPressZVersion_accumulator;
        // Yes starts selected: its ON state and the OFF state of No are active, and the rest are
        // hidden.
        e.screen35_registrationChoice_yesON = Go("YesOn", s);
        e.screen35_registrationChoice_yesOFF = Go("YesOff", s, false);
        e.screen35_registrationChoice_yesPress = Go("YesPress", s, false);
        e.screen35_registrationChoice_noON = Go("NoOn", s, false);
        e.screen35_registrationChoice_noOFF = Go("NoOff", s);
        e.screen35_registrationChoice_noPress = Go("NoPress", s, false);
        e.screen35_registrationInput_GO = Go("Input", s, false);
        Transform input = e.screen35_registrationInput_GO.transform;
        e.screen35_registrationCharacters_accumulator = Go("Characters", input);
        // Allows three characters, each built from a prefab that shows an underscore.
        e.screen35_characterLimit = 3;
        e.screen35_registrationCharacter_prefab = Host.Prefab("Character");
        e.screen35_registrationCharacter_prefab.AddComponent<TextMesh>().text = "_";
        e.screen35_registrationCharacterCursor = Go("Cursor", input);
        e.screen35_registrationCharacter_OK_idle = Go("OkIdle", input);
        e.screen35_registrationCharacter_OK_hover = Go("OkHover", input, false);
        e.screen35_registrationCharacter_OK_press = Go("OkPress", input, false);
        e.screen35_registrationCharacter_OK_loading_button = Go("Loading", input, false);
        e.screen35_registrationCharacter_OK_loading_squares = Go("LoadingSquares", input, false);
        // Error and success prefabs are spawned under these accumulators.
        e.screen35_registrationCharacter_OK_error_accumulator = Go("Errors", input);
        e.screen35_registrationCharacter_OK_error_prefab = Host.Prefab("Error");
        e.screen35_registrationCharacter_OK_success_accumulator = Go("Successes", input);
        e.screen35_registrationCharacter_OK_success_prefab = Host.Prefab("Success");
        e.screen4_GO = Go("Screen4", t, false);
        // All four row kinds share the layout from ListEntry and differ only in their names.
        e.elitesLog_listEntry_prefab = ListEntry("Row");
        e.elitesLog_listEntry_last_prefab = ListEntry("LastRow");
        e.elitesLog_listEntry_empty_prefab = ListEntry("EmptyRow");
        e.elitesLog_listEntry_last_empty_prefab = ListEntry("LastEmptyRow");
        e.elitesLog_listEntriesaccumulator = Go("Rows", e.screen4_GO.transform);
        e.elitesLog_noOneHasReachedTheMoonYet = Go("NoOneYet", e.screen4_GO.transform, false);
        // A single chained assignment gives all three delays 0.2 s, so screen changes take little
        // simulated time.
        e.showElitesLogScreen_decorationDelay = e.showFailureScreen_decorationDelay = e.screen35_showElitesLogScreen_delay = 0.2f;
        return prefab;
    }

    /// <summary>
    /// Only the name of the GameObject that the entry looks up is set.
    /// </summary>
    static WorldLog.EntryContent_TextWithTween Text(string name) { return new WorldLog.EntryContent_TextWithTween { entryContent_text_GO_name = name }; }

    // The level with three achievements' log entries, the first unlocked, and what the world log
    // finds in the scene.
    protected static void WorldLogWorld()
    {
        Audio();
        LoadLevel();
        // Marks achievement 0 as unlocked in PlayerPrefs before the three achievements are
        // created.
        PlayerPrefs.SetInt("Achievement0_Unlocked", 1);
        AchievementsManager achievements = Achievements(3);
        // The text carries both bracket markers and colour is turned on, so the world log has
        // marked-up, coloured text to handle.
        achievements.achievements[0].associated_worldLog.text = "A {*link*} and [*more*].";
        achievements.achievements[0].associated_worldLog.useColor = true;
        // The new manager gets its own list holding the achievements' entries, not the
        // achievements' list itself.
        Spawn<WorldLogEntriesManager>("WorldLogEntriesManager", m => m.entries.AddRange(achievements.worldLogEntriesManager.entries));
        GameObject camera = Go("UI Camera NoEffects");
        // The camera effects are attached in a disabled state.
        camera.AddComponent<Colorful.Glitch>().enabled = false;
        camera.AddComponent<AlpacaSound.RetroPixel>().enabled = false;
        // Each accumulator holds a Text and a NonColored child, matching the names set on the text
        // entries in WorldLogPrefab.
        foreach (string accumulator in new[] { "WorldLog_Text_Accumulator", "WorldLog_Text_Alternative_Accumulator" })
        {
            GameObject texts = Go(accumulator);
            Go("Text", texts.transform).AddComponent<UnityEngine.UI.Text>();
            Go("NonColored", texts.transform).AddComponent<UnityEngine.UI.Text>();
        }
        Go("WorldLog_Text_Scroller");
    }

    protected static GameObject WorldLogPrefab()
    {
        // One strip row with minus, center and plus text meshes. The same prefab is used for both
        // scroll directions below.
        GameObject strip = Host.Prefab("Strip");
        WorldLogStripEntryReferencer stripTexts = strip.AddComponent<WorldLogStripEntryReferencer>();
        stripTexts.entry_minus_textMesh = TextChild("Minus", strip.transform);
        stripTexts.entry_center_textMesh = TextChild("Center", strip.transform);
        stripTexts.entry_plus_textMesh = TextChild("Plus", strip.transform);
        // Each disappear direction gets a DelayedEvent that waits for a restart instead of firing
        // on start.
        foreach (string name in new[] { "Disappear_ToUp", "Disappear_ToDown" }) Go(name, strip.transform).AddComponent<DelayedEvent>().onStart = false;
        GameObject unlocked = Host.Prefab("UnlockedDescription"), locked = Host.Prefab("LockedDescription");
        // Both description prefabs get a title with a tween that waits to be played, and an
        // achievement text.
        foreach (GameObject description in new[] { unlocked, locked })
        {
            WorldLogEntryDescriptionReferencer refs = description.AddComponent<WorldLogEntryDescriptionReferencer>();
            refs.title_textMesh = TextChild("Title", description.transform);
            refs.title_tweenAnimation = refs.title_textMesh.gameObject.AddComponent<DOTweenAnimation>();
            refs.title_tweenAnimation.autoPlay = false;
            refs.achievement_textMesh = TextChild("Achievement", description.transform);
        }
        // Only the unlocked description gets press-Z states, with Idle active and the others
        // hidden.
        WorldLogEntryDescriptionReferencer pressZ = unlocked.GetComponent<WorldLogEntryDescriptionReferencer>();
        pressZ.pressZ_idle = Go("Idle", unlocked.transform);
        pressZ.pressZ_press = Go("Press", unlocked.transform, false);
        pressZ.pressZ_release = Go("Release", unlocked.transform, false);
        GameObject content = Host.Prefab("Content");
        WorldLogEntryContentReferencer contentRefs = content.AddComponent<WorldLogEntryContentReferencer>();
        contentRefs.title_textMesh = TextChild("Title", content.transform);
        contentRefs.title_textMesh_disappearEvent = contentRefs.title_textMesh.gameObject.AddComponent<DelayedEvent>();
        contentRefs.image_SP = Go("Image", content.transform).AddComponent<SpriteRenderer>();
        contentRefs.intro_overlays_disappearEvent = contentRefs.image_SP.gameObject.AddComponent<DelayedEvent>();
        // Passing true includes inactive children, so both delayed events of the content wait for
        // a restart.
        foreach (DelayedEvent e in content.GetComponentsInChildren<DelayedEvent>(true)) e.onStart = false;

        GameObject prefab = Host.Prefab("WorldLog");
        WorldLog w = prefab.AddComponent<WorldLog>();
        // This single tween moves the strip and also fills the right arrow's tweener field.
        w.strip_mover = prefab.AddComponent<DOTweenAnimation>();
        w.strip_mover.autoPlay = false;
        w.screen1_rightArrowTweener = w.strip_mover;
        // Both arrows start in their OFF state, with their ON state hidden.
        w.strip_arrowUp_OFF = Go("UpOff", prefab.transform); w.strip_arrowUp_ON = Go("UpOn", prefab.transform, false);
        w.strip_arrowDown_OFF = Go("DownOff", prefab.transform); w.strip_arrowDown_ON = Go("DownOn", prefab.transform, false);
        w.strip_entries_accumulator = Go("StripEntries", prefab.transform);
        w.strip_entries_upToDown_prefab = w.strip_entries_downToUp_prefab = strip;
        w.entryDescription_accumulator = Go("Descriptions", prefab.transform);
        w.entryDescription_unlocked_prefab = unlocked;
        w.entryDescription_locked_prefab = locked;
        w.entryContent_accumulator = Go("Contents", prefab.transform);
        w.entryContent_prefab = content;
        // The normal and alternative texts look up Text, and the non-coloured ones look up
        // NonColored, the children WorldLogWorld creates.
        w.entryContent_texts.Add(Text("Text"));
        w.entryContent_texts_alternative.Add(Text("Text"));
        w.entryContent_text_nonColored = Text("NonColored");
        w.entryContent_text_nonColored_alternative = Text("NonColored");
        // The text delay, movement delay, movement duration and scramble duration are all set to
        // 0.1 s in one chained assignment.
        w.entryContent_text_delay = w.entryContent_textMovement_delay = w.entryContent_textMovement_duration = w.entryContent_text_scramble_duration = 0.1f;
        w.entryContent_scroll_heightThreshold = -3f;
        return prefab;
    }
}
