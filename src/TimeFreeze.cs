/*
 * Freezes game time by setting Time.timeScale to 0 for a given number of real seconds, and can
 * pause the background music through MusicManager for the same span. FreezeTimeFor records the
 * real-time start, and Update compares elapsed real time with the duration each frame. When the
 * duration has passed, Update calls CancelTimeFreeze, which sets the time scale back to 1 and
 * resumes the music.
 */
using UnityEngine;

public class TimeFreeze : MonoBehaviour
{
    private bool timePaused;
    // How long in seconds to freeze
    private float freezeDuration;
    // Time elapsed since the freeze was activated
    private float timeSinceFreeze;
    // Variable to hold the point in time the freeze was activated
    private float timeAtFreeze;

    public bool pauseBGM_onFreeze;
    public MusicManager musicManager;

    // Call this to freeze the game time for duration in seconds
    public void FreezeTimeFor(float duration)
    {
        // A zero duration is ignored; a negative one still freezes time, but the next Update ends
        // the freeze at once.
        if (duration != 0f)
        {
            freezeDuration = duration;
            // Record time that freeze has been activated
            timeAtFreeze = Time.realtimeSinceStartup;
            // Can adjust the time scale for slow-mo or similar effect
            Time.timeScale = 0f;
            // Activate the time pause
            timePaused = true;

            //Music
            if (pauseBGM_onFreeze == true)
            {
                // musicManager must be assigned whenever pauseBGM_onFreeze is true, here and in
                // CancelTimeFreeze.
                musicManager.PauseCurrentMusicInstantly();
            }
        }
    }

    /// <summary>
    /// Update still runs while the time scale is 0, and realtimeSinceStartup is unaffected by time
    /// scale, so elapsed time keeps counting during the freeze.
    /// </summary>
    void Update()
    {
        if (timePaused)
        {
            // Every frame, set the value of timeSinceFreeze to be the time since activation of freeze
            timeSinceFreeze = Time.realtimeSinceStartup - timeAtFreeze;
            // If that value matches or is great than the initial time specified...
            if (timeSinceFreeze >= freezeDuration)
            {
                // ...end the time freeze
                CancelTimeFreeze();
            }
        }
    }

    public void CancelTimeFreeze()
    {
        // Always sets the time scale to 1, not to the value it had before the freeze; calling this
        // with no freeze active still resumes the music when the flag is set.
        freezeDuration = 0f;
        timeAtFreeze = 0f;
        timeSinceFreeze = 0f;
        // Re-set the time scale back to regular speed
        Time.timeScale = 1f;
        // De-activate the time pause and finish the function
        timePaused = false;

        //Music
        if (pauseBGM_onFreeze == true)
        {
            musicManager.ResumeCurrentMusicInstantly();
        }
    }
}
