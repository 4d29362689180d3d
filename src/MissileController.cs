/*
 * Moves a projectile in a straight line at constant speed and removes it once it has travelled
 * past lifeDistance from where it started. The spawner configures it through the setters. Start
 * then turns propulsionAngle, in degrees, into a unit direction. The angle must therefore be set
 * before Start runs; later changes only affect GetPropulsionAngle.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using GameSparks;
using GameSparks.Api;

public class MissileController : MonoBehaviour
{
    GameObject sender;

    Vector3 sourcePosition;
    Vector2 propulsionDirection;
    float power;
    float propulsionAngle;
    float speed;
    float lifeDistance;
    bool offScreenDestroy;

    Rigidbody2D selfRigidbody;

    // Start is called before the first frame update
    void Start()
    {
        // The origin used for the lifeDistance check is captured here, replacing any value given
        // to SetSourcePosition earlier.
        sourcePosition = transform.position;

        selfRigidbody = GetComponent<Rigidbody2D>(); //shortcut

        propulsionDirection = new Vector2(Mathf.Cos(HelperFunctions.DegToRad(propulsionAngle)), Mathf.Sin(HelperFunctions.DegToRad(propulsionAngle)));
    }

    // Update is called once per frame
    void Update()
    {
        if (Vector2.Distance(sourcePosition, transform.position) > lifeDistance)
        {
            Destroy(gameObject, 1f);
        }
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so speed is in units per
        // second; e.g. speed 10 at 0.02 s moves 0.2 units per step.
        float effectiveSpeed = speed * Time.deltaTime;

        selfRigidbody.MovePosition(selfRigidbody.position + effectiveSpeed * propulsionDirection);
    }

    public void SetPropulsionAngle(float requestedAngle)
    {
        propulsionAngle = requestedAngle;
    }

    public float GetPropulsionAngle()
    {
        return propulsionAngle;
    }

    public void SetSpeed(float requestedSpeed)
    {
        speed = requestedSpeed;
    }

    public Vector2 GetVelocity()
    {
        return speed * propulsionDirection;
    }

    public void SetSender(GameObject requestedSender)
    {
        sender = requestedSender;
    }

    public void SetSourcePosition(Vector3 position)
    {
        sourcePosition = position;
    }

    public void SetLifeDistance(float requestedLifeDistance)
    {
        lifeDistance = requestedLifeDistance;
    }

    public void SetOffScreenDestroy(bool requestedBoolean)
    {
        offScreenDestroy = requestedBoolean;
    }

    public void SetPower(float requestedPower)
    {
        power = requestedPower;
    }

    public float GetPower()
    {
        return power;
    }
}
