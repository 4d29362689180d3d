using DG.Tweening;
using GameSparks;
using GameSparks.Api.Requests;
using UnityEngine;
using Xunit;

public class OnlineTests : EngineTest
{
    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static GameObject PrefabWithChildren(string name, params string[] children)
    {
        GameObject prefab = Host.Prefab(name);
        foreach (string child in children) Go(child, prefab.transform);
        return prefab;
    }

    static GameObject ListEntry(string name)
    {
        GameObject entry = Host.Prefab(name);
        ElitesLogListEntry values = entry.AddComponent<ElitesLogListEntry>();
        values.rank_textMesh = Go("Rank", entry.transform).AddComponent<TextMesh>();
        values.score_textMesh = Go("Score", entry.transform).AddComponent<TextMesh>();
        values.name_textMesh = Go("Name", entry.transform).AddComponent<TextMesh>();
        entry.AddComponent<DelayedEvent>().onStart = false;
        return entry;
    }

    // The elites log screens, the leaderboard manager under the global high score manager, and
    // the online service's manager, as the menu scene holds them.
    static ElitesLog ElitesLogScene()
    {
        Camera camera = Spawn<Camera>("Main Camera", c => c.tag = "MainCamera");
        CameraEffectsTriggerer effects = camera.gameObject.AddComponent<CameraEffectsTriggerer>();
        effects.glitchComponent = camera.gameObject.AddComponent<Colorful.Glitch>();
        GlobalHighScoreManager global = Spawn<GlobalHighScoreManager>("GlobalHighScoreManager", g => g.highScore_textMesh = g.gameObject.AddComponent<TextMesh>());
        LeaderboardManager leaderboard = Spawn<LeaderboardManager>("Leaderboard_Manager", l => l.globalHighScoreManager = global, global.transform);
        leaderboard.gameObject.SetActive(false);
        Spawn<GameSparksManager>("GameSparksManager", g => g.leaderboardManager = leaderboard);
        return Spawn<ElitesLog>("ElitesLog", e =>
        {
            Transform t = e.transform;
            e.shaker = e.gameObject.AddComponent<Shaker>();
            e.screen1_GO = Go("Screen1", t);
            e.screen1_pressZ_idle = Go("Idle", e.screen1_GO.transform);
            e.screen1_pressZ_hover = Go("Hover", e.screen1_GO.transform, false);
            e.screen1_pressZ_press = Go("Press", e.screen1_GO.transform, false);
            e.screen1_pressZ_elitesLogText = Go("Text", e.screen1_GO.transform).AddComponent<DOTweenAnimation>();
            e.screen1_pressZ_elitesLogText.id = "Disappear";
            e.screen1_pressZ_elitesLogText.autoPlay = false;
            e.screen2_prefab = Host.Prefab("Loading");
            e.screen2_accumulator = Go("Screen2", t);
            e.screen3_prefab = PrefabWithChildren("Failure", "Idle", "Hover", "Press");
            e.screen3_pressZ_idle_name = "Idle"; e.screen3_pressZ_hover_name = "Hover"; e.screen3_pressZ_press_name = "Press";
            e.screen3_accumulator = Go("Screen3", t);
            e.screen35_GO = Go("Screen35", t, false);
            Transform s = e.screen35_GO.transform;
            e.screen35_rank = Go("Rank", s).AddComponent<TextMesh>();
            e.screen35_score = Go("Score", s).AddComponent<TextMesh>();
            e.screen35_name = Go("Name", s).AddComponent<TextMesh>();
            e.screen35_nonPressZVersion_accumulator = Go("Question", s);
            e.screen35_pressZVersion_accumulator = Go("PressZVersion", s, false);
            e.screen35_registrationQuestion_GO = e.screen35_nonPressZVersion_accumulator;
            e.screen35_registrationChoice_yesON = Go("YesOn", s);
            e.screen35_registrationChoice_yesOFF = Go("YesOff", s, false);
            e.screen35_registrationChoice_yesPress = Go("YesPress", s, false);
            e.screen35_registrationChoice_noON = Go("NoOn", s, false);
            e.screen35_registrationChoice_noOFF = Go("NoOff", s);
            e.screen35_registrationChoice_noPress = Go("NoPress", s, false);
            e.screen35_registrationInput_GO = Go("Input", s, false);
            Transform input = e.screen35_registrationInput_GO.transform;
            e.screen35_registrationCharacters_accumulator = Go("Characters", input);
            e.screen35_characterLimit = 3;
            e.screen35_registrationCharacter_prefab = Host.Prefab("Character");
            e.screen35_registrationCharacter_prefab.AddComponent<TextMesh>().text = "_";
            e.screen35_registrationCharacterCursor = Go("Cursor", input);
            e.screen35_registrationCharacter_OK_idle = Go("OkIdle", input);
            e.screen35_registrationCharacter_OK_hover = Go("OkHover", input, false);
            e.screen35_registrationCharacter_OK_press = Go("OkPress", input, false);
            e.screen35_registrationCharacter_OK_loading_button = Go("Loading", input, false);
            e.screen35_registrationCharacter_OK_loading_squares = Go("LoadingSquares", input, false);
            e.screen35_registrationCharacter_OK_error_accumulator = Go("Errors", input);
            e.screen35_registrationCharacter_OK_error_prefab = Host.Prefab("Error");
            e.screen35_registrationCharacter_OK_success_accumulator = Go("Successes", input);
            e.screen35_registrationCharacter_OK_success_prefab = Host.Prefab("Success");
            e.screen4_GO = Go("Screen4", t, false);
            e.elitesLog_listEntry_prefab = ListEntry("Row");
            e.elitesLog_listEntry_last_prefab = ListEntry("LastRow");
            e.elitesLog_listEntry_empty_prefab = ListEntry("EmptyRow");
            e.elitesLog_listEntry_last_empty_prefab = ListEntry("LastEmptyRow");
            e.elitesLog_listEntriesaccumulator = Go("Rows", e.screen4_GO.transform);
            e.elitesLog_noOneHasReachedTheMoonYet = Go("NoOneYet", e.screen4_GO.transform, false);
            e.showElitesLogScreen_decorationDelay = e.showFailureScreen_decorationDelay = e.screen35_showElitesLogScreen_delay = 0.2f;
        });
    }

    static void Tap(KeyCode key)
    {
        Host.Press(key);
        Host.Frame();
        Host.Release(key);
        Host.Frame();
    }

    static void Submit(string player, string name, long score)
    {
        Backend.PlayerId = player;
        new LogEventRequest().SetEventKey("SUBMIT_SCORE").SetEventAttribute("SCORE", score).SetEventAttribute("NAME", name).Send(r => { });
        Host.Frame();
        Backend.PlayerId = "player";
    }

    static string[] Rows(ElitesLog log)
    {
        return System.Array.ConvertAll(log.elitesLog_listEntriesaccumulator.GetComponentsInChildren<ElitesLogListEntry>(),
            r => r.rank_textMesh.text + " " + r.score_textMesh.text + " " + r.name_textMesh.text);
    }

    // Sign-in, the board fetched, the pending moon score registered under a typed name.
    static ElitesLog RegisterMoonScore(int boardRows)
    {
        for (int i = 1; i <= boardRows; i++) Submit("p" + i, "P" + i, 1100 - 100 * i);
        PlayerPrefs.SetInt("MoonScore", 500);
        PlayerPrefs.SetInt("HasToRegisterMoonScore", 1);
        ElitesLog log = ElitesLogScene();
        Host.Run(0.1f);
        Assert.Contains("Device Authenticated...", Host.Logs);

        Tap(KeyCode.Z);
        Host.Run(0.2f);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_2, log.phase);
        GameObject sparks = GameObject.Find("GameSparksManager");
        sparks.SetActive(false);
        sparks.SetActive(true);
        Host.Run(0.1f);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_35, log.phase);

        // Yes; then the name "12": Up twice, Right, Up three times, Right twice to OK, Fire.
        Tap(KeyCode.Z);
        Tap(KeyCode.UpArrow); Tap(KeyCode.UpArrow); Tap(KeyCode.RightArrow);
        Tap(KeyCode.UpArrow); Tap(KeyCode.UpArrow); Tap(KeyCode.UpArrow); Tap(KeyCode.RightArrow); Tap(KeyCode.RightArrow);
        Tap(KeyCode.Z);
        Host.Run(0.5f);
        return log;
    }

    [Fact]
    public void O1_APendingMoonScoreIsRegisteredOnTheElitesLog()
    {
        ElitesLog log = RegisterMoonScore(10);
        Assert.Contains("Score Posted Sucessfully...", Host.Logs);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_4, log.phase);
        string[] rows = Rows(log);
        Assert.Equal(10, rows.Length);
        Assert.Equal("6 500 P6", rows[5]);
        Assert.Equal("7 500 12", rows[6]);
        Assert.Equal(new object[] { 0, 500, 7, "12" }, new object[] { PlayerPrefs.GetInt("HasToRegisterMoonScore"), PlayerPrefs.GetInt("ElitesLogScore"), PlayerPrefs.GetInt("ElitesLogRank"), PlayerPrefs.GetString("ElitesLogName") });
        NoExceptions();
    }

    [Fact]
    public void O1_OnAnEmptyBoardTheMoonScoreTakesTheFirstRank()
    {
        ElitesLog log = RegisterMoonScore(0);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_4, log.phase);
        string[] rows = Rows(log);
        Assert.Equal("1 500 12", rows[0]);
        Assert.Equal("2  ", rows[1]);
        Assert.Equal(1, PlayerPrefs.GetInt("ElitesLogRank"));
        NoExceptions();
    }

    [Fact]
    public void O1_AFailedRequestShowsTheFailureScreenAndFireRetries()
    {
        Submit("p1", "ACE", 900);
        ElitesLog log = ElitesLogScene();
        Host.Run(0.1f);
        Backend.Fails = true;
        Tap(KeyCode.Z);
        Host.Run(0.2f);
        GameObject sparks = GameObject.Find("GameSparksManager");
        sparks.SetActive(false);
        sparks.SetActive(true);
        Host.Run(0.4f);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_3, log.phase);
        Assert.Contains("Error Authenticating Device...", Host.Logs);

        Backend.Fails = false;
        Tap(KeyCode.Z);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_2, log.phase);
        sparks.SetActive(false);
        sparks.SetActive(true);
        Host.Run(0.4f);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_4, log.phase);
        Assert.Equal("1 900 ACE", Rows(log)[0]);
        NoExceptions();
    }
}
