/*
 * Exercises the player ship's components in a simulated engine host, from movement and input
 * handling through firing, pickups, damage, engine effects and focus mode. Each test either loads
 * the level or spawns components, setting their fields in spawn initializers. It then drives input
 * through the host's axes and keys and advances time with Run or Frame. Finally it asserts
 * positions, active states, tween results, sound play counts and stored preferences. Most tests
 * end with NoExceptions after their frames have run.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class PlayerTests : EngineTest
{
    [Fact]
    public void ShipMovesAtItsSpeedAlongTheNormalizedInput()
    {
        // The ship gets a body with gravity off and a collider, so only the input moves it.
        MovementModule ship = Spawn<MovementModule>("Aircraft", m =>
        {
            m.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
            m.gameObject.AddComponent<CircleCollider2D>();
        });
        Host.SetAxis("Horizontal", 1f);
        Host.Run(1f);
        // One second at full Horizontal axis moves 5 units, so the unshot speed here is 5 units a
        // second.
        Assert.Equal(5f, ship.transform.position.x, 2);

        // Shooting speed is slower; the axis plus the d-pad button give the same unit direction.
        ship.SwitchToShootingON();
        Host.Press(KeyCode.JoystickButton15);
        Host.Run(1f);
        // While shooting the second covers 2.5 units, from 5 to 7.5. The raw vector (2, 0) sums
        // the axis and the d-pad button, and is normalized before the speed is applied.
        Assert.Equal(7.5f, ship.transform.position.x, 2);
        Assert.Equal(new Vector2(2f, 0f), ship.movementVector);

        Host.Release(KeyCode.JoystickButton15);
        Host.SetAxis("Horizontal", 0.3f);
        Host.SetAxis("Vertical", 0.3f);
        // A speed of 2 is set explicitly for the diagonal check.
        ship.SetSpeed(2f);
        Host.Run(1f);
        // The input (0.3, 0.3) normalizes to about (0.707, 0.707). At speed 2 for one second that
        // adds sqrt(2) on each axis, so a small diagonal push still moves at the full set speed.
        Assert.Equal(7.5f + Mathf.Sqrt(2f), ship.transform.position.x, 2);
        Assert.Equal(Mathf.Sqrt(2f), ship.transform.position.y, 2);
        NoExceptions();
    }

    [Fact]
    public void InputBundles_EachPushOfTheAxisGivesOneKeyDown()
    {
        int downs = 0;
        Host.SetAxis("Vertical", -1f);
        // Three frames with the axis held at -1 count only one key-down. GetKeyDown is true only
        // on the frame the Down bundle turns on.
        for (int frame = 0; frame < 3; frame++) { Host.Frame(); if (InputBundle.GetKeyDown(KeyCodeBundles.Down)) downs++; }
        Assert.True(InputBundle.GetKey(KeyCodeBundles.Down));
        Assert.False(InputBundle.GetKey(KeyCodeBundles.Up));
        // Returning the axis to 0 gives a key-up frame, with no key-down on it.
        Host.SetAxis("Vertical", 0f);
        Host.Frame();
        Assert.True(InputBundle.GetKeyUp(KeyCodeBundles.Down));
        Assert.False(InputBundle.GetKeyDown(KeyCodeBundles.Down));
        // A half push of -0.5 still counts as Down and gives the second key-down.
        Host.SetAxis("Vertical", -0.5f);
        Host.Frame();
        if (InputBundle.GetKeyDown(KeyCodeBundles.Down)) downs++;
        Assert.Equal(2, downs);

        // The Z key feeds the Fire bundle: key-down on the first frame only, held after that.
        Host.Press(KeyCode.Z);
        Host.Frame();
        Assert.True(InputBundle.GetKeyDown(KeyCodeBundles.Fire));
        Host.Frame();
        Assert.False(InputBundle.GetKeyDown(KeyCodeBundles.Fire));
        Assert.True(InputBundle.GetKey(KeyCodeBundles.Fire));
    }

    [Fact]
    public void FireShootsWavesOfBulletsAndMissilesThatMove()
    {
        Audio();
        GameObject ship = LoadLevel();
        PlayerGunner gunner = GameObject.Find("Aircraft/Gunners/Gunners_ShieldON/Gunner_0").GetComponent<PlayerGunner>();
        // A missile prefab is built from components and added as a second ejector slot on the
        // first gunner. It spawns 0.5 out at angle 0 and propels at -90 degrees. It has speed 5,
        // power 40, one shot a second and a lifespan of 2 seconds.
        GameObject missile = Prefab("Missile", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(MissileController), typeof(ProjectileIdentifier), typeof(ProjectileCollisionSystem));
        missile.GetComponent<Rigidbody2D>().gravityScale = 0f;
        ProjectileIdentifier missileIdentity = missile.GetComponent<ProjectileIdentifier>();
        missileIdentity.rate = 1f; missileIdentity.speed = 5f; missileIdentity.power = 40f; missileIdentity.lifeSpan = 2f;
        gunner.ejectorSlots.Add(new PlayerGunner.EjectorSlot { projectile = missile, propulsionAngle = -90f, spawnAngle = 0f, spawnRadius = 0.5f });
        MovementModule movement = ship.GetComponent<MovementModule>();
        Transform bullets = GameObject.Find("BulletsAccumulator_Player").transform;

        Host.Press(KeyCode.Z);
        Host.Run(0.2f);
        // While firing, the ship's speed is 2.5. It returns to 5 once the wave is over.
        Assert.Equal(2.5f, movement.GetSpeed());
        BulletController first = bullets.GetChild(0).GetComponent<BulletController>();
        MissileController rocket = bullets.GetComponentInChildren<MissileController>();
        Assert.Equal(10f, first.GetPower());
        // The level's own bullets have power 10 and a propulsion angle of 90 and move along +y.
        // The missile's velocity is (5, 0), along +x.
        Assert.Equal(90f, first.GetPropulsionAngle());
        Assert.Equal(40f, rocket.GetPower());
        Assert.Equal(new Vector2(5f, 0f), rocket.GetVelocity());
        Vector3 bulletAt = first.transform.position, rocketAt = rocket.transform.position;
        Host.Run(0.4f);
        // After 0.4 s the bullet has moved 18 * 0.4 = 7.2 up and the missile 5 * 0.4 = 2 right,
        // both checked to whole units. The bullet's x is unchanged to three places.
        Assert.Equal(bulletAt.y + 18f * 0.4f, first.transform.position.y, 0);
        Assert.Equal(rocketAt.x + 5f * 0.4f, rocket.transform.position.x, 0);
        Assert.Equal(0f, first.transform.position.x - bulletAt.x, 3);
        // One wave of 0.4 s at 8 a second: the first shot and three more; one missile.
        Assert.Equal(4, bullets.GetComponentsInChildren<BulletController>().Length);
        Assert.Single(bullets.GetComponentsInChildren<MissileController>());
        // One shot sound per bullet of the wave.
        Assert.Equal(4, PlayCount("Shot"));
        Assert.Equal(5f, movement.GetSpeed());

        // Pressing again during a wave queues the next one; the bullets die after their lifespan.
        Host.Release(KeyCode.Z);
        // Z is released for a frame before each press so that the press registers as a new
        // key-down.
        Host.Frame();
        Host.Press(KeyCode.Z);
        Host.Run(0.3f);
        Host.Release(KeyCode.Z);
        Host.Frame();
        Host.Press(KeyCode.Z);
        Host.Run(0.8f);
        // Unity's overloaded equality reports a destroyed object as null. So this shows the first
        // bullet has been destroyed after its lifespan.
        Assert.True(first == null);
        // Counting the first wave's 4 sounds, the two later presses bring the total to 10 to 12
        // shots.
        Assert.InRange(PlayCount("Shot"), 10, 12);

        // The ejectors lean against the ship's movement.
        GunnerInheritVelocity inherit = Spawn<GunnerInheritVelocity>("Inherit", g => { g.targetGunner = gunner; g.targetRigidbody = ship.GetComponent<Rigidbody2D>(); g.maxPropulsionAngleOffset = 20f; g.interpolation_duration = 0.2f; });
        Host.SetAxis("Horizontal", 1f);
        // Half a second of full right input in 0.02 s steps is well past the 0.2 s interpolation,
        // so both slots hold their final leaned angles.
        Host.Run(0.5f, 0.02f);
        Assert.Equal(new[] { -20f, 70f }, new[] { gunner.ejectorSlots[0].propulsionAngle, gunner.ejectorSlots[1].propulsionAngle });
        NoExceptions();
    }

    /// <summary>
    /// Finds a ship part by its path under the root object named Aircraft.
    /// </summary>
    static GameObject ShipPart(string path) { return GameObject.Find("Aircraft/" + path); }

    [Fact]
    public void TouchingAProviderSwitchesTheGunnerAndTellsTheAchievements()
    {
        Audio();
        GameObject ship = LoadLevel();
        AchievementsManager achievements = Achievements(25);
        GunnerSwitcher switcher = ShipPart("Gunners/Gunners_ShieldON/GunnerSwitcher").GetComponent<GunnerSwitcher>();
        // An inactive second gunner is added to the switcher under the same parent, named as the
        // providers' target.
        GameObject second = new GameObject("Gunner_1");
        second.transform.SetParent(switcher.transform.parent);
        second.SetActive(false);
        switcher.gunners_GO.Add(second);
        GameObject loadUp = Prefab("LoadUp");

        GunnerProvider first = null;
        for (int i = 0; i < 8; i++)
        {
            GunnerProvider provider = Spawn<GunnerProvider>("Provider_" + i, p =>
            {
                // Each provider targets Gunner_1, sucks in over 0.2 s, and uses the LoadUp prefab
                // and sound group. It is placed on the ship, so its trigger overlaps the ship at
                // once.
                p.targetGunnerName = "Gunner_1"; p.sucking_duration = 0.2f; p.loadUp_prefab = p.screenLoadUp_prefab = loadUp; p.loadUp_soundGroupName = "LoadUp";
                p.gameObject.AddComponent<SpriteRenderer>();
                p.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
                p.transform.position = ship.transform.position;
            });
            // The cast compares the reference itself, not Unity's destroyed-object null. Without
            // it, first would be reassigned once the earlier provider is destroyed after its 0.2
            // s.
            if ((object)first == null) first = provider;
            Host.Run(0.1f);
            Assert.True(second.activeSelf && !switcher.gunners_GO[0].activeSelf);
            Assert.Equal(1, switcher.activated_gunner_index);
            // At 0.1 s into its 0.2 s suck, each provider has shrunk and faded to between 0.1 and
            // 0.9 in scale and alpha.
            Assert.InRange(provider.transform.localScale.x, 0.1f, 0.9f);
            Assert.InRange(provider.GetComponent<SpriteRenderer>().color.a, 0.1f, 0.9f);
        }
        Host.Run(0.2f);
        // After eight providers, the first is gone, each one played LoadUp once, and Achievement24
        // is stored as unlocked.
        Assert.True(first == null);
        Assert.Equal(8, PlayCount("LoadUp"));
        Assert.Equal(1, PlayerPrefs.GetInt("Achievement24_Unlocked"));
        // Finishing level 5 after the switch to Gunner_1 leaves Achievement7's flag at 0.
        achievements.Achievement6_Level_5_Finished(new LevelStartEndTriggerer.AchievementTriggered_Boolean());
        Assert.Equal(0, PlayerPrefs.GetInt("Achievement7_HasntChangedDefaultGunner"));

        // A wrapper matures when another wrapper touches it, and releases its provider.
        GameObject wrapped = Prefab("WrappedProvider");
        GunnerProviderWrapper[] wrappers = new GunnerProviderWrapper[2];
        for (int i = 0; i < 2; i++)
            wrappers[i] = Spawn<GunnerProviderWrapper>("Wrapper_" + i, w =>
            {
                w.tag = "GunnerProviderWrapper"; w.mature_collisionLayerName = "MatureWrappers"; w.gunnerProvider_prefab = wrapped;
                w.immature_GO = new GameObject("Immature"); w.mature_GO = new GameObject("Mature"); w.mature_GO.SetActive(false);
                w.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
                w.gameObject.AddComponent<CircleCollider2D>();
                // The two wrappers sit 0.5 apart at x = 20, close enough to touch each other.
                w.transform.position = new Vector3(20f + 0.5f * i, 0f, 0f);
            });
        Host.Run(0.5f);
        Assert.True(wrappers[0].mature_GO.activeSelf && !wrappers[0].immature_GO.activeSelf);
        // The second wrapper is moved onto the MatureWrappers layer.
        Assert.Equal(LayerMask.NameToLayer("MatureWrappers"), wrappers[1].gameObject.layer);
        wrappers[0].InstantiateGunnerProvider();
        // The released provider is placed at the first wrapper's position.
        Assert.Equal(new Vector3(20f, 0f, 0f), GameObject.Find("WrappedProvider(Clone)").transform.position);
        NoExceptions();
    }

    [Fact]
    public void HitsLowerHealthFlashAndProtectUntilTheShipDies()
    {
        Audio();
        GameObject ship = LoadLevel();
        // One frame lets the loaded components start before the first hit.
        Host.Frame();
        PlayerCollisionSystem collisions = ship.GetComponent<PlayerCollisionSystem>();
        PlayerHealthSystem health = ship.GetComponent<PlayerHealthSystem>();
        PlayerShield shield = ShipPart("Shields").GetComponent<PlayerShield>();
        SpriteRenderer flash = ShipPart("Aircraft [FlashVersion]").GetComponent<SpriteRenderer>();
        Collider2D collider = ship.GetComponent<Collider2D>();
        GameObject gunners = ShipPart("Gunners");
        Camera camera = Camera.main;
        Assert.False(shield.transform.GetChild(0).gameObject.activeSelf);

        // A hit of 1 takes health from 3 to 2. It sets the time scale to 0, turns on the camera's
        // glitch effect and disables the ship's collider.
        collisions.Hit(1f, camera.gameObject);
        Assert.Equal(2f, health.health);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(camera.GetComponent<Colorful.Glitch>().enabled);
        Assert.False(collider.enabled);
        Host.Frame();
        Assert.Equal(1f, flash.color.a);
        // A second hit during the protection leaves health at 2.
        collisions.Hit(1f, camera.gameObject);
        Assert.Equal(2f, health.health);
        // The flash has faded to 0 after 0.5 s, but the collider stays off. It is back on 1.2 s
        // later, with the ship sprite fully opaque.
        Host.Run(0.5f);
        Assert.Equal(0f, flash.color.a);
        Assert.False(collider.enabled);
        Host.Run(1.2f);
        Assert.True(collider.enabled);
        Assert.Equal(1f, ship.GetComponent<SpriteRenderer>().color.a);

        // Healing keeps the shield; the shield takes the next hit.
        shield.EnableShield();
        Assert.True(shield.transform.GetChild(0).gameObject.activeSelf);
        // Healing by 1 raises health to 3 and leaves the shield active.
        health.AlterHealth(1f);
        Assert.True(shield.shieldActivated);
        Assert.Equal(3f, health.health);
        // The shield takes this hit in place of health and is switched off.
        collisions.Hit(1f, camera.gameObject);
        Assert.Equal(3f, health.health);
        Assert.False(shield.shieldActivated || shield.transform.GetChild(0).gameObject.activeSelf);

        // The last hit: the ship explodes, the final score shows, the ship goes.
        Host.Run(2f);
        // A hit of 5 against 3 health leaves exactly 0, not -2.
        collisions.Hit(5f, camera.gameObject);
        Assert.Equal(0f, health.health);
        Assert.False(gunners.activeSelf);
        Host.Run(0.5f);
        Assert.True(ship == null);
        Assert.NotNull(GameObject.Find("TemporaryObjectsAccumulator/AircraftExplosion(Clone)"));
        Assert.Equal(1, PlayCount("ShipExplosion"));
        // The final score text is shown at font size 39.
        Assert.Equal(39, GameObject.Find("ScoreText").GetComponent<UnityEngine.UI.Text>().fontSize);
        NoExceptions();
    }

    [Fact]
    public void ShieldPickupsHomeOnTheShipAndTurnTheShieldOn()
    {
        GameObject ship = LoadLevel();
        PlayerShield shield = ShipPart("Shields").GetComponent<PlayerShield>();
        GameObject pickup = Prefab("ShieldProvider", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Kick), typeof(GoToTarget), typeof(ShieldProvider));
        pickup.GetComponent<Rigidbody2D>().gravityScale = 0f;
        Kick kick = pickup.GetComponent<Kick>();
        // The pickup is kicked at 6 relative to the Aircraft's rotation, then homes on the
        // Aircraft.
        kick.kick = true; kick.impulsiveStartingVelocity = 6f; kick.rotationRelativeGameObject_name = "Aircraft";
        pickup.GetComponent<GoToTarget>().targetName = "Aircraft";
        ShieldProvider provider = pickup.GetComponent<ShieldProvider>();
        // Velocity shifts of 720 and 90 apply at distances 1 and 5 from the ship, and pickups
        // spawn 3 out.
        provider.spawningRadius = 3f; provider.distanceFromAircraft_1 = 1f; provider.velocityShift_1 = 720f; provider.distanceFromAircraft_2 = 5f; provider.velocityShift_2 = 90f;
        provider.sucking_duration = 0.3f;
        provider.worldCollider = pickup.AddComponent<CircleCollider2D>();
        provider.worldCollider.isTrigger = true;
        provider.attachedSpriteRenderers.Add(pickup.GetComponent<SpriteRenderer>());
        ShieldSpawner spawner = Spawn<ShieldSpawner>("ShieldSpawner", s => { s.shieldProvider_prefab = pickup; s.spawnPeriod = 1f; });

        // With a 1 s period, 1.05 s gives exactly one spawn. It is measured 2.5 to 3 units from
        // the origin.
        Host.Run(1.05f);
        GameObject spawned = GameObject.Find("ShieldProvider(Clone)");
        Assert.InRange(((Vector2)spawned.transform.position).magnitude, 2.5f, 3f);
        // While paused, the pickup reaches the ship within 1.5 s, is destroyed and turns the
        // shield on. No new one appears over the next 3 s.
        spawner.PauseSpawner();
        Host.Run(1.5f);
        Assert.True(spawned == null);
        Assert.True(shield.shieldActivated);
        Assert.Null(GameObject.Find("ShieldProvider(Clone)"));
        Host.Run(1.5f);
        Assert.Null(GameObject.Find("ShieldProvider(Clone)"));
        // After resuming, none appears in 0.9 s and one appears by 1.1 s, so a full period passes
        // after the resume.
        spawner.ResumeSpawner();
        Host.Run(0.9f);
        Assert.Null(GameObject.Find("ShieldProvider(Clone)"));
        Host.Run(0.2f);
        Assert.NotNull(GameObject.Find("ShieldProvider(Clone)"));
        NoExceptions();
    }

    [Fact]
    public void EngineThrustAndLeanFollowTheShip()
    {
        Audio();
        GameObject ship = LoadLevel();
        PlayerEngineThrust thrust = ship.GetComponent<PlayerEngineThrust>();
        GameObject flame = new GameObject("Flame"), trail = new GameObject("Trail");
        // Flame and trail start at zero scale, and the enable tween grows them.
        flame.transform.localScale = trail.transform.localScale = Vector3.zero;
        thrust.tweenedObjects_1.Add(flame);
        thrust.tweenedObjects_2.Add(trail);
        thrust.enable_duration = thrust.disable_duration = 0.2f;
        thrust.shakeIntensity = 0.3f;
        Host.Frame();
        thrust.engineEnable_soundGroup = new GameObject("EngineOn");
        thrust.engineIdle_soundGroup = new GameObject("EngineIdle");
        thrust.engineDisable_soundGroup = new GameObject("EngineOff");
        thrust.engineDisable_idleSoundFadeOutDuration = 0.5f;
        Shaker shaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();
        MovementChangeLean lean = ship.AddComponent<MovementChangeLean>();
        lean.goingBackTween_duration = 0.5f;
        lean.goingBackTween_easeType = Ease.Linear;
        // The ship starts at z = 90, the angle the lean turns back to.
        ship.transform.localEulerAngles = new Vector3(0, 0, 90);

        thrust.Enable();
        Host.Run(0.3f);
        Assert.True(thrust.accumulator.activeSelf);
        // After 0.3 s, past the 0.2 s enable tween, the flame is at (1, 1, 0) and the camera
        // shaker is offset.
        Assert.Equal(new Vector3(1, 1, 0), flame.transform.localScale);
        Assert.NotEqual(Vector3.zero, shaker.transform.localPosition);
        Assert.Equal(new[] { 1, 1 }, new[] { PlayCount("EngineOn"), PlayCount("EngineIdle") });
        // The idle voice is taken from under MasterAudio to follow its fade after Disable.
        AudioSource idle = GameObject.Find("MasterAudio/EngineIdle").GetComponent<AudioSource>();
        thrust.Disable();
        Host.Run(0.3f);
        // After Disable the shake stops and the flame returns to zero. The trail keeps x = 1 while
        // its y shrinks to 0.
        Assert.Equal(Vector3.zero, shaker.transform.localPosition);
        Assert.Equal(new Vector3(0, 0, 0), flame.transform.localScale);
        Assert.Equal(new Vector3(1, 0, 0), trail.transform.localScale);
        Assert.False(thrust.accumulator.activeSelf);
        Assert.Equal(1, PlayCount("EngineOff"));
        Host.Run(0.3f);
        // 0.6 s after Disable, past the 0.5 s idle fade-out, the idle sound is stopped at volume
        // 0.
        Assert.False(idle.isPlaying);
        Assert.Equal(0f, idle.volume);
        // Resumed and faded in, the idle sound plays at its own pitch again.
        thrust.PlayEngineIdleSound();
        thrust.FadeInEngineIdleSound();
        Host.Run(0.6f);
        Assert.True(idle.isPlaying);
        Assert.Equal(new[] { 1f, 1f }, new[] { idle.volume, idle.pitch });

        // Moving right, stopping and turning left tilts the ship, which then turns back to 90.
        Host.SetAxis("Horizontal", 1f);
        Host.Run(0.5f, 0.02f);
        Host.SetAxis("Horizontal", 0f);
        Host.Run(0.04f, 0.02f);
        Host.SetAxis("Horizontal", -1f);
        Host.Run(0.02f, 0.02f);
        Host.SetAxis("Horizontal", 0f);
        Host.Run(0.04f, 0.02f);
        Assert.InRange(ship.transform.localEulerAngles.z, 60f, 80f);
        // A quarter second into the way back, the Linear ease is half way from the 67.5 lean.
        Host.Frame(0.23f);
        // Linear over 0.5 s, a quarter second covers half of the 22.5 degrees back: 67.5 + 11.25 =
        // 78.75.
        Assert.Equal(78.75f, ship.transform.localEulerAngles.z, 0.01f);
        Host.Run(0.6f);
        Assert.Equal(90f, ship.transform.localEulerAngles.z, 2);

        // Enabled again while a Disable still shrinks and fades: the thrust stays shown, and its
        // new idle sound plays on.
        thrust.Enable();
        Host.Run(0.3f);
        thrust.Disable();
        Host.Run(0.1f);
        thrust.Enable();
        Transform voices = GameObject.Find("MasterAudio").transform;
        // The last child under MasterAudio is taken as the idle voice started by the latest
        // Enable.
        AudioSource freshIdle = voices.GetChild(voices.childCount - 1).GetComponent<AudioSource>();
        Host.Run(0.6f);
        Assert.True(thrust.accumulator.activeSelf);
        Assert.Equal(new Vector3(1, 1, 0), flame.transform.localScale);
        Assert.True(freshIdle.isPlaying);
        // Two fade-outs in a row, then a fade-in: back to the volume before the first.
        thrust.FadeOutEngineIdleSound(0.4f);
        Host.Run(0.2f);
        thrust.FadeOutEngineIdleSound(0.4f);
        thrust.FadeInEngineIdleSound();
        Host.Run(0.6f);
        Assert.Equal(1f, freshIdle.volume);
        // A thrust enabled without its idle sound is disabled without one.
        PlayerEngineThrust quiet = Spawn<PlayerEngineThrust>("Quiet", t =>
        {
            // The quiet thrust gets its own hidden accumulator and the level's shaker, and shares
            // the three sound groups.
            t.accumulator = new GameObject("QuietThrust");
            t.accumulator.SetActive(false);
            t.camerasShaker = shaker;
            t.engineEnable_soundGroup = thrust.engineEnable_soundGroup; t.engineIdle_soundGroup = thrust.engineIdle_soundGroup; t.engineDisable_soundGroup = thrust.engineDisable_soundGroup;
        });
        quiet.Enable(true, false);
        quiet.Disable();
        Host.Frame();
        // One frame after Disable, the accumulator is hidden even though no idle sound was
        // started.
        Assert.False(quiet.accumulator.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void FocusModeShowsWhileShootingWhenTheOptionIsOn()
    {
        LoadLevel();
        OptionsUserPreferences options = Spawn<OptionsUserPreferences>("Options");
        // The compression effect starts disabled; showing focus mode enables it.
        _2dxFX_CompressionFX compression = Spawn<_2dxFX_CompressionFX>("Compression", c => c.enabled = false);
        FocusMode focus = Spawn<FocusMode>("FocusMode", f =>
        {
            f.grid = new GameObject("Grid"); f.grid.SetActive(false);
            f.show_duration = f.hide_duration = 0.2f; f.show_easeType = f.hide_easeType = Ease.Linear;
            // Show and hide take 0.2 s each, linear, with a 0.3 s delay after shooting stops.
            f.focusMode_stoppedShooting_disableDelay = 0.3f;
            f.compressionEffects.Add(compression);
        });
        Host.Frame();
        Host.Press(KeyCode.Z);
        Host.Run(0.1f);
        Assert.True(focus.grid.activeSelf && compression.enabled);
        // 0.1 s into the 0.2 s linear show, alpha is between 0.3 and 0.6. By 0.25 s it is near 1
        // and Parasite is between 7 and 8.
        Assert.InRange(compression._Alpha, 0.3f, 0.6f);
        Host.Run(0.15f);
        Assert.InRange(compression._Alpha, 0.9f, 1f);
        Assert.InRange(compression.Parasite, 7f, 8f);
        // With Z still held and not pressed again, the grid is still shown at 0.85 s. It is hidden
        // by 1.05 s, with Parasite back up between 110 and 128.
        Host.Run(0.6f);
        Assert.True(focus.grid.activeSelf);
        Host.Run(0.2f);
        Assert.False(focus.grid.activeSelf || compression.enabled);
        Assert.InRange(compression.Parasite, 110f, 128f);

        // Projectile lights start white with the option on; the option off leaves them to the gunner.
        GameObject white = new GameObject("White"), black = new GameObject("Black");
        ProjectileBGLightChanger light = Spawn<ProjectileBGLightChanger>("Light", l => { l.BGLight_white = white; l.BGLight_black = black; });
        Host.Frame();
        Assert.True(white.activeSelf && !black.activeSelf);
        // With the option on, ChangeLight_toBlack leaves the light white; ChangeToBlack switches
        // it.
        light.ChangeLight_toBlack();
        Assert.True(light.isWhite);
        light.ChangeToBlack();
        Assert.True(black.activeSelf && !white.activeSelf && !light.isWhite);

        // With the option off, a new focus mode deactivates its own object, and
        // ChangeLight_toBlack takes effect.
        options.focusMode = false;
        FocusMode hidden = Spawn<FocusMode>("FocusMode2", f => f.grid = new GameObject("Grid2"));
        ProjectileBGLightChanger follower = Spawn<ProjectileBGLightChanger>("Light2", l => { l.BGLight_white = new GameObject("White2"); l.BGLight_black = new GameObject("Black2"); });
        Host.Frame();
        Assert.False(hidden.gameObject.activeSelf);
        follower.ChangeLight_toBlack();
        Assert.False(follower.isWhite);

        // A gunner set to black fires black bullets, before their Start.
        PlayerGunner gunner = GameObject.Find("Aircraft/Gunners/Gunners_ShieldON/Gunner_0").GetComponent<PlayerGunner>();
        // The first slot's projectile prefab gets a light changer, so each bullet fired from it
        // carries one.
        Fill(gunner.ejectorSlots[0].projectile.AddComponent<ProjectileBGLightChanger>());
        gunner.ChangeProjectilesBGLight_toBlack();
        Host.Release(KeyCode.Z);
        Host.Frame();
        Host.Press(KeyCode.Z);
        Host.Run(0.1f);
        ProjectileBGLightChanger fired = GameObject.Find("BulletsAccumulator_Player").GetComponentInChildren<ProjectileBGLightChanger>();
        // The fired bullet is already black, though the gunner was set to black before the
        // bullet's Start ran.
        Assert.False(fired.isWhite);
        NoExceptions();
    }
}
