/*
 * Holds a projectile's stats (power, shots per second, speed, lifetime, imprecision), which the
 * gunner reads, and looks up its sound group object by name in Awake.
 */
using UnityEngine;

public class ProjectileIdentifier : MonoBehaviour {

    public float imprecision;

    public string soundGroupName;
    [HideInInspector]
    public GameObject soundGroup;

    // base projectile stats
    public float power = 10.0f;
    public float rate = 40.0f;
    public float speed = 150.0f;
    public float lifeSpan = 5.0f;

    public float offscreenDestructionDelay = 0.05f;
    public float periodSoundFactor = 3.0f;

    private void Awake()
    {
        soundGroup = GameObject.Find(soundGroupName);
    }
}
