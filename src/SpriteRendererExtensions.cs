/*
 * Controls one SpriteRenderer's colour, alpha and sorting layer, and runs DOTween alpha fades
 * using the inspector settings for duration, delay, ease and looping. The renderer is cached in
 * Awake. SetAlpha and SetSortingLayer fetch it themselves if they are called earlier, while the
 * colour and fade methods rely on the cache. Only one fade runs at a time, because every fade
 * method kills the tween held in fade_tweener before it starts a new one from the current alpha.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteRendererExtensions : MonoBehaviour {

    [Header("Dependencies")]
    private SpriteRenderer self_SP;

    [Header("Fade Settings")]
    public float fade_duration;
    public float fade_delay;
    public Ease fade_easeType;
    public LoopType fade_loopType;

    [Space(5f)]
    public int fade_loops = 1;

    [Space(5f)]
    public Color registeredColor;

    Tweener fade_tweener;

    // -------------------------------------------------- // 

    void Awake() {

        self_SP = GetComponent<SpriteRenderer> ();

    }

    // SET ALPHA

    public void SetAlpha(float alpha) {

        // Fetches the renderer if Awake has not run yet, so this can be called early.
        if (!self_SP) {

            self_SP = GetComponent<SpriteRenderer> ();

        }
            
        self_SP.color = new Color (self_SP.color.r, self_SP.color.g, self_SP.color.b, alpha);

    }


    // SET SORTING LAYER

    public void SetSortingLayer(string requested_sortingLayer) {

        if (!self_SP) {

            self_SP = GetComponent<SpriteRenderer> ();

        }

        self_SP.sortingLayerName = requested_sortingLayer;

    }


    // SET COLOR

    public void SetColor_registeredColor() {

        self_SP.color = registeredColor;

    }

    public void SetColor_red() {

        self_SP.color = Color.red;

    }

    public void SetColor_black() {

        self_SP.color = Color.black;

    }


    // FADE TO AN SPECIFIC VALUE

    public void FadeToAlpha(float destinationAlpha) {

        if (fade_tweener != null) {

            // Kill(false) leaves the alpha where the old fade stopped instead of jumping to its
            // target, so the new fade starts from there.
            fade_tweener.Kill (false);

        }

        fade_tweener = self_SP.DOFade (destinationAlpha, fade_duration).SetEase (fade_easeType).SetLoops(fade_loops, fade_loopType).SetDelay(fade_delay);

    }

    public void FadeToAlpha_withoutDelay(float destinationAlpha) {

        if (fade_tweener != null) {

            fade_tweener.Kill (false);

        }

        fade_tweener = self_SP.DOFade (destinationAlpha, fade_duration).SetEase (fade_easeType).SetLoops (fade_loops, fade_loopType);

    }

    public void FadeToAlphaZero_withCustomDuration(float requestedDuration) {

        if (fade_tweener != null) {

            fade_tweener.Kill (false);

        }

        fade_tweener = self_SP.DOFade (0f, requestedDuration).SetEase (fade_easeType).SetLoops (fade_loops, fade_loopType).SetDelay(fade_delay);

    }

    public void FadeToAlphaOne_withCustomDuration(float requestedDuration) {

        if (fade_tweener != null) {

            fade_tweener.Kill (false);

        }

        fade_tweener = self_SP.DOFade (1f, requestedDuration).SetEase (fade_easeType).SetLoops (fade_loops, fade_loopType).SetDelay(fade_delay);

    }

}
