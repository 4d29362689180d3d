/*
 * While follow is set, moves the object each frame straight toward the target's x and y at up to
 * followingSpeed units per second without overshooting, keeping its own z.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour {

	/* Dependencies */
	public GameObject target;
	public float followingSpeed;
	public bool follow = true;

	/* Component Vars */
	void Start () {
	}
	

	void Update () {
		if (follow){
			Vector2 newPosition = Vector2.MoveTowards(this.transform.position, target.transform.position, followingSpeed * Time.deltaTime);
			this.transform.position = new Vector3(newPosition.x, newPosition.y, this.transform.position.z);
		}

	}
}
