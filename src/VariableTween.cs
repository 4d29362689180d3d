/*
 * Tweens any public float field of a component, chosen by component type name and field name,
 * using reflection. Start resolves the component and the FieldInfo, can pick a random ease, and
 * launches if launch is set. Launch builds a DOTween tween on a private float that runs from the
 * field's current value to endValue. Update writes that float back into the field every frame
 * while tweening. StopTween runs when the tween completes; it fires onComplete and sets stopTween,
 * so Update writes one last value and then stops.
 */
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using DG.Tweening;

public class VariableTween : MonoBehaviour
{
    //INSPECTOR    INSPECTOR    INSPECTOR

    //Component
    [Space(10f)]
    public GameObject referenceGameObject;
    public string referenceComponentName;
    Component referenceComponent;

    //Behaviour
    public string variableName;
    public bool launch = true;
    [Space(10f)]
    public float endValue = 1f;
    public float duration = 1f;
    public float delay = 0f;
    public Ease easeType = Ease.InQuad;
    public AnimationCurve easeCurve;
    public int loops = -1;
    public LoopType loopType = LoopType.Restart;
    
    //Advanced
    [Space(10f)]
    public bool ignoreTimeScale = false;

    //Events
    [Space(10f)]
    public ExtendedEvent onStart;
    public ExtendedEvent onComplete;

    //Random Ease Types
    [Header("Random Ease Types")]
    public bool chooseRandomEaseType;
    public List<Ease> randomEaseTypesToChooseFrom = new List<Ease>();



    //PRIVATE
    bool tweening;
    float tweenedFloat;
    bool stopTween;
    FieldInfo referenceFieldInfo;
    [HideInInspector] public Tweener variableTweener;



    void Start()
    {
        if (referenceGameObject == null)
        {
            referenceGameObject = gameObject;
        }
        // The component is looked up by its type name, and the field must be a public instance
        // field named variableName; a null result here makes the following lines throw.
        referenceComponent = referenceGameObject.GetComponent(referenceComponentName);
        referenceFieldInfo = referenceComponent.GetType().GetField(variableName);
        // The cast unboxes the field value, so the field must be declared as float.
        tweenedFloat = (float)referenceFieldInfo.GetValue(referenceComponent);

        if (chooseRandomEaseType == true)
        {
            SetRandomEaseType();
        }

        if (launch == true)
        {
            Launch();
            launch = false;
        }
    }

    void Update()
    {
        if (tweening == true)
        {
            // The write happens before stopTween is checked, so on the frame after completion the
            // final value still reaches the field.
            referenceFieldInfo.SetValue(referenceComponent, tweenedFloat);
            if (stopTween == true)
            {
                tweening = false;
            }
        }
    }

    public void Launch()
    {
        tweening = true;
        stopTween = false;
        if (variableTweener != null)
        {
            variableTweener.Kill(false);
        }
        StartTween();
        // onStart has already run, so listeners that set the field change the value this tween
        // starts from.
        tweenedFloat = (float)referenceFieldInfo.GetValue(referenceComponent);
        // Unset or INTERNAL_Custom selects easeCurve instead of an Ease value.
        if (easeType == Ease.Unset || easeType == Ease.INTERNAL_Custom)
        {
            variableTweener = DOTween.To(() => tweenedFloat, x => tweenedFloat = x, endValue, duration)
                .SetDelay(delay)
                .SetLoops(loops, loopType)
                .SetEase(easeCurve)
                .SetUpdate(ignoreTimeScale)
                .OnComplete(StopTween);
        }
        else
        {
            variableTweener = DOTween.To(() => tweenedFloat, x => tweenedFloat = x, endValue, duration)
                .SetDelay(delay)
                .SetLoops(loops, loopType)
                .SetEase(easeType)
                .SetUpdate(ignoreTimeScale)
                .OnComplete(StopTween);
        }
    }

    void StartTween()
    {
        if (onStart != null)
        {
            onStart.Invoke();
        }
    }

    public void StopTween()
    {
        if (variableTweener != null)
        {
            // onComplete fires only when a tweener exists, and every Launch creates one.
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
            variableTweener.Kill(false);
        }
        stopTween = true;
    }

    public void SetEaseType(Ease requestedEaseType)
    {
        easeType = requestedEaseType;
    }

    public void SetRandomEaseType()
    {
        // Random.Range with int arguments excludes the maximum, so every index of the list can be
        // picked; an empty list makes the indexing throw.
        easeType = randomEaseTypesToChooseFrom[Random.Range(0, randomEaseTypesToChooseFrom.Count)];
    }

    /// <summary>
    /// Unlike StopTween, this sets tweening to false at once, so Update does not write the value
    /// the tween reaches when it is finished.
    /// </summary>
    public void KillTween(bool finishTween = true)
    {
        if (variableTweener != null)
        {
            variableTweener.Kill (finishTween);
        }
        tweening = false;
        stopTween = true;
    }
}
