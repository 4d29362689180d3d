/*
 * Spawns the player's projectiles from a list of ejector slots and drives the muzzle effects
 * around them. Each frame, Update reads the shoot flag set through SetShootAxis. While the flag is
 * on, every slot fires once on the press frame and then whenever its own timer passes its period,
 * and FireProjectile places, orients and configures each projectile as a bullet or a missile. The
 * frame flags isRequestingShoot and hasShotBullet, together with pressingCondition written from
 * outside, feed BeganShooting and IsShooting, which gate screen shake, cartridges, shockwaves,
 * energy bleeding and fire bursts. Delayed Invoke calls tear the effects down, and each new shot
 * postpones them.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlayerGunner : MonoBehaviour
{
    [Header("Dependencies")]
    public GameObject accumulator;
    /// <summary>
    /// Must carry TemporaryObjectsCreator and Referencer components, since both are fetched from
    /// it; it is also handed to each projectile's collision system.
    /// </summary>
    public GameObject systems;
    /// <summary>
    /// Its rotation in degrees is added to each slot's spawn angle, so spawn points and fire bursts
    /// turn with the body; propulsion angles do not use it.
    /// </summary>
    public Rigidbody2D targetRigidbody;

    // dependencies from other modules
    GameObject player_GO;
    /// <summary>
    /// Looked up in Start on an object named Aircraft and left null when none is found;
    /// SwitchToShootingON is called on it for every timed shot.
    /// </summary>
    MovementModule player_movementModule;

    // axis
    bool shootAxis;

    //debug
    bool fakeShootAxis;

    // visual effects
    int dominatingProjectileIndex;

    [Header("Visual Effects")]
    private TemporaryObjectsCreator temporaryObjectsCreator;

    public GameObject effects_Accumulator;
    public GameObject effects_Source_1;
    public GameObject effects_Source_2;
    public GameObject effects_Source_3;

    public GameObject projectileCartridge_prefab;
    public GameObject projectileShockwave_prefab;
    public GameObject projectileEnergyBleeding_prefab;
    /// <summary>
    /// Hold the two live energy-bleeding effects; CreateEnergyBleeding only runs while both are
    /// missing, and DestroyEnergyBleeding removes them after the last shot.
    /// </summary>
    GameObject projectileEnergyBleeding_1;
    GameObject projectileEnergyBleeding_2;
    SpriteRenderer projectileEnergyBleeding_1_SP;
    SpriteRenderer projectileEnergyBleeding_2_SP;

    /// <summary>
    /// Each fire burst uses one of these two prefabs, chosen by projectilesBGLight_isWhite; bursts
    /// are created and destroyed only when both prefabs are assigned.
    /// </summary>
    public GameObject fireBurst_prefab_white;
    public GameObject fireBurst_prefab_black;

    public GameObject effects_Source_4;
    public GameObject shootingStart_prefab;
    /// <summary>
    /// Played once for each shootingStart effect spawned, and only when shootingStart_prefab is
    /// set.
    /// </summary>
    public string shootingStart_soundName;

    // screen shake settings
    [Header("Screen Shake")]
    public Shaker cameraShaker;

    /// <summary>
    /// Passed to cameraShaker.ShakeOrder on every frame in which a shot is fired while pressing
    /// counts as shooting.
    /// </summary>
    public float cameraShaker_intensity;
    public float cameraShaker_duration;

    // stepping back settings
    [Header("Stepping Back Settings")]
    public Vector2 steppingBack_offset;

    /// <summary>
    /// Each shot tweens the local position to steppingBack_offset and back as two yoyo loops, so a
    /// full step takes twice this duration; a zero offset turns the step off.
    /// </summary>
    public float steppingBack_duration;
    public Ease steppingBack_easeType;

    /// <summary>
    /// Kept so the previous step can be completed and killed before a new one starts.
    /// </summary>
    Tweener steppingBack_tweener;

    // projectiles BG light
    [Header("Projectiles BG Light Changing")]
    public bool projectilesBGLight_isWhite;

    // shrink projectiles
    [Header("Projectiles Shrinking Tween Settings")]
    public bool shrinkProjectiles;

    /// <summary>
    /// When shrinkProjectiles is on, each projectile's scale tweens over this time to its spawn
    /// scale multiplied component-wise by the destination. For example, scale (1,-1) with
    /// destination (0.5,0.5) ends at (0.5,-0.5).
    /// </summary>
    public float projectileShrinking_duration;
    public Vector2 projectileShrinking_destination;
    public Ease projectileShrinking_easeType;

    //shootAxis
    bool isRequestingShoot;

    bool hasShotBullet;

    // projectile sorting
    int lastSortingOrder;

    /// <summary>
    /// One firing point: the projectile prefab, where it appears around the gunner and which way it
    /// flies, plus a per-slot timer that gives it its own fire rate.
    /// </summary>
    [System.Serializable]
    public class EjectorSlot
    {
        public GameObject projectile;
        [HideInInspector]
        public ProjectileIdentifier prefabProjectileIdentifier;
        /// <summary>
        /// Degrees; added to the body rotation to place the spawn point on a circle of spawnRadius
        /// around the gunner.
        /// </summary>
        public float spawnAngle;
        /// <summary>
        /// Degrees; flight and sprite direction use this plus 90, so 0 sends the projectile along
        /// +Y.
        /// </summary>
        public float propulsionAngle;
        [HideInInspector]
        public float timeSinceLastProjectile;
        [HideInInspector]
        public float projectilePeriod;

        // Visuals
        public float spawnRadius = 2.5f;
        /// <summary>
        /// Scales the fire burst and sets how far the spawn point is pushed along the flight
        /// direction, which is twice this value.
        /// </summary>
        public float visualSize = 0.25f;
        /// <summary>
        /// When false, the slot's fire burst is still created but deactivated, which keeps
        /// fireBursts indexed in step with the slots.
        /// </summary>
        public bool hasFireBurst = true;

        /// <summary>
        /// Must run before any timing. It caches the prefab's identifier and turns rate, in shots
        /// per second, into a period: rate 40 gives 0.025 s. Rate 0 gives an infinite period, so
        /// the timed branch never fires.
        /// </summary>
        public void Start()
        {
            prefabProjectileIdentifier = projectile.GetComponent<ProjectileIdentifier>();
            projectilePeriod = 1.0f / prefabProjectileIdentifier.rate;
        }

        /// <summary>
        /// Called by the gunner after the fire check and only while shooting, so time spent before
        /// a press does not count.
        /// </summary>
        public void Update()
        {
            timeSinceLastProjectile += Time.deltaTime;
        }
    }

    /// <summary>
    /// Selects which frame flag BeganShooting and IsShooting combine with the pressing condition.
    /// </summary>
    public enum ShootState
    {
        RequestingShoot,
        IsCurrentlyShooting,
        HasShotBullet
    };

    [Space(10)]
    public PressingCondition pressingCondition;

    /// <summary>
    /// BeganShooting accepts only Down, IsShooting accepts Down or Active, and EndedShooting
    /// accepts only Up.
    /// </summary>
    public enum PressingCondition
    {
        Down,
        Up,
        Active,
        Inactive
    }

    [Header("Main Settings")]
    public List<EjectorSlot> ejectorSlots = new List<EjectorSlot>();

    /// <summary>
    /// Delay after the latest FireProjectile call before energy bleeding is destroyed; each shot
    /// restarts the countdown.
    /// </summary>
    public float energyBleedingAnimationTime = 0.1f;
    /// <summary>
    /// Delay after the latest FireProjectile call before all fire bursts are destroyed; each shot
    /// restarts the countdown.
    /// </summary>
    public float fireBurstAnimationTime = 0.1f;
    /// <summary>
    /// Holds one burst per ejector slot at the same index, from CreateFireBursts until
    /// DestroyFireBursts clears it; UpdateFireBursts reads it by slot index.
    /// </summary>
    List<GameObject> fireBursts = new List<GameObject>();

    [Header("MovementModule")]
    public float switchMovementModuleSpeed_delay = 0.1f;

    /// <summary>
    /// Only stores the flag, which Update reads on its next run; while the flag is false, every
    /// slot timer is held at zero.
    /// </summary>
    public void SetShootAxis(bool requestedShootAxis)
    {
        shootAxis = requestedShootAxis;
    }

    /// <summary>
    /// Affects projectiles fired afterwards and which fire-burst prefab the next CreateFireBursts
    /// uses.
    /// </summary>
    public void ChangeProjectilesBGLight_toBlack()
    {
        projectilesBGLight_isWhite = false;
    }

    public void ChangeProjectilesBGLight_toWhite()
    {
        projectilesBGLight_isWhite = true;
    }

    void OnEnable()
    {
        // Fetched on every enable, so systems must be assigned before the component is enabled.
        temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
    }

    void Start()
    {
        // search for the dominating projectile parameters
        for (int i = 0; i < ejectorSlots.Count; ++i)
        {
            // Each slot caches its prefab identifier here, and the power search below reads it.
            ejectorSlots[i].Start();
        }

        // Picks the slot with the highest power as dominating. Because the test is strict '>',
        // ties keep the earlier slot: powers 10, 20, 20 give index 1. The dominating slot's shots
        // play at full volume.
        float maxDMG = 0.0f;
        if (ejectorSlots.Count > 0)
            maxDMG = ejectorSlots[dominatingProjectileIndex].prefabProjectileIdentifier.power;

        for (int i = 0; i < ejectorSlots.Count; ++i)
        {
            if (ejectorSlots[i].prefabProjectileIdentifier.power > maxDMG)
            {
                maxDMG = ejectorSlots[i].prefabProjectileIdentifier.power;
                dominatingProjectileIndex = i;
            }
        }

        // Found by name once; if no object named Aircraft exists, the movement module stays unset.
        player_GO = GameObject.Find("Aircraft");

        if (player_GO)
            player_movementModule = player_GO.GetComponent<MovementModule>();
    }

    void Update()
    {
        // Both frame flags start false each frame and are only raised below.
        isRequestingShoot = false;
        hasShotBullet = false;

        // in the case that the inputs allows the player to shoot
        if (shootAxis)
        {
            // request shoot state
            // this means the player has just pressed shoot and will begin shooting
            isRequestingShoot = true;

            for (int i = 0; i < ejectorSlots.Count; ++i)
            {
                // first shot scenario
                if (BeganShooting(ShootState.RequestingShoot))
                {
                    // On the press frame (pressingCondition Down), each slot fires an extra
                    // immediate shot on top of its timer, and the shootingStart effect and sound
                    // run once per slot.
                    ProjectileIdentifier newProjectileIdentifier = FireProjectile(ejectorSlots[i],
                    i == dominatingProjectileIndex).GetComponent<ProjectileIdentifier>();

                    PlayFireSound(newProjectileIdentifier, i == dominatingProjectileIndex, 1.0f);

                    hasShotBullet = true;

                    // shootingStart object instantiation
                    if (shootingStart_prefab)
                    {
                        // Spawned under effects_Accumulator and then reparented to this transform,
                        // so it follows the gunner.
                        GameObject newShootingStart =
                        temporaryObjectsCreator.Create(shootingStart_prefab,
                        transform.position, transform.eulerAngles.z, effects_Accumulator.transform,
                        TemporaryObjectsCreator.DestructionMethod.EternalTime);
                        newShootingStart.transform.parent = this.transform;

                        MasterAudio.PlaySoundAndForget(shootingStart_soundName);
                    }
                }

                // Fires at most once per frame per slot, and subtracting the period keeps the
                // remainder. At 60 fps with a 0.025 s period, the timer reads 0.033 on the third
                // frame, fires and keeps 0.008. The slot's Update runs after this check, so the
                // first timed shot after a press waits a full period.
                if (ejectorSlots[i].timeSinceLastProjectile >= ejectorSlots[i].projectilePeriod)
                {
                    // spawn a projectile and play a sound
                    ProjectileIdentifier newProjectileIdentifier = FireProjectile(ejectorSlots[i],
                        i == dominatingProjectileIndex).GetComponent<ProjectileIdentifier>();

                    PlayFireSound(newProjectileIdentifier, i == dominatingProjectileIndex, 1.0f);
                    ejectorSlots[i].timeSinceLastProjectile -= ejectorSlots[i].projectilePeriod;

                    // enable the increased movement speed when firing
                    player_movementModule.SwitchToShootingON();

                    // disable the increased movement speed with the delay
                    CancelInvoke("SwitchMovementModuleSpeed");
                    // CancelInvoke followed by Invoke makes the speed boost end
                    // switchMovementModuleSpeed_delay after the last timed shot rather than after
                    // the first. The method is invoked by name, so renaming it breaks this.
                    Invoke("SwitchMovementModuleSpeed", switchMovementModuleSpeed_delay);

                    hasShotBullet = true;
                }

                ejectorSlots[i].Update();
            }

            // Keeps existing bursts at their slots as the body moves and rotates. It runs before
            // creation, so fresh bursts are placed by CreateFireBursts itself.
            if (fireBursts.Count > 0)
                UpdateFireBursts();

            // True only when a slot fired this frame and pressing is Down or Active.
            if (IsShooting(ShootState.HasShotBullet))
            {
                // screenshake
                cameraShaker.ShakeOrder(cameraShaker_intensity, cameraShaker_duration);

                // cartridges instantiation
                if (projectileCartridge_prefab)
                {
                    // Two cartridges, one at effects source 1 and one at source 2, each taking
                    // that source's position, angle and scale.
                    GameObject cartridgeEjection_1 = temporaryObjectsCreator.Create(projectileCartridge_prefab,
                        effects_Source_1.transform.position, effects_Source_1.transform.eulerAngles.z,
                        effects_Source_1.transform.localScale, effects_Accumulator.transform,
                        TemporaryObjectsCreator.DestructionMethod.EternalTime);

                    GameObject cartridgeEjection_2 = temporaryObjectsCreator.Create(projectileCartridge_prefab,
                        effects_Source_2.transform.position, effects_Source_2.transform.eulerAngles.z,
                        effects_Source_2.transform.localScale, effects_Accumulator.transform,
                        TemporaryObjectsCreator.DestructionMethod.EternalTime);

                    // Relies on the cartridge prefab keeping its sprite on the first child's first
                    // child.
                    SpriteRenderer cartridgeEjection_1_SP = cartridgeEjection_1.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();
                    SpriteRenderer cartridgeEjection_2_SP = cartridgeEjection_2.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();

                    // Each cartridge fades over its own random time between 0.075 and 0.2 s.
                    cartridgeEjection_1_SP.DOFade(0.0f, Random.Range(0.075f, 0.2f)).SetEase(Ease.InExpo);
                    cartridgeEjection_2_SP.DOFade(0.0f, Random.Range(0.075f, 0.2f)).SetEase(Ease.InExpo);
                }

                // projectile shockwave instantiation
                if (projectileShockwave_prefab)
                {
                    // One shockwave at effects source 3 per firing frame.
                    GameObject projectileShockwave_1 = temporaryObjectsCreator.Create(projectileShockwave_prefab,
                        effects_Source_3.transform.position, effects_Source_3.transform.eulerAngles.z,
                        effects_Accumulator.transform, TemporaryObjectsCreator.DestructionMethod.EternalTime);
                }
            }

        }
        else // when not shooting
        {
            // reset the timer when stopped firing
            for (int i = 0; i < ejectorSlots.Count; ++i)
                ejectorSlots[i].timeSinceLastProjectile = 0f;
        }

        // visual effects
        if (IsShooting(ShootState.HasShotBullet))
        {
            // energy bleeding animation
            if (!projectileEnergyBleeding_1 && !projectileEnergyBleeding_2)
            {
                // Runs only when neither effect exists, so continuous fire keeps one pair alive
                // until the postponed DestroyEnergyBleeding runs.
                CreateEnergyBleeding();
            }
        }

        // fire burst
        if (fireBurst_prefab_white && fireBurst_prefab_black &&
            IsShooting(ShootState.HasShotBullet) && fireBursts.Count == 0)
        {
            // Runs outside the shootAxis check, but needs a shot this frame and an empty list, so
            // bursts are rebuilt only after DestroyFireBursts has cleared them.
            CreateFireBursts();
        }
    }

    // spawns a projectile
    GameObject FireProjectile(EjectorSlot ejectorSlot, bool isDominatingBullet)
    {
        // The spawn point rotates with the body. Example: spawnAngle 0, rotation 0, radius 2.5,
        // visualSize 0.25 and propulsionAngle 0 give an offset of (2.5, 0) + (0, 0.5) = (2.5, 0.5)
        // from the gunner.
        float spawnAngle_rad = HelperFunctions.DegToRad(HelperFunctions.UnifyAngle(ejectorSlot.spawnAngle +
            targetRigidbody.rotation));

        // The unrotated angle is used only for the flip test below; flight uses the +90 visual
        // angle.
        float propulsionAngle = HelperFunctions.UnifyAngle(ejectorSlot.propulsionAngle);
        float visualPropulsionAngle = HelperFunctions.UnifyAngle(ejectorSlot.propulsionAngle + 90.0f);
        float visualPropulsionAngle_rad = HelperFunctions.DegToRad(visualPropulsionAngle);

        float spawnRadius = ejectorSlot.spawnRadius;

        GameObject instanceProjectile = Instantiate(ejectorSlot.projectile);
        BulletController instanceBulletCtrl = instanceProjectile.GetComponent<BulletController>();
        MissileController instanceMissileCtrl = instanceProjectile.GetComponent<MissileController>();
        ProjectileIdentifier instanceProjectileIdentifier = instanceProjectile.GetComponent<ProjectileIdentifier>();
        ProjectileCollisionSystem instanceProjectileCollisionSystem =
            instanceProjectile.GetComponent<ProjectileCollisionSystem>();
        SpriteRenderer instanceSpriteRenderer = instanceProjectile.GetComponent<SpriteRenderer>();

        instanceProjectile.transform.parent = accumulator.transform;

        // spawn point displacement from visualSize
        float visualSize = ejectorSlot.visualSize;
        float spawnPointDisplacement = 2.0f * visualSize;

        instanceProjectile.transform.position = transform.position +
                        new Vector3(spawnRadius * Mathf.Cos(spawnAngle_rad), spawnRadius * Mathf.Sin
                        (spawnAngle_rad), 0.0f) + new Vector3(spawnPointDisplacement*Mathf.Cos(visualPropulsionAngle_rad),
                        spawnPointDisplacement*Mathf.Sin(visualPropulsionAngle_rad), 0.0f);

        // projectile layer order
        instanceSpriteRenderer.sortingOrder = lastSortingOrder + 1;
        // Each projectile draws one order above the previous one, so newer shots render on top;
        // the counter is never reset.
        lastSortingOrder = instanceSpriteRenderer.sortingOrder;

        // flip vertically projectile in the case it intersects the vertical axis
        if ((propulsionAngle > 90.0f && propulsionAngle < 180.0f) ||
            (propulsionAngle > 270.0f && propulsionAngle < 360.0f))
        {
            // Flips Y when the raw propulsion angle lies strictly between 90 and 180 or between
            // 270 and 360: 120 flips, while 90 and 180 do not.
            instanceProjectile.transform.localScale = new Vector3(instanceProjectile.transform.localScale.x,
                -instanceProjectile.transform.localScale.y, instanceProjectile.transform.localScale.z);
        }

        // shrinking condition
        if (shrinkProjectiles)
        {
            // Uses the scale after the flip, so a flipped projectile keeps its negative Y while
            // shrinking.
            instanceProjectile.transform.DOScale(new Vector2(instanceProjectile.transform.localScale.x *
                projectileShrinking_destination.x, instanceProjectile.transform.localScale.y * projectileShrinking_destination.y),
                projectileShrinking_duration).SetEase(projectileShrinking_easeType);
        }

        // check when bullet or missile
        if (instanceBulletCtrl)
        {
            // Building a velocity vector and reading it back through Atan2 yields the angle in the
            // -180..180 range, with the speed as its magnitude.
            Vector2 propulsionDirection = new Vector2(Mathf.Cos(
                HelperFunctions.DegToRad(visualPropulsionAngle)) * instanceProjectileIdentifier.speed,
                Mathf.Sin(HelperFunctions.DegToRad(visualPropulsionAngle)) * instanceProjectileIdentifier.speed);

            instanceBulletCtrl.SetPower(instanceProjectileIdentifier.power);
            instanceBulletCtrl.SetSpeed(propulsionDirection.magnitude);
            instanceBulletCtrl.SetPropulsionAngle(HelperFunctions.RadToDeg(
                Mathf.Atan2(propulsionDirection.y, propulsionDirection.x)));
            instanceBulletCtrl.SetSender(this.gameObject);

            instanceBulletCtrl.SetLifeSpan(instanceProjectileIdentifier.lifeSpan);

            // imprecision
            float new_propulsionAngle = instanceBulletCtrl.GetPropulsionAngle() +
                Random.Range(-instanceProjectileIdentifier.imprecision, instanceProjectileIdentifier.imprecision);
            // Imprecision adds a uniform random offset of up to plus or minus imprecision degrees,
            // so 3 turns a 90° shot into anything from 87° to 93°.
            new_propulsionAngle = HelperFunctions.UnifyAngle(new_propulsionAngle);
            instanceBulletCtrl.SetPropulsionAngle(new_propulsionAngle);

            // The sprite faces the final, jittered direction.
            instanceProjectile.transform.eulerAngles = new Vector3(instanceProjectile.transform.eulerAngles.x,
        instanceProjectile.transform.eulerAngles.y, instanceBulletCtrl.GetPropulsionAngle());

            instanceBulletCtrl.SetOffScreenDestroy(true);
        }
        else if (instanceMissileCtrl)
        {
            instanceMissileCtrl.SetPower(instanceProjectileIdentifier.power);
            instanceMissileCtrl.SetSpeed(instanceProjectileIdentifier.speed);
            instanceMissileCtrl.SetPropulsionAngle(visualPropulsionAngle);
            instanceMissileCtrl.SetSender(this.gameObject);
            instanceMissileCtrl.SetSourcePosition(instanceProjectile.transform.position);
            // Missiles get no imprecision and no Atan2 pass. Their range is speed times lifeSpan,
            // e.g. 150 × 5 = 750 units from the spawn point.
            instanceMissileCtrl.SetLifeDistance(instanceProjectileIdentifier.speed * instanceProjectileIdentifier.lifeSpan);
            instanceMissileCtrl.SetOffScreenDestroy(true);
        }

        // Each projectile's collision system gets the shared systems object, its Referencer and
        // this gunner as sender.
        instanceProjectileCollisionSystem.systems = systems;
        instanceProjectileCollisionSystem.referencer = systems.GetComponent<Referencer>();
        instanceProjectileCollisionSystem.sender = this.gameObject;

        // visual effects cancel invoke and invokes
        CancelInvoke("DestroyEnergyBleeding");
        // Each shot postpones teardown, so bleeding and bursts last through continuous fire and
        // vanish their set times after the last shot. Both methods are invoked by name.
        Invoke("DestroyEnergyBleeding", energyBleedingAnimationTime);

        CancelInvoke("DestroyFireBursts");
        Invoke("DestroyFireBursts", fireBurstAnimationTime);

        // change projectile bg light
        ProjectileBGLightChanger instanceProjectileBGLCh = instanceProjectile.GetComponent<ProjectileBGLightChanger>();

        // Changes the projectile's light only when it differs from the gunner's colour. These
        // calls pass no discard flag, so with the focus-mode option on, ProjectileBGLightChanger
        // leaves the light as it is.
        if (instanceProjectileBGLCh && projectilesBGLight_isWhite != instanceProjectileBGLCh.isWhite)
        {
            if (instanceProjectileBGLCh.isWhite)
            {
                instanceProjectileBGLCh.ChangeLight_toBlack();
            }
            else
            {
                instanceProjectileBGLCh.ChangeLight_toWhite();
            }
        }

        // stepping back condition
        if (steppingBack_offset != Vector2.zero)
        {
            // Completing the old step before killing it returns the transform to its start, so
            // rapid shots do not make the position drift.
            steppingBack_tweener.Kill(true);

            // The offset is a target local position, not an amount added to the current one.
            steppingBack_tweener = transform.DOLocalMove(steppingBack_offset, steppingBack_duration)
                .SetEase(steppingBack_easeType).SetLoops(2, LoopType.Yoyo);
        }

        return instanceProjectile;
    }

    /// <summary>
    /// The dominating slot plays at volume 1.0 and the others at 0.2; nothing plays when the
    /// projectile found no sound group object.
    /// </summary>
    void PlayFireSound(ProjectileIdentifier instanceProjectileIdentifier, bool isDominatingBullet, float pitch)
    {
        if (isDominatingBullet)
        {
            if (instanceProjectileIdentifier.soundGroup)
                MasterAudio.PlaySoundAndForget(instanceProjectileIdentifier.soundGroup.name, 1.0f, pitch);
        }
        else
        {
            if (instanceProjectileIdentifier.soundGroup)
                MasterAudio.PlaySoundAndForget(instanceProjectileIdentifier.soundGroup.name, 0.2f, pitch);
        }
    }

    void CreateEnergyBleeding()
    {
        if (projectileEnergyBleeding_prefab)
        {
            // Parented to sources 1 and 2, so the effects follow them.
            projectileEnergyBleeding_1 = temporaryObjectsCreator.Create(projectileEnergyBleeding_prefab,
                            effects_Source_1.transform.position, effects_Source_1.transform.eulerAngles.z,
                            effects_Source_1.transform.localScale, effects_Source_1.transform,
                            TemporaryObjectsCreator.DestructionMethod.EternalTime);

            projectileEnergyBleeding_2 = temporaryObjectsCreator.Create(projectileEnergyBleeding_prefab,
                            effects_Source_2.transform.position, effects_Source_2.transform.eulerAngles.z,
                            effects_Source_2.transform.localScale, effects_Source_2.transform,
                            TemporaryObjectsCreator.DestructionMethod.EternalTime);

            projectileEnergyBleeding_1_SP = projectileEnergyBleeding_1.transform.GetChild(0).GetComponent<SpriteRenderer>();
            projectileEnergyBleeding_2_SP = projectileEnergyBleeding_2.transform.GetChild(0).GetComponent<SpriteRenderer>();

            // inverse scale fix
            if (projectileEnergyBleeding_1.transform.localScale.magnitude > 3.5f)
            {
                projectileEnergyBleeding_1.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
            }

            if (projectileEnergyBleeding_2.transform.localScale.magnitude > 3.5f)
            {
                projectileEnergyBleeding_2.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
            }
        }
    }

    /// <summary>
    /// Builds one burst per slot at the slot's spawn point, turned to its flight direction and
    /// scaled by visualSize. It assumes the list starts empty, so that burst i matches slot i.
    /// </summary>
    void CreateFireBursts()
    {
        // fire burst ejection parameters
        for (int i = 0; i < ejectorSlots.Count; ++i)
        {
            if (projectilesBGLight_isWhite)
            {
                fireBursts.Add(Instantiate(fireBurst_prefab_white));
            }
            else
            {
                fireBursts.Add(Instantiate(fireBurst_prefab_black));
            }

            fireBursts[i].transform.parent = effects_Source_4.transform;

            float spawnAngle_rad = HelperFunctions.DegToRad(HelperFunctions.UnifyAngle(ejectorSlots[i].spawnAngle +
            targetRigidbody.rotation));
            float spawnRadius = ejectorSlots[i].spawnRadius;
            float propulsionAngle = HelperFunctions.UnifyAngle(ejectorSlots[i].propulsionAngle + 90.0f);

            float scaleFactor = ejectorSlots[i].visualSize;

            fireBursts[i].transform.position = transform.position +
                new Vector3(spawnRadius * Mathf.Cos(spawnAngle_rad), spawnRadius * Mathf.Sin
                (spawnAngle_rad), 0.0f);

            fireBursts[i].transform.eulerAngles = new Vector3(fireBursts[i].transform.eulerAngles.x,
               fireBursts[i].transform.eulerAngles.y, HelperFunctions.UnifyAngle(propulsionAngle));

            fireBursts[i].transform.localScale = new Vector3(scaleFactor, scaleFactor, fireBursts[i].transform.localScale.z);

            if (!ejectorSlots[i].hasFireBurst)
            {
                fireBursts[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Repositions bursts by index, so fireBursts must hold one entry per slot; only position and
    /// angle are refreshed, not scale or colour.
    /// </summary>
    void UpdateFireBursts()
    {
        // fire burst ejection parameters
        for (int i = 0; i < ejectorSlots.Count; ++i)
        {
            float propulsionAngle = HelperFunctions.UnifyAngle(ejectorSlots[i].propulsionAngle + 90.0f);

            fireBursts[i].transform.eulerAngles = new Vector3(fireBursts[i].transform.eulerAngles.x,
                fireBursts[i].transform.eulerAngles.y, HelperFunctions.UnifyAngle(propulsionAngle));

            float spawnAngle_rad = HelperFunctions.DegToRad(HelperFunctions.UnifyAngle(ejectorSlots[i].spawnAngle +
            targetRigidbody.rotation));
            float spawnRadius = ejectorSlots[i].spawnRadius;

            fireBursts[i].transform.position = transform.position +
                new Vector3(spawnRadius * Mathf.Cos(spawnAngle_rad), spawnRadius * Mathf.Sin
                (spawnAngle_rad), 0.0f);
        }
    }

    /// <summary>
    /// Once destroyed, both references test false, which lets Update create a new pair.
    /// </summary>
    void DestroyEnergyBleeding()
    {
        Destroy(projectileEnergyBleeding_1);
        Destroy(projectileEnergyBleeding_2);
    }

    void DestroyFireBursts()
    {
        // Clears only when both prefabs are set, the same condition under which bursts are
        // created.
        if (fireBurst_prefab_white && fireBurst_prefab_black)
        {
            for (int i = 0; i < fireBursts.Count; ++i)
            {
                Destroy(fireBursts[i]);
            }

            fireBursts.Clear();
        }
    }

    //------------------------------//
    //  PARTIAL RESPONSIBILITIES   //
    //----------------------------//

    // FIRE
    public void Fire(bool isDominatingProjectile)
    {
        // Spawns one projectile from every slot without sound, timers, shake or movement
        // switching, passing the flag through.
        for (int i = 0; i < ejectorSlots.Count; ++i)
        {
            FireProjectile(ejectorSlots[i], isDominatingProjectile);
        }
    }

    // PARTIAL RESPONSIBILITY: Shooting
    //-----------------------------------//

    public bool BeganShooting(ShootState shootState = ShootState.RequestingShoot)
    {
        // True only on frames where pressingCondition is Down; the RequestingShoot and
        // HasShotBullet cases also need the matching frame flag. The final return covers values
        // outside the enum's members.
        bool pressingCond = false;

        if (pressingCondition == PressingCondition.Down)
            pressingCond = true;

        if (shootState == ShootState.RequestingShoot)
        {
            return pressingCond && isRequestingShoot;
        }
        else if (shootState == ShootState.IsCurrentlyShooting)
        {
            return pressingCond;
        }
        else if (shootState == ShootState.HasShotBullet)
        {
            return pressingCond && hasShotBullet;
        }

        return pressingCond && isRequestingShoot;
    }

    public bool IsShooting(ShootState shootState = ShootState.RequestingShoot)
    {
        // Works like BeganShooting, but Active also counts, so it holds for the whole wave rather
        // than just the press frame.
        bool pressingCond = false;

        if (pressingCondition == PressingCondition.Down ||
            pressingCondition == PressingCondition.Active)
            pressingCond = true;

        if (shootState == ShootState.RequestingShoot)
        {
            return pressingCond && isRequestingShoot;
        }
        else if (shootState == ShootState.IsCurrentlyShooting)
        {
            return pressingCond;
        }
        else if (shootState == ShootState.HasShotBullet)
        {
            return pressingCond && hasShotBullet;
        }

        return pressingCond && isRequestingShoot;
    }

    public bool EndedShooting(ShootState shootState = ShootState.RequestingShoot)
    {
        // Depends only on pressingCondition being Up, so every shootState gives the same answer.
        bool pressingCond = false;

        if (pressingCondition == PressingCondition.Up)
            pressingCond = true;

        if (shootState == ShootState.RequestingShoot)
        {
            return pressingCond;
        }
        else if (shootState == ShootState.IsCurrentlyShooting)
        {
            return pressingCond;
        }
        else if (shootState == ShootState.HasShotBullet)
        {
            return pressingCond;
        }

        return pressingCond;
    }

    //-----------------------------------//
    // PARTIAL RESPONSIBILITY: [Shooting]

    // PARTIAL RESPONSIBILITY: [MovementModule]
    //-----------------------------------//

    void SwitchMovementModuleSpeed()
    {
        // Reached by name through Invoke, the set delay after the last timed shot.
        player_movementModule.SwitchToShootingOFF();
    }

    //-----------------------------------//
    // PARTIAL RESPONSIBILITY: [MovementModule]  
}
