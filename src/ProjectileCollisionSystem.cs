/*
 * Resolves what a projectile has struck and applies the outcome. Hits arrive by three routes: the
 * TwoFramesRay results checked in FixedUpdate, the trigger callbacks and the collision callbacks.
 * Each route runs the same tag tests against the sender's tag and hands the collider to one of
 * four CollideWith handlers. The handlers deal damage through the struck object's own components,
 * spawn impact, spark or fatal-impact effects through TemporaryObjectsCreator, shake the camera,
 * play a Master Audio group and invoke onCollisionEvent. Start must run before any hit, because
 * every handler relies on the references and the senderTag that it caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileCollisionSystem : MonoBehaviour
{
	/// <summary>
	/// Shooter of this projectile. Its tag decides which side the projectile may hurt, and its name
	/// is compared with the achievement caller names. It may be left empty; defaultSenderTag is
	/// then used and senderName stays unset.
	/// </summary>
	public GameObject sender;
	private string senderName;
	private string senderTag;
	public GameObject systems;
	public Referencer referencer;
	private Shaker camerasShaker;
	private Rigidbody2D selfRigidbody;
	private TwoFramesRay twoFramesRay;
	private BulletController bulletController;
	private MissileController missileController;
	private TemporaryObjectsCreator temporaryObjectsCreator;

	/// <summary>
	/// Used as senderTag only when sender is not assigned. An unowned projectile is then treated as
	/// an enemy shot and skips targets tagged plain Enemy.
	/// </summary>
	public string defaultSenderTag = "EnemyGunner";
	/// <summary>
	/// When true, a handler destroys something on impact: the projectile itself, or the struck
	/// object for additional killables. When false, it disables the struck collider instead, so the
	/// stay callbacks and later ray results stop reporting that collider.
	/// </summary>
	public bool destroyOnCollision = true;
	/// <summary>
	/// Size of the impulse applied along the projectile's travel direction to enemies whose
	/// resistance is below 1.
	/// </summary>
	public float pushForce;
	/// <summary>
	/// Optional extra tags; an empty string turns the matching check off. A killer target only ends
	/// the projectile, while a killable target is itself destroyed.
	/// </summary>
	public string additionalKillerTag = string.Empty;
	public string additionalKillableTag = string.Empty;
	public string impactSoundGroupName = "Impact_1";

	/// <summary>
	/// Each prefab in this list is spawned on the hit after which the enemy's health is zero or
	/// below. These replace the plain bullet impact.
	/// </summary>
	[Space(10)]
	public List<GameObject> fatalImpacts = new List<GameObject>();
	[Space(10)]
	public bool spawn_bulletImpact = true;
	public bool spawn_bulletSpark = true;

	public UnityEngine.Events.UnityEvent onCollisionEvent;

	/// <summary>
	/// When this projectile hits the player aircraft, each entry whose callerName equals the
	/// sender's name sends its message to the AchievementsManager.
	/// </summary>
	[Header("Achievement Settings")]
	public List<CallerNameToMessage> achievementsManager_onPlayerHit_messages = new List<CallerNameToMessage>();
	private GameObject achievementsManager_GO;
	private AchievementsManager achievementsManager;
	[System.Serializable]
	public class CallerNameToMessage
	{
		public string callerName;
		public string message;
	}

	/// <summary>
	/// Caches every reference the handlers use. A GameObject named CamerasShaker and the systems
	/// field are required. The achievements manager is looked up by name and is optional; if it is
	/// missing, achievement messages are simply not sent.
	/// </summary>
	void Start ()
	{
		camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();

		if (sender)
		{
			senderTag = sender.tag;
			senderName = sender.name;
		}
		else
		{
			senderTag = defaultSenderTag;
		}

		selfRigidbody = GetComponent<Rigidbody2D>();
		twoFramesRay = GetComponent<TwoFramesRay>();

		achievementsManager_GO = GameObject.Find("AchievementsManager");
		if (achievementsManager_GO)
		{
			achievementsManager = achievementsManager_GO.GetComponent<AchievementsManager>();
		}

		bulletController = GetComponent<BulletController>();
		missileController = GetComponent<MissileController>();
		temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
	}

	/// <summary>
	/// Checks the ray results every physics step and stops at the first match. A fast projectile
	/// therefore triggers at most one handler per step through this route, even when it crossed
	/// several colliders.
	/// </summary>
	void FixedUpdate()
	{
		// Raycast makes small bullets adhere properly to the hit collider:
		if (twoFramesRay && twoFramesRay.enabled)
		{
			for (int i = 0; i < twoFramesRay.raycastInfo.Length; i++)
			{
				Collider2D returnedCollider = twoFramesRay.raycastInfo[i].collider;
				if (returnedCollider)
				{
					// && binds tighter than ||, so the sender test applies only to the Enemy tag.
					// An enemy projectile still collides with OffscreenDestroyEnemy and
					// GunnerProviderWrapper targets.
					if (returnedCollider.tag == "Enemy" && senderTag != "EnemyGunner" ||
					    returnedCollider.tag == "OffscreenDestroyEnemy"  ||
					    returnedCollider.tag == "GunnerProviderWrapper")
					{
						CollideWithEnemy(returnedCollider);
						break;
					}
					if (returnedCollider.name == "Aircraft" && senderTag != "PlayerGunner")
					{
						CollideWithAircraft(returnedCollider);
						break;
					}
					if (additionalKillerTag != string.Empty && returnedCollider.tag == additionalKillerTag && senderTag != additionalKillerTag)
					{
						CollideWithAdditionalKiller(returnedCollider);
						break;
					}
					if (additionalKillableTag != string.Empty && returnedCollider.tag == additionalKillableTag && senderTag != additionalKillableTag)
					{
						CollideWithAdditionalKillable(returnedCollider);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlike the ray loop, the four tests here are independent ifs. A collider that matches
	/// several of them runs several handlers in one call.
	/// </summary>
	void OnTriggerEnter2D(Collider2D returnedCollider)
	{
		if (returnedCollider.tag == "Enemy" && senderTag != "EnemyGunner" ||
		    returnedCollider.tag == "OffscreenDestroyEnemy" ||
		    returnedCollider.tag == "GunnerProviderWrapper")
		{
			CollideWithEnemy(returnedCollider);
		}
		if (returnedCollider.name == "Aircraft" && senderTag != "PlayerGunner")
		{
			CollideWithAircraft(returnedCollider);
		}
		if (additionalKillerTag != string.Empty && returnedCollider.tag == additionalKillerTag && senderTag != additionalKillerTag)
		{
			CollideWithAdditionalKiller(returnedCollider);
		}
		if (additionalKillableTag != string.Empty && returnedCollider.tag == additionalKillableTag && senderTag != additionalKillableTag)
		{
			CollideWithAdditionalKillable(returnedCollider);
		}
	}

	/// <summary>
	/// Physical collisions identify the player by the Player tag, while the trigger and ray routes
	/// look for an object named Aircraft.
	/// </summary>
	void OnCollisionEnter2D(Collision2D returnedCollision)
	{
		if (returnedCollision.collider.tag == "Enemy" && senderTag != "EnemyGunner" ||
		    returnedCollision.collider.tag == "OffscreenDestroyEnemy" ||
		    returnedCollision.collider.tag == "GunnerProviderWrapper")
		{
			CollideWithEnemy(returnedCollision.collider);
		}
		if (returnedCollision.collider.tag == "Player" && senderTag != "PlayerGunner")
		{
			CollideWithAircraft(returnedCollision.collider);
		}
		if (additionalKillerTag != string.Empty && returnedCollision.collider.tag == additionalKillerTag && senderTag != additionalKillerTag)
		{
			CollideWithAdditionalKiller(returnedCollision.collider);
		}
		if (additionalKillableTag != string.Empty && returnedCollision.collider.tag == additionalKillableTag && senderTag != additionalKillableTag)
		{
			CollideWithAdditionalKillable(returnedCollision.collider);
		}
	}

	/// <summary>
	/// Repeats the enter checks every physics step while the overlap lasts. Damage keeps repeating
	/// until a handler destroys the projectile or disables the struck collider.
	/// </summary>
	void OnTriggerStay2D(Collider2D returnedCollider)
	{
		if (returnedCollider.tag == "Enemy" && senderTag != "EnemyGunner" ||
		    returnedCollider.tag == "OffscreenDestroyEnemy" ||
		    returnedCollider.tag == "GunnerProviderWrapper")
		{
			CollideWithEnemy(returnedCollider);
		}
		if (returnedCollider.name == "Aircraft" && senderTag != "PlayerGunner")
		{
			CollideWithAircraft(returnedCollider);
		}
		if (additionalKillerTag != string.Empty && returnedCollider.tag == additionalKillerTag && senderTag != additionalKillerTag)
		{
			CollideWithAdditionalKiller(returnedCollider);
		}
		if (additionalKillableTag != string.Empty && returnedCollider.tag == additionalKillableTag && senderTag != additionalKillableTag)
		{
			CollideWithAdditionalKillable(returnedCollider);
		}
	}

	void OnCollisionStay2D(Collision2D returnedCollision)
	{
		if (returnedCollision.collider.tag == "Enemy" && senderTag != "EnemyGunner" ||
		    returnedCollision.collider.tag == "OffscreenDestroyEnemy" ||
		    returnedCollision.collider.tag == "GunnerProviderWrapper")
		{
			CollideWithEnemy(returnedCollision.collider);
		}
		if (returnedCollision.collider.tag == "Player" && senderTag != "PlayerGunner")
		{
			CollideWithAircraft(returnedCollision.collider);
		}
		if (additionalKillerTag != string.Empty && returnedCollision.collider.tag == additionalKillerTag && senderTag != additionalKillerTag)
		{
			CollideWithAdditionalKiller(returnedCollision.collider);
		}
		if (additionalKillableTag != string.Empty && returnedCollision.collider.tag == additionalKillableTag && senderTag != additionalKillableTag)
		{
			CollideWithAdditionalKillable(returnedCollision.collider);
		}
	}

	/// <summary>
	/// Expects both EnemyCollisionSystem and EnemyHealthSystem on the struck collider. An immune
	/// enemy is left untouched, and the projectile keeps going.
	/// </summary>
	void CollideWithEnemy(Collider2D returnedCollider)
	{
		EnemyCollisionSystem enemyCollisionSystem = returnedCollider.GetComponent<EnemyCollisionSystem>();
		EnemyHealthSystem enemyHealthSystem = returnedCollider.GetComponent<EnemyHealthSystem>();

		if (!enemyCollisionSystem.immuneToBullets)
		{
			// Resistance is read before Hit, and only values below 1 bring the shake, push and
			// sound. Health is read after Hit, so the shot that kills is the one that spawns the
			// fatal impacts. Example: if Hit leaves health at -2, each fatalImpacts prefab spawns
			// and bulletImpact_1 does not.
			float resistance = enemyCollisionSystem.resistance;
			enemyCollisionSystem.Hit(bulletController ? bulletController.GetPower() : missileController.GetPower(), true);

			if (enemyHealthSystem.health <= 0)
			{
				for (int f = 0; f < fatalImpacts.Count; f++)
				{
					// Fatal impacts are rotated 90 degrees back from the projectile's heading and
					// scaled per enemy by fatalImpact_scale.
					GameObject fatalImpactObject = temporaryObjectsCreator.Create(fatalImpacts[f], transform.position, HelperFunctions.UnifyAngle(transform.eulerAngles.z-90), TemporaryObjectsCreator.DestructionMethod.EternalTime);
					fatalImpactObject.transform.localScale = new Vector3(enemyCollisionSystem.fatalImpact_scale, enemyCollisionSystem.fatalImpact_scale, 1f);
				}
			}
			else if (spawn_bulletImpact)
			{
				temporaryObjectsCreator.Create(referencer.bulletImpact_1, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
			}
			
			if (spawn_bulletSpark)
			{
				// The spark is rotated 180 degrees from the projectile's heading.
				temporaryObjectsCreator.Create(referencer.bulletSpark_1, transform.position, HelperFunctions.UnifyAngle(transform.eulerAngles.z-180), TemporaryObjectsCreator.DestructionMethod.EternalTime);
			}

			if (resistance < 1)
			{
				camerasShaker.ShakeOrder(0.25f, 0.1f);
				
				Rigidbody2D rigidbody2d = returnedCollider.GetComponent<Rigidbody2D>();
				if (rigidbody2d)
				{
					// The impulse follows the projectile's normalized velocity, so the enemy is
					// pushed the way the shot was travelling. A zero velocity gives a zero push.
					rigidbody2d.AddForce(pushForce * selfRigidbody.velocity.normalized, ForceMode2D.Impulse);
				}
				
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(impactSoundGroupName);
			}
			
			if (onCollisionEvent != null)
			{
				onCollisionEvent.Invoke();
			}

			if (destroyOnCollision)
			{
				Destroy(this.gameObject);
			}
			else
			{
				returnedCollider.enabled = false;
			}
		}
	}

	/// <summary>
	/// Expects a PlayerCollisionSystem on the struck collider and passes it this projectile along
	/// with its power. The shake values are larger than for an enemy hit, and the impact sound
	/// always plays.
	/// </summary>
	void CollideWithAircraft(Collider2D returnedCollider)
	{
		if (returnedCollider != null)
		{
			returnedCollider.GetComponent<PlayerCollisionSystem>().Hit(bulletController ? bulletController.GetPower() : missileController.GetPower(), this.gameObject);
			
			if (spawn_bulletImpact)
			{
				temporaryObjectsCreator.Create(referencer.bulletImpact_1, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
			}
			if (spawn_bulletSpark)
			{
				temporaryObjectsCreator.Create(referencer.bulletSpark_1, transform.position, transform.eulerAngles.z, TemporaryObjectsCreator.DestructionMethod.EternalTime);
			}
			
			camerasShaker.ShakeOrder(0.5f, 0.25f);
			
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(impactSoundGroupName);
			
			if (onCollisionEvent != null)
			{
				onCollisionEvent.Invoke();
			}
			
			for (int i = 0; i < achievementsManager_onPlayerHit_messages.Count; i++)
			{
				// senderName is set only when sender was assigned in Start. Entries are skipped
				// when no AchievementsManager was found.
				if (achievementsManager_onPlayerHit_messages[i].callerName == senderName && achievementsManager)
				{
					achievementsManager.SendMessage(achievementsManager_onPlayerHit_messages[i].message, this.gameObject);
				}
			}

			if (destroyOnCollision)
			{
				Destroy(this.gameObject);
			}
			else
			{
				returnedCollider.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Hitting an additional killer target uses up the projectile and leaves the target untouched,
	/// with no damage, shake or sound.
	/// </summary>
	void CollideWithAdditionalKiller(Collider2D returnedCollider)
	{
		if (spawn_bulletImpact)
		{
			temporaryObjectsCreator.Create(referencer.bulletImpact_1, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
		}
		if (spawn_bulletSpark)
		{
			temporaryObjectsCreator.Create(referencer.bulletSpark_1, transform.position, transform.eulerAngles.z, TemporaryObjectsCreator.DestructionMethod.EternalTime);
		}
		
		if (onCollisionEvent != null)
		{
			onCollisionEvent.Invoke();
		}
		
		if (destroyOnCollision)
		{
			Destroy(this.gameObject);
		}
		else
		{
			returnedCollider.enabled = false;
		}
	}
	
	/// <summary>
	/// Hitting an additional killable target destroys the struck object rather than the projectile.
	/// </summary>
	void CollideWithAdditionalKillable(Collider2D returnedCollider)
	{
		if (spawn_bulletImpact)
		{
			temporaryObjectsCreator.Create(referencer.bulletImpact_1, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime);
		}
		if (spawn_bulletSpark)
		{
			// The spark is placed at the target's position and rotation instead of the
			// projectile's.
			temporaryObjectsCreator.Create(referencer.bulletSpark_1, returnedCollider.transform.position, returnedCollider.transform.eulerAngles.z, TemporaryObjectsCreator.DestructionMethod.EternalTime);
		}
		
		if (onCollisionEvent != null)
		{
			onCollisionEvent.Invoke();
		}
		
		if (destroyOnCollision)
		{
			Destroy(returnedCollider.gameObject);
		}
		else
		{
			returnedCollider.enabled = false;
		}
	}
}
