/*
 * Tweens the object with DOTween by jump_offset relative to its current local position, optionally
 * on Start or after a delay.
 */
using UnityEngine;
using DG.Tweening;

public class JumpByOffset : MonoBehaviour {

	/* Component Vars */
	public bool onStart;

	[Header("Tween Settings")]
	public Vector2 jump_offset;
	public float jump_duration;
	public Ease jump_easeType;

	/* Class Instances */
	private Tweener jumpTweener;

	/* Script Functions */
	private void Start () {
		if (onStart) Jump (); }
	
	public void Jump(){ 
		// Killing an unfinished jump makes the new relative move start from wherever the object
		// stopped.
		if (jumpTweener != null) jumpTweener.Kill (); 
		jumpTweener = transform.DOLocalMove (jump_offset, jump_duration).SetRelative (true).SetEase (jump_easeType); }

	public void JumpDelayed(float delay) {
		CancelInvoke ("Jump");
		Invoke ("Jump", delay);}
}
