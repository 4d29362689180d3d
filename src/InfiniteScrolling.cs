/*
 * Each late frame, once the tracked object's y reaches the threshold marker's y, moves affected_GO
 * by the threshold position minus the positioner position, up to scrollsNumber times, or endlessly
 * when scrollsNumber is -1 or below.
 */
using UnityEngine;

public class InfiniteScrolling : MonoBehaviour {

	/* Dependencies */
	[Header("Dependencies")]
	public GameObject tracked_GO;
	public string tracked_GO_name;
	public GameObject affected_GO;
	public GameObject delimiter_positioner;
	public GameObject delimiter_threshold;

	/* Component Vars */
	public int scrollsNumber = -1;
	private int scrollCount = 0;

	void Start () {
		if (!tracked_GO) tracked_GO = GameObject.Find (tracked_GO_name); 
	}

	void LateUpdate() {
		if (!tracked_GO) return;
		if (scrollCount < scrollsNumber || scrollsNumber <= -1)	// (-1) represents that we won't have limited amounts of scrolls.
			if (tracked_GO.transform.position.y >= delimiter_threshold.transform.position.y) {
				ResetPosition ();
				scrollCount++; }}

	void ResetPosition() {
		// E.g. positioner y 0 and threshold y 10 add 10 to its y.
		affected_GO.transform.position = affected_GO.transform.position - (delimiter_positioner.transform.position - delimiter_threshold.transform.position); }
}
