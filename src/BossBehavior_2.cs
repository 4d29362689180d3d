/*
 * Drives a two-phase boss: after an intro move it oscillates around its arrival point, while its
 * wings open and close on a timer chain built from Invoke calls. Each opening slides out the wing
 * gunners and drops warning crosshairs on the player's position, and each closing schedules a shot
 * from the core gunner. OpenWings and CloseWings reschedule each other only while phase is 1. Once
 * both wing-gunner background sprites are destroyed, phase 2 destroys the phase-1 core, makes the
 * phase-2 core hittable, closes the wings and restarts the oscillation with a new offset.
 * Destroying the boss asks the level delimiter object to end the level.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class BossBehavior_2 : MonoBehaviour
{
	[Header ("Intro Settings")]
	public Vector2 intro_destination;
	public float intro_duration;
	public Ease intro_easeType;


	[Header ("yoyo Movement Settings")]
	public Vector2 yoyoMovement_offset;
	public float yoyoMovement_duration;
	public Ease yoyoMovement_easeType;

	/// <summary>
	/// Kept so ActivateLastPhase can kill whichever oscillation tween is running; either may still
	/// be null if the intro or the first half-swing has not finished.
	/// </summary>
	Tweener start_yoyoMovement_tweener;
	Tweener looped_yoyoMovement_tweener;


	[Header ("Wings Movement Settings")]
	public GameObject wingRight;
	public GameObject wingLeft;

	[Space (5)]
	public Vector2 wingRight_open_movementPosition;
	public Vector2 wingLeft_open_movementPosition;

	[Space (5)]
	public Vector2 wingRight_close_movementPosition;
	public Vector2 wingLeft_close_movementPosition;

	[Space (5)]
	public float wingsMovement_delay;

	[Space (5)]
	public float wingsMovement_open_duration;
	public float wingsMovement_close_duration;

	[Space (5)]
	public float wingsMovement_open_stayDuration;
	public float wingsMovement_close_stayDuration;

	[Space (5)]
	public Ease wingsMovement_open_easeType;
	public Ease wingsMovement_close_easeType;


	[Header ("Wing Gunners Settings")]
	public SpriteRenderer wingGunners_BG_SP_right;
	public SpriteRenderer wingGunners_BG_SP_left;
	public SpriteRenderer wingGunners_SP_right;
	public SpriteRenderer wingGunners_SP_left;

	[Space (5)]
	public Collider2D wingGunners_BG_col_right;
	public Collider2D wingGunners_BG_col_left;

	[Space (5)]
	public DOTweenAnimation wingGunners_BG_ScorePointsEmitter_right;
	public DOTweenAnimation wingGunners_BG_ScorePointsEmitter_left;

	[Space (5)]
	public EnemyGunnerController wingGunners_gunnerController_right;
	public EnemyGunnerController wingGunners_gunnerController_left;

	[Space (5)]
	public Vector2 wingGunners_open_position;
	public float wingGunners_open_delay;
	public float wingGunners_open_duration;
	public Ease wingGunners_open_easeType;

	[Space (5)]
	public GameObject warningCrosshair_prefab;
	public int warningCrosshairs_number;
	public float warningCrosshairs_interval;
	public float warningCrosshairs_delayFromWingsOpen;

	public TemporaryObjectsCreator temporaryObjectsCreator;

	public GameObject bossObjectsAccumulator;
	GameObject player;


	[Space (10)]
	public int wingGunner_hidden_sortingOrder = -4;
	public int wingGunner_shown_sortingOrder = 10;

	[Header ("Phase1 Gunner Settings")]
	public EnemyGunnerController phase1_gunnerController;
	public float phase1_gunner_fireDelay = 2;


	[Header ("Phase1 Core Destruction Settings")]
	public EnemyDestroyer phase1Core_enemyDestroyer;


	[Header ("Phase 2 Settings")]
	public GameObject phase2_core;
	public Vector2 phase2_yoyoMovement_offset;


	[Header ("Audio Settings")]
	public string wingsMovement_open_sound;
	public string wingsMovement_close_sound;


	Invincibility playerInvincibility;


	LevelStartEndTriggerer levelStartEndTriggerer; // * To end the level after this enemy explodes
	[Header ("End Level Settings")]
	public float endLevelDelay = 1.5f;


	Collider2D coreCollider;


	/// <summary>
	/// Stays 1 until ActivateLastPhase sets it to 2; the wing cycle and the phase-1 gunner only
	/// reschedule themselves while it is 1.
	/// </summary>
	int phase = 1;


	void Awake ()
	{
		// The phase-2 core cannot be hit until ActivateLastPhase turns this collider back on.
		coreCollider = phase2_core.GetComponent<Collider2D> ();
		coreCollider.enabled = false;


		player = GameObject.Find ("Aircraft");
		playerInvincibility = player.GetComponent<Invincibility> ();


		// Optional: if this object is absent, OnDestroy triggers no level end.
		GameObject levelDelimiters = GameObject.Find ("LevelDelimiters");
		if (levelDelimiters)
		{
			levelStartEndTriggerer = levelDelimiters.GetComponent<LevelStartEndTriggerer> ();
		}
	}


	void Start ()
	{
		// Absolute move to intro_destination; the oscillation starts only when it completes, so
		// the swing is centred on this arrival point.
		transform.DOMove (intro_destination, intro_duration).SetRelative (false).SetEase (intro_easeType)
			.OnComplete (StartYoyoMovement);


		// Starts the open/close cycle on its own timer, independent of the intro tween, so the
		// wings may open while the boss is still moving in.
		Invoke ("OpenWings", wingsMovement_delay);


		// Gunner sprites start fully transparent and their background colliders off;
		// ActivateWingGunners fades them in and FullyShowWingGunners_SP enables the colliders.
		if (wingGunners_SP_right)
		{
			wingGunners_SP_right.color = new Color (wingGunners_SP_right.color.r, wingGunners_SP_right.color.g, wingGunners_SP_right.color.b, 0);
		}


		if (wingGunners_SP_left)
		{
			wingGunners_SP_left.color = new Color (wingGunners_SP_left.color.r, wingGunners_SP_left.color.g, wingGunners_SP_left.color.b, 0);
		}


		if (wingGunners_BG_SP_right)
		{
			wingGunners_BG_SP_right.color = new Color (wingGunners_BG_SP_right.color.r, wingGunners_BG_SP_right.color.g, wingGunners_BG_SP_right.color.b, 0);
		}


		if (wingGunners_BG_SP_left)
		{
			wingGunners_BG_SP_left.color = new Color (wingGunners_BG_SP_left.color.r, wingGunners_BG_SP_left.color.g, wingGunners_BG_SP_left.color.b, 0);
		}


		if (wingGunners_BG_col_right)
		{
			wingGunners_BG_col_right.enabled = false;
		}


		if (wingGunners_BG_col_left)
		{
			wingGunners_BG_col_left.enabled = false;
		}
	}


	/// <summary>
	/// Called on entering phase 2: slides local X back to 0 over half a period, then starts a fresh
	/// swing, so the new offset is measured from the centre. Y is not reset.
	/// </summary>
	void PrepareYoyoMovement ()
	{
		transform.DOLocalMoveX (0, yoyoMovement_duration / 2).SetEase (yoyoMovement_easeType)
			.OnComplete (StartYoyoMovement);
	}


	/// <summary>
	/// Moves by +offset in half the period, then hands off to the full-swing loop at the same
	/// speed. For example, offset (2,0) with duration 4 goes +2 in 2 s, then swings 4 units every 4
	/// s between +2 and -2 around the start.
	/// </summary>
	void StartYoyoMovement ()
	{
		start_yoyoMovement_tweener = transform.DOLocalMove (yoyoMovement_offset, yoyoMovement_duration / 2).SetEase (yoyoMovement_easeType).SetRelative (true)
			.OnComplete (StartLoopedYoyoMovement);
	}


	/// <summary>
	/// A relative move of -2×offset, looped forever as a yoyo; an infinite loop never completes, so
	/// only Kill stops it.
	/// </summary>
	void StartLoopedYoyoMovement ()
	{
		looped_yoyoMovement_tweener = transform.DOLocalMove (-2 * yoyoMovement_offset, yoyoMovement_duration).SetEase (yoyoMovement_easeType).SetRelative (true)
			.SetLoops (-1, LoopType.Yoyo);
	}


	void Update ()
	{
		// Destroyed Unity objects compare equal to null, so phase 2 begins once both background
		// renderers are gone; leaving phase 1 makes this switch happen once.
		if (phase == 1)
		{
			bool activateLastPhase = false;

			if (wingGunners_BG_SP_right == null && wingGunners_BG_SP_left == null)
			{
				activateLastPhase = true;
			}

			if (activateLastPhase)
			{
				ActivateLastPhase ();
			}
		}
	}


	void ActivateLastPhase ()
	{
		// Set first so CloseWings below, and any pending FirePhase1Gunner, see phase 2 and
		// schedule nothing further.
		phase = 2;


		phase1Core_enemyDestroyer.DestroySelf(true, true, true, true, true, true, true, true, true, true, true);
		coreCollider.enabled = true;


		// Cancelling these pending calls stops any further opening or crosshair spawn after the
		// switch, so the CloseWings below leaves the wings shut.
		CancelInvoke ("CloseWings");
		CancelInvoke ("OpenWings");
		CancelInvoke ("CastWingGunnersWarningCrosshairs");
		CancelInvoke ("InstantiateWingGunnerWarningCrosshair");
		CloseWings ();


		if (start_yoyoMovement_tweener != null)
		{
			// Kill(false) stops the tween without jumping to its end value, leaving the boss where
			// it is for PrepareYoyoMovement.
			start_yoyoMovement_tweener.Kill (false);
		}


		if (looped_yoyoMovement_tweener != null)
		{
			looped_yoyoMovement_tweener.Kill (false);
		}


		// Overwrites the field itself, so every later StartYoyoMovement uses the phase-2 offset.
		yoyoMovement_offset = phase2_yoyoMovement_offset;
		PrepareYoyoMovement ();
	}


	/// <summary>
	/// In phase 1 each call re-arms the crosshairs, gunner activation and closing; each
	/// CancelInvoke keeps a repeated call from leaving duplicate pending calls.
	/// </summary>
	public void OpenWings ()
	{
		wingRight.transform.DOLocalMove (wingRight_open_movementPosition, wingsMovement_open_duration).SetEase (wingsMovement_open_easeType);
		wingLeft.transform.DOLocalMove (wingLeft_open_movementPosition, wingsMovement_open_duration).SetEase (wingsMovement_open_easeType);


		if (phase == 1)
		{
			CancelInvoke ("CastWingGunnersWarningCrosshairs");
			Invoke ("CastWingGunnersWarningCrosshairs", warningCrosshairs_delayFromWingsOpen);


			CancelInvoke ("ActivateWingGunners");
			Invoke ("ActivateWingGunners", wingGunners_open_delay);


			CancelInvoke ("CloseWings");
			Invoke ("CloseWings", wingsMovement_open_stayDuration);
		}


		MasterAudio.PlaySound (wingsMovement_open_sound);
	}


	/// <summary>
	/// Hides the wing gunners as the wings start closing; in phase 1 it schedules the core gunner's
	/// shot and the next opening, completing the OpenWings → CloseWings → OpenWings loop.
	/// </summary>
	void CloseWings ()
	{
		wingRight.transform.DOLocalMove (wingRight_close_movementPosition, wingsMovement_close_duration).SetEase (wingsMovement_close_easeType);
		wingLeft.transform.DOLocalMove (wingLeft_close_movementPosition, wingsMovement_close_duration).SetEase (wingsMovement_close_easeType);
		DeactivateWingGunners ();


		if (phase == 1)
		{
			CancelInvoke ("FirePhase1Gunner");
			Invoke ("FirePhase1Gunner", phase1_gunner_fireDelay);


			CancelInvoke ("OpenWings");
			Invoke ("OpenWings", wingsMovement_close_stayDuration);
		}


		MasterAudio.PlaySound (wingsMovement_close_sound);
	}


	/// <summary>
	/// Spawns one crosshair at once and the rest spaced by the interval: 3 with interval 0.5 spawns
	/// at 0, 0.5 and 1.0 s. A count of 0 or 1 still spawns the immediate one.
	/// </summary>
	void CastWingGunnersWarningCrosshairs ()
	{
		InstantiateWingGunnerWarningCrosshair ();
		for (int i = 1; i < warningCrosshairs_number; i++)
		{
			Invoke ("InstantiateWingGunnerWarningCrosshair", i * warningCrosshairs_interval);
		}
	}


	/// <summary>
	/// Each crosshair lands where the player is when it spawns, not where the player was when the
	/// cast began.
	/// </summary>
	void InstantiateWingGunnerWarningCrosshair ()
	{
		if (player)
		{
			GameObject go = temporaryObjectsCreator.Create (warningCrosshair_prefab, player.transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
			go.transform.parent = bossObjectsAccumulator.transform;
		}
	}


	/// <summary>
	/// The right background slides to wingGunners_open_position and the left to its X-mirrored
	/// point; collisions and firing wait for FullyShowWingGunners_SP, which runs after the same
	/// duration as the fades.
	/// </summary>
	void ActivateWingGunners ()
	{
		if (wingGunners_BG_SP_right)
		{
			wingGunners_BG_SP_right.transform.DOLocalMove (wingGunners_open_position, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}
		if (wingGunners_BG_SP_left)
		{
			wingGunners_BG_SP_left.transform.DOLocalMove (new Vector2 (-wingGunners_open_position.x, wingGunners_open_position.y), wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}


		if (wingGunners_SP_right)
		{
			wingGunners_SP_right.DOFade (1, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}
		if (wingGunners_SP_left)
		{
			wingGunners_SP_left.DOFade (1, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}


		if (wingGunners_BG_SP_right)
		{
			wingGunners_BG_SP_right.DOFade (1, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}
		if (wingGunners_BG_SP_left)
		{
			wingGunners_BG_SP_left.DOFade (1, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}


		CancelInvoke ("FullyShowWingGunners_SP");
		Invoke ("FullyShowWingGunners_SP", wingGunners_open_duration);
	}


	/// <summary>
	/// Only after the slide-in do the gunners draw in front, become hittable, show their score
	/// emitters and fire one wave each.
	/// </summary>
	void FullyShowWingGunners_SP ()
	{
		if (wingGunners_SP_right)
		{
			wingGunners_SP_right.sortingOrder = wingGunner_shown_sortingOrder;
		}
		if (wingGunners_SP_left)
		{
			wingGunners_SP_left.sortingOrder = wingGunner_shown_sortingOrder;
		}


		if (wingGunners_BG_col_right)
		{
			wingGunners_BG_col_right.enabled = true;
		}
		if (wingGunners_BG_col_left)
		{
			wingGunners_BG_col_left.enabled = true;
		}


		if (wingGunners_BG_ScorePointsEmitter_right)
		{
			wingGunners_BG_ScorePointsEmitter_right.gameObject.SetActive (true);
			wingGunners_BG_ScorePointsEmitter_right.DORestartById ("Appear");
		}
		if (wingGunners_BG_ScorePointsEmitter_left)
		{
			wingGunners_BG_ScorePointsEmitter_left.gameObject.SetActive (true);
			wingGunners_BG_ScorePointsEmitter_left.DORestartById ("Appear");
		}


		if (wingGunners_gunnerController_right)
		{
			wingGunners_gunnerController_right.ReleaseWave ();
		}
		if (wingGunners_gunnerController_left)
		{
			wingGunners_gunnerController_left.ReleaseWave ();
		}
	}


	/// <summary>
	/// Reverses the slide to X 0 and fades out, reusing the open duration and ease.
	/// FullyHideWingGunners_SP runs at once rather than after the fade, so the gunners stop being
	/// hittable as closing begins.
	/// </summary>
	void DeactivateWingGunners ()
	{
		if (wingGunners_BG_SP_right)
		{
			wingGunners_BG_SP_right.transform.DOLocalMove (new Vector2 (0, wingGunners_open_position.y), wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}
		if (wingGunners_BG_SP_left)
		{
			wingGunners_BG_SP_left.transform.DOLocalMove (new Vector2 (0, wingGunners_open_position.y), wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}


		if (wingGunners_SP_right)
		{
			wingGunners_SP_right.DOFade (0, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}
		if (wingGunners_SP_left)
		{
			wingGunners_SP_left.DOFade (0, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}


		if (wingGunners_BG_SP_right)
		{
			wingGunners_BG_SP_right.DOFade (0, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}
		if (wingGunners_BG_SP_left)
		{
			wingGunners_BG_SP_left.DOFade (0, wingGunners_open_duration).SetEase (wingGunners_open_easeType);
		}


		FullyHideWingGunners_SP ();
	}


	void FullyHideWingGunners_SP ()
	{
		if (wingGunners_SP_right)
		{
			wingGunners_SP_right.sortingOrder = wingGunner_hidden_sortingOrder;
		}
		if (wingGunners_SP_left)
		{
			wingGunners_SP_left.sortingOrder = wingGunner_hidden_sortingOrder;
		}


		if (wingGunners_BG_col_right)
		{
			wingGunners_BG_col_right.enabled = false;
		}
		if (wingGunners_BG_col_left)
		{
			wingGunners_BG_col_left.enabled = false;
		}


		if (wingGunners_BG_ScorePointsEmitter_right)
		{
			wingGunners_BG_ScorePointsEmitter_right.DORestartById ("Disappear");
		}
		if (wingGunners_BG_ScorePointsEmitter_left)
		{
			wingGunners_BG_ScorePointsEmitter_left.DORestartById ("Disappear");
		}
	}


	/// <summary>
	/// The phase check matters because ActivateLastPhase does not cancel this pending call.
	/// </summary>
	void FirePhase1Gunner ()
	{
		if (phase == 1)
		{
			phase1_gunnerController.ReleaseWave ();
		}
	}


	void OnDestroy ()
	{
		if (levelStartEndTriggerer && levelStartEndTriggerer.enabled)
		{
			levelStartEndTriggerer.EndLevelDelayed (endLevelDelay);
		}
	}


	/// <summary>
	/// Makes the player permanently invincible and closes the wings, which also disables the wing
	/// gunner colliders.
	/// </summary>
	public void OnMiniExplosions ()
	{
		playerInvincibility.EnablePermanently ();
		CloseWings ();
	}
}
