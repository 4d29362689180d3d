/*
 * Invokes onTouchEvents when a collider tagged toucherTag starts touching this object's trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class ProjectileBehavior_TransformOnTouch : MonoBehaviour {
    public string toucherTag;
    [Space(10)]
    public UnityEvent onTouchEvents;

    void OnTriggerEnter2D(Collider2D returnedCollider) {
        if(returnedCollider.tag == toucherTag)
            onTouchEvents.Invoke();
    }
}
