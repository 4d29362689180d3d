/*
 * Keeps the game's scores in PlayerPrefs and mirrors each one in a field: the best score, the
 * final-boss (moon) score with a flag marking it as still awaiting online submission, and the
 * player's recorded elites-log entry. Start loads all of them and writes the high score into its
 * TextMesh. The persistent score is held only in a field and is never saved. Every moon score
 * write raises the pending flag, and LeaderboardManager clears it once a submission is confirmed.
 */
using UnityEngine;

public class GlobalHighScoreManager : MonoBehaviour {
    [Header("High Score Text Object")]
    public GameObject highScore_textGO;
    public TextMesh highScore_textMesh;
    public long highScore;

    [Space(10.0f)]
    public int score_atFinalBossDestruction = 150;
    [InspectorButton("SimulateFinalBossDestruction", ButtonWidth = 210)]
    public bool simulateFinalBossDestruction;
    private int moonScore;
    private bool hasToRegisterMoonScore;
    private bool got_moonScore_fromPlayerPrefs;

    public bool isInElitesLog;
    public int elitesLogScore;
    public int elitesLogRank;
    public string elitesLogName;

    // The number we must add back after we are done counting score points and we want our actual points to be registered
    private long persistentScore;

    // METHODS

    public void SimulateFinalBossDestruction () {
        Register_MoonScore(score_atFinalBossDestruction);
    }

    /// <summary>
    /// While an earlier moon score is still pending, a new one replaces it only if it is higher:
    /// pending 150 followed by 120 keeps 150. Once nothing is pending, any score is stored, even a
    /// lower one. Either way the pending flag ends up set.
    /// </summary>
    public void Register_MoonScore (int requested_highScore) {
        if (Get_HasToRegisterMoonScore()) {
            if (requested_highScore > Get_MoonScore()) {
                Set_MoonScore_ToPlayerPrefs(requested_highScore);
            }
        } else {
            Set_MoonScore_ToPlayerPrefs(requested_highScore);
        }
    }

	private void Start () {
        Get_HighScore_FromPlayerPrefs();
        Get_MoonScore_FromPlayerPrefs();
        Get_HasToRegisterMoonScore_FromPlayerPrefs();
        Get_ElitesLogValues_FromPlayerPrefs();
    }

    public void Get_HighScore_FromPlayerPrefs () {
        // A missing key gives 0 on first run, and the display text is refreshed from the loaded
        // value.
        highScore = PlayerPrefs.GetInt("HighScore", 0);
        highScore_textMesh.text = highScore.ToString();
    }

    public void SetHighScoreToPlayerPrefs(long requestedHighScore) {
        highScore = requestedHighScore;

        // PlayerPrefs stores ints, so the long is narrowed to int when it is saved.
        PlayerPrefs.SetInt("HighScore", (int)highScore);
    }

    public void SetPersistentScore (long requestedPersistentScore) {
        persistentScore = requestedPersistentScore;
    }

    public long GetPersistentScore () {
        return persistentScore;
    }

    // Now the Moon Score
    public void Set_MoonScore_ToPlayerPrefs (int requested_moonScore) {
        moonScore = requested_moonScore;
        PlayerPrefs.SetInt("MoonScore", requested_moonScore);

        // We Set that we HAVE to register the score
        Set_HasToRegisterMoonScore_ToPlayerPrefs(true);
    }

    private int Get_MoonScore_FromPlayerPrefs () {
        // Marks the cache as loaded, so Get_MoonScore reads the field from then on; a missing key
        // gives 0.
        got_moonScore_fromPlayerPrefs = true;
        // We return the score for later use
        return (moonScore = PlayerPrefs.GetInt("MoonScore"));
    }

    public int Get_MoonScore () {
        if (got_moonScore_fromPlayerPrefs) {
            return moonScore;
        } else {
            return Get_MoonScore_FromPlayerPrefs();
        }
    }

    private void Get_HasToRegisterMoonScore_FromPlayerPrefs () {
        // The flag is stored as 0 or 1. Any nonzero int reads as true, and a missing key reads as
        // false.
        hasToRegisterMoonScore = System.Convert.ToBoolean(PlayerPrefs.GetInt("HasToRegisterMoonScore"));
    }

    public  bool Get_HasToRegisterMoonScore () {
        return hasToRegisterMoonScore;
    }

    public void Set_HasToRegisterMoonScore_ToPlayerPrefs (bool requested_hasToRegisterMoonScore) {
        hasToRegisterMoonScore = requested_hasToRegisterMoonScore;

        PlayerPrefs.SetInt("HasToRegisterMoonScore", System.Convert.ToInt32(requested_hasToRegisterMoonScore));
    }

    public void Get_ElitesLogValues_FromPlayerPrefs () {
        isInElitesLog = System.Convert.ToBoolean(PlayerPrefs.GetInt("IsInElitesLog"));
        elitesLogScore = PlayerPrefs.GetInt("ElitesLogScore");
        elitesLogRank = PlayerPrefs.GetInt("ElitesLogRank");
        elitesLogName = PlayerPrefs.GetString("ElitesLogName");
    }

    public void Set_ElitesLogValues_ToPlayerPrefs (bool requested_isInElitesLog, int requested_elitesLogScore, int requested_elitesLogRank, string requested_elitesLogName) {
        // Only a strictly higher score replaces the saved entry, so rank and name stay as they are
        // for an equal or lower score. For example, with 200 saved, a new 200 is ignored.
        if (requested_elitesLogScore > elitesLogScore) {
            // We set Global LB values
            isInElitesLog = requested_isInElitesLog;
            PlayerPrefs.SetInt("IsInElitesLog", System.Convert.ToInt32(isInElitesLog));

            elitesLogScore = requested_elitesLogScore;
            PlayerPrefs.SetInt("ElitesLogScore", elitesLogScore);

            elitesLogRank = requested_elitesLogRank;
            PlayerPrefs.SetInt("ElitesLogRank", elitesLogRank);

            elitesLogName = requested_elitesLogName;
            PlayerPrefs.SetString("ElitesLogName", requested_elitesLogName);
        }
    }
}
