/*
 * Makes the object temporarily untouchable by switching off its collider and flashing its sprite
 * while it fades out. When the tween ends, Disable turns the collider back on and restores full
 * opacity. EnablePermanently turns the collider off with no flashing and no timer.
 */
using DG.Tweening;
using UnityEngine;

public class Invincibility : MonoBehaviour {

    [Header("Dependencies")]
    private Collider2D selfCollider;
    private SpriteRenderer selfSpriteRenderer;

    public float invincibilty_duration = 3f;
    public bool invincible;

    [Header("Tween Settings")]
    public float fadeOut_duration;
    public Ease flashingEaseType;
    public float flashTween_force;
    private Tweener fadingTween;

    void Start () {

        selfCollider = GetComponent<Collider2D>();
        selfSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Enable()
    {
        invincible = true;
        selfCollider.enabled = false;

        // For DOTween's Flash eases, the first extra value counts flashes, so a duration of 3 with
        // fadeOut_duration 0.5 gives 6 flashes.
        fadingTween = selfSpriteRenderer.DOFade(0, invincibilty_duration).SetEase(flashingEaseType, invincibilty_duration/fadeOut_duration,flashTween_force).OnComplete(() => Disable());
        

        return;
    }
	
	public void Disable() {

        invincible = false;

        if (selfCollider)
        {
            selfCollider.enabled = true;
        }

        if(fadingTween!= null)
        {
            fadingTween.Kill();
            // Alpha goes back to 1 because killing the tween leaves the sprite at its mid-fade
            // value.
            selfSpriteRenderer.color = new Color(selfSpriteRenderer.color.r, selfSpriteRenderer.color.g, selfSpriteRenderer.color.b, 1);
        }
    }

    public void EnablePermanently()
    {

        invincible = true;

        if (selfCollider)
        {
            selfCollider.enabled = false;
        }

        if (fadingTween != null)
        {
            fadingTween.Kill();
            selfSpriteRenderer.color = new Color(selfSpriteRenderer.color.r, selfSpriteRenderer.color.g, selfSpriteRenderer.color.b, 1);
        }
    }
}
