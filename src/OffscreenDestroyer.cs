using UnityEngine;

public class OffscreenDestroyer : MonoBehaviour
{

    bool allowEnablingCollision;

    public float defaultDestructionDelay = 1;

    private void OnTriggerEnter2D(Collider2D returnedCollider)
    {
        if (returnedCollider.tag == "PlayerBullet" || returnedCollider.tag == "EnemyBullet")
        {
            returnedCollider.gameObject.layer = LayerMask.NameToLayer("OffscreenCollisionOnly");
           
			TwoFramesRay t = returnedCollider.GetComponent<TwoFramesRay> ();
			if (t)
			{
				t.enabled = false;
			}
            allowEnablingCollision = true;
        }
		if (returnedCollider.tag == "Enemy" ||
			returnedCollider.tag == "GunnerProvider" ||
			returnedCollider.tag == "GunnerProviderWrapper")
        {
			OffscreenDestroyFlag O = returnedCollider.GetComponent<OffscreenDestroyFlag> ();
			if (O)
			{
				O.SetOffscreen (true);
				if(O.GetFlag())
				{
					EnemyDestroyer ED = returnedCollider.GetComponent<EnemyDestroyer>();
					if(ED)
					{
						ED.DestroySelfWithoutEffectsDelayed (O.offscreenDestructionDelay);
					}
					else
					{
						Destroy (returnedCollider.gameObject, O.offscreenDestructionDelay);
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
				TwoFramesRay t = returnedCollider.GetComponent<TwoFramesRay> ();
				if (t) {
					t.enabled = true;
				}
				returnedCollider.gameObject.layer = LayerMask.NameToLayer ("PlayerProjectiles");
			} else if (returnedCollider.tag == "EnemyBullet") {
				TwoFramesRay t = returnedCollider.GetComponent<TwoFramesRay> ();
				if (t) {
					t.enabled = true;
				}
				returnedCollider.gameObject.layer = LayerMask.NameToLayer ("EnemyProjectiles");
			}
		}
	}

}
