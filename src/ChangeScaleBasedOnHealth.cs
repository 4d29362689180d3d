/*
 * Each frame scales this object uniformly from the enemy's current health through
 * HelperFunctions.ImageOf, using the points (0, scale_zeroHealth) and (maxHealth, scale_maxHealth)
 * and passing the larger and smaller of the two scales.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeScaleBasedOnHealth : MonoBehaviour {
    [Header("Scale Settings")]
    public float scale_maxHealth;
    public float scale_zeroHealth;

    [Header("Dependencies")]
    public EnemyHealthSystem enemyHealthSystem;

    float maxHealth;
    float health;

    void Start() {
        // Uses a sibling EnemyHealthSystem when none is assigned.
        if (!enemyHealthSystem)
            enemyHealthSystem = GetComponent<EnemyHealthSystem>();
    }

    void Update() {
        if (enemyHealthSystem) {
            maxHealth = enemyHealthSystem.maxHealth;
            health = enemyHealthSystem.health;

            float scale = HelperFunctions.ImageOf(health, new Vector2(0, scale_zeroHealth), new Vector2(maxHealth, scale_maxHealth), true, Mathf.Max(scale_maxHealth, scale_zeroHealth), true, Mathf.Min(scale_maxHealth, scale_zeroHealth));
            transform.localScale = new Vector3(scale, scale, transform.localScale.z);
        }
    }
}
