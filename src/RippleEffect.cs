/*
 * On the ripple cameras ("RippleCamera_<strength>"). EmitRipple starts a ripple at a world point's
 * position on this camera's screen; every frame the ripples age, and each goes when it is older
 * than rippleLifetime. Drawing the distortion is the camera's job; this keeps the ripples.
 */
using System.Collections.Generic;
using UnityEngine;

public class RippleEffect : MonoBehaviour
{
    public class Ripple
    {
        public Vector2 screenPosition;
        public float age;
    }

    public float rippleLifetime = 1f;

    [HideInInspector]
    public List<Ripple> ripples = new List<Ripple>();

    public void EmitRipple(Vector3 worldPosition)
    {
        ripples.Add(new Ripple { screenPosition = GetComponent<Camera>().WorldToScreenPoint(worldPosition) });
    }

    void Update()
    {
        for (int i = ripples.Count - 1; i >= 0; i--)
        {
            ripples[i].age += Time.deltaTime;
            if (ripples[i].age > rippleLifetime)
            {
                ripples.RemoveAt(i);
            }
        }
    }
}
