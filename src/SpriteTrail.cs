/*
 * Leaves a trail of silhouette copies behind a moving sprite, one for each interval of distance
 * traveled. Update adds the movement since lastPosition, which LateUpdate refreshes each frame,
 * and spawns as many silhouettes as whole intervals fit, spaced along that frame's path. Each copy
 * takes the sprite and, by flag, its position, rotation, scale, color, alpha and scaled velocity.
 */
using UnityEngine;

public class SpriteTrail : MonoBehaviour 
{
	Vector3 lastPosition;

	float traveledDistance;
	
	GameObject accumulator;
	
	[Header("Silhouette Settings")]
	public GameObject silhouette_prefab;
	public SpriteRenderer target_SP;

	[Header("Life Settings")]
	public float interval=0.5f;
	
	[Header("Assignment Settings")]
	public bool assignColor=true;
	public bool assignAlpha=true;
	public bool assignPosition=true;
	public bool assignRotation=true;
	public bool assignScale=true;
	[Space(10)]
	public bool assignVelocity;
	public Rigidbody2D targetRigidbody;
	public Vector2 assignedVelocityScale=Vector2.zero;

	int sortingOrderOffset=1;

	void Start()
	{
		if(target_SP == null)
		{
			target_SP=GetComponent<SpriteRenderer>();
		}

		accumulator=new GameObject(gameObject.name+"[SpriteTrail]");
		// Needs a scene object named SpriteTrailsAccumulator; this trail's holder object hangs
		// under it.
		accumulator.transform.parent=GameObject.Find("SpriteTrailsAccumulator").transform;

		lastPosition=transform.position;

		InstantiateSilhouette();

		if(assignVelocity)
		{
			if(!targetRigidbody)
			{
				targetRigidbody=GetComponent<Rigidbody2D>();
			}

			if(!targetRigidbody)
			{
				// With no Rigidbody2D to read, velocity copying is switched off.
				assignVelocity=false;
			}
		}
	}

	void OnEnable()
	{
		// Resetting here stops a jump made while disabled from counting as traveled distance.
		lastPosition=transform.position;
	}

	int oneFrameInstance_index;
	Vector3 interval_vector;

	void Update()
	{
		traveledDistance+=Vector2.Distance(transform.position,lastPosition);

		if(interval>0)
		{
			oneFrameInstance_index=0;

			interval_vector=interval*(transform.position-lastPosition).normalized;

			// Example: with interval 0.5, 0.1 carried over and a move of 1.2 this frame, the total
			// is 1.3, so two silhouettes spawn, at lastPosition and 0.5 along the move, leaving
			// 0.3.
			while(traveledDistance>interval)
			{
				InstantiateSilhouette();
				traveledDistance-=interval;

				oneFrameInstance_index++;
			}
		}
	}

	void LateUpdate()
	{
		lastPosition=transform.position;
	}

	void InstantiateSilhouette()
	{
		if(traveledDistance>0)
		{
			GameObject silhouette=Instantiate(silhouette_prefab);
			SpriteRenderer silhouette_spriteRenderer=silhouette.GetComponent<SpriteRenderer>();
			
			silhouette.transform.parent=accumulator.transform;

			if(assignPosition)
			{
				silhouette.transform.position=lastPosition+((float)oneFrameInstance_index)*interval_vector;
			}

			if(assignRotation)
			{
				silhouette.transform.rotation=transform.rotation;
			}

			if(assignScale)
			{
				silhouette.transform.localScale=transform.localScale;
			}

			silhouette_spriteRenderer.sprite=target_SP.sprite;
			silhouette_spriteRenderer.sortingLayerName=target_SP.sortingLayerName;
			// Each new silhouette sorts one lower than the one before, so newer copies draw behind
			// older ones.
			silhouette_spriteRenderer.sortingOrder=silhouette_spriteRenderer.sortingOrder-sortingOrderOffset;
			sortingOrderOffset++;
			
			if(assignAlpha)
			{
				silhouette_spriteRenderer.color=new Color(silhouette_spriteRenderer.color.r,silhouette_spriteRenderer.color.g,silhouette_spriteRenderer.color.b,target_SP.color.a);
			}
			
			// Runs after the alpha step, so with both flags set the copy gets the sprite's full
			// color.
			if(assignColor)
			{
				silhouette_spriteRenderer.color=new Color(target_SP.color.r,target_SP.color.g,target_SP.color.b,silhouette_spriteRenderer.color.a);
			}

			if(assignVelocity)
			{
				Rigidbody2D silhouetteRigidbody=silhouette.GetComponent<Rigidbody2D>();

				if(silhouetteRigidbody)
				{
					silhouetteRigidbody.velocity=new Vector2(targetRigidbody.velocity.x*assignedVelocityScale.x,targetRigidbody.velocity.y*assignedVelocityScale.y);
				}
			}
		}
	}
}
