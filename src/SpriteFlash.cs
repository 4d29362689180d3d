/*
 * Flashes a sprite by laying a child copy over it that draws the same shape in flashColor, then
 * varying that copy's alpha. Awake builds the copy, and Start and, for animated sprites, Update
 * keep its sprite and sorting one order above the original. While flashNow is set, the flash is
 * held at full strength each frame; once it is cleared, the flash is returned to zero a single
 * time.
 */
using UnityEngine;

public class SpriteFlash : MonoBehaviour {

	SpriteRenderer flashVersionSpriteRenderer;
	GameObject flashVersion;

	public Color flashColor;
	public SpriteRenderer spriteRenderer;

	public bool flashNow;

	public bool animated;

	public bool disableFlashOnDisable;

	void Awake()
	{
		if(!spriteRenderer)
		{
			spriteRenderer=GetComponent<SpriteRenderer>();
		}

		flashVersion=new GameObject(name+" [FlashVersion]");
		flashVersion.transform.parent=spriteRenderer.transform;
		flashVersion.transform.localPosition=Vector3.zero;
		flashVersion.transform.localEulerAngles=new Vector3(flashVersion.transform.localEulerAngles.x,flashVersion.transform.localEulerAngles.y,0f);
		flashVersion.transform.localScale=Vector3.one;
		flashVersion.layer=gameObject.layer;
		flashVersion.tag=gameObject.tag;

		flashVersionSpriteRenderer=flashVersion.AddComponent<SpriteRenderer>();
		flashVersionSpriteRenderer.sprite=spriteRenderer.sprite;
		flashVersionSpriteRenderer.material=spriteRenderer.material;
		// Reading material gives each renderer its own material copy, so the shader swap affects
		// only the flash copy; this shader draws the sprite's shape in the renderer color.
		flashVersionSpriteRenderer.material.shader=Shader.Find("GUI/Text Shader");

		// Starts fully transparent, so nothing shows until a flash.
		flashVersionSpriteRenderer.color=new Color(flashColor.r,flashColor.g,flashColor.b,0f);
	}

	void Start()
	{
		flashVersionSpriteRenderer.sortingLayerName=spriteRenderer.sortingLayerName;
		flashVersionSpriteRenderer.sortingOrder=spriteRenderer.sortingOrder+1;
	}

	/// <summary>
	/// Makes the reset to zero run once after flashNow is cleared rather than every frame, so
	/// FlashByAmount calls from other code are not overwritten.
	/// </summary>
	bool returnedBackToNormalColor;

	void Update()
	{
		if(flashNow)
		{
			FlashByAmount(1f);

			returnedBackToNormalColor=false;
		}
		else if(!returnedBackToNormalColor)
		{
			FlashByAmount(0f);

			returnedBackToNormalColor=true;
		}

		if(animated)
		{
			flashVersionSpriteRenderer.sprite=spriteRenderer.sprite;
			flashVersionSpriteRenderer.sortingLayerName=spriteRenderer.sortingLayerName;
			flashVersionSpriteRenderer.sortingOrder=spriteRenderer.sortingOrder+1;
		}
	}

	/// <summary>
	/// Scales flashColor's alpha, so 0.8 at amount 0.5 gives 0.4; does nothing while the object is
	/// inactive.
	/// </summary>
	public void FlashByAmount(float flashAmount)
	{
		if(gameObject.activeInHierarchy)
		{
			flashVersionSpriteRenderer.color=new Color(flashColor.r,flashColor.g,flashColor.b,flashColor.a*flashAmount);
		}
	}

	void FlashByAmount_withoutTestingGameObjectAvailability(float flashAmount)
	{
		flashVersionSpriteRenderer.color=new Color(flashColor.r,flashColor.g,flashColor.b,flashColor.a*flashAmount);
	}

	public void FlashByAssigningColor(Color color)
	{
		if(gameObject.activeInHierarchy)
		{
			flashVersionSpriteRenderer.color=color;
		}
	}

	public GameObject GetFlashVersion()
	{
		return flashVersion;
	}

	public SpriteRenderer GetFlashVersionSpriteRenderer()
	{
		return flashVersionSpriteRenderer;
	}

	void OnDisable()
	{
		if(disableFlashOnDisable)
		{
			// Skips the activity check because during deactivation activeInHierarchy already reads
			// false, which would block the reset.
			FlashByAmount_withoutTestingGameObjectAvailability(0f);
		}
	}
}
