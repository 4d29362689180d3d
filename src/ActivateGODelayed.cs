/*
 * Activates GO_toActivate once, activationDelay seconds after Start; the target can be any scene
 * object.
 */
using UnityEngine;

public class ActivateGODelayed : MonoBehaviour {

    public GameObject GO_toActivate;
    public float activationDelay;

    void Start()
    {
        Invoke("ActivateGameObject", activationDelay);
    }

    void ActivateGameObject()
    {
        GO_toActivate.SetActive(true);
    }
}
