/*
 * Turns fire-key presses into timed shooting waves for the PlayerGunner on the same object. A
 * press while idle switches the gunner's shoot flag on, marks the press frame as Down, notifies
 * focus mode, fades the listed sprites out and schedules AttemptShootingWave after
 * shootingWave_time. A press during a wave queues one more wave. When a wave ends with none
 * queued, the flag goes off, pressingCondition becomes Up and the sprites fade back in.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PlayerGunnerAxisHandler : MonoBehaviour
{
    [Header("Shooting Settings")]
    public float shootingWave_time;

    [Header("Fade In/Out Settings")]
    public bool onShootFade;

    public List<SpriteRenderer> onShootFade_spriteRenderers;

    [Space(10)]
    public float onShootFadeOUT_duration;

    public Ease onShootFadeOUT_easeType;

    [Space(10)]
    public float onShootFadeIN_delay;

    public float onShootFadeIN_duration;
    public Ease onShootFadeIN_easeType;

    /// <summary>
    /// Holds one slot per sprite renderer, filled with nulls in Start, so the running fade on each
    /// sprite can be killed before a new one starts.
    /// </summary>
    List<Tweener> onShootFade_tweeners = new List<Tweener>();

    // logic
    PlayerGunner playerGunner;

    bool isShooting;
    /// <summary>
    /// A bool, so several presses during one wave queue only a single extra wave.
    /// </summary>
    bool shootNextWave;

    FocusMode focusMode;

    [HeaderAttribute("Debug")]
    public bool debugMode;

    /// <summary>
    /// Pressing debug_waveTimes_keys[i] sets the wave length to debug_waveTimes[i], so the key list
    /// must be at least as long as the times list.
    /// </summary>
    public List<float> debug_waveTimes = new List<float>();
    public List<KeyCode> debug_waveTimes_keys = new List<KeyCode>();

    void Start()
    {
        playerGunner = GetComponent<PlayerGunner>();

        GameObject focusMode_GO = GameObject.Find("FocusMode");
        if (focusMode_GO != null)
        {
            focusMode = focusMode_GO.GetComponent<FocusMode>();
        }

        // onShootFade_tweener
        for (int i = 0; i < onShootFade_spriteRenderers.Count; ++i)
            onShootFade_tweeners.Add(null);
    }

    void Update()
    {

        if (debugMode)
        {
            // waves
            for (int i = 0; i < debug_waveTimes.Count; ++i)
            {
                if (Input.GetKeyDown(debug_waveTimes_keys[i]))
                {
                    shootingWave_time = debug_waveTimes[i];
                }
            }
        }

        // Update current pressing condition
        if (isShooting)
        {
            // Written every frame, so a Down or Up set elsewhere lasts only until this handler's
            // next Update.
            playerGunner.pressingCondition = PlayerGunner.PressingCondition.Active;
        }
        else
        {
            playerGunner.pressingCondition = PlayerGunner.PressingCondition.Inactive;
        }

        // Evaluate keyboard InputBundle GetKeyDown
        if (InputBundle.GetKeyDown(KeyCodeBundles.Fire))
        {
            if (!isShooting)
            {
                ShootWave();
                // With shootingWave_time 0.5 and a second press at 0.3 s, the check at 0.5 s finds
                // the queued wave and extends shooting to 1.0 s.
                Invoke("AttemptShootingWave", shootingWave_time);

                // Overrides, for the press frame, the Active or Inactive value written above.
                playerGunner.pressingCondition = PlayerGunner.PressingCondition.Down;

                if (focusMode != null && focusMode.gameObject.activeInHierarchy)
                {
                    focusMode.StartedShooting();
                }

                if (onShootFade)
                {
                    for (int i = 0; i < onShootFade_tweeners.Count; ++i)
                    {
                        if (onShootFade_tweeners[i] != null)
                        {
                            // Kill(false) stops the old fade where it is, so the new fade starts
                            // from the current alpha.
                            onShootFade_tweeners[i].Kill(false);
                        }
                    }
                    for (int i = 0; i < onShootFade_spriteRenderers.Count; ++i)
                    {
                        onShootFade_tweeners[i] = onShootFade_spriteRenderers[i].DOFade(0.0f, onShootFadeOUT_duration).
                            SetEase(onShootFadeOUT_easeType);
                    }
                }
            }
            else
            {
                // queue another wave when the current one ends
                shootNextWave = true;
            }
        }
    }

    void ShootWave()
    {
        isShooting = true;
        playerGunner.SetShootAxis(true);
    }

    void AttemptShootingWave()
    {
        if (shootNextWave)
        {
            shootNextWave = false;
            ShootWave();
            Invoke("AttemptShootingWave", shootingWave_time);
        }
        else
        {
            isShooting = false;
            playerGunner.SetShootAxis(false);

            // Stays Up until the next Update resets it to Inactive.
            playerGunner.pressingCondition = PlayerGunner.PressingCondition.Up;

            if (focusMode != null && focusMode.gameObject.activeInHierarchy)
            {
                focusMode.StoppedShooting();
            }

            if (onShootFade)
            {
                for (int i = 0; i < onShootFade_tweeners.Count; ++i)
                {
                    if (onShootFade_tweeners[i] != null)
                    {
                        onShootFade_tweeners[i].Kill(false);
                    }
                }
                for (int i = 0; i < onShootFade_spriteRenderers.Count; ++i)
                {
                    onShootFade_tweeners[i] = onShootFade_spriteRenderers[i].DOFade(1.0f, onShootFadeIN_duration).
                        SetDelay(onShootFadeIN_delay).SetEase(onShootFadeIN_easeType);
                }
            }
        }
    }
}
