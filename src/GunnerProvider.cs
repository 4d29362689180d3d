/*
 * Turns a pickup into a gunner change for the player's aircraft. Start looks up the aircraft's
 * shield-on gunner group, its GunnerSwitcher, the gunner named by targetGunnerName, the
 * temporary-object spawner and the achievements manager. Both collision and trigger contact lead
 * into ProcessSucking. On the first player contact it switches gunners, plays the load-up effects
 * and sound, and reports achievements. It also shrinks and fades the pickup, destroying it when
 * the scale tween completes.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;

public class GunnerProvider : MonoBehaviour
{
    [Header("Gunner Settings")]
    public string targetGunnerName;

    /// <summary>
    /// Resolved in Start from the gunner group by name; stays null when no Aircraft object exists,
    /// and ProcessSucking then skips the switch.
    /// </summary>
    GameObject targetGunner;

    Transform gunners;
    GunnerSwitcher gunnerSwitcher;

    [Header("Spawn Settings")]
    public float spawningRadius;

    [Header("Velocity Shift Settings")]
    public float distanceFromAircraft_1;
    public float velocityShift_1;

    public float distanceFromAircraft_2;
    public float velocityShift_2;

    [Header("Tween Settings")]
    public float sucking_scaleDestination;
    public float sucking_duration;
    public Ease sucking_easeType;

    [Header("Effects")]
    public GameObject loadUp_prefab;
    public GameObject screenLoadUp_prefab;

    [Header("Audio Settings")]
    public string loadUp_soundGroupName;

    GameObject achievementsManager_GO;
    AchievementsManager achievementsManager;

    GameObject aircraft;
    SpriteRenderer selfSpriteRenderer;
    Kick kick;
    TemporaryObjectsCreator temporaryObjectsCreator;
    /// <summary>
    /// Set on the first player contact so that further contacts during the shrink tween, from
    /// either callback, do nothing.
    /// </summary>
    bool suckingInvoked;

    // Start is called before the first frame update
    void Start()
    {
        aircraft = GameObject.Find("Aircraft");
        if (aircraft)
        {
            // Once Aircraft is found, the Gunners/Gunners_ShieldON path, the GunnerSwitcher child
            // and the targetGunnerName child are all required to exist.
            gunners = aircraft.transform.Find("Gunners").Find("Gunners_ShieldON");
            gunnerSwitcher = gunners.Find("GunnerSwitcher").GetComponent<GunnerSwitcher>();
            targetGunner = gunners.Find(targetGunnerName).gameObject;
        }

        selfSpriteRenderer = GetComponent<SpriteRenderer>();

        GameObject systems = GameObject.Find("Systems");
        if (systems)
        {
            temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
        }

        kick = GetComponent<Kick>();

        achievementsManager_GO = GameObject.Find("AchievementsManager");
        if (achievementsManager_GO)
        {
            achievementsManager = achievementsManager_GO.GetComponent<AchievementsManager>();
        }
    }

    void OnCollisionEnter2D(Collision2D returnedCollision)
    {
        ProcessSucking(returnedCollision.collider);
    }

    void OnTriggerEnter2D(Collider2D returnedCollider)
    {
        ProcessSucking(returnedCollider);
    }

    void ProcessSucking(Collider2D returnedCollider)
    {
        if (suckingInvoked == false)
        {
            // Accepts either the player's world collider by name or anything tagged Player.
            if (returnedCollider.name == "Player_WorldCollider" || returnedCollider.tag == "Player")
            {
                // The scale tween decides the lifetime: its OnComplete destroys the object after
                // sucking_duration, while the fade runs alongside with the same length and ease.
                transform.DOScale(sucking_scaleDestination, sucking_duration).SetEase(sucking_easeType).OnComplete(DestroySelf);
                selfSpriteRenderer.DOFade(0f, sucking_duration).SetEase(sucking_easeType);

                if (targetGunner)
                {
                    gunnerSwitcher.SwitchToGunner(targetGunner);
                }

                suckingInvoked = true;

                temporaryObjectsCreator.Create(loadUp_prefab, transform.position, 0f, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f, -1, -1);
                GameObject screenLoadUp = temporaryObjectsCreator.Create(screenLoadUp_prefab, Camera.main.transform.position, 0f, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f, -1, -1);
                // A negative Y scale flips the screen-wide effect vertically.
                screenLoadUp.transform.localScale = new Vector3(1f, -1f, 1f);

                MasterAudio.PlaySoundAndForget(loadUp_soundGroupName);

                if (achievementsManager)
                {
                    achievementsManager.Achievement7_PlayerHasSwitchedDefaultGunner();
                    achievementsManager.Achievement24_AbsorbedGunnerProvider(gameObject);
                }
            }
        }
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
