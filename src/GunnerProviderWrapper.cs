/*
 * Wraps a gunner provider pickup in two visual stages. Touching another wrapper matures it, moving
 * it to mature_collisionLayerName and swapping the immature visuals for the mature ones.
 * InstantiateGunnerProvider spawns the provider prefab at its position.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class GunnerProviderWrapper : MonoBehaviour
{
    [Header("Gunner Provider Settings")]
    public GameObject gunnerProvider_prefab;

    [Header("Visual Representation Settings")]
    public GameObject immature_GO;
    public GameObject mature_GO;

    [Header("Collision Settings")]
    public string mature_collisionLayerName;

    bool applicationIsQuitting;

    void OnCollisionEnter2D(Collision2D returnedCollision) //When wrapper is matured.
    {
        if (returnedCollision.gameObject.tag == "GunnerProviderWrapper")
        {
            gameObject.layer = LayerMask.NameToLayer(mature_collisionLayerName);

            immature_GO.SetActive(false);
            mature_GO.SetActive(true);
        }
    }

    public void InstantiateGunnerProvider()
    {
        GameObject gunnerProvider = Instantiate(gunnerProvider_prefab);

        // Sharing the wrapper's parent keeps the provider in the same hierarchy; the world
        // position is then copied.
        gunnerProvider.transform.parent = transform.parent;
        gunnerProvider.transform.position = transform.position;
    }
}
