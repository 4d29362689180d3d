/*
 * Places a one-time portal effect on the playfield edge beside an enemy. On its first Update it
 * works out which edge the enemy started beyond, and the matching angle. When the enemy leaves a
 * trigger tagged OffscreenDestroyer, it spawns portalPrefab on that edge and plays a sound, once.
 */
using UnityEngine;

public class EnemyPortal : MonoBehaviour
{
	public GameObject portalPrefab;
	public string portalSoundGroup_name = "Trigger_22";
	Side side;
	bool played;
	bool initialized;
	Vector2 playfieldSize;
	float portalAngle;
	Vector2 portalPosition;
	TemporaryObjectsCreator temporaryObjectsCreator;
	
	void Start()
	{
		temporaryObjectsCreator = GameObject.Find("Systems").GetComponent<TemporaryObjectsCreator>();
	}
	
	void Update()
	{
		if (!initialized)
		{
			playfieldSize = HelperFunctions.GetNativeScreenSize(true);
			
			// The checks run in order and later ones win, so a corner start resolves to Top or
			// Bottom. Example: with a 10 by 6 playfield and a start at (6, 4), Right is picked
			// first, then Top with angle -90. A start inside the playfield matches no check and
			// keeps the default side.
			if (transform.position.x >= playfieldSize.x/2)
			{
				side = Side.Right;
				portalAngle = 180f;
			}
			if (transform.position.x <= -playfieldSize.x/2)
			{
				side = Side.Left;
				portalAngle = 0f;
			}
			if (transform.position.y >= playfieldSize.y/2)
			{
				side =  Side.Top;
				portalAngle = -90f;
			}
			if (transform.position.y <= -playfieldSize.y/2)
			{
				side = Side.Bottom;
				portalAngle = 90f;
			}
			
			initialized = true;
		}
	}
	
	void OnTriggerExit2D(Collider2D returnedCollider)
	{
		if (!played)
		{
			if (returnedCollider.tag == "OffscreenDestroyer")
			{
				// The portal sits on the chosen edge, at the enemy's current coordinate along that
				// edge.
				if (side == Side.Right)
				{
					portalPosition = new Vector2(playfieldSize.x/2, transform.position.y);
				}
				if (side == Side.Left)
				{
					portalPosition = new Vector2(-playfieldSize.x/2, transform.position.y);
				}
				if (side == Side.Top)
				{
					portalPosition = new Vector2(transform.position.x, playfieldSize.y/2);
				}
				if (side == Side.Bottom)
				{
					portalPosition = new Vector2(transform.position.x, -playfieldSize.y/2);
				}
				
				temporaryObjectsCreator.Create(portalPrefab, portalPosition, portalAngle-90, TemporaryObjectsCreator.DestructionMethod.EternalTime);
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(portalSoundGroup_name);
				played = true;
			}
		}
	}
}
