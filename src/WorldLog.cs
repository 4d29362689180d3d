/*
 * Runs a world-log menu with three modes: a strip of numbered entries that Right and Left step
 * through, a description panel for the selected entry, and a content view that opens when Fire is
 * pressed and released, scrolls with Up and Down, and closes with Exit. Update polls input every
 * frame. The strip_allowInput and entryContent_allowInput flags decide which mode's keys it reads.
 * Each transition runs on Invoke timers and DOTween callbacks, and the last step of each hands
 * input back. Entry data comes from WorldLogEntriesManager: strip_entry_index is a zero-based
 * index into entries, and Contains_LogNumber is asked about index+1 as a one-based log number to
 * tell unlocked entries from locked ones.
 */
using System.Collections.Generic;
using UnityEngine;
using Colorful;
using System;
using DG.Tweening;
using UnityEngine.UI;
using InControl;
using GameSparks.Api;
using GameSparks.Core;
using UnityEngine.Events;


/// <summary>
/// Start must run before anything else here, because it resolves every scene reference by
/// GameObject name. Strip input should be enabled only after Strip_ShowEntries has run, since a
/// Fire press reads entryDescription_referencer, which only Show_EntryDescription assigns.
/// </summary>
public class WorldLog : MonoBehaviour
{
	/// <summary>
	/// All of these are looked up by name in Start; if any named scene object is missing, Start
	/// throws and the menu never becomes usable.
	/// </summary>
	private WorldLogEntriesManager worldLogEntriesManager;
	private AchievementsManager achievementsManager;
	private Shaker camerasShaker;
	private Glitch cameraGlitch;
	/// <summary>
	/// Turned on together with cameraGlitch when an entry is exited, and turned off together with
	/// it by Disable_Glitch.
	/// </summary>
	private global::AlpacaSound.RetroPixel retroPixel;
	private MusicManager musicManager;
	private CameraEffectsTriggerer cameraEffectsTriggerer;

	[Header("Screen 1")]
	public DOTweenAnimation screen1_rightArrowTweener;

	[Serializable]
	public class EntryContent_TextWithTween
	{
		[HideInInspector]
		public Text entryContent_text;
		[HideInInspector]
		public Tweener entryContent_textScramble_tweener;
		public string entryContent_text_GO_name;
		public ScrambleMode entryContent_text_scramble_mode;
		public string entryContent_text_scramble_string;
	}


	[Header("Strip Settings")]
	public float strip_movement_transitionDuration = 0.1f;
	public float strip_movement_transitionDuration_offset = - 0.05f;
	public float strip_movement_maxTransitionDUration = 0.1f;
	/// <summary>
	/// Copy of the inspector value taken in Start; Update restores it at the start of every fresh
	/// hold, so a new hold does not inherit the sped-up value.
	/// </summary>
	private float strip_movement_initialTransitionDuration;
	[Space(10)]
	public float strip_movement_transitionDuration_arrows = 0.05f;
	public float strip_movement_transitionDuration_offset_arrows = 0.05f;
	public float strip_movement_maxTransitionDUration_arrows = 0.25f;
	private float strip_movement_initialTransitionDuration_arrows;
	[Space(10)]
	public float strip_lastFirstEntryReach_shakeIntensity = 0.15f;
	public float strip_lastFirstEntryReach_shakeTime = 0.15f;
	[Space(10)]
	public float strip_upDownMovement_shakeIntensity = 0.15f;
	public float strip_upDownMovement_shakeTime = 0.15f;
	[Space(10)]
	public DOTweenAnimation strip_mover;
	public GameObject strip_arrowUp_OFF;
	public GameObject strip_arrowUp_ON;
	public GameObject strip_arrowDown_OFF;
	public GameObject strip_arrowDown_ON;
	/// <summary>
	/// Master switch for strip navigation and Fire. It is cleared at the start of a step, on Fire
	/// release and while content is shown, and it is set again only when a chain ends or when the
	/// exit fade completes.
	/// </summary>
	private bool strip_allowInput;
	/// <summary>
	/// Set for the length of a chain of steps, so the opposite direction key is ignored until
	/// Strip_EndUpTransition or Strip_EndDownTransition clears it.
	/// </summary>
	private bool strip_transitioning_up;
	private bool strip_transitioning_down;

	/// <summary>
	/// Stops onStripMovement_event from firing when the strip is first populated;
	/// Strip_SetEntriesAvailability clears the flag after its first run.
	/// </summary>
	private bool firstTimeShowEntries = true;
	[Header("Strip Entries Settings")]
	public GameObject strip_entries_accumulator;
	public GameObject strip_entries_upToDown_prefab;
	public GameObject strip_entries_downToUp_prefab;
	/// <summary>
	/// The strip instance currently shown. Each step tells the previous instance to play its
	/// disappear event and then replaces it, without destroying it here.
	/// </summary>
	private GameObject strip_entries_instance;
	private WorldLogStripEntryReferencer strip_entries_instance_referencer;

	[Space(10)]
	public Color strip_centerEntry_availble_color;
	public Color strip_centerEntry_unavailble_color;
	public Color strip_entries_unavailble_color;
	public Color strip_entries_availble_color;

	[Header("Entry Description Settings")]
	public GameObject entryDescription_accumulator;

	[Space(10)]
	public GameObject entryDescription_unlocked_prefab;
	public GameObject entryDescription_locked_prefab;

	[Space(10)]
	public float entryDescription_pressZPressed_shakeIntensity;
	public float entryDescription_pressZPressed_shakeTime;
	public float entryDescription_pressZReleased_shakeIntensity;
	public float entryDescription_pressZReleased_shakeTime;
	private GameObject entryDescription_instance;
	private WorldLogEntryDescriptionReferencer entryDescription_referencer;
	/// <summary>
	/// True between a Fire press and its release on a description that has a press graphic. While
	/// it is true, Update skips navigation and only watches for the Fire release.
	/// </summary>
	private bool entryDescription_pressZ_pressed;

	/// <summary>
	/// Zero-based position in worldLogEntriesManager.entries. The number shown to the player is
	/// this value plus one.
	/// </summary>
	private int strip_entry_index;

	[Header("Entry Content Settings")]
	public GameObject entryContent_accumulator;
	public GameObject entryContent_prefab;
	private GameObject entryContent_instance;
	private WorldLogEntryContentReferencer entryContent_referencer;
	/// <summary>
	/// Two text setups share the content view: the alternative accumulator and lists are used when
	/// lastEntry is true, and the regular ones otherwise.
	/// </summary>
	private GameObject entryContent_text_accumulator;

	public List<EntryContent_TextWithTween> entryContent_texts = new List<EntryContent_TextWithTween>();
	private GameObject entryContent_text_alternative_accumulator;
	public List<EntryContent_TextWithTween> entryContent_texts_alternative = new List<EntryContent_TextWithTween>();

	[Space(10)]
	public float entryContent_text_delay;
	public float entryContent_text_scramble_duration;
	public Ease entryContent_text_scramble_easeType;
	public EntryContent_TextWithTween entryContent_text_nonColored;
	public EntryContent_TextWithTween entryContent_text_nonColored_alternative;
	/// <summary>
	/// Captured on the Fire press. Every later content step reads it to pick the regular or the
	/// alternative text set, so it must not change while content is open.
	/// </summary>
	private bool lastEntry;

	[Space(10)]
	public Vector3 entryContent_text_initialPosition;
	public float entryContent_textMovement_delay;
	public float entryContent_textMovement_duration;
	public Ease entryContent_textMovement_easeType;
	/// <summary>
	/// These two values are passed, as the points (0, this) and (100, the next field), to
	/// HelperFunctions.ImageOf along with the entry image's height; an entry without an image uses
	/// this value directly.
	/// </summary>
	public float entryContent_textMovement_yPositionAtimageHeightZero;
	public float entryContent_textMovement_yPositionAtimageHeightOneHundred;
	[HideInInspector]
	public Transform entryContent_textScroller;

	[Header("Entry Content Input Settings")]
	public float entryContent_scrollSpeed = 5f;
	public float entryContent_textScroller_speedMultiplier = 1f;
	private bool entryContent_pressingDown;
	private bool entryContent_pressingUp;
	private float entryContent_scrollProgress;
	/// <summary>
	/// Subtracted from the lower scroll bound computed in Update, so scrolling down stops this far
	/// before the full image-plus-text height.
	/// </summary>
	public float entryContent_scroll_heightThreshold = 1f;
	public float entryContent_scroll_image_pixelToHeight = 1f;
	public float entryContent_scroll_text_pixelToHeight = 1f;

	[Space(10)]
	public float entryContent_fadeOut_duration = 0.25f;
	public Ease entryContent_fadeOut_easeType = Ease.OutQuad;
	public float entryContent_fadeOut_showEntryDescription_delay = 0.1f;
	public float entryContent_fadeOut_shakeIntensity = 0.1f;
	public float entryContent_fadeOut_shakeTime = 0.1f;
	public float entryContent_fadeOut_glitchDuration = 0.1f;
	/// <summary>
	/// Set only when the text slide-in tween completes, and cleared on Exit, so scrolling and Exit
	/// are ignored while content is still arriving or leaving.
	/// </summary>
	private bool entryContent_allowInput;

	[Header("Events")]
	public UnityEvent onStripMovement_event;
	public UnityEvent onStripMovementPrevention_event;
	public UnityEvent onPressLockedEntry_event;
	public UnityEvent onReleaseUnlockedEntry_event;
	public UnityEvent onExitEntry_event;

	/// <summary>
	/// These swiping flags are only stored and reported in this class. Strip_ShowEntries sets plain
	/// swiping off and exit-key swiping on; opening content turns exit-key swiping off, and Exit
	/// turns it back on.
	/// </summary>
	private bool allowSwiping;
	private bool allowSwiping_withExitKey;

	public void AllowSwiping(bool allow = true)
	{
		allowSwiping = allow;
	}
	public bool PlayerIsAllowedToSwipe()
	{
		return allowSwiping;
	}

	public void AllowSwiping_WithExitKey(bool allow = true)
	{
		allowSwiping_withExitKey = allow;
	}
	public bool PlayerIsAllowedToSwipe_WithExitKey()
	{
		return allowSwiping_withExitKey;
	}

	/// <summary>
	/// Replays the tween whose id is "Disappear" on the screen-1 arrow.
	/// </summary>
	public void Screen1_Hide_RightArrow()
	{
		screen1_rightArrowTweener.DORestartById("Disappear");
	}

	void Start()
	{
		worldLogEntriesManager = GameObject.Find("WorldLogEntriesManager").GetComponent<WorldLogEntriesManager>();
		achievementsManager = GameObject.Find("AchievementsManager").GetComponent<AchievementsManager>();
		entryContent_text_accumulator = GameObject.Find("WorldLog_Text_Accumulator");
		entryContent_text_alternative_accumulator = GameObject.Find("WorldLog_Text_Alternative_Accumulator");
		entryContent_textScroller = GameObject.Find("WorldLog_Text_Scroller").transform;
		cameraGlitch = GameObject.Find("UI Camera NoEffects").GetComponent<Glitch>();
		retroPixel = GameObject.Find("UI Camera NoEffects").GetComponent<global::AlpacaSound.RetroPixel>();
		musicManager = GameObject.Find("MusicManager").GetComponent<MusicManager>();
		cameraEffectsTriggerer = GameObject.Find("Main Camera").GetComponent<CameraEffectsTriggerer>();

		for(int i = 0; i < entryContent_texts.Count; i++)
		{
			// Each layer is found by its configured child name under the accumulator and hidden,
			// so nothing shows until Show_EntryContent_Text turns it on.
			entryContent_texts[i].entryContent_text = GameObject.Find("WorldLog_Text_Accumulator").transform.Find(entryContent_texts[i].entryContent_text_GO_name).GetComponent<Text>();
			entryContent_texts[i].entryContent_text.gameObject.SetActive(false);
		}

		entryContent_text_nonColored.entryContent_text = GameObject.Find("WorldLog_Text_Accumulator").transform.Find(entryContent_text_nonColored.entryContent_text_GO_name).GetComponent<Text>();
		entryContent_text_nonColored.entryContent_text.gameObject.SetActive(false);

		for(int i = 0; i < entryContent_texts_alternative.Count; i++)
		{
			entryContent_texts_alternative[i].entryContent_text = GameObject.Find("WorldLog_Text_Alternative_Accumulator").transform.Find(entryContent_texts_alternative[i].entryContent_text_GO_name).GetComponent<Text>();
			entryContent_texts_alternative[i].entryContent_text.gameObject.SetActive(false);
		}

		entryContent_text_nonColored_alternative.entryContent_text = GameObject.Find("WorldLog_Text_Alternative_Accumulator").transform.Find(entryContent_text_nonColored_alternative.entryContent_text_GO_name).GetComponent<Text>();
		entryContent_text_nonColored_alternative.entryContent_text.gameObject.SetActive(false);

		camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();

		// Snapshots of the inspector durations; Strip_Transition_Up and Strip_Transition_Down
		// change the live fields as a chain speeds up.
		strip_movement_initialTransitionDuration = strip_movement_transitionDuration;
		strip_movement_initialTransitionDuration_arrows = strip_movement_transitionDuration_arrows;
	}

	void Update()
	{
		if(strip_allowInput == true)
		{
			if(entryDescription_pressZ_pressed == false)
			{
				// GetKey is true while the key is held, so holding Right starts a step as soon as
				// strip input is enabled. Strip_EndUpTransition then keeps chaining steps while
				// the key stays down.
				if(InputBundle.GetKey(KeyCodeBundles.Right) == true)
				{
					// A running Left chain blocks Right until it ends.
					if(strip_transitioning_down == false)
					{
						if(Strip_entry_index_IsOnLastBound() == false)
						{
							strip_arrowUp_OFF.SetActive(false);
							strip_arrowUp_ON.SetActive(true);

							strip_movement_transitionDuration = strip_movement_initialTransitionDuration;
							strip_movement_transitionDuration_arrows = strip_movement_initialTransitionDuration_arrows;

							// Input goes off before the step begins; the step's end callback
							// decides whether to chain another step or re-enable input.
							Strip_AllowInput(false);
							Strip_Transition_Up();
						}
						else
						{
							// At the last entry only the key-down edge gives feedback, so holding
							// Right against the bound flashes, shakes and fires the event once,
							// not every frame.
							if(InputBundle.GetKeyDown(KeyCodeBundles.Right) == true)
							{
								strip_arrowUp_OFF.SetActive(false);
								strip_arrowUp_ON.SetActive(true);

								// Cancelling first means repeated taps restart the arrow's off
								// timer instead of stacking timers. The duration used is whatever
								// the last chain left in the arrows field.
								CancelInvoke("Strip_EndUpTransition_Arrows");
								Invoke("Strip_EndUpTransition_Arrows", strip_movement_transitionDuration_arrows);

								ShakeCamera(strip_lastFirstEntryReach_shakeIntensity, strip_lastFirstEntryReach_shakeTime);
								onStripMovementPrevention_event.Invoke();
							}
						}
					}
				}

				if(InputBundle.GetKey(KeyCodeBundles.Left) == true)
				{
					if(strip_transitioning_up == false)
					{
						if(Strip_entry_index_IsOnFirstBound() == false)
						{
							strip_arrowDown_OFF.SetActive(false);
							strip_arrowDown_ON.SetActive(true);

							strip_movement_transitionDuration = strip_movement_initialTransitionDuration;
							strip_movement_transitionDuration_arrows = strip_movement_initialTransitionDuration_arrows;

							Strip_AllowInput(false);
							Strip_Transition_Down();
						}
						else
						{
							if(InputBundle.GetKeyDown(KeyCodeBundles.Left) == true)
							{
								strip_arrowDown_OFF.SetActive(false);
								strip_arrowDown_ON.SetActive(true);

								CancelInvoke("Strip_EndDownTransition_Arrows");
								Invoke("Strip_EndDownTransition_Arrows", strip_movement_transitionDuration_arrows);

								ShakeCamera(strip_lastFirstEntryReach_shakeIntensity, strip_lastFirstEntryReach_shakeTime);
								onStripMovementPrevention_event.Invoke();
							}
						}
					}
				}

				// The press graphic and the pressed state are set only when the current
				// description has a pressZ_idle object. Without one, this block does nothing,
				// though the locked-entry event below can still fire.
				if(InputBundle.GetKeyDown(KeyCodeBundles.Fire) == true)
				{
					if(entryDescription_referencer.pressZ_idle != null)
					{
						entryDescription_referencer.pressZ_idle.SetActive(false);
						entryDescription_referencer.pressZ_press.SetActive(true);

						ShakeCamera(entryDescription_pressZPressed_shakeIntensity, entryDescription_pressZPressed_shakeTime);

						entryDescription_pressZ_pressed = true;

						// Example: with 10 entries, lastEntry is true only at index 9, which
						// selects the alternative text set for this entry's content.
						lastEntry = strip_entry_index == worldLogEntriesManager.entries.Count - 1;
					}

					// Asks for the one-based log number of the selected entry; when it is missing,
					// the entry counts as locked.
					if(worldLogEntriesManager.Contains_LogNumber(strip_entry_index + 1) == false)
					{
						onPressLockedEntry_event.Invoke();
					}
				}
			}
			else
			{
				// Only the release matters in this state, and it opens content only when the
				// description has a pressZ_press object.
				if(InputBundle.GetKeyUp(KeyCodeBundles.Fire) == true)
				{
					if(entryDescription_referencer.pressZ_press != null)
					{
						entryDescription_referencer.pressZ_press.SetActive(false);
						entryDescription_referencer.pressZ_release.SetActive(true);

						entryDescription_pressZ_pressed = false;

						ShakeCamera(entryDescription_pressZReleased_shakeIntensity, entryDescription_pressZReleased_shakeTime);

						// Strip input stays off while content is open;
						// EntryContent_DisableNonColoredText restores it after Exit.
						Strip_AllowInput(false);
						Show_EntryContent();
						onReleaseUnlockedEntry_event.Invoke();
					}
				}
			}
		}

		if(entryContent_allowInput == true)
		{
			// Down and Up are tracked through their press and release edges, so each flag stays
			// set across frames until its key is released.
			if(InputBundle.GetKeyDown(KeyCodeBundles.Down) == true)
			{
				entryContent_pressingDown = true;
			}
			if(InputBundle.GetKeyUp(KeyCodeBundles.Down) == true)
			{
				entryContent_pressingDown = false;
			}
			if(InputBundle.GetKeyDown(KeyCodeBundles.Up) == true)
			{
				entryContent_pressingUp = true;
			}
			if(InputBundle.GetKeyUp(KeyCodeBundles.Up) == true)
			{
				entryContent_pressingUp = false;
			}

			// Rebuilt every frame, so the content moves only on frames where a held key is still
			// inside its bound.
			float entryContent_scrollProgress = 0f;
			float entryContent_scroll_imageHeight_Down = 0f;
			// An entry without an image adds no height to the lower scroll bound.
			if(worldLogEntriesManager.entries[strip_entry_index].image != null)
			{
				entryContent_scroll_imageHeight_Down = worldLogEntriesManager.entries[strip_entry_index].image.rect.height;
			}

			if(entryContent_pressingDown == true)
			{
				// Lower bound: image height × image factor + first text layer's preferred height ×
				// text factor − threshold + the entry's extra bottom space. For example, 200 × 1 +
				// 300 × 1 − 1 + 0 gives 499, so y keeps growing while it is below 499. Because the
				// bound is checked before the move, y can pass it by one frame's step. The active
				// text list must have at least one element.
				if(entryContent_instance.transform.localPosition.y < entryContent_scroll_imageHeight_Down * entryContent_scroll_image_pixelToHeight + ((lastEntry ? entryContent_texts_alternative : entryContent_texts)[0].entryContent_text.preferredHeight * entryContent_scroll_text_pixelToHeight) - entryContent_scroll_heightThreshold + worldLogEntriesManager.entries[strip_entry_index].custom_scrollingExtraBottomSpace)
				{
					entryContent_scrollProgress = entryContent_scrollSpeed * Time.deltaTime;
				}
			}
			// Up stops once y is no longer above zero. Because it is assigned after the Down case,
			// Up wins when both keys are held.
			if(entryContent_pressingUp == true)
			{
				if(entryContent_instance.transform.localPosition.y > 0)
				{
					entryContent_scrollProgress = -entryContent_scrollSpeed * Time.deltaTime;
				}
			}

			entryContent_instance.transform.localPosition += new Vector3(0f, entryContent_scrollProgress, 0f);
			entryContent_textScroller.transform.localPosition += entryContent_textScroller_speedMultiplier * new Vector3(0f, entryContent_scrollProgress, 0f);

			// Exit starts a fade-out. The colored scrambled layers are cleared at once and
			// replaced by a single non-colored copy that fades. That fade's completion callback,
			// EntryContent_DisableNonColoredText, finishes the teardown and gives strip input
			// back.
			if(InputBundle.GetKeyDown(KeyCodeBundles.Exit) == true)
			{
				if(lastEntry == false)
				{
					for(int i = 0; i < entryContent_texts.Count; i++)
					{			
						entryContent_texts[i].entryContent_text.gameObject.SetActive(false);
						entryContent_texts[i].entryContent_text.text = string.Empty;
					}
				}
				else
				{
					for(int i = 0; i < entryContent_texts_alternative.Count; i++)
					{			
						entryContent_texts_alternative[i].entryContent_text.gameObject.SetActive(false);
						entryContent_texts_alternative[i].entryContent_text.text = string.Empty;
					}
				}

				if(lastEntry == false)
				{
					entryContent_text_nonColored.entryContent_text.gameObject.SetActive(true);
					entryContent_text_nonColored.entryContent_text.text = worldLogEntriesManager.entries[strip_entry_index].text_nonColored;
					entryContent_text_nonColored.entryContent_text.DOFade(0f, entryContent_fadeOut_duration).SetEase(entryContent_fadeOut_easeType).OnComplete(EntryContent_DisableNonColoredText);
				}
				else
				{
					entryContent_text_nonColored_alternative.entryContent_text.gameObject.SetActive(true);
					entryContent_text_nonColored_alternative.entryContent_text.text = worldLogEntriesManager.entries[strip_entry_index].text_nonColored;
					entryContent_text_nonColored_alternative.entryContent_text.DOFade(0f, entryContent_fadeOut_duration).SetEase(entryContent_fadeOut_easeType).OnComplete(EntryContent_DisableNonColoredText);
				}

				// The title and intro overlays use their own disappear events, while the image
				// fades with the same duration and ease as the text.
				entryContent_referencer.title_textMesh_disappearEvent.Restart();

				entryContent_referencer.image_SP.DOFade(0f, entryContent_fadeOut_duration).SetEase(entryContent_fadeOut_easeType);

				entryContent_referencer.intro_overlays_disappearEvent.Restart();

				ShakeCamera(entryContent_fadeOut_shakeIntensity, entryContent_fadeOut_shakeTime);

				// Both camera effects are switched on for a fixed time; Disable_Glitch turns them
				// off.
				cameraGlitch.enabled = true;
				retroPixel.enabled = true;
				Invoke("Disable_Glitch", entryContent_fadeOut_glitchDuration);

				// A new description instance is created after the delay, which also tells the
				// current description to play its Disappear tween.
				Invoke("Show_EntryDescription", entryContent_fadeOut_showEntryDescription_delay);

				// Input is cleared right away, so Exit and scrolling cannot be triggered again
				// while the fade runs.
				entryContent_allowInput = false;

				AllowSwiping_WithExitKey(true);

				onExitEntry_event.Invoke();
			}
		}
	}

	/// <summary>
	/// Advances one entry. It plays the strip mover, retires the old strip instance through its
	/// "Disappear_ToUp" DelayedEvent, builds a new instance, relabels it and schedules the end of
	/// the step. Callers check the last bound first, so the index stays within entries.
	/// </summary>
	private void Strip_Transition_Up()
	{
		strip_entry_index ++;
		strip_mover.DORestartById("Move_UpToDown");
		if(strip_entries_instance != null)
		{
			strip_entries_instance.transform.Find("Disappear_ToUp").GetComponent<DelayedEvent>().Restart();
		}
		strip_entries_instance = Instantiate(strip_entries_upToDown_prefab);
		// Assigning the parent keeps the world pose, so the local position, rotation and scale are
		// reset afterwards to put the instance exactly at the accumulator's origin.
		strip_entries_instance.transform.parent = strip_entries_accumulator.transform;
		strip_entries_instance.transform.localPosition = Vector3.zero;
		strip_entries_instance.transform.localEulerAngles = Vector3.zero;
		strip_entries_instance.transform.localScale = Vector3.one;
		strip_entries_instance_referencer = strip_entries_instance.GetComponent<WorldLogStripEntryReferencer>();
		
		Strip_SetEntriesAvailability();
		ShakeCamera(strip_upDownMovement_shakeIntensity, strip_upDownMovement_shakeTime);

		// While this flag is set, Update ignores Left until the chain ends.
		strip_transitioning_up = true;
		// The step delay and the arrow time move in opposite directions: the delay shrinks toward
		// its floor and the arrow time grows toward its cap. See the field comments for traced
		// values.
		strip_movement_transitionDuration += strip_movement_transitionDuration_offset;
		if(strip_movement_transitionDuration < strip_movement_maxTransitionDUration)
		{
			strip_movement_transitionDuration = strip_movement_maxTransitionDUration;
		}
		strip_movement_transitionDuration_arrows += strip_movement_transitionDuration_offset_arrows;
		if(strip_movement_transitionDuration_arrows > strip_movement_maxTransitionDUration_arrows)
		{
			strip_movement_transitionDuration_arrows = strip_movement_maxTransitionDUration_arrows;
		}

		// Cancelling first keeps only one pending end-of-step call, even when a chained step
		// schedules another.
		CancelInvoke("Strip_EndUpTransition");
		Invoke("Strip_EndUpTransition", strip_movement_transitionDuration);

		CancelInvoke("Strip_EndUpTransition_Arrows");
		Invoke("Strip_EndUpTransition_Arrows", strip_movement_transitionDuration_arrows);

		Show_EntryDescription();
	}
	/// <summary>
	/// Mirror of Strip_Transition_Up going back one entry. It uses the down prefab, the
	/// "Move_DownToUp" tween and the "Disappear_ToDown" event.
	/// </summary>
	private void Strip_Transition_Down()
	{
		strip_entry_index --;
		strip_mover.DORestartById("Move_DownToUp");
		if(strip_entries_instance != null)
		{
			strip_entries_instance.transform.Find("Disappear_ToDown").GetComponent<DelayedEvent>().Restart();
		}
		strip_entries_instance = Instantiate(strip_entries_downToUp_prefab);
		strip_entries_instance.transform.parent = strip_entries_accumulator.transform;
		strip_entries_instance.transform.localPosition = Vector3.zero;
		strip_entries_instance.transform.localEulerAngles = Vector3.zero;
		strip_entries_instance.transform.localScale = Vector3.one;
		strip_entries_instance_referencer = strip_entries_instance.GetComponent<WorldLogStripEntryReferencer>();

		Strip_SetEntriesAvailability();
		ShakeCamera(strip_upDownMovement_shakeIntensity, strip_upDownMovement_shakeTime);

		strip_transitioning_down = true;
		strip_movement_transitionDuration += strip_movement_transitionDuration_offset;
		if(strip_movement_transitionDuration < strip_movement_maxTransitionDUration)
		{
			strip_movement_transitionDuration = strip_movement_maxTransitionDUration;
		}
		strip_movement_transitionDuration_arrows += strip_movement_transitionDuration_offset_arrows;
		if(strip_movement_transitionDuration_arrows > strip_movement_maxTransitionDUration_arrows)
		{
			strip_movement_transitionDuration_arrows = strip_movement_maxTransitionDUration_arrows;
		}

		CancelInvoke("Strip_EndDownTransition");
		Invoke("Strip_EndDownTransition", strip_movement_transitionDuration);

		CancelInvoke("Strip_EndDownTransition_Arrows");
		Invoke("Strip_EndDownTransition_Arrows", strip_movement_transitionDuration_arrows);

		Show_EntryDescription();
	}
	/// <summary>
	/// The old description is only told to play Disappear and is not destroyed here. Unlocked
	/// entries get the unlocked prefab; locked ones get the locked prefab plus the text of the
	/// associated achievement's condition.
	/// </summary>
	private void Show_EntryDescription()
	{
		if(entryDescription_referencer != null)
		{
			entryDescription_referencer.title_tweenAnimation.DORestartById("Disappear");
		}

		bool entryIsUnlocked = worldLogEntriesManager.Contains_LogNumber(strip_entry_index + 1);

		if(entryIsUnlocked == true)
		{
			entryDescription_instance = Instantiate(entryDescription_unlocked_prefab);
		}
		else
		{
			entryDescription_instance = Instantiate(entryDescription_locked_prefab);
		}

		entryDescription_instance.transform.parent = entryDescription_accumulator.transform;
		entryDescription_instance.transform.localPosition = Vector3.zero;
		entryDescription_instance.transform.localEulerAngles = Vector3.zero;
		entryDescription_instance.transform.localScale = Vector3.one;
		entryDescription_referencer = entryDescription_instance.GetComponent<WorldLogEntryDescriptionReferencer>();
		entryDescription_referencer.title_textMesh.text = worldLogEntriesManager.entries[strip_entry_index].title;

		if(entryIsUnlocked == false)
		{
			entryDescription_referencer.achievement_textMesh.text = worldLogEntriesManager.entries[strip_entry_index].associated_achievement.condition_text;
		}
	}

	private void Strip_EndUpTransition_Arrows()
	{
		strip_arrowUp_OFF.SetActive(true);
		strip_arrowUp_ON.SetActive(false);
	}
	/// <summary>
	/// Runs when a step's delay ends. If Right is still held and more entries remain, it chains
	/// another step while input stays disabled. Otherwise it gives input back and ends the chain.
	/// </summary>
	private void Strip_EndUpTransition()
	{
		if(InputBundle.GetKey(KeyCodeBundles.Right) == true && Strip_entry_index_IsOnLastBound() == false)
		{
			strip_arrowUp_OFF.SetActive(false);
			strip_arrowUp_ON.SetActive(true);

			Strip_Transition_Up();
		}
		else
		{
			Strip_AllowInput(true);
			strip_transitioning_up = false;
		}
	}
	private void Strip_EndDownTransition_Arrows()
	{
		strip_arrowDown_OFF.SetActive(true);
		strip_arrowDown_ON.SetActive(false);
	}
	private void Strip_EndDownTransition()
	{
		if(InputBundle.GetKey(KeyCodeBundles.Left) == true && Strip_entry_index_IsOnFirstBound() == false)
		{
			strip_arrowDown_OFF.SetActive(false);
			strip_arrowDown_ON.SetActive(true);

			Strip_Transition_Down();
		}
		else
		{
			Strip_AllowInput(true);
			strip_transitioning_down = false;
		}
	}

	public void Strip_AllowInput(bool requested_strip_allowInput)
	{
		strip_allowInput = requested_strip_allowInput;
	}

	/// <summary>
	/// First population of the strip at the current index, with no mover tween and no shake. It
	/// does not enable strip input; callers do that with Strip_AllowInput.
	/// </summary>
	public void Strip_ShowEntries()
	{
		strip_entries_instance = Instantiate(strip_entries_upToDown_prefab);
		strip_entries_instance.transform.parent = strip_entries_accumulator.transform;
		strip_entries_instance.transform.localPosition = Vector3.zero;
		strip_entries_instance.transform.localEulerAngles = Vector3.zero;
		strip_entries_instance.transform.localScale = Vector3.one;
		strip_entries_instance_referencer = strip_entries_instance.GetComponent<WorldLogStripEntryReferencer>();

		Strip_SetEntriesAvailability();

		AllowSwiping(false);
		AllowSwiping_WithExitKey(true);

		Show_EntryDescription();
	}
	/// <summary>
	/// Labels the three slots around the current entry. At index 4 the slots read "4", "#5" and
	/// "6", and log numbers 4, 5 and 6 are checked for availability.
	/// </summary>
	private void Strip_SetEntriesAvailability()
	{
		strip_entries_instance_referencer.entry_minus_textMesh.text = strip_entry_index.ToString();
		strip_entries_instance_referencer.entry_center_textMesh.text = "#" + (strip_entry_index + 1);
		strip_entries_instance_referencer.entry_plus_textMesh.text = (strip_entry_index + 2).ToString();

		// The previous slot is hidden at the first entry, and the next slot is hidden at the last
		// entry.
		if(strip_entry_index == 0)
		{
			strip_entries_instance_referencer.entry_minus_textMesh.gameObject.SetActive(false);
		}
		else
		{
			if(strip_entry_index == worldLogEntriesManager.entries.Count - 1)
			{
				strip_entries_instance_referencer.entry_plus_textMesh.gameObject.SetActive(false);
			}
		}

		if(firstTimeShowEntries == false)
		{
			onStripMovement_event.Invoke();
		}

		bool entryIndexMinus1Availability = worldLogEntriesManager.Contains_LogNumber(strip_entry_index);

		if(entryIndexMinus1Availability == true)
		{
			// Only RGB is replaced; the text keeps the alpha it already had.
			strip_entries_instance_referencer.entry_minus_textMesh.color = new Color(strip_entries_availble_color.r, strip_entries_availble_color.g, strip_entries_availble_color.b, strip_entries_instance_referencer.entry_minus_textMesh.color.a);
		}
		else
		{
			strip_entries_instance_referencer.entry_minus_textMesh.color = new Color(strip_entries_unavailble_color.r, strip_entries_unavailble_color.g, strip_entries_unavailble_color.b, strip_entries_instance_referencer.entry_minus_textMesh.color.a);
		}

		bool entryIndexAvailability = worldLogEntriesManager.Contains_LogNumber(strip_entry_index + 1);

		if(entryIndexAvailability == true)
		{
			strip_entries_instance_referencer.entry_center_textMesh.color = new Color(strip_centerEntry_availble_color.r, strip_centerEntry_availble_color.g, strip_centerEntry_availble_color.b, strip_entries_instance_referencer.entry_center_textMesh.color.a);
		}
		else
		{
			strip_entries_instance_referencer.entry_center_textMesh.color = new Color(strip_centerEntry_unavailble_color.r, strip_centerEntry_unavailble_color.g, strip_centerEntry_unavailble_color.b, strip_entries_instance_referencer.entry_center_textMesh.color.a);
		}

		bool entryIndexPlus1Availability = worldLogEntriesManager.Contains_LogNumber(strip_entry_index + 2);

		if(entryIndexPlus1Availability == true)
		{
			strip_entries_instance_referencer.entry_plus_textMesh.color = new Color(strip_entries_availble_color.r, strip_entries_availble_color.g, strip_entries_availble_color.b, strip_entries_instance_referencer.entry_plus_textMesh.color.a);
		}
		else
		{
			strip_entries_instance_referencer.entry_plus_textMesh.color = new Color(strip_entries_unavailble_color.r, strip_entries_unavailble_color.g, strip_entries_unavailble_color.b, strip_entries_instance_referencer.entry_plus_textMesh.color.a);
		}

		firstTimeShowEntries = false;
	}
	private bool Strip_entry_index_IsOnFirstBound()
	{
		return (strip_entry_index == 0);
	}
	private bool Strip_entry_index_IsOnLastBound()
	{
		return (strip_entry_index == worldLogEntriesManager.entries.Count - 1);
	}

	/// <summary>
	/// Builds a fresh content instance for the selected entry. The title font size offset is added
	/// to the prefab's own size each time. The active text accumulator goes back to its start
	/// position before the delayed text reveal.
	/// </summary>
	private void Show_EntryContent()
	{
		AllowSwiping_WithExitKey(false);

		entryContent_instance = Instantiate(entryContent_prefab);
		entryContent_instance.transform.parent = entryContent_accumulator.transform;
		entryContent_instance.transform.localPosition = Vector3.zero;
		entryContent_instance.transform.localEulerAngles = Vector3.zero;
		entryContent_instance.transform.localScale = Vector3.one;
		entryContent_referencer = entryContent_instance.GetComponent<WorldLogEntryContentReferencer>();

		entryContent_referencer.title_textMesh.text = worldLogEntriesManager.entries[strip_entry_index].title;
		entryContent_referencer.title_textMesh.fontSize += worldLogEntriesManager.entries[strip_entry_index].custom_titleFontSizeOffset;

		// An entry with no image leaves the prefab's sprite in place.
		if(worldLogEntriesManager.entries[strip_entry_index].image)
		{
			entryContent_referencer.image_SP.sprite = worldLogEntriesManager.entries[strip_entry_index].image;
		}

		if(lastEntry == false)
		{
			entryContent_text_accumulator.transform.localPosition = entryContent_text_initialPosition;
		}
		else
		{
			entryContent_text_alternative_accumulator.transform.localPosition = entryContent_text_initialPosition;
		}

		Invoke("Show_EntryContent_Text", entryContent_text_delay);
	}
	/// <summary>
	/// Turns on each layer of the chosen set and scramble-types the entry text into it. Kill(true)
	/// completes any previous tween on that layer before the new DOText replaces it. The slide-in
	/// is scheduled afterwards.
	/// </summary>
	private void Show_EntryContent_Text()
	{
		if(lastEntry == false)
		{
			for(int i = 0; i < entryContent_texts.Count; i++)
			{
				entryContent_texts[i].entryContent_text.gameObject.SetActive(true);
				entryContent_texts[i].entryContent_textScramble_tweener.Kill(true);
				entryContent_texts[i].entryContent_textScramble_tweener = entryContent_texts[i].entryContent_text.DOText(worldLogEntriesManager.entries[strip_entry_index].text, entryContent_text_scramble_duration, true, entryContent_texts[i].entryContent_text_scramble_mode, entryContent_texts[i].entryContent_text_scramble_string).SetEase(entryContent_text_scramble_easeType);
			}
		}
		else
		{
			for(int i = 0; i < entryContent_texts_alternative.Count; i++)
			{
				entryContent_texts_alternative[i].entryContent_text.gameObject.SetActive(true);
				entryContent_texts_alternative[i].entryContent_textScramble_tweener.Kill(true);
				entryContent_texts_alternative[i].entryContent_textScramble_tweener = entryContent_texts_alternative[i].entryContent_text.DOText(worldLogEntriesManager.entries[strip_entry_index].text, entryContent_text_scramble_duration, true, entryContent_texts_alternative[i].entryContent_text_scramble_mode, entryContent_texts_alternative[i].entryContent_text_scramble_string).SetEase(entryContent_text_scramble_easeType);
			}
		}

		Invoke("EntryContent_TextMovement", entryContent_textMovement_delay);
	}
	/// <summary>
	/// Target height is the image-based value, or the no-image value, plus the entry's custom
	/// vertical offset. Content input is enabled only when this slide completes.
	/// </summary>
	private void EntryContent_TextMovement()
	{
		float textYPos = entryContent_textMovement_yPositionAtimageHeightZero;
		if(worldLogEntriesManager.entries[strip_entry_index].image)
		{
			textYPos = HelperFunctions.ImageOf(worldLogEntriesManager.entries[strip_entry_index].image.rect.height, new Vector2(0f, entryContent_textMovement_yPositionAtimageHeightZero), new Vector2(100f, entryContent_textMovement_yPositionAtimageHeightOneHundred), false);
		}

		if(lastEntry == false)
		{
			entryContent_text_accumulator.transform.DOLocalMove(new Vector3(0f, textYPos + worldLogEntriesManager.entries[strip_entry_index].custom_textBeginningVerticalOffset, 0f), entryContent_textMovement_duration).SetEase(entryContent_textMovement_easeType).OnComplete(EntryContent_AllowInput);
		}
		else
		{
			entryContent_text_alternative_accumulator.transform.DOLocalMove(new Vector3(0f, textYPos + worldLogEntriesManager.entries[strip_entry_index].custom_textBeginningVerticalOffset, 0f), entryContent_textMovement_duration).SetEase(entryContent_textMovement_easeType).OnComplete(EntryContent_AllowInput);
		}
	}
	private void EntryContent_AllowInput()
	{
		entryContent_allowInput = true;
	}

	private void Disable_Glitch()
	{
		cameraGlitch.enabled = false;
		retroPixel.enabled = false;
	}

	/// <summary>
	/// Final step of Exit. It hides the faded copy, gives strip input back, clears the pressed
	/// state, resets the scroller and destroys the content instance created by Show_EntryContent.
	/// </summary>
	private void EntryContent_DisableNonColoredText()
	{
		if(lastEntry == false)
		{
			entryContent_text_nonColored.entryContent_text.gameObject.SetActive(false);
		}
		else
		{
			entryContent_text_nonColored_alternative.entryContent_text.gameObject.SetActive(false);
		}
		// The faded copy is shown at full opacity the next time.
		Text nonColoredText = (lastEntry ? entryContent_text_nonColored_alternative : entryContent_text_nonColored).entryContent_text;
		nonColoredText.color = new Color(nonColoredText.color.r, nonColoredText.color.g, nonColoredText.color.b, 1f);
		Strip_AllowInput(true);
		entryDescription_pressZ_pressed = false;
		entryContent_textScroller.transform.localPosition = Vector3.zero;
		Destroy(entryContent_instance);
	}

	/// <summary>
	/// Thin pass-throughs to the shaker, the camera effects triggerer and the music manager; they
	/// are public, so other components can call them too.
	/// </summary>
	public void ShakeCamera(float requested_shakeIntensity, float requested_shakeTime)
	{
		camerasShaker.ShakeOrder(requested_shakeIntensity, requested_shakeTime);
	}
	public void UseGlitchEffect(float glitchDuration)
	{
		cameraEffectsTriggerer.UseEffect("Glitch", glitchDuration);
	}
	public void PlayMusic(string musicTag)
	{
		musicManager.PlayMusic(musicTag);
	}

	/// <summary>
	/// Stops the music with a fade and clears only the text set chosen by lastEntry. The null
	/// checks cover layers that Start never resolved.
	/// </summary>
	void OnDestroy()
	{
		musicManager.StopCurrentMusic_withFadeOut();

		if(lastEntry == false)
		{
			for(int i = 0; i < entryContent_texts.Count; i++)
			{			
				if(entryContent_texts[i].entryContent_text != null)
				{
					entryContent_texts[i].entryContent_text.text = string.Empty;
					entryContent_texts[i].entryContent_text.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			for(int i = 0; i < entryContent_texts_alternative.Count; i++)
			{			
				if(entryContent_texts_alternative[i].entryContent_text != null)
				{
					entryContent_texts_alternative[i].entryContent_text.text = string.Empty;
					entryContent_texts_alternative[i].entryContent_text.gameObject.SetActive(false);
				}
			}
		}
	}
}
