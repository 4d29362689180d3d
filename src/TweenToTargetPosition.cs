using UnityEngine;

using DG.Tweening;

/* This script tweens the gameobject towards the assigned target gameobject. The target gameobject can be supplied 
 * through the Unity inspector. (However, if it is created during runtime, its name may also be ascribed to the 
 * script through the inspector in advance. */
public class TweenToTargetPosition : MonoBehaviour
{
    [Header("Target Settings")]
    public GameObject target;

    /* If the target of this object was instantiated during the runtime, it is not possible to supply its reference
     * throug the inspector, so the name of the target gameobject must have been set in advance and the target gameobject
     * must have been instantiated during the intialization of the scene. */
    public string targetName;

    [Header("Tween Settings")]
    /* Speed of the movement. */
    public float speed;
    /* Determines the easing for the movement. */
    public Ease easeType;

    /* Tweens the position of the gameobject. */
    private Tweener movementTweener;


    private void Start()
    {
        if(!target)
        {
            target = GameObject.Find(targetName);
        }

        /* Tween the position change to the target through DOTween tweening system. */
        movementTweener = transform.DOMove(target.transform.position, speed).SetSpeedBased(true).SetEase(easeType).SetAutoKill(false);
    }

    private void Update()
    {
        if (movementTweener != null)
        {
            movementTweener.ChangeValues(transform.position, target.transform.position);
        }
    }
}
