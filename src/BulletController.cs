/*
 * Moves a projectile along a fixed heading. Setters called after instantiation supply angle,
 * speed, power and lifespan. Start then turns the angle into a unit direction vector. It either
 * hands angle and speed to an attached Kick component, or leaves FixedUpdate to step the
 * Rigidbody2D itself.
 */
using UnityEngine;

public class BulletController : MonoBehaviour {
    GameObject sender;
    Vector3 sourcePosition;
    Vector2 propulsionDirection;
    float power;
    float propulsionAngle;    
    float speed;
    float lifeSpan;
    bool offScreenDestroy;
    Rigidbody2D selfRigidbody;
    Kick kick;

    void Start() {
        // This overwrites any value given through SetSourcePosition before Start, so the recorded
        // source is where the object stands when Start runs.
        sourcePosition = transform.position;
        selfRigidbody = GetComponent<Rigidbody2D>();
        // This is a unit vector from the angle in degrees, so 90 gives (0, 1). Setters called
        // right after Instantiate run before Start, so the angle they set is the one used here.
        propulsionDirection = new Vector2(
            Mathf.Cos(HelperFunctions.DegToRad(propulsionAngle)),
            Mathf.Sin(HelperFunctions.DegToRad(propulsionAngle))
            );
        kick = GetComponent<Kick>();
        // With a Kick, the angle is given as both ends of its range and FixedUpdate does no
        // movement of its own.
        if (kick) {
            kick.angleRangeMin = propulsionAngle;
            kick.angleRangeMax = propulsionAngle;
            kick.impulsiveStartingVelocity = speed;
            kick.kick = true;
        }        
    }

    void Update() {
    }

    void FixedUpdate() {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so speed 10 with a 0.02 step moves
        // 0.2 units per step.
        if (!kick)
            selfRigidbody.MovePosition(selfRigidbody.position + speed * Time.deltaTime * propulsionDirection);
    }

    public void SetPropulsionAngle(float requestedAngle) {
        propulsionAngle = requestedAngle;
    }

    public float GetPropulsionAngle() {
        return propulsionAngle;
    }

    public void SetSpeed(float requestedSpeed) {
        speed = requestedSpeed;
    }

    /// <summary>
    /// Before Start runs, the direction is the zero vector, so this returns zero.
    /// </summary>
    public Vector2 GetVelocity() {
        return speed * propulsionDirection;
    }

    public void SetSender(GameObject requestedSender) {
        sender = requestedSender;
    }

    public void SetSourcePosition(Vector3 position) {
        sourcePosition = position;
    }

    public void SetLifeSpan(float requestedLifeSpan) {
        lifeSpan = requestedLifeSpan;
        // Each call schedules another destruction lifeSpan seconds ahead, and the earliest one
        // takes effect.
        Destroy(gameObject, lifeSpan);
    }

    public void SetOffScreenDestroy(bool requestedBoolean) {
        offScreenDestroy = requestedBoolean;
    }

    public void SetPower(float requestedPower) {
        power = requestedPower;
    }

    public float GetPower() {
        return power;
    }
}
