using UnityEngine;

public class EnemySpawner_PositionBased : MonoBehaviour {

    /// <summary>
    /// Spawns enemies based on the positions of a Camera and an Aircraft.
    ///
    /// Spawns an enemy at the camera-relative position of the positioner when the Aircraft's Y position
    /// passes the enemy spawner's Y position.
    /// </summary>

    #region Variables
    public GameObject enemy_prefab;
    public bool setPositionToPositioner = true;
    private bool spawned;

    private GameObject player;
    private GameObject enemiesAccumulator;

    private SpriteRenderer selfSpriteRenderer;
    private SpriteRenderer positionerSpriteRenderer;
    private Transform positioner;

    private Vector3 spawnPosition;
    #endregion

    void Start () {
        player = GameObject.Find("Aircraft");
        enemiesAccumulator = GameObject.Find("EnemiesAccumulator");
        positioner = transform.GetChild(0);
        spawnPosition = Camera.main.transform.position - (transform.position - positioner.position); // relative positions
        spawnPosition = new Vector3(spawnPosition.x, spawnPosition.y, 0);

        selfSpriteRenderer = GetComponent<SpriteRenderer>();
        selfSpriteRenderer.enabled = false;
        positionerSpriteRenderer = positioner.GetComponent<SpriteRenderer>();
        positionerSpriteRenderer.enabled = false;
    }
	
	void Update ()
    {
        if (!spawned && player)
        {
            if(player.transform.position.y > transform.position.y)
            {
                SpawnEnemy();
                spawned = true;
            }
        }
	}

    private void SpawnEnemy()
    {
        GameObject newObject;

        if (setPositionToPositioner)
        {
            newObject = Instantiate(enemy_prefab, spawnPosition, enemy_prefab.transform.rotation);
        }
        else
        {
            newObject = Instantiate(enemy_prefab);
        }

        newObject.transform.parent = enemiesAccumulator.transform;
    }
}
