using UnityEngine;

/* Place this script on an areas with a certain openness value value and! ALSO PLACE YOUR AREAS IN "Ignore Raycast" LAYER!
 * This script informs the gameobjects with Open Object scripts about the openness level of its area. */

public class OpenArea : MonoBehaviour
{
    /* Openness value of the area between 0-1. */
    public float opennessValue = 1f;
}
