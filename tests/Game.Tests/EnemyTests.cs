/*
 * Runs the game's enemy-side components inside a running engine host, one scenario per test. The
 * scenarios cover velocity helpers, spawners and the radar arrow, hit and contact damage,
 * projectile collisions, destruction effects and achievements, gunner waves, enemy behaviours and
 * off-screen borders. Each test builds its scene from Spawn, Prefab, Child and the level's enemy
 * and bullet prefabs. It then advances time with Host.Frame or Host.Run and asserts on positions,
 * velocities, health, child counts and sound PlayCount values. Times within a test add up, so each
 * later assertion depends on how much time the earlier Run calls have used.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class EnemyTests : EngineTest
{
    /// <summary>
    /// Sets gravity scale to zero so that only the component under test changes the body's
    /// velocity; the given velocity is the start every assertion is measured from.
    /// </summary>
    static Rigidbody2D Body(string name, Vector2 velocity)
    {
        Rigidbody2D body = Spawn<Rigidbody2D>(name);
        body.gravityScale = 0f;
        body.velocity = velocity;
        return body;
    }

    static float Angle(Vector2 v) { return HelperFunctions.GetAngle(v); }

    [Fact]
    public void VelocityIsSetSteeredHeldCappedAndPushed()
    {
        // Kick: toward a named object, at a speed within the band; by scale, clamped to the band.
        new GameObject("Aircraft").transform.position = new Vector3(0, 5, 0);
        // Aircraft sits at (0,5), straight above the kicked body, so the aim toward it is 90
        // degrees. With both band ends at 10, the expected direction is 90 + 10 = 100 at the
        // impulse speed of 10. The body is turned to 100 as rotateTowardsAngle asks, and the kick
        // flag is cleared once the kick has run.
        Kick toward = Spawn<Kick>("Kicked", k =>
        {
            k.gameObject.AddComponent<Rigidbody2D>();
            k.rotationRelativeGameObject_name = "Aircraft";
            k.angleRangeMin = k.angleRangeMax = 10f;
            k.impulsiveStartingVelocity = 10f;
            k.rotateTowardsAngle = true;
            k.kick = true;
        });
        // Min and max both at -90 fix the direction straight down, and imprecision 2 around a
        // speed of 10 spans 8 to 12. This kick is run by calling ExecuteKick directly, not through
        // the kick flag.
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
        // At scale 2 the speed comes out at 12, the top of the 8 to 12 band, so the velocity is
        // (0,-12).
        byScale.ExecuteKick();
        Assert.Equal(new Vector2(0f, -12f), byScale.GetComponent<Rigidbody2D>().velocity);
        // Shrinking to 0.55 and kicking again is expected to give exactly 10. The result (0,-10),
        // not (0,-22), shows that a second kick replaces the earlier velocity instead of adding to
        // it.
        byScale.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
        byScale.ExecuteKick();
        Assert.Equal(new Vector2(0f, -10f), byScale.GetComponent<Rigidbody2D>().velocity);

        // GoToTarget turns the velocity at its angular speed and keeps the speed.
        Rigidbody2D homing = Body("Homing", new Vector2(5f, 0f));
        homing.gameObject.AddComponent<GoToTarget>().targetName = "Aircraft";
        homing.GetComponent<GoToTarget>().velocityDriftAngularSpeed = 90f;
        homing.transform.position = new Vector3(0, -100, 0);
        // At 90 degrees a second for 0.5 s the heading should have turned about 45 degrees, hence
        // the 43 to 47 window. The magnitude stays 5: the drift rotates the vector and leaves its
        // length alone.
        Host.Run(0.5f);
        Assert.InRange(Angle(homing.velocity), 43f, 47f);
        Assert.Equal(5f, homing.velocity.magnitude, 3);
        // One more second finishes the turn, so the heading matches the direction from the body to
        // (0,5), Aircraft's position, to whole-degree precision.
        Host.Run(1f);
        Assert.Equal(Angle(new Vector2(0, 5) - (Vector2)homing.transform.position), Angle(homing.velocity), 0);

        // LockSpeed holds the speed, LimitVelocity caps it, CustomGravity and ApplyForce push.
        Rigidbody2D locked = Body("Locked", new Vector2(3f, 4f));
        locked.gameObject.AddComponent<LockSpeed>();
        // Capped starts at speed 50 and is scaled down to maxVelocity 10 with its direction kept:
        // (30,40) / 5 gives (6,8). Slow, at speed 3, is under the cap and is left as it was.
        Rigidbody2D capped = Body("Capped", new Vector2(30f, 40f));
        capped.gameObject.AddComponent<LimitVelocity>().maxVelocity = 10f;
        Rigidbody2D slow = Body("Slow", new Vector2(3f, 0f));
        slow.gameObject.AddComponent<LimitVelocity>().maxVelocity = 10f;
        // Under a gravityForce of (0,-100), the body is expected to reach a y velocity of -2 after
        // one second of Host.Run.
        Rigidbody2D falling = Body("Falling", Vector2.zero);
        falling.gameObject.AddComponent<CustomGravity>().gravityForce = new Vector2(0f, -100f);
        Rigidbody2D pushed = Body("Pushed", Vector2.zero);
        // ApplyForce pushes once on start with an impulse of (0,3). A Rigidbody2D's default mass
        // is 1, so the velocity becomes (0,3) and, with gravity off, stays there.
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
        // Only the bullet is put on layer 10, while Other stays on the default layer 0. The
        // assertions show the propeller's layer filter: the bullet is turned to 90 degrees, the
        // direction of (0,5), and Other, moving at 45 degrees, keeps rotation 0.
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

    /// <summary>
    /// SetParent with worldPositionStays false keeps the object in its parent's space, so x and y
    /// become offsets from the parent, which is what the positioners below rely on.
    /// </summary>
    static GameObject Child(string name, Transform parent, float x = 0f, float y = 0f)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = new Vector3(x, y, 0f);
        return child;
    }

    [Fact]
    public void SpawnersBringEnemiesInAndThePortalMarksTheirEntry()
    {
        Audio();
        GameObject ship = LoadLevel();
        GameObject enemy = Level.EnemyPrefab();
        // The radar clones the Arrow prefab, and its first child is the arrow checked while the
        // timed spawner is half a second from spawning.
        RadarSystem radar = Spawn<RadarSystem>("RadarSystem", r => r.arrow_prefab = Prefab("Arrow"));

        // By position: when the ship passes the spawner's height, at the camera-relative place.
        EnemySpawner_PositionBased byPosition = Spawn<EnemySpawner_PositionBased>("ByPosition", p =>
        {
            // The positioner sits at local (1,3), so with the spawner at y -1 its world point is
            // (1,2). The enemy is nevertheless expected at (1,3), under EnemiesAccumulator.
            p.enemy_prefab = enemy;
            p.gameObject.AddComponent<SpriteRenderer>();
            Child("Positioner", p.transform, 1f, 3f).AddComponent<SpriteRenderer>();
        });
        byPosition.transform.position = new Vector3(0f, -1f, 0f);
        // By random time: at once, then every second; stopped and started again.
        EnemySpawner_RandomPositionAndTime byTime = Spawn<EnemySpawner_RandomPositionAndTime>("ByTime", r =>
        {
            // onStart makes the first enemy appear at once, and the x offsets bound each landing
            // point to -2 to 2. The enemies become children of this spawner, not of
            // EnemiesAccumulator.
            r.onStart = true; r.enemy_prefabs.Add(enemy); r.spawnPosition_x_offsetMin = -2f; r.spawnPosition_x_offsetMax = 2f;
        });
        byTime.transform.position = new Vector3(0f, 30f, 0f);
        // By a set time: 1 + 0.5 s; the radar arrow comes half a second before, for the positioner.
        EnemySpawner_TimeBased timed = Spawn<EnemySpawner_TimeBased>("Timed", t =>
        {
            // A delay of 1 plus the single offset of 0.5 puts the spawn at 1.5 s. The positioner
            // at local (0,20) is far above the ship, which is where the radar arrow points.
            t.enemy_prefab = enemy; t.delay = 1f; t.offsets = new[] { 0.5f };
            Child("Positioner", t.transform, 0f, 20f);
        });
        EnemySpawner_TimeBased placed = Spawn<EnemySpawner_TimeBased>("Placed", t =>
        {
            // A delay of 100 never comes due in this test; this spawner is only read for where its
            // not-yet-spawned enemy already stands.
            t.enemy_prefab = enemy; t.delay = 100f; t.transform.position = new Vector3(3f, 0f, 0f);
            Child("Positioner", t.transform, 0f, 2f);
        });
        // The enemy exists from the start, already at the positioner's world point: (3,0) + (0,2)
        // = (3,2).
        Assert.Equal(new Vector3(3f, 2f, 0f), placed.GetComponentsInChildren<EnemyIdentity>(true)[0].transform.position);

        // After 0.1 s nothing has reached EnemiesAccumulator, the random-time spawner holds its
        // single onStart enemy within x -2 to 2, and the timed enemy is still inactive.
        Host.Run(0.1f);
        Assert.Equal(0, GameObject.Find("EnemiesAccumulator").transform.childCount);
        Assert.Single(byTime.GetComponentsInChildren<EnemyIdentity>());
        Assert.All(byTime.GetComponentsInChildren<EnemyIdentity>(), e => Assert.InRange(e.transform.position.x, -2f, 2f));
        Assert.False(timed.GetComponentsInChildren<EnemyIdentity>(true)[0].gameObject.activeSelf);
        // Moving the ship to y -0.5 puts it above the spawner's y of -1, which is expected to
        // produce the position-based spawn on the next frame.
        ship.transform.position = new Vector3(0f, -0.5f, 0f);
        Host.Frame();
        Assert.Equal(new Vector3(1f, 3f, 0f), GameObject.Find("EnemiesAccumulator").transform.GetChild(0).position);
        // At about 1.1 s the random-time spawner has made its second enemy, and the timed spawner
        // is within its half-second warning. The arrow is therefore active at (0,4.5), turned 90
        // degrees toward the positioner straight above.
        Host.Run(1f);
        Assert.Equal(2, byTime.GetComponentsInChildren<EnemyIdentity>().Length);
        GameObject arrow = radar.transform.GetChild(0).gameObject;
        Assert.True(arrow.activeSelf);
        Assert.Equal(new Vector3(0f, 4.5f, 0f), arrow.transform.position);
        Assert.Equal(90f, arrow.transform.eulerAngles.z, 2);
        // Stopping here, before the third spawn is due, keeps the count at 2 through the next 1.5
        // s, while the timed enemy becomes active at about 1.6 s.
        byTime.StopSpawning();
        Host.Run(0.5f);
        Assert.True(timed.EnemySpawned());
        Assert.True(timed.GetComponentsInChildren<EnemyIdentity>()[0].gameObject.activeSelf);
        Host.Run(1f);
        Assert.Equal(2, byTime.GetComponentsInChildren<EnemyIdentity>().Length);
        // StartSpawning spawns at once, without waiting a period, so the count is 3 right after
        // the call.
        byTime.StartSpawning();
        Assert.Equal(3, byTime.GetComponentsInChildren<EnemyIdentity>().Length);
        // With the enemy spawned and its positioner moved to (1,1), the next frame is expected to
        // hide the arrow.
        timed.transform.GetChild(0).position = new Vector3(1f, 1f, 0f);
        Host.Frame();
        Assert.False(arrow.activeSelf);

        // The portal: an enemy that starts beyond the right edge leaves a portal there as it
        // comes through the off-screen border.
        GameObject portal = Prefab("Portal");
        // The trigger border, 1 wide at x 4.25, spans x 3.75 to 4.75 and carries the
        // OffscreenDestroyer tag.
        GameObject border = Spawn<BoxCollider2D>("Border", b => { b.isTrigger = true; b.size = new Vector2(1f, 20f); b.tag = "OffscreenDestroyer"; }).gameObject;
        border.transform.position = new Vector3(4.25f, 0f, 0f);
        // The body starts right of the border at (5,2) and moves left at 4 a second, so within the
        // second of Host.Run it crosses the border's whole width.
        Rigidbody2D entering = Spawn<Rigidbody2D>("Entering", r =>
        {
            r.gravityScale = 0f; r.velocity = new Vector2(-4f, 0f);
            r.gameObject.AddComponent<CircleCollider2D>().radius = 0.2f;
            r.gameObject.AddComponent<EnemyPortal>().portalPrefab = portal;
        });
        entering.transform.position = new Vector3(5f, 2f, 0f);
        Host.Run(1f);
        // The portal is expected at the border's left edge, x 3.75, at the body's y of 2 and
        // turned 90 degrees, with Trigger_22 played once.
        GameObject placedPortal = GameObject.Find("Portal(Clone)");
        Assert.Equal(new Vector3(3.75f, 2f, 0f), placedPortal.transform.position);
        Assert.Equal(90f, placedPortal.transform.eulerAngles.z, 2);
        Assert.Equal(1, PlayCount("Trigger_22"));
        NoExceptions();
    }

    // An enemy of the example's level, placed in the scene.
    static GameObject Enemy(Vector3 position)
    {
        // The prefab's velocity is zeroed so that the enemy stays where it was placed unless a
        // test gives it one.
        GameObject enemy = Object.Instantiate(Level.EnemyPrefab(), position, Quaternion.identity);
        enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        return enemy;
    }

    [Fact]
    public void HitsLowerEnemyHealthByResistanceAndContactHurtsTheShip()
    {
        Audio();
        GameObject ship = LoadLevel();
        // A DamageOutline object with an inactive, transparent Outline child is built by hand; the
        // health system is expected to show that child on a hit and hide it again later.
        GameObject outline = new GameObject("DamageOutline");
        Child("Outline", outline.transform).AddComponent<SpriteRenderer>().color = Color.clear;
        outline.transform.GetChild(0).gameObject.SetActive(false);
        GameObject enemy = Enemy(new Vector3(3f, 3f, 0f));
        EnemyCollisionSystem collisions = enemy.GetComponent<EnemyCollisionSystem>();
        EnemyHealthSystem health = enemy.GetComponent<EnemyHealthSystem>();
        // A transition of 0.1 and a stay of 0.2 keep the outline cycle short enough to finish
        // inside the later 0.5 s Host.Run.
        health.damageOutlineTransitionDuration = 0.1f;
        health.damageOutlineStayDuration = 0.2f;
        // The gradient runs from white to red and the scale from 1 at full health to 0.5 at zero
        // health, so the colour and size assertions below read off the health fraction.
        ChangeColorBasedOnHealth color = enemy.AddComponent<ChangeColorBasedOnHealth>();
        color.colorGradient.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.red, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
        ChangeScaleBasedOnHealth scale = enemy.AddComponent<ChangeScaleBasedOnHealth>();
        scale.scale_maxHealth = 1f;
        scale.scale_zeroHealth = 0.5f;
        Host.Frame();

        // A 10-point hit leaves 20, so full health is 30. At 2/3 health the gradient at 1/3 gives
        // (1,2/3,2/3), and the scale is 0.5 + 0.5 * 2/3 = 5/6. The flash copy is fully opaque and
        // the outline child is shown.
        collisions.Hit(10f, true);
        Host.Frame();
        Assert.Equal(20f, health.health);
        Assert.Equal(1f, GameObject.Find("Enemy(Clone) [FlashVersion]").GetComponent<SpriteRenderer>().color.a);
        Assert.True(outline.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(new Color(1f, 2f / 3f, 2f / 3f, 1f), enemy.GetComponent<SpriteRenderer>().color);
        Assert.Equal(5f / 6f, enemy.transform.localScale.x, 4);
        // Resistance 0.5 halves the next 10-point hit to 5, taking health from 20 to 15.
        // immuneToBullets then stops the third hit completely.
        collisions.resistance = 0.5f;
        collisions.Hit(10f, true);
        Assert.Equal(15f, health.health);
        collisions.immuneToBullets = true;
        collisions.Hit(10f, true);
        Assert.Equal(15f, health.health);
        // Half a second outlasts the 0.3 s outline cycle, so the outline is hidden again and the
        // flash copy has faded to alpha 0.
        Host.Run(0.5f);
        Assert.False(outline.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(0f, GameObject.Find("Enemy(Clone) [FlashVersion]").GetComponent<SpriteRenderer>().color.a);

        // Touching the ship hurts it by the contact damage.
        enemy.transform.position = ship.transform.position;
        Host.Run(0.1f);
        Assert.Equal(2f, ship.GetComponent<PlayerHealthSystem>().health);

        // At zero health the enemy destroys itself.
        collisions.immuneToBullets = false;
        collisions.resistance = 0f;
        collisions.Hit(100f, true);
        Host.Run(0.5f);
        Assert.True(enemy == null);
        Assert.Equal(1, PlayCount("Explosion"));
        NoExceptions();
    }

    // A bullet of the example's level, fired from a sender as a gunner fires it.
    static BulletController Fire(Vector3 from, float angle, float speed, GameObject sender)
    {
        GameObject bullet = Object.Instantiate(Level.BulletPrefab(), from, Quaternion.identity);
        BulletController controller = bullet.GetComponent<BulletController>();
        // Every bullet fired through this helper carries power 10, the damage the tests below
        // subtract.
        controller.SetPower(10f);
        controller.SetSpeed(speed);
        controller.SetPropulsionAngle(angle);
        Wire(bullet, sender);
        return controller;
    }

    // Points a projectile's collisions at the level's systems and at its sender, as a gunner does.
    static ProjectileCollisionSystem Wire(GameObject projectile, GameObject sender)
    {
        // The collision system is pointed at the object named Systems, at its Referencer and at
        // the sender. The sender decides whose projectile it is, as the ship checks at the end of
        // the next test show.
        ProjectileCollisionSystem collisions = projectile.GetComponent<ProjectileCollisionSystem>();
        collisions.systems = GameObject.Find("Systems");
        collisions.referencer = collisions.systems.GetComponent<Referencer>();
        collisions.sender = sender;
        return collisions;
    }

    [Fact]
    public void ProjectilesHitWhatTheyPassThroughOrTouch()
    {
        Audio();
        GameObject ship = LoadLevel();
        // The ship's first gunner is the sender for the player bullets in this test.
        GameObject gunner = GameObject.Find("Aircraft/Gunners/Gunners_ShieldON/Gunner_0");
        EnemyHealthSystem passed = Enemy(new Vector3(5f, 0f, 0f)).GetComponent<EnemyHealthSystem>();
        EnemyHealthSystem touched = Enemy(new Vector3(-5f, 0f, 0f)).GetComponent<EnemyHealthSystem>();
        Host.Frame();

        // Fast enough to jump over the enemy between two physics steps.
        BulletController fast = Fire(new Vector3(5f, -2f, 0f), 90f, 150f, gunner);
        BulletController slow = Fire(new Vector3(-5f, -1f, 0f), 90f, 5f, gunner);
        Object.DestroyImmediate(slow.GetComponent<TwoFramesRay>());
        // Each bullet is expected to deal its 10 power (30 to 20) and be destroyed. Each also
        // leaves one BulletImpact, one spark and one Impact_1 sound, and the camera shaker is
        // moved off zero.
        Host.Run(0.1f);
        Assert.Equal(20f, passed.health);
        Assert.Equal(20f, touched.health);
        Assert.True(fast == null && slow == null);
        Transform effects = GameObject.Find("TemporaryObjectsAccumulator").transform;
        Assert.Equal(2, System.Array.FindAll(effects.GetComponentsInChildren<Transform>(), t => t.name == "BulletImpact(Clone)").Length);
        Assert.Equal(2, System.Array.FindAll(effects.GetComponentsInChildren<Transform>(), t => t.name == "BulletSpark_1[Prefab](Clone)").Length);
        Assert.Equal(2, PlayCount("Impact_1"));
        Assert.NotEqual(Vector3.zero, GameObject.Find("CamerasShaker").transform.localPosition);

        // A missile deals its own power.
        GameObject missile = Prefab("Missile", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(MissileController), typeof(ProjectileCollisionSystem));
        missile.GetComponent<Rigidbody2D>().gravityScale = 0f;
        ProjectileCollisionSystem missileHits = Wire(Object.Instantiate(missile, passed.transform.position, Quaternion.identity), gunner);
        missileHits.GetComponent<MissileController>().SetPower(5f);
        Host.Run(0.1f);
        Assert.Equal(15f, passed.health);
        Assert.True(missileHits == null);

        // An enemy's bullet hits the ship, and a player's bullet passes it by.
        GameObject enemyGunner = new GameObject("EnemyGunner");
        enemyGunner.tag = "EnemyGunner";
        // A bullet from the ship's own gunner leaves its health at 3.
        Fire(ship.transform.position + new Vector3(0f, 0.1f, 0f), 270f, 1f, gunner);
        Host.Run(0.1f);
        Assert.Equal(3f, ship.GetComponent<PlayerHealthSystem>().health);
        // The same bullet from the EnemyGunner sender brings the ship's health to 0: a power of 10
        // against 3 health stops at zero, not below.
        Fire(ship.transform.position + new Vector3(0f, 0.1f, 0f), 270f, 1f, enemyGunner);
        Host.Run(0.1f);
        Assert.Equal(0f, ship.GetComponent<PlayerHealthSystem>().health);
        NoExceptions();
    }

    static int Count(string accumulator, string name)
    {
        // Counts the active descendants of an accumulator with the given name.
        // GetComponentsInChildren includes the accumulator itself and skips inactive objects by
        // default.
        return System.Array.FindAll(GameObject.Find(accumulator).GetComponentsInChildren<Transform>(), t => t.name == name).Length;
    }

    [Fact]
    public void DestroyedEnemiesExplodeShakeScoreAndTellTheAchievements()
    {
        Audio();
        GameObject ship = LoadLevel();
        Achievements(1);
        EnemyDestroyer[] enemies = new EnemyDestroyer[3];
        GameObject attached = new GameObject("Attached");
        // All three enemies at x -3, 0 and 3 carry the same achievement message.
        for (int i = 0; i < 3; i++)
        {
            enemies[i] = Enemy(new Vector3(-3f + 3f * i, 3f, 0f)).GetComponent<EnemyDestroyer>();
            enemies[i].achievementsManager_onDestruction_message = "Achievement0_CrusherKilled";
        }
        // Enemy 0 takes an attached object with it, and enemy 1 uses 0.3 s of mini explosions.
        // Enemy 2 is moved 3 units from the ship, inside its harmful radius of 4.
        enemies[0].attachedGameObjects.Add(attached);
        enemies[1].useMiniExplosionsForStandardDestroy = true;
        enemies[1].miniExplosionsTime = 0.3f;
        EnemyIdentity harmful = enemies[2].GetComponent<EnemyIdentity>();
        harmful.harmfulDestruction = true; harmful.harmfulDestructionRadius = 4f; harmful.harmfulDestructionDamage = 1;
        enemies[2].transform.position = ship.transform.position + new Vector3(3f, 0f, 0f);
        Host.Frame();

        // Right after DestroySelf, time is stopped (timeScale 0) and the main camera's grayscale
        // is on. One frame later both the enemy and its attached object are gone.
        enemies[0].DestroySelf();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Camera.main.GetComponent<Colorful.Grayscale>().enabled);
        Host.Frame();
        Assert.True(enemies[0] == null && attached == null);
        // The kill leaves 3 explosion effects, 5 score points, a score emitter showing 15, a
        // shaker intensity of 0.5 and one Explosion sound.
        Assert.Equal(3, Count("TemporaryObjectsAccumulator", "EnemyExplosion_1[Prefab](Clone)"));
        Assert.Equal(5, GameObject.Find("ScorePointsAccumulator").transform.childCount);
        Assert.Equal("15", GameObject.Find("DestroyedScoreEmittersAccumulator").GetComponentInChildren<TextMesh>().text);
        Assert.Equal(0.5f, GameObject.Find("CamerasShaker").GetComponent<Shaker>().intensity);
        Assert.Equal(1, PlayCount("Explosion"));

        // The mini explosions come first, the collider off; the real destruction follows.
        Host.Run(0.2f);
        // With mini explosions the collider is switched off at once. After 0.15 s the enemy still
        // exists, Explosion_1 has played twice, and Explosion is still at the single play from
        // enemy 0.
        enemies[1].DestroySelf();
        Assert.False(enemies[1].GetComponent<Collider2D>().enabled);
        Host.Run(0.15f);
        Assert.True(enemies[1] != null);
        Assert.Equal(new[] { 2, 1 }, new[] { PlayCount("Explosion_1"), PlayCount("Explosion") });
        // After 0.4 s more, past the 0.3 s mini-explosion time, the enemy is gone, with one more
        // Explosion_1 and one more Explosion.
        Host.Run(0.4f);
        Assert.True(enemies[1] == null);
        Assert.Equal(new[] { 3, 2 }, new[] { PlayCount("Explosion_1"), PlayCount("Explosion") });

        // Without effects, the mini-explosions path keeps to the request.
        EnemyDestroyer quiet = Enemy(new Vector3(3f, 3f, 0f)).GetComponent<EnemyDestroyer>();
        quiet.useMiniExplosionsForStandardDestroy = true;
        quiet.miniExplosionsTime = 0.1f;
        Host.Frame();
        // The sound total is taken before the call. DestroySelfWithoutEffects must leave it
        // unchanged even with mini explosions on, and the enemy must still be gone within 0.25 s.
        int sounds = PlayCount("Explosion_1") + PlayCount("Explosion");
        quiet.DestroySelfWithoutEffects();
        Host.Run(0.25f);
        Assert.True(quiet == null);
        Assert.Equal(sounds, PlayCount("Explosion_1") + PlayCount("Explosion"));

        // Harmful destruction hits a ship within its radius; the third x3 kill unlocks the log.
        enemies[2].DestroySelf();
        Assert.Equal(2f, ship.GetComponent<PlayerHealthSystem>().health);
        Host.Frame();
        Assert.Equal(1, PlayerPrefs.GetInt("Achievement0_Unlocked"));

        NoExceptions();
    }

    [Fact]
    public void EnemyGunnersFireWavesOnTheirControllersTimer()
    {
        Audio();
        LoadLevel();
        GameObject bullet = Level.BulletPrefab();
        // The level's bullet prefab is changed in place: imprecision 10 spreads the shots up to 10
        // degrees either side of 270, hence the 260 to 280 check.
        bullet.GetComponent<ProjectileIdentifier>().imprecision = 10f;
        bullet.GetComponent<ProjectileIdentifier>().rate = 10f;
        // The enemy missile is built from components, with gravity off, at speed 4 and rate 1.
        GameObject missile = Prefab("EnemyMissile", typeof(Rigidbody2D), typeof(MissileController), typeof(ProjectileIdentifier), typeof(ProjectileCollisionSystem));
        missile.GetComponent<Rigidbody2D>().gravityScale = 0f;
        missile.GetComponent<ProjectileIdentifier>().speed = 4f;
        missile.GetComponent<ProjectileIdentifier>().rate = 1f;
        EnemyGunner gunner = Spawn<EnemyGunner>("Shooter", g =>
        {
            g.tag = "EnemyGunner";
            g.targetRigidbody = g.gameObject.AddComponent<Rigidbody2D>();
            g.targetRigidbody.gravityScale = 0f;
            // The first slot fires bullets down (270) and the second fires missiles left (180),
            // each spawned 0.5 from the gunner at (6,4).
            g.ejectorSlots.Add(new EnemyGunner.EjectorSlot { projectile = bullet, propulsionAngle = 270f, spawnAngle = 270f, spawnRadius = 0.5f });
            g.ejectorSlots.Add(new EnemyGunner.EjectorSlot { projectile = missile, propulsionAngle = 180f, spawnAngle = 180f, spawnRadius = 0.5f });
        });
        gunner.transform.position = new Vector3(6f, 4f, 0f);
        int waves = 0;
        Spawn<EnemyGunnerController>("Controller", c =>
        {
            // Settings: a 0.2 s delay, 0.3 s of shooting, a 0.5 s loop and two waves. The listener
            // counts each wave start.
            c.gunner = gunner; c.delay = 0.2f; c.shootTime = 0.3f; c.loopTime = 0.5f; c.wavesNumber = 2;
            c.onStartShooting_event.AddListener(() => waves++);
        });
        Transform fired = GameObject.Find("BulletsAccumulator_Enemies").transform;

        // Nothing is fired in the first 0.15 s, inside the 0.2 s delay. By 0.55 s the first wave
        // has fired 3 to 5 bullets, each with one Shot sound, plus a missile moving at (-4,0).
        Host.Run(0.15f);
        Assert.Equal(0, fired.childCount);
        Host.Run(0.4f);
        int firstWave = fired.GetComponentsInChildren<BulletController>().Length;
        Assert.InRange(firstWave, 3, 5);
        Assert.All(fired.GetComponentsInChildren<BulletController>(), b => Assert.InRange(b.GetPropulsionAngle(), 260f, 280f));
        Assert.Equal(firstWave, PlayCount("Shot"));
        MissileController rocket = fired.GetComponentInChildren<MissileController>();
        Assert.Equal(new Vector2(-4f, 0f), rocket.GetVelocity());
        // At 0.95 s there are no new bullets, and the missile has flown left from about x 5.5 into
        // the 1.5 to 3 range.
        Host.Run(0.4f);
        Assert.Equal(firstWave, fired.GetComponentsInChildren<BulletController>().Length);
        Assert.InRange(rocket.transform.position.x, 1.5f, 3f);
        // By 1.45 s the second wave has started, and its shot total lies within one of twice the
        // first wave. After another 0.5 s no more shots come, since both waves are used.
        Host.Run(0.5f);
        Assert.Equal(2, waves);
        int total = PlayCount("Shot");
        Assert.InRange(total, 2 * firstWave - 1, 2 * firstWave + 1);
        Host.Run(0.5f);
        Assert.Equal(total, PlayCount("Shot"));

        // An endless controller's timer goes with it.
        int endlessWaves = 0;
        // wavesNumber is left unset here, and this controller keeps looping: with 0.2 s of
        // shooting and a 0.5 s loop, two waves start within 0.8 s.
        EnemyGunnerController endless = Spawn<EnemyGunnerController>("Endless", c => { c.gunner = gunner; c.shootTime = 0.2f; c.loopTime = 0.5f; c.onStartShooting_event.AddListener(() => endlessWaves++); });
        Host.Run(0.8f);
        Assert.Equal(2, endlessWaves);
        // Destroying the controller's object is expected to stop its timer, so no wave starts in
        // the following second.
        Object.Destroy(endless.gameObject);
        Host.Run(1f);
        Assert.Equal(2, endlessWaves);
        NoExceptions();
    }

    [Fact]
    public void EnemyKindsRunTheirPatterns()
    {
        Audio();
        GameObject ship = LoadLevel();
        // The EnemyTarget prefab is registered as the resource named EnemyTarget. The three
        // accumulators are created by name, one of them under the ship.
        GameObject marker = Prefab("EnemyTarget", typeof(EnemyTarget));
        Host.AddResource("EnemyTarget", marker);
        new GameObject("EnemiesTargetsAccumulator_World");
        Child("EnemiesTargetsAccumulator_Aircraft", ship.transform);
        new GameObject("EnemiesHelperObjectsAccumulator");

        // The bomber: tinted and grown as it nears the ship, then it detonates beside it.
        GameObject bomber = Enemy(new Vector3(0f, 2f, 0f));
        bomber.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -2f);
        bomber.GetComponent<EnemyIdentity>().harmfulDestruction = true;
        bomber.GetComponent<EnemyIdentity>().harmfulDestructionRadius = 1.5f;
        bomber.GetComponent<EnemyIdentity>().harmfulDestructionDamage = 1;
        Child("FlickeringLight_1", bomber.transform);
        Child("FlickeringLight_2", bomber.transform);
        bomber.AddComponent<GoToTarget>();
        BomberBehavior bombing = bomber.AddComponent<BomberBehavior>();
        bombing.minDistance = 2f; bombing.maxDistance = 5f; bombing.proximityFinalScale = 2f; bombing.flickeringLightSoundGroupName = "Beep";
        bombing.proximityGradient.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.red, 1f) }, new[] { new GradientAlphaKey(1f, 0f) });
        // The tracer: it homes once level with the ship, until it passes it.
        GameObject tracer = Enemy(new Vector3(4f, -1f, 0f));
        tracer.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -4f);
        tracer.GetComponent<EnemyIdentity>().contactDamage = 0;
        GoToTarget homing = tracer.AddComponent<GoToTarget>();
        homing.velocityDriftAngularSpeed = 720f;
        homing.enabled = false;
        tracer.AddComponent<TracerBehavior>().verticalDistanceToTriggerGoToTarget = 0.5f;
        Host.Frame();
        // After one frame, a marker named after the enemy plus _Target sits under the world
        // targets accumulator.
        Assert.Equal("Enemy(Clone)_Target", GameObject.Find("EnemiesTargetsAccumulator_World").transform.GetChild(0).name);
        // At 0.5 s the bomber has grown to between 1.2 and 1.5 and its green channel has fallen to
        // between 0.5 and 0.8. Beep has played, and the tracer, now level with the ship, has its
        // homing on.
        Host.Run(0.5f);
        Assert.InRange(bomber.transform.localScale.x, 1.2f, 1.5f);
        Assert.InRange(bomber.GetComponent<SpriteRenderer>().color.g, 0.5f, 0.8f);
        Assert.True(PlayCount("Beep") >= 1);
        Assert.True(homing.enabled);
        // After 1.2 s more the tracer has passed the ship, its homing is off again and it is left
        // of x 0. After another second the bomber has detonated and the ship is at 2.
        Host.Run(1.2f);
        Assert.False(homing.enabled);
        Assert.True(tracer.transform.position.x < 0f);
        Host.Run(1f);
        Assert.True(bomber == null);
        Assert.Equal(2f, ship.GetComponent<PlayerHealthSystem>().health);

        // The ringer closes its fragments on the ship, dashes across and falls apart.
        GameObject ringer = Enemy(new Vector3(0f, 0f, 0f));
        RingerBehavior ring = ringer.AddComponent<RingerBehavior>();
        // Four fragments sit 3 units out at 0, 90, 180 and 270 degrees, each turned to its own
        // angle.
        for (int i = 0; i < 4; i++)
        {
            GameObject fragment = Child("Fragment_" + i, ringer.transform);
            fragment.transform.localPosition = 3f * (Vector3)HelperFunctions.GetVector(90f * i);
            fragment.transform.localEulerAngles = new Vector3(0f, 0f, 90f * i);
            fragment.AddComponent<SpriteRenderer>();
            ring.fragments.Add(fragment);
        }
        ring.offsetFromCenter = 1f; ring.gettingNear_duration = 0.3f; ring.moving_delay = 0.2f; ring.moving_radius = 4f; ring.moving_speed = 20f;
        ring.disappearing_delay = 0.1f; ring.disappearing_duration = 0.3f; ring.disappearing_offset = 2f;
        ring.movementLine = Child("MovementLine", ringer.transform); ring.movementDestination = Child("MovementDestination", ringer.transform);
        ring.movementLine.SetActive(false); ring.movementDestination.SetActive(false);
        ring.attaching_soundGroupName = "Attach"; ring.moving_soundGroupName = "Dash"; ring.detaching_soundGroupName = "Detach";
        // The spiral pulses its fragments out and back, then goes.
        GameObject spiral = Enemy(new Vector3(0f, 0f, 0f));
        // The spiral spawns 4 fragments at radius 2 that move toward an offset of 1 over 0.3 s.
        SpiralBehavior spiralling = spiral.AddComponent<SpiralBehavior>();
        spiralling.spiralFragment_prefab = Prefab("SpiralFragment");
        spiralling.fragmentsNumber = 4; spiralling.spawnRadius = 2f; spiralling.offsetFromCenter = 1f; spiralling.fragmentsMovement_duration = 0.3f;
        // At 0.35 s the first fragment has closed to offset 1 along its direction, (1,0). The
        // ringer has moved to (0,-3) and its destination marker shows at (0,4). The spiral's 4
        // fragments lie between 1 and 1.2 from its centre.
        Host.Run(0.35f);
        Assert.Equal(new Vector3(1f, 0f, 0f), ring.fragments[0].transform.localPosition);
        Assert.Equal(new Vector3(0f, -3f, 0f), ringer.transform.position);
        Assert.True(ring.movementDestination.activeSelf);
        Assert.Equal(new Vector3(0f, 4f, 0f), ring.movementDestination.transform.position);
        Assert.Equal(4, System.Array.FindAll(spiral.GetComponentsInChildren<Transform>(), t => t.name == "SpiralFragment(Clone)").Length);
        Assert.InRange(spiral.transform.Find("SpiralFragment(Clone)").localPosition.magnitude, 1f, 1.2f);
        Host.Run(0.3f);
        // By 0.65 s Attach and Dash have each played once. One fragment is then destroyed, and
        // within 0.8 s both enemies are gone, with Detach played once.
        Assert.Equal(new[] { 1, 1 }, new[] { PlayCount("Attach"), PlayCount("Dash") });
        Object.Destroy(ring.fragments[0]);
        Host.Run(0.8f);
        Assert.True(spiral == null);
        Assert.Equal(1, PlayCount("Detach"));
        Assert.True(ringer == null);

        // The radical bouncer lays rays between the borders until a cast misses.
        int borders = LayerMask.NameToLayer("Borders");
        // Walls 1 wide and 10 tall at x -4 and 4, on the Borders layer, put their inner faces at x
        // -3.5 and 3.5.
        foreach (float x in new[] { -4f, 4f })
        {
            BoxCollider2D wall = Spawn<BoxCollider2D>("Wall", w => { w.size = new Vector2(1f, 10f); w.gameObject.layer = borders; });
            wall.transform.position = new Vector3(x, 0f, 0f);
        }
        new GameObject("Rays");
        // The bouncer casts only against the Borders mask and adds a ray to the Rays object every
        // 0.1 s.
        RadicalBouncerBehavior bouncer = Spawn<RadicalBouncerBehavior>("Bouncer", b => { b.bordersLayerMask = 1 << borders; b.rayPrefab = Prefab("Ray"); b.raysAccumulatorName = "Rays"; b.rayCreation_delay = 0.1f; });
        bouncer.transform.eulerAngles = new Vector3(0f, 0f, 30f);
        // After a second there are 3 rays. Ray 1 lies on the right wall's face at x 3.5 and y 2.5
        // * tan 30°. It is turned to 150 degrees, the 30-degree heading mirrored off a vertical
        // wall (180 - 30).
        Host.Run(1f);
        Transform rays = GameObject.Find("Rays").transform;
        Assert.Equal(3, rays.childCount);
        Assert.Equal(3.5f, rays.GetChild(1).position.x, 3);
        Assert.Equal(2.5f * Mathf.Sin(30f * Mathf.Deg2Rad) / Mathf.Cos(30f * Mathf.Deg2Rad), rays.GetChild(1).position.y, 3);
        Assert.Equal(150f, rays.GetChild(1).eulerAngles.z, 2);
        NoExceptions();
    }

    [Fact]
    public void OffscreenBordersLayerProjectilesAndDestroyLeavingEnemies()
    {
        Audio();
        LoadLevel();
        // The top border is a trigger 20 wide at y 6, covering y 5.5 to 6.5.
        OffscreenDestroyer border = Spawn<OffscreenDestroyer>("TopBorder", b => { b.tag = "OffscreenDestroyer"; BoxCollider2D box = b.gameObject.AddComponent<BoxCollider2D>(); box.isTrigger = true; box.size = new Vector2(20f, 1f); });
        border.transform.position = new Vector3(0f, 6f, 0f);
        // The enemy comes down from y 8 at 4 a second, and the player bullet goes up from (3,4) at
        // 4 a second.
        GameObject enemy = Enemy(new Vector3(0f, 8f, 0f));
        enemy.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, -4f);
        enemy.AddComponent<OffscreenDestroyFlag>().offscreenDestructionDelay = 0.2f;
        BulletController bullet = Fire(new Vector3(3f, 4f, 0f), 90f, 4f, GameObject.Find("Aircraft/Gunners/Gunners_ShieldON/Gunner_0"));
        bullet.tag = "PlayerBullet";

        // At 0.5 s the bullet is at about y 6, inside the border, so its layer is
        // OffscreenCollisionOnly and TwoFramesRay is off. At 1 s it has left the border and both
        // are restored, and the enemy, now below the border, has its flag set.
        Host.Run(0.5f);
        Assert.Equal(LayerMask.NameToLayer("OffscreenCollisionOnly"), bullet.gameObject.layer);
        Assert.False(bullet.GetComponent<TwoFramesRay>().enabled);
        Host.Run(0.5f);
        Assert.True(enemy.GetComponent<OffscreenDestroyFlag>().GetFlag());
        Assert.Equal(LayerMask.NameToLayer("PlayerProjectiles"), bullet.gameObject.layer);
        Assert.True(bullet.GetComponent<TwoFramesRay>().enabled);

        // Back out through the border: destroyed after the delay.
        enemy.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 4f);
        Host.Run(0.35f);
        Assert.True(enemy != null);
        Assert.True(enemy.GetComponent<OffscreenDestroyFlag>().IsOffscreen());
        Host.Run(0.2f);
        Assert.True(enemy == null);
        NoExceptions();
    }
}
