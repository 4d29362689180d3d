/*
 * Spawns a shield pickup (a ShieldProvider prefab, which places itself near the camera and homes
 * on the ship) every spawnPeriod seconds from Start. Pausing cancels the coming spawn; resuming
 * starts a full period again.
 */
using UnityEngine;

public class ShieldSpawner : MonoBehaviour
{
    public GameObject shieldProvider_prefab;
    public float spawnPeriod = 10f;

    void Start()
    {
        Invoke("SpawnShieldProvider", spawnPeriod);
    }

    void SpawnShieldProvider()
    {
        Instantiate(shieldProvider_prefab);
        Invoke("SpawnShieldProvider", spawnPeriod);
    }

    public void PauseSpawner()
    {
        CancelInvoke("SpawnShieldProvider");
    }

    public void ResumeSpawner()
    {
        CancelInvoke("SpawnShieldProvider");
        Invoke("SpawnShieldProvider", spawnPeriod);
    }
}
