/*
 * Cycles a UI Text color through a gradient by tweening an evaluation point toward 1 and sampling
 * the gradient there each frame. Launch only sets a flag; the next Update builds the tween. Stop
 * runs when all loops finish, kills the tween and can restore the starting color.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TextColorGradientTween : MonoBehaviour {

	public bool ignoreGradientAlpha;

	public bool launch=true;
	public bool randomStart=true;
	public bool returnBackToInitalColor=true;

	public Gradient gradient;
	public float duration;
	public Ease easeType;
	public LoopType loopType;
	public bool ignoreTimeScale;
	public int loops=-1;
 

	float gradientEvaluateNumber;

	Color initialColor;

	bool tweening;

	Text selfText;

	Tweener colorTweener;

	int step;

	void Start()
	{
		selfText=GetComponent<Text>();
		initialColor=selfText.color;
	
		if(randomStart)
		{
			gradientEvaluateNumber=Random.Range(0f,1f);
		}

		if(launch)
		{
			// Applied at once, so the first frame already shows the gradient color at the start
			// point.
			Color gradientColor=gradient.Evaluate(gradientEvaluateNumber);

			if(ignoreGradientAlpha)
			{
				selfText.color=new Color(gradientColor.r,gradientColor.g,gradientColor.b,selfText.color.a);
			}
			else
			{
				selfText.color=gradientColor;
			}
		}
	}

	void Update()
	{
		if(launch)
		{
			launch=false;

			tweening=true;

			colorTweener.Kill();
			colorTweener=DOTween.To(()=>gradientEvaluateNumber, x=>gradientEvaluateNumber=x, 1f, duration).SetLoops(loops,loopType).SetEase(easeType).OnComplete(Stop).OnStepComplete(Step).SetUpdate(ignoreTimeScale);
		}

		if(tweening)
		{
			Color gradientColor=gradient.Evaluate(gradientEvaluateNumber);

			if(ignoreGradientAlpha)
				selfText.color=new Color(gradientColor.r,gradientColor.g,gradientColor.b,selfText.color.a);
			else
				selfText.color=gradientColor;
		}
	}

	public void Launch()
	{
		launch=true;
	}

	public void Stop()
	{
		colorTweener.Kill(true);

		if(returnBackToInitalColor)
		{
			selfText.color=initialColor;
		}

		tweening=false;

		gradientEvaluateNumber=0;
	}

	public void Step()
	{
		step++;

		// After the first cycle the start is pinned to 0: a random start of 0.7 runs from 0.7 to
		// 1, then every later cycle from 0 to 1.
		if(step==1)
		{
			colorTweener.ChangeStartValue(0f);
		}
	}
}
