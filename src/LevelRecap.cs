/*
 * Runs the end-of-level recap: score counters, an optional highscore badge, a timed series of
 * earned log objects ending in a summary object, and a Press Z prompt that leads to the next scene
 * or the main menu. InitializeScoreValues has to run before Start, which writes the first texts,
 * builds the summary string and shifts the score block when there is no highscore or there are no
 * logs. TweenScoreText_toTotalScore animates the score fields while Update redraws them every
 * frame. Log spawning chains itself through Invoke and ends by activating the prompt, and that
 * activation switches Update from fast-forward handling to confirm-and-leave handling.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class LevelRecap : MonoBehaviour {

	/// <summary>
	/// Defaults to true until InitializeScoreValues overwrites it; Start uses it both for the badge
	/// and for the score offset.
	/// </summary>
	bool isHighscore = true;


	[Header ("Score Text Tweening")]
	public TextMesh initialTotalScore_textMesh;
	public TextMesh addedScore_textMesh;
	public TextMesh totalScore_textMesh;
	[Space (10f)]
	int initialTotalScore;
	int addedScore;
	int totalScore;


	[Header ("Highscore Settings")]
	public GameObject highScore_GO;


	[Space (10f)]
	public float scoreTextTweening_duration;
	public Ease scoreTextTweening_easeType;
	bool tweeningScoreText;


	public GameObject logObjects_accumulator;
	public GameObject logObject_prefab;
	[Header ("Logs Settings")]
	public float logObjects_spawnInterval = .5f;
	public string logIndex_childName = "LogIndex";

	[Space (10f)]
	public List <int> earnedLogs_indices = new List <int> ();
	GameObject logObject_instantiatedPrefab;
	TextMesh logIndex_textMesh;
	/// <summary>
	/// Cursor into earnedLogs_indices for StartSpawningLogObjects; it only moves forward.
	/// </summary>
	int earnedLogs_indices_currentIndex;

	[Space (10f)]
	public GameObject finalLogObject_prefab;
	public string finalLogIndex_childName = "LogIndex";
	public string finalLogText_start;
	public string finalLogText_indexPrefix;
	public string finalLogText_middle;
	public string finalLogText_end;
	public int finalLogText_maxLogsPerLine = 1;
	/// <summary>
	/// Built once in Start and shown by the final log object; it starts null, which string
	/// concatenation treats as empty.
	/// </summary>
	string finalLogText;


	[Header ("Score Repositioning")]
	public GameObject score_GO;
	public GameObject logs_GO;

	[Space (5f)]
	public Vector3 noHighScore_scorePositionOffset;
	public Vector3 noLogs_scorePositionOffset;


	[Header ("Press Z Settings")]
	[Space (10f)]
	bool zButton_pressed;
	bool zButton_released;
	public UnityEvent zButton_onPress_event;
	public UnityEvent zButton_onRelease_event;

	[Space (10f)]
	public GameObject pressZ_GO;

	[Space (10f)]
	public float pressZ_activationDelay_noLogs;
	public float pressZ_activationDelay_withLogs;


	Tweener fastForward_timeScaletweener;
	/// <summary>
	/// Set on the first frame the prompt is active, so the return to normal speed is launched only
	/// once.
	/// </summary>
	bool fastForwardTurnedOFF;

	[Header ("Fast-Forward Settings")]
	public bool fastForwardFeature = true;
	public float fastFoward_ON_timeScale = 3f;
	[Space (10f)]
	public AudioMixerSnapshotTransition fastForwardON_AudioMixerTransition;
	public AudioMixerSnapshotTransition fastForwardOFF_AudioMixerTransition;


	[Header ("Quit Settings")]
	public bool isQuit;
	GameObject levelLoader_GO;
	LevelLoader levelLoader;





	[Header ("Next Level Settings")]
	public float loadNextLevel_delay = 1f;
	public string nextLevel_sceneName = "Level_x";

	public float resetToMainMenu_delay = 1f;




	/// <summary>
	/// Start runs after the frame in which the screen is activated, not inside SetActive, so values
	/// passed to InitializeScoreValues right after activation are already set here.
	/// </summary>
	void Start () {
		initialTotalScore_textMesh.text = initialTotalScore.ToString ();
		addedScore_textMesh.text = addedScore.ToString ();
		totalScore_textMesh.text = totalScore.ToString ();
		highScore_GO.SetActive (isHighscore);

		levelLoader_GO = GameObject.Find ("LevelLoader");
		if (levelLoader_GO) {
			levelLoader = levelLoader_GO.GetComponent <LevelLoader>();
		}

		// Counts entries on the current summary line. Each line gets finalLogText_start once and
		// joins entries with finalLogText_middle. It closes with finalLogText_end and a newline
		// when full or at the last entry. Example with indices 3, 7, 9, a prefix P and max 2:
		// "start P3 middle P7 end\n" then "start P9 end\n". With max 1 or less, every entry is on
		// its own line.
		int finalLogText_maxLogsPerLine_counter = 0;
		for (int i = 0; i < earnedLogs_indices.Count; i++) {
			finalLogText_maxLogsPerLine_counter++;
	
			if (finalLogText_maxLogsPerLine_counter == 1)
				finalLogText += finalLogText_start;

			if (i < earnedLogs_indices.Count - 1 && finalLogText_maxLogsPerLine_counter < finalLogText_maxLogsPerLine)
				finalLogText += finalLogText_indexPrefix + earnedLogs_indices[i].ToString () + finalLogText_middle;
			else {
				finalLogText += finalLogText_indexPrefix + earnedLogs_indices[i].ToString ();
				finalLogText += finalLogText_end + "\n";

				finalLogText_maxLogsPerLine_counter = 0;
			}
		}


		// The two offsets add up, so with neither a highscore nor logs the score block moves by
		// both.
		if (!isHighscore)
			score_GO.transform.position += noHighScore_scorePositionOffset;
		
		if (earnedLogs_indices.Count == 0) {
			score_GO.transform.position += noLogs_scorePositionOffset;
			logs_GO.SetActive (false);
		}
	}






	/// <summary>
	/// Only stores the values; Start and Update do the displaying later. For example, initial 1200
	/// and total 1500 give an addedScore of 300.
	/// </summary>
	public void InitializeScoreValues (int requested_initialScore, int requested_totalScore, bool requested_isHighscore) {
		initialTotalScore = requested_initialScore;
		totalScore = requested_totalScore;

		addedScore = totalScore - initialTotalScore;

		isHighscore = requested_isHighscore;
	}




	/// <summary>
	/// Rewrites both tweened counters every frame so the tweens are visible; totalScore's text is
	/// written only in Start.
	/// </summary>
	void Update () {
		initialTotalScore_textMesh.text = initialTotalScore.ToString ();
		addedScore_textMesh.text = addedScore.ToString ();


		// Detect ButtonPress and ButtonRelease after the final score and logs have been displayed.
		if (pressZ_GO.activeInHierarchy) {
			
			// Runs once when the prompt appears and eases Time.timeScale back to 1 over the
			// off-transition's duration, even if Fire is still held.
			if (fastForwardFeature && !fastForwardTurnedOFF) {
				
				fastForwardTurnedOFF = true;

				// Kill(true) completes the running tween first, so timeScale jumps to its old
				// target and the new ease starts from there.
				if (fastForward_timeScaletweener != null)
					fastForward_timeScaletweener.Kill (true);

				fastForward_timeScaletweener = DOTween.To ( () => Time.timeScale, x => Time.timeScale = x, 1f, fastForwardOFF_AudioMixerTransition.transitionDuration).SetEase (Ease.InOutCubic);
				fastForwardOFF_AudioMixerTransition.Launch ();
			}
			
			
			// Press and release are each acted on once, and the release only counts after a press
			// seen while the prompt was active.
			if (InputBundle.GetKeyDown (KeyCodeBundles.Fire) && !zButton_pressed) {
				zButton_onPress_event.Invoke ();

				zButton_pressed = true;
			}

			if (zButton_pressed && InputBundle.GetKeyUp (KeyCodeBundles.Fire) && !zButton_released) {
				zButton_onRelease_event.Invoke ();


				// Invoke runs on scaled time, so these delays follow Time.timeScale.
				if (!isQuit)
					Invoke ("LoadNextLevel", loadNextLevel_delay);
				else
					Invoke ("ResetToMainMenu", resetToMainMenu_delay);


				zButton_released = true;
			}
		}
		else if (fastForwardFeature) {
			// While the prompt is hidden, holding Fire eases timeScale up to
			// fastFoward_ON_timeScale and releasing eases it back to 1. Because Invoke uses scaled
			// time, this also shortens the log spawn and prompt delays.
			if (InputBundle.GetKeyDown (KeyCodeBundles.Fire)) {
				if (fastForward_timeScaletweener != null)
					fastForward_timeScaletweener.Kill (true);

				fastForward_timeScaletweener = DOTween.To ( () => Time.timeScale, x => Time.timeScale = x, fastFoward_ON_timeScale, fastForwardON_AudioMixerTransition.transitionDuration).SetEase (Ease.InOutCubic);
				fastForwardON_AudioMixerTransition.Launch ();
			}

			if (InputBundle.GetKeyUp (KeyCodeBundles.Fire)) {
				if (fastForward_timeScaletweener != null)
					fastForward_timeScaletweener.Kill (true);

				fastForward_timeScaletweener = DOTween.To ( () => Time.timeScale, x => Time.timeScale = x, 1f, fastForwardOFF_AudioMixerTransition.transitionDuration).SetEase (Ease.InOutCubic);
				fastForwardOFF_AudioMixerTransition.Launch ();
			}
		}
	}




	/// <summary>
	/// Both tweens share duration and ease: initialTotalScore counts up to totalScore while
	/// addedScore counts down to 0.
	/// </summary>
	public void TweenScoreText_toTotalScore () {
		tweeningScoreText = true;


		DOTween.To ( () => initialTotalScore, x => initialTotalScore = x, totalScore, scoreTextTweening_duration).SetEase (scoreTextTweening_easeType);
		DOTween.To ( () => addedScore, x => addedScore = x, 0, scoreTextTweening_duration).SetEase (scoreTextTweening_easeType);
	}




	/// <summary>
	/// Spawns one log per call and reschedules itself until every index is used, then schedules
	/// SpawnFinalLogObject. It needs a non-empty list to index into; InvokeActivate_PressZ_IfNoLogs
	/// handles the empty case.
	/// </summary>
	public void StartSpawningLogObjects () {
		logObject_instantiatedPrefab = Instantiate (logObject_prefab);
		// Assigning parent keeps the world position, so the next line pins each log to the
		// accumulator's origin.
		logObject_instantiatedPrefab.transform.parent = logObjects_accumulator.transform;
		logObject_instantiatedPrefab.transform.localPosition = Vector3.zero;

		logIndex_textMesh = logObject_instantiatedPrefab.transform.Find (logIndex_childName).GetComponent <TextMesh> ();
		logIndex_textMesh.text = earnedLogs_indices [earnedLogs_indices_currentIndex].ToString ();
		earnedLogs_indices_currentIndex++;


		if (earnedLogs_indices_currentIndex < earnedLogs_indices.Count)
			Invoke ("StartSpawningLogObjects", logObjects_spawnInterval);
		else
			Invoke ("SpawnFinalLogObject", logObjects_spawnInterval);
	}


	public void SpawnFinalLogObject () {
		logObject_instantiatedPrefab = Instantiate (finalLogObject_prefab);
		logObject_instantiatedPrefab.transform.parent = logObjects_accumulator.transform;
		logObject_instantiatedPrefab.transform.localPosition = Vector3.zero;

		logIndex_textMesh = logObject_instantiatedPrefab.transform.Find (finalLogIndex_childName).GetComponent <TextMesh> ();
		logIndex_textMesh.text = finalLogText;


		// Ends the log chain; activating the prompt switches Update to confirm handling.
		Invoke ("ActivatePressZ", pressZ_activationDelay_withLogs);
	}







	/// <summary>
	/// Does nothing when logs were earned, since SpawnFinalLogObject activates the prompt in that
	/// case.
	/// </summary>
	public void InvokeActivate_PressZ_IfNoLogs () {
		if (earnedLogs_indices.Count == 0)
			Invoke ("ActivatePressZ", pressZ_activationDelay_noLogs);
	}


	void ActivatePressZ () {
		pressZ_GO.SetActive (true);
	}




	void LoadNextLevel () {
		// Skipped when Start found no LevelLoader or when the scene name is empty.
		if (levelLoader != null && nextLevel_sceneName != string.Empty) {
			levelLoader.LoadNextLevel (nextLevel_sceneName);
		}
	}

	void ResetToMainMenu () {
		if (levelLoader != null) {
			levelLoader.ResetToMainMenu ();
		}
	}
}
