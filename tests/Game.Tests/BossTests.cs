using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using Xunit;

// Each boss built as its scene holds it, inside the example's level, and run from its intro
// through its phase change to the level's end.
public class BossTests : EngineTest
{
    // The example's level with the ship aside, out of the bosses' line of fire.
    static LevelStartEndTriggerer BossLevel()
    {
        LoadLevel().transform.position = new Vector3(-3f, -3f, 0f);
        return GameObject.Find("LevelDelimiters").GetComponent<LevelStartEndTriggerer>();
    }

    // A destructible part: a few quick mini explosions when asked, then the real one.
    static EnemyDestroyer Destroyer(GameObject part, System.Action onMiniExplosions = null)
    {
        EnemyDestroyer destroyer = part.AddComponent<EnemyDestroyer>();
        destroyer.shockwaveStrength = 0;
        destroyer.explosionSoundGroupName = "Explosion";
        destroyer.miniExplosionsNumber = 2;
        destroyer.miniExplosionsTime = 0.2f;
        if (onMiniExplosions != null)
        {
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
        EnemyGunner gunner = go.AddComponent<EnemyGunner>();
        gunner.targetRigidbody = go.AddComponent<Rigidbody2D>();
        gunner.targetRigidbody.gravityScale = 0f;
        gunner.ejectorSlots.Add(new EnemyGunner.EjectorSlot { projectile = Level.BulletPrefab(), propulsionAngle = 270f, spawnAngle = 270f, spawnRadius = 0.5f });
        EnemyGunnerController controller = go.AddComponent<EnemyGunnerController>();
        controller.gunner = gunner; controller.shootTime = 0.2f; controller.loopTime = 0.5f; controller.wavesNumber = waves;
        go.SetActive(true);
        return controller;
    }

    static int Shots(Component gunner)
    {
        return GameObject.Find("BulletsAccumulator_Enemies").GetComponentsInChildren<ProjectileCollisionSystem>().Count(p => p.sender == gunner.gameObject);
    }

    // A scene tween that a boss restarts by its id: here it scales its object up from nothing.
    static DOTweenAnimation Animation(string name, Transform parent, string id)
    {
        GameObject go = Go(name, parent);
        go.transform.localScale = Vector3.zero;
        DOTweenAnimation animation = go.AddComponent<DOTweenAnimation>();
        animation.animationType = DOTweenAnimationType.Scale; animation.endValueV3 = Vector3.one;
        animation.id = id; animation.duration = 0.1f; animation.autoPlay = false;
        return animation;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 1e-4f, expected + " expected, got " + actual.x + "," + actual.y);
    }

    static AnimationCurve Linear() { return AnimationCurve.Linear(0f, 0f, 1f, 1f); }

    // The boss's last destruction: it goes after its mini explosions, and the level ends.
    static void DestroyBossAndEndTheLevel(MonoBehaviour boss, LevelStartEndTriggerer flow)
    {
        boss.GetComponent<EnemyDestroyer>().DestroySelf();
        Assert.True(GameObject.Find("Aircraft").GetComponent<Invincibility>().invincible);
        Host.Run(0.3f);
        Assert.True(boss == null);
        Assert.False(flow.LevelEnded());
        Host.Run(0.6f);
        Assert.True(flow.LevelEnded());
        NoExceptions();
    }

    [Fact]
    public void B1_GearGunsFireThenTheCoreUntilTheBossFalls()
    {
        LevelStartEndTriggerer flow = BossLevel();
        EnemyGunnerController[] gears = new EnemyGunnerController[2];
        BossBehavior_1 boss = Spawn<BossBehavior_1>("Boss_1", b =>
        {
            b.transform.position = new Vector3(0f, 9f, 0f);
            b.core = Go("Core", b.transform);
            b.core.AddComponent<CircleCollider2D>();
            b.shell = Go("Shell", b.transform);
            Destroyer(b.shell);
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
            b.rumbleImpact_soundGroupName = "RumbleImpact"; b.rumblImpacts_delays.AddRange(new[] { 0.1f, 0.3f });
            b.endLevelDelay = 0.5f;
            Destroyer(b.gameObject, b.OnMiniExplosions).onMiniExplosionsEvent.AddListener(b.PlayFinalRumbleSounds);
        });

        // The intro, its rumbles fading impact by impact, and the gear guns firing.
        Host.Run(0.6f);
        Assert.Equal(new Vector3(0f, 4f, 0f), boss.transform.position);
        Assert.Equal(1, PlayCount("Rumble"));
        Assert.Equal(new[] { 1f, 0.25f }, MasterAudio.Played.FindAll(p => p.group == "RumbleImpact").Select(p => p.volume));
        Assert.True(Shots(gears[0]) > 0 && Shots(gears[1]) > 0);
        Assert.False(boss.core.GetComponent<Collider2D>().enabled || boss.coreGunner.activeSelf);

        // With the gear guns gone the shell blows apart and the core opens and fires.
        foreach (EnemyGunnerController gear in gears) gear.GetComponent<EnemyDestroyer>().DestroySelf();
        Host.Run(0.1f);
        Assert.False(boss.core.GetComponent<Collider2D>().enabled);
        Host.Run(0.4f);
        Assert.True(boss.shell == null && boss.core.GetComponent<Collider2D>().enabled);
        Assert.True(Shots(boss.coreGunner.transform) > 0);

        DestroyBossAndEndTheLevel(boss, flow);
        Assert.Equal(2f, MasterAudio.Played.FindLast(p => p.group == "RumbleImpact").pitch);
    }

    [Fact]
    public void B2_WingsOpenTheirGunnersFireAndCloseUntilTheCoreIsBared()
    {
        LevelStartEndTriggerer flow = BossLevel();
        EnemyGunnerController[] wingGunners = new EnemyGunnerController[2];
        BossBehavior_2 boss = Spawn<BossBehavior_2>("Boss_2", b =>
        {
            b.transform.position = new Vector3(0f, 9f, 0f);
            b.intro_destination = new Vector2(0f, 4f); b.intro_duration = 0.5f;
            b.yoyoMovement_offset = new Vector2(0.5f, 0f); b.yoyoMovement_duration = 1f;
            b.wingRight = Go("WingRight", b.transform); b.wingLeft = Go("WingLeft", b.transform);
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
                wingGunners[i] = Gunner("WingGunner", background.transform);
                wingGunners[i].gameObject.AddComponent<SpriteRenderer>();
                GameObject emitter = Animation("WingScoreEmitter", background.transform, "Appear").gameObject;
                DOTweenAnimation disappear = emitter.AddComponent<DOTweenAnimation>();
                disappear.animationType = DOTweenAnimationType.Scale; disappear.id = "Disappear"; disappear.duration = 0.1f; disappear.autoPlay = false;
                emitter.SetActive(false);
            }
            b.wingGunners_BG_SP_right = backgrounds[0]; b.wingGunners_BG_SP_left = backgrounds[1];
            b.wingGunners_BG_col_right = backgrounds[0].GetComponent<Collider2D>(); b.wingGunners_BG_col_left = backgrounds[1].GetComponent<Collider2D>();
            b.wingGunners_SP_right = wingGunners[0].GetComponent<SpriteRenderer>(); b.wingGunners_SP_left = wingGunners[1].GetComponent<SpriteRenderer>();
            b.wingGunners_gunnerController_right = wingGunners[0]; b.wingGunners_gunnerController_left = wingGunners[1];
            b.wingGunners_BG_ScorePointsEmitter_right = backgrounds[0].GetComponentInChildren<DOTweenAnimation>(true);
            b.wingGunners_BG_ScorePointsEmitter_left = backgrounds[1].GetComponentInChildren<DOTweenAnimation>(true);
            b.wingGunners_open_position = new Vector2(0.5f, 1f); b.wingGunners_open_delay = 0.1f; b.wingGunners_open_duration = 0.2f;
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
        Assert.Equal(0f, wingGunner.color.a);
        Assert.False(wingCollider.enabled || boss.phase2_core.GetComponent<Collider2D>().enabled);
        Host.Run(0.5f);
        Assert.Equal(new Vector3(2f, 0f, 0f), boss.wingRight.transform.localPosition);
        Assert.Equal(new[] { new Vector3(-3f, -3f, 0f), new Vector3(-3f, -3f, 0f) }, boss.bossObjectsAccumulator.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position));
        Assert.Equal(new Vector3(0.5f, 1f, 0f), wingCollider.transform.localPosition);
        Assert.Equal(1f, wingGunner.color.a);
        Assert.True(wingCollider.enabled && wingGunner.sortingOrder == 10);
        Transform scoreEmitter = boss.wingGunners_BG_ScorePointsEmitter_right.transform;
        Assert.True(scoreEmitter.gameObject.activeSelf && scoreEmitter.localScale.x > 0f);
        Assert.True(Shots(wingGunners[0]) > 0 && Shots(wingGunners[1]) > 0);
        Assert.Equal(0, Shots(boss.phase1_gunnerController));

        // The wings close, hiding the wing gunners, and the central gunner fires.
        Host.Run(1f);
        Near(new Vector3(1f, 0f, 0f), boss.wingRight.transform.localPosition);
        Near(new Vector3(0f, 1f, 0f), wingCollider.transform.localPosition);
        Assert.False(wingCollider.enabled);
        Assert.Equal(-4, wingGunner.sortingOrder);
        Assert.Equal(Vector3.zero, scoreEmitter.localScale);
        Assert.True(Shots(boss.phase1_gunnerController) > 0);
        Assert.Equal(new[] { 1, 1 }, new[] { PlayCount("WingsOpen"), PlayCount("WingsClose") });

        // Both wing gunners destroyed: the phase-1 core goes and the last core can be hit.
        boss.wingGunners_BG_SP_right.GetComponent<EnemyDestroyer>().DestroySelf();
        boss.wingGunners_BG_SP_left.GetComponent<EnemyDestroyer>().DestroySelf();
        Host.Run(0.1f);
        Assert.True(boss.phase1Core_enemyDestroyer == null);
        Assert.True(boss.phase2_core.GetComponent<Collider2D>().enabled);
        Host.Run(2f);
        Assert.Equal(1, PlayCount("WingsOpen"));

        DestroyBossAndEndTheLevel(boss, flow);
    }
}
