/*
 * Moves a 2D rigidbody from input. Update reads the Horizontal and Vertical axes plus four gamepad
 * buttons, and FixedUpdate moves the body along that direction at the current speed. The speed is
 * one of two shooting values or whatever SetSpeed was given.
 */
using UnityEngine;

public class MovementModule : MonoBehaviour {

    [Header("Dependencies")]
    private Rigidbody2D selfRigidbody;

    //HideInInspector is used because it cause problems with Inspectors
    [HideInInspector]
    public float movementSpeed;

    [Header("Movement Settings")]
    public float movementSpeed_shooting_OFF = 5.0f;
    public float movementSpeed_shooting_ON = 2.5f;

    Vector2 movementInterpolationVector;

    float horizontalAxis;
    float verticalAxis;

    public Vector2 movementVector;

    // Use this for initialization
    void Start () {

        selfRigidbody = GetComponent<Rigidbody2D>();

        SwitchToShootingOFF();
	}
	
	// Update is called once per frame
	void Update () {

        horizontalAxis = Input.GetAxis("Horizontal");
        verticalAxis = Input.GetAxis("Vertical");

        // Each held button adds or subtracts 1 on top of the axis, so a value can reach 2 or
        // cancel to 0.
        if (Input.GetKey(KeyCode.JoystickButton15))
        {
            horizontalAxis += 1;
        }

        if (Input.GetKey(KeyCode.JoystickButton14))
        {
            horizontalAxis -= 1;
        }

        if (Input.GetKey(KeyCode.JoystickButton12))
        {
            verticalAxis += 1;
        }

        if (Input.GetKey(KeyCode.JoystickButton13))
        {
            verticalAxis -= 1;
        }

        // This vector stays unnormalized, so holding the axis and a button together gives (2, 0).
        movementVector = new Vector2(horizontalAxis, verticalAxis);

        //Move the character (with Interpolation )
        movementInterpolationVector = new Vector2(horizontalAxis, verticalAxis);
        // Normalizing keeps only direction: (1, 1) becomes about (0.71, 0.71), a 0.3 tilt moves at
        // full speed, and zero input stays zero.
        movementInterpolationVector.Normalize();

    }

    private void FixedUpdate()
    {
        //Move the character
        Vector2 movement = movementInterpolationVector * movementSpeed * Time.fixedDeltaTime;

        selfRigidbody.MovePosition(selfRigidbody.position + movement);
    }

    public float GetHorizontalAxis()
    {
        return horizontalAxis;
    }

    public void SwitchToShootingOFF()
    {
        movementSpeed = movementSpeed_shooting_OFF;
    }

    public void SwitchToShootingON()
    {
        movementSpeed = movementSpeed_shooting_ON;
    }

    public void SetSpeed(float requestedSpeed)
    {
        movementSpeed = requestedSpeed;
    }

    public float GetSpeed()
    {
        return movementSpeed;
    }
}
