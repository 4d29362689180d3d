/*
 * Treats a bundle of keys plus an optional input axis as one button, reporting down, up and held
 * states. An axis counts as pressed when its value times axisDirection is positive. GetKeyDown
 * latches justTurnedDown, so a held axis reports down only once. It also sets axis_isBeingPressed,
 * so GetKeyUp can report the release.
 */
using UnityEngine;
using System.Collections.Generic;

public static class InputBundle {
    public static bool GetKeyDown(KeyCodeBundle requested_keyCodeBundle) {
        for (int i = 0; i < requested_keyCodeBundle.keyCodes.Count; i++)
            if (Input.GetKeyDown(requested_keyCodeBundle.keyCodes[i]))
                return true;
        // The latch clears only when the axis is released or pushed the other way, so GetKeyDown
        // must keep being called for a new press to register.
        if (requested_keyCodeBundle.hasAxisSupport && Input.GetAxis(requested_keyCodeBundle.axis) * requested_keyCodeBundle.axisDirection <= 0)
            requested_keyCodeBundle.justTurnedDown = false;
        if (requested_keyCodeBundle.hasAxisSupport && !requested_keyCodeBundle.justTurnedDown) {
            // With direction -1, a value of -0.5 gives 0.5 and counts as a press.
            if (Input.GetAxis(requested_keyCodeBundle.axis) * requested_keyCodeBundle.axisDirection > 0) {
                requested_keyCodeBundle.Start_DownTimer();
                requested_keyCodeBundle.axis_isBeingPressed = true;
                return true;
            }
        }        
        return false;
    }

    public static bool GetKeyUp(KeyCodeBundle requested_keyCodeBundle) {
        for (int i = 0; i < requested_keyCodeBundle.keyCodes.Count; i++)
            if (Input.GetKeyUp(requested_keyCodeBundle.keyCodes[i]))
                return true;
        if (requested_keyCodeBundle.hasAxisSupport && requested_keyCodeBundle.axis_isBeingPressed) {
            // Reports a release once, when the axis returns near 0 after a down from GetKeyDown,
            // since the flag is then cleared.
            if (Mathf.Approximately(Input.GetAxis(requested_keyCodeBundle.axis), 0)) {
                requested_keyCodeBundle.axis_isBeingPressed = false;
                return true;
            }
        }
        return false;
    }

    public static bool GetKey(KeyCodeBundle requested_keyCodeBundle) {
        for (int i = 0; i < requested_keyCodeBundle.keyCodes.Count; i++)
            if (Input.GetKey(requested_keyCodeBundle.keyCodes[i]))
                return true;
        if (requested_keyCodeBundle.hasAxisSupport) {
            if (Input.GetAxis(requested_keyCodeBundle.axis) * requested_keyCodeBundle.axisDirection > 0) {
                return true;
            }
        }
        return false;
    }
}

public class KeyCodeBundle {
    public List<KeyCode> keyCodes = new List<KeyCode>();
    public bool hasAxisSupport;
    public string axis = string.Empty;
    public int axisDirection = 1;
    public bool justTurnedDown;
    public bool axis_isBeingPressed;

    public KeyCodeBundle(KeyCode[] requested_keyCodes, string requested_axis = "", int requested_axisDirection=1) {
        keyCodes = new List<KeyCode>(requested_keyCodes);
        // An empty axis name leaves axis support off and the direction at 1.
        if(requested_axis != string.Empty) {
            hasAxisSupport = true;
            axis = requested_axis;
            axisDirection = requested_axisDirection;
        }        
    }

    public void Start_DownTimer() {
        justTurnedDown = true;        
    }
}
