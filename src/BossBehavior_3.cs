/*
 * Drives a boss that moves in and then oscillates, while a central gunner swings back and forth on
 * a DOTween and Invoke chain. One set of gunners fires during each forward swing, and a second set
 * fires behind warning lasers after each return. Update watches the first set; when none remains
 * it switches to phase 2, which destroys the phase-1 core and lets the rotation cycle run out.
 * Destroying the boss asks the level delimiter object to end the level.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class BossBehavior_3 : MonoBehaviour
{
	[Header ("Intro Settings")]
	public Vector2 intro_destination;
	public float intro_duration;
	public Ease intro_easeType;


	[Header ("yoyo Movement Settings")]
	public Vector2 yoyoMovement_offset;
	public float yoyoMovement_duration;
	public Ease yoyoMovement_easeType;

	Tweener looped_yoyoMovement_tweener;


	[Header ("Central Gunner Rotation Settings")]
	public GameObject centralGunner;

	[Space(10)]
	public float centralGunnerRotation_duration;
	public float centralGunnerRotation_destination;


	public Ease centralGunnerRotation_easeType_forth;
	public AnimationCurve centralGunnerRotation_easeCurve_forth;

	public Ease centralGunnerRotation_easeType_back;
	public AnimationCurve centralGunnerRotation_easeCurve_back;

	public float centralGunnerRotation_startupDelay;
	public float centralGunnerRotation_delay;

	public RotateMode centralGunnerRotation_rotateMode;

	public float centralGunners_maxDelay;


	[Header ("Phase 2 Settings")]
	public EnemyDestroyer phase1Core_enemyDestroyer;


	Invincibility playerInvincibility;


	LevelStartEndTriggerer levelStartEndTriggerer; // * To end the level after this enemy explodes
	[Header ("End Level Settings")]
	public float endLevelDelay = 1.5f;


	[Header ("Central Gunners Shooting Settings")]
	public List<EnemyGunnerController> centralGunnersControllers_1 = new List<EnemyGunnerController> ();
	public List<EnemyGunnerController> centralGunnersControllers_2 = new List<EnemyGunnerController> ();

	public float centralGunnersShoot_delay = 2;


	[Header ("Central Gunners Warning Laser Settings")]
	public List<DOTweenAnimation> warningLasers_phase1 = new List<DOTweenAnimation> ();


	int phase = 1;


	/// <summary>
	/// Sign of the forward target angle, flipped by each back rotation so that successive forward
	/// swings alternate sides.
	/// </summary>
	float rotationDirection = 1;


	void Awake ()
	{
		// Assumes an object named Aircraft with an Invincibility component exists when Awake runs.
		playerInvincibility = GameObject.Find ("Aircraft").GetComponent<Invincibility> ();
		GameObject levelDelimiters = GameObject.Find ("LevelDelimiters");
		if (levelDelimiters)
		{
			levelStartEndTriggerer = levelDelimiters.GetComponent<LevelStartEndTriggerer> ();
		}
	}


	void Start ()
	{
		transform.DOMove (intro_destination, intro_duration).SetRelative (false).SetEase (intro_easeType)
			.OnComplete (StartYoyoMovement);


		Invoke ("RotateCentralGunnerForth", centralGunnerRotation_startupDelay);
	}


	void StartYoyoMovement ()
	{
		// Swings between the arrival point and the arrival point plus offset, not around the
		// arrival point; the loop never ends.
		transform.DOLocalMove (yoyoMovement_offset, yoyoMovement_duration).SetEase (yoyoMovement_easeType).SetRelative (true)
			.SetLoops (-1, LoopType.Yoyo);
	}


	void Update ()
	{
		if (phase == 1)
		{
			// Starts true, so an empty list counts as all destroyed and triggers phase 2 on the
			// first frame.
			bool activateLastPhase = true;
			for (int i = 0; i < centralGunnersControllers_1.Count; i++)
			{
				if (centralGunnersControllers_1[i] != null)
				{
					activateLastPhase = false;
					break;
				}
			}

			if (activateLastPhase)
			{
				ActivateLastPhase ();
			}
		}
	}


	void ActivateLastPhase ()
	{
		phase = 2;


		// Only the phase and the core change; the rotation cycle stops because
		// InvokeCentralGunnerRotation no longer reschedules, and both shooting methods check the
		// phase.
		phase1Core_enemyDestroyer.DestroySelf(true, true, true, true, true, true, true, true, true, true, true);
	}


	void RotateCentralGunnerForth ()
	{
		// With destination 90, forward swings alternate between 90 and -90. The first set fires
		// centralGunnersShoot_delay seconds after each swing starts, whether or not the swing has
		// finished.
		centralGunner.transform.DORotate (new Vector3 (0, 0, rotationDirection * centralGunnerRotation_destination), centralGunnerRotation_duration, centralGunnerRotation_rotateMode)
			.SetEase (centralGunnerRotation_easeCurve_forth)
			.OnComplete (RotateCentralGunnerBack);
		Invoke ("ShootCentralGunners_1", centralGunnersShoot_delay);
	}


	void RotateCentralGunnerBack ()
	{
		// Returns to the forward angle plus a random 0–360 offset, so the resting angle differs
		// each cycle; the flipped direction applies to the next forward swing.
		centralGunner.transform.DORotate (new Vector3 (0, 0, rotationDirection * centralGunnerRotation_destination + Random.Range (0f, 360f)), centralGunnerRotation_duration, centralGunnerRotation_rotateMode)
			.SetEase (centralGunnerRotation_easeCurve_back)
			.OnComplete (InvokeCentralGunnerRotation);


		rotationDirection *= -1;
	}


	void InvokeCentralGunnerRotation ()
	{
		if (phase == 1)
		{
			ShootCentralGunners_2 ();
			Invoke ("RotateCentralGunnerForth", centralGunnerRotation_delay);
		}
	}


	void ShootCentralGunners_1 ()
	{
		if (phase == 1)
		{
			for (int i = 0; i < centralGunnersControllers_1.Count; i++)
			{
				if (centralGunnersControllers_1[i] != null)
				{
					// Each surviving gunner fires after its own random delay between 0 and
					// centralGunners_maxDelay, spreading the shots out.
					centralGunnersControllers_1[i].ReleaseWaveDelayed (Random.Range (0, centralGunners_maxDelay));
				}
			}
		}
	}


	void ShootCentralGunners_2 ()
	{
		if (phase == 1)
		{
			for (int i = 0; i < centralGunnersControllers_2.Count; i++)
			{
				if (centralGunnersControllers_2[i] != null)
				{
					// warningLasers_phase1 is indexed in step with centralGunnersControllers_2, so
					// it needs at least as many entries. The laser restarts immediately, and the
					// wave is released with a delay of 1.
					warningLasers_phase1[i].DORestartById ("ShowLaser");
					centralGunnersControllers_2[i].ReleaseWaveDelayed (1);
				}
			}
		}
	}


	void OnDestroy ()
	{
		// Acts only if the delimiter object was found in Awake and its triggerer is enabled.
		if (levelStartEndTriggerer && levelStartEndTriggerer.enabled)
		{
			levelStartEndTriggerer.EndLevelDelayed (endLevelDelay);
		}
	}


	public void OnMiniExplosions ()
	{
		playerInvincibility.EnablePermanently ();
	}
}
