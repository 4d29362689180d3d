/*
 * Drives the in-game high-score badge and passes score writes to the GlobalHighScoreManager that
 * Start finds by name. HasBeatenHighScore must be called before RegisterHighScore, or the score is
 * not saved. ShowHighScoreObject tweens the badge's Y position, scale and alpha together. When the
 * move ends, the badge is reparented, and the next Update applies a fixed local position and
 * scale. Without the global manager, saves are skipped and the persistent score reads 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using DG.Tweening;

public class HighScoreManager : MonoBehaviour {
    public long highScore;
    public bool currentScoreIsHighScore;

    [Header("Dependencies")]
    public ScorePointsAccumulator scorePointsAccumulator;
    public SpriteRenderer highScoreObject_SP;
    private GlobalHighScoreManager globalHighScoreManager;

    [Header("Creation Tweens")]
    public float creationTween_destinationYPosition;
    public float creationTween_duration;
    public Ease creationTween_easeType;
    public UnityEvent onShowHighScoreObject_event;

    [Header("Finished Creation")]
    public UnityEvent onHasFinishedCreationTween;
    public RectTransform newHighScoreObject_parent;
    public Vector3 newHighScoreObject_position;
    public Vector3 newHighScoreObject_scale;
    private bool setHighScoreObjectToNewTransform;

    // METHODS

    private void Start () {
        // The manager is looked up by object name; if none exists, highScore keeps its Inspector
        // value.
        GameObject globalHighScoreManager_GO = GameObject.Find("GlobalHighScoreManager");
        if (globalHighScoreManager_GO) {
            globalHighScoreManager = globalHighScoreManager_GO.GetComponent<GlobalHighScoreManager>();
        }
        
        if (globalHighScoreManager) {
            highScore = globalHighScoreManager.highScore;
        }
    }

    void Update () {
	    // The flag set in FinishedCreationTween makes this run once, on the first Update after
	    // reparenting.
	    if (setHighScoreObjectToNewTransform) {
            highScoreObject_SP.transform.localScale = newHighScoreObject_scale;
            highScoreObject_SP.transform.localPosition = newHighScoreObject_position;
            setHighScoreObjectToNewTransform = false;
        }
    }

    public void HasBeatenHighScore () {
        currentScoreIsHighScore = true;
    }

    public void ShowHighScoreObject () {
        // Only the move carries the completion callback. Scale and fade use the same duration and
        // ease, so all three tweens end together.
        highScoreObject_SP.transform.DOLocalMoveY(creationTween_destinationYPosition, creationTween_duration)
                  .SetEase(creationTween_easeType).OnComplete(FinishedCreationTween);
        highScoreObject_SP.transform.DOScale(Vector3.one, creationTween_duration)
                  .SetEase(creationTween_easeType);
        highScoreObject_SP.DOFade(1, creationTween_duration)
                  .SetEase(creationTween_easeType);

        onShowHighScoreObject_event.Invoke();
    }

    private void FinishedCreationTween () {
        // We Set the new transform parent
        onHasFinishedCreationTween.Invoke();
        // SetParent keeps the world position by default, so Update then overwrites the local
        // position and scale.
        highScoreObject_SP.transform.SetParent(newHighScoreObject_parent);
        setHighScoreObjectToNewTransform = true;
    }

    public void RegisterMoonScore (long currentScorePoints) {
        if (globalHighScoreManager) {
            // Narrowed to int to match the int moon score that GlobalHighScoreManager stores.
            globalHighScoreManager.Register_MoonScore((int)currentScorePoints);
        }
    }

    public void RegisterHighScore (long currentScorePoints) {
        if (currentScoreIsHighScore) {
            highScore = currentScorePoints;
            if (globalHighScoreManager) {
                globalHighScoreManager.SetHighScoreToPlayerPrefs(highScore);
            }
        }
    }

    public long GetPersistentScore () {
        if (globalHighScoreManager) {
            return globalHighScoreManager.GetPersistentScore();
        }
        return 0;
    }

    public void SetPersistentScore (long requested_persistentScore) {
        if (globalHighScoreManager) {
            globalHighScoreManager.SetPersistentScore(requested_persistentScore);
        }
    }
}
