/*
 * Prepares one enemy, inactive, at a child positioner's local position and activates it after a
 * computed delay, restarting its DOTween path and adding a radar arrow. The delay adds startup
 * delay, summed offsets and delay, then applies the scale. When GO_offsets lists other spawners,
 * the countdown starts only after each of their enemies has been spawned and then destroyed.
 * Spawners watch one another through destroyedAfterSpawn, which is set in Update and read in
 * LateUpdate. A debug mode can trigger activation from a key instead.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class EnemySpawner_TimeBased : MonoBehaviour
{
    #region Dependencies
    RadarSystem radarSystem;
    GameObject positioner;
    #endregion

    #region Internal Variables
    private Vector3 localSpawnPosition;
    private GameObject spawnedEnemy_GO;
    private bool spawned;
    private bool attemptedSpawning;
    private bool spawnInvoked;
    #endregion

    public List<EnemySpawner_TimeBased> GO_offsets = new List<EnemySpawner_TimeBased>();
    [Space(10)]
    public float scale = 1f;
    public float delay = 2f;

    [Header("Debug Settings")]
    [Space(10)]
    public bool debugMode = false;
    public bool useDebugKey = true;
    public KeyCode debugSpawnKey = KeyCode.Q;
    public float[] debugOffsets;

    [Header("Enemy Prefab")]
    [Space(10)]
    public GameObject enemy_prefab;
    public bool enableRatherThanInstantiate = false;

    [Header("Time Settings")]
    [Space(10)]
    public float gameStartupDelay;
    public float[] offsets;

    private float processedDelay;
    private float processedOffset;

    [Header("Events Settings")]
    [Space(10)]
    public ExtendedEvent onSpawn_event;

    [Header("Radar System Settings")]
    [Space(10)]
    public bool radar_addArrow = true;
    public float radar_addArrow_delay = -0.5f;

    private bool destroyedAfterSpawn;

    private DOTweenPath spawnedEnemy_DOTweenPath;

    private void Awake()
    {
        positioner = transform.GetChild(0).gameObject;
        localSpawnPosition = positioner.transform.localPosition;
        // Spawned in Awake so the inactive enemy already exists by the time other objects run
        // Start.
        SpawnEnemy();
    }

    void Start()
    {
        radarSystem = GameObject.Find("RadarSystem").GetComponent<RadarSystem>();

        if (debugMode && !useDebugKey)
        {
            GO_offsets.Clear();
            // Debug mode without a key ignores dependencies, and clearing GO_offsets lets the
            // block below schedule activation directly.
            processedDelay = (gameStartupDelay + debugOffsets.Sum() + delay) * scale; // debug -> offsets will be added with processedDelay
        }
        else
        {
            processedOffset = offsets.Sum();
            // Example: startup 1, offsets 2 and 3, delay 2 and scale 0.5 give (1 + 5 + 2) * 0.5 =
            // 4 s.
            processedDelay = (gameStartupDelay + processedOffset + delay) * scale;
        }

        if (!debugMode || (debugMode && !useDebugKey))
        {
            // A negative delay is never scheduled, either here or in LateUpdate.
            if (GO_offsets.Count == 0 && processedDelay >= 0f)
            {
                Invoke("ActivateEnemy", processedDelay);
                // With the default -0.5 and a 4 s delay, the arrow appears at 3.5 s, and Max keeps
                // that time from going below zero.
                Invoke("RadarAddArrow", Mathf.Max(processedDelay + radar_addArrow_delay, 0f));
                spawnInvoked = true;
            }
        }
    }

    void Update()
    {
        if (debugMode && useDebugKey && Input.GetKeyDown(debugSpawnKey))
        {
            if (!spawnedEnemy_GO)
            {
                SpawnEnemy();
            }

            // Uses the unscaled delay, and each repeated press queues another activation.
            Invoke("ActivateEnemy", delay);
        }

        // destroyed after was preset after previous spawn
        if (spawned && !spawnedEnemy_GO)
        {
            // Stays true once set, and dependent spawners read it in LateUpdate.
            destroyedAfterSpawn = true;
        }
    }

    void LateUpdate()
    {
        if (GO_offsets.Count > 0)
        {
            bool allEnemySpawnersDestroyedAfterSpawn = true;

            for (int i = 0; i < GO_offsets.Count; i++)
            {
                if(!GO_offsets[i].destroyedAfterSpawn)
                {
                    allEnemySpawnersDestroyedAfterSpawn = false;
                    break;
                }
            }

            // The delay counts from the frame in which the last dependency is gone, and
            // spawnInvoked allows this only once.
            if (allEnemySpawnersDestroyedAfterSpawn && !spawnInvoked && processedDelay >= 0f)
            {
                Invoke("ActivateEnemy", processedDelay);
                Invoke("RadarAddArrow", Mathf.Max(processedDelay + radar_addArrow_delay + 0.025f, 0f)); // + 0.025f is a tiny delay, just for sure
                spawnInvoked = true;
            }
        }
    }

    void SpawnEnemy()
    {
        if (enemy_prefab)
        {
            if (enableRatherThanInstantiate)
            {
                // The referenced object itself is moved instead of being copied, and it is not
                // deactivated here.
                spawnedEnemy_GO = enemy_prefab;
                spawnedEnemy_GO.transform.localPosition = localSpawnPosition;
            }
            else
            {
                spawnedEnemy_GO = Instantiate(enemy_prefab, transform.TransformPoint(localSpawnPosition), enemy_prefab.transform.rotation);
                spawnedEnemy_GO.transform.parent = transform; // parent assignment need to be after position assignment
                spawnedEnemy_GO.SetActive(false);
            }
        }

        if (spawnedEnemy_GO)
        {
            spawnedEnemy_DOTweenPath = spawnedEnemy_GO.GetComponent<DOTweenPath>();
            if (spawnedEnemy_DOTweenPath)
            {
                // Paused until ActivateEnemy restarts it.
                spawnedEnemy_DOTweenPath.DOPause();
                spawnedEnemy_DOTweenPath.isLocal = false; // set to world positions rather than local
            }
        }
    }

    void ActivateEnemy()
    {
        // Without the radar system nothing is activated, but attemptedSpawning is still set below.
        if (spawnedEnemy_GO && radarSystem)
        {
            spawnedEnemy_GO.SetActive(true);

            if (spawnedEnemy_DOTweenPath)
            {
                spawnedEnemy_DOTweenPath.DORestart(true);
            }
            
            if(onSpawn_event != null)
            {
                onSpawn_event.Invoke();
            }

            spawned = true;
        }

        attemptedSpawning = true; // used in cutscenes, when spawning was not executed (checked in position-based subset)
    }

    void RadarAddArrow()
    {
        if (radar_addArrow && radarSystem)
        {
            // A negative lead means the arrow comes before activation, so it points at the
            // positioner. Otherwise it points at the enemy, if that object still exists.
            if(radar_addArrow_delay < 0f)
            {
                radarSystem.AddArrow(positioner);
            }

            if (radar_addArrow_delay >= 0f && spawnedEnemy_GO)
            {
                radarSystem.AddArrow(spawnedEnemy_GO);
            }
        }
    }

    public bool EnemySpawned()
    {
        return spawned;
    }

    public bool AttemptedSpawning()
    {
        return attemptedSpawning;
    }
}
