/*
 * Runs an in-game quit control that slides in and grows on Show, then quits the level when the
 * Down input is held until a progress bar fills. Update starts and stops the long press, and
 * StartLongPress tweens the bar and calls InvokeQuit only if that tween finishes. InvokeQuit locks
 * input and waits quitDelay before Quit, which hides the button, fades the picture and master
 * volume, saves the score and waits again before ShowLevelQuitRecap. The show, hide, progress and
 * timer tweens use SetUpdate(true), so the sequence keeps running while Time.timeScale is 0.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Audio;
using DarkTonic.MasterAudio;

public class QuitButton : MonoBehaviour
{
	[Header("Show Hide Tweens")]
	public float showTween_duration;
	public Ease showTween_easeType;
	public float showTween_position;
	public Vector2 showTween_startScale;
	[Space(10)]
	public float hideTween_duration;
	public Ease hideTween_easeType;
	
	/// <summary>
	/// Hidden resting y, read from the starting position in Start; Hide and Quit tween back to it.
	/// </summary>
	private float hideTween_position;

	public Vector2 hideTween_endScale;
	
	
	/// <summary>
	/// Kept so Show, Hide and Quit can kill a running tween before starting the opposite one;
	/// without that, two tweens would drive the same axis at once.
	/// </summary>
	private Tweener showHideTween_movementTweener;
	private Tweener showHideTween_scaleTweener;
	
	/// <summary>
	/// True between Show and Hide. Update reads input only while it is set, and it stops a second
	/// Show or Hide call from restarting the tweens.
	/// </summary>
	private bool shown = false;
	
	
	
	[Header("Long Press Settings")]
	public GameObject progressBar;
	public Shaker quitBG_shaker;
	public float progressBarStartTween_duration;
	public Ease progressBarStartTween_easeType;
	public float progressBarStopTween_duration;
	public Ease progressBarStopTween_easeType;
	
	[Space(10)]
	public UnityEvent onProgressBarStart;
	public UnityEvent onProgressBarStop;
	public UnityEvent onInvokeQuit;
	
	public PauseGame pauseGame;
	ScorePointsAccumulator scorePointsAccumulator;
	
	/// <summary>
	/// Killing this tween before it completes also drops its OnComplete, which is how an early
	/// release cancels the quit.
	/// </summary>
	Tweener progressBarTween_Tweener;
	
	[Header("Quit Settings")]
	public float quitDelay = 1;
	
	public float showLevelQuitRecap_delay = 1.75f;
	[Header("LevelQuitRecap Settings")]
	public AudioMixerSnapshotTransition masterMixer_fadeOutLevelTransition;
	
	[Space(10)]
	public VariableTween fadeToBlack_variableTweener;
	public GameObject levelQuitRecap_GO;
	LevelRecap levelQuitRecap;

    Transform positionIndicator_activationIndicator;
    DelayedEvent positionIndicator_disappearEvent;



	void Start()
	{
        levelQuitRecap = levelQuitRecap_GO.GetComponent<LevelRecap>();
		// Captured before any Show, so it is where the button returns when hidden.
		hideTween_position = transform.position.y;
		
		scorePointsAccumulator = GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>();
		
        GameObject positionIndicator_go = GameObject.Find("PositionIndicator");

        // Read in InvokeQuit: a non-zero x scale on this arrow counts as the indicator still being
        // visible.
        positionIndicator_activationIndicator = positionIndicator_go.transform.Find("Arrows/Arrow (1)");

        Transform disappearPermanently = positionIndicator_go.transform.Find("Events/DisappearPermanently");

        // Prefers the DisappearPermanently event and falls back to KillThenDisappear when it is
        // absent.
        if (disappearPermanently)
        {
            positionIndicator_disappearEvent = disappearPermanently.GetComponent<DelayedEvent>();
        }
        else
        {
            positionIndicator_disappearEvent = positionIndicator_go.transform.Find("Events/KillThenDisappear").GetComponent<DelayedEvent>();
        }

	}
	
	bool longPressing = false;
	/// <summary>
	/// Set to false by InvokeQuit and never set back in this class, so the Down input can neither
	/// restart nor cancel a quit in progress.
	/// </summary>
	bool takeInput = true;
	
	void Update()
	{
		if (shown && takeInput)
		{
			// The longPressing check keeps a repeated key-down from restarting a fill that is
			// already running.
			if (InputBundle.GetKeyDown(KeyCodeBundles.Down) && !longPressing)
			{
				StartLongPress();
			}
			
			// Releasing before the bar is full shrinks it and cancels the pending quit.
			if (InputBundle.GetKeyUp(KeyCodeBundles.Down) && longPressing)
			{
				StopLongPress();
			}
		}
	}
	
	
	
	
	public void Show()
	{
		if (!shown)
		{
			if (showHideTween_movementTweener != null)
				showHideTween_movementTweener.Kill();
			// Moves to the shown y and, in the same duration, grows from showTween_startScale to
			// full size.
			showHideTween_movementTweener = transform.DOLocalMoveY(showTween_position, showTween_duration, false).SetEase(showTween_easeType).SetUpdate(true);
		
			if (showHideTween_scaleTweener != null)
				showHideTween_scaleTweener.Kill();
			// Scale is reset first so every show grows from the same start size.
			transform.localScale = showTween_startScale;
			showHideTween_scaleTweener = transform.DOScale(Vector2.one, showTween_duration).SetEase(showTween_easeType).SetUpdate(true);
		
			shown = true;
		}
	}
	
	public void Hide()
	{
		if (shown)
		{
			if (showHideTween_movementTweener != null)
				showHideTween_movementTweener.Kill();
			showHideTween_movementTweener = transform.DOLocalMoveY(hideTween_position, hideTween_duration, false).SetEase(hideTween_easeType).SetUpdate(true);
		
			if (showHideTween_scaleTweener != null)
				showHideTween_scaleTweener.Kill();
			showHideTween_scaleTweener = transform.DOScale(hideTween_endScale, hideTween_duration).SetEase(hideTween_easeType).SetUpdate(true);
		
			shown = false;
			
			// Cancels any running fill without firing onProgressBarStop.
			StopLongPress(true);
		}
	}
	
	void StartLongPress()
	{
		longPressing = true;
		
		if (progressBarTween_Tweener != null)
			progressBarTween_Tweener.Kill();
		// The bar grows to full height over progressBarStartTween_duration; only a fill that
		// completes calls InvokeQuit.
		progressBarTween_Tweener = progressBar.transform.DOScaleY(1, progressBarStartTween_duration).SetEase(progressBarStartTween_easeType).SetUpdate(true).OnComplete(InvokeQuit);
		
		onProgressBarStart.Invoke();
		quitBG_shaker.ShakeOrder();
	}
	
	void StopLongPress(bool noEvents = false)
	{
		longPressing = false;
		
		if (progressBarTween_Tweener != null)
			progressBarTween_Tweener.Kill();
		progressBarTween_Tweener = progressBar.transform.DOScaleY(0, progressBarStopTween_duration).SetEase(progressBarStopTween_easeType).SetUpdate(true);
		
		if (!noEvents)
		{
			onProgressBarStop.Invoke();
		}
		else
		{
			// No stop event fires on this path, so the bar and background colour gradients are
			// stopped directly.
			progressBar.GetComponent<ColorGradientTween>().Stop();
			quitBG_shaker.GetComponent<ColorGradientTween>().Stop();
		}
		quitBG_shaker.StopShaking();
	}
	
	void InvokeQuit()
	{
		onInvokeQuit.Invoke();
		// Tweens an otherwise unused float to 1 as a timer, so Quit runs quitDelay seconds later
		// in unscaled time, even while paused.
		DOTween.To(()=> timeScaleIndependentInvoke_variable, x=> timeScaleIndependentInvoke_variable = x,1,quitDelay).OnStepComplete(Quit).SetUpdate(true);
		
		if (progressBarTween_Tweener != null)
			progressBarTween_Tweener.Kill();
		// The bar is snapped to full and stays filled during the quit sequence.
		progressBar.transform.localScale = Vector3.one;

        if (positionIndicator_activationIndicator.localScale.x != 0)
        {
            positionIndicator_disappearEvent.Restart();
        }

		progressBar.GetComponent<ColorGradientTween>().Stop();
		quitBG_shaker.GetComponent<ColorGradientTween>().Stop();
		quitBG_shaker.StopShaking();
	
		// Locks both this button and the pause menu, so the quit cannot be paused over or undone.
		takeInput = false;
		pauseGame.takeInput = false;
	}
	

	
	/// <summary>
	/// Dummy target for the timer tweens; only their getters and setters touch it.
	/// </summary>
	float timeScaleIndependentInvoke_variable;
	
	void Quit()
	{
		if (showHideTween_movementTweener != null)
			showHideTween_movementTweener.Kill();
		// Same hide tweens as Hide, but shown is left unchanged and no long-press stop runs,
		// because input is already locked.
		showHideTween_movementTweener = transform.DOLocalMoveY(hideTween_position, hideTween_duration, false).SetEase(hideTween_easeType).SetUpdate(true);
	
		if (showHideTween_scaleTweener != null)
			showHideTween_scaleTweener.Kill();
		showHideTween_scaleTweener = transform.DOScale(hideTween_endScale, hideTween_duration).SetEase(hideTween_easeType).SetUpdate(true);
		
		if (fadeToBlack_variableTweener != null)
			fadeToBlack_variableTweener.Launch();
			
		// Reset so the second timer runs from 0 again. With the defaults, quitDelay 1 and
		// showLevelQuitRecap_delay 1.75 put Quit at 1 s and the recap at 2.75 s after the bar
		// fills, and the mixer fade starts 0.75 s after that.
		timeScaleIndependentInvoke_variable = 0;
		DOTween.To(()=> timeScaleIndependentInvoke_variable, x=> timeScaleIndependentInvoke_variable = x,1,showLevelQuitRecap_delay).OnStepComplete(ShowLevelQuitRecap).SetUpdate(true);
		// Master volume fades to 0 alongside the picture fade, using its duration and ease.
		if (fadeToBlack_variableTweener != null)
			DOTween.To(()=> MasterAudio.MasterVolumeLevel, x=> MasterAudio.MasterVolumeLevel = x, 0, fadeToBlack_variableTweener.duration).SetEase(fadeToBlack_variableTweener.easeType).SetUpdate(true);
		pauseGame.HideBars();
		pauseGame.HidePauseText();
		// Both score calls finish before the recap reads the accumulator.
		scorePointsAccumulator.RegisterHighScore();
		scorePointsAccumulator.SetPersistentScore(true);
	}
	
	void ShowLevelQuitRecap()
	{
		// Restores normal time, which the following volume tween and Invoke need because they run
		// on scaled time.
		Time.timeScale = 1;
		
		DOTween.To(()=> MasterAudio.MasterVolumeLevel, x=> MasterAudio.MasterVolumeLevel = x, 1, 0.5f).SetEase(Ease.OutSine);
		
		
		Invoke("FadeOutLevelAudioMixer", 0.75f);
		
		// Scores are handed to the recap before its object is activated.
		levelQuitRecap.InitializeScoreValues(scorePointsAccumulator.GetInitialScore(),
											 scorePointsAccumulator.GetScore(),
											 scorePointsAccumulator.IsHighScore());
		
		levelQuitRecap_GO.SetActive(true);
	}
	
	void FadeOutLevelAudioMixer()
	{
		masterMixer_fadeOutLevelTransition.Launch_withCustomDuration(0.75f);
	}
}
