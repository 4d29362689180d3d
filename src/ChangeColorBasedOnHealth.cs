/*
 * Tints a sprite along a color gradient by an enemy's current health, reading the health values
 * every frame so the color follows damage as it happens. Missing references are filled in Start
 * from the same object, and Update does nothing while either one is still absent.
 */
using UnityEngine;

public class ChangeColorBasedOnHealth : MonoBehaviour {

    /// <summary>
    /// Changes SpriteRenderer color based on health.
    /// </summary>

    #region Variables
    [Header("Dependencies")]
    [Space(10)]
    public SpriteRenderer selfSpriteRenderer;
    public EnemyHealthSystem enemyHealthSystem;
    public Gradient colorGradient;

    private float maxHealth;
    private float health;

    [Header("Color Settings")]
    [Space(10)]
    public bool ignoreGradientAlpha = true;
    #endregion

    void Start () {
        if (!selfSpriteRenderer)
        {
            selfSpriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (!enemyHealthSystem)
        {
            enemyHealthSystem = GetComponent<EnemyHealthSystem>();
        }  
    }
	
	void Update () {

        if(enemyHealthSystem && selfSpriteRenderer)
        {
            maxHealth = enemyHealthSystem.maxHealth;
            health = enemyHealthSystem.health;

            // The two points pair zero health with 1 and full health with 0, and the result is
            // used as the position on the gradient.
            float imageOf = HelperFunctions.ImageOf(health, new Vector2(0, 1), new Vector2(maxHealth, 0));
            Color gradientColor = colorGradient.Evaluate(imageOf);

            if (ignoreGradientAlpha)
            {
                // Only RGB comes from the gradient, and the sprite's current alpha is carried over
                // so that fades applied elsewhere are kept.
                selfSpriteRenderer.color = new Color(gradientColor.r, gradientColor.g, gradientColor.b, selfSpriteRenderer.color.a);

            }
            else
            {
                selfSpriteRenderer.color = gradientColor;
            }
        }
    }
}
