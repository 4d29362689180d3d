/*
 * Plays a named SpriteAnimator animation repeatedly with a random wait between plays, using a
 * DOTween timer tween as a clock. The tween's start and each loop end call Trigger, which plays
 * the animation, pauses the timer for the animation's length and rolls a new wait. Optionally the
 * timer is killed once the object named Aircraft no longer exists.
 */
using UnityEngine;
using DG.Tweening;

public class TriggerAnimationRandomly : MonoBehaviour {

    [Header("Animation Settings")]
    public SpriteAnimator spriteAnimator;
    public string animationName;
    public bool stopWhenPlayerIsDestroyed = false;

    GameObject player;
    SpriteRenderer spriteRenderer;
    float animationTime = 1f;

    [Header("Time Settings")]
    public float delay;
    public RandomFloat waitTime;
    public int triggersNumber = -1; // 0 : OFF // 1 : ONE TIME // below 0 : ENDLESS

    float timer = 0f;
    Tweener timerTweener;

    // -------------------------------------------------- //

    void Start () {

        player = GameObject.Find ("Aircraft");

        spriteRenderer = spriteAnimator.GetComponent<SpriteRenderer> ();

        animationTime = spriteAnimator.GetAnimationTime (animationName, false);


        if (triggersNumber != 0) {

            if (triggersNumber == 1) {

                timerTweener = DOTween.To (() => timer, x => timer = x, 1f, waitTime.randomValue).SetEase (Ease.Linear).SetDelay (delay).OnStart(Trigger);

            }

            else if (triggersNumber <= -1) {

                timerTweener = DOTween.To (() => timer, x => timer = x, 1f, waitTime.randomValue).SetLoops (triggersNumber, LoopType.Yoyo).SetDelay (delay).OnStart(Trigger).OnStepComplete (Trigger).SetEase(Ease.Linear);

            }

            else {

                // OnStart fires once and each of the triggersNumber - 1 loop ends fires once, so 3
                // gives 1 + 2 = 3 plays; the first play comes right after delay.
                timerTweener = DOTween.To (() => timer, x => timer = x, 1f, waitTime.randomValue).SetLoops (triggersNumber - 1, LoopType.Yoyo).SetDelay (delay).OnStart(Trigger).OnStepComplete (Trigger).SetEase(Ease.Linear);

            }

        }

	}
	
	void Update () {

        if (stopWhenPlayerIsDestroyed) {

            if (!player && timerTweener != null) {

                timerTweener.Kill (false);

            }

        }
	
	}


    public void Trigger() {

        if (spriteRenderer) {

            spriteAnimator.Play (animationName, false, 0);

            // The tween is running when this is called, so this toggle pauses it and the delayed
            // toggle resumes it after animationTime; CancelInvoke keeps only one resume pending.
            ToggleTimerTweener();
            CancelInvoke ("ToggleTimerTweener");
            Invoke ("ToggleTimerTweener", animationTime);

            timerTweener.ChangeEndValue (1f, waitTime.randomValue, false);

        }

    }

    public void ToggleTimerTweener() {

        timerTweener.TogglePause ();

    }

    public void StopTriggering() {

        timerTweener.Kill (true);

    }

}
