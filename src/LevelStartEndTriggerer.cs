/*
 * Moves the player through the level's start and end sequences and then hands off to the recap
 * screen. Outside restart mode, StartLevel unpauses, applies a random fade transition and, after a
 * delay, LaunchPlayer flies the player in; Finish_StartLevel then hands over control by enabling
 * colliders, movement and gunners. Restart mode instead snaps the player to the finished start
 * height in Start, and StartLevel_RestartMode enables control at once. EndLevel flies the player
 * out, records scores and, through delayed Invoke calls, fades the audio, asks the achievements
 * manager whether an achievement fired, and shows LevelRecap with the accumulated scores.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class LevelStartEndTriggerer : MonoBehaviour {

	[Header ("Dependencies")]
	public GameObject player;
	Rigidbody2D playerRigidbody;
	public PlayerEngineThrust playerEngineThrust;
	public MovementModule playerMovementModule;
	public GameObject playerGunners;
	PauseGame pauseGame;

	public float levelStart_playerMovement_destination_vertical;
	public float finishLevelStart_playerMovement_destination_vertical;
	public float finishLevelStart_playerMovement_relativeDestination_horizontal;
	public GameObject finishedLevelStart_playerMovement_aircraftOffsetter;
	public float levelEnd_playerMovement_destination_vertical;

	[Space (10f)]
	public float levelStart_playerMovement_duration;
	public float finishLevelStart_playerMovement_duration;
	public float finishLevelStart_playerMovement_horizontal_duration;
	public float levelEnd_playerMovement_duration;

	[Space (10f)]
	public Ease levelStart_playerMovement_ease;
	public Ease finishLevelStart_playerMovement_ease;
	public Ease finishLevelStart_playerMovement_horizontal_ease;
	public Ease levelEnd_playerMovement_ease;


	[Header ("Movement Tween Settings")]
	public float playerLaunchingDelay = 3f;


	[Header ("Level Start Fade Tween Settings")]
	public Material levelStartFade_transitionMaterial;
	public List <TransitionProperties> levelStartFade_transitions = new List <TransitionProperties> ();

	/// <summary>
	/// Serializable so the list can be edited in the inspector; StartLevel picks one entry at
	/// random.
	/// </summary>
	[Serializable]
	public class TransitionProperties {
		public MaterialPropertyTween levelStartFade_materialPropertyTweener;
		public Texture transitionTexture;
		public bool distort;
	}



	[Header ("LevelEndScreen Tween Settings")]
	public VariableTween levelEndFade_variableTweener;

	[Space (10f)]
	public Transform positionIndicator_activationIndicator;
	public DelayedEvent positionIndicator_disappearEvent;
	public bool playEngineThrustTriggerAudio_onEndLevel = true;
	public bool playEngineThrustIdleAudio_onEndLevel = true;


	[Space (10f)]
	public VariableTween restartMode_fadeFromBlackTween;


	[Space (10f)]
	public UnityEvent onEndLevel_events;


	[Header ("Level Recap Screen")]
	public GameObject levelRecapScreen;
	LevelRecap levelRecap_component;

	public float levelRecapScreen_delay = 3f;

	[Space (10f)]
	public AudioMixerSnapshotTransition audioMixerFadeOutLevel_transition;
	public float audioMixerFadeOutLevel_delay = 1f;
	LevelLoader levelLoader;
	ScorePointsAccumulator scorePointsAccumulator;


	/// <summary>
	/// Read in Start and StartLevel, so it has to be set before Start runs to take effect.
	/// </summary>
	[HideInInspector]
	public bool restartMode;

	[Space (10f)]
	public bool isLastLevel;




	/// <summary>
	/// At most one of these three is true: LaunchPlayer, Finish_StartLevel and EndLevel each set
	/// all three. Restart mode sets none of them until EndLevel.
	/// </summary>
	bool playerLaunched;
	bool startLevelFinished;
	bool levelEnded;




	[Header ("Achievements Settings")]
	public string achievementsManager_onLevelEnd_message;
	GameObject achievementsManager_GO;
	AchievementsManager achievementsManager;



	public List <Collider2D> playerColliders = new List <Collider2D> ();





	/// <summary>
	/// GameObject.Find returns only active objects. PauseGame and ScoreSucker are used without a
	/// null check, so they must exist; LevelLoader and AchievementsManager are optional.
	/// </summary>
	void Start () {
		playerRigidbody = player.GetComponent<Rigidbody2D> ();
		pauseGame = GameObject.Find ("PauseGame").GetComponent<PauseGame> ();

		// Outside restart mode the colliders stay off until Finish_StartLevel, so the player has
		// no collisions during the fly-in.
		if (!restartMode) {
			playerEngineThrust.PlayEngineIdleSound ();
			foreach (Collider2D collider in playerColliders)
				collider.enabled = false;
		} else
			player.transform.position = new Vector3 (player.transform.position.x, finishLevelStart_playerMovement_destination_vertical, player.transform.position.z);
		
		GameObject levelLoader_GO = GameObject.Find ("LevelLoader");
		if (levelLoader_GO) {
			levelLoader = levelLoader_GO.GetComponent <LevelLoader >();
		}

		scorePointsAccumulator = GameObject.Find ("ScoreSucker").GetComponent <ScorePointsAccumulator> ();
		levelRecap_component = levelRecapScreen.GetComponent <LevelRecap> ();

		achievementsManager_GO = GameObject.Find ("AchievementsManager");
		if (achievementsManager_GO) {
			achievementsManager = achievementsManager_GO.GetComponent <AchievementsManager>();
		}
	}






	#region LEVEL START
	/// <summary>
	/// Does nothing in restart mode; StartLevel_RestartMode is the counterpart.
	/// </summary>
	public void StartLevel () {
		if (!restartMode) {
			pauseGame.TogglePause_noDecoration (false);


			// Set a random transition.
			int randomTransitionNumber = UnityEngine.Random.Range (0, levelStartFade_transitions.Count);

			// Integer Random.Range excludes its maximum, so the index runs from 0 to Count-1 and
			// the list has to be non-empty.
			levelStartFade_transitionMaterial.SetTexture ("_TransitionTex", levelStartFade_transitions [randomTransitionNumber].transitionTexture);
			// The shader float receives 1 when distort is set and 0 otherwise.
			levelStartFade_transitionMaterial.SetFloat ("_Distort", Convert.ToInt32 (levelStartFade_transitions [randomTransitionNumber].distort));
			if (levelStartFade_transitions[randomTransitionNumber].levelStartFade_materialPropertyTweener != null)
				levelStartFade_transitions [randomTransitionNumber].levelStartFade_materialPropertyTweener.Launch ();

			Invoke ("LaunchPlayer", playerLaunchingDelay);
		}
	}


	/// <summary>
	/// Enables control immediately, skipping LaunchPlayer and Finish_StartLevel, and sets none of
	/// the phase flags.
	/// </summary>
	public void StartLevel_RestartMode () {
		restartMode_fadeFromBlackTween.Launch ();

		foreach (Collider2D collider in playerColliders)
			collider.enabled = true;
		playerMovementModule.enabled = true;
		playerGunners.SetActive (true);
	}


	/// <summary>
	/// Called by Invoke from StartLevel after playerLaunchingDelay.
	/// </summary>
	void LaunchPlayer () {
		player.transform.DOMoveY (levelStart_playerMovement_destination_vertical, levelStart_playerMovement_duration).SetEase (levelStart_playerMovement_ease);
		playerEngineThrust.Enable (false, false);

		playerLaunched = true;
		startLevelFinished = false;
		levelEnded = false;
	}


	public void Finish_StartLevel () {
		if (!restartMode) {
			player.transform.DOMoveY (finishLevelStart_playerMovement_destination_vertical, finishLevelStart_playerMovement_duration).SetEase (finishLevelStart_playerMovement_ease);
			// SetRelative makes the X value an offset from the current position instead of an
			// absolute destination.
			if (finishedLevelStart_playerMovement_aircraftOffsetter != null)
				finishedLevelStart_playerMovement_aircraftOffsetter.transform.DOMoveX (finishLevelStart_playerMovement_relativeDestination_horizontal, finishLevelStart_playerMovement_horizontal_duration).SetEase (finishLevelStart_playerMovement_horizontal_ease).SetRelative (true);

			playerEngineThrust.Disable ();
			foreach (Collider2D collider in playerColliders)
				collider.enabled = true;
			playerMovementModule.enabled = true;
			playerGunners.SetActive (true);

			playerLaunched = false;
			startLevelFinished = true;
			levelEnded = false;
		}
	}
	#endregion LEVEL START

	#region LEVEL END
	/// <summary>
	/// Disabling the PauseGame component stops its Update calls from now until the delayed EndLevel
	/// and beyond.
	/// </summary>
	public void EndLevelDelayed (float delay) {
		Invoke ("EndLevel", delay);
		pauseGame.enabled = false;
	}

	public void EndLevel () {
		player.transform.DOMoveY (levelEnd_playerMovement_destination_vertical, levelEnd_playerMovement_duration).SetEase (levelEnd_playerMovement_ease);
		playerEngineThrust.Enable (playEngineThrustTriggerAudio_onEndLevel, playEngineThrustIdleAudio_onEndLevel);
		foreach (Collider2D collider in playerColliders)
			collider.enabled = false;
		playerGunners.SetActive (false);


		// Eases the movement speed to 0 over one second while the player flies to the end height.
		DOTween.To ( () => playerMovementModule.movementSpeed, x => playerMovementModule.movementSpeed = x, 0, 1f).SetEase (Ease.OutQuad);

		if (levelEndFade_variableTweener != null)
			levelEndFade_variableTweener.Launch ();

		// Restarts the disappear event only when the indicator's X scale is nonzero.
		if (positionIndicator_activationIndicator.localScale.x != 0)
			positionIndicator_disappearEvent.Restart ();


		// Scores are recorded here, before ShowLevelRecap reads them back from the accumulator.
		scorePointsAccumulator.RegisterHighScore ();
		scorePointsAccumulator.SetPersistentScore (false);
		if (isLastLevel)
			scorePointsAccumulator.RegisterMoonScore ();

		Invoke ("AudioMixerFadeOutLevel", audioMixerFadeOutLevel_delay);
		// The recap delay schedules the achievement check, which then shows the recap either at
		// once or 0.75 s later.
		Invoke ("TriggerLevelEndAchievement", levelRecapScreen_delay);
		onEndLevel_events.Invoke ();


		playerLaunched = false;
		startLevelFinished = false;
		levelEnded = true;
	}


	public bool PlayerLaunched () {
		return playerLaunched;
	}

	public bool StartLevelFinished () {
		return startLevelFinished;
	}

	public bool LevelEnded () {
		return levelEnded;
	}
	#endregion LEVEL END
	

	void AudioMixerFadeOutLevel () {
		audioMixerFadeOutLevel_transition.Launch ();
	}







	/// <summary>
	/// SendMessage calls the named method synchronously, so any achievementTriggered it sets is
	/// readable right after. With no manager the flag stays false and the recap shows at once.
	/// </summary>
	void TriggerLevelEndAchievement () {
		AchievementTriggered_Boolean achievementTriggered_boolean = new AchievementTriggered_Boolean ();
		if (achievementsManager)
			achievementsManager.SendMessage (achievementsManager_onLevelEnd_message, achievementTriggered_boolean);


		if (achievementTriggered_boolean.achievementTriggered)
			Invoke ("ShowLevelRecap", .75f);
		else
			ShowLevelRecap ();
	}


	/// <summary>
	/// A class rather than a bool, so the method reached by SendMessage can change the value the
	/// caller reads.
	/// </summary>
	public class AchievementTriggered_Boolean {
		public bool achievementTriggered;
	}


	/// <summary>
	/// InitializeScoreValues runs right after activation, and LevelRecap's Start runs later, so the
	/// recap displays these values.
	/// </summary>
	void ShowLevelRecap () {
		levelRecapScreen.SetActive (true);
		levelRecap_component.InitializeScoreValues (scorePointsAccumulator.GetInitialScore (), scorePointsAccumulator.GetScore (), scorePointsAccumulator.IsHighScore ());
	}
}
