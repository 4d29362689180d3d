/*
 * Keeps a score's multiplier falling from x3 to x2 to x1 over time, then spawns score point
 * objects carrying the multiplier in force when EmitScore runs. Start finds the scene objects by
 * name and schedules both timed drops with Invoke. It scales the circle texts by the score's digit
 * count and caps how many objects spawn at the accumulator's limit, so each object can stand for
 * several points. EmitScore cancels the pending drops and spawns the points either all at once or
 * spread along a curve. The immediate path then parks the emitter and shows the multiplied score
 * with a sound. PreventSwitchingToNextMultiplier locks the current multiplier against every switch
 * path.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class ScorePointsEmitter : MonoBehaviour {

	/// <summary>
	/// Base worth before the multiplier; a value of zero makes EmitScore do nothing, and its digit
	/// count sets the text scale in Start.
	/// </summary>
	public int scorePoints;

	[Header ("Multiplier Settings")]
	public float multiplierCountdown_duration = 5f;
	/// <summary>
	/// Starts at 3 and is only ever lowered, to 2 or 1, by the switch methods;
	/// InstantiateScorePoint reads it at spawn time.
	/// </summary>
	int multiplier = 3;

	[Header ("Score Points Prefabs")]
	public GameObject scorePoint_x3_prefab;
	public GameObject scorePoint_x2_prefab;
	public GameObject scorePoint_x1_prefab;
	/// <summary>
	/// Every spawned point in order; the newest is always the last entry, which
	/// InstantiateScorePoint configures.
	/// </summary>
	List <GameObject> scorePointsGOs = new List<GameObject> ();

	[Header ("Delayed Emits")]
	public float emitsTimeSpan;
	/// <summary>
	/// Maps the fraction of spawns done (0 to 1) to the fraction of emitsTimeSpan at which the next
	/// one fires.
	/// </summary>
	public AnimationCurve emitsOverTimeSpan = AnimationCurve.EaseInOut(0,0,1,1);


	[InspectorButton("Adjust_x3_portion",ButtonWidth=140)]
	public bool adjust_x3_portion;
	[InspectorButton("Adjust_x2_portion",ButtonWidth=140)]
	public bool adjust_x2_portion;
	[InspectorButton("Adjust_x1_portion",ButtonWidth=140)]
	public bool adjust_x1_portion;

	[Header ("Sound Settings")]
	public string scoreEarned_sound = "Trigger_2_mod1";

	[Space(10)]
	[Range (0,1)]
	public float multiplier_x3_portion = 0.33f;
	[Space(10)]
	[Range (0,1)]
	public float multiplier_x2_portion = 0.33f;
	[Space(10)]
	[Range (0,1)]
	public float multiplier_x1_portion = 0.33f;

	//Multiplier Vizualisation
	[Header ("Multiplier Visual Representation")]
	public SpriteRenderer multiplierCircle_x3;
	public SpriteRenderer multiplierCircle_x2;
	public SpriteRenderer multiplierCircle_x1;

	[Space(10)]
	public float multiplierCircleTween_oldMultiplier_scaleDestination = 1.25f;
	public float multiplierCircleTween_duration = 0.25f;
	public Ease multiplierCircleTween_easeType = Ease.OutQuart;

	//Destruction Settings
	[Header ("Destruction Settings")]
	public Vector2 scorePoints_digitsToScale;

	//Multiplier 3
	public Transform multiplierCircle_x3_textMesh_sizeScaler;
	[Space(10)]
	public TextMesh multiplierCircle_x3_textMesh;

	//Multiplier 2
	public Transform multiplierCircle_x2_textMesh_sizeScaler;
	public TextMesh multiplierCircle_x2_textMesh;

	//Multiplier 1
	public Transform multiplierCircle_x1_textMesh_sizeScaler;
	public TextMesh multiplierCircle_x1_textMesh;

	int multiplierCircle_destructionLayerIndex;
	GameObject destroyedEmitters_accumulator;

	//Audio Settings
	[Header ("Multiplier Audio Settings")]
	public string multiplier_x3_emitSound;
	public string multiplier_x2_emitSound;
	public string multiplier_x1_emitSound;


	//Hidden vars
	GameObject player;
	GameObject scorePointsAccumulator_GO;
	ScorePointsAccumulator scorePointsAccumulator;
	GameObject scoreSucker;

	/// <summary>
	/// Number of point objects actually spawned, never above the accumulator's limit.
	/// </summary>
	int equivalentedScorePoints;
	/// <summary>
	/// Score points each spawned object stands for; stays 1 unless the score was capped.
	/// </summary>
	float equivalence = 1;

	void Start () {

		// GameObject.Find returns null when no active object has the name, and later calls would
		// then fail.
		player = GameObject.Find ("Aircraft");
		scorePointsAccumulator_GO = GameObject.Find ("ScorePointsAccumulator");
		destroyedEmitters_accumulator = GameObject.Find ("DestroyedScoreEmittersAccumulator");
		scoreSucker = GameObject.Find ("ScoreSucker");
		// The accumulator component comes from ScoreSucker; scorePointsAccumulator_GO only serves
		// as the parent of spawned points.
		scorePointsAccumulator = scoreSucker.GetComponent<ScorePointsAccumulator> ();
		if (scorePoint_x3_prefab==null) {
			scorePoint_x3_prefab = Resources.Load ("ScorePoint_x3") as GameObject;
		}
		if (scorePoint_x2_prefab==null) {
			scorePoint_x2_prefab = Resources.Load ("ScorePoint_x2") as GameObject;
		}
		if (scorePoint_x1_prefab==null) {
			scorePoint_x1_prefab = Resources.Load ("ScorePoint_x1") as GameObject;
		}

		// With duration 5 and portions 0.33 and 0.33, x2 starts at 1.65 s and x1 at 3.3 s.
		if (multiplierCountdown_duration != 0) {
			Invoke("SwitchToMultiplier_x2", multiplier_x3_portion * multiplierCountdown_duration);
			Invoke("SwitchToMultiplier_x1", (multiplier_x3_portion + multiplier_x2_portion) * multiplierCountdown_duration);
		}
			

		//Scale multiplier circle's textMesh according to the digit amount of scorePoints
		float digitAmount_score = scorePoints.ToString ().Length;
		float scalingValue = HelperFunctions.ImageOf (digitAmount_score, new Vector2 (1, 1), scorePoints_digitsToScale);

		multiplierCircle_x3_textMesh_sizeScaler.localScale = new Vector3 (scalingValue, scalingValue, 1);
		multiplierCircle_x2_textMesh_sizeScaler.localScale = new Vector3 (scalingValue, scalingValue, 1);
		multiplierCircle_x1_textMesh_sizeScaler.localScale = new Vector3 (scalingValue, scalingValue, 1);

		// Example: scorePoints 500 with a limit of 100 spawns 100 objects, each with equivalence
		// 5.
		if (scorePoints > scorePointsAccumulator.scorePointsToSpawn_limit) {
			equivalentedScorePoints = scorePointsAccumulator.scorePointsToSpawn_limit;
			equivalence = (float)scorePoints / (float)scorePointsAccumulator.scorePointsToSpawn_limit;
		} else {
			equivalentedScorePoints = scorePoints;
		}
		// ShowDestroyedMultiplierText restores this scale after reparenting.
		if (!setCustomDefaultScale) {
			defaultScale = transform.localScale;
		}
	}

	[Space(10)]
	public bool setCustomDefaultScale;
	public Vector3 defaultScale;

	bool preventSwitchingToNextMultiplier;
	/// <summary>
	/// Each Adjust method sets one portion to the remainder so the three sum to 1; with x1 0.2 and
	/// x2 0.3, x3 becomes 0.5.
	/// </summary>
	void Adjust_x3_portion() {
		multiplier_x3_portion = 1 - (multiplier_x1_portion + multiplier_x2_portion);
	}
	void Adjust_x2_portion() {
		multiplier_x2_portion = 1 - (multiplier_x1_portion + multiplier_x3_portion);
	}
	void Adjust_x1_portion() {
		multiplier_x1_portion = 1 - (multiplier_x2_portion + multiplier_x3_portion);
	}

	/// <summary>
	/// The old circle grows and fades out while the new one scales to 1 and fades in, both with the
	/// same duration and ease.
	/// </summary>
	void SwitchToMultiplier_x2() {
		if (!preventSwitchingToNextMultiplier) {
			multiplier = 2;
			multiplierCircle_x3.transform.DOScale(multiplierCircleTween_oldMultiplier_scaleDestination, multiplierCircleTween_duration).SetEase(multiplierCircleTween_easeType);
			multiplierCircle_x2.transform.DOScale(1, multiplierCircleTween_duration).SetEase(multiplierCircleTween_easeType);

			multiplierCircle_x3.DOFade(0, multiplierCircleTween_duration).SetEase(multiplierCircleTween_easeType);
			multiplierCircle_x2.DOFade(1, multiplierCircleTween_duration).SetEase(multiplierCircleTween_easeType);
		}
	}

	void SwitchToMultiplier_x1() {
		if (!preventSwitchingToNextMultiplier) {
			multiplier = 1;
			multiplierCircle_x2.transform.DOScale(multiplierCircleTween_oldMultiplier_scaleDestination, multiplierCircleTween_duration).SetEase(multiplierCircleTween_easeType);
			multiplierCircle_x1.transform.DOScale(1, multiplierCircleTween_duration).SetEase(multiplierCircleTween_easeType);

			multiplierCircle_x2.DOFade(0, multiplierCircleTween_duration).SetEase(multiplierCircleTween_easeType);
			multiplierCircle_x1.DOFade(1, multiplierCircleTween_duration).SetEase(multiplierCircleTween_easeType);
		}
	}

	public void PreventSwitchingToNextMultiplier() {
		preventSwitchingToNextMultiplier = true;
	}

	/// <summary>
	/// Steps down one level; at x1 it does nothing.
	/// </summary>
	public void SwitchToNextMultiplier() {
		if (!preventSwitchingToNextMultiplier) {
			if (multiplier == 3) {
				SwitchToMultiplier_x2 ();
			} else if (multiplier == 2) {
				SwitchToMultiplier_x1 ();
			}
		}
	}

	/// <summary>
	/// The lock is checked when the Invoke fires, not when the request is made.
	/// </summary>
	public void SwitchToNextMultiplier_delayed(float switchingDelay) {
		Invoke ("SwitchToNextMultiplier", switchingDelay);
	}

	/// <summary>
	/// Only 2 and 1 act; any other index is ignored.
	/// </summary>
	public void SwitchToMultiplier(int multiplierIndex) {
		if (!preventSwitchingToNextMultiplier) {
			if (multiplierIndex == 2) {
				SwitchToMultiplier_x2 ();
			}
			if (multiplierIndex == 1) {
				SwitchToMultiplier_x1 ();
			}
		}
	}

	public int GetMultiplier() {
		return multiplier;
	}

	bool scoreEmitted;
	public void EmitScore (bool delayedEmitsIfAvailable = true) {
		
		// scoreEmitted lets the emission run at most once per emitter.
		if (scorePoints != 0 && !scoreEmitted) {
			scoreEmitted = true;
			// Cancelling the pending drops keeps the multiplier fixed for delayed spawns, which
			// read it only when they fire.
			CancelInvoke ("SwitchToMultiplier_x2");
			CancelInvoke ("SwitchToMultiplier_x1");

			scorePointsAccumulator.Enable_MultiplierScreenOverlay (multiplier);
			if (emitsTimeSpan != 0 && delayedEmitsIfAvailable) {
				//Invoke 'scorePoints' amount of times a method that instantiates a scorePoint GO equivalent to the current multiplier
				float timeOfEmit = 0;
				for (int i = 1; i <= equivalentedScorePoints; i++) {
					// With 4 points, a 2 s span and the default ease-in-out curve, the second
					// spawn falls at fraction 0.5, giving 1 s, and the last at 2 s; Max clamps
					// negative curve values to 0.
					timeOfEmit = Mathf.Max (0, emitsOverTimeSpan.Evaluate ((float)i / (float)equivalentedScorePoints) * emitsTimeSpan);
					Invoke ("InstantiateScorePoint", timeOfEmit);
				}
			} else {
				//Instantiate all score points at the same time
				for (int i = 0; i < equivalentedScorePoints; i++) {
					InstantiateScorePoint ();
				}
				//Show the score text, which represents the number of all possible score points (not the equivalented score points).
				//Show it AFTER all scorePoints have been emitted. 
				ShowDestroyedMultiplierText();
			}
		} 

	}

	void InstantiateScorePoint () {
		// The multiplier is always 1, 2 or 3, so exactly one prefab is added and Count - 1 indexes
		// it.
		if (multiplier == 3) {
			scorePointsGOs.Add (Instantiate (scorePoint_x3_prefab));
		}
		if (multiplier == 2) {
			scorePointsGOs.Add (Instantiate (scorePoint_x2_prefab));
		}
		if (multiplier == 1) {
			scorePointsGOs.Add (Instantiate (scorePoint_x1_prefab));
		}
		//Make it child of GO Accumulator
		scorePointsGOs[scorePointsGOs.Count -1].transform.parent = scorePointsAccumulator_GO.transform;
		//Change its inital position to that of the ScorePointsEmitter
		scorePointsGOs[scorePointsGOs.Count -1].transform.position = transform.position;
		//Set references for Kick and GoTo script (aircraft's the source for pos and rot, and target = aircraft)
		scorePointsGOs[scorePointsGOs.Count -1].GetComponent<Kick> ().rotationRelativeGameObject = player;
		scorePointsGOs[scorePointsGOs.Count -1].GetComponent<GoToTarget> ().target = player;
		//Set score earned per val
		ScorePointController scorePointController = scorePointsGOs [scorePointsGOs.Count - 1].GetComponent<ScorePointController> ();
		// Each point carries the multiplier, sound name and equivalence so the value it awards
		// matches this emitter.
		scorePointController.SetMultiplier (multiplier);
		scorePointController.scoreEarned_sound = scoreEarned_sound;
		scorePointController.SetEquivalence (equivalence);

	}


	public void ShowDestroyedMultiplierText () {
		//Move ScorePoints emiter to accumulator, so it is static, shows the necessary bonus (GM class) and is not affected by the multiplier transition animations
		transform.parent = destroyedEmitters_accumulator.transform;
		transform.localScale = defaultScale;
		gameObject.SetLayer (multiplierCircle_destructionLayerIndex);

		//Show the score of the current multiplier
		multiplierCircle_x3_textMesh.text = (scorePoints * multiplier).ToString();
		multiplierCircle_x2_textMesh.text = (scorePoints * multiplier).ToString();
		multiplierCircle_x1_textMesh.text = (scorePoints * multiplier).ToString();

		//I need to set the anlges of the text to defined angles because the circles are parents of the mesh renderer and hence accumulator 
		multiplierCircle_x3_textMesh.transform.eulerAngles = new Vector3(multiplierCircle_x3_textMesh.transform.eulerAngles.x, multiplierCircle_x3_textMesh.transform.eulerAngles.y, 0);
		multiplierCircle_x2_textMesh.transform.eulerAngles = new Vector3(multiplierCircle_x2_textMesh.transform.eulerAngles.x, multiplierCircle_x2_textMesh.transform.eulerAngles.y, 0);
		multiplierCircle_x1_textMesh.transform.eulerAngles = new Vector3(multiplierCircle_x1_textMesh.transform.eulerAngles.x, multiplierCircle_x1_textMesh.transform.eulerAngles.y, 0);

		if (multiplier == 3) {
			multiplierCircle_x3_textMesh.gameObject.SetActive (true);
			multiplierCircle_x3_textMesh.gameObject.SetLayer (multiplierCircle_destructionLayerIndex);
			// The text's grandparent is moved to the same layer, which assumes the text sits two
			// levels under it.
			multiplierCircle_x3_textMesh.transform.parent.parent.gameObject.SetLayer (multiplierCircle_destructionLayerIndex);
			// A negative score still shows its text but plays no sound.
			if (scorePoints > 0) {
				MasterAudio.PlaySoundAndForget (multiplier_x3_emitSound);
			}
		}
		if (multiplier == 2) {
			multiplierCircle_x2_textMesh.gameObject.SetActive (true);
			multiplierCircle_x2_textMesh.gameObject.SetLayer (multiplierCircle_destructionLayerIndex);
			multiplierCircle_x2_textMesh.transform.parent.parent.gameObject.SetLayer (multiplierCircle_destructionLayerIndex);
			if (scorePoints > 0) {
				MasterAudio.PlaySoundAndForget (multiplier_x2_emitSound);
			}
		}
		if (multiplier == 1) {
			multiplierCircle_x1_textMesh.gameObject.SetActive (true);
			multiplierCircle_x1_textMesh.gameObject.SetLayer (multiplierCircle_destructionLayerIndex);
			multiplierCircle_x1_textMesh.transform.parent.parent.gameObject.SetLayer (multiplierCircle_destructionLayerIndex);
			if (scorePoints > 0) {
				MasterAudio.PlaySoundAndForget (multiplier_x1_emitSound);
			}
		}
	}
}
