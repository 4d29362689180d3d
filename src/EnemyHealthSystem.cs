/*
 * Tracks an enemy's health between 0 and the maximum taken from its EnemyIdentity, and destroys it
 * through EnemyDestroyer once health is zero. Each loss shows a shared damage outline found by
 * name and fires hit events. Timers restarted on every hit fade the outline out, and fire
 * onStoppedHitEvent once hits stop.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class EnemyHealthSystem : MonoBehaviour {
    [HideInInspector]
    public float maxHealth;
    public float health;

    [Header("Damage Outline Settings")]
    public float damageOutlineTransitionDuration;
    public float damageOutlineStayDuration;
    public Ease damageOutlineInEaseType;
    public Ease damageOutlineOutEaseType;
    SpriteRenderer damageOutline;

    [Header("Events Settings")]
    public UnityEvent onHitEvent;
    public UnityEvent onStoppedHitEvent;
    public float onStoppedHitEvent_delay = 1.0f;

    void Start() {
        maxHealth = GetComponent<EnemyIdentity>().maxHealth;
        health = maxHealth;

        GameObject damageOutlineHolder = GameObject.Find("DamageOutline");
        if (damageOutlineHolder) {
            // The outline is the holder's first child SpriteRenderer.
            damageOutline = damageOutlineHolder.transform.GetChild(0).GetComponent<SpriteRenderer>();
        }
    }

    void Update() {
        // AlterHealth clamps at 0, so any hit that reaches or passes zero is handled here.
        if (health == 0)
            SelfDestruct();
    }

    public void AlterHealth(float healthPoints, bool byAircraft) {
        health = health + healthPoints;
        if (health <= 0)
            health = 0;
        if (health > maxHealth)
            health = maxHealth;
        // Health 10 with -15 becomes 0. The effects below run only for losses, not for heals or
        // zero changes.
        if (healthPoints < 0) {
            if (damageOutline) {
                damageOutline.gameObject.SetActive(true);
                damageOutline.DOFade(1.0f, damageOutlineTransitionDuration).SetEase(damageOutlineInEaseType);
                damageOutline.transform.DOScale(1.0f, damageOutlineTransitionDuration).SetEase(damageOutlineInEaseType);
                // Restarting the timer keeps the outline visible while hits arrive within the
                // transition plus stay time.
                CancelInvoke("FadeOutDamageOutline");
                Invoke("FadeOutDamageOutline", damageOutlineTransitionDuration + damageOutlineStayDuration);
            }
            if (onHitEvent != null)
                onHitEvent.Invoke();
            if (onStoppedHitEvent != null) {
                CancelInvoke("OnStoppedHitEvent");
                // Fires the delay after the latest hit, since earlier pending calls are cancelled.
                Invoke("OnStoppedHitEvent", onStoppedHitEvent_delay);
            }
        }
    }

    void FadeOutDamageOutline() {
        if (damageOutline) {
            damageOutline.DOFade(0.0f, damageOutlineTransitionDuration).SetEase(damageOutlineOutEaseType).OnComplete(DeactivateDamageOutline);
            // Fades out while growing to 1.2, then hides on completion; the next hit scales it
            // back to 1.
            damageOutline.transform.DOScale(1.2f, damageOutlineTransitionDuration).SetEase(damageOutlineInEaseType);
        }
    }

    void DeactivateDamageOutline() {
        if (damageOutline)
            damageOutline.gameObject.SetActive(false);
    }

    void OnStoppedHitEvent() {
        onStoppedHitEvent.Invoke();
    }

    public void SelfDestruct() {
        // Hides the shared outline so it does not stay visible after this enemy is gone.
        GetComponent<EnemyDestroyer>().DestroySelf(true, true, true, true, true, true, true, true, true, true, true);
        DeactivateDamageOutline();
    }
}
