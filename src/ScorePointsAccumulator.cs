/*
 * Keeps the run's score and drives its on-screen feedback; score points add to it through
 * IncrementScore. Each call adds multiplier × equivalence, spawns an effect at the player, plays a
 * sound, keeps the point's trail alive, destroys the point, and animates the score text. The text
 * moves through a Disappeared → Appearing → Appeared → Disappearing cycle, where Invoke timers
 * advance the state and each new score pulls the text back toward Appearing. A separate overlay
 * flashes a per-multiplier colour. ShowFinalScore registers the high score and, when a LevelLoader
 * exists, writes the score captured at Start back to persistent storage.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScorePointsAccumulator : MonoBehaviour
{
    /// <summary>
    /// Indexed by multiplier - 1, so multiplier 1 uses element 0.
    /// </summary>
    public List<GameObject> scoreEarned_effectPrefabs = new List<GameObject>();

    [Header("Dependencies")]
    public GameObject player;
    public GameObject scorePointsEffectsAccumulator;
    public TemporaryObjectsCreator temporaryObjectsCreator;
    public GameObject vanishingScorePointsTrails_accumulator;
    LevelLoader levelLoader;

    [Header("Equivalence Settings")]
    public int scorePointsToSpawn_limit = 150;

    [Header("Text Settings")]
    public Text scorePoints_text;
    public GameObject scorePoints_textMover;

    public float textDisappearDelay = 1f;
    public enum ScoreTextTweenState { Disappeared, Appearing, Appeared, Disappearing }
    /// <summary>
    /// Starts at Disappeared, the enum's first value, so the first score runs the appear tweens.
    /// </summary>
    ScoreTextTweenState scoreTextTweenState;

    [Header("Text Appear Tween")]
    public float textAppearScaleTween_Ydestination;
    public Vector2 textAppearMovementTween_destination;
    public Color textAppearColorTween_destination;
    public float textAppearTween_duration;
    public Ease textAppearTween_easeType;

    [Header("Text Disappear Tween")]
    public float textDisappearScaleTween_Ydestination;
    public Vector2 textDisappearMovementTween_destination;
    public Color textDisappearColorTween_destination;
    public float textDisappearTween_duration;
    public Ease textDisappearTween_easeType;

    Tweener textChanged_scaleTween;
    Tweener textChanged_movementTween;
    Tweener textChanged_colorTween;

    [Header("Text Outline Color Gradient Tween")]
    public List<TextOutlineColorGradientTween> scoreTextOutlineColorGradientTween = new List<TextOutlineColorGradientTween>();

    [Header("Text Changed Horizontal Scale Tween")]
    public float textChangedHorizontalScaleTween_Xdestination;
    public float textChangedHorizontalScaleTween_duration;
    public Ease textChangeHorizontalScaleTweend_easeType;
    Tweener textChangedHorizontalScale_tween;

    [Header("Text Changed Scrambling Tween")]
    public float textChangedScrambleTween_duration;
    public Ease textChangedScrambleTween_easeType;
    public string textChangedScrambleTween_scrambleText;
    Tweener textChangedScramble_tween;

    [Header("Text Changed Shake")]
    public Shaker textShaker;
    public float textChanged_shakeTime = 0.05f;
    public float textChanged_shakeIntensity_min = 0.05f;
    public float textChanged_shakeIntensity_max = 0.2f;
    /// <summary>
    /// The accumulated count at which the per-score shake reaches textChanged_shakeIntensity_max.
    /// </summary>
    public long textChanged_accumulatedScoreAtMaxIntensity = 10;

    [Header("Multiplier Screen Overlay")]
    public SpriteRenderer multiplier_screenOverlay_SP;
    public List<Color> multiplier_screenOverlay_multiplierColors = new List<Color>();
    public float multiplier_screenOverlay_disableDelay = 0.1f;
    [Space(10)]
    public Vector2 multiplier_screenOverlay_backTween_scaleDestination;
    public float multiplier_screenOverlay_backTween_duration;
    public Ease multiplier_screenOverlay_backTween_easeType;
    public Tweener multiplier_screenOverlay_backScaleTweener;
    public Tweener multiplier_screenOverlay_backFadeTweener;

    [Header("High Score")]
    public HighScoreManager highScoreManager;
    public TextColorGradientTween scoreText_textColorGradientTween;

    [Header("Show Final Score Settings")]
    public float showFinalScore_delay = 1f;
    public float showFinalScoreTween_duration;
    public Ease showFinalScoreScaleTween_easeType;
    [Space(10)]
    public Outline scoreTextOutline;
    public TextOutlineColorGradientTween textOutlineColorTween_finalScore;
    public TextOutlineColorGradientTween textOutlineColorTween_finalScore_highScore;
    [Space(10)]
    public Vector2 showFinalScoreScaleTween_initialPosition;
    public Vector2 showFinalScoreMovementTween_destination;
    public Vector2 showFinalScoreMovementTween_noHighScore_destination;
    public Vector2 showFinalScoreScaleTween_initialScale;
    [Space(10)]
    public Vector2 showFinalScoreMovementTween_highScoreDestination;
    [Space(10)]
    public int showFinalScore_textFontSize = 39;
    [Space(10)]
    public float showFinalScore_shakeIntensity;

    /// <summary>
    /// Float running total, so fractional equivalences add up here while the displayed value is
    /// rounded into scorePoints_int.
    /// </summary>
    public float scorePoints;
    int scorePoints_int;
    /// <summary>
    /// Counts IncrementScore calls since the text last finished disappearing; it feeds the shake
    /// intensity.
    /// </summary>
    long accumulatedScorePoints;

    /// <summary>
    /// Score at the end of Start, including any persistent score loaded there;
    /// SetPersistentScore_ToInitial writes it back.
    /// </summary>
    int initial_scorePoints_int;

    Canvas canvas;

	void Start ()
    {
        // With a HighScoreManager the run starts from the stored persistent score instead of the
        // field's own value.
        if (highScoreManager)
        {
            scorePoints = GetPersistentScore();
        }

        if (scorePoints_text)
        {
            scorePoints_int = Mathf.RoundToInt(scorePoints);
            scorePoints_text.text = scorePoints_int.ToString();

            // Collapses the text to the disappear Y scale, so the first appear tween grows it from
            // that size.
            scorePoints_text.rectTransform.localScale = new Vector3(scorePoints_text.rectTransform.localScale.x, textDisappearScaleTween_Ydestination, scorePoints_text.rectTransform.localScale.z);
        }

        // Taken after the persistent load, so it holds the carried-over score.
        initial_scorePoints_int = scorePoints_int;

        GameObject canvasObj = GameObject.Find("Canvas");
        if (canvasObj)
        {
            canvas = canvasObj.GetComponent<Canvas>();
        }

        GameObject levelLoaderObj = GameObject.Find("LevelLoader");
        if (levelLoaderObj)
        {
            levelLoader = levelLoaderObj.GetComponent<LevelLoader>();
        }
    }

    public void IncrementScore(ScorePointController scorePointController)
    {
        // The canvas may start disabled; the first score turns it on.
        if(canvas && !canvas.enabled)
            canvas.enabled = true;

        // With a null controller these defaults add 1 point and use index 0 for the prefab and
        // outline lists.
        int multiplier = 1;
        float equivalence = 1f;

        if (scorePointController != null)
        {
            multiplier = scorePointController.GetMultiplier();
            equivalence = scorePointController.GetEquivalence();
        }

        // Example: multiplier 3 and equivalence 1.5 add 4.5, so 10 becomes 14.5; Mathf.RoundToInt
        // rounds halves to even and shows 14.
        scorePoints += multiplier * equivalence;
        scorePoints_int = Mathf.RoundToInt(scorePoints);

        accumulatedScorePoints++;

        // Spawning
        GameObject scorePointEffect = temporaryObjectsCreator.Create(scoreEarned_effectPrefabs[multiplier - 1], player.transform.position, player.transform.eulerAngles.z, TemporaryObjectsCreator.DestructionMethod.EternalTime);
        // The effect takes the player's position and z rotation, then is grouped under the effects
        // container.
        scorePointEffect.transform.parent = scorePointsEffectsAccumulator.transform;

        // An empty sound name skips playback.
        if (scorePointController != null && scorePointController.scoreEarned_sound != string.Empty)
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(scorePointController.scoreEarned_sound);

        // Disappearing
        if (scorePointController != null)
        {
            // Hold trail
            Transform scorePointParticleTrail = scorePointController.transform.Find("ScorePointTrail");
            if (scorePointParticleTrail)
            {
                // Reparenting before Destroy keeps the trail from being destroyed with the point;
                // its DestroyAfterTime component is enabled to remove it later.
                scorePointParticleTrail.parent = vanishingScorePointsTrails_accumulator.transform;
                scorePointParticleTrail.GetComponent<DestroyAfterTime>().enabled = true;
            }

            Destroy(scorePointController.gameObject);
        }

        if(scorePoints_text != null)
        {
            scorePoints_text.text = scorePoints_int.ToString();
        }

        // "Shake" the text.
        float shakeIntensity = HelperFunctions.ImageOf(accumulatedScorePoints, new Vector2(0, textChanged_shakeIntensity_min), new Vector2(textChanged_accumulatedScoreAtMaxIntensity, textChanged_shakeIntensity_max), true, textChanged_shakeIntensity_max, true, textChanged_shakeIntensity_min);
        textShaker.ShakeOrder(shakeIntensity, textChanged_shakeTime);

        // Stop scrambling tween and reset it.
        if (scoreTextTweenState != ScoreTextTweenState.Disappeared)
        {
            if (textChangedScramble_tween != null)
            {
                textChangedScramble_tween.ChangeEndValue(scorePoints_int.ToString());
            }
            else
            {
                textChangedScramble_tween = scorePoints_text.DOText(scorePoints_int.ToString(), textChangedScrambleTween_duration, false, ScrambleMode.Custom, textChangedScrambleTween_scrambleText).SetEase(textChangedScrambleTween_easeType).OnComplete(TextChanged_FinishScrambling);
            }
        }

        // Scale the score point text by x axis.
        if (textChangedHorizontalScale_tween != null)
            textChangedHorizontalScale_tween.Kill(true);

        textChangedHorizontalScale_tween = scorePoints_text.rectTransform.DOScaleX(textChangedHorizontalScaleTween_Xdestination, textChangedHorizontalScaleTween_duration).SetEase(textChangeHorizontalScaleTweend_easeType).SetLoops(2, LoopType.Yoyo);
        
        // Gradient outline.
        for (int i = 0; i < scoreTextOutlineColorGradientTween.Count; i++)
        {
            scoreTextOutlineColorGradientTween[i].Stop();
        }

        // Only the outline tween for this multiplier is left running; multiplier must be at least
        // 1 and within the list.
        scoreTextOutlineColorGradientTween[multiplier - 1].Launch();

        // Scale the score point text by y axis.
        if (scoreTextTweenState == ScoreTextTweenState.Disappeared)
        {
            textChanged_scaleTween = scorePoints_text.rectTransform.DOScaleY(textAppearScaleTween_Ydestination, textAppearTween_duration).SetEase(textAppearTween_easeType);
            textChanged_movementTween = scorePoints_textMover.transform.DOMove(new Vector3(textAppearMovementTween_destination.x, textAppearMovementTween_destination.y, scorePoints_textMover.transform.position.z), textAppearTween_duration).SetEase(textAppearTween_easeType);
            textChanged_colorTween = scorePoints_text.DOColor(textAppearColorTween_destination, textAppearTween_duration).SetEase(textAppearTween_easeType);

            scoreTextTweenState = ScoreTextTweenState.Appearing;

            Invoke("TextChanged_FinishAppearing", textAppearTween_duration);
        }

        // Also reached right after the Disappeared branch. Restarting the timer moves the finish
        // to textAppearTween_duration after the latest score, so rapid scoring keeps the text
        // appearing.
        if(scoreTextTweenState == ScoreTextTweenState.Appearing)
        {
            CancelInvoke("TextChanged_FinishAppearing");
            Invoke("TextChanged_FinishAppearing", textAppearTween_duration);
        }

        // Restarts the visible-hold countdown from this score.
        if (scoreTextTweenState == ScoreTextTweenState.Appeared)
        {
            CancelInvoke("TextChanged_Disappear");
            Invoke("TextChanged_Disappear", textDisappearDelay);
        }

        // Kill(false) leaves the disappear tweens where they stopped, so the appear tweens start
        // from the current scale, position and colour.
        if (scoreTextTweenState == ScoreTextTweenState.Disappearing)
        {
            if (textChanged_scaleTween != null)
                textChanged_scaleTween.Kill(false);

            if (textChanged_movementTween != null)
                textChanged_movementTween.Kill(false);

            if (textChanged_colorTween != null)
                textChanged_colorTween.Kill(false);

            textChanged_scaleTween = scorePoints_text.rectTransform.DOScaleY(textAppearScaleTween_Ydestination, textAppearTween_duration).SetEase(textAppearTween_easeType);
            textChanged_movementTween = scorePoints_textMover.transform.DOMove(new Vector3(textAppearMovementTween_destination.x, textAppearMovementTween_destination.y, scorePoints_textMover.transform.position.z), textAppearTween_duration).SetEase(textAppearTween_easeType);
            textChanged_colorTween = scorePoints_text.DOColor(textAppearColorTween_destination, textAppearTween_duration).SetEase(textAppearTween_easeType);

            scoreTextTweenState = ScoreTextTweenState.Appearing;

            // Cancelling is needed because a pending FinishDisappearing would set the state to
            // Disappeared and reset the shake count mid-appear.
            CancelInvoke("TextChanged_FinishDisappearing");
            Invoke("TextChanged_FinishAppearing", textAppearTween_duration);
        }

        // currentScoreIsHighScore limits this to the first time the score passes the stored high
        // score in a run.
        if (highScoreManager && scorePoints_int > highScoreManager.highScore && !highScoreManager.currentScoreIsHighScore)
        {
            // A stored high score of 0 still marks the beat, but skips the high-score object and
            // the colour gradient.
            if(highScoreManager.highScore != 0)
            {
                highScoreManager.HasBeatenHighScore();

                // Show special high-score object.
                highScoreManager.ShowHighScoreObject();

                scoreText_textColorGradientTween.Launch();
            }
            else
            {
                highScoreManager.HasBeatenHighScore();
            }
        }
    }

    /// <summary>
    /// Snaps the mover to the exact appear destination, then starts the visible-hold countdown.
    /// </summary>
    void TextChanged_FinishAppearing()
    {
        scoreTextTweenState = ScoreTextTweenState.Appeared;

        scorePoints_textMover.transform.position = new Vector3(textAppearMovementTween_destination.x, textAppearMovementTween_destination.y, scorePoints_textMover.transform.position.z);

        Invoke("TextChanged_Disappear", textDisappearDelay);
    }

    /// <summary>
    /// Kills the appear tweens so they do not fight the disappear tweens for scale, position and
    /// colour.
    /// </summary>
    void TextChanged_Disappear()
    {
        if (textChanged_scaleTween != null)
            textChanged_scaleTween.Kill(false);

        if (textChanged_movementTween != null)
            textChanged_movementTween.Kill(false);

        if (textChanged_colorTween != null)
            textChanged_colorTween.Kill(false);

        if (scorePoints_text)
        {
            textChanged_scaleTween = scorePoints_text.rectTransform.DOScaleY(textDisappearScaleTween_Ydestination, textDisappearTween_duration).SetEase(textDisappearTween_easeType);
            textChanged_movementTween = scorePoints_textMover.transform.DOMove(new Vector3(textDisappearMovementTween_destination.x, textDisappearMovementTween_destination.y, scorePoints_textMover.transform.position.z), textDisappearTween_duration).SetEase(textDisappearTween_easeType);
            textChanged_colorTween = scorePoints_text.DOColor(textDisappearColorTween_destination, textDisappearTween_duration).SetEase(textDisappearTween_easeType);
        }

        scoreTextTweenState = ScoreTextTweenState.Disappearing;

        Invoke("TextChanged_FinishDisappearing", textDisappearTween_duration);
    }

    /// <summary>
    /// Resetting the count makes the next cycle's first shake start at minimum intensity.
    /// </summary>
    void TextChanged_FinishDisappearing()
    {
        scoreTextTweenState = ScoreTextTweenState.Disappeared;

        accumulatedScorePoints = 0;
    }

    /// <summary>
    /// Clearing the reference makes the next score create a new scramble tween instead of
    /// retargeting a finished one.
    /// </summary>
    void TextChanged_FinishScrambling() { textChangedScramble_tween = null; }

    /// <summary>
    /// Each call resets the hide timer, so repeated calls keep the overlay up until the delay after
    /// the last call. multiplier - 1 indexes the colour list.
    /// </summary>
    public void Enable_MultiplierScreenOverlay(int multiplier)
    {
        if(multiplier_screenOverlay_SP != null)
        {
            multiplier_screenOverlay_SP.gameObject.SetActive(true);

            CancelInvoke("Disappear_MultiplierScreenOverlay");
            Invoke("Disappear_MultiplierScreenOverlay", multiplier_screenOverlay_disableDelay);

            if (multiplier_screenOverlay_backScaleTweener != null)
                multiplier_screenOverlay_backScaleTweener.Kill(false);

            if (multiplier_screenOverlay_backFadeTweener != null)
                multiplier_screenOverlay_backFadeTweener.Kill(false);

            // Undoes the shrink from an interrupted or finished back tween; the assigned colour
            // also replaces the alpha the fade lowered.
            multiplier_screenOverlay_SP.transform.localScale = Vector2.one;
            multiplier_screenOverlay_SP.color = multiplier_screenOverlay_multiplierColors[multiplier - 1];
        }
    }

    void Disappear_MultiplierScreenOverlay()
    {
        if (multiplier_screenOverlay_SP != null)
        {
            // Shrinks and fades together; the scale tween's completion deactivates the overlay.
            multiplier_screenOverlay_backScaleTweener = multiplier_screenOverlay_SP.transform.DOScale(multiplier_screenOverlay_backTween_scaleDestination, multiplier_screenOverlay_backTween_duration).SetEase(multiplier_screenOverlay_backTween_easeType).OnComplete(Disable_MultiplierScreenOverlay);
            multiplier_screenOverlay_backFadeTweener = multiplier_screenOverlay_SP.DOFade(0, multiplier_screenOverlay_backTween_duration).SetEase(multiplier_screenOverlay_backTween_easeType);
        }
    }

    void Disable_MultiplierScreenOverlay()
    {
        if (multiplier_screenOverlay_SP != null)
        {
            multiplier_screenOverlay_SP.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ends the run's score display. The high score is registered before the persistent score is
    /// restored, and the text tweens are killed before the final layout is applied.
    /// </summary>
    public void ShowFinalScore()
    {
        if (canvas && !canvas.enabled)
            canvas.enabled = true;

        for (int i = 0; i < scoreTextOutlineColorGradientTween.Count; i++)
        {
            scoreTextOutlineColorGradientTween[i].Stop();
        }

        // This flag is the same one IsHighScore returns below, so both choices follow one value.
        if (highScoreManager.currentScoreIsHighScore)
        {
            textOutlineColorTween_finalScore_highScore.Launch();
            highScoreManager.highScoreObject_SP.transform.DOLocalMove(showFinalScoreMovementTween_highScoreDestination, textAppearTween_duration).SetEase(textAppearTween_easeType).SetDelay(showFinalScore_delay);
        }
        else
        {
            textOutlineColorTween_finalScore.Launch();
        }

        RegisterHighScore();

        // When a LevelLoader exists, the stored score goes back to what was loaded at Start, so
        // this run's gain does not carry over.
        if(levelLoader != null)
            SetPersistentScore_ToInitial();

        if (textChanged_scaleTween != null)
            textChanged_scaleTween.Kill(false);

        if (textChanged_movementTween != null)
            textChanged_movementTween.Kill(false);

        if (textChanged_colorTween != null)
            textChanged_colorTween.Kill(false);

        // The text is placed at the initial position and scale right away; movement, scale and
        // colour then tween after showFinalScore_delay.
        scorePoints_text.rectTransform.localPosition = showFinalScoreScaleTween_initialPosition;

        if (IsHighScore())
        {
            scorePoints_textMover.transform.DOMove(new Vector3(showFinalScoreMovementTween_destination.x, showFinalScoreMovementTween_destination.y, scorePoints_textMover.transform.position.z), showFinalScoreTween_duration).SetEase(showFinalScoreScaleTween_easeType).SetDelay(showFinalScore_delay);
        }
        else
        {
            scorePoints_textMover.transform.DOMove(new Vector3(showFinalScoreMovementTween_noHighScore_destination.x, showFinalScoreMovementTween_noHighScore_destination.y, scorePoints_textMover.transform.position.z), showFinalScoreTween_duration).SetEase(showFinalScoreScaleTween_easeType).SetDelay(showFinalScore_delay);
        }

        scorePoints_text.rectTransform.localScale = showFinalScoreScaleTween_initialScale;
        scorePoints_text.rectTransform.DOScale(Vector3.one, showFinalScoreTween_duration).SetEase(showFinalScoreScaleTween_easeType).SetDelay(showFinalScore_delay);
        scorePoints_text.DOColor(textAppearColorTween_destination, showFinalScoreTween_duration).SetEase(showFinalScoreScaleTween_easeType).SetDelay(showFinalScore_delay);

        scorePoints_text.fontSize = showFinalScore_textFontSize;

        // Setting the flag before ShakeOrder keeps the final-score shake running.
        textShaker.shakeInfinitely = true;
        textShaker.ShakeOrder(showFinalScore_shakeIntensity, 1);
    }

    public void RegisterMoonScore()
    {
        highScoreManager.RegisterMoonScore(scorePoints_int);
    }

    public void RegisterHighScore()
    {
        highScoreManager.RegisterHighScore(scorePoints_int);
    }

    /// <summary>
    /// Returns a long that Start stores into the float scorePoints.
    /// </summary>
    public long GetPersistentScore()
    {
        return highScoreManager.GetPersistentScore();
    }

    /// <summary>
    /// resetToZero stores 0 instead of the current rounded score.
    /// </summary>
    public void SetPersistentScore(bool resetToZero = false)
    {
        if(!resetToZero)
            highScoreManager.SetPersistentScore(scorePoints_int);
        else
            highScoreManager.SetPersistentScore(0);
    }

    void SetPersistentScore_ToInitial()
    {
        highScoreManager.SetPersistentScore(initial_scorePoints_int);
    }

    public int GetInitialScore()
    {
        return initial_scorePoints_int;
    }

    public int GetScore()
    {
        return scorePoints_int;
    }

    public bool IsHighScore()
    {
        return highScoreManager.currentScoreIsHighScore;
    }
}
