/*
 * Fills one leaderboard row with rank, score and name text; any TextMesh left unassigned is
 * skipped, so a row may show only some of the three values.
 */
using UnityEngine;

public class ElitesLogListEntry : MonoBehaviour {
    public TextMesh rank_textMesh;
    public TextMesh score_textMesh;
    public TextMesh name_textMesh;

    // METHODS

    public void SetEntryValues(string requested_rank_text, string requested_score_text, string requested_name_text) {
        if (rank_textMesh) {
            rank_textMesh.text = requested_rank_text;
        }
        if (score_textMesh) {
            score_textMesh.text = requested_score_text;
        }
        if (name_textMesh) {
            name_textMesh.text = requested_name_text;
        }
    }
}
