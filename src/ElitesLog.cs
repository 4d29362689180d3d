/*
 * Drives a multi-screen leaderboard panel as a phase machine: a press-Fire prompt (Screen_1), a
 * loading screen (Screen_2), a failure screen with retry (Screen_3), a registration or rank screen
 * (Screen_35) and the ranked list (Screen_4). Update polls InputBundle every frame and branches on
 * phase. Other phase changes come through public entry points (ShowFailureScreen,
 * ShowRegistrationScreen, ShowElitesLogScreen, Screen35_StopOKLoading), and Start gives
 * LeaderboardManager a back-reference to this component. Many steps are deferred with string-named
 * Invoke calls so old and new visuals overlap briefly. The Immediate methods re-check phase, so a
 * deferred call that arrives after the phase has moved on does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;

public class ElitesLog : MonoBehaviour {
	/// <summary>
	/// Screen_35 is the registration step between failure (3) and list (4). Update tests the phases
	/// in order 1, 3, 35 with separate ifs, so a block that sets phase to Screen_2 cannot fall into
	/// a later block in the same frame.
	/// </summary>
	public enum ElitesLog_Phase { Screen_1, Screen_2, Screen_3, Screen_35, Screen_4 };
	/// <summary>
	/// Serialized, but Start always resets it to Screen_1, so an Inspector value has no lasting
	/// effect.
	/// </summary>
	public ElitesLog_Phase phase;

	// INPUT BUNDLE READY ON: AWAKE.........................................
	[Header( "Dependencies" )]
	public Shaker shaker;

	/// <summary>
	/// The GameObject is kept as well as the component, because the loading flow switches this
	/// object on and off rather than calling the component.
	/// </summary>
	GameObject leaderboardManager_GO;
	LeaderboardManager leaderboardManager; // Depends on Shaker.
	GameObject globalHighScoreManager_GO;
	GlobalHighScoreManager globalHighScoreManager;
	CameraEffectsTriggerer cameraEffectsTriggerer;

	[Header( "Show Moon" )]
	public bool showMoon_fromLeft = true;
	/// <summary>
	/// SetMoon_FromLeftOrRight only ever activates one of these two moons and never deactivates
	/// either.
	/// </summary>
	public GameObject screen1_moon_fromLeft_GO;
	public GameObject screen1_moon_fromRight_GO;

	[Header( "Screen 1 - Press Z To Load" )]
	public GameObject screen1_GO;

	[Space( 10 )]
	public GameObject screen1_pressZ_idle;
	public GameObject screen1_pressZ_hover;
	public GameObject screen1_pressZ_press;

	[Space( 10 )]
	public DOTweenAnimation screen1_pressZ_leftArrowTweener;
	/// <summary>
	/// Both arrow tweeners are restarted by their "Disappear" id from the public Screen1_Hide_*
	/// methods.
	/// </summary>
	public DOTweenAnimation screen1_pressZ_rightArrowTweener;
	public DOTweenAnimation screen1_pressZ_elitesLogText;
	[Space( 10 )]
	public float screen1_pressShake_intensity = 0.1f;
	/// <summary>
	/// Shake settings for Screen_1: the press shake fires on Fire down, the release shake on Fire
	/// up, and the deactivation delay is how long the pressed prompt stays visible before
	/// Deactivate_Screen1 swaps in the loading screen.
	/// </summary>
	public float screen1_pressShake_duration = 0.1f;
	public float screen1_releaseShake_intensity = 0.1f;
	public float screen1_releaseShake_duration = 0.1f;
	public float screen1_deactivationDelay = 0.1f;
	/// <summary>
	/// Set only on a Fire down seen while the idle prompt is visible, so a Fire key already held
	/// when the screen appears cannot complete the press on release.
	/// </summary>
	bool screen1_pressZ_keyIsPressed;

	/// <summary>
	/// Both swipe flags are only stored here and exposed through the getters.
	/// ShowRegistrationScreen turns plain swiping off and exit-key swiping on, and the list screen
	/// turns both on.
	/// </summary>
	bool allowSwiping;
	bool allowSwiping_withExitKey;
	public void AllowSwiping( bool allow = true ) {
		allowSwiping = allow;
	}

	public bool PlayerIsAllowedToSwipe() {
		return allowSwiping;
	}

	public void AllowSwiping_WithExitKey( bool allow = true ) {
		allowSwiping_withExitKey = allow;
	}

	public bool PlayerIsAllowedToSwipe_WithExitKey() {
		return allowSwiping_withExitKey;
	}

	void Start() {
		phase = ElitesLog_Phase.Screen_1;

		// Gathering Leaderboard Manager - DON'T ACTIVATE THIS HERE. THIS HAS TO BE CALLED IMMEDIATELY AT THE ElitesLog_Trigger. THE DELAY IS FOR VISUAL DECORATION ONLY.
		leaderboardManager_GO = GameObject.Find( "GlobalHighScoreManager" ).transform.Find( "Leaderboard_Manager" ).gameObject;
		// The back-reference lets the manager reach this component's public methods. It is set in
		// Start, so it is in place before the manager object is first activated by
		// Deactivate_Screen1.
		leaderboardManager = leaderboardManager_GO.GetComponent<LeaderboardManager>();
		leaderboardManager.elitesLog = this;
		// The same root object is looked up again by name. GameObject.Find only returns active
		// objects, so this root must be active when Start runs, while its Leaderboard_Manager
		// child is reached through Transform.Find, which also finds inactive children.
		globalHighScoreManager_GO = GameObject.Find( "GlobalHighScoreManager" );
		globalHighScoreManager = globalHighScoreManager_GO.GetComponent<GlobalHighScoreManager>();

		// Camera effects are reached through the object named "Main Camera". UseGlitchEffect
		// forwards to it with the "Glitch" effect key.
		cameraEffectsTriggerer = GameObject.Find( "Main Camera" ).GetComponent<CameraEffectsTriggerer>();
	}

	/// <summary>
	/// Only the chosen moon is switched on. The other one keeps whatever active state it already
	/// had.
	/// </summary>
	public void SetMoon_FromLeftOrRight( bool fromLeft ) {
		if ( fromLeft ) {
			screen1_moon_fromLeft_GO.SetActive( true );
		} else {
			screen1_moon_fromRight_GO.SetActive( true );
		}
	}

	public void UseGlitchEffect( float glitchDuration ) {
		cameraEffectsTriggerer.UseEffect( "Glitch", glitchDuration );
	}

	/// <summary>
	/// Screen_1 and Screen_3 both follow an idle → hover (Fire down) → press (Fire up) pattern
	/// before leaving the phase. Screen_35 runs either the same pattern or the registration
	/// question and name-entry editor.
	/// </summary>
	void Update() {
		if ( phase == ElitesLog_Phase.Screen_1 ) {
			// Requiring the idle prompt to be visible means a second Fire down after the press has
			// started is ignored.
			if ( screen1_pressZ_idle.activeInHierarchy ) {
				if ( InputBundle.GetKeyDown( KeyCodeBundles.Fire ) ) {
					screen1_pressZ_idle.SetActive( false );
					screen1_pressZ_hover.SetActive( true );
					shaker.ShakeOrder( screen1_pressShake_intensity, screen1_pressShake_duration );
					screen1_pressZ_keyIsPressed = true;
					transform.localPosition = Vector3.zero; // 02: Different materials, therefore we need this.
				}
			}

			// Both conditions must hold: hover shown and the press flag set. Once the release
			// hides hover, later Fire ups do nothing.
			if ( screen1_pressZ_hover.activeInHierarchy && screen1_pressZ_keyIsPressed ) {
				if ( InputBundle.GetKeyUp( KeyCodeBundles.Fire ) ) {
					screen1_pressZ_hover.SetActive( false );
					screen1_pressZ_press.SetActive( true );
					shaker.ShakeOrder( screen1_releaseShake_intensity, screen1_releaseShake_duration );
					screen1_pressZ_elitesLogText.DORestartById( "Disappear" );
					screen1_pressZ_keyIsPressed = false;
					// Phase changes at once so no more Screen_1 input is handled. The screen
					// itself stays up until Deactivate_Screen1 runs after
					// screen1_deactivationDelay.
					phase = ElitesLog_Phase.Screen_2;
					Invoke( "Deactivate_Screen1", screen1_deactivationDelay );
					transform.localPosition = Vector3.zero; // 02: Different materials, therefore we need this.
				}
			}
		}


		if ( phase == ElitesLog_Phase.Screen_3 ) {
			if ( InputBundle.GetKeyDown( KeyCodeBundles.Fire ) ) {
				// Unlike Screen_1, there is no idle-visibility check here, so any Fire down during
				// Screen_3 moves the retry prompt to hover.
				screen3_pressZ_idle.SetActive( false );
				screen3_pressZ_hover.SetActive( true );
				shaker.ShakeOrder( screen3_pressShake_intensity, screen3_pressShake_duration );
				screen3_pressZ_keyIsPressed = true;
				transform.localPosition = Vector3.zero; // 02: Different materials, therefore we need this.
			}

			if ( screen3_pressZ_keyIsPressed ) {
				if ( InputBundle.GetKeyUp( KeyCodeBundles.Fire ) ) {
					screen3_pressZ_hover.SetActive( false );
					screen3_pressZ_press.SetActive( true );
					shaker.ShakeOrder( screen3_releaseShake_intensity, screen3_releaseShake_duration );
					screen3_pressZ_keyIsPressed = false;
					// Retrying returns to Screen_2 and rebuilds the loading screen inline, the
					// same way Deactivate_Screen1 does.
					phase = ElitesLog_Phase.Screen_2;

					// CALLING SCREEN 2 (LOADING)
					screen2_accumulator.SetActive( true );
					// A fresh loading instance is spawned each time. Destroy_Screen2 later removes
					// whichever instance screen2_GO points to.
					screen2_GO = Instantiate( screen2_prefab );
					screen2_GO.transform.parent = screen2_accumulator.transform;
					screen2_GO.transform.localPosition = Vector3.zero;

					// ShowFailureScreen_Immediate switched this object off, so the retry switches
					// it back on.
					leaderboardManager_GO.SetActive( true ); // DON'T ACTIVATE THIS HERE. THIS HAS TO BE CALLED IMMEDIATELY AT THE ElitesLog_Trigger. THE DELAY IS FOR VISUAL DECORATION ONLY.
					// The failure screen is destroyed only after screen3_deactivationDelay, so it
					// overlaps the new loading screen for that long.
					Invoke( "Destroy_Screen3", screen3_deactivationDelay );

					transform.localPosition = Vector3.zero; // 02: Different materials, therefore we need this.
				}
			}
		}

		if ( phase == ElitesLog_Phase.Screen_35 ) {
			if ( !screen35_cancelledInvoke_ShowElitesLogScreen ) { // At this point, we're going to cancel show elites log screen and rely on the new function to deactivate screen 35.
				// Without this, a ShowElitesLogScreen call made just before registration took over
				// could jump straight to the list mid-registration. The flag is never reset in
				// this class, so the cancel happens once per component lifetime.
				CancelInvoke( "ShowElitesLogScreen_Immediate" );
				screen35_cancelledInvoke_ShowElitesLogScreen = true;
			}

			// The press-Z variant only shows the stored rank, score and name. Releasing Fire
			// restarts the DelayedEvent and schedules the close-and-list step, and because hover
			// is hidden on release, that step is scheduled only once.
			if ( screen35_isPressZ_version ) {
				if ( screen35_pressZ_idle.activeInHierarchy ) {
					if ( InputBundle.GetKeyDown( KeyCodeBundles.Fire ) ) {
						screen35_pressZ_idle.SetActive( false );
						screen35_pressZ_hover.SetActive( true );
						shaker.ShakeOrder( screen35_pressZ_pressShake_Intensity, screen35_pressZ_pressShake_Duration );
						screen35_pressZ_keyIsPressed = true;
					}
				}

				if ( screen35_pressZ_hover.activeInHierarchy && screen35_pressZ_keyIsPressed ) {
					if ( InputBundle.GetKeyUp( KeyCodeBundles.Fire ) ) {
						screen35_pressZ_hover.SetActive( false );
						screen35_pressZ_press.SetActive( true );
						shaker.ShakeOrder( screen35_pressZ_releaseShake_Intensity, screen35_pressZ_releaseShake_Duration );
						screen35_pressZ_screenDeactivationEvent.Restart();
						Invoke( "DeactivateScreen35_AndShowElitesLogScreen", screen35_pressZ_screenDeactivationDelay );
					}
				}
			} else {
				// 01: I'm sure screen35_arrow_left_off/on and screen35_arrow_right_off/on don't need to be checked, for now. Everything can be controlled by main holders screen35_registrationQuestion_GO and screen35_registrationChoice_yes/noON/OFF/Press.
				if ( screen35_registrationQuestion_GO.activeInHierarchy ) { // Here, question will be displayed and we can either "Keep Your Rank" or "Register".
					// Right only acts when "yes" is highlighted and Left only when "no" is.
					// Repeated presses in the same direction change nothing, so exactly one choice
					// stays highlighted.
					if ( InputBundle.GetKeyDown( KeyCodeBundles.Right ) ) {
						if ( screen35_registrationChoice_yesON.activeInHierarchy ) {
							screen35_registrationChoice_yesON.SetActive( false );
							screen35_registrationChoice_yesOFF.SetActive( true );
							screen35_registrationChoice_noON.SetActive( true );
							screen35_registrationChoice_noOFF.SetActive( false );
						}
					}

					if ( InputBundle.GetKeyDown( KeyCodeBundles.Left ) ) {
						if ( screen35_registrationChoice_noON.activeInHierarchy ) {
							screen35_registrationChoice_yesON.SetActive( true );
							screen35_registrationChoice_yesOFF.SetActive( false );
							screen35_registrationChoice_noON.SetActive( false );
							screen35_registrationChoice_noOFF.SetActive( true );
						}
					}

					// Fire down swaps the highlighted choice for its Press visual and arms the
					// release check. Releasing without a prior down seen here does nothing.
					if ( InputBundle.GetKeyDown( KeyCodeBundles.Fire ) ) {
						screen35_registrationChoice_enterPressed = true;
						if ( screen35_registrationChoice_yesON.activeInHierarchy ) {
							screen35_registrationChoice_yesON.SetActive( false );
							screen35_registrationChoice_yesOFF.SetActive( false );
							screen35_registrationChoice_noON.SetActive( false );
							screen35_registrationChoice_noOFF.SetActive( true );
							screen35_registrationChoice_yesPress.SetActive( true );
						} else {
							screen35_registrationChoice_yesON.SetActive( false );
							screen35_registrationChoice_yesOFF.SetActive( true );
							screen35_registrationChoice_noON.SetActive( false );
							screen35_registrationChoice_noOFF.SetActive( false );
							screen35_registrationChoice_noPress.SetActive( true );
						}
					}

					// The choice is read from which Press visual is active, not from the ON/OFF
					// pair, because the Fire down step hid both ON variants.
					if ( InputBundle.GetKeyUp( KeyCodeBundles.Fire ) && screen35_registrationChoice_enterPressed ) {
						if ( screen35_registrationChoice_yesPress.activeInHierarchy ) {
							// Activate string input screen.
							screen35_registrationQuestion_GO.SetActive( false );
							screen35_registrationInput_GO.SetActive( true );
							// Builds one TextMesh slot per allowed character. With the defaults
							// (limit 15, offset 3.0, step 0.2), slot i sits at x = 3.0 + 0.2·i,
							// from 3.0 up to 5.8. Each slot's sequence index starts at 0.
							for ( int i = 0; i < screen35_characterLimit; i++ ) {
								screen35_registrationCharacters.Add( Instantiate( screen35_registrationCharacter_prefab ).GetComponent<TextMesh>() );
								screen35_registrationCharacters[ i ].transform.parent = screen35_registrationCharacters_accumulator.transform;
								screen35_registrationCharacters[ i ].transform.localPosition = new Vector3( screen35_character_initialOffset + ( i * screen35_character_inbetweenOffset ), 0f, 0f );
								screen35_registrationCharacters[ i ].transform.localScale = Vector3.one;
								screen35_sequenceString_currentIndex.Add( 0 );
							}
							screen35_registrationCharacter_activeIndex = 0;
							screen35_registrationCharacters[ screen35_registrationCharacter_activeIndex ].color = Color.white;
							screen35_registrationCharacterCursor.transform.localPosition = screen35_registrationCharacters[ screen35_registrationCharacter_activeIndex ].transform.position;
							screen35_registrationCharacters[ screen35_registrationCharacter_activeIndex ].color = Color.black;
						} else {
							Deactivate_Screen35();
							ShowElitesLogScreen_Immediate();
						}
					}
				}

				// Naturally, we should only do this if NOT also turning off the Registration Input Screen. We need to cancel it here if in progress.
				if ( screen35_registrationInput_GO.activeInHierarchy && !screen35_registrationCharacter_OK_loading_squares.activeInHierarchy && !invokedScreen35Deactivation ) {
					if ( screen35_registrationCharacterCursor.activeInHierarchy ) { // Cursor is active.
						// Every slot under the cursor is reset to white each frame, and the slot
						// still under the cursor is made black again further down. As a result,
						// only the current slot is black after a move.
						screen35_registrationCharacters[ screen35_registrationCharacter_activeIndex ].color = Color.white;

						// Up steps to the next sequence character and wraps at the end. With
						// "_0123456789" (length 11), index 10 ('9') + 1 = 11 wraps to 0 ('_'). The
						// stored index, not the displayed text, is the source of truth for the
						// next step.
						if ( InputBundle.GetKeyUp( KeyCodeBundles.Up ) ) {
							int foundNewIndex_up = screen35_sequenceString_currentIndex[ screen35_registrationCharacter_activeIndex ];
							foundNewIndex_up++;
							if ( foundNewIndex_up >= screen35_sequenceString.Length ) {
								foundNewIndex_up = 0;
							}
							screen35_registrationCharacters[ screen35_registrationCharacter_activeIndex ].text = "" + screen35_sequenceString[ foundNewIndex_up ];
							screen35_sequenceString_currentIndex[ screen35_registrationCharacter_activeIndex ] = foundNewIndex_up;
							screen35_cursor_verticalMovement_event.Invoke();
						}

						// Down steps back and wraps at the start. Index 0 ('_') − 1 becomes 10
						// ('9') for the default sequence.
						if ( InputBundle.GetKeyUp( KeyCodeBundles.Down ) ) {
							int foundNewIndex_down = screen35_sequenceString_currentIndex[ screen35_registrationCharacter_activeIndex ];
							foundNewIndex_down--;
							if ( foundNewIndex_down < 0 ) {
								foundNewIndex_down = screen35_sequenceString.Length - 1;
							}
							screen35_registrationCharacters[ screen35_registrationCharacter_activeIndex ].text = "" + screen35_sequenceString[ foundNewIndex_down ];
							screen35_sequenceString_currentIndex[ screen35_registrationCharacter_activeIndex ] = foundNewIndex_down;
							screen35_cursor_verticalMovement_event.Invoke();
						}
					}

					// Right is not bounded here. Reaching index == screen35_characterLimit is how
					// focus moves from the last slot onto the OK button in the check below.
					if ( InputBundle.GetKeyDown( KeyCodeBundles.Right ) ) {
						screen35_registrationCharacter_activeIndex++;
						screen35_cursor_horizontalMovement_event.Invoke();
					} else if ( InputBundle.GetKeyDown( KeyCodeBundles.Left ) && !screen35_registrationCharacter_OK_press.activeInHierarchy ) { // Let's not allow left movement when OK is pressed.
						screen35_registrationCharacter_activeIndex--;
						if ( !screen35_registrationCharacterCursor.activeInHierarchy ) {
							screen35_registrationCharacter_activeIndex = screen35_characterLimit - 1;
							screen35_registrationCharacterCursor.SetActive( true );
							screen35_registrationCharacter_OK_idle.SetActive( true );
							screen35_registrationCharacter_OK_hover.SetActive( false );
						}
						screen35_cursor_horizontalMovement_event.Invoke();
					}

					// An index equal to the limit means OK is focused: the cursor hides and OK
					// shows hover. A negative index from Left on slot 0 is clamped back to 0.
					if ( screen35_registrationCharacter_activeIndex == screen35_characterLimit && !screen35_registrationCharacter_OK_press.activeInHierarchy ) {
						screen35_registrationCharacterCursor.SetActive( false );
						screen35_registrationCharacter_OK_idle.SetActive( false );
						screen35_registrationCharacter_OK_hover.SetActive( true );
					} else if ( screen35_registrationCharacter_activeIndex < 0 ) {
						screen35_registrationCharacter_activeIndex = 0;
					}

					if ( screen35_registrationCharacterCursor.activeInHierarchy ) {
						// The cursor follows the active slot's local position, so it only needs
						// slot and cursor to share a parent space.
						screen35_registrationCharacterCursor.transform.localPosition = screen35_registrationCharacters[ screen35_registrationCharacter_activeIndex ].transform.localPosition;
						screen35_registrationCharacters[ screen35_registrationCharacter_activeIndex ].color = Color.black;
					}

					// Check if OK is pressed.
					if ( screen35_registrationCharacter_OK_hover.activeInHierarchy || screen35_registrationCharacter_OK_press.activeInHierarchy ) {
						// Fire down is accepted from either hover or press, so pressing again
						// after the empty-name error also works.
						if ( InputBundle.GetKeyDown( KeyCodeBundles.Fire ) ) {
							screen35_registrationCharacter_OK_idle.SetActive( false );
							screen35_registrationCharacter_OK_hover.SetActive( false );
							screen35_registrationCharacter_OK_press.SetActive( true );
							screen35_registrationCharacter_OKPressed = true;
						}

						if ( InputBundle.GetKeyUp( KeyCodeBundles.Fire ) && screen35_registrationCharacter_OKPressed ) {
							// Underscores stand for blanks. An underscore right after another
							// underscore is dropped (the check uses the raw previous slot text),
							// underscores become spaces, and then one leading and one trailing
							// space are trimmed. For example, slots "_12__3___" → "_12_3_" → " 12
							// 3 " → "12 3".
							screen35_inputString = string.Empty;
							string lastCharacter = string.Empty;
							for ( int i = 0; i < screen35_registrationCharacters.Count; i++ ) {
								string character = screen35_registrationCharacters[ i ].text;
								if ( character == "_" && lastCharacter == "_" ) {
									character = string.Empty;
								}
								lastCharacter = screen35_registrationCharacters[ i ].text;
								screen35_inputString += character;
							}
							screen35_inputString = screen35_inputString.Replace( '_', ' ' );

							// 02: Let's not allow for first and last space characters.
							if ( screen35_inputString.Length > 0 ) {
								// Collapsing runs of underscores guarantees at most one space at
								// each end, so a single Remove per end is enough. All-blank input
								// becomes " " and then the empty string.
								if ( screen35_inputString[ 0 ] == ' ' ) {
									screen35_inputString = screen35_inputString.Remove( 0, 1 );
								}
							}

							if ( screen35_inputString.Length > 0 ) {
								if ( screen35_inputString[ screen35_inputString.Length - 1 ] == ' ' ) {
									screen35_inputString = screen35_inputString.Remove( screen35_inputString.Length - 1, 1 );
								}
							}

							// A non-empty name is written into the pending entry, registration is
							// requested, and the loading state starts. Its active squares then
							// block this whole input block until Screen35_StopOKLoading runs.
							if ( screen35_inputString != string.Empty ) {
								leaderboardManager.requested_highscoreEntry.userName = screen35_inputString;
								leaderboardManager.Register_HighScore();
								Screen35_StartOKLoading();
							} else {
								// An empty name spawns a new error effect, shakes the screen and
								// puts OK back to hover without leaving the input screen.
								screen35_registrationCharacter_OK_error_GO = Instantiate( screen35_registrationCharacter_OK_error_prefab );
								screen35_registrationCharacter_OK_error_GO.transform.parent = screen35_registrationCharacter_OK_error_accumulator.transform;
								screen35_registrationCharacter_OK_error_GO.transform.localPosition = Vector3.zero;
								screen35_registrationCharacter_OK_error_GO.transform.localScale = Vector3.one;

								shaker.ShakeOrder( screen35_OKerror_shakeIntensity, screen35_OKerror_shakeTime );

								screen35_registrationCharacter_OK_idle.SetActive( false );
								screen35_registrationCharacter_OK_hover.SetActive( true );
								screen35_registrationCharacter_OK_press.SetActive( false );

								screen35_registrationCharacter_activeIndex = screen35_characterLimit - 1; // -1 needed because up above we increment. Since OK is turned off here, we're going back to the last character.
							}
						}
					}
				}
			}
		}
	}

	// 03: This cleans up code - makes a lot more sense - and calls a more appropriate function.
	void Screen35_StartOKLoading() {
		// All three OK states are hidden so only the loading button shows. The squares' active
		// state is the shared signal: Update skips input while they are on, and
		// Screen35_StopOKLoading only acts while they are on.
		screen35_registrationCharacter_OK_idle.SetActive( false );
		screen35_registrationCharacter_OK_hover.SetActive( false );
		screen35_registrationCharacter_OK_press.SetActive( false );
		screen35_registrationCharacter_OK_loading_button.SetActive( true );
		screen35_registrationCharacter_OK_loading_squares.SetActive( true );
	}

	public float screen35_OKsuccess_shakeIntensity = 0.15f;
	public float screen35_OKsuccess_shakeTime = 0.15f;
	/// <summary>
	/// Delay between the success effect and the switch to the list screen.
	/// </summary>
	public float screen35_showElitesLogScreen_delay = 1f;
	/// <summary>
	/// Works only while the loading squares are active, so any call after the first (or before
	/// loading started) is ignored. Success schedules the list and sets invokedScreen35Deactivation
	/// to keep input blocked meanwhile. Failure hides the squares, which lets the name editor take
	/// input again.
	/// </summary>
	public void Screen35_StopOKLoading( bool isSuccess ) {
		if ( screen35_registrationCharacter_OK_loading_squares.activeInHierarchy ) {
			// 05: This makes more sense if we want to reuse this loading with failure/success.
			screen35_registrationCharacter_OK_loading_squares.SetActive( false );

			if ( isSuccess ) {
				screen35_registrationCharacter_OK_success_GO = Instantiate( screen35_registrationCharacter_OK_success_prefab );
				screen35_registrationCharacter_OK_success_GO.transform.parent = screen35_registrationCharacter_OK_success_accumulator.transform;
				screen35_registrationCharacter_OK_success_GO.transform.localPosition = Vector3.zero;
				screen35_registrationCharacter_OK_success_GO.transform.localScale = Vector3.one;

				shaker.ShakeOrder( screen35_OKsuccess_shakeIntensity, screen35_OKsuccess_shakeTime );

				Invoke( "DeactivateScreen35_AndShowElitesLogScreen", screen35_showElitesLogScreen_delay );

				invokedScreen35Deactivation = true;
			} else {
				screen35_registrationCharacter_OK_error_GO = Instantiate( screen35_registrationCharacter_OK_error_prefab );
				screen35_registrationCharacter_OK_error_GO.transform.parent = screen35_registrationCharacter_OK_error_accumulator.transform;
				screen35_registrationCharacter_OK_error_GO.transform.localPosition = Vector3.zero;
				screen35_registrationCharacter_OK_error_GO.transform.localScale = Vector3.one;

				shaker.ShakeOrder( screen35_OKerror_shakeIntensity, screen35_OKerror_shakeTime );
			}
		}
	}

	/// <summary>
	/// ShowElitesLogScreen_Immediate is called directly. Its phase check passes because phase is
	/// still Screen_35 at this point.
	/// </summary>
	void DeactivateScreen35_AndShowElitesLogScreen() {
		Deactivate_Screen35();
		ShowElitesLogScreen_Immediate();
	}

	// -----------------------------------------------------------------
	// SCREEN 3
	// -----------------------------------------------------------------
	[Header( "Screen 3 - Failed To Load" )]
	public float showFailureScreen_decorationDelay = 1f;
	/// <summary>
	/// Defers the failure screen by showFailureScreen_decorationDelay.
	/// </summary>
	public void ShowFailureScreen() {
		Invoke( "ShowFailureScreen_Immediate", showFailureScreen_decorationDelay );
	}

	void ShowFailureScreen_Immediate() {
		// Only a failure that arrives while still loading is shown. After registration or the list
		// has taken over, a late call does nothing.
		if ( phase == ElitesLog_Phase.Screen_2 ) {
			// 04: Creating the prefab after, so it renders at the same time as the figure still active in camera out view.
			screen3_accumulator.SetActive( true );
			// Screen_3's Update block depends on this instance, because the prompt objects are
			// looked up inside it by the configured names just below.
			screen3_GO = Instantiate( screen3_prefab );
			screen3_GO.transform.parent = screen3_accumulator.transform;
			screen3_GO.transform.localPosition = Vector3.zero;

			shaker.ShakeOrder( screen3_failureShake_intensity, screen3_failureShake_duration );

			screen3_pressZ_idle = screen3_GO.transform.Find( screen3_pressZ_idle_name ).gameObject;
			screen3_pressZ_hover = screen3_GO.transform.Find( screen3_pressZ_hover_name ).gameObject;
			screen3_pressZ_press = screen3_GO.transform.Find( screen3_pressZ_press_name ).gameObject;

			// Switching the manager object off here is undone by the Screen_3 retry in Update.
			leaderboardManager_GO.SetActive( false );

			phase = ElitesLog_Phase.Screen_3;
			// The loading screen is destroyed only after screen2_deactivationDelay, so it overlaps
			// the failure screen.
			Invoke( "Destroy_Screen2", screen2_deactivationDelay );
			transform.localPosition = Vector3.zero; // 02: Different materials, therefore we need this.
		}
	}

	// -----------------------------------------------------------------
	// SCREEN 35
	// -----------------------------------------------------------------
	[Header( "Screen 3.5 - Registration" )]
	public GameObject screen35_GO;
	public TextMesh screen35_rank;
	public TextMesh screen35_score;
	public TextMesh screen35_name;

	bool screen35_registrationScreenCalled; // So the Elite Log call from leaderboard manager is only called once.

	[Space( 10 )]
	public GameObject screen35_registrationChoice_yesOFF;
	public GameObject screen35_registrationChoice_yesPress;
	public GameObject screen35_registrationChoice_yesON;

	public GameObject screen35_registrationChoice_noOFF;
	public GameObject screen35_registrationChoice_noPress;
	public GameObject screen35_registrationChoice_noON;

	bool screen35_registrationChoice_enterPressed;

	[Space( 10 )]
	public GameObject screen35_registrationQuestion_GO;
	public GameObject screen35_registrationInput_GO;

	[Space( 10 )]
	public GameObject screen35_registrationCharacters_accumulator;
	List<TextMesh> screen35_registrationCharacters = new List<TextMesh>(); // In Anonymous Corridor we had these paths depicted as GameObjects. Although it's simpler, we want less clutter in this case. Naturally, this means loading texts here and there.
	/// <summary>
	/// Number of name slots. The active index runs from 0 to this value, and the value itself means
	/// the OK button has focus.
	/// </summary>
	public int screen35_characterLimit = 15;
	public GameObject screen35_registrationCharacter_prefab;
	/// <summary>
	/// Local x of the first slot and the spacing between slots.
	/// </summary>
	public float screen35_character_initialOffset = 3.0f;
	public float screen35_character_inbetweenOffset = 0.2f;

	[Space( 10 )]
	public GameObject screen35_registrationCharacterCursor;
	/// <summary>
	/// Index of the slot being edited. It can briefly go to −1 or past the limit from a key press
	/// before Update clamps it or hands focus to OK.
	/// </summary>
	int screen35_registrationCharacter_activeIndex;

	[Space( 10 )]
	public GameObject screen35_registrationCharacter_OK_idle;
	public GameObject screen35_registrationCharacter_OK_hover;
	public GameObject screen35_registrationCharacter_OK_press;
	/// <summary>
	/// Arms the OK release check, so only a Fire down seen while OK had focus submits the name.
	/// </summary>
	bool screen35_registrationCharacter_OKPressed;
	public GameObject screen35_registrationCharacter_OK_error_accumulator;
	public GameObject screen35_registrationCharacter_OK_error_prefab;
	GameObject screen35_registrationCharacter_OK_error_GO;
	public float screen35_OKerror_shakeIntensity = 0.15f;
	public float screen35_OKerror_shakeTime = 0.15f;

	/// <summary>
	/// Both events are invoked on every cursor move (horizontal for Left/Right, vertical for
	/// Up/Down), for listeners wired in the Inspector.
	/// </summary>
	public UnityEvent screen35_cursor_horizontalMovement_event;
	public UnityEvent screen35_cursor_verticalMovement_event;

	[Space( 10 )]
	public string screen35_sequenceString = "_0123456789";
	/// <summary>
	/// Per-slot position in screen35_sequenceString, filled with zeros when the slots are created.
	/// </summary>
	List<int> screen35_sequenceString_currentIndex = new List<int>();
	string screen35_inputString = string.Empty;

	[Space( 10 )]
	public GameObject screen35_registrationCharacter_OK_loading_button;
	public GameObject screen35_registrationCharacter_OK_loading_squares;

	public GameObject screen35_registrationCharacter_OK_success_accumulator;
	public GameObject screen35_registrationCharacter_OK_success_prefab;
	GameObject screen35_registrationCharacter_OK_success_GO;

	/// <summary>
	/// Set when a successful registration schedules the close. It stays true for the rest of the
	/// component's life and keeps the name editor inert.
	/// </summary>
	bool invokedScreen35Deactivation;

	[Space( 10 )]
	public GameObject screen35_nonPressZVersion_accumulator;
	public GameObject screen35_pressZVersion_accumulator;

	public GameObject screen35_pressZ_idle;
	public GameObject screen35_pressZ_hover;
	public GameObject screen35_pressZ_press;
	public float screen35_pressZ_pressShake_Intensity = 0f;
	public float screen35_pressZ_pressShake_Duration = 0f;
	public float screen35_pressZ_releaseShake_Intensity = 0f;
	public float screen35_pressZ_releaseShake_Duration = 0f;

	/// <summary>
	/// Time between releasing Fire on the press-Z variant and closing the screen to show the list.
	/// </summary>
	public float screen35_pressZ_screenDeactivationDelay = 0f;
	public DelayedEvent screen35_pressZ_screenDeactivationEvent;

	bool screen35_pressZ_keyIsPressed;

	bool screen35_isPressZ_version; // This needs to be false by default - we call this at prepare leaderboard manager, to get rank, name and score. Screen number three has to do the true call.
	public void ShowRegistrationScreen( bool isPressZ = false ) { // This will be called by leaderboardManager.requested_highscoreEntry.rank != 0 condition. However, we don't need to have a loading animation (like the one after pressing OK).
		// Guarded so that only the first call takes effect, even if the manager reports more than
		// once.
		if ( !screen35_registrationScreenCalled ) {
			phase = ElitesLog_Phase.Screen_35;
			screen35_registrationScreenCalled = true;
			Destroy_Screen2();
			screen35_GO.SetActive( true );

			// The press-Z flag picks between two layouts: the stored elites-log values read from
			// GlobalHighScoreManager, or the pending entry's rank and score with the yes/no
			// registration question.
			screen35_isPressZ_version = isPressZ;
			if ( screen35_isPressZ_version ) {
				// This is straightforward. This means Elites Log is within 10, and we only have to show rank, score and name.
				screen35_nonPressZVersion_accumulator.SetActive( false );
				screen35_pressZVersion_accumulator.SetActive( true );
				screen35_name.gameObject.SetActive( true );
				screen35_rank.text = globalHighScoreManager.elitesLogRank.ToString();
				screen35_score.text = globalHighScoreManager.elitesLogScore.ToString();
				screen35_name.text = globalHighScoreManager.elitesLogName;
			} else { // We don't show name. We will do this one OR the other show registration screen. As follows:
					 // screen35_isPressZ_version = true - This happens at the moment when the leaderboardManager calls a "show leaderboard condensed" function - DONE
					 // screen35_isPressZ_version = false - When the player starts Elites Log application, and we call Register_HighScore.

				screen35_rank.text = leaderboardManager.requested_highscoreEntry.rank.ToString();
				screen35_score.text = leaderboardManager.requested_highscoreEntry.score.ToString();

				// During registration, plain swiping is off but the exit key still works.
				AllowSwiping( false );
				AllowSwiping_WithExitKey( true );
			}
		}
	}

	// -----------------------------------------------------------------
	// SCREEN 4
	// -----------------------------------------------------------------
	[Space( 10 )]
	public GameObject screen4_GO;
	[Header( "Screen 4 - List" )]
	public float showElitesLogScreen_decorationDelay = 1f;
	/// <summary>
	/// Set by the Screen_35 Update block after it cancels the pending ShowElitesLogScreen_Immediate
	/// invoke.
	/// </summary>
	bool screen35_cancelledInvoke_ShowElitesLogScreen;

	[Space( 10 )]
	public GameObject elitesLog_listEntry_prefab;
	/// <summary>
	/// Four row prefabs: filled or empty, each with a variant for the final row of a full list.
	/// </summary>
	public GameObject elitesLog_listEntry_last_prefab;
	public GameObject elitesLog_listEntry_empty_prefab;
	public GameObject elitesLog_listEntry_last_empty_prefab;
	public GameObject elitesLog_listEntriesaccumulator;
	/// <summary>
	/// Row i is placed at initialOffset + i·offset.
	/// </summary>
	public Vector3 elitesLog_listEntries_initialOffset;
	public Vector3 elitesLog_listEntries_offset;
	/// <summary>
	/// Row i reveals after initialTimeDelay + i·timeDelay, so with the defaults the rows appear at
	/// 0.5, 0.75, 1.0 seconds and so on.
	/// </summary>
	public float elitesLog_listEntries_initialTimeDelay = 0.5f;
	public float elitesLog_listEntries_timeDelay = 0.25f;
	List<GameObject> elitesLog_listEntries = new List<GameObject>();

	[Space( 10 )]
	public GameObject elitesLog_noOneHasReachedTheMoonYet;

	/// <summary>
	/// Deferred by showElitesLogScreen_decorationDelay. If registration starts first, Update
	/// cancels this invoke.
	/// </summary>
	public void ShowElitesLogScreen() {
		Invoke( "ShowElitesLogScreen_Immediate", showElitesLogScreen_decorationDelay );
	}

	void ShowElitesLogScreen_Immediate() {
		// Accepts both the loading phase and the registration phase, so the list can follow either
		// a direct load or a finished registration.
		if ( phase == ElitesLog_Phase.Screen_2 || phase == ElitesLog_Phase.Screen_35 ) {
			// This has the delaw of Screen 3.
			screen4_GO.SetActive( true );

			phase = ElitesLog_Phase.Screen_4;

			Destroy_Screen2();
			transform.localPosition = Vector3.zero;

			AllowSwiping( true );
			AllowSwiping_WithExitKey( true );

			// Starts at the entry count and is reduced once for each unranked (rank 0) entry, so
			// it ends up as the first row index to fill with blank entries.
			int someOneHasNotReachedTheMoonYet_counter = leaderboardManager.highscore_entries.Count;

			// Foreach highscore_entries, Spawn One Entry.
			elitesLog_listEntries.Clear();
			for ( int i = 0; i < leaderboardManager.highscore_entries.Count; i++ ) {
				// Only ranked entries get a filled row.
				if ( leaderboardManager.highscore_entries[ i ].rank != 0 ) {
					// This has the delay of Screen 4.
					if ( i == leaderboardManager.highscore_entries.Count - 1 && leaderboardManager.highscore_entries.Count == leaderboardManager.highScoreEntries_limit ) {
						// The closing prefab is used only for the last entry of a list that is
						// exactly full.
						elitesLog_listEntries.Add( Instantiate( elitesLog_listEntry_last_prefab ) );
					} else {
						elitesLog_listEntries.Add( Instantiate( elitesLog_listEntry_prefab ) );
					}
					elitesLog_listEntries[ i ].transform.parent = elitesLog_listEntriesaccumulator.transform;
					elitesLog_listEntries[ i ].transform.localPosition = elitesLog_listEntries_initialOffset + ( i * elitesLog_listEntries_offset );

					// Setting values for each entry.
					elitesLog_listEntries[ i ].GetComponent<ElitesLogListEntry>()
						.SetEntryValues( leaderboardManager.highscore_entries[ i ].rank.ToString(), leaderboardManager.highscore_entries[ i ].score.ToString(), leaderboardManager.highscore_entries[ i ].userName );
					DelayedEvent delayedEvent = elitesLog_listEntries[ i ].GetComponent<DelayedEvent>();
					// Staggering each row's DelayedEvent by its index makes the list reveal top to
					// bottom.
					delayedEvent.delay = elitesLog_listEntries_initialTimeDelay + ( i * elitesLog_listEntries_timeDelay );
					delayedEvent.Restart();
				} else { // This counter means if we have 99/100 and the last entry is populated - we don't want the rank of last entry to be 100.
					someOneHasNotReachedTheMoonYet_counter--;
				}
			}

			// At this point, we need to start spawning blank entries on our list.
			if ( leaderboardManager.highscore_entries.Count < leaderboardManager.highScoreEntries_limit ) { // So if we have a full list before - it's 100 - this will have been run.
				// Blank rows fill from the counter up to the limit, numbered i + 1. For example,
				// with limit 100 and 5 ranked entries, rows 5–99 show ranks 6–100, and row 99 uses
				// the last-empty prefab.
				for ( int i = someOneHasNotReachedTheMoonYet_counter; i < leaderboardManager.highScoreEntries_limit; i++ ) {
					if ( i == leaderboardManager.highScoreEntries_limit - 1 ) {
						elitesLog_listEntries.Add( Instantiate( elitesLog_listEntry_last_empty_prefab ) );
					} else {
						elitesLog_listEntries.Add( Instantiate( elitesLog_listEntry_empty_prefab ) );
					}
					elitesLog_listEntries[ i ].transform.parent = elitesLog_listEntriesaccumulator.transform;
					elitesLog_listEntries[ i ].transform.localPosition = elitesLog_listEntries_initialOffset + ( i * elitesLog_listEntries_offset );

					// Setting values for each entry.
					elitesLog_listEntries[ i ].GetComponent<ElitesLogListEntry>().SetEntryValues( ( i + 1 ).ToString(), string.Empty, string.Empty );
					// Blank rows use the same reveal timing as filled rows, so the stagger
					// continues unbroken down the list.
					DelayedEvent delayedEvent = elitesLog_listEntries[ i ].GetComponent<DelayedEvent>();
					delayedEvent.delay = elitesLog_listEntries_initialTimeDelay + ( i * elitesLog_listEntries_timeDelay );
					delayedEvent.Restart();
				}
			}

			// With no entries at all, the message is shown on top of the all-blank list.
			if ( leaderboardManager.highscore_entries.Count == 0 ) {
				elitesLog_noOneHasReachedTheMoonYet.SetActive( true );
			}
		}
	}

	/// <summary>
	/// Runs after screen1_deactivationDelay. It hides Screen_1, spawns a loading instance and
	/// switches the leaderboard manager object on, the same sequence the Screen_3 retry uses.
	/// </summary>
	void Deactivate_Screen1() {
		screen1_GO.SetActive( false );
		// CALLING SCREEN 2 (LOADING)
		screen2_accumulator.SetActive( true );
		screen2_GO = Instantiate( screen2_prefab );
		screen2_GO.transform.parent = screen2_accumulator.transform;
		screen2_GO.transform.localPosition = Vector3.zero;
		leaderboardManager_GO.SetActive( true ); // DON'T ACTIVATE THIS HERE. THIS HAS TO BE CALLED IMMEDIATELY AT THE ElitesLog_Trigger. THE DELAY IS FOR VISUAL DECORATION ONLY.
	}


	[Header( "Screen 2 - Loading" )]
	public GameObject screen2_prefab;
	/// <summary>
	/// Holds the most recent loading instance, replaced each time Deactivate_Screen1 or a retry
	/// spawns a new one.
	/// </summary>
	GameObject screen2_GO;
	public GameObject screen2_accumulator;
	/// <summary>
	/// Delay before the loading screen is destroyed after the failure screen appears.
	/// </summary>
	public float screen2_deactivationDelay = 0.1f;

	/// <summary>
	/// Called from ShowRegistrationScreen, from ShowElitesLogScreen_Immediate, and on a delay from
	/// ShowFailureScreen_Immediate, so it can run more than once for the same instance.
	/// </summary>
	void Destroy_Screen2() {
		Destroy( screen2_GO );
	}

	[Space( 10 )]
	public GameObject screen3_prefab;
	GameObject screen3_GO;
	public GameObject screen3_accumulator;
	public float screen3_deactivationDelay = 0.1f;
	[Space( 10 )]
	public string screen3_pressZ_idle_name;
	/// <summary>
	/// Filled by ShowFailureScreen_Immediate from the spawned failure instance, so these are unset
	/// until the first failure.
	/// </summary>
	GameObject screen3_pressZ_idle;
	public string screen3_pressZ_hover_name;
	GameObject screen3_pressZ_hover;
	public string screen3_pressZ_press_name;
	GameObject screen3_pressZ_press;
	/// <summary>
	/// Same press-then-release guard as on Screen_1, so the retry only completes after a Fire down
	/// seen in Screen_3.
	/// </summary>
	bool screen3_pressZ_keyIsPressed;

	[Space( 10 )]
	public float screen3_failureShake_intensity = 0.1f;
	public float screen3_failureShake_duration = 0.1f;
	[Space( 10 )]
	public float screen3_pressShake_intensity = 0.1f;
	public float screen3_pressShake_duration = 0.1f;
	public float screen3_releaseShake_intensity = 0.1f;
	public float screen3_releaseShake_duration = 0.1f;

	/// <summary>
	/// Invoked after screen3_deactivationDelay so the failure screen overlaps the new loading
	/// screen.
	/// </summary>
	void Destroy_Screen3() {
		Destroy( screen3_GO );
	}

	/// <summary>
	/// Screen_35 is a scene object, so it is hidden rather than destroyed.
	/// </summary>
	void Deactivate_Screen35() {
		screen35_GO.SetActive( false );
	}

	// Screen 1.
	public void Screen1_Hide_LeftArrow() {
		// Public hooks that restart each arrow's "Disappear" tween.
		screen1_pressZ_leftArrowTweener.DORestartById( "Disappear" );
	}

	public void Screen1_Hide_RightArrow() {
		screen1_pressZ_rightArrowTweener.DORestartById( "Disappear" );
	}

	/// <summary>
	/// The implicit bool check on the GameObject is false once Unity has destroyed it, which avoids
	/// touching a destroyed object when both go away together.
	/// </summary>
	void OnDestroy() {
		// When you're out of range, this is the last thing that goes off. Naturally, destroy all exit statements.
		if ( leaderboardManager_GO )
			leaderboardManager_GO.SetActive( false );
	}
}
