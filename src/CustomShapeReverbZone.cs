using UnityEngine;

using DarkTonic.MasterAudio;

/* This advanced script goes inside the reverb zone managed the Master Audio plugin and keeps the reverb zone
 * active only in a given size range, forcing the reverb zone to ON state when the camera is inside of this area and forcing
 * the reverb zone to OFF state when the camera is out of this area. */

public class CustomShapeReverbZone : MonoBehaviour
{
    [Header("Trigger Settings")]
    public GameObject target;

    [Header("Dependencies")]

    /* Reverb zone that takes effect on the behalf of MasterAudio plugin. */
    private AudioReverbZone reverbZone;


    private void Start()
    {
        /* Assign the associated reverb zone. */
        reverbZone = GetComponent<AudioReverbZone>();

        /* Make sure that the reverb zone is off at the beginning. */
        reverbZone.enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D returnedCollider)
    {
        /* If it is the chased object that has entered the trigger... */
        if (returnedCollider.gameObject == target)
        {
            /* Turn the reverb zone ON. */
            reverbZone.enabled = true;
        }
    }
    
    private void OnTriggerExit2D(Collider2D returnedCollider)
    {
        /* If it is the chased object that has exited the trigger... */
        if (returnedCollider.gameObject == target)
        {
            /* Turn the reverb zone OFF. */
            reverbZone.enabled = false;
        }
    }
}
