/*
 * Places the object in local space at the target's world position mirrored through the origin,
 * capped at maxRadius; e.g. target (3,4,0) with maxRadius 2 gives (-1.2,-1.6,0).
 */
using UnityEngine;

public class OpposeTargetPosition : MonoBehaviour {

    	/* Class Instances */
	public GameObject target;

    	/* Component Vars */
	public float maxRadius = float.PositiveInfinity;
    
    	private void Update () {
		if (target != null){
			if (target.transform.position.magnitude <= maxRadius){
	        		transform.localPosition = -target.transform.position;}

	    		else{
	        		transform.localPosition = -target.transform.position.normalized * maxRadius;}}
    }
}
