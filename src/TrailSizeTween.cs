/*
 * Animates a TrailRenderer's start and end widths with two DOTween float tweens that share
 * duration, delay, ease and loop settings. Start caches the renderer's widths. Update starts both
 * tweens on the frame after launch is set and, while tweening, copies the tweened values into the
 * renderer. Stop kills both tweens and can restore the cached widths.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class TrailSizeTween : MonoBehaviour
{
    //Basic
    public bool launch = true;
    [Space(10f)]
    public float target_startWidth = 1f;
    public float target_endWidth = 0.5f;
    [Space(10f)]
    public float duration = 1f;
    public float delay = 0f;
    public Ease easeType = Ease.Unset;
    public bool returnBackToInitalSize = false;
    [Space(10f)]
    public int loops = -1;
    public LoopType loopType = LoopType.Yoyo;

    //Advanced
    [Space(10f)]
    public bool ignoreTimeScale = false;

    //PRIVATE
    [Space(10f)]
    bool tweening;
    /// <summary>
    /// Read by GetComponent in Start, so the TrailRenderer must sit on this GameObject.
    /// </summary>
    TrailRenderer selfTrailRenderer;
    float initial_startWidth;
    float initial_endWidth;
    float current_startWidth;
    float current_endWidth;
    Tweener startWidth_sizeTweener;
    Tweener endWidth_sizeTweener;

    void Start()
    {
        selfTrailRenderer = GetComponent<TrailRenderer>();
        initial_startWidth = selfTrailRenderer.startWidth;
        initial_endWidth = selfTrailRenderer.endWidth;
        // The tweens start from these fields and Stop never resets them, so a relaunch continues
        // from the last tweened widths.
        current_startWidth = initial_startWidth;
        current_endWidth = initial_endWidth;
    }

    void Update()
    {
        if (launch == true)
        {
            launch = false;
            tweening = true;
            // With the default loops of -1 and Yoyo, each width swings back and forth between its
            // current value and its target without end, until Stop or the next launch kills it.
            startWidth_sizeTweener.Kill ();
            endWidth_sizeTweener.Kill ();
            startWidth_sizeTweener = DOTween.To(() => current_startWidth, x => current_startWidth = x, target_startWidth, duration)
                .SetLoops (loops, loopType)
                .SetDelay(delay)
                .SetEase(easeType)
                . SetUpdate (ignoreTimeScale);
            // Only this end-width tween calls Stop on completion; both tweens share duration,
            // delay and loops, so they finish together.
            endWidth_sizeTweener = DOTween.To(() => current_endWidth, x => current_endWidth = x, target_endWidth, duration)
                .SetLoops (loops, loopType)
                .SetDelay(delay)
                .SetEase(easeType)
                .OnComplete (Stop)
                . SetUpdate (ignoreTimeScale);
        }

        if (tweening == true)
        {
            selfTrailRenderer.startWidth = current_startWidth;
            selfTrailRenderer.endWidth = current_endWidth;
        }
    }

    public void Launch()
    {
        launch = true;
    }

    public void Stop()
    {
        // Kill(true) completes each tween before killing it.
        startWidth_sizeTweener.Kill (true);
        endWidth_sizeTweener.Kill (true);
        if (returnBackToInitalSize == true)
        {
            selfTrailRenderer.startWidth = initial_startWidth;
            selfTrailRenderer.endWidth = initial_endWidth;
        }
        // From here on Update no longer writes widths, so the renderer keeps its last values
        // unless they were restored above.
        tweening = false;
    }
}
