/*
 * Handles 2D trigger contacts. Bullets that enter are moved to the OffscreenCollisionOnly layer
 * with their TwoFramesRay turned off, and they get their projectile layer back on exit. Enemies
 * and gunner providers are marked offscreen, and they are destroyed after a delay only if their
 * OffscreenDestroyFlag was already set.
 */
using UnityEngine;

public class OffscreenDestroyer : MonoBehaviour
{

    /// <summary>
    /// Set by the first bullet entry and not cleared in this class, so after that every bullet exit
    /// restores its layer.
    /// </summary>
    bool allowEnablingCollision;

    public float defaultDestructionDelay = 1;

    private void OnTriggerEnter2D(Collider2D returnedCollider)
    {
        if (returnedCollider.tag == "PlayerBullet" || returnedCollider.tag == "EnemyBullet")
        {
            // Changes the layer so the bullet only collides with what that layer allows while it
            // is in the trigger.
            returnedCollider.gameObject.layer = LayerMask.NameToLayer("OffscreenCollisionOnly");
           
			TwoFramesRay twoFramesRay = returnedCollider.GetComponent<TwoFramesRay> ();
			if (twoFramesRay)
			{
				twoFramesRay.enabled = false;
			}
            allowEnablingCollision = true;
        }
		if (returnedCollider.tag == "Enemy" ||
			returnedCollider.tag == "GunnerProvider" ||
			returnedCollider.tag == "GunnerProviderWrapper")
        {
			OffscreenDestroyFlag offscreenDestroyFlag = returnedCollider.GetComponent<OffscreenDestroyFlag> ();
			if (offscreenDestroyFlag)
			{
				offscreenDestroyFlag.SetOffscreen (true);
				// The flag is true only after the object has left an OffscreenDestroyer trigger,
				// so an object whose first contact is entering is kept.
				if(offscreenDestroyFlag.GetFlag())
				{
					EnemyDestroyer enemyDestroyer = returnedCollider.GetComponent<EnemyDestroyer>();
					if(enemyDestroyer)
					{
						// The delay comes from the object's own flag component; for example, 0.5
						// means removal half a second later.
						enemyDestroyer.DestroySelfWithoutEffectsDelayed (offscreenDestroyFlag.offscreenDestructionDelay);
					}
					else
					{
						Destroy (returnedCollider.gameObject, offscreenDestroyFlag.offscreenDestructionDelay);
					}
				}
			}

        }
	
    }




	private void OnTriggerExit2D(Collider2D returnedCollider)
	{
		//This is called when the returnedCollider exits the trigger area AND is enabled (not necessarily when something exits the TRIGGER area in THIS game object)
		if (allowEnablingCollision) {
			if (returnedCollider.tag == "PlayerBullet") {
				TwoFramesRay twoFramesRay = returnedCollider.GetComponent<TwoFramesRay> ();
				if (twoFramesRay) {
					twoFramesRay.enabled = true;
				}
				// Puts the bullet back on its projectile layer, which undoes the swap made on
				// entry.
				returnedCollider.gameObject.layer = LayerMask.NameToLayer ("PlayerProjectiles");
			} else if (returnedCollider.tag == "EnemyBullet") {
				TwoFramesRay twoFramesRay = returnedCollider.GetComponent<TwoFramesRay> ();
				if (twoFramesRay) {
					twoFramesRay.enabled = true;
				}
				returnedCollider.gameObject.layer = LayerMask.NameToLayer ("EnemyProjectiles");
			}
		}
	}

}
