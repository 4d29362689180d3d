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

    [Fact]
    public void InputBundles_EachPushOfTheAxisGivesOneKeyDown()
    {
        int downs = 0;
        Host.SetAxis("Vertical", -1f);
        for (int frame = 0; frame < 3; frame++) { Host.Frame(); if (InputBundle.GetKeyDown(KeyCodeBundles.Down)) downs++; }
        Assert.True(InputBundle.GetKey(KeyCodeBundles.Down));
        Assert.False(InputBundle.GetKey(KeyCodeBundles.Up));
        Host.SetAxis("Vertical", 0f);
        Host.Frame();
        Assert.True(InputBundle.GetKeyUp(KeyCodeBundles.Down));
        Assert.False(InputBundle.GetKeyDown(KeyCodeBundles.Down));
        Host.SetAxis("Vertical", -0.5f);
        Host.Frame();
        if (InputBundle.GetKeyDown(KeyCodeBundles.Down)) downs++;
        Assert.Equal(2, downs);

        Host.Press(KeyCode.Z);
        Host.Frame();
        Assert.True(InputBundle.GetKeyDown(KeyCodeBundles.Fire));
        Host.Frame();
        Assert.False(InputBundle.GetKeyDown(KeyCodeBundles.Fire));
        Assert.True(InputBundle.GetKey(KeyCodeBundles.Fire));
    }
}
