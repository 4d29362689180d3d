/*
 * Fetches the top rows of the GameSparks HIGHSCORE_LEADERBOARD. Depending on the elites log phase,
 * it then either decides whether the player may enter a name or checks that a submitted score
 * reached the board. Register_HighScore fetches the board, posts SUBMIT_SCORE with the pending
 * moon score and name, and fetches again on success. In Screen_35 that second fetch confirms the
 * placement. OnEnable must run first so that the score and the pending flag come from
 * GlobalHighScoreManager.
 */
using System.Collections.Generic;
using UnityEngine;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Linq;

public class LeaderboardManager : MonoBehaviour {
    [HideInInspector]
    public ElitesLog elitesLog;
    public GlobalHighScoreManager globalHighScoreManager;
    private bool hasToRegisterMoonScore;

    public int highScoreEntries_limit = 10;

    [System.Serializable]
    public class HighScoreEntry {
        public string userName;
        public int rank;
        public int score;
    }

    public HighScoreEntry requested_highscoreEntry;
    public List<HighScoreEntry> highscore_entries = new List<HighScoreEntry>();

    // METHODS

    public void OnEnable () {
        // These values are read only on enable, so later changes to the stored moon score are not
        // seen until the object is enabled again.
        hasToRegisterMoonScore = globalHighScoreManager.Get_HasToRegisterMoonScore();
        requested_highscoreEntry.score = globalHighScoreManager.Get_MoonScore();
    }

    // Registration
    public void Register_HighScore () {
        UpdateHighScoreEntriesList_withRegistration(registerRequestedHighScore: true);
    }

    // Update List
    public void UpdateHighScoreEntriesList () {
        UpdateHighScoreEntriesList_withRegistration();
    }

    // Main method, will respond after authenticating
    private void UpdateHighScoreEntriesList_withRegistration (bool registerRequestedHighScore = false) {
        // ALWAYS start with a clear list
        highscore_entries.Clear();

        // The entry count caps the reply at highScoreEntries_limit rows, and the eligibility check
        // below relies on that cap. The list was cleared before sending, so it stays empty until
        // the reply arrives.
        new LeaderboardDataRequest().SetLeaderboardShortCode("HIGHSCORE_LEADERBOARD").SetEntryCount(highScoreEntries_limit)
            .Send((LeaderboardDataResponse response) => {

            if (!response.HasErrors) {
                // Filling High Score Entries List
                int index = 0;
                foreach (var entry in response.Data) {
                    highscore_entries.Add(new HighScoreEntry());
                    highscore_entries[index].rank = (int)entry.Rank.Value;
                    highscore_entries[index].userName = entry.JSONData["NAME"].ToString();
                    highscore_entries[index].score = (int)entry.GetNumberValue("SCORE").Value;
                    index++;
                }

                if (registerRequestedHighScore) {
                    // Now we push to Elites Log
                    new LogEventRequest().SetEventKey("SUBMIT_SCORE")
                        .SetEventAttribute("SCORE", requested_highscoreEntry.score).SetEventAttribute("NAME", requested_highscoreEntry.userName)
                        .Send((LogEventResponse registration_response) => {

                        if (!registration_response.HasErrors) {
                            Debug.Log("Score Posted Sucessfully...");

                            // A fetch without registration reaches the Screen_35 branch below when
                            // the log is in that phase, which confirms the placement.
                            UpdateHighScoreEntriesList_withRegistration();
                        } else {
                            elitesLog.Screen35_StopOKLoading(isSuccess: false);

                            Debug.Log("Error Posting Score...");
                        }
                    });
                } else {
                    if (elitesLog.phase != ElitesLog.ElitesLog_Phase.Screen_35) {
                        bool showRegistrationScreen = false;
                        // A board with fewer rows than the limit always has room. A full board
                        // admits the player only by beating the last row: with a limit of 10 and a
                        // tenth score of 500, a score of 501 qualifies and 500 does not.
                        if (highscore_entries.Count < highScoreEntries_limit) {
                            showRegistrationScreen = true;
                        } else {
                            // Condition for score push
                            if (requested_highscoreEntry.score > highscore_entries[highScoreEntries_limit - 1].score) {
                                showRegistrationScreen = true;
                            }
                        }

                        if (showRegistrationScreen && hasToRegisterMoonScore) {
                            // Takes the rank of the first row the player beats. Until such a row
                            // is found on a board that is not full, rank is set to the last rank
                            // plus one. For scores 900, 700 and 400 at ranks 1 to 3, a player with
                            // 500 gets 4 and then 3. On an empty board the loop does not run, and
                            // the rank is the first.
                            requested_highscoreEntry.rank = highscore_entries.Count + 1;
                            for (int i = 0; i < highscore_entries.Count; i++) {
                                bool search_high_rank = false;
                                if (requested_highscoreEntry.score > highscore_entries[i].score) {
                                    search_high_rank = true;
                                    requested_highscoreEntry.rank = highscore_entries[i].rank;
                                    break;
                                }

                                // If we didn't find a better rank it means the score will be last in the list
                                if (!search_high_rank) {
                                    if (highscore_entries.Count < highScoreEntries_limit) {
                                        requested_highscoreEntry.rank = highscore_entries[highscore_entries.Count - 1].rank + 1;
                                    }
                                }
                            }

                            // Already Ranked to Write The Name ON
                            elitesLog.ShowRegistrationScreen(false);
                        } else if (globalHighScoreManager.isInElitesLog) {
                            // A player who cannot add a new entry but is already recorded in the
                            // elites log gets the registration screen with true.
                            elitesLog.ShowRegistrationScreen(true);
                        } else if (elitesLog.phase != ElitesLog.ElitesLog_Phase.Screen_35) {
                            elitesLog.ShowElitesLogScreen();
                        }
                    } else {
                        // Screen 35
                        elitesLog.Screen35_StopOKLoading(isSuccess: true);

                        // The placement counts only if the row at the expected rank holds exactly
                        // the submitted score; for rank 3 that is highscore_entries[2]. If the
                        // board is shorter than that rank, or the scores differ, nothing is saved
                        // and the moon score stays pending.
                        bool has_elites_score_registry_ocurred = true;
                        if (highscore_entries.Count < requested_highscoreEntry.rank) {
                            has_elites_score_registry_ocurred = false;
                        } else {
                            if (highscore_entries[requested_highscoreEntry.rank - 1].score != requested_highscoreEntry.score) {
                                has_elites_score_registry_ocurred = false;
                            }
                        }

                        if (has_elites_score_registry_ocurred) {
                            // The pending flag is cleared first. The entry is then saved only if
                            // its score beats the elites score already recorded.
                            globalHighScoreManager.Set_HasToRegisterMoonScore_ToPlayerPrefs(false);
                            globalHighScoreManager.Set_ElitesLogValues_ToPlayerPrefs(true, requested_highscoreEntry.score, requested_highscoreEntry.rank, requested_highscoreEntry.userName);
                        }
                    }
                }
            } else {
                // A failed fetch shows the failure screen, or in Screen_35 ends the loading state
                // with a failed result.
                if (elitesLog.phase != ElitesLog.ElitesLog_Phase.Screen_35) {
                    elitesLog.ShowFailureScreen();
                } else {
                    elitesLog.Screen35_StopOKLoading(isSuccess: false);
                }

                Debug.Log("Error Retrieving Leaderboard Data...");
            }
        });
    }

    public void ShowFailureScreen_ElitesLog () {
        // In Screen_35, a sign-in failure leaves the current screen unchanged.
        if (elitesLog.phase != ElitesLog.ElitesLog_Phase.Screen_35) {
            elitesLog.ShowFailureScreen();
        }
    }
}
