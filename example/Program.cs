// The start: plays the engine's part. It loads one level of the game, built in code as its scene
// would be (Level.cs), and runs it for the seconds given as the first argument with scripted
// input: the ship moves left and right under the enemies and keeps pressing Fire. It prints what
// Debug.Log prints and one line a second of game state, and at the end the score and the high
// score kept in PlayerPrefs; then it ends the level and closes the game, which saves PlayerPrefs.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        Console.WriteLine("High score of the last run: " + PlayerPrefs.GetInt("HighScore", 0));

        Level.Register();
        SceneManager.LoadScene(Level.Name);
        GameObject aircraft = GameObject.Find("Aircraft");
        PlayerHealthSystem health = aircraft.GetComponent<PlayerHealthSystem>();
        ScorePointsAccumulator score = GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>();
        Transform enemies = GameObject.Find("EnemySpawner").transform;

        int frames = (int)Math.Round(seconds * 60f);
        for (int frame = 1; frame <= frames; frame++)
        {
            // Toward x = 2.5 for two seconds, then toward x = -2.5; Fire pressed anew every quarter
            // of a second.
            float goal = frame / 120 % 2 == 0 ? 2.5f : -2.5f;
            if (aircraft) Host.SetAxis("Horizontal", Mathf.Abs(goal - aircraft.transform.position.x) < 0.1f ? 0f : Math.Sign(goal - aircraft.transform.position.x));
            if (frame % 15 == 1) Host.Press(KeyCode.Z);
            if (frame % 15 == 8) Host.Release(KeyCode.Z);
            Host.Frame();
            if (frame % 60 == 0)
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0}s ship {1} health {2} score {3} enemies {4}",
                    frame / 60, aircraft ? aircraft.transform.position.ToString() : "destroyed", aircraft ? health.health : 0, score.GetScore(), enemies.childCount));
            if (Host.QuitRequested) break;
        }

        // The level ends: the ship flies out and the scores are registered.
        if (aircraft) GameObject.Find("LevelDelimiters").GetComponent<LevelStartEndTriggerer>().EndLevel();
        Console.WriteLine("Score: " + score.GetScore() + ", high score saved: " + PlayerPrefs.GetInt("HighScore", 0));
        Host.Run(1f);
        Host.Quit();
        return 0;
    }
}
