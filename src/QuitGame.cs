/*
 * Runs a quit-confirmation overlay as a state machine driven from Update. While input is allowed
 * and the overlay is hidden, Exit or Down calls Appear. Appear spawns the prefab under this
 * object, tweens timeScale down, fades and detunes the music, and blocks main menu input. Inside
 * the overlay, Left and Right toggle the yes/no visuals, and Fire on no dismisses it through
 * Disappear. Fire on yes plays a black fade and quits after a delay. Disappear reverses the
 * tweens, and outTransitionFinished destroys the instance and reopens input.
 */
using UnityEngine;
using DG.Tweening;  // DOTween script
using UnityEngine.Events;  // UnityEvent script

public class QuitGame : MonoBehaviour
{
    [Header("Fade In Settings")]
    public float quitGameScreen_inDuration = 0.25f;
    [Space(10)]
    public float timeScale_inDestination = 0.25f;
    public Ease timeScale_inEaseType = Ease.OutQuad;

    [Header("Fade Out Settings")]
    public float quitGameScreen_outDuration = 0.25f;
    [Space(10)]
    public Ease timeScale_outEaseType = Ease.OutQuad;
    

    [Header("Quit Game Settings")]
    public float quitGame_delayFromBlackFade = 1f;  // Set how long the game delays (in seconds) before quitting

    [Header("Dependencies")]
    public GameObject quitGameScreen_prefab;
    /// <summary>
    /// Holds the spawned overlay from Appear until outTransitionFinished destroys it;
    /// quitGameReferencer is read from it.
    /// </summary>
    GameObject quitGameScreen_instance;
    QuitGameReferencer quitGameReferencer;
    public MusicManager musicManager;
    public MainMenuControls mainMenuControls;
    [Space(10)]
    public float musicVolume_destiantion;
    public float musicPitch_destiantion;
    [Space(10)]
    public UnityEvent onAppear_events;
    public UnityEvent inTransitionFinished_events;
    [Space(10)]
    public UnityEvent onDisappear_events;
    public UnityEvent outTransitionFinished_events;
    [Space(10)]
    public DelayedEvent disappear_sound;
    public UnityEvent onFadeToBlackToQuitGame_events;

    [HideInInspector]
    public DOTweenAnimation quitGame_launchControl_gradientOverlay;
    
    // states
    public bool hasAppeared;
    bool hasDisappeared;
    /// <summary>
    /// Starts false, so nothing opens the overlay until AllowTakingInput is called or an out
    /// transition finishes.
    /// </summary>
    bool takeInput;
    bool isYes;
    bool isPressingYesOrNo;

    void Update()
    {
        if (takeInput)
        {
            if (!hasAppeared)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Exit) ||
                    InputBundle.GetKeyDown(KeyCodeBundles.Down))
                {
                    Appear();
                }
            }
            else if (!hasDisappeared)
            {
                if (InputBundle.GetKeyDown(KeyCodeBundles.Exit) ||
                    InputBundle.GetKeyDown(KeyCodeBundles.Up))
                {
                    Disappear();
                }
            }
        }
        // This block ignores takeInput, so yes/no keys are read as soon as Appear runs, even
        // during the fade-in.
        if (hasAppeared)
        {
            /* Quit game input tree
                        NO                         YES
             Appeared   (nothing happens)          go to yes/no input
             Left       switch to yes button       switch to yes button
             Right      switch to no button        switch to no button
             Fire       swap to .onPress state     swap to .onPress state, fade to black, then quit game
             */

            // no state
            if (!isYes)
            {
                // input - left
                if (InputBundle.GetKeyDown(KeyCodeBundles.Left) && !isPressingYesOrNo)
                {
                    quitGameReferencer.quitGame_input_YES_ON.gameObject.SetActive(true);
                    quitGameReferencer.quitGame_input_YES_OFF.gameObject.SetActive(false);
                    quitGameReferencer.quitGame_input_NO_ON.gameObject.SetActive(false);
                    quitGameReferencer.quitGame_input_NO_OFF.gameObject.SetActive(true);

                    isYes = true;
                }

                // input - fire
                if (InputBundle.GetKeyDown(KeyCodeBundles.Fire))
                {
                    quitGameReferencer.quitGame_input_NO_ON.gameObject.SetActive(false);
                    quitGameReferencer.quitGame_input_NO_PRESS.gameObject.SetActive(true);

                    isPressingYesOrNo = true;
                }
                // Releasing Fire while no is selected dismisses the overlay.
                if (InputBundle.GetKeyUp(KeyCodeBundles.Fire))
                {
                    Disappear();
                }
            }

            // yes state
            if (isYes)
            {
                // input - right
                if (InputBundle.GetKeyDown(KeyCodeBundles.Right) && !isPressingYesOrNo)
                {
                    quitGameReferencer.quitGame_input_YES_ON.gameObject.SetActive(false);
                    quitGameReferencer.quitGame_input_YES_OFF.gameObject.SetActive(true);
                    quitGameReferencer.quitGame_input_NO_ON.gameObject.SetActive(true);
                    quitGameReferencer.quitGame_input_NO_OFF.gameObject.SetActive(false);

                    isYes = false;
                }

                // input - fire
                if (InputBundle.GetKeyDown(KeyCodeBundles.Fire))
                {
                    quitGameReferencer.quitGame_input_YES_ON.gameObject.SetActive(false);
                    quitGameReferencer.quitGame_input_YES_PRESS.gameObject.SetActive(true);

                    isPressingYesOrNo = true;

                    // Quitting starts on key down, unlike the no path, which waits for release.
                    FadeToBlackThenQuitGame();
                }
            }
        }
    }

    void Appear()
    {
        quitGameScreen_instance = Instantiate(quitGameScreen_prefab);
        // The parent is set after Instantiate, and localPosition is then zeroed so the overlay
        // sits on this object.
        quitGameScreen_instance.transform.parent = transform;
        quitGameScreen_instance.transform.localPosition = Vector3.zero;
        quitGameReferencer = quitGameScreen_instance.GetComponent<QuitGameReferencer>();

        // Invoke finds methods by string name, so renaming these methods breaks the calls
        // silently. Invoke delays count scaled time, so while timeScale is lowered they fire later
        // in real seconds than the tweens.
        Invoke("AllowTakingInput_True", quitGameScreen_inDuration);
        Invoke("inTransitionFinished", quitGameScreen_inDuration);
        // SetUpdate(true) runs the tweens on unscaled time, so tweening timeScale does not slow
        // the tween itself. The music tweens need musicManager.currentMusic_soundState to be set.
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, timeScale_inDestination, quitGameScreen_inDuration).SetEase(timeScale_inEaseType).SetUpdate(true);
        musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOFade(musicVolume_destiantion, quitGameScreen_inDuration).SetEase(timeScale_inEaseType).SetUpdate(true);
        musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOPitch(musicPitch_destiantion, quitGameScreen_inDuration).SetEase(timeScale_inEaseType).SetUpdate(true);

        onAppear_events.Invoke();

        quitGame_launchControl_gradientOverlay.DORestartById("Disappear");

        mainMenuControls.SetInputValidity(false, false, false);

        hasAppeared = true;
        // Turning input off means the Exit/Up dismissal branch waits until AllowTakingInput_True
        // fires.
        takeInput = false;
    }

    void Disappear()
    {
        Invoke("AllowTakingInput_False", quitGameScreen_outDuration);
        Invoke("outTransitionFinished", quitGameScreen_outDuration);
        // Time, volume and pitch return to fixed values of 1, not to whatever they were before
        // Appear.
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, quitGameScreen_outDuration).SetEase(timeScale_outEaseType).SetUpdate(true);
        musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOFade(1, quitGameScreen_outDuration).SetEase(timeScale_outEaseType).SetUpdate(true);
        musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOPitch(1, quitGameScreen_outDuration).SetEase(timeScale_outEaseType).SetUpdate(true);

        onDisappear_events.Invoke();

        quitGameReferencer.quitGame_background_DOTweenAnimation.DORestartById("Disappear");
        quitGameReferencer.quitGame_question_DOTweenAnimation.DORestartById("Disappear");
        quitGameReferencer.quitGame_input_YES_OFF.DORestartById("Disappear");
        quitGameReferencer.quitGame_input_YES_ON.DORestartById("Disappear");
        quitGameReferencer.quitGame_input_YES_PRESS.DORestartById("Disappear");
        quitGameReferencer.quitGame_input_NO_OFF.DORestartById("Disappear");
        quitGameReferencer.quitGame_input_NO_ON.DORestartById("Disappear");
        quitGameReferencer.quitGame_input_NO_PRESS.DORestartById("Disappear");

        quitGame_launchControl_gradientOverlay.DORestartById("Appear");

        // Main menu input comes back after a fixed 0.25 scaled seconds, regardless of
        // quitGameScreen_outDuration.
        Invoke("AllowInput_MainMenuControls", 0.25f);

        quitGameReferencer.quitGame_disappearSound.Restart();

        // states
        hasDisappeared = true;
        isYes = false;
        hasAppeared = false;
        isPressingYesOrNo = false;

        // note: input not taken back until .outTransitionFinished
        takeInput = false;
    }

    void AllowInput_MainMenuControls()
    {
        mainMenuControls.SetInputValidity(true, true, true);
    }

    // management
    void inTransitionFinished()
    {
        inTransitionFinished_events.Invoke();
    }
    
    /// <summary>
    /// Clearing hasDisappeared and restoring input lets a later Exit or Down open a fresh overlay.
    /// </summary>
    void outTransitionFinished()
    {
        outTransitionFinished_events.Invoke();
        Destroy(quitGameScreen_instance);

        hasDisappeared = false;

        takeInput = true;
    }

    void AllowTakingInput_True()
    {
        AllowTakingInput(true);
    }

    void AllowTakingInput_False()
    {
        AllowTakingInput(false);
    }

    /// <summary>
    /// Public entry for other components; with no argument it enables input.
    /// </summary>
    public void AllowTakingInput(bool requested_takeInput = true)
    {
        takeInput = requested_takeInput;
    }

    /// <summary>
    /// timeScale is not reset here, so the quit delay counts scaled time; with the default 0.25
    /// destination reached, the 1 second delay lasts about 4 real seconds.
    /// </summary>
    void FadeToBlackThenQuitGame()
    {
        quitGameReferencer.quitGame_blackFade.DORestartById("Appear");
        onFadeToBlackToQuitGame_events.Invoke();

        quitGameReferencer.quitGame_fadeToBlackSound.Restart();
        Invoke("QuitApplication", quitGame_delayFromBlackFade);
    }

    void QuitApplication()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }
}
