/*
 * Keeps one instance across scene loads that signs the device in to GameSparks when the service
 * reports it is available, and again each time the object is re-enabled after that. On success, if
 * the elites log is on Screen_2, it asks the leaderboard manager to refresh the board. On failure
 * it shows the failure screen. Two flags tell callers whether a sign-in is in progress or has
 * failed.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GameSparksManager : MonoBehaviour {
	private static GameSparksManager instance = null;
	public LeaderboardManager leaderboardManager;
	private bool gameSparksAvailable;
	private bool isAuthenticating;
	private bool hasFailedToAuthenticate;

	// METHODS

	private void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}

		GS.GameSparksAvailable += OnAvailable;

	}

	// Devices Actions

	private void OnEnable () {
		// Before availability has been reported this does nothing, and OnAvailable performs the
		// first sign-in instead.
		if (gameSparksAvailable) {
			Authenticate ();
		}
	}

	private void OnAvailable (bool available) {
		gameSparksAvailable = true;
		Authenticate ();
	}

	private void Authenticate () {
		isAuthenticating = true;
		hasFailedToAuthenticate = false;

		new DeviceAuthenticationRequest ().Send ((AuthenticationResponse responses) => {

			if (!responses.HasErrors) {
				Debug.Log ("Device Authenticated...");

				// Send Highscore Entries List
				if (leaderboardManager.elitesLog.phase == ElitesLog.ElitesLog_Phase.Screen_2) {
					leaderboardManager.UpdateHighScoreEntriesList ();
				}

				isAuthenticating = false;
			} else {
				Debug.Log ("Error Authenticating Device...");

				// Shows failure screen
				leaderboardManager.ShowFailureScreen_ElitesLog ();

				hasFailedToAuthenticate = true;
				isAuthenticating = false;
			}
		});

	}

	public bool IsAuthenticating () {
		return isAuthenticating;
	}

	public bool HasFailedToAuthenticate () {
		return hasFailedToAuthenticate;
	}
}
