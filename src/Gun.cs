/*
 * Models a firearm that tracks its magazine against the holder's inventory, spawns projectiles
 * when fired and reports each shot to local callbacks and the network. Awake caches components and
 * barrel positions; LookForAttachments can later replace those positions and the stat multipliers
 * from an attachment, and moves muzzle particles through coroutines. Update advances the fire-rate
 * counters, continues bursts and decays wind-up and first-shot spread. Shoot turns the time stored
 * in the counter into volleys of one projectile per barrel, then applies recoil, shake, sound and
 * ammo sync. The two Reload coroutines share the reloading flag so only one runs at a time, and
 * Add...Action methods register callbacks that OnDestroy clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;
using UnityEngine.Events;
using NetworkPlayer = Landfall.Network.NetworkPlayer;

public class Gun : TABGWeapon
{
    public bool alwaysAllowHoldToFireGun;

    /// <summary>
    /// When set, Shoot attaches the spawned projectile's ProjectileSyncWatcher to a sync index, and
    /// WeaponNeedsExtraInfo always returns true.
    /// </summary>
    public bool networkSyncProjectile;

    private float healingMultiplier;

    [HideInInspector]
    public int currentFireMode = 3;

    public bool hasSingleFire = true;

    public bool hasBurst = true;

    public bool hasFullAuto = true;

    private float damageMultiplier = 1f;

    /// <summary>
    /// Base capacity; MagSize scales it by the holder's magSizeMultiplier, so the real limit can
    /// differ from this value.
    /// </summary>
    public int bulletsInMag = 30;

    private float spreadMultiplier = 1f;

    private float fireRateMultiplier = 1f;

    private float bulletSpeedMultiplier = 1f;

    private float bulletSizeMultiplier = 1f;

    public GameObject projectile;

    public float projectileRecoilMultiplier = 1f;

    public GameObject lastBurstProjectile;

    /// <summary>
    /// Shots per burst; 0 disables bursts even in mode 1.
    /// </summary>
    public int burst;

    /// <summary>
    /// Counter time consumed per volley; counter grows by scaled deltaTime in Update, so a smaller
    /// value fires faster.
    /// </summary>
    public float rateOfFire = 0.1f;

    public float reloadTime = 0.5f;

    /// <summary>
    /// Update fires the next burst shot once counter_Burst exceeds this, independent of rateOfFire.
    /// </summary>
    public float rateOfBurst;

    /// <summary>
    /// Remaining shots in the current burst; set to burst at its start, decremented per volley, and
    /// zeroed when a reload begins.
    /// </summary>
    private int burstsLeft;

    [HideInInspector]
    public int bullets;

    [HideInInspector]
    public bool reloading;

    /// <summary>
    /// One entry per barrel; each volley spawns one projectile and uses one bullet per entry.
    /// </summary>
    private Transform[] shootPositions = new Transform[1];

    private HoldableObject m_holdableObject;

    private NetworkPlayer m_NetworkOwner;

    [HideInInspector]
    public Rigidbody rig;

    private Recoil recoil;

    private bool supressed;

    private AddScreenShake shake;

    [HideInInspector]
    public float counter;

    [HideInInspector]
    public float counter_Burst;

    public bool ignoreFirstShotMultiplier;

    public float extraSpread;

    /// <summary>
    /// Used only when useSpreadCurve is set: a random value in 0..1 is mapped through the curve and
    /// scales the spread, so the linear default keeps the spread uniformly random.
    /// </summary>
    public AnimationCurve spreadCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public float hipSpreadValue = 2f;

    public bool useSpreadCurve;

    public bool hasWindUp;

    /// <summary>
    /// Added to the spread of every projectile while dual wielding.
    /// </summary>
    private float dualWeildSpread = 5f;

    public float windUpPerShot = 0.15f;

    public float maxWindUp = 1.5f;

    public float minWindUp = 1f;

    public float WindUpRemovedPerSec = 0.05f;

    /// <summary>
    /// Multiplies counter growth; each volley adds windUpPerShot up to maxWindUp and Update eases
    /// it back toward minWindUp, so sustained fire speeds up.
    /// </summary>
    private float windUpMultiplier = 1f;

    /// <summary>
    /// Countdown in seconds; while positive, Shoot refuses shots from a holder that has control.
    /// </summary>
    private float cantShootFor = -1f;

    /// <summary>
    /// When set, firing the last bullet invokes only the out-of-bullets event and skips shootEvent.
    /// </summary>
    public bool OnlyInvokeOutOfBulletEvents;

    private GunSFX sfx;

    public float ShootEventDelayNumber;

    public UnityEvent shootEvent;

    private ParticleSystem[] muzzlePart = new ParticleSystem[1];

    public float OutOfBulletsEventDelayNumber;

    public UnityEvent outOfBulletsEvent;

    public float ReloadEventDelayNumber;

    public UnityEvent reloadEvent;

    public UnityEvent FirstShotOfBurstEvent;

    public UnityEvent startADSEvent;

    public UnityEvent stopADSEvent;

    public GameObject m_ammoType;

    /// <summary>
    /// Invoked with each spawned projectile object before it is offset and configured.
    /// </summary>
    public Action<GameObject> SpawnProjectileAction;

    private Pickup m_ammoPickup;

    /// <summary>
    /// One-shot latch so the out-of-bullets event fires once per magazine; both reloads re-arm it.
    /// </summary>
    private bool PlayOutOfBulletsEvent = true;

    private string m_WeaponType;

    private ParticleSystem shellParticle;

    /// <summary>
    /// Spread scale for the next shot. Each Shoot adds 0.5 (capped at 1) and Update eases it toward
    /// 0, so after a pause the first shot has little spread: from 0, shots in quick succession use
    /// 0, then 0.5, then 1.
    /// </summary>
    private float firstShotMultiplier;

    [Header("--PARTICLES--")]
    public float shellDelay;

    private GenericInputHandler inputHandler;

    /// <summary>
    /// Set when a GenericInputHandler exists; lets Update fire on its space input and lets Shoot
    /// fire while reloading.
    /// </summary>
    private bool standalone;

    private AttachmentShootPosition[] attachmentShootPosition;

    private bool LastShotWasADS;

    private Action m_OnReloadAction;

    private Action m_OnShootAction;

    private Action m_OnBurstStartAction;

    private Action m_DoneReloadingAction;

    private Action m_OutOfBulletsAction;

    public bool lookForMultipleBaseBarrels;

    private AttachmentStats attachment;

    /// <summary>
    /// Keeps muzzle particle relocation to a single run.
    /// </summary>
    private bool hasMovedParts;

    /// <summary>
    /// Shoot compares the current frame with this to tell continuous fire on consecutive frames
    /// from a fresh shot.
    /// </summary>
    private int frameNRofLastShot;

    /// <summary>
    /// Shared by all shots of one burst and sent over the network so remote copies reuse it.
    /// </summary>
    private int currentBurstID;

    private GameObject newEffect;

    /// <summary>
    /// Passed into the ShootWrapper that Shoot sends on.
    /// </summary>
    public BulletEffectType currentBulletEffectType;

    /// <summary>
    /// The clamp uses the base bulletsInMag, not the scaled MagSize, and the inventory UI is
    /// repainted only for the local player.
    /// </summary>
    internal void AddBulletToCurrentMag()
    {
        bullets++;

        bullets = Mathf.Clamp(bullets, 0, bulletsInMag);

        if (player == Player.localPlayer)
        {
            InventoryUI.RepaintInventory();
        }
    }

    /// <summary>
    /// Replaces any remaining cooldown rather than adding to it.
    /// </summary>
    internal void DontShootFor(float chargeUpTime)
    {
        cantShootFor = chargeUpTime;
    }

    /// <summary>
    /// Returns -1 when the gun has no ammo pickup.
    /// </summary>
    public int AmmoItemIndex
    {
        get
        {
            if (m_ammoPickup == null)
            {
                return -1;
            }

            return m_ammoPickup.m_itemIndex;
        }
    }

    /// <summary>
    /// Caches components used by every shot; the weapon type string and barrel list must be set
    /// before Shoot or WeaponNeedsExtraInfo run.
    /// </summary>
    private void Awake()
    {
        ShellParticle shell = GetComponentInChildren<ShellParticle>();
        if (shell)
        {
            shellParticle = shell.GetComponent<ParticleSystem>();
        }

        rig = GetComponent<Rigidbody>();

        sfx = GetComponent<GunSFX>();

        if (lookForMultipleBaseBarrels)
        {
            // Each ShootPosition is paired with its own first child particle system, so muzzlePart
            // and shootPositions share indexes.
            ShootPosition[] positions = GetComponentsInChildren<ShootPosition>();
            shootPositions = new Transform[positions.Length];
            muzzlePart = new ParticleSystem[positions.Length];
            for (int i = 0; i < shootPositions.Length; i++)
            {
                muzzlePart[i] = positions[i].GetComponentInChildren<ParticleSystem>();
                shootPositions[i] = positions[i].transform;
            }
        }
        else
        {
            // A single-barrel gun needs a ShootPosition child, or this throws.
            shootPositions[0] = GetComponentInChildren<ShootPosition>().transform;

            // Takes the first ParticleSystem anywhere under the gun, not only under the barrel.
            muzzlePart[0] = GetComponentInChildren<ParticleSystem>();
        }

        recoil = GetComponent<Recoil>();

        shake = GetComponent<AddScreenShake>();

        if (m_ammoType)
        {
            m_ammoPickup = m_ammoType.GetComponent<Pickup>();
        }

        var pickup = GetComponent<Pickup>();
        var loot = LootDatabase.Instance.GetDataEntry(pickup.m_itemIndex);

        // WeaponNeedsExtraInfo matches this lowercase prefab name against fixed strings.
        m_WeaponType = loot.prefab.name.ToLower();

        m_holdableObject = GetComponent<HoldableObject>();

        inputHandler = GetComponent<GenericInputHandler>();

        if (inputHandler)
        {
            standalone = true;
        }
    }

    /// <summary>
    /// Runs after Awake, so the holder reference and ammo type are already cached.
    /// </summary>
    private void Start()
    {
        GM_SpawnWeaponAction.instance?.spawnGunAction?.Invoke(this.gameObject);

        // A held gun with an empty magazine and an ammo type reloads at once.
        if (m_holdableObject.m_player && bullets == 0 && m_ammoType)
        {
            ReloadGun();
        }

        if (bullets != 0)
        {
            // Starting the counter 0.2 below rateOfFire delays the first shot: with rateOfFire 0.1
            // the counter starts at -0.1 and needs 0.2 of scaled time before Shoot passes its rate
            // check.
            counter = rateOfFire - 0.2f;

            counter_Burst = rateOfFire - 0.2f;
        }

        // make muzzle particles bigger for players we don't control
        if (m_holdableObject && m_holdableObject.m_player && !m_holdableObject.m_player.m_hasControl.hasControl && muzzlePart != null && muzzlePart[0])
        {
            muzzlePart[0].transform.localScale = muzzlePart[0].transform.localScale * 2f;
        }
    }

    /// <summary>
    /// Must run after attachments are parented to the gun; it replaces barrel positions and
    /// overwrites stat multipliers.
    /// </summary>
    public void LookForAttachments()
    {
        attachmentShootPosition = new AttachmentShootPosition[1];

        // For single-barrel guns only the first attachment shoot position is looked up; the block
        // below then expands it to all positions within that attachment.
        attachmentShootPosition[0] = GetComponentInChildren<AttachmentShootPosition>();

        if (lookForMultipleBaseBarrels)
        {
            attachmentShootPosition = GetComponentsInChildren<AttachmentShootPosition>();
        }

        // When no attachment shoot position exists the default barrels stay in use.
        if (attachmentShootPosition != null && attachmentShootPosition.Length != 0 && attachmentShootPosition[0] != null)
        {
            if (!lookForMultipleBaseBarrels)
            {
                attachmentShootPosition = attachmentShootPosition[0].GetComponentInParent<WeaponAttatchment>().GetComponentsInChildren<AttachmentShootPosition>();
            }

            // Called before shootPositions is replaced so the coroutine receives the default
            // barrel positions it searches around.
            MoveParticleSystems();

            Transform[] positions = new Transform[attachmentShootPosition.Length];
            for (int i = 0; i < attachmentShootPosition.Length; i++)
            {
                positions[i] = attachmentShootPosition[i].transform;
            }

            shootPositions = positions;
        }

        if (GetComponentInChildren<ScopeADS>())
        {
            Railing railing = GetComponentInChildren<Railing>(includeInactive: true);
            if (railing)
            {
                railing.gameObject.SetActive(true);
            }
        }

        // When no AttachmentStats is found, the multipliers keep their current values.
        attachment = GetComponentInChildren<AttachmentStats>();

        if (attachment)
        {
            damageMultiplier = attachment.damageMultiplier;
            bulletSizeMultiplier = attachment.bulletSizeMultiplier;
            spreadMultiplier = attachment.spreadMultiplier;
            fireRateMultiplier = attachment.fireRateMultiplier;
            bulletSpeedMultiplier = attachment.bulletSpeedMultiplier;
            recoil.hiddenMultiplier = attachment.recoilMultiplier;
            healingMultiplier = attachment.healingMultiplier;
            supressed = attachment.suppressor;
        }
    }

    /// <summary>
    /// Only the first call starts the relocation; later calls return at once.
    /// </summary>
    private void MoveParticleSystems()
    {
        if (hasMovedParts)
        {
            return;
        }

        hasMovedParts = true;

        StartCoroutine(DelayCheckForParts(shootPositions));
    }

    /// <summary>
    /// Finds muzzle particle systems near the default barrel and gives each attachment barrel one;
    /// the two waits defer the search past the current frame.
    /// </summary>
    private IEnumerator DelayCheckForParts(Transform[] defaultShootPositions)
    {
        yield return new WaitForSeconds(0f);

        yield return new WaitForSeconds(0f);

        List<ParticleSystem> parts = new List<ParticleSystem>();
        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        // For each attachment position j, every system within 0.1 units of the first default
        // barrel is reused when j is 0 and cloned otherwise. Example: one muzzle system and two
        // attachment barrels give the original at barrel 0, a clone at barrel 1, and muzzlePart of
        // length 2.
        for (int j = 0; j < attachmentShootPosition.Length; j++)
        {
            foreach (ParticleSystem particleSystem in particleSystems)
            {
                if (Vector3.Distance(particleSystem.transform.position, defaultShootPositions[0].position) < 0.1f)
                {
                    ParticleSystem part = particleSystem;
                    if (j != 0)
                    {
                        part = UnityEngine.Object.Instantiate(particleSystem, particleSystem.transform.position, particleSystem.transform.rotation, particleSystem.transform.parent);
                    }

                    parts.Add(part);
                    // The first attachment position's removeMuzzle flag disables every collected
                    // system, clones included.
                    if (attachmentShootPosition[0].removeMuzzle)
                    {
                        part.gameObject.SetActive(false);
                    }

                    // The target is stored in gun-local space so the move stays correct if the gun
                    // moves during the one-frame wait.
                    StartCoroutine(MovePartAfterOneFrame(part.transform, transform.InverseTransformPoint(attachmentShootPosition[j].transform.position)));
                }
            }
        }

        // Replaces the muzzle list that Shoot plays on every shot.
        muzzlePart = parts.ToArray();
    }

    private IEnumerator MovePartAfterOneFrame(Transform toMove, Vector3 localPos)
    {
        yield return new WaitForSeconds(0f);

        toMove.transform.position = transform.TransformPoint(localPos);
    }

    /// <summary>
    /// Starts a reload limited to b rounds and always returns 0.
    /// </summary>
    public int ReloadGun(int b)
    {
        if (!m_ammoType)
        {
            return 0;
        }

        this.StartCoroutine(this.Reload(this.player, b));
        return 0;
    }

    /// <summary>
    /// Starts a full reload from the inventory.
    /// </summary>
    public int ReloadGun()
    {
        if (!m_ammoType)
        {
            return 0;
        }

        this.StartCoroutine(this.Reload(this.player));
        // The value is computed before the coroutine's delayed removal: 50 rounds in inventory,
        // MagSize 30 and 10 loaded give 50 - 20 = 30.
        return (this.player.m_inventory.HowManyExistsInInventoryOfType(this.m_ammoPickup.m_itemIndex) - (this.MagSize() - this.bullets));
    }

    /// <summary>
    /// Full reload: fills the magazine from the player's inventory after a delay scaled by reload
    /// speed, and marks the ammo item as in use for the UI.
    /// </summary>
    public IEnumerator Reload(Player player)
    {
        // Rounds currently being dragged in the inventory UI are subtracted so they are not
        // counted as available.
        var ammo = player.m_inventory.HowManyExistsInInventoryOfType(m_ammoPickup.m_itemIndex);

        // if im taging this item and i grab 2, lowe the amount by 2
        if (InventoryUI.IsDragging && InventoryUI.IsDraggingObject() == this.m_ammoPickup.m_itemIndex)
        {
            ammo -= InventoryUI.DraggingAmount;
        }

        // add max ammo
        ammo += this.MagSize();

        // These guards run before any side effect, so a rejected reload leaves the UI, events and
        // burst untouched.
        if (reloading)
        {
            yield break;
        }

        // if we are full dont reload
        if (bullets >= this.MagSize() && MagSize() != 0)
        {
            yield break;
        }

        // Paired with StopUsingItem at the end of a completed reload.
        InventoryUI.StartUsingItem(m_ammoPickup.m_itemIndex);

        // Invoke the on reload action, function is created through the AddReloadAction function
        m_OnReloadAction?.Invoke();

        // Check how much ammo we need to fill the mag
        var amountNeeded = MagSize() - bullets;

        // play reload sound
        if (sfx)
        {
            sfx.PlayReloadSound();
        }

        // if we are firing a burst cancel it
        if (burstsLeft > 0)
        {
            // Zeroing burstsLeft also stops Update from firing further burst shots.
            burstsLeft = 0;
        }

        // A positive delay invokes reloadEvent from a coroutine; otherwise it fires at once.
        if (0 < ReloadEventDelayNumber)
        {
            StartCoroutine(ReloadEventdelay());
        }
        else
        {
            reloadEvent.Invoke();
        }

        // Re-arms the latch so the next empty magazine fires the out-of-bullets event again.
        this.PlayOutOfBulletsEvent = true;

        // if we have more ammo than we need
        if (ammo > amountNeeded)
        {
            // only take what we need
            ammo = amountNeeded;
        }

        // start reloading
        reloading = true;

        // reload speed
        float multiplier = 1f;

        // The wait below is half of reloadTime divided by this stat: reloadTime 0.5 and multiplier
        // 2 give 0.125 s.
        if (m_holdableObject.m_player)
        {
            multiplier = m_holdableObject.m_player.stats.reloadSpeedMultiplier;
        }

        // wait for some time
        yield return new WaitForSeconds((reloadTime * 0.5f) / multiplier);

        // reload:

        // remove ammo we want to use
        var bulletsWeGotExtra = player.m_inventory.RemoveItem(m_ammoPickup.m_itemIndex, ammo, Pickup.EquipSlots.None);

        // call event on reload
        if (m_holdableObject && m_holdableObject.m_player && m_holdableObject.m_player.m_weaponHandler)
        {
            // Called with the round count from before the new rounds are added.
            m_holdableObject.m_player.m_weaponHandler.OnReload(bullets, bulletsInMag);
        }

        // set current ammo
        if (bulletsWeGotExtra > 0)
        {
            // Rounds are added only for what RemoveItem reports as taken, so a short inventory
            // yields a partial reload.
            bullets += bulletsWeGotExtra;
            player.m_inventory.SetWeaponAmmo(weaponSlot, bullets);
        }

        // done reloading
        reloading = false;

        InventoryUI.RepaintInventory();

        if (m_DoneReloadingAction != null)
        {
            m_DoneReloadingAction();
        }

        if (m_holdableObject.m_player)
        {
            m_holdableObject.m_player.m_player2dSFX.PlayReloadDone(transform.position);
        }

        InventoryUI.StopUsingItem();
    }

    /// <summary>
    /// Example: bulletsInMag 30 with multiplier 1.5 gives 45; multiplier 0.01 floors to 0 and is
    /// clamped up to 1.
    /// </summary>
    private int MagSize()
    {
        float multiplier = 1f;
        if (m_holdableObject.m_player)
        {
            multiplier = m_holdableObject.m_player.stats.magSizeMultiplier;
        }

        return Mathf.Clamp(Mathf.FloorToInt(bulletsInMag * multiplier), 1, 1000000);
    }

    /// <summary>
    /// Reload capped at the given ammo count; unlike the full reload it does not mark the item in
    /// use, cancel a burst or call OnReload.
    /// </summary>
    public IEnumerator Reload(Player player, int ammo)
    {
        // A zero or negative ammo count ends the coroutine before any state changes.
        if (ammo <= 0)
        {
            yield break;
        }

        if (reloading)
        {
            yield break;
        }

        if (bullets >= MagSize() && MagSize() != 0)
        {
            yield break;
        }

        // Example: MagSize 30, 25 loaded and 10 offered loads only 5.
        var amountNeeded = MagSize() - bullets;
        if (amountNeeded > ammo)
        {
            amountNeeded = ammo;
        }

        // play reload sound
        if (sfx)
        {
            sfx.PlayReloadSound();
        }

        if (0 < ReloadEventDelayNumber)
        {
            StartCoroutine(ReloadEventdelay());
        }
        else
        {
            reloadEvent.Invoke();
        }

        this.PlayOutOfBulletsEvent = true;

        m_OnReloadAction?.Invoke();
        // start reloading
        reloading = true;

        // reload speed
        float multiplier = 1f;

        // The wait below uses the same formula as the full reload.
        if (m_holdableObject.m_player)
        {
            multiplier = m_holdableObject.m_player.stats.reloadSpeedMultiplier;
        }

        // wait for some time
        yield return new WaitForSeconds((reloadTime * 0.5f) / multiplier);

        // reload:

        // remove ammo we want to use
        player.m_inventory.RemoveItem(m_ammoPickup.m_itemIndex, amountNeeded, Pickup.EquipSlots.None);

        // set current ammo
        bullets += amountNeeded;

        // done reloading
        reloading = false;

        player.m_inventory.SetWeaponAmmo(weaponSlot, bullets);

        InventoryUI.RepaintInventory();

        if (m_DoneReloadingAction != null)
        {
            m_DoneReloadingAction();
        }

        if (m_holdableObject.m_player)
        {
            m_holdableObject.m_player.m_player2dSFX.PlayReloadDone(transform.position);
        }
    }

    /// <summary>
    /// Returns the inventory's stored ammo for the slot, not the bullets field, then zeroes both.
    /// </summary>
    public void ReturnBulletsInMag(Pickup.EquipSlots equipSlot, Inventory invetory)
    {
        if (!m_ammoType)
        {
            return;
        }

        // put the bullets of the mag back into the inventory
        invetory.AddItem(m_ammoType.GetComponent<Pickup>().m_itemIndex, invetory.GetWeaponAmmo(equipSlot));
        invetory.SetWeaponAmmo(equipSlot, 0);
        bullets = 0;
    }

    /// <summary>
    /// Runs every frame: cooldowns, the dual-wield auto reload, counter growth, burst continuation
    /// and standalone input.
    /// </summary>
    private void Update()
    {
        if (cantShootFor > 0f)
        {
            cantShootFor -= Time.deltaTime;
        }

        // While dual wielding, reloads start automatically when the magazine is empty or exactly
        // at MagSize.
        if (isDualWeilding && !reloading && (bullets == this.MagSize() || bullets <= 0))
        {
            ReloadGun();
        }

        // Counters grow only while the gun is held by a player.
        if (m_holdableObject.isHeld && m_holdableObject.m_player)
        {
            // Trims a local player's magazine down to MagSize, for example after magSizeMultiplier
            // drops; a count of 1 is exempt.
            if (m_holdableObject.m_player == Player.localPlayer && bullets > this.MagSize() && bullets != 1)
            {
                bullets = this.MagSize();
                m_holdableObject.m_player.m_inventory.SetWeaponAmmo(weaponSlot, bullets);

                InventoryUI.RepaintInventory();
            }

            // Fire rate scales with attachment, wind-up and the holder's rate-of-fire stat, which
            // receives the absolute distance of health from 100: health 70 passes 30.
            counter += Time.deltaTime * fireRateMultiplier * windUpMultiplier * m_holdableObject.m_player.stats.GetRateOfFire(Mathf.Abs(m_holdableObject.m_player.m_playerDeath.health - 100f));
            counter_Burst += Time.deltaTime * fireRateMultiplier * windUpMultiplier * m_holdableObject.m_player.stats.GetRateOfFire(Mathf.Abs(m_holdableObject.m_player.m_playerDeath.health - 100f));

            if (hasWindUp && windUpMultiplier > minWindUp)
            {
                // Lerp with a frame-scaled factor eases wind-up toward minWindUp and leaves it
                // once it is no longer above it.
                windUpMultiplier = Mathf.Lerp(windUpMultiplier, minWindUp, Time.deltaTime * WindUpRemovedPerSec);
            }
        }

        // Continues a burst: burstShot bypasses the rate check and reuses the last ADS state and
        // burst ID.
        if (burstsLeft > 0 && counter_Burst > rateOfBurst)
        {
            Shoot(null, LastShotWasADS, null, true, null, false, false, currentBurstID);
        }

        if (ignoreFirstShotMultiplier)
        {
            firstShotMultiplier = 1f;
        }
        else if (firstShotMultiplier > 0f)
        {
            // Eases toward 0 at rate 5, so spread recovers over a fraction of a second.
            firstShotMultiplier = Mathf.Lerp(firstShotMultiplier, 0f, Time.deltaTime * 5f);
        }

        // Standalone guns fire every frame while space is held, gated by Shoot's checks.
        if (inputHandler && inputHandler.space)
        {
            Attack();
        }
    }

    public void Attack()
    {
        // Fires from the hip with no shooter transform, direction or network callback.
        Shoot(null, false);
    }

    /// <summary>
    /// Fires one or more volleys if the rate counter allows, builds and configures projectiles,
    /// then handles effects, ammo sync and network data.
    /// </summary>
    public void Shoot(Transform shooter, bool ADS, Action<ShootWrapper> networkShootAction = null, bool burstShot = false, ShootDirectionWrapper directionWrapper = null, bool forceShoot = false, bool isFirstShot = false, int burstID = -1)
    {
        // A holder without control marks a replicated shot, which skips the cooldown, reload and
        // ammo gates below.
        bool noControl = false;
        if (m_holdableObject && m_holdableObject.m_player)
        {
            noControl = !m_holdableObject.m_player.m_hasControl.hasControl;
        }

        // Burst continuation shots ignore the rate counter; every other shot needs a full interval
        // stored.
        if (counter < rateOfFire && !burstShot)
        {
            return;
        }

        if (!noControl)
        {
            if (cantShootFor > 0f)
            {
                return;
            }

            if (reloading && !standalone)
            {
                return;
            }

            // An empty gun clicks only on the frame fire is pressed, and fires anyway only when
            // forced.
            if (bullets <= 0 && m_ammoType)
            {
                if (TABGInput.PlayerActions.Instance.Fire.WasPressed)
                {
                    sfx.PlayEmptySound();
                }

                if (!forceShoot)
                {
                    return;
                }
            }
        }

        // Arms a new burst only in burst mode and only from a shot that is not itself a burst
        // continuation.
        if (burst > 0 && !burstShot && currentFireMode == 1)
        {
            burstsLeft = burst;
        }

        if (shellParticle)
        {
            shellParticle.Play();
        }

        // Fires when the last round is being spent, before the count drops to 0.
        if (bullets == 1)
        {
            m_OutOfBulletsAction?.Invoke();
        }

        // The latch makes the last-bullet branch run once per magazine; later empty shots take the
        // normal shoot event.
        if (PlayOutOfBulletsEvent && bullets == 1)
        {
            if (!this.OnlyInvokeOutOfBulletEvents)
            {
                if (0 < ShootEventDelayNumber)
                {
                    StartCoroutine(ShootEventdelay());
                }
                else
                {
                    shootEvent.Invoke();
                }
            }

            if (0 < OutOfBulletsEventDelayNumber)
            {
                StartCoroutine(OutOfBulletsEventdelay());
            }
            else
            {
                outOfBulletsEvent.Invoke();
            }

            PlayOutOfBulletsEvent = false;
        }
        else
        {
            if (0 < ShootEventDelayNumber)
            {
                StartCoroutine(ShootEventdelay());
            }
            else
            {
                shootEvent.Invoke();
            }
        }

        // True only on the first shot of a burst, since the loop below has not yet decremented
        // burstsLeft.
        if (burst > 0 && burstsLeft == burst)
        {
            FirstShotOfBurstEvent.Invoke();
        }

        // A burst's first shot picks a random ID; later shots, or remote calls, carry the given
        // ID.
        if (isFirstShot && this.currentFireMode == 1)
        {
            // Create New Burst ID
            currentBurstID = UnityEngine.Random.Range(0, 1000000000);
            burstID = currentBurstID;
        }
        else
        {
            // Use given Burst ID
            currentBurstID = burstID;
        }

        // Only call OnBurstStart action if the shot is the first
        if (m_OnBurstStartAction != null && !burstShot && currentFireMode == 1)
        {
            m_OnBurstStartAction();
        }

        // The burst counter below restarts from zero after every shot.
        player?.ShootAction?.Invoke(this.gameObject);

        // reset burst counter
        counter_Burst = 0f;

        // play all muzzleparticles
        for (int k = 0; k < muzzlePart.Length; k++)
        {
            if (muzzlePart[k])
            {
                muzzlePart[k].Play();
            }
        }

        // A gun with no holdable counts as controlled; a holdable without a player does not.
        bool hasControl = false;
        if (m_holdableObject)
        {
            if (m_holdableObject.m_player)
            {
                hasControl = m_holdableObject.m_player.m_hasControl.hasControl;
            }
        }
        else
        {
            hasControl = true;
        }

        GameObject projectileObject = null;
        // Outside continuous fire the counter is reset to exactly one interval, so one volley
        // fires and leftover time is discarded.
        if (isFirstShot || Time.frameCount != frameNRofLastShot + 1)
        {
            counter = rateOfFire;
        }
        frameNRofLastShot = Time.frameCount;

        int batchIndex = 0;
        // Example: rateOfFire 0.1 and counter 0.25 on consecutive frames give floor(2.5) = 2
        // volleys times the barrel count, leaving 0.05 in the counter.
        int shotCount = Mathf.FloorToInt(counter / rateOfFire) * shootPositions.Length;
        List<ProjectileHit> hits = new List<ProjectileHit>();

        // Each iteration spends one interval of counter and fires one volley across all barrels.
        while (counter >= rateOfFire)
        {
            // Invoke shoot action, function is created through the AddShootAction function
            if (m_OnShootAction != null)
            {
                m_OnShootAction();
            }
            counter -= rateOfFire;

            // count down burst
            if (burstsLeft > 0)
            {
                // Also counts down shots outside a burst when burstsLeft is positive.
                burstsLeft--;
            }

            // Wind-up rises per volley and can overshoot maxWindUp by at most one step.
            if (hasWindUp && windUpMultiplier < maxWindUp)
            {
                windUpMultiplier = windUpMultiplier + windUpPerShot;
            }

            // loop through shoot positions
            for (int m = 0; m < shootPositions.Length; m++)
            {
                // Decremented per barrel even when no projectile prefab exists; the count is
                // clamped at 0 after the loop.
                bullets--;
                if (projectile)
                {
                    // Under IsGMode on the local player's input, the prefab is replaced with a
                    // loot entry: a random index from 0 to 249 in mode 1, otherwise entry 198; the
                    // replacement stays in the field.
                    if (Player.localPlayer.input.IsGMode)
                    {
                        if (currentFireMode == 1)
                        {
                            projectile = LootDatabase.Instance.GetDataEntry(UnityEngine.Random.Range(0, 250)).prefab;
                        }
                        else
                        {
                            projectile = LootDatabase.Instance.GetDataEntry(198).prefab;
                        }
                    }

                    Vector3 position = shootPositions[m].position;
                    Quaternion rotation = shootPositions[m].rotation;
                    // Replayed shots use the transmitted position and direction instead of the
                    // local barrel.
                    if (directionWrapper != null && directionWrapper.ContainsPositionData)
                    {
                        position = directionWrapper.Position;
                        rotation = directionWrapper.Direction;
                    }

                    // spawn end of burst projectile if need be
                    if (burstsLeft == 0 && lastBurstProjectile)
                    {
                        recoil.projectileMultiplier = projectileRecoilMultiplier;
                        projectileObject = UnityEngine.Object.Instantiate(lastBurstProjectile, position, rotation);
                    }
                    else
                    {
                        recoil.projectileMultiplier = 1f;
                        projectileObject = UnityEngine.Object.Instantiate(projectile, position, rotation);
                    }

                    SpawnProjectileAction?.Invoke(projectileObject);
                    // Pulls the spawn point back 0.05 units along the projectile's forward
                    // direction.
                    projectileObject.transform.position += projectileObject.transform.forward * -0.05f;
                    if (m_holdableObject.m_player)
                    {
                        // get network owner
                        m_NetworkOwner = m_holdableObject.m_player.GetComponent<NetworkPlayer>();

                        if (m_NetworkOwner != null)
                        {
                            NetworkOwner networkOwner = projectileObject.AddComponent<NetworkOwner>();
                            networkOwner.Init(m_NetworkOwner.Index, m_NetworkOwner.transform);
                        }
                    }

                    CountEvent countEvent = projectileObject.GetComponent<CountEvent>();

                    if (countEvent)
                    {
                        countEvent.enabled = true;
                    }

                    TrejectoryCalculator trejectoryCalculator = projectileObject.GetComponent<TrejectoryCalculator>();

                    if (trejectoryCalculator)
                    {
                        trejectoryCalculator.enabled = true;
                    }

                    Pickup pickup = projectileObject.GetComponent<Pickup>();

                    if (pickup)
                    {
                        pickup.shouldNotBeCulled = true;
                    }

                    // get projectile
                    var projectileHits = projectileObject.GetComponentsInChildren<ProjectileHit>();

                    // A projectile can contain several hit components, such as pellets; each is
                    // configured and collected for the network message.
                    for (int index = 0; index < projectileHits.Length; index++)
                    {
                        player?.SpawnProjectileFromGunAction?.Invoke(projectileHits[index], this.gameObject);

                        hits.Add(projectileHits[index]);

                        var moveTransform = projectileHits[index].GetComponent<MoveTransform>();
                        if (moveTransform && m_holdableObject.m_player)
                        {
                            // Start force is scaled by both the player's and the attachment's
                            // bullet speed multipliers.
                            moveTransform.startForce *= m_holdableObject.m_player.stats.bulletSpeedMultiplier * bulletSpeedMultiplier;
                        }

                        // Batch IDs increase across the whole call; size covers all volleys: 2
                        // volleys, 1 barrel and 3 hits give IDs 0 to 5 with size 6.
                        projectileHits[index].bulletBatchID = batchIndex;
                        projectileHits[index].bulletBatchSize = shotCount * projectileHits.Length;
                        batchIndex++;

                        // Attachment visuals swap the bullet material, recolor the trail, mark it
                        // suppressed and parent an extra effect to the hit.
                        if (attachment)
                        {
                            PublicGameObject publicGameObject = projectileHits[index].GetComponent<PublicGameObject>();
                            GameObject bulletVisual = null;
                            if (publicGameObject)
                            {
                                bulletVisual = publicGameObject.publicGameObject;
                            }

                            if (bulletVisual)
                            {
                                if (attachment.bulletMaterial)
                                {
                                    MeshRenderer meshRenderer = bulletVisual.GetComponentInChildren<MeshRenderer>();

                                    if (meshRenderer)
                                    {
                                        meshRenderer.sharedMaterial = attachment.bulletMaterial;
                                    }
                                }

                                if (attachment.setColor)
                                {
                                    BulletTrail colorTrail = bulletVisual.GetComponentInChildren<BulletTrail>();

                                    if (colorTrail)
                                    {
                                        colorTrail.SetColor(attachment.trailGradient);
                                    }
                                }

                                if (attachment.suppressor)
                                {
                                    BulletTrail suppressedTrail = bulletVisual.GetComponentInChildren<BulletTrail>();
                                    if (suppressedTrail)
                                    {
                                        suppressedTrail.supressed = true;
                                    }
                                }
                            }

                            if (attachment.addedEffect)
                            {
                                newEffect = UnityEngine.Object.Instantiate(attachment.addedEffect, projectileHits[index].transform.position, projectileHits[index].transform.rotation);

                                newEffect.transform.parent = projectileHits[index].transform;
                            }
                        }

                        // Multiplies the damage stored on the new instance.
                        projectileHits[index].damage *= damageMultiplier;

                        projectileHits[index].healingMultiplier = healingMultiplier;

                        projectileHits[index].gunThatShotMe = transform;

                        // Ownership follows the holder's control, so only the controlling side
                        // treats its hits as authoritative.
                        projectileHits[index].SetOwnership(hasControl);

                        // A seated shooter's projectiles ignore the seat's root object.
                        if (player && player.m_sitting.isSeated)
                        {
                            projectileHits[index].AddIgnoredRoot(player.m_sitting.currentSeat.transform.root);
                        }

                        RaycastTrail raycastTrail = projectileHits[index].GetComponent<RaycastTrail>();
                        if (raycastTrail)
                        {
                            // All three trail types get the same fixed layer mask.
                            raycastTrail.mask = -2015477761;
                        }

                        BouncyRayCastTrail bouncyTrail = projectileHits[index].GetComponent<BouncyRayCastTrail>();
                        if (bouncyTrail)
                        {
                            bouncyTrail.mask = -2015477761;
                        }

                        RaycastAllTrail raycastAllTrail = projectileHits[index].GetComponent<RaycastAllTrail>();
                        if (raycastAllTrail)
                        {
                            raycastAllTrail.mask = -2015477761;
                        }

                        SpawnerHolder spawnerHolder = projectileHits[index].GetComponent<SpawnerHolder>();
                        // Shooter is null for Attack and burst continuations, so the spawner is
                        // left unchanged then.
                        if (spawnerHolder && shooter)
                        {
                            spawnerHolder.spawner = shooter;
                        }
                    }

                    // Update's burst continuation reuses this ADS state.
                    this.LastShotWasADS = ADS;

                    // look for randomizers
                    RandomizeRotation[] randomizers = projectileObject.GetComponentsInChildren<RandomizeRotation>();

                    // spread
                    float spread = 0f;
                    // Hip fire adds hipSpreadValue; aiming down sights adds none.
                    if (!ADS)
                    {
                        spread = hipSpreadValue;
                    }

                    if (isDualWeilding)
                    {
                        spread += dualWeildSpread;
                    }

                    // apply spread
                    for (int n = 0; n < randomizers.Length; n++)
                    {
                        // Example: extraSpread 1 and hip spread 2 give 3; with spreadAdd 0, both
                        // stat multipliers at 1 and firstShotMultiplier 0.5, each randomizer's
                        // spread grows by 1.5.
                        float spreadAmount = extraSpread + spread;
                        if (useSpreadCurve)
                        {
                            spreadAmount = spreadCurve.Evaluate(UnityEngine.Random.value) * spreadAmount;
                        }

                        // Only a gun held by a player adds spread; otherwise randomizers keep
                        // their prefab spread.
                        if (m_holdableObject.m_player)
                        {
                            randomizers[n].spread += (spreadAmount + m_holdableObject.m_player.stats.spreadAdd) * m_holdableObject.m_player.stats.spreadMultiplier * firstShotMultiplier * spreadMultiplier;
                        }
                    }
                }
            }
        }

        // SEND NETWORK
        if (player && player == Player.localPlayer)
        {
            // Hits are forwarded only when the holder is the local player, who owns them.
            player?.networkShootAction?.Invoke(hits.ToArray(), directionWrapper, currentBurstID);
        }

        // RECOIL
        if (recoil)
        {
            // Recoil uses the projectileMultiplier set by the last projectile spawned.
            recoil.AddRecoil(ADS);
        }

        // screenshake
        if (shake)
        {
            if (ADS)
            {
                // Aiming down sights halves the screen shake.
                shake.DoShake(0.5f);
            }
            else
            {
                shake.DoShake(1f);
            }
        }


        // SFX
        if (sfx)
        {
            if (!supressed)
            {
                // Sound plays at the first barrel only, even for multi-barrel guns.
                sfx.PlayShootSound(shootPositions[0].position);
            }
            else
            {
                sfx.PlaySupressedSound(shootPositions[0].position);
            }
        }

        // Restores a non-negative count after per-barrel decrements.
        bullets = Mathf.Clamp(bullets, 0, 100000);

        // repaint inventory ammo amount
        if (m_holdableObject && m_holdableObject.m_player)
        {
            m_holdableObject.m_player.m_inventory.SetWeaponAmmo(weaponSlot, bullets);
        }

        if (player == Player.localPlayer)
        {
            InventoryUI.RepaintInventory();
        }

        // NETWORK SYNC
        ProjectileSyncWatcher projectileSyncWatcher = null;
        // Uses the last projectile spawned in this call and a random negative index for locally
        // started syncs.
        if (networkSyncProjectile)
        {
            int syncIndex = UnityEngine.Random.Range(int.MinValue, 0);

            projectileSyncWatcher = projectileObject.GetComponent<ProjectileSyncWatcher>();
            if (projectileSyncWatcher != null)
            {
                if (directionWrapper != null)
                {
                    // int.MaxValue in the wrapper means no sync index, so initialisation is
                    // skipped.
                    if (directionWrapper.SyncIndex != int.MaxValue)
                    {
                        projectileSyncWatcher.Init(directionWrapper.SyncIndex, hasControl);
                    }
                }
                else if (hasControl)
                {
                    projectileSyncWatcher.LocalInit(syncIndex);
                }
                else
                {
                    Debug.LogError("Wants to remote Sync projectile but no directioWrapper?");
                }
            }
        }

        ShootWrapper shootWrapper = null;

        // Guns needing extra info send the first barrel's position and rotation; others send the
        // flag form with WeaponType.Melee.
        if (WeaponNeedsExtraInfo())
        {
            shootWrapper = new ShootWrapper(shootPositions[0].position, shootPositions[0].rotation, projectileSyncWatcher, currentBulletEffectType);
        }
        else
        {
            shootWrapper = new ShootWrapper(true, WeaponType.Melee, projectileSyncWatcher, currentBulletEffectType);
        }

        networkShootAction?.Invoke(shootWrapper);

        // Raises the next shot's spread, which Update eases back down.
        firstShotMultiplier = Mathf.Clamp(firstShotMultiplier + 0.5f, 0f, 1f);
    }

    /// <summary>
    /// True for synced projectiles and for the weapon-type names "rocket launcher" and "mgl".
    /// </summary>
    private bool WeaponNeedsExtraInfo()
    {
        if (networkSyncProjectile)
        {
            return true;
        }

        switch (m_WeaponType)
        {
            case "rocket launcher":
                return true;

            case "mgl":
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Cycles 2 to 1 to 0 and back to 2, skipping modes the gun lacks, and returns the new mode, or
    /// -1 when none is enabled.
    /// </summary>
    public int ChangeFireMode(bool changeByForce = true)
    {
        // test to see if its set right
        if (!hasSingleFire && !hasBurst && !hasFullAuto)
        {
            Debug.LogError("WHAT UP FAM. YOU THOUGH YOU WOULD GIVE YOUR GUN NO FIRE MODES. THINK AGAIN");
            return -1;
        }

        // jiggle gun when changing fire mode
        rig.AddForce(Vector3.up * 2f, ForceMode.VelocityChange);

        if (changeByForce)
        {
            currentFireMode--;
        }

        // Example with only single and full auto: from 2, decrementing to 1 hits the missing burst
        // and drops to 0.
        if (currentFireMode == 2 && !hasFullAuto)
        {
            currentFireMode--;
        }
        if (currentFireMode == 1 && !hasBurst)
        {
            currentFireMode--;
        }
        // Wrapping goes to 2 and re-runs the checks without decrementing, so 2 is kept if full
        // auto exists.
        if (currentFireMode == 0 && !hasSingleFire)
        {
            currentFireMode = 2;
            ChangeFireMode(false);
        }

        if (currentFireMode < 0)
        {
            currentFireMode = 2;
            ChangeFireMode(false);
        }

        return currentFireMode;
    }

    /// <summary>
    /// Each delay coroutine invokes its event once after the configured number of seconds.
    /// </summary>
    IEnumerator ShootEventdelay()
    {
        yield return new WaitForSeconds(ShootEventDelayNumber);
        shootEvent.Invoke();
    }
    IEnumerator OutOfBulletsEventdelay()
    {
        yield return new WaitForSeconds(OutOfBulletsEventDelayNumber);
        outOfBulletsEvent.Invoke();
    }
    IEnumerator ReloadEventdelay()
    {
        yield return new WaitForSeconds(ReloadEventDelayNumber);
        reloadEvent.Invoke();
    }

    // Functions for adding methods to be called
    public void AddReloadAction(Action action)
    {
        // Delegates combine, so registering the same action twice calls it twice.
        m_OnReloadAction += action;
    }

    public void AddShootAction(Action action)
    {
        this.m_OnShootAction += action;
    }

    public void AddBurstStartAction(Action action)
    {
        this.m_OnBurstStartAction += action;
    }

    public void AddOutOfBulletsAction(Action action)
    {
        this.m_OutOfBulletsAction += action;
    }

    public void AddDoneReloadingAction(Action action)
    {
        this.m_DoneReloadingAction += action;
    }

    /// <summary>
    /// Dropping the delegates releases references held by registered callbacks.
    /// </summary>
    private void OnDestroy()
    {
        m_DoneReloadingAction = null;
        m_OutOfBulletsAction = null;
        m_OnShootAction = null;
        m_OnBurstStartAction = null;
        m_OnReloadAction = null;
    }
}
