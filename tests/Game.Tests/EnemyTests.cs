using UnityEngine;
using Xunit;

public class EnemyTests : EngineTest
{
    static Rigidbody2D Body(string name, Vector2 velocity)
    {
        Rigidbody2D body = Spawn<Rigidbody2D>(name);
        body.gravityScale = 0f;
        body.velocity = velocity;
        return body;
    }

    static float Angle(Vector2 v) { return HelperFunctions.GetAngle(v); }

    [Fact]
    public void E8_VelocityIsSetSteeredHeldCappedAndPushed()
    {
        // Kick: toward a named object, at a speed within the band; by scale, clamped to the band.
        new GameObject("Aircraft").transform.position = new Vector3(0, 5, 0);
        Kick toward = Spawn<Kick>("Kicked", k =>
        {
            k.gameObject.AddComponent<Rigidbody2D>();
            k.rotationRelativeGameObject_name = "Aircraft";
            k.angleRangeMin = k.angleRangeMax = 10f;
            k.impulsiveStartingVelocity = 10f;
            k.rotateTowardsAngle = true;
            k.kick = true;
        });
        Kick byScale = Spawn<Kick>("ScaleKicked", k =>
        {
            k.gameObject.AddComponent<Rigidbody2D>();
            k.angleRangeMin = k.angleRangeMax = -90f;
            k.impulsiveStartingVelocity = 10f;
            k.impulsiveStartingVelocity_imprecision = 2f;
            k.kickBasedOnScale = true;
            k.transform.localScale = new Vector3(2f, 2f, 1f);
        });
        Host.Frame();
        Rigidbody2D kicked = toward.GetComponent<Rigidbody2D>();
        Assert.Equal(100f, Angle(kicked.velocity), 2);
        Assert.Equal(10f, kicked.velocity.magnitude, 2);
        Assert.Equal(100f, toward.transform.eulerAngles.z, 2);
        Assert.False(toward.kick);
        byScale.ExecuteKick();
        Assert.Equal(new Vector2(0f, -12f), byScale.GetComponent<Rigidbody2D>().velocity);
        byScale.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
        byScale.ExecuteKick();
        Assert.Equal(new Vector2(0f, -10f), byScale.GetComponent<Rigidbody2D>().velocity);

        // GoToTarget turns the velocity at its angular speed and keeps the speed.
        Rigidbody2D homing = Body("Homing", new Vector2(5f, 0f));
        homing.gameObject.AddComponent<GoToTarget>().targetName = "Aircraft";
        homing.GetComponent<GoToTarget>().velocityDriftAngularSpeed = 90f;
        homing.transform.position = new Vector3(0, -100, 0);
        Host.Run(0.5f);
        Assert.InRange(Angle(homing.velocity), 43f, 47f);
        Assert.Equal(5f, homing.velocity.magnitude, 3);
        Host.Run(1f);
        Assert.Equal(Angle(new Vector2(0, 5) - (Vector2)homing.transform.position), Angle(homing.velocity), 0);

        // LockSpeed holds the speed, LimitVelocity caps it, CustomGravity and ApplyForce push.
        Rigidbody2D locked = Body("Locked", new Vector2(3f, 4f));
        locked.gameObject.AddComponent<LockSpeed>();
        Rigidbody2D capped = Body("Capped", new Vector2(30f, 40f));
        capped.gameObject.AddComponent<LimitVelocity>().maxVelocity = 10f;
        Rigidbody2D slow = Body("Slow", new Vector2(3f, 0f));
        slow.gameObject.AddComponent<LimitVelocity>().maxVelocity = 10f;
        Rigidbody2D falling = Body("Falling", Vector2.zero);
        falling.gameObject.AddComponent<CustomGravity>().gravityForce = new Vector2(0f, -100f);
        Rigidbody2D pushed = Body("Pushed", Vector2.zero);
        Spawn<ApplyForce>("Pusher", a => { a.onStart = true; a.targetRigidbody = pushed; a.force_defaultVector = new Vector2(0f, 3f); a.force_mode = ForceMode2D.Impulse; });
        Host.Run(1f);
        Assert.Equal(new Vector2(6f, 8f), locked.velocity);
        Assert.Equal(new Vector2(6f, 8f), capped.velocity);
        Assert.Equal(new Vector2(3f, 0f), slow.velocity);
        Assert.Equal(-2f, falling.velocity.y, 3);
        Assert.Equal(new Vector2(0f, 3f), pushed.velocity);

        // Propel turns what hits it, on its layers only, along its velocity.
        Spawn<Propel>("Propeller", p => p.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(10f, 1f)).transform.position = new Vector3(0, 50, 0);
        Rigidbody2D bullet = Body("Bullet", new Vector2(0f, 5f));
        bullet.gameObject.AddComponent<CircleCollider2D>();
        bullet.gameObject.layer = 10;
        bullet.transform.position = new Vector3(0, 49, 0);
        Rigidbody2D other = Body("Other", new Vector2(5f, 5f));
        other.gameObject.AddComponent<CircleCollider2D>();
        other.transform.position = new Vector3(1, 49, 0);
        Host.Frame();
        Assert.Equal(90f, bullet.transform.eulerAngles.z, 2);
        Assert.Equal(0f, other.transform.eulerAngles.z, 2);
        NoExceptions();
    }

    static GameObject Child(string name, Transform parent, float x = 0f, float y = 0f)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = new Vector3(x, y, 0f);
        return child;
    }

    [Fact]
    public void E1_SpawnersBringEnemiesInAndThePortalMarksTheirEntry()
    {
        Audio();
        GameObject ship = LoadLevel();
        GameObject enemy = Level.EnemyPrefab();
        RadarSystem radar = Spawn<RadarSystem>("RadarSystem", r => r.arrow_prefab = Prefab("Arrow"));

        // By position: when the ship passes the spawner's height, at the camera-relative place.
        EnemySpawner_PositionBased byPosition = Spawn<EnemySpawner_PositionBased>("ByPosition", p =>
        {
            p.enemy_prefab = enemy;
            p.gameObject.AddComponent<SpriteRenderer>();
            Child("Positioner", p.transform, 1f, 3f).AddComponent<SpriteRenderer>();
        });
        byPosition.transform.position = new Vector3(0f, -1f, 0f);
        // By random time: at once, then every second; stopped and started again.
        EnemySpawner_RandomPositionAndTime byTime = Spawn<EnemySpawner_RandomPositionAndTime>("ByTime", r =>
        {
            r.onStart = true; r.enemy_prefabs.Add(enemy); r.spawnPosition_x_offsetMin = -2f; r.spawnPosition_x_offsetMax = 2f;
        });
        byTime.transform.position = new Vector3(0f, 30f, 0f);
        // By a set time: 1 + 0.5 s; the radar arrow comes half a second before, for the positioner.
        EnemySpawner_TimeBased timed = Spawn<EnemySpawner_TimeBased>("Timed", t =>
        {
            t.enemy_prefab = enemy; t.delay = 1f; t.offsets = new[] { 0.5f };
            Child("Positioner", t.transform, 0f, 20f);
        });

        Host.Run(0.1f);
        Assert.Equal(0, GameObject.Find("EnemiesAccumulator").transform.childCount);
        Assert.Single(byTime.GetComponentsInChildren<EnemyIdentity>());
        Assert.All(byTime.GetComponentsInChildren<EnemyIdentity>(), e => Assert.InRange(e.transform.position.x, -2f, 2f));
        Assert.False(timed.GetComponentsInChildren<EnemyIdentity>(true)[0].gameObject.activeSelf);
        ship.transform.position = new Vector3(0f, -0.5f, 0f);
        Host.Frame();
        Assert.Equal(new Vector3(1f, 3f, 0f), GameObject.Find("EnemiesAccumulator").transform.GetChild(0).position);
        Host.Run(1f);
        Assert.Equal(2, byTime.GetComponentsInChildren<EnemyIdentity>().Length);
        GameObject arrow = radar.transform.GetChild(0).gameObject;
        Assert.True(arrow.activeSelf);
        Assert.Equal(new Vector3(0f, 4.5f, 0f), arrow.transform.position);
        Assert.Equal(90f, arrow.transform.eulerAngles.z, 2);
        byTime.StopSpawning();
        Host.Run(0.5f);
        Assert.True(timed.EnemySpawned());
        Assert.True(timed.GetComponentsInChildren<EnemyIdentity>()[0].gameObject.activeSelf);
        Host.Run(1f);
        Assert.Equal(2, byTime.GetComponentsInChildren<EnemyIdentity>().Length);
        byTime.StartSpawning();
        Assert.Equal(3, byTime.GetComponentsInChildren<EnemyIdentity>().Length);
        timed.transform.GetChild(0).position = new Vector3(1f, 1f, 0f);
        Host.Frame();
        Assert.False(arrow.activeSelf);

        // The portal: an enemy that starts beyond the right edge leaves a portal there as it
        // comes through the off-screen border.
        GameObject portal = Prefab("Portal");
        GameObject border = Spawn<BoxCollider2D>("Border", b => { b.isTrigger = true; b.size = new Vector2(1f, 20f); b.tag = "OffscreenDestroyer"; }).gameObject;
        border.transform.position = new Vector3(4.25f, 0f, 0f);
        Rigidbody2D entering = Spawn<Rigidbody2D>("Entering", r =>
        {
            r.gravityScale = 0f; r.velocity = new Vector2(-4f, 0f);
            r.gameObject.AddComponent<CircleCollider2D>().radius = 0.2f;
            r.gameObject.AddComponent<EnemyPortal>().portalPrefab = portal;
        });
        entering.transform.position = new Vector3(5f, 2f, 0f);
        Host.Run(1f);
        GameObject placedPortal = GameObject.Find("Portal(Clone)");
        Assert.Equal(new Vector3(3.75f, 2f, 0f), placedPortal.transform.position);
        Assert.Equal(90f, placedPortal.transform.eulerAngles.z, 2);
        Assert.Equal(1, PlayCount("Trigger_22"));
        NoExceptions();
    }
}
