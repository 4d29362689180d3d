/*
 * Fades a TextMesh by taking only the alpha of a gradient at a point tweened from 0 to 1, keeping
 * the text's RGB. Launch sets a flag, and the next Update raises onStart, builds the tween and,
 * for finite loops, schedules Stop after the delay and all cycles. Stop raises onComplete, kills
 * the tween and sets the alpha to either the starting alpha or the gradient's end.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class TextMeshFadeGradientTween : MonoBehaviour {

	public TextMesh referenceTextMesh;

	public bool returnBackToInitalAlpha;
	
	[Space(10)]
	public bool launch=true;
	[Space(10)]
	public int loops=-1;
	[Space(10)]
	public Gradient fadeGradient;
	public float delay;
	public float duration;
	public Ease easeType;
	public LoopType loopType;
	[Space(10)]
	public bool ignoreTimeScale;

	[Space(10)]
	public UnityEvent onStart;
	public UnityEvent onComplete;
 

	float gradientEvaluateNumber;

	float initialAlpha;

	bool tweening;

	Tweener colorTweener;

	int step;

	void Start()
	{
		if(!referenceTextMesh)
		{
			// Uses a TextMesh on this object when none is assigned.
			referenceTextMesh=GetComponent<TextMesh>();
		}
		
		initialAlpha=referenceTextMesh.color.a;
	
		if(launch)
		{
			// gradientEvaluateNumber is still 0 here, so the text starts at the gradient's first
			// alpha.
			float gradientColorAlpha=fadeGradient.Evaluate(gradientEvaluateNumber).a;

			referenceTextMesh.color=new Color(referenceTextMesh.color.r,referenceTextMesh.color.g,referenceTextMesh.color.b,gradientColorAlpha);
		}
	}

	void Update()
	{
		if(launch)
		{
			launch=false;

			tweening=true;
			
			onStart.Invoke();

			colorTweener=DOTween.To(()=>gradientEvaluateNumber, x=>gradientEvaluateNumber=x, 1f, duration).SetDelay(delay).SetLoops(loops,loopType).SetEase(easeType).OnStepComplete(Step).SetUpdate(ignoreTimeScale);

			if(loops>=0)
			{
				Invoke("Stop",delay+(loops+1)*duration);
			}
		}

		if(tweening)
		{
			float gradientColorAlpha=fadeGradient.Evaluate(gradientEvaluateNumber).a;

			referenceTextMesh.color=new Color(referenceTextMesh.color.r,referenceTextMesh.color.g,referenceTextMesh.color.b,gradientColorAlpha);
		}
	}

	public void Launch()
	{
		launch=true;
	}

	public void Stop()
	{
		onComplete.Invoke();

		colorTweener.Kill(true);

		if(returnBackToInitalAlpha)
		{
			referenceTextMesh.color=new Color(referenceTextMesh.color.r,referenceTextMesh.color.g,referenceTextMesh.color.b,initialAlpha);
		}
		else
		{
			referenceTextMesh.color=new Color(referenceTextMesh.color.r,referenceTextMesh.color.g,referenceTextMesh.color.b,fadeGradient.Evaluate(1f).a);
		}

		tweening=false;

		// Reset so the next launch starts again from the beginning of the gradient.
		gradientEvaluateNumber=0;
	}
	
	void Step()
	{
		step++;

		if(step==1)
		{
			colorTweener.ChangeStartValue(0f);
		}
	}
}
