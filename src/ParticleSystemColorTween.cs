/*
 * Tweens a particle system's start color toward endValue; the tween only updates tweenedColor, and
 * Update copies that into startColor while tweening, writing once more after StopTween before it
 * stops.
 */
using UnityEngine;
using DG.Tweening;

public class ParticleSystemColorTween : MonoBehaviour {
	
	bool tweening;

	public bool launch=true;
	[Space(10)]
	public ParticleSystem referenceParticleSystem;

	public float delay;

	[Space(10)]
	public Color endValue=Color.white;
	public float duration=1f;
	public Ease easeType=Ease.InQuad;
	public LoopType loopType;
	public int loops=-1;
	[Space(10)]
	public bool ignoreTimeScale;

	[HideInInspector] public Tweener colorTweener;

	bool stopTween;

	Color tweenedColor;

	System.Reflection.FieldInfo referenceFieldInfo;

	void Start()
	{
		if(!referenceParticleSystem)
		{
			// Uses a ParticleSystem on this same object when none is assigned in the inspector.
			referenceParticleSystem=GetComponent<ParticleSystem>();
		}

		tweenedColor=referenceParticleSystem.startColor;

		if(launch)
		{
			Launch();
			launch=false;
		}
	}

	void Update()
	{
		if(tweening)
		{
			referenceParticleSystem.startColor=tweenedColor;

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

		// Kills the previous tween so two tweens never write tweenedColor at once.
		if(colorTweener!=null)
		{
			colorTweener.Kill();
		}

		colorTweener=DOTween.To(()=>tweenedColor, x=>tweenedColor=x, endValue, duration).SetDelay(delay).SetLoops(loops,loopType).SetEase(easeType).SetUpdate(ignoreTimeScale).OnComplete(StopTween);
	}

	public void StopTween()
	{
		colorTweener.Kill();

		stopTween=true;
	}
}
