/*
 * Tests that drive effect components through a simulated engine host and check their results. Each
 * test spawns components with Spawn, sets their public fields in the setup callback or just after
 * it, then advances time with Host.Run or Host.Frame. It then asserts on colours, positions,
 * scales, time scale, logs and played sounds. Every expected number is traced from the fields set
 * before the first Host call. BlackToWhite supplies the gradient that several tests share, and
 * each test closes with NoExceptions.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : EngineTest
{
    /// <summary>
    /// Builds a new gradient whose colour runs from black at 0 to white at 1 and whose alpha runs
    /// from 1 to 0. Evaluated at 0.5 it gives grey 0.5 with alpha 0.5, which is the source of most
    /// 0.5 checks below. Each call returns a fresh instance, so no two tweens share one gradient
    /// object.
    /// </summary>
    static Gradient BlackToWhite()
    {
        Gradient gradient = new Gradient();
        // The colour keys and alpha keys are set together, so colour and alpha move in step along
        // the same 0 to 1 range.
        gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0f), new GradientColorKey(Color.white, 1f) },
                         new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(0f, 1f) });
        return gradient;
    }

    /// <summary>
    /// Five gradient tweens run side by side. All use a one-second linear sweep, so after 0.5 s
    /// each channel that follows the gradient sits at 0.5.
    /// </summary>
    [Fact]
    public void GradientTweensSweepTheirGradientAndStop()
    {
        // One pass, then the start goes back to 0 for one more, then Stop restores the colour.
        SpriteRenderer sprite = Spawn<SpriteRenderer>("Sprite", s => s.gameObject.AddComponent<ColorGradientTween>());
        ColorGradientTween spriteTween = sprite.GetComponent<ColorGradientTween>();
        // ignoreGradientAlpha keeps the sprite's alpha at 1 even though the gradient's alpha drops
        // to 0.5 by mid-sweep.
        spriteTween.gradient = BlackToWhite(); spriteTween.randomStart = false; spriteTween.duration = 1f; spriteTween.loops = 1; spriteTween.easeType = Ease.Linear; spriteTween.ignoreGradientAlpha = true;
        Text text = Spawn<Text>("Text", t => t.gameObject.AddComponent<TextColorGradientTween>());
        TextColorGradientTween textTween = text.GetComponent<TextColorGradientTween>();
        textTween.gradient = BlackToWhite(); textTween.randomStart = false; textTween.duration = 1f; textTween.loops = 1; textTween.easeType = Ease.Linear;
        // The mesh starts red, so mixing it with the gradient gives red scaled by the grey: r
        // follows the sweep while g and b stay 0.
        TextMesh mesh = Spawn<TextMesh>("Mesh", m => { m.color = Color.red; m.gameObject.AddComponent<TextMeshColorGradientTween>(); });
        TextMeshColorGradientTween meshTween = mesh.GetComponent<TextMeshColorGradientTween>();
        meshTween.gradient = BlackToWhite(); meshTween.randomStart = false; meshTween.duration = 1f; meshTween.loopType = LoopType.Yoyo; meshTween.mixGradientWithOriginalColor = true; meshTween.ignoreGradientAlpha = true; meshTween.easeType = Ease.Linear;
        TextMesh faded = Spawn<TextMesh>("Faded", m => m.gameObject.AddComponent<TextMeshFadeGradientTween>());
        TextMeshFadeGradientTween fadeTween = faded.GetComponent<TextMeshFadeGradientTween>();
        // Each completion raises fadeCompleted by one. With loops = 0 the fade is expected to
        // complete exactly once within 1.5 s.
        int fadeCompleted = 0;
        fadeTween.fadeGradient = BlackToWhite(); fadeTween.duration = 1f; fadeTween.loops = 0; fadeTween.easeType = Ease.Linear; fadeTween.onComplete.AddListener(() => fadeCompleted++);
        Outline outline = Spawn<Outline>("Outline", o => o.gameObject.AddComponent<TextOutlineColorGradientTween>());
        TextOutlineColorGradientTween outlineTween = outline.GetComponent<TextOutlineColorGradientTween>();
        // With returnBackToInitalColor off, the outline keeps the gradient's end value after Stop
        // instead of going back to its starting colour.
        outlineTween.gradient = BlackToWhite(); outlineTween.randomStart = false; outlineTween.duration = 1f; outlineTween.loops = 1; outlineTween.easeType = Ease.Linear; outlineTween.returnBackToInitalColor = false;

        Host.Run(0.5f);
        // At 0.5 s the sprite's r reads 0.5 while its alpha stays 1. The text follows both colour
        // and alpha, so g and a both read 0.5.
        Assert.Equal(0.5f, sprite.color.r, 1);
        Assert.Equal(1f, sprite.color.a, 3);
        Assert.Equal(0.5f, text.color.g, 1);
        Assert.Equal(0.5f, text.color.a, 1);
        Assert.Equal(0.5f, faded.color.a, 1);
        Host.Run(1f);
        // At 1.5 s the second pass has run 0.5 s from the gradient start, so r is back at 0.5.
        Assert.Equal(0.5f, sprite.color.r, 1);
        // The yoyo mesh is half a second into its way back: red × 0.5 grey gives r = 0.5 and g =
        // 0.
        Assert.Equal(new Color(0.5f, 0f, 0f, 1f).r, mesh.color.r, 1);
        Assert.Equal(0f, mesh.color.g, 3);
        Assert.Equal(1, fadeCompleted);
        // The fade ended on the gradient's last alpha key, which is 0.
        Assert.Equal(0f, faded.color.a, 3);
        Host.Run(0.6f);
        // At 2.1 s both passes are over and Stop has put the sprite and text back to white.
        Assert.Equal(Color.white, sprite.color);
        Assert.Equal(Color.white, text.color);
        // The outline is left at the gradient end: white colour with alpha 0.
        Assert.Equal(new Color(1, 1, 1, 0), outline.effectColor);
        Host.Run(0.65f);
        // The yoyo mesh tween has no end, so it is still moving here. The check accepts a band
        // rather than a single point.
        Assert.InRange(mesh.color.r, 0.24f, 0.3f);

        // A relaunch of an endless tween replaces it: after Stop nothing moves the gradient on.
        Text endless = Spawn<Text>("Endless", t => t.gameObject.AddComponent<TextColorGradientTween>());
        // Sets no loops, so this tween is the endless case described in the comment above.
        TextColorGradientTween endlessTween = endless.GetComponent<TextColorGradientTween>();
        endlessTween.gradient = BlackToWhite(); endlessTween.randomStart = false; endlessTween.duration = 1f; endlessTween.easeType = Ease.Linear;
        Host.Run(0.5f);
        // The first Launch at 0.5 s is followed by Stop and a second Launch. If the old tween were
        // still alive it would carry r on from its earlier progress.
        endlessTween.Launch();
        Host.Frame();
        endlessTween.Stop();
        Host.Run(0.25f);
        endlessTween.Launch();
        Host.Frame();
        // With randomStart off, the relaunch begins at the black end of the gradient. One frame
        // later r is still within 0.05 of 0.
        Assert.InRange(endless.color.r, 0f, 0.05f);
        NoExceptions();
    }

    /// <summary>
    /// Value, material, particle, trail, transform, rotation and tunnel tweens are checked at
    /// mid-run, at the end, and after their return passes.
    /// </summary>
    [Fact]
    public void ValueAndTransformTweensReachTheirEnds()
    {
        Kick fieldOwner = Spawn<Kick>("FieldOwner");
        // onStart adds 1 and onComplete adds 10. A total of 1 means only the start has fired, and
        // 11 means both fired once.
        int variableEvents = 0;
        VariableTween variable = Spawn<VariableTween>("Variable", v =>
        {
            // The field to tween is found by component name and variable name on another
            // GameObject, not by a direct reference.
            v.referenceGameObject = fieldOwner.gameObject; v.referenceComponentName = "Kick"; v.variableName = "impulsiveStartingVelocity";
            v.endValue = 10f; v.loops = 1; v.easeType = Ease.Linear;
            v.onStart.AddListener(() => variableEvents++); v.onComplete.AddListener(() => variableEvents += 10);
        });
        Material material = new Material();
        // The property starts at 0.25. Halfway through a linear pass it reads 0.625, which is 0.25
        // + 0.75 × 0.5, so the pass ends at 1.
        material.SetFloat("_Alpha", 0.25f);
        MaterialPropertyTween materialTween = Spawn<MaterialPropertyTween>("MaterialTween", m =>
        {
            m.referenceMaterial = material; m.referencePropertyName = "_Alpha"; m.loops = 2; m.loopType = LoopType.Yoyo; m.easeType = Ease.Linear;
        });
        ParticleSystem particles = Spawn<ParticleSystem>("Particles", p => p.gameObject.AddComponent<ParticleSystemColorTween>().endValue = Color.black);
        particles.GetComponent<ParticleSystemColorTween>().loops = 1;
        TrailRenderer trail = Spawn<TrailRenderer>("Trail", t => t.gameObject.AddComponent<TrailSizeTween>());
        TrailSizeTween trailTween = trail.GetComponent<TrailSizeTween>();
        // The width starts at 1 (see the final check) and rises to 3. At 0.5 s it reads 2,
        // halfway.
        trailTween.loops = 2; trailTween.target_startWidth = 3f; trailTween.easeType = Ease.Linear; trailTween.returnBackToInitalSize = true;
        TrailRenderer swinging = Spawn<TrailRenderer>("Swinging", t => t.gameObject.AddComponent<TrailSizeTween>());
        TrailSizeTween swingingTween = swinging.GetComponent<TrailSizeTween>();
        // No loops are set on this second trail tween. It is used only for the relaunch check near
        // the end.
        swingingTween.target_startWidth = 3f; swingingTween.easeType = Ease.Linear;
        GameObject goal = new GameObject("Goal");
        goal.transform.position = new Vector3(10, 0, 0);
        // speed is in units per second: at 4 u/s, x reads 2 after 0.5 s and 8.4 after 2.1 s, then
        // stops at the goal's x of 10.
        TweenToTargetPosition chaser = Spawn<TweenToTargetPosition>("Chaser", c => { c.targetName = "Goal"; c.speed = 4f; c.easeType = Ease.Linear; });
        GameObject moved = new GameObject("Moved");
        moved.transform.position = new Vector3(5, 0, 0);
        // This chaser is parented under a transform at x = 5, yet it must still end at world x =
        // 10. That shows the goal is reached in world space.
        TweenToTargetPosition nested = Spawn<TweenToTargetPosition>("Nested", c => { c.targetName = "Goal"; c.speed = 4f; c.easeType = Ease.Linear; }, moved.transform);
        // onStart makes the jump happen at once. The 2-unit offset is applied over 0.5 s.
        JumpByOffset jumper = Spawn<JumpByOffset>("Jumper", j => { j.onStart = true; j.jump_offset = new Vector2(0, 2); j.jump_duration = 0.5f; });
        // Setting min and max to the same value makes the random angle always 270. Starting from z
        // = 45, the InOutQuad ease is at half at 0.5 s, giving 45 + 135 = 180, and it ends at 45 +
        // 270 = 315.
        RotateToRandomAngle rotator = Spawn<RotateToRandomAngle>("Rotator", r => { r.minRotationAngle = r.maxRotationAngle = 270f; r.rotation_duration = 1f; r.rotation_easeType = Ease.InOutQuad; r.rotation_mode = RotateMode.FastBeyond360; });
        rotator.transform.eulerAngles = new Vector3(0, 0, 45);
        KvantTunnelTween tunnel = Spawn<KvantTunnelTween>("Tunnel", k => { k.target_kvantTunnel = k.gameObject.AddComponent<Kvant.Tunnel>(); k.loops = 1; k.easeType = Ease.Linear; k.returnBackToInitalValues = true; });
        // The y of noiseOffset is set to 7 so the checks can show that only x is tweened and y is
        // kept.
        tunnel.target_kvantTunnel.noiseOffset = new Vector2(0f, 7f);

        Host.Run(0.5f);
        Assert.Equal(1, variableEvents);
        Assert.Equal(5f, fieldOwner.impulsiveStartingVelocity, 0);
        // A tolerance of one decimal place accepts 0.625 as checked against 0.6 precision.
        Assert.Equal(0.625f, material.GetFloat("_Alpha"), 1);
        // No ease type is set on the particle tween, so only a band is checked instead of the
        // linear 0.5.
        Assert.InRange(particles.startColor.r, 0.74f, 0.78f);
        Assert.Equal(2f, trail.startWidth, 1);
        Assert.Equal(2f, chaser.transform.position.x, 1);
        Assert.Equal(new Vector3(0, 2, 0), jumper.transform.localPosition);
        Assert.Equal(180f, rotator.transform.eulerAngles.z, 0);
        Assert.Equal(0.5f, tunnel.target_kvantTunnel.offset, 1);
        Assert.Equal(new Vector2(0.25f, 7f).y, tunnel.target_kvantTunnel.noiseOffset.y);
        Assert.Equal(0.25f, tunnel.target_kvantTunnel.noiseOffset.x, 1);
        Host.Run(0.6f);
        Assert.Equal(11, variableEvents);
        Assert.Equal(10f, fieldOwner.impulsiveStartingVelocity);
        Assert.Equal(Color.black, particles.startColor);
        // At 1.1 s the second pass has run 0.1 s back from 3 toward 1: 3 − 2 × 0.1 = 2.8.
        Assert.Equal(2.8f, trail.startWidth, 1);
        Assert.Equal(315f, rotator.transform.eulerAngles.z, 2);
        // With returnBackToInitalValues set, both tunnel values are back at their starting values
        // once the loop ends.
        Assert.Equal(new Vector2(0f, 7f), tunnel.target_kvantTunnel.noiseOffset);
        Assert.Equal(0f, tunnel.target_kvantTunnel.offset);
        Host.Run(1f);
        // Two yoyo loops take the property up to 1 and back down to 0.25 by 2.1 s.
        Assert.Equal(0.25f, material.GetFloat("_Alpha"), 2);
        Assert.Equal(1f, trail.startWidth);
        Assert.Equal(8.4f, chaser.transform.position.x, 1);
        Host.Run(1f);
        Assert.Equal(10f, chaser.transform.position.x, 2);
        Assert.Equal(10f, nested.transform.position.x, 2);
        // A relaunch of the endless trail tween replaces it: after Stop nothing moves the widths on.
        swingingTween.Launch();
        Host.Frame();
        swingingTween.Stop();
        Host.Run(0.25f);
        swingingTween.Launch();
        Host.Frame();
        // One frame after the relaunch the width reads the 3 target.
        Assert.Equal(3f, swinging.startWidth);
        // The second jump adds another 2-unit offset on top of the first, so the local y ends at
        // 4.
        jumper.JumpDelayed(0.5f);
        Host.Run(1.1f);
        Assert.Equal(new Vector3(0, 4, 0), jumper.transform.localPosition);
        // The value is changed by hand just before the tween's GameObject is destroyed. Reading
        // 0.25 afterwards shows that destroying the tween writes its starting value back to the
        // material.
        material.SetFloat("_Alpha", 0.9f);
        Object.Destroy(materialTween.gameObject);
        Host.Frame();
        Assert.Equal(0.25f, material.GetFloat("_Alpha"));
        NoExceptions();
    }

    /// <summary>
    /// Checks a camera shake ordered with its own intensity, a time freeze that runs on real
    /// seconds, and fast forward while a key is held.
    /// </summary>
    [Fact]
    public void ShakeTimeFreezeAndFastForward()
    {
        Shaker shaker = CamerasShaker();
        // The order asks for intensity 0.5 for 0.5 s. At 0.25 s the offset must be non-zero and at
        // most 0.5 long.
        ShakeOrderer orderer = Spawn<ShakeOrderer>("Orderer", o => { o.shaker = shaker; o.shakeIntensity = 0.5f; o.shakeDuration = 0.5f; });
        // ignoreTimeScale lets this shaker keep moving while the freeze holds the time scale at 0.
        Shaker endless = Spawn<Shaker>("Endless", e => { e.shakeOnStart = e.shakeInfinitely = e.ignoreTimeScale = true; e.intensity = 1f; });
        orderer.ShakeOrder();
        Host.Run(0.25f);
        Assert.NotEqual(Vector3.zero, shaker.transform.localPosition);
        Assert.InRange(shaker.transform.localPosition.magnitude, 0f, 0.5f);
        Assert.True(shaker.currentlyUsingCustomIntensity);
        Host.Run(0.3f);
        Assert.Equal(Vector3.zero, shaker.transform.localPosition);
        // Once the ordered shake ends, the position is back at zero and the shaker's intensity
        // reads 0.1 again instead of the ordered 0.5.
        Assert.Equal(0.1f, shaker.intensity);
        // A direct order with intensity 0.05 keeps the offset between 0.0001 and 0.05 while it
        // runs.
        shaker.ShakeOrder(0.05f, 0.5f);
        Host.Run(0.1f);
        Assert.InRange(shaker.transform.localPosition.magnitude, 0.0001f, 0.05f);
        Host.Run(0.5f);

        // The freeze stops game time for real seconds and pauses the music meanwhile.
        Audio();
        // The profile links the tag "Level" to the sound group "Music", which PlayMusic looks up
        // by tag.
        MusicManager music = Spawn<MusicManager>("MusicManager", m => m.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Level", soundGroupName = "Music" }));
        music.PlayMusic("Level");
        TimeFreeze freeze = Spawn<TimeFreeze>("Systems", f => { f.pauseBGM_onFreeze = true; f.musicManager = music; });
        // The freeze lasts 0.5 real seconds. At 0.3 s the time scale is 0 and Time.time has not
        // moved; at 0.6 s both time and music have resumed.
        freeze.FreezeTimeFor(0.5f);
        float frozenAt = Time.time;
        Vector3 shaking = endless.transform.localPosition;
        Host.Run(0.3f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(frozenAt, Time.time);
        Assert.False(music.currentMusic_soundState.ActingVariation.IsPlaying);
        // Only the time-scale-independent shaker still moves during the freeze.
        Assert.NotEqual(shaking, endless.transform.localPosition);
        Host.Run(0.3f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(music.currentMusic_soundState.ActingVariation.IsPlaying);
        endless.StopShaking();
        Host.Frame();
        // After StopShaking and one frame, the endless shaker is back at zero.
        Assert.Equal(Vector3.zero, endless.transform.localPosition);

        // Fast forward while the key is held, the ship untouchable meanwhile.
        Invincibility ship = Spawn<Invincibility>("Aircraft", i => { i.gameObject.AddComponent<CircleCollider2D>(); i.gameObject.AddComponent<SpriteRenderer>(); });
        // Holding Q sets the time scale to 15 and disables the ship's collider. Releasing it
        // restores a time scale of 1 and turns the collider back on.
        Spawn<FastForward>("FastForward", f => { f.fastForwardKey = KeyCode.Q; f.enableAircraftInvincibility = true; f.aircraftInvincibility = ship; });
        Host.Press(KeyCode.Q);
        Host.Frame();
        Assert.Equal(15f, Time.timeScale);
        Assert.False(ship.GetComponent<CircleCollider2D>().enabled);
        Host.Release(KeyCode.Q);
        Host.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ship.GetComponent<CircleCollider2D>().enabled);
        NoExceptions();
    }

    /// <summary>
    /// Background grid building in edit mode, then play-time snapping, scrolling, depth scaling,
    /// dust and open-area lighting.
    /// </summary>
    [Fact]
    public void BackgroundPartsScrollingDustAndPixelScale()
    {
        Camera camera = Spawn<Camera>("Main Camera", c => c.tag = "MainCamera");
        // The camera sits at z = −10. Every depth scale below equals the distance from the camera
        // divided by 10.
        camera.transform.position = new Vector3(0, 0, -10);

        // In edit mode only the edit-mode scripts run: the background grid is built and scaled.
        Application.isPlaying = false;
        // The part sprite is 20 × 10 pixels at 10 pixels per unit, so it is 2 × 1 units.
        GameObject part = Prefab("BGPart", typeof(SpriteRenderer));
        part.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Rect(0, 0, 20, 10), 10f);
        part.transform.position = new Vector3(0, 0, 5);
        CreateBGParts builder = Spawn<CreateBGParts>("Background", b =>
        {
            // Two columns by three rows gives 6 parts.
            b.create = true; b.BGPartPrefab = part; b.requestedPartsX = 2; b.requestedPartsY = 3; b.maintainPixelPerfectScale = true;
            b.xGradient = BlackToWhite();
            b.gameObject.AddComponent<MaintainPixelPerfectScale_EditMode>();
            b.gameObject.AddComponent<PixelSnap2>();
        });
        builder.transform.position = new Vector3(0, 0, 4);
        // Moving the builder to x = 0.012 without it snapping back shows that PixelSnap2 leaves
        // positions alone while not playing.
        builder.transform.position = new Vector3(0.012f, 0, 4);
        Host.Frame();
        Application.isPlaying = true;
        Transform grid = builder.transform.GetChild(0);
        Assert.Equal("Background Accumulator", grid.name);
        Assert.Equal(6, grid.childCount);
        // The builder at z = 4 is 14 from the camera, so its scale is 1.4. Each part sits at 4 + 5
        // = 9, which is 19 from the camera, so its scale is 1.9.
        Assert.Equal(new Vector3(1.4f, 1.4f, 1.4f), builder.transform.localScale);
        // Parts are stepped by their size times 1.9. Child 2 is the third row of the first column,
        // at y = 2 × 1.9 = 3.8.
        Assert.Equal(new Vector3(0.012f, 3.8f, 9f), grid.GetChild(2).position);
        // Child 3 opens the second column, at x = 0.012 + 2 units × 1.9 = 3.812.
        Assert.Equal(new Vector3(3.812f, 0f, 9f), grid.GetChild(3).position);
        Assert.Equal(new Vector3(1.9f, 1.9f, 1.9f), grid.GetChild(3).localScale);
        // The second column takes 0.5 from the black-to-white xGradient.
        Assert.Equal(0.5f, grid.GetChild(3).GetComponent<SpriteRenderer>().color.r, 3);
        Assert.Equal(0.012f, builder.transform.position.x, 4);

        // At play time: pixel snapping, scrolling, depth scale, the native resolution.
        GameObject ship = new GameObject("Aircraft");
        PixelSnap2 snapped = Spawn<PixelSnap2>("Snapped");
        // At play time, positions snap to multiples of 0.05: 0.012 → 0, 0.138 → 0.15, and 0.07 →
        // 0.05.
        snapped.transform.position = new Vector3(0.012f, 0.138f, 0.07f);
        GameObject threshold = new GameObject("Threshold");
        threshold.transform.position = new Vector3(0, 10, 0);
        GameObject sky = new GameObject("Sky");
        // With scrollsNumber = 1, the sky moves once to the threshold when the ship passes y = 10,
        // and stays there when the ship climbs further.
        Spawn<InfiniteScrolling>("Scrolling", i => { i.tracked_GO_name = "Aircraft"; i.affected_GO = sky; i.delimiter_positioner = new GameObject("Positioner"); i.delimiter_threshold = threshold; i.scrollsNumber = 1; });
        Renderer quad = Spawn<Renderer>("Quad");
        // The height curve is constant at 1, so the offset is position × 0.1. x is 3 × 0.1 = 0.3,
        // and y's 1.2 shows as 0.2.
        Spawn<TextureScrolling>("Texture", t => { t.quad = quad.gameObject; t.referenceGO = ship; t.trackedHeightGO = ship; t.movementFactorAtHeight = AnimationCurve.Linear(0, 1, 1, 1); t.scrollFactor = 0.1f; });
        MaintainPixelPerfectScale deep = Spawn<MaintainPixelPerfectScale>("Deep");
        // At z = 5 this object is 15 from the camera, giving a scale of 1.5.
        deep.transform.position = new Vector3(0, 0, 5);
        // The native-resolution renderer shrinks this camera's viewport width to 0.5.
        Camera native = Spawn<Camera>("NativeCamera", c => c.gameObject.AddComponent<NativeResolutionRenderer>());
        Host.Frame();
        Assert.Equal(new Vector3(0f, 0.15f, 0.05f), snapped.transform.position);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), deep.transform.localScale);
        Assert.Equal(new Rect(0, 0, 0.5f, 0.5f).width, native.rect.width);
        ship.transform.position = new Vector3(3, 12, 0);
        Host.Frame();
        Assert.Equal(new Vector3(0, 10, 0), sky.transform.position);
        Assert.Equal(new Vector2(0.3f, 0.2f), quad.material.mainTextureOffset);
        ship.transform.position = new Vector3(3, 30, 0);
        Host.Frame();
        Assert.Equal(new Vector3(0, 10, 0), sky.transform.position);

        // Dust moves against the reference and is put back inside the radius when it leaves.
        GameObject dust = Prefab("Dust", typeof(DustInstanceController));
        // A velocity scale of −1 makes each mote move opposite to the reference, by the same
        // amount.
        dust.GetComponent<DustInstanceController>().velocityScale = -1f;
        GameObject tail = new GameObject("Tail");
        tail.transform.SetParent(dust.transform);
        dust.GetComponent<DustInstanceController>().setRandomScale_tail = tail.AddComponent<SetRandomScale_Vect>();
        // Three motes are spawned within radius 5 of the origin. Each one's tail scaler must stay
        // a child of that mote.
        AtmosphereDustController atmosphere = Spawn<AtmosphereDustController>("Atmosphere", a => { a.dustAmount = 3; a.dustSpawningRadius = 5f; a.dustPrefab = dust; a.dustAccumulator = new GameObject("DustAccumulator"); a.referenceVelocityGO = ship; });
        Host.Frame();
        DustInstanceController[] motes = atmosphere.dustAccumulator.GetComponentsInChildren<DustInstanceController>();
        Assert.Equal(3, motes.Length);
        Assert.All(motes, m => Assert.InRange(m.transform.position.magnitude, 0f, 5f));
        Assert.All(motes, m => Assert.Same(m.transform, m.setRandomScale_tail.transform.parent));
        Vector3 before = motes[0].transform.position;
        ship.transform.position += new Vector3(0, 0.05f, 0);
        Host.Frame();
        // The ship rose 0.05, so the first mote drops exactly 0.05.
        Assert.Equal(before.y - 0.05f, motes[0].transform.position.y, 3);
        ship.transform.position += new Vector3(0, 20f, 0);
        Host.Frame();
        // A 20-unit jump takes every mote out of range. Each is put back between 3.4 and 5 from
        // the origin, on the side with y > 0, which is where the ship moved.
        Assert.All(motes, m => Assert.InRange(m.transform.position.magnitude, 3.4f, 5.01f));
        Assert.All(motes, m => Assert.True(m.transform.position.y > 0f));

        // Inside an open area the overlay takes the area's colour, then the lights follow.
        Audio();
        SpriteRenderer overlay = Spawn<SpriteRenderer>("Overlay");
        SpriteRenderer[] lights = { Spawn<SpriteRenderer>("Light1", l => l.color = Color.clear), Spawn<SpriteRenderer>("Light2", l => l.color = Color.clear) };
        OpenObject open = Spawn<OpenObject>("Opener", o =>
        {
            // With zero gravity the body stays at rest. A speed of 0 maps to speedAtMaxAlpha, so
            // the overlay reaches full alpha.
            o.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
            o.opennessOverlaySprite = overlay; o.lightSpriteRenderer_1 = lights[0]; o.lightSpriteRenderer_2 = lights[1];
            o.speedAtMaxAlpha = 0f; o.speedAtMinAlpha = 10f; o.opennessColorGradient = BlackToWhite(); o.lightMaxAlpha = 1f;
            o.transitionDuration = 0.1f; o.overlayStayingDuration = 0.2f; o.fadeOutDuration = 0.2f; o.lightUpdateDelay = 0.1f;
            o.lightTriggerSound = new GameObject("LightOn");
        });
        open.transform.position = new Vector3(50, 0, 0);
        // The area's openness of 0.2 picks grey 0.2 with alpha 0.8 from the gradient.
        Spawn<OpenArea>("Area", a => { a.opennessValue = 0.2f; a.gameObject.AddComponent<BoxCollider2D>().isTrigger = true; }).transform.position = new Vector3(50, 0, 0);
        Host.Run(0.15f);
        Assert.Equal(0.2f, overlay.color.r, 2);
        Assert.Equal(0.8f, overlay.color.a, 2);
        // Transition 0.1 + stay 0.2 + fade 0.2 = 0.5 s, so by 0.65 s the overlay is gone. The
        // lights and the light sound take the same 0.8 alpha and volume.
        Host.Run(0.5f);
        Assert.Equal(0f, overlay.color.a, 2);
        Assert.All(lights, l => Assert.Equal(0.8f, l.color.a, 3));
        Assert.Equal(0.8f, MasterAudio.Played.Find(p => p.group == "LightOn").volume, 3);
        NoExceptions();
    }

    /// <summary>
    /// Checks that effects switch on and off by name and duration, that the background colour can
    /// be switched, and that ripples age and expire.
    /// </summary>
    [Fact]
    public void CameraEffectsRunForTheirDurationAndRipplesAge()
    {
        Camera camera = Spawn<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.backgroundColor = Color.black; });
        camera.transform.position = new Vector3(0f, 0f, -10f);
        CameraEffectsTriggerer effects = camera.gameObject.AddComponent<CameraEffectsTriggerer>();
        effects.glitchComponent = camera.gameObject.AddComponent<Colorful.Glitch>();
        effects.negativeComponent = camera.gameObject.AddComponent<Colorful.Negative>();
        effects.grayscaleComponent = camera.gameObject.AddComponent<Colorful.Grayscale>();
        // All three colour effects start disabled, so any enabled flag below comes from UseEffect.
        effects.glitchComponent.enabled = effects.negativeComponent.enabled = effects.grayscaleComponent.enabled = false;
        CameraExtensions extensions = camera.gameObject.AddComponent<CameraExtensions>();
        extensions.registeredColor = Color.red;
        RippleEffect ripple = Spawn<RippleEffect>("RippleCamera_3", r => { r.gameObject.AddComponent<Camera>(); r.rippleLifetime = 0.5f; });
        ripple.transform.position = new Vector3(0f, 0f, -10f);
        Host.Frame();

        // "Blur" matches no component and only logs "No Matching Effect". "GLITCH" still matches,
        // so the name check ignores case. A duration of 0 never turns grayscale on.
        effects.UseEffect("Blur", 1f);
        effects.UseEffect("GLITCH", 0.5f);
        effects.UseEffect("grayscale", 0f);
        // Negative starts after 0.3 s and lasts 0.2 s. At 0.3 s it overlaps the 0.5 s glitch, and
        // by 0.55 s both have ended.
        effects.UseEffectDelayed("Negative", 0.3f, 0.2f);
        Assert.True(effects.glitchComponent.enabled);
        Assert.False(effects.grayscaleComponent.enabled || effects.negativeComponent.enabled);
        Assert.Contains("No Matching Effect", Host.Logs);
        Host.Run(0.3f);
        Assert.True(effects.glitchComponent.enabled && effects.negativeComponent.enabled);
        Host.Run(0.25f);
        Assert.False(effects.glitchComponent.enabled || effects.negativeComponent.enabled);

        extensions.SwitchTo_RegisteredColor();
        Assert.Equal(Color.red, camera.backgroundColor);

        ripple.EmitRipple(new Vector3(1f, 1f, 0f));
        // The ripple stores its screen position as the main camera projects the world point.
        Assert.Equal((Vector2)camera.WorldToScreenPoint(new Vector3(1f, 1f, 0f)), ripple.ripples[0].screenPosition);
        Host.Run(0.3f);
        Assert.Equal(0.3f, ripple.ripples[0].age, 2);
        Host.Run(0.3f);
        // At 0.6 s the ripple is older than its 0.5 s lifetime and has been removed.
        Assert.Empty(ripple.ripples);
        NoExceptions();
    }

    [Fact]
    public void SpriteHelpersFlashTrailAttachAndRandomize()
    {
        // The trail looks up this accumulator by name, so it must exist before the trail is
        // spawned.
        new GameObject("SpriteTrailsAccumulator");
        Sprite sprite = Sprite.Create(new Rect(0, 0, 10, 10), 10f), other = Sprite.Create(new Rect(0, 0, 20, 20), 10f);
        SpriteFlash flash = Spawn<SpriteFlash>("Flashing", f => { f.gameObject.AddComponent<SpriteRenderer>().sprite = sprite; f.flashColor = new Color(1f, 1f, 1f, 0.8f); f.animated = true; });
        SpriteRenderer flashed = flash.GetFlashVersionSpriteRenderer();
        Assert.Equal("GUI/Text Shader", flashed.material.shader.name);
        // The flash alpha is flashColor.a × amount: 0.8 × 0.5 = 0.4.
        flash.FlashByAmount(0.5f);
        Assert.Equal(0.4f, flashed.color.a, 4);
        flash.flashNow = true;
        // With animated on, the flash copy picks up the source's new sprite on the next frame.
        flash.GetComponent<SpriteRenderer>().sprite = other;
        Host.Frame();
        Assert.Equal(0.8f, flashed.color.a, 4);
        Assert.Same(other, flashed.sprite);
        flash.flashNow = false;
        Host.Frame();
        // Clearing flashNow drops the flash copy to alpha 0.
        Assert.Equal(0f, flashed.color.a);

        // A silhouette every half unit travelled, coloured like the sprite.
        SpriteTrail trail = Spawn<SpriteTrail>("Trailing", t => { t.gameObject.AddComponent<SpriteRenderer>().color = Color.red; t.silhouette_prefab = Prefab("Silhouette", typeof(SpriteRenderer)); });
        // The first frame records the start. A one-frame move of 1.2 units then leaves two
        // silhouettes, the second at x = 0.5, each coloured red like the sprite.
        Host.Frame();
        trail.transform.position = new Vector3(1.2f, 0f, 0f);
        Host.Frame();
        Transform silhouettes = GameObject.Find("SpriteTrailsAccumulator/Trailing[SpriteTrail]").transform;
        Assert.Equal(2, silhouettes.childCount);
        Assert.Equal(new Vector3(0.5f, 0f, 0f), silhouettes.GetChild(1).position);
        Assert.Equal(Color.red, silhouettes.GetChild(0).GetComponent<SpriteRenderer>().color);

        // Changed channels and sorting are pushed to the attached renderers.
        SpriteRenderer attached = Spawn<SpriteRenderer>("Attached", a => a.color = new Color(0.2f, 0.3f, 0.4f, 1f));
        // With g and b off, only r and a are copied: (1, 0.3, 0.4, 0.5). sortingOrder is copied
        // too.
        AttachedSpriteRenderers pusher = Spawn<AttachedSpriteRenderers>("Pusher", p =>
        {
            p.gameObject.AddComponent<SpriteRenderer>();
            p.attached_SP.Add(attached); p.g = p.b = false; p.sortingOrder = true;
        });
        pusher.GetComponent<SpriteRenderer>().color = new Color(1f, 0f, 0f, 0.5f);
        pusher.GetComponent<SpriteRenderer>().sortingOrder = 7;
        Host.Frame();
        Assert.Equal(new Color(1f, 0.3f, 0.4f, 0.5f), attached.color);
        Assert.Equal(7, attached.sortingOrder);
        // With includeChildren and checkChildrenInRuntime set, a child added after spawn still
        // takes the parent's red.
        AttachedSpriteRenderers parent = Spawn<AttachedSpriteRenderers>("Parent", p =>
        {
            p.gameObject.AddComponent<SpriteRenderer>().color = Color.red;
            p.startOnly = p.includeChildren = p.checkChildrenInRuntime = true;
        });
        SpriteRenderer child = Spawn<SpriteRenderer>("Child", null, parent.transform);
        // A pusher with no children must leave its own colour changes alone.
        AttachedSpriteRenderers childless = Spawn<AttachedSpriteRenderers>("Childless", p => { p.gameObject.AddComponent<SpriteRenderer>(); p.includeChildren = p.checkChildrenInRuntime = true; });
        Host.Frame();
        childless.GetComponent<SpriteRenderer>().color = Color.black;
        Host.Frame();
        Assert.Equal(Color.red, child.color);
        Assert.Equal(Color.black, childless.GetComponent<SpriteRenderer>().color);

        // Setters and fades of one renderer.
        SpriteRendererExtensions extensions = Spawn<SpriteRendererExtensions>("Extended", e => { e.gameObject.AddComponent<SpriteRenderer>(); e.fade_duration = 0.5f; e.fade_easeType = DG.Tweening.Ease.Linear; e.registeredColor = Color.black; });
        SpriteRenderer extended = extensions.GetComponent<SpriteRenderer>();
        // SetColor_red sets the colour, then SetAlpha changes only the alpha, giving (1, 0, 0,
        // 0.5).
        extensions.SetColor_red();
        extensions.SetAlpha(0.5f);
        extensions.SetSortingLayer("Front");
        Assert.Equal(new Color(1f, 0f, 0f, 0.5f), extended.color);
        Assert.Equal("Front", extended.sortingLayerName);
        extensions.FadeToAlpha_withoutDelay(1f);
        Host.Run(0.25f);
        // This fade starts halfway through the one to alpha 1 and replaces it. 0.3 s later the
        // alpha is 0.
        extensions.FadeToAlphaZero_withCustomDuration(0.25f);
        Host.Run(0.3f);
        Assert.Equal(0f, extended.color.a);
        extensions.SetColor_registeredColor();
        Assert.Equal(Color.black, extended.color);

        // Random picks stay within their ranges.
        PickRandomSprite picked = Spawn<PickRandomSprite>("Picked", p => { p.gameObject.AddComponent<SpriteRenderer>(); p.sprites.Add(sprite); p.sprites.Add(other); });
        // The gradient yields only greys, so r = g = b. The existing alpha of 0.5 is kept.
        SetRandomColor colored = Spawn<SetRandomColor>("Colored", c => { c.gameObject.AddComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f); c.colorSpan = BlackToWhite(); });
        SetRandomScale_Vect scaled = Spawn<SetRandomScale_Vect>("Scaled", c => { c.minScale = new Vector3(2f, 2f, 1f); c.maxScale = new Vector3(3f, 4f, 1f); });
        Host.Frame();
        Assert.Contains(picked.GetComponent<SpriteRenderer>().sprite, new[] { sprite, other });
        Color c = colored.GetComponent<SpriteRenderer>().color;
        Assert.True(c.r == c.g && c.g == c.b && c.a == 0.5f);
        Assert.InRange(scaled.transform.localScale.x, 2f, 3f);
        Assert.InRange(scaled.transform.localScale.y, 2f, 4f);
        NoExceptions();
    }

    /// <summary>
    /// Checks that a randomly triggered animation plays its frames and then waits for its own
    /// length plus the wait time before it plays again.
    /// </summary>
    [Fact]
    public void AnAnimationIsTriggeredAtRandomWaitsAndPausesForItsLength()
    {
        SpriteAnimator animator = Spawn<SpriteAnimator>("Animated", a =>
        {
            a.gameObject.AddComponent<SpriteRenderer>();
            a.playOnEnable = false;
            SpriteAnimator.SpriteAnimation blink = new SpriteAnimator.SpriteAnimation { name = "Blink", framesPerSecond = 10f };
            // Frame i is i + 1 pixels wide, so the sprite width tells which frame is showing.
            for (int i = 0; i < 4; i++) blink.frames.Add(Sprite.Create(new Rect(0, 0, i + 1, 1), 10f));
            a.animations.Add(blink);
        });
        // 4 frames at 10 frames per second last 0.4 s.
        Assert.Equal(0.4f, animator.GetAnimationTime("Blink", false), 4);
        // A range of 1 to 1 makes the random wait exactly one second.
        Spawn<TriggerAnimationRandomly>("Trigger", t => { t.spriteAnimator = animator; t.animationName = "Blink"; t.waitTime = new RandomFloat { min = 1f, max = 1f }; });
        SpriteRenderer renderer = animator.GetComponent<SpriteRenderer>();
        Host.Frame();
        Host.Frame();
        Assert.Equal(1f, renderer.sprite.rect.width);
        Host.Run(0.2f);
        // At 0.2 s, 10 fps puts the animation on frame index 2, width 3.
        Assert.Equal(3f, renderer.sprite.rect.width);
        Host.Run(0.3f);
        // Past 0.4 s the last frame, width 4, stays shown.
        Assert.Equal(4f, renderer.sprite.rect.width);
        // Paused for the 0.4 s of the animation, then a one-second wait: the next play at 1.4 s.
        Host.Run(0.8f);
        Assert.Equal(4f, renderer.sprite.rect.width);
        Host.Run(0.15f);
        // At 1.45 s the next play has started, back on the first frame.
        Assert.Equal(1f, renderer.sprite.rect.width);
        NoExceptions();
    }
}
