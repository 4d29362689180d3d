/*
 * Cycles a UI Outline's effect colour through a Gradient by tweening a private float from its
 * start value to 1 with DOTween. Start caches the outline's colour and, if randomStart is set,
 * picks a random gradient position that is applied at once when launch is set. Update starts the
 * tween on the frame after launch is set. While tweening, Update copies the gradient colour at the
 * tweened position into the outline every frame. Step widens later loops to the whole gradient,
 * and Stop sets a final colour and clears the state.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class TextOutlineColorGradientTween : MonoBehaviour
{
    //INSPECTOR    INSPECTOR    INSPECTOR

    //Target
    public Outline targetOutline;

    //Basic
    [Space(10f)]
    public bool launch = true;
    public bool randomStart = true;
    [Space(10f)]
    public bool ignoreGradientAlpha = false;
    public Gradient gradient;
    public float delay = 0f;
    public float duration = 0f;
    public Ease easeType = Ease.Unset;
    public bool returnBackToInitalColor = true;
    public LoopType loopType = LoopType.Restart;

    //Advanced
    [Space(10f)]
    public int loops = -1;
    [Space(10f)]
    public bool ignoreTimeScale = false;

    //PRIVATE    PRIVATE    PRIVATE

    float gradientEvaluateNumber;
    /// <summary>
    /// Restored by Stop when returnBackToInitalColor is set.
    /// </summary>
    Color initialColor;
    bool tweening;
    Tweener colorTweener;
    /// <summary>
    /// Counts completed loop cycles; only the first one changes anything.
    /// </summary>
    int step;

    void Start()
    {
        if (targetOutline == null)
        {
            targetOutline = GetComponent<Outline>();
        }
        initialColor = targetOutline.effectColor;
        if (randomStart == true)
        {
            gradientEvaluateNumber = Random.Range(0f, 1f);
        }
        if (launch == true)
        {
            // Applying the colour here means the outline shows its starting gradient colour before
            // the first Update runs.
            Color gradientColor = gradient.Evaluate(gradientEvaluateNumber);
            if (ignoreGradientAlpha == true)
            {
                targetOutline.effectColor = new Color(gradientColor.r, gradientColor.g, gradientColor.b, targetOutline.effectColor.a);
            }
            else
            {
                targetOutline.effectColor = gradientColor;
            }
        }
    }

    void Update()
    {
        if (launch == true)
        {
            launch = false;
            tweening = true;
            if (colorTweener != null)
            {
                colorTweener.Kill(false);
            }
            // Runs from the current gradientEvaluateNumber, which may be random, up to 1; the
            // Kill(false) above drops any earlier tween without completing it.
            colorTweener = DOTween.To(() => gradientEvaluateNumber, x => gradientEvaluateNumber = x, 1f, duration)
                .SetLoops(loops, loopType)
                .SetEase(easeType)
                .SetDelay(delay)
                .OnComplete(Stop)
                .OnStepComplete(Step)
                .SetUpdate (ignoreTimeScale);
        }

        if (tweening == true)
        {
            Color gradientColor = gradient.Evaluate(gradientEvaluateNumber);
            if (ignoreGradientAlpha == true)
            {
                targetOutline.effectColor = new Color(gradientColor.r, gradientColor.g, gradientColor.b, targetOutline.effectColor.a);
            }
            else
            {
                targetOutline.effectColor = gradientColor;
            }
        }
    }

    public void Launch()
    {
        launch = true;
    }

    public void Stop()
    {
        if (colorTweener != null)
        {
            colorTweener.Kill(false);
        }
        if (returnBackToInitalColor == true)
        {
            targetOutline.effectColor = initialColor;
        }
        else
        {
            float x = 0f;
            // Snaps to the nearer end of the gradient: 0.7 evaluates at 1 and 0.3 evaluates at 0.
            if (gradientEvaluateNumber >= 0.5f)
            {
                x = 1f;
            }
            targetOutline.effectColor = gradient.Evaluate(x);
        }
        tweening = false;
        // Start is not run again, so a later Launch tweens from 0 rather than from a random point.
        gradientEvaluateNumber = 0f;
    }

    public void Step()
    {
        step++;
        if (step == 1)
        {
            // With a random start of 0.6, the first cycle runs from 0.6 to 1; after it the start
            // becomes 0, so every later cycle covers the whole gradient.
            colorTweener.ChangeStartValue(0f);
        }
    }
}
