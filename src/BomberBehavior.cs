/*
 * Drives an enemy that reacts to its distance from the GameObject named Aircraft. Start caches
 * components, starts a self-repeating flicker of two child lights with a sound, and spawns an
 * EnemyTarget marker from Resources that follows the player. Each frame, Update measures the
 * distance, moves the marker, and tints and scales the sprite while the player is within
 * maxDistance. Update also checks whether the player is inside
 * enemyIdentity.harmfulDestructionRadius. If so, a check 0.25 s later destroys this enemy when the
 * player is still that close.
 */
using UnityEngine;

using DG.Tweening;



using DarkTonic.MasterAudio;



public class BomberBehavior : MonoBehaviour
{
    EnemyIdentity enemyIdentity;
    EnemyDestroyer enemyDestroyer;

    SpriteRenderer selfSpriteRenderer;
    float distanceFromPlayer;
    GameObject player;

    GameObject flickeringLight_1;
    GameObject flickeringLight_2;
    public string flickeringLightSoundGroupName;
    PlaySoundResult flickeringLightSoundState;

    GameObject target;
    EnemyTarget enemyTarget;

    [Header ("Proximity Settings")]
    public float minDistance;
    public float maxDistance;
    public Gradient proximityGradient;
    public float proximityFinalScale;

    /// <summary>
    /// Keeps more than one delayed check from being scheduled at a time; the check sets it again
    /// when the player has moved away.
    /// </summary>
    bool detectIfplayerIsInReach = true;

    void Start()
    {
        // Only a GameObject named exactly Aircraft is found; if there is none, player stays null
        // and the body of Update is skipped.
        player = GameObject.Find ("Aircraft");

        enemyIdentity = GetComponent<EnemyIdentity>();
        enemyDestroyer = GetComponent<EnemyDestroyer>();
        selfSpriteRenderer = GetComponent<SpriteRenderer> ();

        // Both child objects must exist under these names, or .gameObject throws.
        flickeringLight_1 = transform.Find ("FlickeringLight_1").gameObject;
        flickeringLight_2 = transform.Find ("FlickeringLight_2").gameObject;
        // At this first call distanceFromPlayer is still 0, because Update has not run yet.
        ProcessFlickering ();

        target = Instantiate (Resources.Load ("EnemyTarget") as GameObject);
        enemyTarget = target.GetComponent<EnemyTarget>();
        if (player)
        {
            enemyTarget.SetTargeted (player);
        }
        enemyTarget.SetTargeter (gameObject);
        enemyTarget.UseStickToTarget (false);
        if (player)
        {
            enemyTarget.SetPosition (player.transform.position, false, false, true);
        }
    }

    void Update()
    {
        if (player)
        {
            distanceFromPlayer = Vector2.Distance (transform.position, player.transform.position);

            ProcessBombing ();

            enemyTarget.SetPosition (player.transform.position, false, false, true);

            if (distanceFromPlayer <= maxDistance)
            {
                // The colour call pairs minDistance with gradient position 1 and maxDistance with
                // 0; the scale call pairs minDistance with proximityFinalScale and maxDistance
                // with 1. Beyond maxDistance the colour and scale stay as last set.
                selfSpriteRenderer.color = proximityGradient.Evaluate (HelperFunctions.ImageOf (distanceFromPlayer, new Vector2 (minDistance, 1f), new Vector2 (maxDistance, 0f), true, 1f, true, 0f));
                float currentScale = HelperFunctions.ImageOf (distanceFromPlayer, new Vector2 (minDistance, proximityFinalScale), new Vector2 (maxDistance, 1f), true, proximityFinalScale, true, 1f);
                transform.localScale = new Vector3 (currentScale, currentScale, transform.localScale.z);
            }
        }
    }

    void ProcessBombing ()
    {
        if (distanceFromPlayer < enemyIdentity.harmfulDestructionRadius)
        {
            if (detectIfplayerIsInReach == true)
            {
                // Invoke counts scaled time, so the 0.25 s delay does not pass while the time
                // scale is 0.
                Invoke ("DestroyIfplayerIsWithinReach", 0.25f);
                detectIfplayerIsInReach = false;
            }
        }
    }

    void ProcessFlickering ()
    {
        float minValue = HelperFunctions.ImageOf (distanceFromPlayer, new Vector2 (2f, 1f), new Vector2 (10f, 0.1f), true, 1f, true, 0.1f);
        float time = HelperFunctions.ImageOf (distanceFromPlayer, new Vector2 (3f, 0.075f), new Vector2 (7f, 0.75f), true, 2f, true, 0.1f);

        // Two Yoyo loops scale each light to minValue and back. Only the first light's tween calls
        // ProcessFlickering on completion, so each new cycle takes its timing, size and volume
        // from the latest distance.
        flickeringLight_1.transform.DOScale (minValue, time).SetEase (Ease.InCirc).SetLoops (2, LoopType.Yoyo).OnComplete (ProcessFlickering);
        flickeringLight_2.transform.DOScale (minValue, time).SetEase (Ease.InCirc).SetLoops (2, LoopType.Yoyo);

        float soundVolume = HelperFunctions.ImageOf (distanceFromPlayer, new Vector2 (3f, 1f), new Vector2 (7f, 0f), true, 1f, true, 0f);

        // One sound plays per flicker cycle, at a volume derived from the distance.
        flickeringLightSoundState = MasterAudio.PlaySound (flickeringLightSoundGroupName, soundVolume, null, 0f,  null, false, false);
    }

    void DestroyIfplayerIsWithinReach ()
    {
        if (player)
        {
            // This uses the distance stored by the latest Update; it is not measured again here.
            if (distanceFromPlayer < enemyIdentity.harmfulDestructionRadius)
            {
                // Score points are set to zero before DestroySelf, so this self-destruction awards
                // none.
                enemyDestroyer.scorePointsEmitter.scorePoints = 0;
                enemyDestroyer.DestroySelf(true, false, true, true, true, true, true, true, true, true, true);
            }
            else
            {
                detectIfplayerIsInReach = true;
            }
        }
    }
}
