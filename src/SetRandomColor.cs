/*
 * Tints the sprite with a color sampled at a random point of a gradient, keeping the sprite's own
 * alpha unless includeGradientAlpha is set.
 */
using UnityEngine;

public class SetRandomColor : MonoBehaviour {

	SpriteRenderer spriteRenderer;

	public bool includeGradientAlpha;

	public Gradient colorSpan;

	public bool onStart=true;

	void Start()
	{
		spriteRenderer=GetComponent<SpriteRenderer>();

		if(onStart)
		{
			Reset();
		}
	}

	public void Reset()
	{
		Color color=colorSpan.Evaluate(Random.Range(0f,1f));

		if(includeGradientAlpha)
		{
			spriteRenderer.color=color;
		}
		else
		{
			spriteRenderer.color=new Color(color.r,color.g,color.b,spriteRenderer.color.a);
		}
	}
}
