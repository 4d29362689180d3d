/*
 * Animates one float property of a material from its current value to endValue with DOTween. The
 * tween writes only to tweenedFloat, and Update copies that value into the material while tweening
 * is set. When the tween finishes, StopTween raises onComplete and sets stopTween, so Update
 * writes the final value once more and then stops. OnDestroy can put back the value read in Start.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class MaterialPropertyTween : MonoBehaviour {

	bool tweening;

	public bool launch=true;
	[Space(10)]
	public Material referenceMaterial;
	public string referencePropertyName;

	public float delay;
	public bool returnToInitialValueOnQuit=true;

	[Space(10)]
	public float endValue=1f;
	public float duration=1f;
	public AnimationCurve easeCurve;
	public Ease easeType=Ease.InQuad;
	public LoopType loopType;
	public int loops=-1;
	[Space(10)]
	public bool ignoreTimeScale;

	[Space(10)]
	public ExtendedEvent onStart;
	public ExtendedEvent onComplete;

	[HideInInspector] public Tweener variableTweener;

	bool stopTween;

	float tweenedFloat;
	float initialValue;

	[Header("Random Ease Types")]
	public bool chooseRandomEaseType;
	public List<Ease> randomEaseTypesToChooseFrom=new List<Ease>();

	void Start()
	{
		initialValue=referenceMaterial.GetFloat(referencePropertyName);

		tweenedFloat=initialValue;

		if(chooseRandomEaseType)
		{
			SetRandomEaseType();
		}

		if(launch)
		{
			Launch();
			// Cleared so the automatic launch happens only once; later runs go through Launch.
			launch=false;
		}
	}

	void Update()
	{
		if(tweening)
		{
			referenceMaterial.SetFloat(referencePropertyName,tweenedFloat);

			if(stopTween)
			{
				tweening=false;
			}
		}
	}

	public void Launch()
	{
		tweening=true;

		stopTween=false;

		if(variableTweener!=null)
		{
			variableTweener.Kill();
		}

		StartTween();

		// The start value is read from the material again, so a second Launch continues from
		// wherever the property is now rather than from initialValue.
		tweenedFloat=referenceMaterial.GetFloat(referencePropertyName);

		// With the custom ease, the AnimationCurve drives the easing instead of a preset.
		if(easeType==Ease.INTERNAL_Custom)
		{
			variableTweener=DOTween.To(()=>tweenedFloat, x=>tweenedFloat=x, endValue, duration).SetDelay(delay).SetLoops(loops,loopType).SetEase(easeCurve).SetUpdate(ignoreTimeScale).OnComplete(StopTween);
		}
		else
		{
			variableTweener=DOTween.To(()=>tweenedFloat, x=>tweenedFloat=x, endValue, duration).SetDelay(delay).SetLoops(loops,loopType).SetEase(easeType).SetUpdate(ignoreTimeScale).OnComplete(StopTween);
		}
	}

	void StartTween()
	{
		if(onStart!=null)
		{
			onStart.Invoke();
		}
	}

	public void StopTween()
	{
		if(variableTweener!=null)
		{
			if(onComplete!=null)
			{
				onComplete.Invoke();
			}

			variableTweener.Kill();
		}

		stopTween=true;
	}

	public void SetEaseType(Ease requestedEaseType)
	{
		easeType=requestedEaseType;
	}

	public void SetRandomEaseType()
	{
		// Random.Range on ints excludes the upper bound, so with three entries the index is 0, 1
		// or 2; the list needs at least one entry.
		easeType=randomEaseTypesToChooseFrom[Random.Range(0,randomEaseTypesToChooseFrom.Count)];
	}

	public void KillTween(bool finishTween=true)
	{
		if(variableTweener!=null)
		{
			variableTweener.Kill(finishTween);
		}

		tweening=false;
		stopTween=true;
	}

	void OnDestroy()
	{
		if(returnToInitialValueOnQuit)
		{
			referenceMaterial.SetFloat(referencePropertyName,initialValue);
		}
	}
}
