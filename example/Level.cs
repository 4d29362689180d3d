// One level of the game, built in code as its scene would hold it: the objects that the level's
// scripts find by name, with their components and the values the Inspector would give, and the
// prefabs and resources they spawn. Art is blank placeholder sprites. The tests load it too.
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Level
{
    /// <summary>
    /// The scene name that Register hands to Host.AddScene together with Build; Program passes the
    /// same constant to SceneManager.LoadScene, so both sides always agree on it.
    /// </summary>
    public const string Name = "Level_1";

    /// <summary>
    /// A single 16 by 16 sprite that every renderer made by Blank shares, so all the level's art
    /// looks the same.
    /// </summary>
    static readonly Sprite blank = Sprite.Create(new Rect(0, 0, 16, 16), 20f);

    /// <summary>
    /// With a parent, SetParent(parent, false) comes first, so x and y are set as a local offset
    /// from that parent. Without one they are a world position. For example, Make("EnemySpawner",
    /// null, 0, 8) sits at (0, 8, 0). The z coordinate is always 0.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// Returns the new component so that a setting can be chained onto it, as in
    /// Add&lt;DestroyAfterTime&gt;(effect).lifetime.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    static SpriteRenderer Blank(GameObject go)
    {
        SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
        sprite.sprite = blank;
        return sprite;
    }

    /// <summary>
    /// Gravity is off, so these bodies move only by velocities that code gives them. A trigger
    /// collider (bullets, score points) reports overlaps without pushing anything. A solid one
    /// (ship, enemies) collides.
    /// </summary>
    static Rigidbody2D Body(GameObject go, float radius, bool trigger)
    {
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return body;
    }

    // An effect that goes by itself after a while.
    static GameObject Effect(string name)
    {
        // A sprite with DestroyAfterTime, whose lifetime of 0.5 seconds is what the comment above
        // means by "a while".
        GameObject effect = Host.Prefab(name);
        Blank(effect);
        Add<DestroyAfterTime>(effect).lifetime = 0.5f;
        return effect;
    }

    /// <summary>
    /// Build is only handed over here, not called. Program calls Register before
    /// SceneManager.LoadScene(Name), and the objects below exist only after that load.
    /// </summary>
    public static void Register()
    {
        Host.AddScene(Name, Build);
    }

    static void Build()
    {
        // These five effects are not stored in any field. They are registered as resources under
        // their own names, so scripts reach them by those strings.
        foreach (string resource in new[] { "BulletSpark_1[Prefab]", "BulletSpark_2[Prefab]", "Slash[Prefab]", "FatalSlash[Prefab]", "EnemyExplosion_1[Prefab]" })
            Host.AddResource(resource, Effect(resource));

        // The engine's sound groups are objects named after them.
        GameObject masterAudio = Make("MasterAudio");
        Add<MasterAudio>(masterAudio);
        Add<MasterAudioExtensions_Runtime>(masterAudio);
        foreach (string group in new[] { "Shot", "Explosion", "ShipExplosion" }) Make(group, masterAudio.transform);

        GameObject camera = Make("Main Camera");
        // The MainCamera tag is what makes this camera Camera.main. At z = -10 it sits in front of
        // the sprites, which are all at z = 0.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -10f);
        Add<Camera>(camera);
        CameraEffectsTriggerer effects = Add<CameraEffectsTriggerer>(camera);
        effects.glitchComponent = Add<Colorful.Glitch>(camera);
        effects.negativeComponent = Add<Colorful.Negative>(camera);
        effects.grayscaleComponent = Add<Colorful.Grayscale>(camera);
        // The three Colorful effects start disabled. CameraEffectsTriggerer holds references to
        // them.
        effects.glitchComponent.enabled = effects.negativeComponent.enabled = effects.grayscaleComponent.enabled = false;
        // The shaker is its own root object, not part of the camera. The same Shaker goes to the
        // gunner and the engine thrust.
        Shaker camerasShaker = Add<Shaker>(Make("CamerasShaker"));

        GameObject systems = Make("Systems");
        TemporaryObjectsCreator creator = Add<TemporaryObjectsCreator>(systems);
        creator.temporaryObjectsAccumulator = Make("TemporaryObjectsAccumulator");
        Add<Referencer>(systems).bulletImpact_1 = Effect("BulletImpact");
        Add<TimeFreeze>(systems);
        foreach (string accumulator in new[] { "EnemiesAccumulator", "BulletsAccumulator_Player", "BulletsAccumulator_Enemies", "ScorePointsAccumulator", "DestroyedScoreEmittersAccumulator" })
            Make(accumulator);

        GlobalHighScoreManager global = Add<GlobalHighScoreManager>(Make("GlobalHighScoreManager"));
        // The high score text is a TextMesh on the manager's own object.
        global.highScore_textMesh = Add<TextMesh>(global.gameObject);

        BuildScore(creator);
        GameObject aircraft = BuildAircraft(systems, camerasShaker);
        // This cross-link has to be set here, because ScorePointsAccumulator is built before the
        // ship exists.
        GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>().player = aircraft;
        BuildLevelFlow(aircraft);

        // The spawner sits at y = 8. Each enemy prefab body is given a velocity of (0, -1.5),
        // which over its 12-second DestroyAfterTime lifetime is 18 units of travel.
        GameObject spawner = Make("EnemySpawner", null, 0f, 8f);
        EnemySpawner_RandomPositionAndTime enemySpawner = Add<EnemySpawner_RandomPositionAndTime>(spawner);
        enemySpawner.onStart = true;
        enemySpawner.spawnPosition_x_offsetMin = -3f;
        enemySpawner.spawnPosition_x_offsetMax = 3f;
        enemySpawner.spawnPeriod_min = 0.8f;
        enemySpawner.spawnPeriod_max = 1.6f;
        // EnemyPrefab runs once here. It also builds the score emitter, which registers the
        // ScorePoint resources.
        enemySpawner.enemy_prefabs.Add(EnemyPrefab());
    }

    static void BuildScore(TemporaryObjectsCreator creator)
    {
        GameObject sucker = Make("ScoreSucker");
        ScorePointsAccumulator accumulator = Add<ScorePointsAccumulator>(sucker);
        // A trigger circle on the sucker itself, with no Rigidbody2D added.
        Add<CircleCollider2D>(sucker).isTrigger = true;
        accumulator.temporaryObjectsCreator = creator;
        accumulator.scorePointsEffectsAccumulator = Make("ScorePointsEffectsAccumulator");
        accumulator.vanishingScorePointsTrails_accumulator = Make("VanishingTrailsAccumulator");
        accumulator.scorePointsToSpawn_limit = 20;
        // Index 0 holds "ScoreEarned_x1", index 1 holds "_x2" and index 2 holds "_x3".
        for (int i = 0; i < 3; i++) accumulator.scoreEarned_effectPrefabs.Add(Effect("ScoreEarned_x" + (i + 1)));

        accumulator.scorePoints_textMover = Make("ScoreTextMover");
        GameObject text = Make("ScoreText", accumulator.scorePoints_textMover.transform);
        accumulator.scorePoints_text = Add<Text>(text);
        accumulator.scoreTextOutline = Add<Outline>(text);
        accumulator.textShaker = Add<Shaker>(accumulator.scorePoints_textMover);
        accumulator.textAppearScaleTween_Ydestination = 1f;
        accumulator.textAppearColorTween_destination = Color.white;
        accumulator.textAppearTween_duration = accumulator.textDisappearTween_duration = 0.2f;
        accumulator.textChangedScrambleTween_duration = 0.1f;
        // Five outline tweens, all unlaunched and 0.5 seconds long, go on the same text. Indices 0
        // to 2 fill scoreTextOutlineColorGradientTween. Index 3 is the final score tween and index
        // 4 the final high score tween.
        for (int i = 0; i < 5; i++)
        {
            TextOutlineColorGradientTween outlineTween = Add<TextOutlineColorGradientTween>(text);
            outlineTween.launch = false;
            outlineTween.duration = 0.5f;
            if (i < 3) accumulator.scoreTextOutlineColorGradientTween.Add(outlineTween);
            else if (i == 3) accumulator.textOutlineColorTween_finalScore = outlineTween;
            else accumulator.textOutlineColorTween_finalScore_highScore = outlineTween;
        }
        accumulator.scoreText_textColorGradientTween = Add<TextColorGradientTween>(text);
        accumulator.scoreText_textColorGradientTween.launch = false;
        accumulator.scoreText_textColorGradientTween.duration = 0.5f;

        HighScoreManager highScore = Add<HighScoreManager>(Make("HighScoreManager"));
        highScore.scorePointsAccumulator = accumulator;
        highScore.highScoreObject_SP = Blank(Make("HighScoreBadge", highScore.transform));
        highScore.creationTween_duration = 0.3f;
        accumulator.highScoreManager = highScore;
    }

    static GameObject BuildAircraft(GameObject systems, Shaker camerasShaker)
    {
        // The ship starts at (0, -3), below the spawner. Its tag is "Player" and its solid body
        // has radius 0.3.
        GameObject aircraft = Make("Aircraft", null, 0f, -3f);
        aircraft.tag = "Player";
        Blank(aircraft);
        Body(aircraft, 0.3f, false);
        Add<MovementModule>(aircraft);
        Invincibility invincibility = Add<Invincibility>(aircraft);
        // After a hit the ship stays invincible for 1.5 seconds, and its flashing fades out over
        // 0.25 seconds.
        invincibility.invincibilty_duration = 1.5f;
        invincibility.fadeOut_duration = 0.25f;
        invincibility.flashingEaseType = DG.Tweening.Ease.Flash;
        Add<SpriteFlash>(aircraft).flashColor = Color.white;

        GameObject gunners = Make("Gunners", aircraft.transform);
        GameObject shieldOn = Make("Gunners_ShieldON", gunners.transform);
        GunnerSwitcher switcher = Add<GunnerSwitcher>(Make("GunnerSwitcher", shieldOn.transform));
        GameObject gunnerGO = Make("Gunner_0", shieldOn.transform);
        gunnerGO.tag = "PlayerGunner";
        switcher.gunners_GO.Add(gunnerGO);
        // The only gunner is both the switcher's sole entry and its active one.
        switcher.activated_gunner = gunnerGO;
        PlayerGunner gunner = Add<PlayerGunner>(gunnerGO);
        gunner.accumulator = GameObject.Find("BulletsAccumulator_Player");
        gunner.systems = systems;
        gunner.targetRigidbody = aircraft.GetComponent<Rigidbody2D>();
        gunner.effects_Accumulator = GameObject.Find("TemporaryObjectsAccumulator");
        gunner.cameraShaker = camerasShaker;
        gunner.cameraShaker_intensity = 0.02f;
        gunner.cameraShaker_duration = 0.05f;
        // One ejector slot fires the player bullet at 90 degrees. HelperFunctions.GetVector(90)
        // gives (0, 1), straight up.
        gunner.ejectorSlots.Add(new PlayerGunner.EjectorSlot { projectile = BulletPrefab(), spawnAngle = 90f, spawnRadius = 0.4f, visualSize = 0.1f });
        Add<PlayerGunnerAxisHandler>(gunnerGO).shootingWave_time = 0.4f;

        // PlayerShield shows or hides every child of "Shields". Its Start calls
        // ShowVisual(shieldActivated), which is false unless set, so ShieldVisual begins hidden.
        GameObject shields = Make("Shields", aircraft.transform);
        Blank(Make("ShieldVisual", shields.transform));
        PlayerHealthSystem health = Add<PlayerHealthSystem>(aircraft);
        // The ship has three points of health.
        health.maxHealth = 3f;
        health.playerShield = Add<PlayerShield>(shields);
        health.explosionPrefab = Effect("AircraftExplosion");
        // This Find depends on the "ShipExplosion" child made under "MasterAudio" in Build.
        health.destructionSoundGroup = GameObject.Find("MasterAudio/ShipExplosion");
        health.destroyedAircraft_newScoreAccumulatorParent = Make("DestroyedAircraftScore");
        PlayerCollisionSystem collisions = Add<PlayerCollisionSystem>(aircraft);
        collisions.gunners_GO = gunners;
        collisions.shockwavePrefab = Effect("Shockwave");
        collisions.shockwaveStrength = 0;
        collisions.flashDuration = 0.1f;
        collisions.timeFreezeDuration = 0.2f;

        PlayerEngineThrust thrust = Add<PlayerEngineThrust>(aircraft);
        // The thrust holder is an inactive child of the ship.
        thrust.accumulator = Make("Thrust", aircraft.transform);
        thrust.accumulator.SetActive(false);
        thrust.camerasShaker = camerasShaker;
        return aircraft;
    }

    // The pause screen and the level's start and end, which the ship's hits, death and the end
    // of the run go through.
    static void BuildLevelFlow(GameObject aircraft)
    {
        PauseGame pause = Add<PauseGame>(Make("PauseGame"));
        pause.pauseText_1 = Blank(Make("PauseText_1", pause.transform));
        pause.pauseText_2 = Blank(Make("PauseText_2", pause.transform));
        // The pause screen is built with takeInput set to false.
        pause.takeInput = false;

        LevelStartEndTriggerer flow = Add<LevelStartEndTriggerer>(Make("LevelDelimiters"));
        flow.player = aircraft;
        flow.playerEngineThrust = aircraft.GetComponent<PlayerEngineThrust>();
        flow.playerMovementModule = aircraft.GetComponent<MovementModule>();
        flow.playerGunners = aircraft.transform.Find("Gunners").gameObject;
        flow.levelEnd_playerMovement_destination_vertical = 12f;
        flow.levelEnd_playerMovement_duration = 2f;
        flow.positionIndicator_activationIndicator = Make("PositionIndicator").transform;
        // The position indicator starts at scale zero.
        flow.positionIndicator_activationIndicator.localScale = Vector3.zero;
        flow.levelRecapScreen = Make("LevelRecapScreen", flow.transform);
        // The recap screen starts inactive under "LevelDelimiters", the object Program finds to
        // call EndLevel.
        flow.levelRecapScreen.SetActive(false);
        flow.audioMixerFadeOutLevel_transition = Add<AudioMixerSnapshotTransition>(flow.gameObject);
        // The fade-out transition is given a new AudioMixer and the snapshot name "LevelFadedOut".
        flow.audioMixerFadeOutLevel_transition.audioMixer = new AudioMixer();
        flow.audioMixerFadeOutLevel_transition.destinationSnapshot = "LevelFadedOut";
        // This back-link from the health system lets the ship's hits and death go through the
        // level flow, as the comment above says.
        aircraft.GetComponent<PlayerHealthSystem>().levelStartEndTriggerer = flow;
    }

    public static GameObject BulletPrefab()
    {
        GameObject bullet = Host.Prefab("Bullet");
        // The bullet is tagged "PlayerBullet" and has a trigger circle of radius 0.1.
        bullet.tag = "PlayerBullet";
        Blank(bullet);
        Body(bullet, 0.1f, true);
        Add<BulletController>(bullet);
        ProjectileIdentifier identity = Add<ProjectileIdentifier>(bullet);
        identity.soundGroupName = "Shot";
        // With speed 18 and lifeSpan 1.2, a bullet covers 21.6 units. Its sound group "Shot" names
        // a child of "MasterAudio".
        identity.rate = 8f;
        identity.speed = 18f;
        identity.lifeSpan = 1.2f;
        Add<ProjectileCollisionSystem>(bullet);
        Add<TwoFramesRay>(bullet).layerMask = 1 << LayerMask.NameToLayer("Enemies");
        return bullet;
    }

    public static GameObject EnemyPrefab()
    {
        GameObject enemy = Host.Prefab("Enemy");
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Enemies");
        Blank(enemy);
        Body(enemy, 0.5f, false).velocity = new Vector2(0f, -1.5f);
        EnemyIdentity identity = Add<EnemyIdentity>(enemy);
        // Each enemy has 30 health and deals 1 contact damage.
        identity.maxHealth = 30;
        identity.contactDamage = 1;
        Add<EnemyHealthSystem>(enemy);
        Add<EnemyCollisionSystem>(enemy).flashDuration = 0.1f;
        Add<SpriteFlash>(enemy).flashColor = Color.white;
        EnemyDestroyer destroyer = Add<EnemyDestroyer>(enemy);
        destroyer.shockwaveStrength = 0;
        destroyer.explosionSoundGroupName = "Explosion";
        // The emitter is a child of this enemy object, made by ScoreEmitter.
        destroyer.scorePointsEmitter = ScoreEmitter(enemy.transform);
        Add<DestroyAfterTime>(enemy).lifetime = 12f;
        return enemy;
    }

    // The score an enemy leaves: three multiplier circles, each with its text two levels down.
    static ScorePointsEmitter ScoreEmitter(Transform enemy)
    {
        // Every enemy is worth 5 score points.
        ScorePointsEmitter emitter = Add<ScorePointsEmitter>(Make("ScorePointsEmitter", enemy));
        emitter.scorePoints = 5;
        emitter.scorePoints_digitsToScale = new Vector2(3f, 0.5f);
        SpriteRenderer[] circles = new SpriteRenderer[3];
        Transform[] scalers = new Transform[3];
        TextMesh[] texts = new TextMesh[3];
        // Step i makes "Circle_x" + (3 - i), so i = 0 gives Circle_x3 and i = 2 gives Circle_x1.
        // Each circle has its own Scaler, and the Scaler holds an inactive Text.
        for (int i = 0; i < 3; i++)
        {
            circles[i] = Blank(Make("Circle_x" + (3 - i), emitter.transform));
            scalers[i] = Make("Scaler", circles[i].transform).transform;
            texts[i] = Add<TextMesh>(Make("Text", scalers[i]));
            texts[i].gameObject.SetActive(false);
        }
        // Index 0 goes to the x3 fields and index 2 to the x1 fields, matching the names the loop
        // gave.
        emitter.multiplierCircle_x3 = circles[0]; emitter.multiplierCircle_x2 = circles[1]; emitter.multiplierCircle_x1 = circles[2];
        emitter.multiplierCircle_x3_textMesh_sizeScaler = scalers[0]; emitter.multiplierCircle_x2_textMesh_sizeScaler = scalers[1]; emitter.multiplierCircle_x1_textMesh_sizeScaler = scalers[2];
        emitter.multiplierCircle_x3_textMesh = texts[0]; emitter.multiplierCircle_x2_textMesh = texts[1]; emitter.multiplierCircle_x1_textMesh = texts[2];
        // Each multiplier's point prefab is registered under "ScorePoint_x" plus the multiplier,
        // the same string ScorePointPrefab gives it.
        foreach (int multiplier in new[] { 3, 2, 1 })
            Host.AddResource("ScorePoint_x" + multiplier, ScorePointPrefab(multiplier));
        return emitter;
    }

    static GameObject ScorePointPrefab(int multiplier)
    {
        GameObject point = Host.Prefab("ScorePoint_x" + multiplier);
        // The point has a trigger body of radius 0.1, and its sprite sits on a child object.
        Body(point, 0.1f, true);
        Blank(Make("ScorePoint_VisualRepresentation", point.transform));
        Kick kick = Add<Kick>(point);
        kick.kick = true;
        // The kick starts the point at speed 6, with the angle between 120 and 240 degrees.
        kick.impulsiveStartingVelocity = 6f;
        kick.angleRangeMin = 120f;
        kick.angleRangeMax = 240f;
        Add<GoToTarget>(point).velocityDriftAngularSpeed = 540f;
        ScorePointController controller = Add<ScorePointController>(point);
        // The controller's near distance is 0.8 and its sucking lasts at most 0.1 seconds.
        controller.nearPlayerDistance = 0.8f;
        controller.sucking_maxDuration = 0.1f;
        return point;
    }
}
