/*
 * Fires effects when a matching object touches this one. Each physics callback is gated by
 * includesColliders or includesTriggers and by onEnter or onExit. It accepts the other object when
 * that object's layer is in layerMask or its name equals actorName, and records a touch position
 * and an angle from a Rigidbody2D's velocity. Update consumes the recorded touch once: it spawns
 * firedPrefab, plays a sound, invokes firedEvent and shakes the cameras. Several touches before
 * one Update fire once, using the position and angle of the last touch.
 */
using UnityEngine;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class OnTouchEvent : MonoBehaviour
{
    [Header("Event Settings")]
    public bool includesColliders = true;
    public bool includesTriggers = true;
    public bool onEnter = true;
    public bool onExit = false;

    [Header("Actor Settings")]
    public LayerMask layerMask;
    public string actorName = string.Empty;

    [Header("Fired GameObject")]
    public GameObject firedPrefab;
    /// <summary>
    /// Path given to Resources.Load in Start, used only when no prefab is assigned.
    /// </summary>
    public string firedPrefab_name; //Name of the game object
    TemporaryObjectsCreator temporaryObjectsCreator;

    [Header("Fired Sound")]
    public GameObject firedSound;
    /// <summary>
    /// Used to find the object with GameObject.Find when none is assigned. That object's name is
    /// then played as a MasterAudio sound group.
    /// </summary>
    public string firedSound_name; //Name of the game object

    [Header("Fired Event")]
    public UnityEvent firedEvent;

    [Header("Camera Shake Effect")]
    public float shakeIntensity;
    /// <summary>
    /// Both values must be positive for a shake.
    /// </summary>
    public float shakeDuration;

    Shaker camerasShaker;
    /// <summary>
    /// Written by the physics callbacks and read and cleared by Update. This delays the effects to
    /// the next frame instead of firing inside the callback.
    /// </summary>
    bool touched;
    Vector2 touchPosition;
    float touchAngle;

	void Start ()
    {
        if (firedPrefab == null)
        {
            // If the load fails, `as GameObject` yields null and Update spawns nothing.
            firedPrefab = Resources.Load(firedPrefab_name) as GameObject;
        }

        if(firedSound == null)
        {
            firedSound = GameObject.Find(firedSound_name);
        }        

		// Optional in Start, but Update needs this creator whenever firedPrefab is set.
		GameObject systems = GameObject.Find("Systems");
        if (systems)
        {
            temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
        }

        // An object named "CamerasShaker" must exist; otherwise GetComponent is called on null and
        // Start fails.
        camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();
	}

    void OnCollisionEnter2D(Collision2D returnedCollision)
    {
        if (includesColliders == true && onEnter == true && returnedCollision != null)
        {
            // Shift binds tighter than &, so this tests the bit for the other object's layer:
            // layer 8 gives 256, which passes when layerMask includes layer 8.
            if ((layerMask.value & 1 << returnedCollision.collider.gameObject.layer) != 0 || returnedCollision.gameObject.name == actorName)
            {
                touched = true;
                // The first contact point gives where the bodies met.
                touchPosition = returnedCollision.contacts[0].point;

                // The angle follows the other body's velocity, or this object's when the other has
                // no Rigidbody2D. With neither, the angle is 0.
                Rigidbody2D rgdBdy2D = returnedCollision.collider.GetComponent<Rigidbody2D>();
                if (rgdBdy2D == null)
                {
                    rgdBdy2D = GetComponent<Rigidbody2D>();
                }

                if(rgdBdy2D)
                {
                    touchAngle = HelperFunctions.GetAngle(rgdBdy2D.velocity);
                }
                else
                {
                    touchAngle = 0; 
                }                
            }
        }
    }

    void OnCollisionExit2D(Collision2D returnedCollision)
    {
        if (includesColliders == true && onExit == true)
        {
            if ((layerMask.value & 1 << returnedCollision.collider.gameObject.layer) != 0 || returnedCollision.gameObject.name == actorName)
            {
                touched = true;
                touchPosition = returnedCollision.transform.position; //An ending collision has no contact points.

                Rigidbody2D rgdBdy2D = returnedCollision.collider.GetComponent<Rigidbody2D>();
                if (rgdBdy2D == null)
                {
                    rgdBdy2D = GetComponent<Rigidbody2D>(); //This is used for tiled obstacle, which will only understand that the sprite (box) has left the collider, from the tile map builder.
                }

                if (rgdBdy2D)
                {
                    touchAngle = HelperFunctions.GetAngle(rgdBdy2D.velocity);
                }
                else
                {
                    touchAngle = 0;
                }
            }
        }
    }

    void OnTriggerEnter2D(Collider2D returnedCollider)
    {
        if (includesTriggers == true && onEnter == true)
        {
            if ((layerMask.value & 1 << returnedCollider.gameObject.layer) != 0 || returnedCollider.gameObject.name == actorName)
            {
                touched = true;
                touchPosition = returnedCollider.transform.position;

                Rigidbody2D rgdBdy2D = returnedCollider.GetComponent<Rigidbody2D>();
                if (rgdBdy2D == null)
                {
                    rgdBdy2D = GetComponent<Rigidbody2D>();
                }

                if(!rgdBdy2D)
                {
                    touchAngle = 0;
                }
                else
                {
                    touchAngle = HelperFunctions.GetAngle(rgdBdy2D.velocity);

                    //Using Raycast to find the close point on the collider actually touched.
                    RaycastHit2D[] hit2D = Physics2D.RaycastAll(returnedCollider.transform.position, rgdBdy2D.velocity, 10.0f, 1 << gameObject.layer);
                    for (int i = 0; i < hit2D.Length; i++)
                    {
                        if (hit2D[i].collider.gameObject == gameObject)
                        {
                            touchPosition = hit2D[i].point;
                            break;
                        }
                    }
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D returnedCollider)
    {
        if (includesTriggers == true && onExit == true)
        {
            if ((layerMask.value & 1 << returnedCollider.gameObject.layer) != 0 || returnedCollider.gameObject.name == actorName)
            {
                touched = true;
                touchPosition = returnedCollider.transform.position;

                Rigidbody2D rgdBdy2D = returnedCollider.GetComponent<Rigidbody2D>();
                if (rgdBdy2D == null)
                {
                    rgdBdy2D = GetComponent<Rigidbody2D>();
                }

                if (rgdBdy2D)
                {
                    touchAngle = HelperFunctions.GetAngle(rgdBdy2D.velocity);

                    //Using Raycast to find the close point on the collider actually touched.
                    RaycastHit2D[] hit2D = Physics2D.RaycastAll(returnedCollider.transform.position, -rgdBdy2D.velocity, 10.0f, 1 << gameObject.layer);
                    for (int i = 0; i < hit2D.Length; i++)
                    {
                        if (hit2D[i].collider.gameObject == gameObject)
                        {
                            touchPosition = hit2D[i].point;
                            break;
                        }
                    }
                }
                else
                {
                    touchAngle = 0;
                }
            }
        }
    }

    void Update ()
    {
        if(touched == true)
        {
            if (firedPrefab)
            {
                // The prefab is placed at the touch point, rotated by the recorded angle.
                temporaryObjectsCreator.Create(firedPrefab, touchPosition, touchAngle, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0.0f, -1, -1);
            }

            if (firedSound)
            {
                // Plays at volume 1 and pitch 1 with no handle kept, so the sound is not
                // controlled afterwards.
                MasterAudio.PlaySoundAndForget(firedSound.name, 1.0f, 1.0f);
            }

            // Invoked on every touch, even when no prefab or sound is set.
            firedEvent.Invoke();

            if (camerasShaker)
            {
                if (shakeDuration > 0.0f && shakeIntensity > 0.0f)
                {
                    camerasShaker.ShakeOrder(shakeIntensity, shakeDuration);
                }
            }

            // Cleared so each touch fires once. A touch recorded later fires on a later frame.
            touched = false;
        }
    }
}
