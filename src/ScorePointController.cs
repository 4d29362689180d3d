/*
 * Turns a score point into score once it gets near the player object found by name as "Aircraft".
 * The first frame it comes within nearPlayerDistance, it raises the GoToTarget drift angular speed
 * and schedules EnableSucking after a random delay. Once that flag is set, every later frame in
 * range calls ScorePointsAccumulator.IncrementScore with this point. That call reads the
 * multiplier and equivalence set here and destroys this point's game object.
 */
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ScorePointController : MonoBehaviour
{
    public float nearPlayerDistance;
    public float sucking_maxDuration = 0.5f;
    bool enableSucking = false;
    bool enableSuckingInvoked;

    public bool fadeNearVehicle;
    public bool scaleNearVehicle;
    public bool skewNearVehicle;

    [HideInInspector] public string  scoreEarned_sound;

    GameObject player;
    ScorePointsAccumulator scorePointsAccumulator;
    CircleCollider2D scoreSuckerCollider;
    SpriteRenderer visualRepresentation_SP;

    GoToTarget goToTarget;
    TwoFramesRay twoFramesRay;
    Rigidbody2D selfRigidbody;
    CircleCollider2D circleCollider;

    bool driftIncreased;

    /// <summary>
    /// Read back by the accumulator, which uses multiplier - 1 as an index into its effect-prefab
    /// and outline-tween lists, so any value set here must be between 1 and those lists' sizes.
    /// </summary>
    int multiplier = 3;
    float equivalence = 1f;

    public void SetMultiplier(int requestedMultiplier) { multiplier = requestedMultiplier; }
    public int GetMultiplier() { return multiplier; }

    public void SetEquivalence(float requestedEquivalence) { equivalence = requestedEquivalence; }
    public float GetEquivalence() { return equivalence; }

	void Start ()
    {
        // If no object with this name exists, Update does nothing and the point never gets
        // collected.
        player = GameObject.Find("Aircraft");

        GameObject scoreSucker = GameObject.Find("ScoreSucker");
        if (scoreSucker)
        {
            scorePointsAccumulator = scoreSucker.GetComponent<ScorePointsAccumulator>();
        }

        if(scorePointsAccumulator)
            scoreSuckerCollider = scorePointsAccumulator.GetComponent<CircleCollider2D>();

        visualRepresentation_SP = transform.Find("ScorePoint_VisualRepresentation").GetComponent<SpriteRenderer>();

        goToTarget = GetComponent<GoToTarget>();
        circleCollider = GetComponent<CircleCollider2D>();
        twoFramesRay = GetComponent<TwoFramesRay>();
        selfRigidbody = GetComponent<Rigidbody2D>();
    }
	
	void Update ()
    {
        if (player)
        {
            float distanceBetween = Vector2.Distance(transform.position, player.transform.position);

            if (distanceBetween <= nearPlayerDistance)
            {
                // Start may run before the ScoreSucker object exists, so the lookup is retried
                // while the point is in range.
                if (scorePointsAccumulator == null)
                {
                    GameObject scoreSucker = GameObject.Find("ScoreSucker");
                    if (scoreSucker)
                        scorePointsAccumulator = scoreSucker.GetComponent<ScorePointsAccumulator>();
                }

                if (scorePointsAccumulator != null)
                {
                    if (enableSucking)
                    {
                        // IncrementScore destroys this game object, so this point stops updating
                        // after that frame.
                        scorePointsAccumulator.IncrementScore(this);
                    }
                    else
                    {
                        // The flag makes the 1.65 drift boost and the Invoke run once; without it
                        // every in-range frame would compound the speed and queue another call.
                        if (!enableSuckingInvoked)
                        {
                            enableSuckingInvoked = true;

                            goToTarget.velocityDriftAngularSpeed *= 1.65f;

                            // The float overload is used, so with the default 0.5 the delay falls
                            // anywhere from 0 to 0.5 seconds, spreading out when nearby points get
                            // collected.
                            Invoke("EnableSucking", Random.Range(0, sucking_maxDuration));
                        }
                    }
                }
            }
        }
    }

    void EnableSucking()
    {
        enableSucking = true;
    }
}
