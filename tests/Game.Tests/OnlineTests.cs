/*
 * Drives the elites log screen against a simulated online backend. Each test seeds the board by
 * sending score events under temporary player ids, then builds the screen together with its online
 * manager. It then taps keys and advances the host clock while asserting the screen's phase, the
 * log lines, the rendered rows and the stored preferences. RegisterMoonScore walks the sign-in,
 * fetch and name-entry path shared by two tests. The third test switches the backend to failing to
 * reach the failure screen, then recovers with Fire.
 */
using DG.Tweening;
using GameSparks;
using GameSparks.Api.Requests;
using UnityEngine;
using Xunit;

public class OnlineTests : EngineTest
{
    // The elites log screen as the menu spawns it, with the online service's manager, over the
    // scene objects it finds.
    static ElitesLog ElitesLogScene()
    {
        // The scene's leaderboard manager is handed to the spawned online manager through the
        // spawn initializer.
        LeaderboardManager leaderboard = ElitesLogWorld();
        ElitesLog log = Object.Instantiate(ElitesLogPrefab()).GetComponent<ElitesLog>();
        Spawn<GameSparksManager>("GameSparksManager", g => g.leaderboardManager = leaderboard);
        return log;
    }

    static void Submit(string player, string name, long score)
    {
        // Each seeded score is sent under its own player id, and one frame is run so the request
        // is handled. The id then goes back to "player" for the requests the screen makes later.
        Backend.PlayerId = player;
        new LogEventRequest().SetEventKey("SUBMIT_SCORE").SetEventAttribute("SCORE", score).SetEventAttribute("NAME", name).Send(r => { });
        Host.Frame();
        Backend.PlayerId = "player";
    }

    static string[] Rows(ElitesLog log)
    {
        // Each row joins rank, score and name with single spaces. A row with only a rank therefore
        // reads like "2  ", as the empty-board test expects.
        return System.Array.ConvertAll(log.elitesLog_listEntriesaccumulator.GetComponentsInChildren<ElitesLogListEntry>(),
            r => r.rank_textMesh.text + " " + r.score_textMesh.text + " " + r.name_textMesh.text);
    }

    // Sign-in, the board fetched, the pending moon score registered under a typed name.
    static ElitesLog RegisterMoonScore(int boardRows)
    {
        // Player pN gets 1100 - 100 * N. With 10 rows that gives p1 = 1000 down to p10 = 100, so
        // p6 holds 500, equal to the pending moon score.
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
    public void APendingMoonScoreIsRegisteredOnTheElitesLog()
    {
        // Ten seeded rows put one existing score level with the moon score.
        ElitesLog log = RegisterMoonScore(10);
        Assert.Contains("Score Posted Sucessfully...", Host.Logs);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_4, log.phase);
        string[] rows = Rows(log);
        Assert.Equal(10, rows.Length);
        // The moon score of 500 ties P6 and is listed right below it, seventh. The board still
        // shows ten rows.
        Assert.Equal("6 500 P6", rows[5]);
        Assert.Equal("7 500 12", rows[6]);
        // After posting, the pending flag is cleared and the posted score, rank and name are
        // stored in preferences.
        Assert.Equal(new object[] { 0, 500, 7, "12" }, new object[] { PlayerPrefs.GetInt("HasToRegisterMoonScore"), PlayerPrefs.GetInt("ElitesLogScore"), PlayerPrefs.GetInt("ElitesLogRank"), PlayerPrefs.GetString("ElitesLogName") });
        NoExceptions();
    }

    [Fact]
    public void OnAnEmptyBoardTheMoonScoreTakesTheFirstRank()
    {
        // No seeded rows, so the moon score is the only entry on the board.
        ElitesLog log = RegisterMoonScore(0);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_4, log.phase);
        string[] rows = Rows(log);
        Assert.Equal("1 500 12", rows[0]);
        // The second row has a rank but no score or name.
        Assert.Equal("2  ", rows[1]);
        Assert.Equal(1, PlayerPrefs.GetInt("ElitesLogRank"));
        NoExceptions();
    }

    [Fact]
    public void AFailedRequestShowsTheFailureScreenAndFireRetries()
    {
        Submit("p1", "ACE", 900);
        ElitesLog log = ElitesLogScene();
        Host.Run(0.1f);
        // From here every backend request fails until the flag is reset. The tap and the manager
        // toggle then land on Screen_3 with the authentication error logged.
        Backend.Fails = true;
        Tap(KeyCode.Z);
        Host.Run(0.2f);
        GameObject sparks = GameObject.Find("GameSparksManager");
        sparks.SetActive(false);
        sparks.SetActive(true);
        Host.Run(0.4f);
        Assert.Equal(ElitesLog.ElitesLog_Phase.Screen_3, log.phase);
        Assert.Contains("Error Authenticating Device...", Host.Logs);

        // Fire on the failure screen returns to Screen_2 at once, before any frame runs.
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
