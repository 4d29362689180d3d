/*
 * Runs a two-phase boss fight as a chain of timed Invoke calls and DOTween tweens. After an intro
 * move, phase 1 loops through rounds: the boss blacks out, a fast roulette of saint-eye sprites
 * and sounds plays, and a final persistent eye picks one of three attacks, followed by a warning,
 * the attack, cleanup and a random wait. The shared saintEye_index carries the chosen eye through
 * every step, so each later call reads whatever value the last cast left. Phase 2 starts once
 * phase_1_GO is destroyed: a gunner alternates between following the aircraft and jumping to a
 * random offset angle, while camera effects track the boss on screen. Destroying the aircraft
 * cancels pending invokes by name, and destroying the boss ends the level.
 */
using UnityEngine;
using HighlightingSystem;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TouchControlsKit;
using DG.Tweening;
using System;
using Colorful;
using Rand = UnityEngine.Random;

/// <summary>
/// phase is 1 during the eye-roulette rounds, 2 once phase_1_GO is gone, and 3 after
/// OnMiniExplosions. Several scheduled methods check it, so stale calls from an earlier phase do
/// nothing.
/// </summary>
public class BossBehavior_5 : MonoBehaviour
{
	#region variables
	// Dependencies
	[Header("Dependencies")]
	public GameObject phase_1_GO;
	public GameObject phase_2_GO;
	public GameObject aircraft;
	GameObject globalHighScoreManager_GO;
	GlobalHighScoreManager globalHighScoreManager;
	public ScorePointsAccumulator aircraft_scorePointsAccumulator;
	
	// Intro
	[Header("Intro Settings")]
	public Vector2 intro_destination;
	public float intro_duration;
	public Ease intro_easeType;
	public SpriteAnimator eyeBlinkClose_spriteAnimator;
	
	// Yoyo Movement
	[Header("Yoyo Movement Settings")]
	public Vector2 yoyoMovement_offset;
	public float yoyoMovement_duration;
	public Ease yoyoMovement_easeType;
	[Space(10)]
	public float yoyo_durationOfPause = 2f, yoyo_durationOfResume = 2f;
	Tweener yoyoMovement_tweener;

	// Body Blacking
	[Space(10)]
	public float blackON_introDelay = 1f, blackON_minDelay = 1f, blackON_maxDelay = 2f;
	[Header("Body Blacking Events")]
	public DelayedEvent body_blackOFF_event, body_blackON_event;
	
	// Intro Ripple Effect
	[Space(10)]
	public RippleEffect introBlackOFF_rippleEffect;

	// Third Eye
	[Header("Third Eye Settings")]
	public DelayedEvent thirdEye_blackOFF_event;
	public DelayedEvent thirdEye_blackON_event;
	[Space(10)]
	public DelayedEvent thirdEye_Close_event;
	public DelayedEvent thirdEye_Open_event;
	[Space(10)]
	public DOTweenAnimation score_appearDisappear_tween;
	
	// Saint Eye Alternating Animation
	[Header("Saint Eyes Alternating Settings")]
	public float alternatingSaintEyes_delay = 1f;
	[Header("Attack Settings")]
	public List<float> attackWarnings_delayFromThirdEyeOpen = new List<float>();
	public List<float> attacks_delayFromThirdEyeOpen = new List<float>();
	/// <summary>
	/// Position in saintEyes_chainedIndices for the next round; it wraps back to 0 after the last
	/// entry.
	/// </summary>
	int saintEyes_chainedIndices_index = 0;
	public List<RippleEffect> attackRippleEffect = new List<RippleEffect>();
	public GameObject saintEyes_alternation_source;
	public List<GameObject> saintEyes_alternation_GOs = new List<GameObject>();
	public AnimationCurve saintEyeChoice_distributionCurve, saintEyeChoice_last_distributionCurve;
	[Space(10)]
	public ShieldSpawner player_shieldSpawner;
	public AnimationCurve saintEyeSoundVolume_curveOverCasts, saintEyeSoundPitch_curveOverCasts;
	public int sainEyes_amountOfSoundCasts; [Space(10)] public float sainEyeChoice_duration = 2.5f; public int sainEyes_amountOfCasts = 10;
	public AnimationCurve saintEyeChoice_soundDistributionCurve;
	public int sainEyes_last_amountOfSoundCasts; [Space(10)] public float sainEyeChoice_last_duration = 2.5f; public int sainEyes_last_amountOfCasts = 10;
	public AnimationCurve saintEyeChoice_last_soundDistributionCurve;
	float eyeCast_timeAtLastCast;
	public List<SaintEye_IndexHandle> saintEyes_chainedIndices = new List<SaintEye_IndexHandle>();
	int initialSaintEye_index = -1;

	// Persistent Saint Eye Final Choice Cast
	[Header("Final Choice Cast Settings")]
	public float saintEyeFinalChoice_delay = 0.75f;
	public List<GameObject> saintEyesFinalChoice_persistentGOs = new List<GameObject>();
	GameObject persistentSaintEyeCast_GO;
	public float thirdEye_Open_delayFromLastCast = 1f;
	[Space(10)]
	public string finalChoiceCast_sound;

	// Final Choice Cast Visual Screen FX
	[Space(10)]
	public List<Color> lastCastScreenFX_colorSources = new List<Color>();
	public List<Color> lastCastScreenFX_colorDestinations = new List<Color>();
	[Header("Last Cast Screen FX Settings")]
	public WhiteBalance lastCastScreenFX_whiteBalance;
	[Space(10)]
	public float lastCastScreenFX_delayFromThirdEyeOpen = 0f, lastCastScreenFX_duration = 0f;
	public Ease lastCastScreenFX_easeType;

	// Attack Pattern Control

	// Attack Behaviours
	// Ripple Effects
	public Transform attackRippleEffect_source;
	
	// Attack 2
	int attack_2_currentChosenIndex_index = 0;
	
	// Attack 3
	int attack_3_chosenIndex;
	
	// Screen FX
	[Space(10)] // Attack 2
	public LoFiPalette attack_2_lofiPalette;
	
	// Diverse Attacks
	[Space(10)]
	public List<GameObject> attacks_warning_prefabs = new List<GameObject>();
	[Space(10)]
	public List<GameObject> attacks_prefabs = new List<GameObject>();
	public List<GameObject> attacks_sources = new List<GameObject>();
	public List<float> attacks_finishedDelay = new List<float>();
	
	// Attack 2
	[Header("Attack 2 Settings")]
	public List<GameObject> attack_2_prefabs = new List<GameObject>();
	public List<GameObject> attack_2_warning_prefabs = new List<GameObject>();
	[Space(10)]
	public int attack_2_invokesNumber = 2;
	public float attack_2_invokesDelay = 0.5f;
	public float attack_2_furtherance = 0.5f;
	/// <summary>
	/// Random indices chosen when the eye-1 warning is shown; the warnings and the later strikes
	/// both read them in the same order.
	/// </summary>
	List<int> attack_2_chosenIndexes = new List<int>();

	// Attack 3
	[Header("Attack 3 Settings")]
	public List<GameObject> attack_3_prefabs = new List<GameObject>();
	public List<GameObject> attack_3_warning_prefabs = new List<GameObject>();
	[Space(10)]
	public float attack_3_furtherance = 0.5f;

	// Phase 2
	int phase = 1;
	
	// Intro Phase 2
	[Header("Phase 2 Intro Settings")]
	public Vector2 intro_phase2_destination;
	public float intro_phase2_duration;
	public Ease intro_phase2_easeType;
	
	/// <summary>
	/// Set by PrepareLastPhase so that a post-attack step still pending turns into a no-op.
	/// </summary>
	bool isPreparingLastPhase = false;
	
	// SwitchSprites During Trail
	public List<Sprite> phase2_sprites = new List<Sprite>();
	[Header("Phase 2 SwitchSprites Settings")]
	public SpriteRenderer phase2_spriteRenderer;
	[Space(10)]
	public List<Color> phase2_trailStep_colors = new List<Color>();
	public List<Color> phase2_trailStep_eyeCircle_colors = new List<Color>();
	public SpriteRenderer phase2_eyeCircle_spriteRenderer;

	// Following Camera's center effects
	[Header("Phase 2 Following Camera Effects")]
	public DelayedEvent phase2_followingCameraEffects_tweenerDelayedEvent_ON;
	public DelayedEvent phase2_followingCameraEffects_tweenerDelayedEvent_OFF;
	public RadialBlur phase2_followingCameraEffects_radialBlur;
	public ContrastVignette phase2_followingCameraEffects_contrastVignette;
	[Space(10)]
	public Vector2 phase2_followingCameraEffects_centerFactor;
	Vector2 screenSize_pixels;
	public Vector2 phase2_followingCameraEffects_centerOffset;

	// Gunner Rotation Follow
	[Header("Phase 2 Rotation Follow")]
	public RotateTowards phase2_gunner_rotateTowards;
	public float phase2_rotationFollowAfterJumpDelay = 1f;
	public float phase2_rotationFollow_minDuration = 2f;
	public float phase2_rotationFollow_maxDuration = 6f;

	// Gunner Rotation Jump
	[Header("Phase 2 Rotation Jump")]
	public GameObject phase2_gunnerJumpRotator;
	public float phase2_rotationJump_duration;
	public Ease phase2_rotationJump_ease;
	public RotateMode phase2_rotationJump_rotateMode;
	[Space(10)]
	public float phase2_rotationJump_excludedAngle = 25f;
	public float phase2_rotationJump_includedAngle = 50f;
	public List<GameObject> phase2_gunnerShootLines = new List<GameObject>();
	bool allowRotationJumping;
		
	// Thunder Strike Camera Effects
	[Header("Phase 2 Thunder Strike Camera Effects")]
	public CameraEffectsTriggerer cameraEffectsTriggerer;
	public Shaker camerasShaker;
	[Space(10)]
	public float phase2_thunderStrike_glitchTime = 0.3f;
	public float phase2_thunderStrike_invertTime = 0.3f;
	public float phase2_thunderStrike_grayscaleTime = 0.3f;
	public float phase2_thunderStrike_shakeDuration = 0.3f;
	public float phase2_thunderStrike_shakeIntensity = 0.3f;

	// Sound
	[Header("Audio Settings")]
	public string rippleEffect_sound;
	public string body_blackOFF_sound;
	public string body_blackON_sound;
	public string thirdEyeOpen_sound;

	Invincibility playerInvincibility;
	LevelStartEndTriggerer levelStartEndTriggerer;
	TemporaryObjectsCreator temporaryObjectsCreator;
	[Header("End Level Settings")]
	public float endLevelDelay = 1.5f;
	
	[Space(10)]
	public DelayedEvent phase2_sootLines_open_1;
	public DelayedEvent phase2_sootLines_open_2;
	public DelayedEvent phase2_sootLines_close_1;
	public DelayedEvent phase2_sootLines_close_2;
	/// <summary>
	/// Makes the aircraft-destroyed cleanup in Update run only once.
	/// </summary>
	bool onAircraftDestruction_cancelledInvokes = false;

	#endregion
	
	#region main_methods

	void Awake()
	{
		// "Aircraft" and "Systems" must exist in the scene, since GetComponent is called on their
		// Find results without a check. "LevelDelimiters" may be absent; levelStartEndTriggerer
		// then stays null, which OnDestroy tolerates.
		playerInvincibility = GameObject.Find("Aircraft").GetComponent<Invincibility>();

		GameObject levelDelimiters = GameObject.Find("LevelDelimiters");
		if (levelDelimiters)
		{
			levelStartEndTriggerer = levelDelimiters.GetComponent<LevelStartEndTriggerer>();
		}
		
		temporaryObjectsCreator = GameObject.Find("Systems").GetComponent<TemporaryObjectsCreator>();
	}

	void Start()
	{
		// SetRelative(false) makes the intro move go to absolute world coordinates. Only when it
		// completes does StartYoyoMovement begin the looping motion and the first phase-1 round.
		transform.DOMove (intro_destination, intro_duration).SetEase (intro_easeType).SetRelative(false).OnComplete (StartYoyoMovement);
		// Read once here for the phase-2 conversion in Update, so a later change of screen size is
		// not picked up.
		screenSize_pixels = HelperFunctions.GetScreenSize();

		// Seeds Unity's generator with the millisecond part of the current time, a value from 0 to
		// 999.
		Rand.seed = DateTime.Now.Millisecond;

		globalHighScoreManager_GO = GameObject.Find("GlobalHighScoreManager");
		if (globalHighScoreManager_GO)
		{
			globalHighScoreManager = globalHighScoreManager_GO.GetComponent<GlobalHighScoreManager>();
		}
	}

	void StartYoyoMovement ()
	{
		// SetRelative makes yoyoMovement_offset a displacement from the position the intro
		// reached, and a loop count of -1 repeats forever. The tweener is kept so its timeScale
		// can be tweened to pause and resume it, and so PrepareLastPhase can kill it.
		yoyoMovement_tweener = transform.DOLocalMove (yoyoMovement_offset, yoyoMovement_duration).SetEase (yoyoMovement_easeType).SetRelative ().SetLoops (-1, LoopType.Yoyo);
		body_blackOFF_event.Restart ();
		MasterAudio.PlaySoundAndForget (body_blackOFF_sound);
		introBlackOFF_rippleEffect.EmitRipple (attackRippleEffect_source.position);
		MasterAudio.PlaySoundAndForget (rippleEffect_sound);
		thirdEye_blackOFF_event.Restart ();
		eyeBlinkClose_spriteAnimator.enabled = true;
		score_appearDisappear_tween.DORestartById ("Introduce");
		// Starts the first phase-1 round; every later round is scheduled from Phase1_PostAttack
		// through DelayBlackON.
		Invoke ("BlackON", blackON_introDelay);
	}

	void Update ()
	{
		// Comparing phase_1_GO to null is Unity's destroyed-object check, so destroying that
		// object switches to phase 2 on the next frame. ActivateLastPhase sets phase to 2, so this
		// runs only once.
		if (phase == 1 && phase_1_GO == null)
		{
			ActivateLastPhase ();
		}
		
		if (phase == 2)
		{
			// Converts the phase-2 object's position to fractions of the screen. On a 1920x1080
			// screen, a screen point of (960, 270) gives (0.5, 0.25): the radial blur gets that
			// value and the vignette gets (0.5, 0.75), because its vertical axis is flipped.
			Vector2 screenSpacePoint = Camera.main.WorldToScreenPoint (phase_2_GO.transform.position);
			screenSpacePoint = new Vector2 (screenSpacePoint.x / screenSize_pixels.x, screenSpacePoint.y / screenSize_pixels.y);
			phase2_followingCameraEffects_contrastVignette.Center = new Vector2 (screenSpacePoint.x, 1f - screenSpacePoint.y);
			phase2_followingCameraEffects_radialBlur.Center = screenSpacePoint;
			// Measures how long the current rotation follow has run, so
			// Phase2_ResumeRotationJumpInvoke can schedule only the remaining time.
			if (rotationJumpTimer_updateTime)
			{
				rotationJumpTimer_elapsedTime += Time.deltaTime;
			}
		}
		
		// CancelInvoke by name only stops calls queued on this component, and each string must
		// match a method name exactly.
		if (!onAircraftDestruction_cancelledInvokes && aircraft == null)
		{
			onAircraftDestruction_cancelledInvokes = true;
			CancelInvoke ("BlackON");
			CancelInvoke ("AlternateSaintEyes");
			CancelInvoke ("CastSaintEye");
			CancelInvoke ("CastSaintEyeSound");
			CancelInvoke ("CastPersistentSaintEye");
			CancelInvoke ("OpenThirdEye");
			CancelInvoke ("DisplayAttackWarning");
			CancelInvoke ("Enable_LastCastScreenFX");
			CancelInvoke ("Phase_1_Attack");
			CancelInvoke ("Phase_1_Attack_2_CastWarning");
			CancelInvoke ("Phase_1_Attack_2_Execution");
			CancelInvoke ("Phase_1_Attack_3_Execution");
			CancelInvoke ("Phase_1_Attack_2_CastAttack");
			CancelInvoke ("Phase1_PostAttack");
			// Tweens the screen colours back using the current saintEye_index, so the colour lists
			// need an entry for that index even if no attack was running.
			Disable_LastCastScreenFX ();
			allowRotationJumping = false;
			CancelInvoke ("Phase2_StartRotationFollow");
			CancelInvoke ("Phase2_RotationJump");
		}
	}

	/// <summary>
	/// Schedules the next round after a random delay between blackON_minDelay and blackON_maxDelay;
	/// outside phase 1 nothing is scheduled, which ends the loop.
	/// </summary>
	void DelayBlackON ()
	{
		if (phase == 1)
		{
			Invoke ("BlackON", Rand.Range (blackON_minDelay, blackON_maxDelay));
		}
	}

	/// <summary>
	/// Begins a round: blacks out the body and third eye, hides the score, pauses shield spawning
	/// and, after alternatingSaintEyes_delay, starts the roulette.
	/// </summary>
	void BlackON ()
	{
		if (phase == 1)
		{
			body_blackON_event.Restart ();
			thirdEye_blackON_event.Restart ();
			score_appearDisappear_tween.DORestartById ("Disappear");
			Invoke ("AlternateSaintEyes", alternatingSaintEyes_delay);
			player_shieldSpawner.PauseSpawner ();
			
			MasterAudio.PlaySoundAndForget (body_blackON_sound);
		}
	}

	/// <summary>
	/// Schedules the whole roulette at once as delayed calls. Each cast waits duration times the
	/// curve value at i/n: with sainEyeChoice_duration 2.5, ten casts and a straight-line curve,
	/// casts land at 0, 0.25 … 2.25 s. The last group is offset by sainEyeChoice_duration and
	/// spread over sainEyeChoice_last_duration. The persistent eye follows both plus
	/// saintEyeFinalChoice_delay, e.g. 2.5 + 2.5 + 0.75 = 5.75 s.
	/// </summary>
	void AlternateSaintEyes ()
	{
		if (phase == 1)
		{
			// Reset cumulative delay
			sainEyeChoice_cumulativeDelay = 0f;
		
			// Reset sorting order
			castSaintEye_sortingOrder = 0;

			// Get corresponding chained list index
			saintEye_index = saintEyes_chainedIndices [saintEyes_chainedIndices_index++].index;
			// The chained list sets the start index of each round and is read in order; an empty
			// list throws on the read above.
			if (saintEyes_chainedIndices_index >= saintEyes_chainedIndices.Count)
			{
				saintEyes_chainedIndices_index = 0;
			}
			
			// Reset sound cast index
			castSound_index = 0;

			// Invoke GameObject casts (and animations)
			for (int i = 0; i < sainEyes_amountOfCasts; i++)
			{
				// Curve values between 0 and 1 keep each cast inside its window, and a cast count
				// of zero skips its loop.
				Invoke ("CastSaintEye", sainEyeChoice_duration * saintEyeChoice_distributionCurve.Evaluate ((float) i / (float) sainEyes_amountOfCasts));
			}
		
			// Invoke last GameObject casts (and animations)
			for (int i = 0; i < sainEyes_last_amountOfCasts; i++)
			{
				Invoke ("CastSaintEye", sainEyeChoice_duration + sainEyeChoice_last_duration * saintEyeChoice_last_distributionCurve.Evaluate ((float) i / (float) sainEyes_last_amountOfCasts));
			}
		
			// Invoke Saint Eye Sounds
			for (int i = 0; i < sainEyes_amountOfSoundCasts; i++)
			{
				Invoke ("CastSaintEyeSound", sainEyeChoice_duration * saintEyeChoice_soundDistributionCurve.Evaluate ((float) i / (float) sainEyes_amountOfSoundCasts));
			}
		
			// Invoke Last Saint Eye Sounds
			for (int i = 0; i < sainEyes_last_amountOfSoundCasts; i++)
			{
				Invoke ("CastSaintEyeSound", sainEyeChoice_duration + sainEyeChoice_last_duration * saintEyeChoice_last_soundDistributionCurve.Evaluate ((float) i / (float) sainEyes_last_amountOfSoundCasts));
			}

			// Invoke persistent GameObject cast (and animation)
			Invoke ("CastPersistentSaintEye", sainEyeChoice_duration + sainEyeChoice_last_duration + saintEyeFinalChoice_delay);
		}
	}

	// Alternation
	int saintEye_index;
	/// <summary>
	/// Rises by one per cast and is reset each round, so each newer roulette sprite draws above the
	/// earlier ones.
	/// </summary>
	int castSaintEye_sortingOrder;

	/// <summary>
	/// Advances saintEye_index modulo the roulette count before creating the sprite, so the first
	/// sprite shown is one past the round's start index. With three objects in each list, a start
	/// of 0 and 20 casts, the index ends at 20 mod 3 = 2, and CastPersistentSaintEye then turns it
	/// into 0.
	/// </summary>
	void CastSaintEye ()
	{
		// Index
		saintEye_index ++;
		// An empty roulette list makes this integer modulo throw DivideByZeroException.
		saintEye_index %= saintEyes_alternation_GOs.Count;

		// temporary instantiation
		GameObject saintEye = temporaryObjectsCreator.Create (saintEyes_alternation_GOs [saintEye_index], saintEyes_alternation_source.transform.position, 0f, TemporaryObjectsCreator.DestructionMethod.EternalTime);

		// Parent assignment
		saintEye.transform.parent = saintEyes_alternation_source.transform;
		
		// Sorting layer assignment
		saintEye.GetComponent<SpriteRenderer>().sortingOrder = castSaintEye_sortingOrder ++;
	}

	/// <summary>
	/// Counts sound casts in the current round; AlternateSaintEyes resets it.
	/// </summary>
	int castSound_index;
	float sainEyeChoice_cumulativeDelay;

	/// <summary>
	/// Plays the sound for whichever eye CastSaintEye last showed. The count is incremented first,
	/// so the normalized position runs from 1/N to 1: with 5 plus 5 sound casts, the first reads
	/// the volume and pitch curves at 0.1 and the last at 1.0.
	/// </summary>
	void CastSaintEyeSound ()
	{
		// Increment cast index
		castSound_index ++;

		float timeElapsedFromLastCast = Time.time - eyeCast_timeAtLastCast;
		eyeCast_timeAtLastCast = Time.time;

		float normalizedCast = (float) castSound_index / (float) (sainEyes_amountOfSoundCasts + sainEyes_last_amountOfSoundCasts);

		float customVolume = saintEyeSoundVolume_curveOverCasts.Evaluate (normalizedCast);
		float customPitch = saintEyeSoundPitch_curveOverCasts.Evaluate (normalizedCast);
		MasterAudio.PlaySoundAndForget (saintEye_sounds [saintEye_index], customVolume , customPitch);
	}

	[Space(10)]
	public List<string> saintEye_sounds = new List<string>();


	/// <summary>
	/// Advances saintEye_index once more using the persistent list's count. That value selects the
	/// warning, attack, colours and delays for the rest of the round. The created object is kept so
	/// Phase_1_Attack can enable its DelayedEvent, and the yoyo timeScale is tweened to 0 here.
	/// </summary>
	void CastPersistentSaintEye ()
	{
		// Index
		saintEye_index ++;
		saintEye_index %= saintEyesFinalChoice_persistentGOs.Count;

		// Persistent GameObject instantiation
		persistentSaintEyeCast_GO = temporaryObjectsCreator.Create (saintEyesFinalChoice_persistentGOs [saintEye_index], saintEyes_alternation_source.transform.position, 0f, TemporaryObjectsCreator.DestructionMethod.EternalTime);

		// Parent assignment
		persistentSaintEyeCast_GO.transform.parent = saintEyes_alternation_source.transform;
		
		// Shut-down attack warning
		thirdEye_blackOFF_event.Restart ();
		
		// Pause boss animation
		DOTween.To (() => yoyoMovement_tweener.timeScale, (x) => yoyoMovement_tweener.timeScale = x, 0f, yoyo_durationOfPause).SetEase (Ease.OutQuad);
		// (Let Third Eye sprite finish animation)

		// Play cast sound
		MasterAudio.PlaySoundAndForget (finalChoiceCast_sound);
		
		// Invoke Third Eye Open
		Invoke ("OpenThirdEye", thirdEye_Open_delayFromLastCast);
	}

	/// <summary>
	/// attackWarnings_delayFromThirdEyeOpen needs an entry for every index the persistent eye can
	/// produce.
	/// </summary>
	void OpenThirdEye ()
	{
		// Open Third Eye
		thirdEye_Open_event.Restart ();

		// Play eye open sound
		MasterAudio.PlaySoundAndForget (thirdEyeOpen_sound);
		
		// Display attack warning
		Invoke ("DisplayAttackWarning", attackWarnings_delayFromThirdEyeOpen[saintEye_index]);
	}

	/// <summary>
	/// Delays here count from this call, which itself ran attackWarnings_delayFromThirdEyeOpen
	/// after the eye opened. Each branch schedules Phase_1_Attack after
	/// attacks_delayFromThirdEyeOpen for its index. Eyes 1 and 2 also schedule their own execution
	/// step earlier by their furtherance, clamped at zero.
	/// </summary>
	void DisplayAttackWarning ()
	{
		// Screen FX
		Invoke ("Enable_LastCastScreenFX", lastCastScreenFX_delayFromThirdEyeOpen);

		// Attacks
		if (saintEye_index == 0)
		{
			// Atomic Strike
			// Instantiate
			GameObject atomicStrike_warning = Instantiate (attacks_warning_prefabs [saintEye_index]);
			atomicStrike_warning.transform.position = attacks_sources [saintEye_index].transform.position;
			atomicStrike_warning.transform.parent = attacks_sources [saintEye_index].transform;
			
			// Invoke attack
			Invoke ("Phase_1_Attack", attacks_delayFromThirdEyeOpen[saintEye_index]);
		}

		// Eye 1 picks attack_2_invokesNumber random warning indices; integer Range excludes its
		// upper bound, so each index fits the list.
		if (saintEye_index == 1)
		{
			// Atomic Strike
			// Instantiate
			attack_2_chosenIndexes.Clear ();
			attack_2_currentChosenIndex_index = 0;
			
			for (int i=0; i < attack_2_invokesNumber; i++)
			{
				attack_2_chosenIndexes.Add (Rand.Range (0, attack_2_warning_prefabs.Count));
				// With two invokes, attack_2_invokesDelay 0.5, an attack delay of 3 and a
				// furtherance of 0.5: warnings come at 0.5 and 1.0 s, execution at 2.5 s, strikes
				// at 3.0 and 3.5 s, and Phase_1_Attack at 3.0 s.
				Invoke ("Phase_1_Attack_2_CastWarning", (i+1) * attack_2_invokesDelay);
			}
			   
			// Atomic Strike
			// Invoke attack
			Invoke ("Phase_1_Attack_2_Execution", Mathf.Max (attacks_delayFromThirdEyeOpen[saintEye_index] - attack_2_furtherance, 0f));
			Invoke ("Phase_1_Attack", attacks_delayFromThirdEyeOpen[saintEye_index]);
		}
		
		if (saintEye_index == 2)
		{
			// Redemption Attack
			// Instantiate
			attack_3_chosenIndex = Rand.Range (0, attack_3_warning_prefabs.Count);
			Phase_1_Attack_3_CastWarning ();
			
			// Invoke attack
			Invoke ("Phase_1_Attack_3_Execution", Mathf.Max (attacks_delayFromThirdEyeOpen[saintEye_index] - attack_3_furtherance, 0f));
			Invoke ("Phase_1_Attack", attacks_delayFromThirdEyeOpen[saintEye_index]);
		}
	}
	
	/// <summary>
	/// Reads the next chosen index and advances the shared counter. Every warning should fire
	/// before Phase_1_Attack_2_Execution resets the counter, or warnings and strikes read shifted
	/// entries.
	/// </summary>
	void Phase_1_Attack_2_CastWarning ()
	{
		GameObject atomicStrike_warning = Instantiate (attack_2_warning_prefabs [attack_2_chosenIndexes[attack_2_currentChosenIndex_index]]);
		atomicStrike_warning.transform.parent = attacks_sources [saintEye_index].transform;
		attack_2_currentChosenIndex_index ++;
	}
	
	void Phase_1_Attack_3_CastWarning ()
	{
		GameObject attack_3_warning = Instantiate (attack_3_warning_prefabs [attack_3_chosenIndex]);
		attack_3_warning.transform.parent = attacks_sources [saintEye_index].transform;
	}

	/// <summary>
	/// Tweens the white balance toward the current eye's destination colour. The LoFi palette is
	/// only used for eye 1 and starts from 0, so it fades in.
	/// </summary>
	void Enable_LastCastScreenFX ()
	{
		lastCastScreenFX_whiteBalance.enabled = true;
		DOTween.To (() => lastCastScreenFX_whiteBalance.White, (x) => lastCastScreenFX_whiteBalance.White = x, lastCastScreenFX_colorDestinations [saintEye_index], lastCastScreenFX_duration).SetEase (lastCastScreenFX_easeType);

		// LoFi palette transition
		if (attack_2_lofiPalette != null && saintEye_index == 1)
		{
			attack_2_lofiPalette.enabled = true;
			attack_2_lofiPalette.Amount = 0f;
			DOTween.To (() => attack_2_lofiPalette.Amount, (x) => attack_2_lofiPalette.Amount = x, 1f, lastCastScreenFX_duration).SetEase (lastCastScreenFX_easeType);
		}
	}

	/// <summary>
	/// Reverses Enable_LastCastScreenFX toward the source colour; both components are switched off
	/// only when the white-balance tween completes.
	/// </summary>
	void Disable_LastCastScreenFX ()
	{
		DOTween.To (() => lastCastScreenFX_whiteBalance.White, (x) => lastCastScreenFX_whiteBalance.White = x, lastCastScreenFX_colorSources [saintEye_index], lastCastScreenFX_duration).SetEase (lastCastScreenFX_easeType).OnComplete (Disable_LastCastScreenFXComponent);

		// LoFi palette transition
		if (attack_2_lofiPalette != null && saintEye_index == 1)
		{
			attack_2_lofiPalette.Amount = 1f;
			DOTween.To (() => attack_2_lofiPalette.Amount, (x) => attack_2_lofiPalette.Amount = x, 0f, lastCastScreenFX_duration).SetEase (lastCastScreenFX_easeType);
		}
	}

	/// <summary>
	/// The null checks skip components that Unity has already destroyed by the time the tween
	/// completes.
	/// </summary>
	void Disable_LastCastScreenFXComponent ()
	{
		if (lastCastScreenFX_whiteBalance != null)
		{
			lastCastScreenFX_whiteBalance.enabled = false;
		}
		
		if (attack_2_lofiPalette != null)
		{
			attack_2_lofiPalette.enabled = false;
		}
	}
	
	/// <summary>
	/// Resets the counter so the strikes reuse the warnings' chosen indices in the same order,
	/// spaced by attack_2_invokesDelay.
	/// </summary>
	void Phase_1_Attack_2_Execution ()
	{
		// Drops the call if saintEye_index has changed since it was scheduled;
		// Phase_1_Attack_3_Execution does the same for eye 2.
		if (saintEye_index == 1)
		{
			attack_2_currentChosenIndex_index = 0;
			for (int i = 0; i < attack_2_invokesNumber; i ++)
			{
				Invoke ("Phase_1_Attack_2_CastAttack", (i+1) * attack_2_invokesDelay);
			}
		}
	}

	void Phase_1_Attack_3_Execution ()
	{
		if (saintEye_index == 2)
		{
			Phase_1_Attack_3_CastAttack ();
		}
	}

	// Execute attack methods
	void Phase_1_Attack ()
	{
		// Invoke ripple effect
		attackRippleEffect [saintEye_index].EmitRipple (attackRippleEffect_source.position);
		// Enabling the persistent eye's DelayedEvent below needs CastPersistentSaintEye to have
		// run this round. The post-attack step follows after attacks_finishedDelay for the current
		// index.
		MasterAudio.PlaySoundAndForget (rippleEffect_sound);

		// Activate Persistent GameObject components (activate the True Eye here)
		persistentSaintEyeCast_GO.GetComponent<DelayedEvent> ().enabled = true;
		
		// Black OFF
		BlackOFF ();

		// Instantiate specified prefab
		if (saintEye_index == 0)
		{
			// Only eye 0's attack object is created here, at the source position; eyes 1 and 2
			// create theirs in their execution methods.
			GameObject atomicStrike = Instantiate (attacks_prefabs [saintEye_index]);
			atomicStrike.transform.position = attacks_sources [saintEye_index].transform.position;
			atomicStrike.transform.parent = attacks_sources [saintEye_index].transform;
		}
		
		// Invoke post attack method
		Invoke ("Phase1_PostAttack", attacks_finishedDelay [saintEye_index]);
	}

	/// <summary>
	/// Reads the next chosen index and advances the shared counter, in step with the warning
	/// caster.
	/// </summary>
	void Phase_1_Attack_2_CastAttack ()
	{
		GameObject atomicStrike = Instantiate (attack_2_prefabs [attack_2_chosenIndexes[attack_2_currentChosenIndex_index]]);
		atomicStrike.transform.parent = attacks_sources [saintEye_index].transform;

		attack_2_currentChosenIndex_index ++;
	}

	void Phase_1_Attack_3_CastAttack ()
	{
		GameObject atomicStrike = Instantiate (attack_3_prefabs [attack_3_chosenIndex]);
		atomicStrike.transform.parent = attacks_sources [saintEye_index].transform;
	}

	/// <summary>
	/// Outside phase 1 this does nothing.
	/// </summary>
	void BlackOFF ()
	{
		if (phase == 1)
		{
			body_blackOFF_event.Restart ();
			MasterAudio.PlaySoundAndForget (body_blackOFF_sound);
		}
	}

	// Execute post-attack methods
	void Phase1_PostAttack ()
	{
		// PrepareLastPhase does not cancel this call, so this flag is what stops it from
		// scheduling a new round.
		if (!isPreparingLastPhase)
		{
			// Tweens the yoyo timeScale back to 1 after CastPersistentSaintEye slowed it to 0,
			// then undoes the round's visuals and shield pause; DelayBlackON leads into the next
			// round.
			DOTween.To (() => yoyoMovement_tweener.timeScale, (x) => yoyoMovement_tweener.timeScale = x, 1f, yoyo_durationOfResume).SetEase (Ease.InOutQuad);
			thirdEye_Close_event.Restart ();
			score_appearDisappear_tween.DORestartById ("Appear");
			Disable_LastCastScreenFX ();
			player_shieldSpawner.ResumeSpawner ();
			DelayBlackON ();
		}
	}
	
	/// <summary>
	/// Cancels the phase-1 chain, restores screen FX and shields, stops the yoyo and moves the boss
	/// to the phase-2 spot in world coordinates. phase stays 1 until Update sees phase_1_GO
	/// destroyed.
	/// </summary>
	public void PrepareLastPhase ()
	{
		isPreparingLastPhase = true;
		
		CancelInvoke ("BlackON");
		CancelInvoke ("AlternateSaintEyes");
		CancelInvoke ("CastSaintEye");
		CancelInvoke ("CastSaintEyeSound");
		CancelInvoke ("CastPersistentSaintEye");
		CancelInvoke ("OpenThirdEye");
		CancelInvoke ("DisplayAttackWarning");
		CancelInvoke ("Enable_LastCastScreenFX");
		CancelInvoke ("Phase_1_Attack");
		CancelInvoke ("Phase_1_Attack_2_CastWarning");
		CancelInvoke ("Phase_1_Attack_2_Execution");
		CancelInvoke ("Phase_1_Attack_3_Execution");
		CancelInvoke ("Phase_1_Attack_2_CastAttack");

		Disable_LastCastScreenFX ();
		player_shieldSpawner.ResumeSpawner ();
		yoyoMovement_tweener.Kill ();
		transform.DOMove (intro_phase2_destination, intro_phase2_duration).SetEase (intro_phase2_easeType).SetRelative (false);
	}
	
	/// <summary>
	/// Called once from Update. Clears the preparing flag and turns on the camera effects that
	/// Update keeps centred on the boss.
	/// </summary>
	void ActivateLastPhase ()
	{
		isPreparingLastPhase = false;
		
		phase = 2;
		phase2_followingCameraEffects_radialBlur.enabled = true;
		phase2_followingCameraEffects_contrastVignette.enabled = true;
		phase2_followingCameraEffects_tweenerDelayedEvent_ON.Restart ();
	}

	/// <summary>
	/// One random index picks both the body colour and the eye-circle colour, so the two lists stay
	/// paired and the eye-circle list must be at least as long as the body list.
	/// </summary>
	public void Phase2_SwitchToNextSprite ()
	{
		phase2_spriteRenderer.sprite = phase2_sprites [Rand.Range (0, phase2_sprites.Count)];
		int randomColorIndex = Rand.Range (0, phase2_trailStep_colors.Count);
		phase2_spriteRenderer.color = phase2_trailStep_colors [randomColorIndex];
		phase2_eyeCircle_spriteRenderer.color = phase2_trailStep_eyeCircle_colors [randomColorIndex];
	}
	
	/// <summary>
	/// Starts the phase-2 loop of jump, then follow, then jump; allowRotationJumping also lets
	/// pause and resume take effect.
	/// </summary>
	public void Phase2_RotationJump_ForTheFirstTime ()
	{
		if (phase == 2)
		{
			allowRotationJumping = true;
			Phase2_RotationJump ();
		}
	}

	/// <summary>
	/// Aims the jump at the aircraft's current direction, offset by a random angle between the
	/// excluded and included angles to a random side. With the aircraft at 90 degrees and a draw of
	/// 30, the target is 120 or 60; with the defaults it is always at least 25 degrees off.
	/// </summary>
	void Phase2_RotationJump ()
	{
		if (phase == 2 && aircraft != null)
		{
			phase2_gunner_rotateTowards.enabled = false;
			
			// SHOOT LINES OFF
			for (int i=0; i < phase2_gunnerShootLines.Count; i++)
			{
				phase2_gunnerShootLines [i].SetActive (false);
			}
						
			// get angle to aircraft
			float angleTowardsAircraft = HelperFunctions.GetAngle ((aircraft.transform.position - phase_2_GO.transform.position));

			float includedAngle_random = Rand.Range (phase2_rotationJump_excludedAngle, phase2_rotationJump_includedAngle);
			// Integer Range excludes 2, so the side is 0 or 1 with equal odds.
			int randomSide = Rand.Range (0, 2);

			if (randomSide == 0)
			{
				angleTowardsAircraft += includedAngle_random;
			}

			else
			{
				angleTowardsAircraft -= includedAngle_random; 
			}

			// When the rotation completes, the follow step is scheduled; that step turns aiming
			// and the shoot lines back on.
			phase2_gunnerJumpRotator.transform.DORotate (new Vector3 (0f, 0f, angleTowardsAircraft), phase2_rotationJump_duration, phase2_rotationJump_rotateMode).SetEase (phase2_rotationJump_ease).OnComplete (Phase2_InvokeRotationFollow);
		}
	}

	/// <summary>
	/// Once OnMiniExplosions raises phase past 2, this check stops the loop.
	/// </summary>
	void Phase2_InvokeRotationFollow ()
	{
		if (phase == 2)
		{
			Invoke ("Phase2_StartRotationFollow", phase2_rotationFollowAfterJumpDelay);
		}
	}

	/// <summary>
	/// Follows the aircraft for a random time, then jumps. The duration is stored and the timer
	/// restarted so pause and resume can work out the remaining time.
	/// </summary>
	void Phase2_StartRotationFollow ()
	{
		if (phase == 2)
		{
			phase2_gunner_rotateTowards.enabled = true;
			
			// SHOOT LINES ON
			for (int i=0; i < phase2_gunnerShootLines.Count; i++)
			{
				phase2_gunnerShootLines [i].SetActive (true);
			}
			
			randomRotationFollowDuration = Rand.Range (phase2_rotationFollow_minDuration, phase2_rotationFollow_maxDuration);
			Invoke ("Phase2_RotationJump", randomRotationFollowDuration);

			rotationJumpTimer_elapsedTime = 0f;
			rotationJumpTimer_updateTime = true;
		}
	}

	/// <summary>
	/// The chosen follow time, and the part already spent, which Update measures while
	/// rotationJumpTimer_updateTime is on.
	/// </summary>
	float randomRotationFollowDuration;
	float rotationJumpTimer_elapsedTime;
	bool rotationJumpTimer_updateTime;
	/// <summary>
	/// These flags make pause and resume alternate: repeated calls of either are ignored until the
	/// other one runs.
	/// </summary>
	bool rotationJumpInvoke_paused;
	bool rotationJumpInvoke_resumed;

	/// <summary>
	/// Triggers glitch, negative and grayscale effects and a camera shake, each with its own
	/// duration.
	/// </summary>
	public void Phase2_ThunderStrikeEffects ()
	{
		cameraEffectsTriggerer.UseEffect ("glitch", phase2_thunderStrike_glitchTime);
		cameraEffectsTriggerer.UseEffect ("negative", phase2_thunderStrike_invertTime);
		cameraEffectsTriggerer.UseEffect ("grayscale", phase2_thunderStrike_grayscaleTime);
		camerasShaker.ShakeOrder (phase2_thunderStrike_shakeIntensity, phase2_thunderStrike_shakeDuration);
	}

	/// <summary>
	/// Cancels the pending jump and freezes the follow timer.
	/// </summary>
	public void Phase2_PauseRotationJumpInvoke ()
	{
		if (phase == 2 && allowRotationJumping && !rotationJumpInvoke_paused)
		{
			CancelInvoke ("Phase2_RotationJump");
			rotationJumpTimer_updateTime = false;
			rotationJumpInvoke_paused = true;
			rotationJumpInvoke_resumed = false;
		}
	}

	public void Phase2_ResumeRotationJumpInvoke ()
	{
		if (phase == 2 && allowRotationJumping && !rotationJumpInvoke_resumed)
		{
			// Schedules only the remaining follow time: with a 5 s follow paused after 3.2 s, the
			// jump comes 1.8 s after resuming.
			Invoke ("Phase2_RotationJump", randomRotationFollowDuration - rotationJumpTimer_elapsedTime);
			rotationJumpTimer_updateTime = true;
			rotationJumpInvoke_paused = false;
			rotationJumpInvoke_resumed = true;
		}
	}

	/// <summary>
	/// Open states of the two shoot lines, set through the two methods below; OnMiniExplosions
	/// reads them.
	/// </summary>
	bool shootLine1_isOpen;
	bool shootLine2_isOpen;

	/// <summary>
	/// Only the values 1 and 2 are recognised; any other value is ignored.
	/// </summary>
	public void Phase2_SetShootLineIsOpen (int shootLine_index)
	{
		if (shootLine_index == 1)
		{
			shootLine1_isOpen = true;
		}
		
		if (shootLine_index == 2)
		{
			shootLine2_isOpen = true;
		}
	}

	public void Phase2_SetShootLineIsClosed (int shootLine_index)
	{
		if (shootLine_index == 1)
		{
			shootLine1_isOpen = false;
		}
		
		if (shootLine_index == 2)
		{
			shootLine2_isOpen = false;
		}
	}

	#endregion

	#region other_methods

	/// <summary>
	/// Ends phase 2: the player becomes permanently invincible, jumps stop, each shoot line is
	/// handled by its state, the camera effects are turned off and phase goes from 2 to 3. That
	/// stops Update's phase-2 work and the phase checks in the jump loop.
	/// </summary>
	public void OnMiniExplosions ()
	{
		playerInvincibility.EnablePermanently ();
		allowRotationJumping = false;
		
		// An open line has its close event's GameObject deactivated; a closed line has its open
		// event restarted.
		if (shootLine1_isOpen)
		{
			phase2_sootLines_close_1.gameObject.SetActive (false);
		}
		
		else
		{
			phase2_sootLines_open_1.Restart ();
		}
		
		if (shootLine2_isOpen)
		{
			phase2_sootLines_close_2.gameObject.SetActive (false);
		}
		
		else
		{
			phase2_sootLines_open_2.Restart ();
		}
		
		phase2_followingCameraEffects_tweenerDelayedEvent_OFF.Restart ();
		phase++;
	}

	/// <summary>
	/// Ends the level after endLevelDelay, but only if the triggerer was found in Awake and is
	/// enabled.
	/// </summary>
	void OnDestroy ()
	{
		// Play level ending if the Level Begin/End triggerer is in the level (in first level, there isn't one)
		if (levelStartEndTriggerer && levelStartEndTriggerer.enabled)
		{
			levelStartEndTriggerer.EndLevelDelayed (endLevelDelay);
		}
	}
	#endregion

	/// <summary>
	/// Wraps one index so the inspector shows it as a slider from 0 to 2, one value per eye; Range
	/// limits only inspector editing.
	/// </summary>
	[Serializable]
	public class SaintEye_IndexHandle
	{
		[Range(0, 2)]
		public int index;
	}
}
