/*
 * Keeps the target's LockTransform enabled while this object exists and disables it on destroy;
 * with the target's onEnable set, the lock holds the pose captured when it was first enabled.
 */
using UnityEngine;

public class LockOtherOnSpawn : MonoBehaviour {

	/* Component Vars */
	public GameObject target;
	public string targetName = string.Empty;

	/* Dependencies */
	private LockTransform targetLockTransform;

	private void Start () {
		if (!target && targetName.Length != 0) target = GameObject.Find (targetName);
		targetLockTransform = target.GetComponent<LockTransform> ();
	}

	private void LateUpdate () {
		if (targetLockTransform) targetLockTransform.enabled = true;}

	private void OnDestroy() {
		if (targetLockTransform) targetLockTransform.enabled = false; }
}
