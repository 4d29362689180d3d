/*
 * Moves a sprite's colour along a gradient using a DOTween number tween. The tween drives
 * gradientEvaluateNumber from its start value to 1, and Update evaluates the gradient at that
 * number every frame and writes the colour. Launch arms the tween for the next Update, and Stop
 * ends it and sets a final colour.
 */
using UnityEngine;
using DG.Tweening;

public class ColorGradientTween : MonoBehaviour
{	
	public bool launch = true;
	public bool ignoreGradientAlpha = false;
	public Gradient gradient;
	public bool randomStart = true;
	public float delay = 0f;
	public float duration;
	public int loops = -1;
	public Ease easeType;
	public LoopType loopType = LoopType.Restart;
	public bool returnBackToInitalColor = true;
	public bool ignoreTimeScale;
	public bool mixGradientWithOriginalColor;
	float gradientEvaluateNumber;
	Color initialColor;
	
	bool tweening;
	SpriteRenderer selfSpriteRenderer;
	Tweener colorTweener;
	int step;
	
	void Start()
	{
		selfSpriteRenderer = GetComponent<SpriteRenderer>();
		initialColor = selfSpriteRenderer.color;
		
		// Multiplies each colour key by the sprite's starting colour, which rewrites this
		// component's gradient. The alpha keys are kept as they are.
		if (mixGradientWithOriginalColor)
		{
			GradientColorKey[] colorKeys = gradient.colorKeys;
			for (int i = 0; i < gradient.colorKeys.Length; i++)
			{
				colorKeys[i].color = selfSpriteRenderer.color * colorKeys[i].color;
			}
			gradient.SetKeys(colorKeys, gradient.alphaKeys);
		}
		
		if (randomStart)
		{
			gradientEvaluateNumber = Random.Range(0f, 1f);
		}
		
		if (launch)
		{
			Color gradientColor = gradient.Evaluate(gradientEvaluateNumber);
			if (ignoreGradientAlpha)
			{
				selfSpriteRenderer.color = new Color(gradientColor.r, gradientColor.g, gradientColor.b, selfSpriteRenderer.color.a);
			}
			else
			{
				selfSpriteRenderer.color = gradientColor;
			}
		}
	}
	
	void Update()
	{
		if (launch)
		{
			launch = false;
			tweening = true;
			
			colorTweener = DOTween.To(()=> gradientEvaluateNumber, x=> gradientEvaluateNumber = x, 1f, duration)
				.SetLoops(loops, loopType)
				.SetEase(easeType)
				.OnStepComplete(Step)
				.SetUpdate(ignoreTimeScale)
				.SetDelay(delay);
			
			// With a finite loop count, Stop is scheduled after all passes. Example: loops 2 and
			// duration 1.5 give (2+1)*1.5 = 4.5 seconds after the delay.
			if (loops >= 0)
			{
				Invoke("Stop", delay+(loops+1)*duration);
			}
		}
		
		if (tweening)
		{
			Color gradientColor = gradient.Evaluate(gradientEvaluateNumber);
			if (ignoreGradientAlpha)
			{
				selfSpriteRenderer.color = new Color(gradientColor.r, gradientColor.g, gradientColor.b, selfSpriteRenderer.color.a);
			}
			else
			{
				selfSpriteRenderer.color = gradientColor;
			}
		}
	}
	
	public void Launch()
	{
		launch = true;
	}
	
	public void Stop()
	{
		colorTweener.Kill(true);
		
		if (returnBackToInitalColor)
		{
			selfSpriteRenderer.color = initialColor;
		}
		else
		{
			Color gradientColor = gradient.Evaluate(1f);
			selfSpriteRenderer.color = ignoreGradientAlpha ? new Color(gradientColor.r, gradientColor.g, gradientColor.b, selfSpriteRenderer.color.a) : gradientColor;
		}
		
		tweening = false;
		gradientEvaluateNumber = 0f;
	}
	
	/// <summary>
	/// After the first pass the start value is reset to 0. A random start therefore shortens only
	/// the first pass, and every later pass sweeps the whole gradient.
	/// </summary>
	void Step()
	{
		step++;
		if (step == 1)
		{
			colorTweener.ChangeStartValue(0f, -1f);
		}
	}
}
