/*
 * Builds the five boss behaviours inside the loaded example level, wiring their parts, gunners,
 * destroyers, scene tweens and sound names through small helpers. Each test then advances
 * simulated time phase by phase and checks positions, colliders, renderers, shots fired and sounds
 * logged. Gunners made by Gunner fire the level's bullets, and Shots counts them by sender in the
 * enemy bullets accumulator. Destroyer gives each destructible part two mini explosions over 0.2
 * s. Every test finishes through DestroyBossAndEndTheLevel, which checks that the boss goes first
 * and the level ends only after its end delay.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using Xunit;

// Each boss built as its scene holds it, inside the example's level, and run from its intro
// through its phase change to the level's end.
public class BossTests : EngineTest
{
    // The example's level with the ship aside and out of reach of the bosses' fire.
    static LevelStartEndTriggerer BossLevel()
    {
        // LoadLevel hands back the ship. The spot (-3, -3) is also where the warning crosshairs
        // are expected later, and disabling the collider keeps bullets from hitting the ship.
        GameObject ship = LoadLevel();
        ship.transform.position = new Vector3(-3f, -3f, 0f);
        ship.GetComponent<Collider2D>().enabled = false;
        return GameObject.Find("LevelDelimiters").GetComponent<LevelStartEndTriggerer>();
    }

    // A destructible part: a few quick mini explosions when asked, then the real one.
    static EnemyDestroyer Destroyer(GameObject part, System.Action onMiniExplosions = null)
    {
        EnemyDestroyer destroyer = part.AddComponent<EnemyDestroyer>();
        // No shockwave, and an explosion sound group the play log can count.
        destroyer.shockwaveStrength = 0;
        destroyer.explosionSoundGroupName = "Explosion";
        destroyer.miniExplosionsNumber = 2;
        destroyer.miniExplosionsTime = 0.2f;
        if (onMiniExplosions != null)
        {
            // With a callback, a normal DestroySelf goes through the mini explosions and fires the
            // event, which is how the bosses' OnMiniExplosions and phase-change methods get
            // called.
            destroyer.useMiniExplosionsForStandardDestroy = true;
            destroyer.onMiniExplosionsEvent.AddListener(onMiniExplosions);
        }
        return destroyer;
    }

    // A gunner firing the level's bullets downward, in waves of its own (waves < 0) or when told.
    static EnemyGunnerController Gunner(string name, Transform parent, int waves = 0)
    {
        GameObject go = Go(name, parent, false);
        go.tag = "EnemyGunner";
        // The object is activated only at the end, once gunner, body and controller are filled in.
        EnemyGunner gunner = go.AddComponent<EnemyGunner>();
        gunner.targetRigidbody = go.AddComponent<Rigidbody2D>();
        gunner.targetRigidbody.gravityScale = 0f;
        // An angle of 270 degrees fires straight down, spawning each bullet 0.5 units from the
        // gunner.
        gunner.ejectorSlots.Add(new EnemyGunner.EjectorSlot { projectile = Level.BulletPrefab(), propulsionAngle = 270f, spawnAngle = 270f, spawnRadius = 0.5f });
        EnemyGunnerController controller = go.AddComponent<EnemyGunnerController>();
        // A shot every 0.2 s in loops of 0.5 s.
        controller.gunner = gunner; controller.shootTime = 0.2f; controller.loopTime = 0.5f; controller.wavesNumber = waves;
        go.SetActive(true);
        return controller;
    }

    static int Shots(Component gunner)
    {
        // Counts live bullets whose sender is this gunner's object. Any component of it will do,
        // such as a transform.
        return GameObject.Find("BulletsAccumulator_Enemies").GetComponentsInChildren<ProjectileCollisionSystem>().Count(p => p.sender == gunner.gameObject);
    }

    // A scene tween that a boss restarts by its id: here it scales its object up from nothing.
    static DOTweenAnimation Animation(string name, Transform parent, string id)
    {
        GameObject go = Go(name, parent);
        // Starting from scale zero makes a played animation show as a scale above 0, and an
        // unplayed one as exactly zero.
        go.transform.localScale = Vector3.zero;
        DOTweenAnimation animation = go.AddComponent<DOTweenAnimation>();
        animation.animationType = DOTweenAnimationType.Scale; animation.endValueV3 = Vector3.one;
        animation.id = id; animation.duration = 0.1f; animation.autoPlay = false;
        return animation;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // The tolerance of 1e-4 absorbs the float error of tweened positions.
        Assert.True(Vector3.Distance(expected, actual) < 1e-4f, expected + " expected, got " + actual.x + "," + actual.y);
    }

    static AnimationCurve Linear() { return AnimationCurve.Linear(0f, 0f, 1f, 1f); }

    // The boss's last destruction: it goes after its mini explosions, and the level ends.
    static void DestroyBossAndEndTheLevel(MonoBehaviour boss, LevelStartEndTriggerer flow)
    {
        boss.GetComponent<EnemyDestroyer>().DestroySelf();
        // Destroying the boss makes the ship invincible at once.
        Assert.True(GameObject.Find("Aircraft").GetComponent<Invincibility>().invincible);
        // After 0.3 s the two mini explosions over 0.2 s are over and the boss is gone; Unity's ==
        // reports a destroyed object as null. With the 0.5 s end delay, the level has not ended at
        // 0.3 s but has by 0.9 s.
        Host.Run(0.3f);
        Assert.True(boss == null);
        Assert.False(flow.LevelEnded());
        Host.Run(0.6f);
        Assert.True(flow.LevelEnded());
        NoExceptions();
    }

    [Fact]
    public void GearGunsFireThenTheCoreUntilTheBossFalls()
    {
        LevelStartEndTriggerer flow = BossLevel();
        EnemyGunnerController[] gears = new EnemyGunnerController[2];
        BossBehavior_1 boss = Spawn<BossBehavior_1>("Boss_1", b =>
        {
            // Every boss here starts at y = 9 and moves to y = 4 over 0.5 s, so a 0.6 s run ends
            // the intro.
            b.transform.position = new Vector3(0f, 9f, 0f);
            b.core = Go("Core", b.transform);
            b.core.AddComponent<CircleCollider2D>();
            b.shell = Go("Shell", b.transform);
            Destroyer(b.shell);
            // Endless waves (-1), but the core gunner stays inactive until the core opens.
            b.coreGunner = Gunner("CoreGunner", b.core.transform, -1).gameObject;
            b.coreGunner.SetActive(false);
            for (int i = 0; i < 2; i++)
            {
                gears[i] = Gunner("GearGun_" + i, b.shell.transform, -1);
                Destroyer(gears[i].gameObject);
                b.gearGuns.Add(gears[i].gameObject);
            }
            b.intro_destination = new Vector2(0f, 4f); b.intro_duration = 0.5f;
            b.rumbleIdle_soundGroupName = "Rumble"; b.rumbleIdle_soundDelay = 0.2f;
            // Two impacts, at 0.1 s and 0.3 s.
            b.rumbleImpact_soundGroupName = "RumbleImpact"; b.rumblImpacts_delays.AddRange(new[] { 0.1f, 0.3f });
            b.endLevelDelay = 0.5f;
            // The boss's own destroyer runs its mini explosions, which call both OnMiniExplosions
            // and PlayFinalRumbleSounds.
            Destroyer(b.gameObject, b.OnMiniExplosions).onMiniExplosionsEvent.AddListener(b.PlayFinalRumbleSounds);
        });

        // The intro, its rumbles fading impact by impact, and the gear guns firing.
        Host.Run(0.6f);
        Assert.Equal(new Vector3(0f, 4f, 0f), boss.transform.position);
        Assert.Equal(1, PlayCount("Rumble"));
        Assert.Equal(new[] { 1f, 0.25f }, MasterAudio.Played.FindAll(p => p.group == "RumbleImpact").Select(p => p.volume));
        Assert.True(Shots(gears[0]) > 0 && Shots(gears[1]) > 0);
        // The core's collider and gunner stay off while the shell stands.
        Assert.False(boss.core.GetComponent<Collider2D>().enabled || boss.coreGunner.activeSelf);

        // With the gear guns gone the shell blows apart and the core opens and fires.
        foreach (EnemyGunnerController gear in gears) gear.GetComponent<EnemyDestroyer>().DestroySelf();
        // 0.1 s after the gear guns go, the core is still closed; by 0.5 s the shell has been
        // destroyed and the core's collider is on.
        Host.Run(0.1f);
        Assert.False(boss.core.GetComponent<Collider2D>().enabled);
        Host.Run(0.4f);
        Assert.True(boss.shell == null && boss.core.GetComponent<Collider2D>().enabled);
        Assert.True(Shots(boss.coreGunner.transform) > 0);

        DestroyBossAndEndTheLevel(boss, flow);
        // The last impact, played by PlayFinalRumbleSounds, has pitch 2.
        Assert.Equal(2f, MasterAudio.Played.FindLast(p => p.group == "RumbleImpact").pitch);
    }

    [Fact]
    public void WingsOpenTheirGunnersFireAndCloseUntilTheCoreIsBared()
    {
        LevelStartEndTriggerer flow = BossLevel();
        EnemyGunnerController[] wingGunners = new EnemyGunnerController[2];
        BossBehavior_2 boss = Spawn<BossBehavior_2>("Boss_2", b =>
        {
            b.transform.position = new Vector3(0f, 9f, 0f);
            b.intro_destination = new Vector2(0f, 4f); b.intro_duration = 0.5f;
            b.yoyoMovement_offset = new Vector2(0.5f, 0f); b.yoyoMovement_duration = 1f;
            b.wingRight = Go("WingRight", b.transform); b.wingLeft = Go("WingLeft", b.transform);
            // The wings open to ±2 and close to ±1. They move after a 0.7 s delay, take 0.2 s each
            // way and hold each position for 1 s.
            b.wingRight_open_movementPosition = new Vector2(2f, 0f); b.wingLeft_open_movementPosition = new Vector2(-2f, 0f);
            b.wingRight_close_movementPosition = new Vector2(1f, 0f); b.wingLeft_close_movementPosition = new Vector2(-1f, 0f);
            b.wingsMovement_delay = 0.7f; b.wingsMovement_open_duration = b.wingsMovement_close_duration = 0.2f;
            b.wingsMovement_open_stayDuration = b.wingsMovement_close_stayDuration = 1f;
            GameObject[] wings = { b.wingRight, b.wingLeft };
            SpriteRenderer[] backgrounds = new SpriteRenderer[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject background = Go("WingGunnerBG", wings[i].transform);
                backgrounds[i] = background.AddComponent<SpriteRenderer>();
                background.AddComponent<BoxCollider2D>();
                Destroyer(background);
                // Zero waves: these gunners fire only when the boss tells them to.
                wingGunners[i] = Gunner("WingGunner", background.transform);
                wingGunners[i].gameObject.AddComponent<SpriteRenderer>();
                // The score emitter has two tweens, Appear (from scale zero) and Disappear, and
                // starts inactive for the boss to show.
                GameObject emitter = Animation("WingScoreEmitter", background.transform, "Appear").gameObject;
                DOTweenAnimation disappear = emitter.AddComponent<DOTweenAnimation>();
                disappear.animationType = DOTweenAnimationType.Scale; disappear.id = "Disappear"; disappear.duration = 0.1f; disappear.autoPlay = false;
                emitter.SetActive(false);
            }
            b.wingGunners_BG_SP_right = backgrounds[0]; b.wingGunners_BG_SP_left = backgrounds[1];
            b.wingGunners_BG_col_right = backgrounds[0].GetComponent<Collider2D>(); b.wingGunners_BG_col_left = backgrounds[1].GetComponent<Collider2D>();
            b.wingGunners_SP_right = wingGunners[0].GetComponent<SpriteRenderer>(); b.wingGunners_SP_left = wingGunners[1].GetComponent<SpriteRenderer>();
            b.wingGunners_gunnerController_right = wingGunners[0]; b.wingGunners_gunnerController_left = wingGunners[1];
            // The true argument lets the search reach the inactive emitter; its first tween,
            // Appear, is the one found.
            b.wingGunners_BG_ScorePointsEmitter_right = backgrounds[0].GetComponentInChildren<DOTweenAnimation>(true);
            b.wingGunners_BG_ScorePointsEmitter_left = backgrounds[1].GetComponentInChildren<DOTweenAnimation>(true);
            b.wingGunners_open_position = new Vector2(0.5f, 1f); b.wingGunners_open_delay = 0.1f; b.wingGunners_open_duration = 0.2f;
            // Two crosshairs, 0.1 s apart, starting 0.05 s after the wings open.
            b.warningCrosshair_prefab = Host.Prefab("Crosshair"); b.warningCrosshairs_number = 2;
            b.warningCrosshairs_interval = 0.1f; b.warningCrosshairs_delayFromWingsOpen = 0.05f;
            b.temporaryObjectsCreator = GameObject.Find("Systems").GetComponent<TemporaryObjectsCreator>();
            b.bossObjectsAccumulator = Go("BossObjects");
            b.phase1_gunnerController = Gunner("Phase1Gunner", b.transform); b.phase1_gunner_fireDelay = 0.3f;
            b.phase1Core_enemyDestroyer = Destroyer(Go("Phase1Core", b.transform));
            b.phase2_core = Go("Core", b.transform);
            b.phase2_core.AddComponent<CircleCollider2D>();
            b.phase2_yoyoMovement_offset = new Vector2(0f, 0.5f);
            b.wingsMovement_open_sound = "WingsOpen"; b.wingsMovement_close_sound = "WingsClose";
            b.endLevelDelay = 0.5f;
            Destroyer(b.gameObject, b.OnMiniExplosions);
        });
        SpriteRenderer wingGunner = wingGunners[0].GetComponent<SpriteRenderer>();
        Collider2D wingCollider = boss.wingGunners_BG_col_right;

        // The intro, then the wings open: crosshairs on the ship, the wing gunners come out and fire.
        Host.Run(0.6f);
        Assert.Equal(4f, boss.transform.position.y, 4);
        // After the intro the wing gunners are fully transparent, and neither their colliders nor
        // the core's are on.
        Assert.Equal(0f, wingGunner.color.a);
        Assert.False(wingCollider.enabled || boss.phase2_core.GetComponent<Collider2D>().enabled);
        // At 1.1 s the right wing is at its open position.
        Host.Run(0.5f);
        Assert.Equal(new Vector3(2f, 0f, 0f), boss.wingRight.transform.localPosition);
        // Skip(1) drops the accumulator's own transform, which GetComponentsInChildren returns
        // first; both crosshairs were placed at the ship's (-3, -3).
        Assert.Equal(new[] { new Vector3(-3f, -3f, 0f), new Vector3(-3f, -3f, 0f) }, boss.bossObjectsAccumulator.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position));
        Assert.Equal(new Vector3(0.5f, 1f, 0f), wingCollider.transform.localPosition);
        Assert.Equal(1f, wingGunner.color.a);
        // Once out, the gunner is opaque, hittable and drawn in front, with sorting order 10.
        Assert.True(wingCollider.enabled && wingGunner.sortingOrder == 10);
        Transform scoreEmitter = boss.wingGunners_BG_ScorePointsEmitter_right.transform;
        Assert.True(scoreEmitter.gameObject.activeSelf && scoreEmitter.localScale.x > 0f);
        Assert.True(Shots(wingGunners[0]) > 0 && Shots(wingGunners[1]) > 0);
        // The central gunner holds its fire while the wings are open.
        Assert.Equal(0, Shots(boss.phase1_gunnerController));

        // The wings close, hiding the wing gunners, and the central gunner fires.
        Host.Run(1f);
        Near(new Vector3(1f, 0f, 0f), boss.wingRight.transform.localPosition);
        Near(new Vector3(0f, 1f, 0f), wingCollider.transform.localPosition);
        Assert.False(wingCollider.enabled);
        // Sorting order -4 puts the hidden gunner behind, and the Disappear tween has scaled the
        // emitter back to zero.
        Assert.Equal(-4, wingGunner.sortingOrder);
        Assert.Equal(Vector3.zero, scoreEmitter.localScale);
        Assert.True(Shots(boss.phase1_gunnerController) > 0);
        // One open and one close so far.
        Assert.Equal(new[] { 1, 1 }, new[] { PlayCount("WingsOpen"), PlayCount("WingsClose") });

        // Both wing gunners destroyed: the phase-1 core goes and the last core can be hit.
        boss.wingGunners_BG_SP_right.GetComponent<EnemyDestroyer>().DestroySelf();
        boss.wingGunners_BG_SP_left.GetComponent<EnemyDestroyer>().DestroySelf();
        // Within 0.1 s of both wing gunners going, the phase-1 core is destroyed and the last
        // core's collider is on.
        Host.Run(0.1f);
        Assert.True(boss.phase1Core_enemyDestroyer == null);
        Assert.True(boss.phase2_core.GetComponent<Collider2D>().enabled);
        // Two more seconds bring no further open sound: the wings don't open again in the last
        // phase.
        Host.Run(2f);
        Assert.Equal(1, PlayCount("WingsOpen"));

        DestroyBossAndEndTheLevel(boss, flow);
    }

    [Fact]
    public void TheCentralGunnerTurnsAndBothGunnerListsFireWithWarningLasers()
    {
        LevelStartEndTriggerer flow = BossLevel();
        BossBehavior_3 boss = Spawn<BossBehavior_3>("Boss_3", b =>
        {
            b.transform.position = new Vector3(0f, 9f, 0f);
            b.intro_destination = new Vector2(0f, 4f); b.intro_duration = 0.5f;
            b.yoyoMovement_offset = new Vector2(0.5f, 0f); b.yoyoMovement_duration = 1f;
            b.centralGunner = Go("CentralGunner", b.transform);
            // A linear turn of 90 degrees over 0.3 s, starting 0.6 s in and repeating 0.5 s apart.
            b.centralGunnerRotation_duration = 0.3f; b.centralGunnerRotation_destination = 90f;
            b.centralGunnerRotation_easeCurve_forth = b.centralGunnerRotation_easeCurve_back = Linear();
            b.centralGunnerRotation_startupDelay = 0.6f; b.centralGunnerRotation_delay = 0.5f;
            b.centralGunnerRotation_rotateMode = RotateMode.FastBeyond360;
            b.centralGunners_maxDelay = 0.01f; b.centralGunnersShoot_delay = 0.2f;
            for (int i = 0; i < 2; i++)
            {
                // Only the first list gets a destroyer, so only its loss ends phase one.
                EnemyGunnerController first = Gunner("CentralGunner_1_" + i, b.centralGunner.transform);
                Destroyer(first.gameObject);
                b.centralGunnersControllers_1.Add(first);
                b.centralGunnersControllers_2.Add(Gunner("CentralGunner_2_" + i, b.centralGunner.transform));
                // Each warning laser starts hidden at scale zero.
                b.warningLasers_phase1.Add(Animation("WarningLaser_" + i, b.centralGunner.transform, "ShowLaser"));
            }
            b.phase1Core_enemyDestroyer = Destroyer(Go("Phase1Core", b.transform));
            b.endLevelDelay = 0.5f;
            Destroyer(b.gameObject, b.OnMiniExplosions);
        });
        Transform gunner = boss.centralGunner.transform;

        // Intro; the central gunner turns forth and its first list fires on the way.
        Host.Run(0.6f);
        Assert.Equal(4f, boss.transform.position.y, 4);
        // At 0.6 s the startup delay is not over, so the gunner has not turned yet.
        Assert.Equal(0f, gunner.eulerAngles.z);
        // At 0.85 s the gunner is part way through its linear turn, between 45 and 90 degrees.
        Host.Run(0.25f);
        Assert.InRange(gunner.eulerAngles.z, 45f, 90f);
        Assert.True(boss.centralGunnersControllers_1.All(g => Shots(g) > 0));
        // The lasers stay hidden while the first list fires.
        Assert.Equal(Vector3.zero, boss.warningLasers_phase1[0].transform.localScale);

        // Back by a random turn; then the warning lasers show and the second list fires a second later.
        Host.Run(0.4f);
        Assert.True(boss.warningLasers_phase1.All(l => l.transform.localScale.x > 0f));
        Assert.True(boss.centralGunnersControllers_2.All(g => Shots(g) == 0));
        Host.Run(1f);
        Assert.True(boss.centralGunnersControllers_2.All(g => Shots(g) > 0));

        // The first list destroyed: the phase-1 core goes and the gunner stops turning.
        foreach (EnemyGunnerController first in boss.centralGunnersControllers_1) first.GetComponent<EnemyDestroyer>().DestroySelf();
        Host.Run(0.1f);
        Assert.True(boss.phase1Core_enemyDestroyer == null);
        Host.Run(0.6f);
        // Taken 0.7 s after the first list is destroyed; the same angle 1.5 s later shows the
        // turning has stopped.
        float angle = gunner.eulerAngles.z;
        Host.Run(1.5f);
        Assert.Equal(angle, gunner.eulerAngles.z);

        DestroyBossAndEndTheLevel(boss, flow);
    }

    [Fact]
    public void TrianglesExpandAndPunchThenHastePunchInTheLastPhase()
    {
        LevelStartEndTriggerer flow = BossLevel();
        BossBehavior_4 boss = Spawn<BossBehavior_4>("Boss_4", b =>
        {
            b.transform.position = new Vector3(0f, 9f, 0f);
            b.intro_destination = new Vector2(0f, 4f); b.intro_duration = 0.5f;
            b.yoyoMovement_offset = new Vector2(0.5f, 0f); b.yoyoMovement_duration = 1f;
            b.trianglesRotator = Go("TrianglesRotator", b.transform);
            b.trianglesRotation_duration = 0.3f; b.trianglesRotation_destination = 120f;
            b.trianglesRotation_easeCurve_forth = b.trianglesRotation_easeCurve_back = Linear();
            b.trianglesRotation_rotateMode = RotateMode.FastBeyond360;
            for (int i = 0; i < 3; i++)
            {
                GameObject triangle = Go("Triangle_" + i, b.trianglesRotator.transform);
                // Three triangles at local (0, 1) with colliders off, each destructible.
                triangle.transform.localPosition = new Vector3(0f, 1f, 0f);
                triangle.AddComponent<CircleCollider2D>().enabled = false;
                Destroyer(triangle);
                b.triangles_phase1.Add(triangle);
            }
            // Equal minimum and maximum make the delay between turns a fixed 0.5 s.
            b.trianglesRotation_minDelay = b.trianglesRotation_maxDelay = 0.5f;
            b.expansionWarningCircle_prefab = Host.Prefab("ExpansionWarning");
            // An expansion offset of 1 takes each triangle from y = 1 out to 2.
            b.trianglesExpansionClosing_offset = 1f; b.trianglesExpansion_duration = 0.2f; b.trianglesExpansion_delayAfterRotating = 0.4f;
            b.trianglesClosing_duration = 0.2f; b.trianglesClosing_delay = 0.1f;
            b.punchWarningCircle_prefab = Host.Prefab("PunchWarning"); b.trianglesPunch_delayAfterWarning = 0.2f;
            b.punchWarningLasers_phase1.Add(Animation("PunchLaser", b.trianglesRotator.transform, "ShowLaser"));
            // A punch offset of 2 sends the triangles past 1.5 before they close again.
            b.trianglesPunchOpeningClosing_offset = 2f; b.trianglesPunchOpening_duration = 0.1f; b.trianglesPunchClosing_duration = 0.2f;
            b.phase1_enemyDestroyer = Destroyer(Go("Phase1Body", b.transform));
            b.intro_phase2_destination = new Vector2(0f, 2f); b.intro_phase2_duration = 0.3f;
            b.yoyoMovement_phase2_offset = new Vector2(0.5f, 0f); b.yoyoMovement_phase2_duration = 1f;
            b.hastePunchWarningCircle_prefab = Host.Prefab("HastePunchWarning"); b.trianglesHastePunch_delayAfterWarning = 0.2f;
            b.trianglesHastePunch_startDelay = 0.5f; b.trianglesHastePunch_delay = 0.5f;
            b.trianglesHastePunchOpeningClosing_offset = 1.5f;
            b.trianglesHastePunchOpening_duration = b.trianglesHastePunchClosing_duration = 0.1f;
            b.trianglesRotateToRandomAngle_phase2 = Go("Phase2Triangles", b.transform).AddComponent<RotateToRandomAngle>();
            // The phase-2 rotator does not start by itself and turns by 30 to 60 degrees when
            // asked.
            b.trianglesRotateToRandomAngle_phase2.onStart = false;
            b.trianglesRotateToRandomAngle_phase2.minRotationAngle = 30f; b.trianglesRotateToRandomAngle_phase2.maxRotationAngle = 60f;
            b.trianglesRotateToRandomAngle_phase2.rotation_easeType = Ease.Linear;
            b.triangles_phase2.Add(Go("Phase2Triangle", b.trianglesRotateToRandomAngle_phase2.transform));
            b.trianglesPunch_soundName = "Punch"; b.trianglesPunchWarning_soundName = "PunchWarning";
            b.trianglesExpansion_soundName = "Expansion"; b.trianglesExpansionWarning_soundName = "ExpansionWarning";
            b.trianglesHastePunch_soundName = "HastePunch"; b.trianglesHastePunchWarning_soundName = "HastePunchWarning";
            b.endLevelDelay = 0.5f;
            Destroyer(b.gameObject, b.OnMiniExplosions);
        });
        Transform triangle0 = boss.triangles_phase1[0].transform;

        // The intro; the triangles turn and expand with a warning, the swaying stops meanwhile.
        Host.Run(0.6f);
        Assert.Equal(4f, boss.transform.position.y, 4);
        // The triangles' colliders come on once the intro is done.
        Assert.True(triangle0.GetComponent<Collider2D>().enabled);
        Host.Run(0.55f);
        // Expanded: 1 + the offset of 1 = 2.
        Assert.Equal(2f, triangle0.localPosition.y, 3);
        Assert.NotNull(GameObject.Find("ExpansionWarning(Clone)"));
        // The x position is unchanged over 0.03 s, showing the swaying is paused.
        float x = boss.transform.position.x;
        Host.Run(0.03f);
        Assert.Equal(x, boss.transform.position.x);

        // They close, a punch is warned, they punch out and come back, out of reach meanwhile.
        Host.Run(0.42f);
        // The punch warning is parented to the boss, so it moves with the boss.
        Assert.Equal(boss.transform, GameObject.Find("PunchWarning(Clone)").transform.parent);
        Assert.True(boss.punchWarningLasers_phase1[0].transform.localScale.x > 0f);
        Host.Run(0.2f);
        // While punching, a triangle's collider is off and it sits beyond 1.5.
        Assert.False(triangle0.GetComponent<Collider2D>().enabled);
        Assert.True(triangle0.localPosition.y > 1.5f);
        Host.Run(0.25f);
        // The triangles are back at y = 1 and can be hit again.
        Assert.Equal(1f, triangle0.localPosition.y, 3);
        Assert.True(triangle0.GetComponent<Collider2D>().enabled);
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { PlayCount("ExpansionWarning"), PlayCount("Expansion"), PlayCount("PunchWarning"), PlayCount("Punch") });

        // All triangles destroyed: the boss moves down and haste-punches with its last triangles.
        foreach (GameObject triangle in boss.triangles_phase1) triangle.GetComponent<EnemyDestroyer>().DestroySelf();
        Host.Run(0.1f);
        // The phase-1 body is destroyed and the rotator is reset to 0 degrees.
        Assert.True(boss.phase1_enemyDestroyer == null);
        Assert.Equal(0f, boss.trianglesRotator.transform.eulerAngles.z);
        Host.Run(0.35f);
        // The phase-2 intro moves the boss down to y = 2 over 0.3 s.
        Assert.Equal(2f, boss.transform.position.y, 3);
        Host.Run(0.45f);
        // The random turn falls within the configured 30 to 60 degrees.
        Assert.InRange(boss.trianglesRotateToRandomAngle_phase2.transform.eulerAngles.z, 30f, 60f);
        Assert.Equal(boss.transform, GameObject.Find("HastePunchWarning(Clone)").transform.parent);
        Assert.True(boss.triangles_phase2[0].transform.localPosition.y > 0f);
        Host.Run(0.3f);
        // The haste punch sends the phase-2 triangle out and back to 0.
        Assert.Equal(0f, boss.triangles_phase2[0].transform.localPosition.y, 3);
        // Punch is still at 1, so no ordinary punch happens in the last phase.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { PlayCount("HastePunchWarning"), PlayCount("HastePunch"), PlayCount("Punch") });

        DestroyBossAndEndTheLevel(boss, flow);
    }

    [Fact]
    public void SaintEyesChooseAWarnedAttackThenTheGunnerJumpsAndFollows()
    {
        LevelStartEndTriggerer flow = BossLevel();
        GameObject ship = GameObject.Find("Aircraft");
        // The ripple effect needs a camera. A 10 s lifetime keeps every ripple alive so they can
        // be counted.
        RippleEffect ripples = Go("RippleCamera").AddComponent<RippleEffect>();
        ripples.gameObject.AddComponent<Camera>();
        ripples.rippleLifetime = 10f;
        GameObject mainCamera = GameObject.Find("Main Camera");
        // A shield every 0.45 s.
        ShieldSpawner shields = Spawn<ShieldSpawner>("ShieldSpawner", s => { s.shieldProvider_prefab = Host.Prefab("ShieldProvider"); s.spawnPeriod = 0.45f; });
        BossBehavior_5 boss = Spawn<BossBehavior_5>("Boss_5", b =>
        {
            b.transform.position = new Vector3(0f, 9f, 0f);
            b.aircraft = ship;
            Fill(b);
            // Every delayed event under the boss, inactive ones included, is shortened to 0.05 s
            // and activated.
            foreach (DelayedEvent delayed in b.GetComponentsInChildren<DelayedEvent>(true)) { delayed.delay = 0.05f; delayed.gameObject.SetActive(true); }
            // Turning the camera effects on also starts the gunner's first jump.
            b.phase2_followingCameraEffects_tweenerDelayedEvent_ON.delayedEvent.AddListener(b.Phase2_RotationJump_ForTheFirstTime);
            // Destroying the first phase's object calls PrepareLastPhase through its mini
            // explosions.
            Destroyer(b.phase_1_GO, b.PrepareLastPhase);
            b.intro_destination = new Vector2(0f, 4f); b.intro_duration = 0.5f;
            b.eyeBlinkClose_spriteAnimator = Go("EyeBlink", b.transform).AddComponent<SpriteAnimator>();
            b.eyeBlinkClose_spriteAnimator.enabled = false;
            b.yoyoMovement_offset = new Vector2(0.5f, 0f); b.yoyoMovement_duration = 1f;
            b.yoyo_durationOfPause = b.yoyo_durationOfResume = 0.2f;
            // The body goes dark 0.3 s after the intro and then after a fixed 1 s.
            b.blackON_introDelay = 0.3f; b.blackON_minDelay = b.blackON_maxDelay = 1f;
            b.introBlackOFF_rippleEffect = ripples;
            b.alternatingSaintEyes_delay = 0.2f;
            b.attackRippleEffect_source = b.transform;
            b.saintEyeChoice_distributionCurve = b.saintEyeChoice_last_distributionCurve = Linear();
            b.saintEyeChoice_soundDistributionCurve = b.saintEyeChoice_last_soundDistributionCurve = Linear();
            // A flat curve keeps every cast's volume and pitch at 1.
            b.saintEyeSoundVolume_curveOverCasts = b.saintEyeSoundPitch_curveOverCasts = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            b.player_shieldSpawner = shields;
            b.sainEyes_amountOfCasts = b.sainEyes_last_amountOfCasts = b.sainEyes_amountOfSoundCasts = b.sainEyes_last_amountOfSoundCasts = 1;
            b.sainEyeChoice_duration = 0.4f; b.sainEyeChoice_last_duration = 0.2f;
            // Chaining index 0 makes eye 0 the final choice, as the asserts below expect.
            b.saintEyes_chainedIndices.Add(new BossBehavior_5.SaintEye_IndexHandle { index = 0 });
            b.saintEyeFinalChoice_delay = b.thirdEye_Open_delayFromLastCast = 0.1f;
            b.lastCastScreenFX_whiteBalance = mainCamera.AddComponent<Colorful.WhiteBalance>();
            b.lastCastScreenFX_whiteBalance.enabled = false;
            b.lastCastScreenFX_duration = 0.1f; b.lastCastScreenFX_easeType = Ease.Linear;
            for (int i = 0; i < 3; i++)
            {
                b.attackRippleEffect.Add(ripples);
                b.saintEyes_alternation_GOs.Add(Prefab("SaintEye_" + i, typeof(SpriteRenderer)));
                GameObject finalEye = Prefab("FinalEye_" + i, typeof(DelayedEvent));
                // Each final eye's delayed event starts disabled, so its later enabling is
                // visible.
                finalEye.GetComponent<DelayedEvent>().enabled = false;
                b.saintEyesFinalChoice_persistentGOs.Add(finalEye);
                b.saintEye_sounds.Add("EyeSound_" + i);
                // The last-cast screen effect tints from white to red.
                b.lastCastScreenFX_colorSources.Add(Color.white);
                b.lastCastScreenFX_colorDestinations.Add(Color.red);
                b.attacks_warning_prefabs.Add(Host.Prefab("AttackWarning_" + i));
                b.attacks_prefabs.Add(Host.Prefab("Attack_" + i));
                b.attacks_sources.Add(Go("AttackSource_" + i, b.transform));
                // Each attack is warned 0.1 s and fired 0.3 s after the third eye opens, and
                // finishes 0.3 s later.
                b.attacks_finishedDelay.Add(0.3f); b.attackWarnings_delayFromThirdEyeOpen.Add(0.1f); b.attacks_delayFromThirdEyeOpen.Add(0.3f);
            }
            b.rippleEffect_sound = "Ripple"; b.body_blackOFF_sound = "BlackOff"; b.body_blackON_sound = "BlackOn"; b.thirdEyeOpen_sound = "ThirdEyeOpen";
            b.intro_phase2_destination = new Vector2(0f, 2f); b.intro_phase2_duration = 0.2f;
            b.phase2_followingCameraEffects_radialBlur = mainCamera.AddComponent<Colorful.RadialBlur>();
            b.phase2_followingCameraEffects_contrastVignette = mainCamera.AddComponent<Colorful.ContrastVignette>();
            b.phase2_followingCameraEffects_radialBlur.enabled = b.phase2_followingCameraEffects_contrastVignette.enabled = false;
            // The phase-2 gunner sits under the jump rotator and turns toward the ship at 360
            // degrees a second, but stays off until it follows.
            b.phase2_gunner_rotateTowards = Go("Phase2Gunner", b.phase2_gunnerJumpRotator.transform).AddComponent<RotateTowards>();
            b.phase2_gunner_rotateTowards.targetName = "Aircraft"; b.phase2_gunner_rotateTowards.angularSpeed = 360f;
            b.phase2_gunner_rotateTowards.enabled = false;
            // Equal minimum and maximum fix the follow time at 1 s.
            b.phase2_rotationFollowAfterJumpDelay = 0.2f; b.phase2_rotationFollow_minDuration = b.phase2_rotationFollow_maxDuration = 1f;
            b.phase2_rotationJump_duration = 0.3f; b.phase2_rotationJump_ease = Ease.Linear;
            b.phase2_gunnerShootLines.Add(Go("ShootLine", b.phase2_gunnerJumpRotator.transform));
            b.endLevelDelay = 0.5f;
            Destroyer(b.gameObject, b.OnMiniExplosions);
        });
        Transform eyes = boss.saintEyes_alternation_source.transform;

        // The intro: the body lights up with a ripple, the eye blinks; a shield comes on its period.
        Host.Run(0.6f);
        Assert.Equal(4f, boss.transform.position.y, 4);
        Assert.True(boss.eyeBlinkClose_spriteAnimator.enabled);
        // Lighting the body has made exactly one ripple.
        Assert.Single(ripples.ripples);
        // The first shield is removed so the later checks can tell whether another one has
        // spawned.
        Object.Destroy(GameObject.Find("ShieldProvider(Clone)"));

        // Dark again, the shields paused: the saint eyes alternate, each with its sound.
        Host.Run(1f);
        // Alternation has shown eyes 1 and 2, each with its own sound, but not eye 0.
        Assert.Equal(new[] { "SaintEye_1(Clone)", "SaintEye_2(Clone)" }, eyes.GetComponentsInChildren<SpriteRenderer>().OrderBy(e => e.sortingOrder).Select(e => e.name));
        Assert.Equal(new[] { 1, 1, 0 }, new[] { PlayCount("EyeSound_1"), PlayCount("EyeSound_2"), PlayCount("EyeSound_0") });
        // No shield appears despite the 0.45 s period, because shields are paused while dark.
        Assert.Null(GameObject.Find("ShieldProvider(Clone)"));

        // The final choice: the third eye opens, the chosen attack is warned, then it strikes.
        Host.Run(0.45f);
        // Eye 0, the chained choice, is the one whose warning appears at attack source 0.
        Assert.NotNull(eyes.Find("FinalEye_0(Clone)"));
        Assert.Equal(1, PlayCount("ThirdEyeOpen"));
        Assert.NotNull(boss.attacks_sources[0].transform.Find("AttackWarning_0(Clone)"));
        Assert.True(boss.lastCastScreenFX_whiteBalance.enabled);
        // The attack is spawned at its source, a second ripple is made, the final eye's event is
        // enabled and the tint has reached red.
        Host.Run(0.3f);
        Assert.NotNull(boss.attacks_sources[0].transform.Find("Attack_0(Clone)"));
        Assert.Equal(2, ripples.ripples.Count);
        Assert.True(eyes.Find("FinalEye_0(Clone)").GetComponent<DelayedEvent>().enabled);
        Assert.Equal(Color.red, boss.lastCastScreenFX_whiteBalance.White);

        // After the attack the screen goes back and the shields come again.
        Host.Run(0.9f);
        Assert.False(boss.lastCastScreenFX_whiteBalance.enabled);
        Assert.NotNull(GameObject.Find("ShieldProvider(Clone)"));

        // The first phase destroyed: the screen effects follow the last phase, whose gunner jumps
        // to one side of the ship, then follows it with its shoot lines on.
        boss.phase_1_GO.GetComponent<EnemyDestroyer>().DestroySelf();
        Host.Run(0.45f);
        Assert.Equal(2f, boss.transform.position.y, 3);
        Colorful.RadialBlur blur = boss.phase2_followingCameraEffects_radialBlur;
        Assert.True(blur.enabled && boss.phase2_followingCameraEffects_contrastVignette.enabled);
        // The radial blur is centred horizontally and above the middle, and the vignette mirrors
        // it: its y is 1 minus the blur's y.
        Assert.Equal(0.5f, blur.Center.x, 3);
        Assert.True(blur.Center.y > 0.5f);
        Assert.Equal(1f - blur.Center.y, boss.phase2_followingCameraEffects_contrastVignette.Center.y, 4);
        // Before the jump the gunner neither follows the ship nor shows its shoot lines.
        Assert.False(boss.phase2_gunner_rotateTowards.enabled || boss.phase2_gunnerShootLines[0].activeSelf);
        Host.Run(0.35f);
        // The angle from the phase-2 body to the ship; the jump lands 25 to 50 degrees off it, to
        // one side.
        float towardsShip = HelperFunctions.GetAngle(ship.transform.position - boss.phase_2_GO.transform.position);
        Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(towardsShip, boss.phase2_gunnerJumpRotator.transform.eulerAngles.z)), 25f, 50f);
        Host.Run(0.6f);
        Assert.True(boss.phase2_gunner_rotateTowards.enabled && boss.phase2_gunnerShootLines[0].activeSelf);
        // Once following, the gunner points at the ship to within one decimal of a degree.
        Assert.Equal(0f, Mathf.DeltaAngle(towardsShip, boss.phase2_gunner_rotateTowards.transform.eulerAngles.z), 1);

        DestroyBossAndEndTheLevel(boss, flow);
    }
}
