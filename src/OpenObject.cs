using UnityEngine;
using System.Collections.Generic;

/* Place this script on the object this is supposed to control openness levels. (Player) */

using DG.Tweening;
using DarkTonic.MasterAudio;

public class OpenObject : MonoBehaviour
{
    [Header("Settings")]

    /* If two areas overlap with each other and their openness values are different,
     * this prefers the higher openness value when set to true or the 
     * lower openness value when set to false (Default). */
    public bool preferMaximumOpennessValue = false;

    /* Openness value when not inside an active Open Area. */
    public float defaultOpennessValue = 1f;

    /* Current openness value of the player. */
    private float currentOpennessValue = 1f;
    /* Last openness value the player had, which is used to prevent multiple overlay updates. */
    private float lastOpennessValue = 1f;


    [Header("OpennessOverlay Alpha")]

    /* Speed of the gameobject at which the opennessOverlaySprite gets its full alpha. */
    public float speedAtMaxAlpha = 715f;
    /* Speed of the gameobject at which the opennessOverlaySprite has no alpha at all. */
    public float speedAtMinAlpha = 0f;
    /* Gradient on the openness level of the current Open Area. */
    [Header("OpennessOverlay Color")]
    public Gradient opennessColorGradient;



    [Header("OpennessOverlay Transition")]
    /* Duration, in seconds, of the opennessOverlaySprite to fit into its color. */
    public float transitionDuration = 0.1f;

    [Header("OpennessOverlay Staying")]
    /* Period, in seconds, of the opennessOverlaySprite's staying at the set color after its color fitting process. */
    public float overlayStayingDuration = 3f;

    /* Duration that takes the opennessOverlaySprite to fade out after its staying duration. */
    public float fadeOutDuration = 4f;

    /* Reference to the ongoing tween that might be necessary to kill when an instant tween orders are 
     * given. For example, killing the current fadeout tween in case of an instant color change order. */
    private Tweener fadeOutTweener;

    /* Color currently given to the opennessOverlaySprite. */
    private Color currentOpennessColor;
    

    [Header("Light Settings")]
    /* Maximum alpha value that the light sprite gets at its highest togglement. */
    public float lightMaxAlpha;
    /* Amount of the delay, in seconds, from the start of the overlay color fitting process
     * and the toggle of the light.*/
    public float lightUpdateDelay = 0.5f;
    /* Duration of the light toggle transition of the light. */
    public float lightTweenDuration;
    /* Determines the easing for the light toggle. */
    public Ease lightTweenEaseType;

    /* GameObject that indicates the trigger for the light toggle. */
    public GameObject lightTriggerSound;

    /* Current speed of the player. */
    private float currentSpeed;
    
    
    [Header("Dependencies")]

    /* Sprite on which the openness color overlay is applied. */
    public SpriteRenderer opennessOverlaySprite;
    
    public SpriteRenderer lightSpriteRenderer_1;
    public SpriteRenderer lightSpriteRenderer_2;

    /* Rigidbody of the player for getting the velocity information out of it. */
    private Rigidbody2D selfRigidbody;


    private void Start()
    {
        selfRigidbody = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        currentSpeed = selfRigidbody.velocity.magnitude;
    }

    private void Update()
    {
        currentOpennessValue = defaultOpennessValue;

        Collider2D[] collidersInside = Physics2D.OverlapCircleAll(transform.position, 0);
        List<float> collidersOpennessValues = new List<float>();
        for(int i=0; i<collidersInside.Length; i++)
        {
            /* If the current collider has an Open Area script on it... */
            if (collidersInside[i].GetComponent<OpenArea>())
            {
                /* ...get its openness value... */
                collidersOpennessValues.Add(collidersInside[i].GetComponent<OpenArea>().opennessValue);
            }
        }

        if(collidersOpennessValues.Count > 0)
        {
            if (preferMaximumOpennessValue)
            {
                currentOpennessValue = Mathf.Max(collidersOpennessValues.ToArray());
            }
            else
            {
                currentOpennessValue = Mathf.Min(collidersOpennessValues.ToArray());
            }
        }
        
        /* If the last shown openness of the player differs from the current openness, update the overlay. */
        if (currentOpennessValue != lastOpennessValue)
        {
            currentOpennessColor = opennessColorGradient.Evaluate(currentOpennessValue);

            float alpha = HelperFunctions.ImageOf(currentSpeed, new Vector2(speedAtMaxAlpha, 1f), new Vector2(speedAtMinAlpha, 0f),
               true, 1f, true, 0f) * currentOpennessColor.a;

            // Scale the alpha of the openness color by the speed of your character.
            currentOpennessColor = new Color(currentOpennessColor.r, currentOpennessColor.g, currentOpennessColor.b,
                alpha);

            opennessOverlaySprite.DOColor(currentOpennessColor, transitionDuration);
            fadeOutTweener.Kill(false);
            fadeOutTweener = opennessOverlaySprite.DOFade(0, fadeOutDuration).SetDelay(transitionDuration + overlayStayingDuration);

            CancelInvoke("UpdateLightIntensity");
            Invoke("UpdateLightIntensity", transitionDuration + overlayStayingDuration + fadeOutDuration + lightUpdateDelay);
        }

        lastOpennessValue = currentOpennessValue;
    }
    
    /* Updates the intensity of the light and plays the light trigger sound. */
    private void UpdateLightIntensity()
    {
        /* Caclulate the new alpha of the light sprites. */
        float currentAlpha = HelperFunctions.ImageOf(currentOpennessValue, new Vector2(0f, lightMaxAlpha), new Vector2(1f, 0f),
            true, lightMaxAlpha, true, 0f);

        /* Find out the difference between the old and the new alpha for the MasterAudio to play the light trigger sound with a volume
         * according to this value. */
        float alphaDifference = Mathf.Max(0f, currentAlpha - lightSpriteRenderer_1.color.a);

        lightSpriteRenderer_1.color = new Color(lightSpriteRenderer_1.color.r, lightSpriteRenderer_1.color.g,
            lightSpriteRenderer_1.color.b, currentAlpha);

        lightSpriteRenderer_2.color = new Color(lightSpriteRenderer_2.color.r, lightSpriteRenderer_2.color.g,
           lightSpriteRenderer_2.color.b, currentAlpha);

        if (currentAlpha > 0f)
        {
            lightSpriteRenderer_1.transform.DOScaleX(1f, lightTweenDuration).SetEase(lightTweenEaseType);
            lightSpriteRenderer_2.transform.DOScaleX(-1f, lightTweenDuration).SetEase(lightTweenEaseType);
        }
        else
        {
            lightSpriteRenderer_1.transform.DOScaleX(0, lightTweenDuration).SetEase(lightTweenEaseType);
            lightSpriteRenderer_2.transform.DOScaleX(0, lightTweenDuration).SetEase(lightTweenEaseType);
        }



        /* Activate or deactivate the sprites for performance reasons if the light won't be visible. */
        if (currentAlpha > 0)
        {
            lightSpriteRenderer_1.gameObject.SetActive(true);
            lightSpriteRenderer_2.gameObject.SetActive(true);
        }
        else
        {
            lightSpriteRenderer_1.gameObject.SetActive(false);
            lightSpriteRenderer_2.gameObject.SetActive(false);
        }


        /* Light trigger sound */

        /* Map the alpha increase to a volume to play the light trigger sound according to the intensity of the light. */
        float LightTriggerSoundVolume = HelperFunctions.ImageOf(alphaDifference, new Vector2(0f, 0f), new Vector2(lightMaxAlpha, 1f),
               true, 1f, true, 0f);

        MasterAudio.PlaySoundAndForget(lightTriggerSound.name, LightTriggerSoundVolume);
    }
}
