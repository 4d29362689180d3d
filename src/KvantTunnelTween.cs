/*
 * Animates a tunnel component's offset, and the x of its noise offset, toward target values. It
 * uses two DOTween tweens that share the same loop, delay and ease settings. The tweens write into
 * private fields, and Update copies those into the tunnel every frame while tweening, leaving
 * noise offset y unchanged.
 */
using UnityEngine;
using DG.Tweening;

public class KvantTunnelTween : MonoBehaviour
{
	public Kvant.Tunnel target_kvantTunnel;
	[Space(10)]
	public bool launch = true;
	[Space(10)]
	public float target_offsetY = 1f;
	public float target_offsetX = 0.5f;
	[Space(10)]
	public float duration = 1f;
	public float delay = 0f;
	[Space(10)]
	public int loops = -1;
	public LoopType loopType = LoopType.Yoyo;
	public Ease easeType;
	[Space(10)]
	public bool ignoreTimeScale;
	[Space(10)]
	bool tweening;
	Tweener offsetY_tweener;
	Tweener offsetX_tweener;
	public bool returnBackToInitalValues;
	float initial_offsetY;
	float initial_offsetX;
	float current_offsetY;
	float current_offsetX;

	void Start()
	{
		if (target_kvantTunnel == null)
		{
			target_kvantTunnel = GetComponent<Kvant.Tunnel>();
		}
		initial_offsetY = target_kvantTunnel.offset;
		initial_offsetX = target_kvantTunnel.noiseOffset.x;
		current_offsetY = initial_offsetY;
		current_offsetX = initial_offsetX;
	}

	void Update()
	{
		if (launch)
		{
			launch = false;
			tweening = true;
			
			offsetY_tweener = DOTween.To(()=> current_offsetY, x=> current_offsetY = x, target_offsetY, duration)
				.SetLoops(loops, loopType)
				.SetDelay(delay)
				.SetEase(easeType)
				.SetUpdate(ignoreTimeScale);
			
			// Only this tween calls Stop when it completes. Both tweens share their settings, so
			// they finish together. With loops -1 they never complete, so Stop must then be called
			// from outside.
			offsetX_tweener = DOTween.To(()=> current_offsetX, x=> current_offsetX = x, target_offsetX, duration)
				.SetLoops(loops, loopType)
				.SetDelay(delay)
				.SetEase(easeType)
				.OnComplete(Stop)
				.SetUpdate(ignoreTimeScale);
		}
		
		if (tweening)
		{
			target_kvantTunnel.offset = current_offsetY;
			target_kvantTunnel.noiseOffset = new Vector2(current_offsetX, target_kvantTunnel.noiseOffset.y);
		}
	}
	
	public void Launch()
	{
		launch = true;
	}
	
	public void Stop()
	{
		offsetY_tweener.Kill(true);
		offsetX_tweener.Kill(true);
		
		// Without returnBackToInitalValues, the tunnel keeps the last values that Update wrote.
		if (returnBackToInitalValues)
		{
			target_kvantTunnel.offset = initial_offsetY;
			target_kvantTunnel.noiseOffset = new Vector2(initial_offsetX, target_kvantTunnel.noiseOffset.y);
		}
		
		tweening = false;
	}
}
