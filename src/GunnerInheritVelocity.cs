/*
 * Tilts a PlayerGunner's ejector slots with the horizontal movement of a target transform. Start
 * stores a maximum angle per slot. Each Update tweens the shared interpolation factor toward -1, 0
 * or 1 when the direction changes, then sets every slot's propulsionAngle to its maximum times
 * that factor.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class GunnerInheritVelocity : MonoBehaviour
{
    [Header("Dependencies")]
    public PlayerGunner targetGunner;
    public Rigidbody2D targetRigidbody;
    Transform targetTransform;
    Vector2 lastTargetVelocity;
    [Header("Propulsion Angle Settings")]
    public float maxPropulsionAngleOffset;
    List<float> maxPropulsionAngles = new List<float>();
    Vector3 lastPosition;
    public Ease interpolation_easeType;
    [Header("Tweening Settings")]
    public float interpolation_duration = 0.5f;
    float interpolation;
    Tweener interpolationTweener;


    void Start()
    {
        if (targetGunner == null)
            targetGunner = GetComponent<PlayerGunner>();
        if (targetRigidbody == null)
            targetRigidbody = GetComponent<Rigidbody2D>();

        targetTransform = targetRigidbody.transform;

        for (int i = 0; i < targetGunner.ejectorSlots.Count; i++)
        {
            // Example: a slot angle of 10 with an offset of 5 stores 15, which Update then scales
            // between -15 and 15.
            maxPropulsionAngles.Add(targetGunner.ejectorSlots[i].propulsionAngle + maxPropulsionAngleOffset);
        }
    }

    void Update()
    {
        // Displacement since the previous frame rather than per second; only the sign of its x
        // part matters.
        Vector2 velocity = targetTransform.position - lastPosition;

        bool veloChanged = false;
        float veloInterpFac = 1;
        if (lastTargetVelocity.x >= 0 && velocity.x < 0)
        {
            veloChanged = true;
            veloInterpFac = -1;
        }
        if (lastTargetVelocity.x <= 0 && velocity.x > 0)
        {
            veloChanged = true;
            veloInterpFac = 1;
        }
        // Moving right drives interpolation toward -1, moving left toward 1, and stopping toward
        // 0.
        if ((lastTargetVelocity.x > 0 || lastTargetVelocity.x < 0) && velocity.x == 0)
        {
            veloChanged = true;
            veloInterpFac = 0;
        }

        if (veloChanged)
        {
            // Killing the running tween first keeps a single tween writing interpolation.
            interpolationTweener.Kill();
            interpolationTweener = DOTween.To(() => interpolation, x => interpolation = x, -veloInterpFac, interpolation_duration).SetEase(interpolation_easeType);
        }

        for (int i = 0; i < targetGunner.ejectorSlots.Count; i++)
        {
            targetGunner.ejectorSlots[i].propulsionAngle = maxPropulsionAngles[i] * interpolation;
        }
        lastTargetVelocity = velocity;
        lastPosition = targetTransform.position;
    }
}
