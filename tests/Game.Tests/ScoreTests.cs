/*
 * Exercises score emission and bookkeeping against a loaded level. Enemy emitters are placed in
 * the scene, and their score-point objects are counted under the scene's accumulator. Points are
 * then left to reach the ship and add to its score and high score, and the high score, moon score
 * and elites log rules are checked through PlayerPrefs. Every assertion depends on how much
 * simulated time Host.Frame and Host.Run have advanced since the previous one.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScoreTests : EngineTest
{
    // The score emitter of an enemy of the example's level, placed in the scene.
    static ScorePointsEmitter Emitter(int scorePoints, Vector3 position)
    {
        GameObject enemy = Object.Instantiate(Level.EnemyPrefab(), position, Quaternion.identity);
        // Zeroed so the enemy stays where it was placed while the test runs time forward.
        enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        ScorePointsEmitter emitter = enemy.GetComponentInChildren<ScorePointsEmitter>();
        emitter.scorePoints = scorePoints;
        // Set so that PlayCount("x2") counts the sound played when this emitter emits at x2.
        emitter.multiplier_x2_emitSound = "x2";
        return emitter;
    }

    /// <summary>
    /// The score-point objects alive under the accumulator at the moment of the call; their count
    /// is what the tests check.
    /// </summary>
    static ScorePointController[] Points() { return GameObject.Find("ScorePointsAccumulator").GetComponentsInChildren<ScorePointController>(); }

    [Fact]
    public void TheMultiplierFallsAndEmittedPointsCarryIt()
    {
        Audio();
        LoadLevel().transform.position = new Vector3(0f, -100f, 0f);
        ScorePointsEmitter emitter = Emitter(50, new Vector3(0f, 3f, 0f));
        ScorePointsEmitter locked = Emitter(5, new Vector3(3f, 3f, 0f));
        ScorePointsEmitter delayed = Emitter(4, new Vector3(-3f, 3f, 0f));
        delayed.emitsTimeSpan = 2f;
        // One frame lets the emitters start, and they begin at x3, as the next assert checks.
        Host.Frame();
        // Called after that first frame, this keeps the emitter at x3 for the whole test, as the
        // last assert shows.
        locked.PreventSwitchingToNextMultiplier();
        Assert.Equal(3, emitter.GetMultiplier());
        // Two seconds later the unlocked emitters have fallen to x2. The x3 circle is then faded
        // out and the x2 circle is at full scale.
        Host.Run(2f);
        Assert.Equal(2, emitter.GetMultiplier());
        Assert.Equal(0f, emitter.multiplierCircle_x3.color.a, 2);
        Assert.Equal(1f, emitter.multiplierCircle_x2.transform.localScale.x, 2);

        // Fifty points over a limit of twenty: twenty objects worth 2.5 each, at x2.
        emitter.EmitScore();
        Assert.Equal(20, Points().Length);
        Assert.All(Points(), p => Assert.Equal(new[] { 2f, 2.5f }, new[] { p.GetMultiplier(), p.GetEquivalence() }));
        // The label shows the emitted worth times the multiplier: 50 × 2 = 100.
        Assert.Equal("100", emitter.multiplierCircle_x2_textMesh.text);
        Assert.True(emitter.multiplierCircle_x2_textMesh.gameObject.activeSelf);
        Assert.Equal(1, PlayCount("x2"));
        // Once it has emitted, the emitter is moved under this accumulator, and a second call adds
        // no points.
        Assert.Equal(GameObject.Find("DestroyedScoreEmittersAccumulator").transform, emitter.transform.parent);
        emitter.EmitScore();
        Assert.Equal(20, Points().Length);

        // Delayed emits spread over their span, at the multiplier of the moment of emission.
        delayed.EmitScore();
        Host.Run(1.1f);
        // Four points stay under the limit of twenty, so each object is worth 1. At 1.1 s into the
        // 2 s span, two of the four are out.
        Assert.Equal(2, System.Array.FindAll(Points(), p => p.GetEquivalence() == 1f).Length);
        Host.Run(1.4f);
        Assert.Equal(2, delayed.GetMultiplier());
        // By 2.5 s all four exist, each carrying the x2 that held when it was emitted. The earlier
        // twenty are worth 2.5, so they are not counted here.
        Assert.Equal(4, System.Array.FindAll(Points(), p => p.GetMultiplier() == 2 && p.GetEquivalence() == 1f).Length);
        Assert.Equal(3, locked.GetMultiplier());
        NoExceptions();
    }

    [Fact]
    public void PointsHomeOnTheShipAndAddTheirWorthToTheScore()
    {
        Audio();
        // Set before the level loads, so the manager reads 10 in its first frame.
        PlayerPrefs.SetInt("HighScore", 10);
        LoadLevel();
        ScorePointsAccumulator accumulator = GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>();
        HighScoreManager highScore = GameObject.Find("HighScoreManager").GetComponent<HighScoreManager>();
        int badgeShown = 0;
        highScore.onShowHighScoreObject_event.AddListener(() => badgeShown++);
        // Cleared so that the alpha of 1 asserted later shows the badge was really shown.
        highScore.highScoreObject_SP.color = Color.clear;
        // A single red key makes the tween's colour red at any point of its run, so the final text
        // colour can be compared exactly.
        accumulator.scoreText_textColorGradientTween.gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0f) }, new[] { new GradientAlphaKey(1f, 0f) });
        ScorePointsEmitter emitter = Emitter(20, new Vector3(0f, -1f, 0f));
        Host.Frame();
        Assert.Equal(10, highScore.highScore);

        emitter.EmitScore();
        Host.Run(2f);
        Assert.Empty(Points());
        // Twenty points emitted while the multiplier is still x3 give 20 × 3 = 60, which is above
        // the stored 10.
        Assert.Equal(60, accumulator.GetScore());
        Assert.True(accumulator.IsHighScore());
        Assert.Equal(1, badgeShown);
        Assert.Equal(1f, highScore.highScoreObject_SP.color.a);
        // The score text catches up one second after the score itself.
        Host.Run(1f);
        Text text = accumulator.scorePoints_text;
        Assert.Equal("60", text.text);
        Assert.Equal(Color.red, text.color);
        Assert.True(MasterAudio.Played.Exists(p => p.group == "Trigger_2_mod1"));
        NoExceptions();
    }

    [Fact]
    public void ScoresAreKeptInPlayerPrefsByTheirRules()
    {
        PlayerPrefs.SetInt("HighScore", 120);
        PlayerPrefs.SetInt("ElitesLogScore", 200);
        // The text mesh is attached at spawn, and the global manager writes the stored high score
        // into it during its first frame.
        GlobalHighScoreManager global = Spawn<GlobalHighScoreManager>("GlobalHighScoreManager", g => g.highScore_textMesh = g.gameObject.AddComponent<TextMesh>());
        HighScoreManager manager = Spawn<HighScoreManager>("HighScoreManager");
        Host.Frame();
        Assert.Equal("120", global.highScore_textMesh.text);
        Assert.Equal(120, manager.highScore);

        // A high score is saved only once it has been beaten.
        manager.RegisterHighScore(90);
        Assert.Equal(120, PlayerPrefs.GetInt("HighScore"));
        // Flags the high score as beaten; only after this does RegisterHighScore write 150.
        manager.HasBeatenHighScore();
        manager.RegisterHighScore(150);
        Assert.Equal(150, PlayerPrefs.GetInt("HighScore"));

        // A pending moon score is replaced only by a higher one; once registered, by any.
        manager.RegisterMoonScore(150);
        manager.RegisterMoonScore(120);
        // The lower 120 did not replace the pending 150, and the pending flag stays at 1.
        Assert.Equal(new[] { 150, 1 }, new[] { PlayerPrefs.GetInt("MoonScore"), PlayerPrefs.GetInt("HasToRegisterMoonScore") });
        global.Set_HasToRegisterMoonScore_ToPlayerPrefs(false);
        // With the flag cleared, 80 replaces 150 although it is lower, and the flag is set again.
        global.Register_MoonScore(80);
        Assert.Equal(new[] { 80, 1 }, new[] { PlayerPrefs.GetInt("MoonScore"), PlayerPrefs.GetInt("HasToRegisterMoonScore") });

        // The elites log entry changes only for a strictly higher score.
        global.Set_ElitesLogValues_ToPlayerPrefs(true, 200, 3, "EQUAL");
        Assert.Equal("", PlayerPrefs.GetString("ElitesLogName"));
        global.Set_ElitesLogValues_ToPlayerPrefs(true, 250, 2, "ACE");
        Assert.Equal(new object[] { 1, 250, 2, "ACE" }, new object[] { PlayerPrefs.GetInt("IsInElitesLog"), PlayerPrefs.GetInt("ElitesLogScore"), PlayerPrefs.GetInt("ElitesLogRank"), PlayerPrefs.GetString("ElitesLogName") });

        // The persistent score lives in the manager only.
        manager.SetPersistentScore(42);
        Assert.Equal(42, manager.GetPersistentScore());
        // Saved before Host.Reset, so the check shows that the saved high score survives the
        // reset.
        PlayerPrefs.Save();
        Host.Reset();
        Assert.Equal(150, PlayerPrefs.GetInt("HighScore"));
        NoExceptions();
    }
}
