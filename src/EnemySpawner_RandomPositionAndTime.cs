/*
 * Spawns random prefabs at random offsets from this object in an endless loop, started either
 * after a delay from Start or by a call to StartSpawning. SpawnEnemy reschedules itself through
 * Invoke, and StopSpawning cancels the pending call.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySpawner_RandomPositionAndTime : MonoBehaviour {

    #region Variables
    private bool spawning;
    private GameObject spawnedEnemy_GO;

    [Header("Time Settings")]
    [Space(10)]
    public bool onStart;
    public float onStart_delay = 0f;

    [Header("Position Settings")]
    [Space(10)]
    public float spawnPosition_x_offsetMin;
    public float spawnPosition_x_offsetMax;
    [Space(10)]
    public float spawnPosition_y_offsetMin;
    public float spawnPosition_y_offsetMax;

    [Header("Prefabs Settings")]
    [Space(10)]
    public List<GameObject> enemy_prefabs = new List<GameObject>();
    [Space(10)]
    public float spawnPeriod_min = 1f;
    public float spawnPeriod_max = 1f;
    #endregion

    void Start ()
    {
        if (onStart)
        {
            Invoke("StartSpawning", onStart_delay);
        }
	}

    public void StartSpawning()
    {
        // The flag stops a second StartSpawning from starting a parallel spawn chain.
        if (!spawning)
        {
            spawning = true;
            SpawnEnemy();
        }
    }

    public void StopSpawning()
    {
        CancelInvoke("SpawnEnemy");
        spawning = false;
    }

    private void SpawnEnemy()
    {
        // The int overload excludes its maximum, so indices run from 0 to Count - 1, and the list
        // must not be empty.
        GameObject prefab = enemy_prefabs[Random.Range(0, enemy_prefabs.Count)];
        // The float overload includes both bounds. For example, x offsets of -2 and 2 place
        // enemies up to 2 units to either side.
        Vector2 spawnPosition = new Vector2(transform.position.x, transform.position.y) + new Vector2(Random.Range(spawnPosition_x_offsetMin, spawnPosition_x_offsetMax), Random.Range(spawnPosition_y_offsetMin, spawnPosition_y_offsetMax));

        spawnedEnemy_GO = Instantiate(prefab, spawnPosition, prefab.transform.rotation);
        spawnedEnemy_GO.transform.parent = transform; // parent assignment need to be after position assignment

        Invoke("SpawnEnemy", Random.Range(spawnPeriod_min, spawnPeriod_max));
    }
}
