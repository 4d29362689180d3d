/*
 * Reparents this object under requestedParent at Start; a null parent moves it to the scene root.
 */
using UnityEngine;

public class BecomeChild : MonoBehaviour
{
    public Transform requestedParent;

    void Start()
    {
        transform.parent = requestedParent;
    }
}
