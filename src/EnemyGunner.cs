/*
 * Fires an enemy's projectiles from a list of ejector slots. Each slot spawns its prefab on a
 * circle around the gunner, at angles rotated by the target body's rotation. EnableShootAxis and
 * DisableShootAxis toggle a shootAxis flag, optionally on a timer. While the flag is set, Update
 * calls ShootBulletsImmediate every frame, which fires each slot once at the start of a burst and
 * then once per elapsed period. Per-frame flags, reset at the top of Update, feed IsShooting,
 * which gates camera shake, cartridges and muzzle fire bursts.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyGunner : MonoBehaviour {
    /// <summary>
    /// Selects which per-frame flag IsShooting reports.
    /// </summary>
    public enum ShootState {
        RequestingShoot = 0,
        IsCurrentlyShooting = 1,
        HasShotBullet = 2
    }

    [Serializable]
    public class EjectorSlot {
        public GameObject projectile;
        [HideInInspector]
        public ProjectileIdentifier prefabProjectileIdentifier;
        public float spawnRadius = 2.5f;
        public float spawnAngle;
        public float propulsionAngle;
        [HideInInspector]
        public float timeSinceLastProjectile;
        [HideInInspector]
        public float projectilePeriod;
        [HideInInspector]
        public float size;

        /// <summary>
        /// The prefab needs a ProjectileIdentifier; a rate of 4 gives a period of 0.25 seconds
        /// between shots.
        /// </summary>
        public void Start() {
            prefabProjectileIdentifier = projectile.GetComponent<ProjectileIdentifier>();
            projectilePeriod = 1.0f / prefabProjectileIdentifier.rate;
            SpriteRenderer tmpSpriteRenderer = projectile.GetComponent<SpriteRenderer>();
            // Size is the length of the sprite's bounds extents and later scales fire bursts;
            // prefabs without a sprite count as size 1.
            if (tmpSpriteRenderer != null) {
                size = tmpSpriteRenderer.bounds.extents.magnitude;
            } else {
                size = 1;
            }
        }

        public void Update() {
            // Only ShootBulletsImmediate calls this, so the timer grows only while firing.
            timeSinceLastProjectile += Time.deltaTime;
        }
    }

    [Header("Main Settings")]
    public List<EjectorSlot> ejectorSlots = new List<EjectorSlot>();

    [Header("Dependencies")]
    public Rigidbody2D targetRigidbody;
    /// <summary>
    /// Parent for spawned projectiles, found by name in Start.
    /// </summary>
    GameObject accumulator;
    GameObject systems;
    /// <summary>
    /// lastShootAxis holds the previous frame's value, so a false-to-true change sets firstBullet.
    /// </summary>
    bool shootAxis, lastShootAxis, firstBullet;
    /// <summary>
    /// This is the slot whose projectile has the highest power; only its sound plays at full
    /// volume.
    /// </summary>
    int dominatingProjectileIndex;
    TemporaryObjectsCreator temporaryObjectsCreator;

    [Header("Visual Effects")]
    public GameObject fireBurst_prefab;
    public GameObject fireBurstAccumulator;
    public float projectilesSizeToWorldUnitsFactor = 0.85f;
    [Space(10)]
    public float fireBurstAnimationTime = 0.12f;
    /// <summary>
    /// Holds one fire burst per slot, indexed like ejectorSlots while the list is filled.
    /// </summary>
    List<GameObject> fireBursts = new List<GameObject>();
    [Space(10)]
    public GameObject cartridge_prefab;
    public GameObject cartridgesAccumulator;
    Shaker cameraShaker;

    [Header("Screen Shake")]
    public float cameraShaker_intensity = 0.075f;
    public float cameraShaker_duration = 0.1f;

    [Header("Events Settings")]
    public ExtendedEvent onReleaseEvent;
    public ExtendedEvent onFinishEvent;

    /// <summary>
    /// These flags hold for the current frame only; Update clears them before shooting.
    /// </summary>
    bool isRequestingShoot, isCurrentlyShooting, hasShotBullet;
    Tweener timerTweener;
    /// <summary>
    /// Grows by one per spawned sprite, so each new projectile draws above earlier ones.
    /// </summary>
    int lastSortingOrder;

    void Start() {
        // These objects are looked up by name and must exist in the scene when Start runs.
        accumulator = GameObject.Find("BulletsAccumulator_Enemies");
        systems = GameObject.Find("Systems");
        cameraShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();
        temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();

        // Slots must be initialized before their power is read below.
        for (int i = 0; i < ejectorSlots.Count; i++)
            ejectorSlots[i].Start();

        float strongestPowerFound = 0;
        // The search starts from slot 0, and only a strictly higher power replaces it. Ties keep
        // the earliest slot, so powers 3, 5, 5 select index 1.
        if (ejectorSlots.Count > 0)
            strongestPowerFound = ejectorSlots[dominatingProjectileIndex].prefabProjectileIdentifier.power;
        for (int i = 0; i < ejectorSlots.Count; i++) {
            if (ejectorSlots[i].prefabProjectileIdentifier.power > strongestPowerFound) {
                strongestPowerFound = ejectorSlots[i].prefabProjectileIdentifier.power;
                dominatingProjectileIndex = i;
            }
        }
    }

    public void EnableShootAxis(float time=-1, Tweener requested_timerTweener=null) {
        shootAxis = true;
        // A negative time, the default, leaves shooting on until DisableShootAxis is called.
        // Otherwise any pending disable is replaced by one after time seconds.
        if (time >= 0) {
            CancelInvoke("DisableShootAxis");
            Invoke("DisableShootAxis", time);
        }
        if(requested_timerTweener != null) {
            timerTweener = requested_timerTweener;
            // Toggling pauses or resumes the tweener, and DisableShootAxis toggles it back, so the
            // two calls must alternate.
            timerTweener.TogglePause();
        }
        onReleaseEvent.Invoke();
    }

    public void DisableShootAxis() {
        shootAxis = false;
        // Toggles the tweener stored by the last EnableShootAxis call that passed one.
        if (timerTweener != null)
            timerTweener.TogglePause();
        onFinishEvent.Invoke();
    }

    public void ShootBulletsImmediate() {
        // Calling this directly also leaves shooting on until DisableShootAxis runs.
        shootAxis = true;

        // This is true only on the first call after shootAxis was false in the previous Update.
        if (shootAxis != lastShootAxis)
            firstBullet = true;

        isRequestingShoot = true;

        for (int i = 0; i < ejectorSlots.Count; i++) {
            isCurrentlyShooting = true;
            // At the start of a burst every slot fires once straight away, without waiting for its
            // period.
            if (BeganShooting()) {
                GameObject bullet = FireProjectile(ejectorSlots[i], i == dominatingProjectileIndex);
                PlayFireSound(bullet.GetComponent<ProjectileIdentifier>(), i == dominatingProjectileIndex);
                hasShotBullet = true;
            }
            // Subtracting the period keeps the remainder: with period 0.25 and 0.3 elapsed, one
            // shot fires and 0.05 carries over. Each slot fires at most one timed shot per call.
            if (ejectorSlots[i].timeSinceLastProjectile >= ejectorSlots[i].projectilePeriod) {
                GameObject bullet = FireProjectile(ejectorSlots[i], i == dominatingProjectileIndex);
                PlayFireSound(bullet.GetComponent<ProjectileIdentifier>(), i == dominatingProjectileIndex);
                ejectorSlots[i].timeSinceLastProjectile -= ejectorSlots[i].projectilePeriod;
                hasShotBullet = true;
            }
            // Time is added after the check, so the first timed shot follows the burst's first
            // shot by roughly one period.
            ejectorSlots[i].Update();
        }

        // Shake and cartridge happen once per call when any slot fired, not once per projectile.
        if (IsShooting(ShootState.HasShotBullet)) {
            cameraShaker.ShakeOrder(cameraShaker_intensity, cameraShaker_duration);

            if (cartridge_prefab) {
                // cartridgesAccumulator is required whenever cartridge_prefab is set. The
                // cartridge takes that object's position, rotation and scale and is parented to
                // it.
                GameObject cartridge_instance = temporaryObjectsCreator.Create(cartridge_prefab, cartridgesAccumulator.transform.position, cartridgesAccumulator.transform.eulerAngles.z, cartridgesAccumulator.transform.localScale, cartridgesAccumulator.transform, TemporaryObjectsCreator.DestructionMethod.EternalTime);
                cartridge_instance.transform.parent = cartridgesAccumulator.transform;
            }
        }
    }

    void Update() {
        // Clearing first means IsShooting reports only what happened during this frame's shooting.
        isRequestingShoot = false;
        isCurrentlyShooting = false;
        hasShotBullet = false;

        if (shootAxis)
            ShootBulletsImmediate();
        else {
            // Resetting the timers while idle makes the next burst count from zero after its
            // firstBullet shots.
            for (int i = 0; i < ejectorSlots.Count; i++)
                ejectorSlots[i].timeSinceLastProjectile = 0;
        }
            
        if (fireBurst_prefab) {
            // Bursts are created only when none exist, so they keep their place until
            // DestroyFireBursts clears the list.
            if (IsShooting(ShootState.HasShotBullet) && fireBursts.Count == 0)
                CreateFireBursts();
        }

        // Stored after shooting so the next call can detect a new burst; firstBullet lasts a
        // single frame.
        lastShootAxis = shootAxis;
        firstBullet = false;
    }

    GameObject FireProjectile(EjectorSlot ejectorSlot, bool isDominatingBullet) {
        // These angles add the target body's rotation, in degrees, to the slot's own angle.
        float spawnAngle_radian = HelperFunctions.DegToRad(HelperFunctions.UnifyAngle(ejectorSlot.spawnAngle + targetRigidbody.rotation));
        // This angle leaves out the body rotation and only decides sprite flipping.
        float propulsionAngle_degree = HelperFunctions.UnifyAngle(ejectorSlot.propulsionAngle);
        float propulsionAngle_radian = HelperFunctions.UnifyAngle(ejectorSlot.propulsionAngle + targetRigidbody.rotation);
        float spawnRadius = ejectorSlot.spawnRadius;

        GameObject projectileInstance = Instantiate(ejectorSlot.projectile);
        BulletController instanceBulletController = projectileInstance.GetComponent<BulletController>();
        MissileController instanceMissileController = projectileInstance.GetComponent<MissileController>();
        ProjectileIdentifier instanceProjectileIdentifier = projectileInstance.GetComponent<ProjectileIdentifier>();
        SpriteRenderer instanceSpriteRenderer = projectileInstance.GetComponent<SpriteRenderer>();
        ProjectileCollisionSystem instanceProjectileCollisionSystem = projectileInstance.GetComponent<ProjectileCollisionSystem>();

        projectileInstance.transform.parent = accumulator.transform;
        // The spawn point lies on a circle of spawnRadius around the gunner, so radius 2.5 at
        // spawn angle 90 lands 2.5 units above it.
        projectileInstance.transform.position = transform.position + new Vector3(spawnRadius * Mathf.Cos(spawnAngle_radian), spawnRadius * Mathf.Sin(spawnAngle_radian), 0);
        projectileInstance.transform.eulerAngles = new Vector3(projectileInstance.transform.eulerAngles.x, projectileInstance.transform.eulerAngles.y, HelperFunctions.UnifyAngle(propulsionAngle_radian));
        if (instanceSpriteRenderer) {
            instanceSpriteRenderer.sortingOrder = lastSortingOrder + 1;
            lastSortingOrder = instanceSpriteRenderer.sortingOrder;
        }
        // Headings strictly between 90 and 180, or between 270 and 360, flip the y scale. So 120
        // flips, while exactly 90, 180 or 270 do not.
        if ((propulsionAngle_degree > 90 && propulsionAngle_degree < 180) || (propulsionAngle_degree > 270 && propulsionAngle_degree < 360)) {
            projectileInstance.transform.localScale = new Vector3(projectileInstance.transform.localScale.x, -projectileInstance.transform.localScale.y, projectileInstance.transform.localScale.z);
        }

        if (instanceBulletController) {
            // Velocity is built from the angle and the identifier speed, then its length and atan2
            // angle are fed back. A negative speed would come back positive, with the angle turned
            // by 180 degrees.
            Vector2 velocity = new Vector2(
                Mathf.Cos(HelperFunctions.DegToRad(propulsionAngle_radian)) * instanceProjectileIdentifier.speed,
                Mathf.Sin(HelperFunctions.DegToRad(propulsionAngle_radian)) * instanceProjectileIdentifier.speed
                );

            instanceBulletController.SetPower(instanceProjectileIdentifier.power);
            instanceBulletController.SetSpeed(velocity.magnitude);
            instanceBulletController.SetPropulsionAngle(HelperFunctions.RadToDeg(Mathf.Atan2(velocity.y, velocity.x)));
            instanceBulletController.SetSender(gameObject);
            instanceBulletController.SetLifeSpan(instanceProjectileIdentifier.lifeSpan);
            // Replaces the angle with one offset by a random amount in [-imprecision,
            // imprecision]; the bullet's Start reads this final angle.
            instanceBulletController.SetPropulsionAngle(HelperFunctions.UnifyAngle(instanceBulletController.GetPropulsionAngle() + UnityEngine.Random.Range(-instanceProjectileIdentifier.imprecision, instanceProjectileIdentifier.imprecision)));
            instanceBulletController.SetOffScreenDestroy(true);

            // The slot index also indexes fireBursts, which CreateFireBursts fills one per slot in
            // order.
            int ejectorSlotIndex = ejectorSlots.IndexOf(ejectorSlot);
            // Turns that slot's burst to the bullet's final heading, random offset included.
            if (fireBursts.Count != 0)
                fireBursts[ejectorSlotIndex].transform.eulerAngles = new Vector3(fireBursts[ejectorSlotIndex].transform.eulerAngles.x, fireBursts[ejectorSlotIndex].transform.eulerAngles.y, HelperFunctions.UnifyAngle(instanceBulletController.GetPropulsionAngle()));
        }
        else if (instanceMissileController) {
            instanceMissileController.SetPower(instanceProjectileIdentifier.power);
            instanceMissileController.SetSpeed(instanceProjectileIdentifier.speed);
            instanceMissileController.SetPropulsionAngle(propulsionAngle_radian);
            instanceMissileController.SetSender(gameObject);
            instanceMissileController.SetSourcePosition(projectileInstance.transform.position);
            // Missiles expire by distance, so speed 12 and lifeSpan 2 give 24 units.
            instanceMissileController.SetLifeDistance(instanceProjectileIdentifier.speed * instanceProjectileIdentifier.lifeSpan);
            instanceMissileController.SetOffScreenDestroy(true);
        }

        if (instanceProjectileCollisionSystem) {
            instanceProjectileCollisionSystem.systems = systems;
            instanceProjectileCollisionSystem.referencer = systems.GetComponent<Referencer>();
            instanceProjectileCollisionSystem.sender = gameObject;
        }

        // Each shot restarts this timer, so bursts stay while shots come faster than
        // fireBurstAnimationTime.
        CancelInvoke("DestroyFireBursts");
        Invoke("DestroyFireBursts", fireBurstAnimationTime);

        return projectileInstance;
    }

    void PlayFireSound(ProjectileIdentifier instanceProjectileIdentifier, bool isDominatingBullet) {
        // The dominating slot plays at the default volume, and other slots pass 0.2 as the volume
        // argument.
        if (isDominatingBullet) {
            if (instanceProjectileIdentifier.soundGroup)
                MasterAudio.PlaySoundAndForget(instanceProjectileIdentifier.soundGroup.name);
        }
        else {
            if (instanceProjectileIdentifier.soundGroup)
                MasterAudio.PlaySoundAndForget(instanceProjectileIdentifier.soundGroup.name, 0.2f);
        }
            
    }

    void CreateFireBursts() {
        for (int i = 0; i < ejectorSlots.Count; i++) {
            // Bursts are placed and turned like the slot's projectiles, before any random spread.
            fireBursts.Add(Instantiate(fireBurst_prefab));
            float spawnAngle_radian = HelperFunctions.DegToRad(HelperFunctions.UnifyAngle(ejectorSlots[i].spawnAngle + targetRigidbody.rotation));
            float spawnRadius = ejectorSlots[i].spawnRadius;
            float propulsionAngle_radian = HelperFunctions.UnifyAngle(ejectorSlots[i].propulsionAngle + targetRigidbody.rotation);
            // Scale is capped at 1: size 2 with factor 0.85 gives 1.7, capped to 1, while size 0.5
            // gives 0.425.
            float projectileSize = projectilesSizeToWorldUnitsFactor * ejectorSlots[i].size;
            fireBursts[i].transform.position = transform.position + new Vector3(spawnRadius * Mathf.Cos(spawnAngle_radian), spawnRadius * Mathf.Sin(spawnAngle_radian), 0);
            fireBursts[i].transform.eulerAngles = new Vector3(fireBursts[i].transform.eulerAngles.x, fireBursts[i].transform.eulerAngles.y, HelperFunctions.UnifyAngle(propulsionAngle_radian));
            fireBursts[i].transform.localScale = new Vector3(Mathf.Min(1, projectileSize), Mathf.Min(1, projectileSize), fireBursts[i].transform.localScale.z);
            fireBursts[i].transform.parent = fireBurstAccumulator.transform;
        }        
    }

    void DestroyFireBursts() {
        // Without a prefab the list stays empty, so there is nothing to remove.
        if (fireBurst_prefab) {
            for (int i = 0; i < fireBursts.Count; i++)
                Destroy(fireBursts[i]);
            fireBursts.Clear();
        }
    }

    public bool BeganShooting() {
        // firstBullet holds for one frame at a burst start, and isCurrentlyShooting is set only
        // inside the slot loop.
        return firstBullet && isCurrentlyShooting;
    }

    /// <summary>
    /// With no argument, this reports whether shooting was requested this frame.
    /// </summary>
    public bool IsShooting(ShootState shootState = ShootState.RequestingShoot) {
        if (shootState == ShootState.IsCurrentlyShooting)
            return isCurrentlyShooting;
        else if (shootState == ShootState.HasShotBullet)
            return hasShotBullet;
        else
            return isRequestingShoot;
    }
}
