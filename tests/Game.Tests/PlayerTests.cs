using UnityEngine;
using Xunit;

public class PlayerTests : EngineTest
{
    [Fact]
    public void P1_ShipMovesAtItsSpeedAlongTheNormalizedInput()
    {
        MovementModule ship = Spawn<MovementModule>("Aircraft", m =>
        {
            m.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
            m.gameObject.AddComponent<CircleCollider2D>();
        });
        Host.SetAxis("Horizontal", 1f);
        Host.Run(1f);
        Assert.Equal(5f, ship.transform.position.x, 2);

        // Shooting speed is slower; the axis plus the d-pad button give the same unit direction.
        ship.SwitchToShootingON();
        Host.Press(KeyCode.JoystickButton15);
        Host.Run(1f);
        Assert.Equal(7.5f, ship.transform.position.x, 2);
        Assert.Equal(new Vector2(2f, 0f), ship.movementVector);

        Host.Release(KeyCode.JoystickButton15);
        Host.SetAxis("Horizontal", 0.3f);
        Host.SetAxis("Vertical", 0.3f);
        ship.SetSpeed(2f);
        Host.Run(1f);
        Assert.Equal(7.5f + Mathf.Sqrt(2f), ship.transform.position.x, 2);
        Assert.Equal(Mathf.Sqrt(2f), ship.transform.position.y, 2);
        NoExceptions();
    }
}
