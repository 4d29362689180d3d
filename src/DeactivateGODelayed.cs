/*
 * Deactivates GO_toDeactivate once, deactivationDelay seconds after Start; the target can be any
 * scene object, including this one.
 */
using UnityEngine;

public class DeactivateGODelayed : MonoBehaviour {

    public GameObject GO_toDeactivate;
    public float deactivationDelay;

    void Start()
    {
        Invoke("DeactivateGameObject", deactivationDelay);
    }

    void DeactivateGameObject()
    {
        GO_toDeactivate.SetActive(false);
    }
}
