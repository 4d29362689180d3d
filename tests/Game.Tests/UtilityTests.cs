/*
 * Drives utility and event components through simulated frames, key presses, mouse input and time
 * steps of the host. It checks their effects on GameObjects, transforms, logs, GUI labels, gizmo
 * lines and played sounds. Each test spawns its components through Spawn with a configuration
 * callback, advances time with Host.Run or Host.Frame, and most end with NoExceptions. The
 * assertions in a test are ordered in time, and each depends on the total simulated time since the
 * components were spawned.
 */
using System.Collections.Generic;
using MeltaRa.Utillities;
using UnityEngine;
using Xunit;

public class UtilityTests : EngineTest
{
    [Fact]
    public void TimedActivationDeactivationAndDestruction()
    {
        GameObject target = new GameObject("Target");
        target.SetActive(false);
        Spawn<ActivateGODelayed>("Activator", a => { a.GO_toActivate = target; a.activationDelay = 1f; });
        GameObject victim = new GameObject("Victim");
        Spawn<DeactivateGODelayed>("Deactivator", d => { d.GO_toDeactivate = victim; d.deactivationDelay = 1f; });
        FPSDisplay display = Spawn<FPSDisplay>("Display", f =>
        {
            f.enabled = false;
            // The activator keeps its default delay, while the deactivator gets 1 s on the next
            // line.
            f.gameObject.AddComponent<ActivateComponentDelayed>().componentType = "FPSDisplay";
            f.gameObject.AddComponent<DeactivateComponentDelayed>().componentType = "FPSDisplay";
            f.GetComponent<DeactivateComponentDelayed>().deactivationDelay = 1f;
        });
        DestroyAfterTime doomed = Spawn<DestroyAfterTime>("Doomed", d => d.lifetime = 1.5f);
        DeactivateOnLoad hidden = Spawn<DeactivateOnLoad>("Hidden");
        Spawn<DestroyOnLoad>("Gone");
        Transform parent = new GameObject("Parent").transform;
        BecomeChild child = Spawn<BecomeChild>("Child", b => b.requestedParent = parent);

        // At 0.5 s the 1 s delays have not elapsed yet. The on-load components have already acted,
        // and the display is already enabled.
        Host.Run(0.5f);
        Assert.False(target.activeSelf);
        Assert.False(hidden.gameObject.activeSelf);
        Assert.Null(GameObject.Find("Gone"));
        Assert.Equal(parent, child.transform.parent);
        Assert.True(display.enabled);
        // At 1.1 s the 1 s delays have run, while doomed, with 1.5 s of lifetime, is still alive.
        Host.Run(0.6f);
        Assert.False(display.enabled);
        Assert.True(target.activeSelf);
        Assert.False(victim.activeSelf);
        Assert.True(doomed != null);
        Host.Run(0.5f);
        // At 1.6 s it is gone; Unity's overloaded == reports a destroyed object as null.
        Assert.True(doomed == null);

        List<GameObject> pages = new List<GameObject> { new GameObject("A"), new GameObject("B") };
        ActivateGOsProgressively progressive = Spawn<ActivateGOsProgressively>("Pages", p => p.gameObjects = pages);
        // The first switch activates only A.
        progressive.SwitchToNext();
        Assert.True(pages[0].activeSelf && !pages[1].activeSelf);
        // With looping on, the next two switches go to B and then back to A.
        progressive.SwitchToNext();
        progressive.SwitchToNext();
        Assert.True(pages[0].activeSelf && !pages[1].activeSelf);
        // With looping off, the switches go from A to B, and a further switch stays on B.
        progressive.loop = false;
        progressive.SwitchToNext();
        progressive.SwitchToNext();
        Assert.True(!pages[0].activeSelf && pages[1].activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TransformHelpersMoveFollowLockAndMeasure()
    {
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(10, 0, 0);
        FollowTarget follower = Spawn<FollowTarget>("Follower", f => { f.target = target; f.followingSpeed = 2f; });
        EllipticalMovement orbiter = Spawn<EllipticalMovement>("Orbiter", e => e.speed = 90f);
        StickToTarget sticker = Spawn<StickToTarget>("Sticker", s => { s.targetName = "Target"; s.rotation = true; });
        LockTransform locked = Spawn<LockTransform>("Locked", l => { l.lockPosition = l.lockRotation = l.lockScale = true; l.enabled = false; });
        LockOtherOnSpawn locker = Spawn<LockOtherOnSpawn>("Locker", l => l.target = locked.gameObject);
        LimitScale limited = Spawn<LimitScale>("Limited", l => l.transform.localScale = new Vector3(2, 0.5f, 3));
        OpposeTargetPosition opposite = Spawn<OpposeTargetPosition>("Opposite", o => { o.target = target; o.maxRadius = 2f; });
        IncreasePositionThroughCommand stepper = Spawn<IncreasePositionThroughCommand>("Stepper", i => { i.keyCode = KeyCode.Q; i.offset = new Vector3(1, 0, 0); i.logLocalPosition = true; });
        VelocityCalculator meter = Spawn<VelocityCalculator>("Meter");
        // Set to a target while x is not followed, or with no target to turn to: nothing moves.
        StickToTarget heightOnly = Spawn<StickToTarget>("HeightOnly", s => { s.x = false; s.rotateToTargetFirst = true; });
        GameObject pivot = new GameObject("Pivot");
        pivot.transform.eulerAngles = new Vector3(0, 0, 30);
        // A parent at 30° plus a local 10° gives 40° in world space, which the lock holds.
        LockTransform counterRotated = Spawn<LockTransform>("CounterRotated", l => { l.independentOfParent = l.lockRotation = true; l.transform.localEulerAngles = new Vector3(0, 0, 10); }, pivot.transform);

        Host.Run(1f);
        Assert.Equal(40f, counterRotated.transform.eulerAngles.z, 3);
        // A speed of 2 for 1 s moves the follower 2 units toward the target at x = 10.
        Assert.Equal(2f, follower.transform.position.x, 2);
        Assert.Equal(new Vector3(0, 11, 0), orbiter.transform.localPosition);
        // Each scale component is limited to at most 1: 2 becomes 1, 0.5 is kept and 3 becomes 1.
        Assert.Equal(new Vector3(1, 0.5f, 1), limited.transform.localScale);
        // The object sits opposite the target at (10,0,0), capped at the radius of 2.
        Assert.Equal(new Vector3(-2, 0, 0), opposite.transform.localPosition);
        // LockOtherOnSpawn has enabled the lock, which was spawned disabled.
        Assert.True(locked.enabled);

        target.transform.position = new Vector3(3, 4, 0);
        target.transform.eulerAngles = new Vector3(0, 0, 90);
        locked.transform.position = new Vector3(5, 5, 0);
        locked.transform.localScale = new Vector3(3, 3, 3);
        meter.transform.position = new Vector3(1, 0, 0);
        Host.Press(KeyCode.Q);
        Host.Frame();
        // The target at (3,4,0) is 5 units away. The opposite direction (-0.6,-0.8) times the
        // radius 2 gives (-1.2,-1.6,0).
        Assert.Equal(new Vector3(-1.2f, -1.6f, 0), opposite.transform.localPosition);
        Assert.Equal(new Vector3(3, -6, 0), sticker.transform.position);
        // The lock has put back the position and scale the object had when the lock was enabled.
        Assert.Equal(Vector3.zero, locked.transform.position);
        Assert.Equal(Vector3.one, locked.transform.localScale);
        // The meter moved 1 unit in one frame, so a velocity of 60 means a frame of 1/60 s.
        Assert.Equal(60f, meter.velocity.x, 2);
        // Pressing Q steps the object by (1,0,0) and logs its new local position.
        Assert.Contains("1, 0", Host.Logs);
        // Destroying the locker disables the lock again, as the check after the next frame shows.
        Object.Destroy(locker.gameObject);
        heightOnly.SetTarget(target);
        Host.Frame();
        Assert.False(locked.enabled);
        Assert.Equal(Vector3.zero, heightOnly.transform.position);

        TransformExtensions extensions = Spawn<TransformExtensions>("Extensions");
        new GameObject("Child").transform.SetParent(extensions.transform);
        // Sets x to 3 and offsets y by 2 from 0, then sets the rotation and the y scale. The one
        // child added above is destroyed.
        extensions.SetLocalPosition_x(3f);
        extensions.OffsetLocalPosition_y(2f);
        extensions.SetLocalRotation_z(30f);
        extensions.SetLocalScale_y(4f);
        extensions.DestroyChild();
        extensions.gameObject.AddComponent<GameObjectExtensions>().SetLayer("Enemy");
        Host.Frame();
        Assert.Equal(new Vector3(3, 2, 0), extensions.transform.localPosition);
        Assert.Equal(30f, extensions.transform.localEulerAngles.z, 3);
        Assert.Equal(new Vector3(1, 4, 1), extensions.transform.localScale);
        Assert.Equal(0, extensions.transform.childCount);
        Assert.Equal(LayerMask.NameToLayer("Enemy"), extensions.gameObject.layer);
        // The extension form on GameObject, called with its extra flag, sets the follower's layer.
        follower.gameObject.SetLayer("Enemy", true);
        Assert.Equal(8, follower.gameObject.layer);
        NoExceptions();
    }

    [Fact]
    public void DragTransformFollowsTheMouseWhileTheButtonIsHeld()
    {
        Camera camera = Spawn<Camera>("Main Camera", c => c.tag = "MainCamera");
        camera.transform.position = new Vector3(0, 0, -10);
        DragTransform dragged = Spawn<DragTransform>("Dragged", d => d.gameObject.AddComponent<BoxCollider2D>());
        // The mouse is pressed 0.2 units right of the collider's centre. The grab offset is kept,
        // so moving the mouse to (2.2,1) puts the object at (2,1).
        Host.SetMouse(camera.WorldToScreenPoint(new Vector3(0.2f, 0, 0)), true);
        Host.Frame();
        Host.SetMouse(camera.WorldToScreenPoint(new Vector3(2.2f, 1, 0)), true);
        Host.Frame();
        Assert.Equal(new Vector3(2, 1, 0), dragged.transform.position);
        // Once the button is released, the object no longer follows the mouse.
        Host.SetMouse(camera.WorldToScreenPoint(new Vector3(4, 4, 0)), false);
        Host.Run(0.1f);
        Assert.Equal(new Vector3(2, 1, 0), dragged.transform.position);
        NoExceptions();
    }

    [Fact]
    public void DebugDisplaysLogFramesAndStamps()
    {
        Spawn<StartTimeCounter>("Counter");
        Spawn<TimeStamper>("Stamper", s => { s.logStamp = true; s.stampKey = KeyCode.Q; });
        FPSDisplay fps = Spawn<FPSDisplay>("Fps");
        Host.Run(0.5f);
        // Q is held over two frames, then released and pressed again before the last frame, which
        // gives two stamps.
        Host.Press(KeyCode.Q);
        Host.Frame();
        Host.Frame();
        Host.Release(KeyCode.Q);
        Host.Press(KeyCode.Q);
        Host.Frame();

        Assert.Single(Host.Logs, l => l.StartsWith("Startup Time : "));
        // The first stamp carries index 0 and a time a little over the 0.5 s run.
        Assert.Contains(Host.Logs, l => l.StartsWith("0 : 0.516"));
        Assert.Contains(Host.Logs, l => l.StartsWith("1 : "));
        // FPSDisplay draws one label while enabled, and toggling it removes the label by the next
        // frame.
        Assert.Single(GUI.labels);
        Assert.Contains("fps", GUI.labels[0]);
        fps.ToggleEnable();
        Host.Frame();
        Assert.Empty(GUI.labels);
        NoExceptions();
    }

    [Fact]
    public void GizmoShapesAreLinesAndRangeIncludesItsBounds()
    {
        // A circle of radius 2 drawn in 4 segments is a square whose sides are chords of length
        // 2√2.
        GizmosExtra.GizmosDrawCircle(Vector3.zero, Vector3.forward, 2f, 4);
        Assert.Equal(4, Gizmos.lines.Count);
        foreach (KeyValuePair<Vector3, Vector3> line in Gizmos.lines)
            Assert.Equal(2f * Mathf.Sqrt(2f), Vector3.Distance(line.Key, line.Value), 3);

        Gizmos.lines.Clear();
        // An arrow from the origin to (4,0,0) with head size 1 is a shaft plus two head lines. The
        // second head line ends one unit back from the tip at 45°, at (4-√0.5, -√0.5, 0).
        GizmosExtra.GizmosDrawArrow(Vector3.zero, new Vector3(4, 0, 0), 1f);
        Assert.Equal(3, Gizmos.lines.Count);
        Assert.Equal(new Vector3(4 - Mathf.Sqrt(0.5f), -Mathf.Sqrt(0.5f), 0), Gizmos.lines[1].Value);

        Range range = new Range { Min = 2, Max = 5 };
        // Both bounds count as within the range.
        Assert.True(range.WithinRange(2) && range.WithinRange(5));
        Assert.False(range.WithinRange(5.01f) || range.WithinRange(1.99f));
        // When Min is above Max, no value is within the range.
        Assert.False(new Range { Min = 5, Max = 2 }.WithinRange(3));
    }

    [Fact]
    public void SteamSwitchSetsTheManagerActive()
    {
        GameObject manager = new GameObject("SteamManager");
        SteamEnabler enabler = Spawn<SteamEnabler>("SteamEnabler", s => s.steamManager_GO = manager);
        // Each call sets the manager's active state and the enabled flag together.
        enabler.DisableSteam();
        Assert.False(manager.activeSelf || enabler.steam_enabled);
        enabler.EnableSteam();
        Assert.True(manager.activeSelf && enabler.steam_enabled);
    }
}

public class EventTests : EngineTest
{
    [Fact]
    public void EventsFireOnTimeOnKeysAndOnTouch()
    {
        Audio();
        Systems();
        Shaker shaker = CamerasShaker();
        int down = 0, stay = 0, up = 0, delayed = 0, realtime = 0, frequent = 0, repeated = 0, same = 0, touched = 0, transformed = 0, left = 0;
        Spawn<OnKeyPressEvent>("Down", e => { e.key = KeyCode.Q; e.onKeyPressEvent.AddListener(() => down++); });
        Spawn<OnKeyPressEvent>("Stay", e => { e.key = KeyCode.Q; e.keyPressType = KeyPressType.Stay; e.onKeyPressEvent.AddListener(() => stay++); });
        Spawn<OnKeyPressEvent>("Up", e => { e.key = KeyCode.Q; e.keyPressType = KeyPressType.Up; e.onKeyPressEvent.AddListener(() => up++); });
        // Fires after a scaled delay of 0.5 s, then in three waves 0.25 s apart.
        Spawn<DelayedEvent>("Delayed", d => { d.delay = 0.5f; d.waves = 3; d.waitTime = 0.25f; d.delayedEvent.AddListener(() => delayed++); });
        // The same delay, but counted in unscaled time.
        Spawn<DelayedEvent>("Realtime", d => { d.delay = 0.5f; d.ignoreTimeScale = true; d.delayedEvent.AddListener(() => realtime++); });
        Spawn<FrequentEvent>("Frequent", f => { f.invokeCount = 4; f.timeSpan = 1f; f.tamer = 0.5f; f.requestedEvent.AddListener(() => frequent++); });
        Spawn<RepeatedEvent>("Repeated", r =>
        {
            r.onStart = true;
            for (int i = 1; i <= 2; i++)
            {
                RepeatedEvent.DelayedEventWithSound entry = new RepeatedEvent.DelayedEventWithSound { delay = 0.1f * i, sound_name = "Boom" + i, shake_intensity = 0.3f, shake_duration = 1f };
                entry.firedEvent = new UnityEngine.Events.UnityEvent();
                entry.firedEvent.AddListener(() => repeated++);
                r.delayedEventsWithSound.Add(entry);
            }
        });
        Spawn<RepeatedSameEvent>("Same", r => { r.onStart = true; r.delay = 0.1f; r.delays.AddRange(new[] { 0f, 0.1f, 0.2f }); r.sound_name = "Tock"; r.firedEvent.AddListener(() => same++); });
        EventCaller caller = Spawn<EventCaller>("Caller", c =>
        {
            c.awake.AddListener(() => Debug.Log("awake"));
            c.start.AddListener(() => Debug.Log("start"));
            c.onDestroy.AddListener(() => Debug.Log("destroyed"));
            c.customEvents.Add(new UnityEngine.Events.UnityEvent());
            c.customEvents[0].AddListener(() => Debug.Log("custom"));
        });

        // Holding Q for 0.05 s gives one down, three stay frames, and one up on release.
        Host.Press(KeyCode.Q);
        Host.Run(0.05f);
        Host.Release(KeyCode.Q);
        // At half time scale, 0.5 s of real time is only 0.25 s of game time. The unscaled event
        // fires, but the scaled one does not yet.
        Time.timeScale = 0.5f;
        Host.Run(0.5f);
        Assert.Equal(new[] { 1, 3, 1 }, new[] { down, stay, up });
        Assert.Equal(1, realtime);
        Assert.Equal(0, delayed);
        Assert.Equal(1, frequent);
        // Both repeated entries, at 0.1 s and 0.2 s, have fired, each playing its own sound. The
        // shaker holds their intensity of 0.3.
        Assert.Equal(2, repeated);
        Assert.Equal(new[] { 1, 1 }, new[] { PlayCount("Boom1"), PlayCount("Boom2") });
        Assert.Equal(0.3f, shaker.intensity);
        Time.timeScale = 1f;
        // Back at normal scale, one more second passes the 0.5 s delay and both 0.25 s waits,
        // which gives three delayed calls.
        Host.Run(1f);
        Assert.Equal(3, delayed);
        Assert.Equal(2, frequent);
        // Three delays fire, each playing Tock once.
        Assert.Equal(3, same);
        Assert.Equal(3, PlayCount("Tock"));
        caller.CallEvent(0);
        // Only index 0 exists, and the log shows nothing added for index 1.
        caller.CallEvent(1);
        Object.Destroy(caller.gameObject);
        Host.Frame();
        // The exact list also shows that no other component logged anything.
        Assert.Equal(new[] { "awake", "start", "custom", "destroyed" }, Host.Logs.ToArray());

        // Unscaled: nothing before Restart, later waves go on while paused, a new Restart waits the
        // whole delay again.
        int unscaled = 0;
        DelayedEvent paused = Spawn<DelayedEvent>("Paused", d => { d.onStart = false; d.ignoreTimeScale = true; d.delay = 0.5f; d.waves = 2; d.waitTime = 0.25f; d.delayedEvent.AddListener(() => unscaled++); });
        Host.Run(1f);
        Assert.Equal(0, unscaled);
        Time.timeScale = 0f;
        // Restarted with time stopped: counting unscaled time, it fires at 0.5 s and 0.75 s, both
        // waves within the 0.8 s.
        paused.Restart();
        Host.Run(0.8f);
        Assert.Equal(2, unscaled);
        // A restart starts the wait over: nothing new 0.1 s later, and the first wave again once
        // 0.5 s has passed.
        paused.Restart();
        Host.Run(0.1f);
        Assert.Equal(2, unscaled);
        Host.Run(0.5f);
        Assert.Equal(3, unscaled);
        Time.timeScale = 1f;

        // Touches: a layer or a name, with the fired prefab, sound, event and shake.
        GameObject spark = Prefab("Spark");
        OnTouchEvent wall = Spawn<OnTouchEvent>("Wall", t =>
        {
            t.gameObject.AddComponent<BoxCollider2D>();
            // The wall reacts to an object named Ball by spawning the spark, playing a sound named
            // after the Clang object, and shaking.
            t.firedPrefab = spark; t.firedSound = new GameObject("Clang"); t.actorName = "Ball";
            t.shakeIntensity = 0.5f; t.shakeDuration = 2f;
            t.firedEvent.AddListener(() => touched++);
        });
        // A second component on the same wall fires only on exit.
        OnTouchEvent exit = wall.gameObject.AddComponent<OnTouchEvent>();
        exit.onEnter = false; exit.onExit = true; exit.actorName = "Ball";
        exit.firedEvent.AddListener(() => left++);
        ProjectileBehavior_TransformOnTouch shell = Spawn<ProjectileBehavior_TransformOnTouch>("Shell", p =>
        {
            p.toucherTag = "Enemy";
            p.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
            p.onTouchEvents.AddListener(() => transformed++);
        });
        // Kept far from the wall, so the shell meets the ball only when the ball is moved to y =
        // 20.
        shell.transform.position = new Vector3(0, 20, 0);
        Rigidbody2D ball = Spawn<Rigidbody2D>("Ball", b => { b.gravityScale = 0f; b.velocity = new Vector2(0, 2); b.gameObject.AddComponent<CircleCollider2D>(); b.tag = "Enemy"; });
        // Rising at 2 units/s from y = -1.5, the ball reaches the wall within the 0.5 s run.
        ball.transform.position = new Vector3(0, -1.5f, 0);
        Host.Run(0.5f);
        Assert.Equal(1, touched);
        Assert.Equal(1, PlayCount("Clang"));
        Assert.Single(GameObject.Find("TemporaryObjects").GetComponentsInChildren<Transform>(), t => t.name == "Spark(Clone)");
        Assert.Equal(0.5f, shaker.intensity);
        Assert.Equal(0, transformed);
        // Moving the ball to the shell ends its contact with the wall, which fires the exit event
        // once. It also lets the shell's Enemy-tag check fire.
        ball.transform.position = new Vector3(0, 20, 0);
        Host.Frame();
        Assert.Equal(1, transformed);
        Assert.Equal(new[] { 1, 1 }, new[] { touched, left });
        NoExceptions();
    }
}
