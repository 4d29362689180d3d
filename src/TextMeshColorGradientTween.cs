/*
 * Runs the same gradient cycling on a TextMesh, with a start delay and an option to tint the
 * gradient by the text's own color. Update starts the tween when launch is set. With finite loops,
 * a timed Invoke of Stop ends it; with infinite loops it runs until Stop is called.
 */
using UnityEngine;
using DG.Tweening;

public class TextMeshColorGradientTween : MonoBehaviour {

	public bool ignoreGradientAlpha;
	public bool mixGradientWithOriginalColor;

	public bool launch=true;
	public bool randomStart=true;
	public bool returnBackToInitalColor=true;

	public Gradient gradient;
	public float delay;
	public float duration;
	public Ease easeType;
	public LoopType loopType;
	public bool ignoreTimeScale;
	public int loops=-1;
 

	float gradientEvaluateNumber;

	Color initialColor;

	bool tweening;

	TextMesh selfTextMesh;

	Tweener colorTweener;

	int step;

	void Start()
	{
		selfTextMesh=GetComponent<TextMesh>();
		initialColor=selfTextMesh.color;

		if(mixGradientWithOriginalColor)
		{
			// The tinted keys only take effect once they are written back through SetKeys below.
			GradientColorKey[] gradientColorKeys=gradient.colorKeys;

			for(int i=0;i<gradient.colorKeys.Length;i++)
			{
				// Multiplies channel by channel: a white key with text color (1, 0.5, 0.5, 1)
				// becomes (1, 0.5, 0.5, 1).
				gradientColorKeys[i].color=selfTextMesh.color*gradientColorKeys[i].color;
			}

			gradient.SetKeys(gradientColorKeys,gradient.alphaKeys);
		}
	
		if(randomStart)
		{
			gradientEvaluateNumber=Random.Range(0f,1f);
		}

		if(launch)
		{
			Color gradientColor=gradient.Evaluate(gradientEvaluateNumber);

			if(ignoreGradientAlpha)
			{
				selfTextMesh.color=new Color(gradientColor.r,gradientColor.g,gradientColor.b,selfTextMesh.color.a);
			}
			else
			{
				selfTextMesh.color=gradientColor;
			}
		}
	}

	void Update()
	{
		if(launch)
		{
			launch=false;

			tweening=true;

			colorTweener=DOTween.To(()=>gradientEvaluateNumber, x=>gradientEvaluateNumber=x, 1f, duration).SetLoops(loops,loopType).SetEase(easeType).OnStepComplete(Step).SetUpdate(ignoreTimeScale).SetDelay(delay);

			if(loops>=0)
			{
				// The stop time is the delay plus one duration for each cycle: delay 0.5, loops 2
				// and duration 1 give 3.5 seconds.
				Invoke("Stop",delay+(loops+1)*duration);
			}
		}

		if(tweening)
		{
			Color gradientColor=gradient.Evaluate(gradientEvaluateNumber);

			if(ignoreGradientAlpha)
				selfTextMesh.color=new Color(gradientColor.r,gradientColor.g,gradientColor.b,selfTextMesh.color.a);
			else
				selfTextMesh.color=gradientColor;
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
			selfTextMesh.color=initialColor;
		}
		else
		{
			// When not restoring, the text is left on the gradient's final color.
			Color gradientColor=gradient.Evaluate(1f);
			selfTextMesh.color=ignoreGradientAlpha?new Color(gradientColor.r,gradientColor.g,gradientColor.b,selfTextMesh.color.a):gradientColor;
		}

		tweening=false;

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
