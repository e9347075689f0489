using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is global: one test at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GunTests
{
    [Fact]
    public void Equip_ReloadsAnEmptyGunAtStartAndTheFirstShotWaitsForTheFireClock()
    {
        var scene = new Scene();
        scene.Wait(Scene.Frame);
        Assert.True(scene.gun.reloading);
        scene.Wait(0.25f);
        Assert.Equal(30, scene.gun.bullets);
        Assert.Equal(60, Rounds(scene));

        var loaded = new Scene();
        loaded.gun.bullets = 30;
        loaded.Wait(Scene.Frame);
        loaded.Fire();
        Assert.Equal(0, loaded.spawned);
        loaded.Wait(0.2f);
        loaded.Fire();
        Assert.Equal(1, loaded.spawned);
    }

    [Fact]
    public void Fire_SpendsARoundAndSpawnsAnOwnedProjectileAtTheBarrel()
    {
        Scene scene = Loaded();
        int shootEvents = 0;
        scene.gun.shootEvent.AddListener(() => shootEvents++);
        List<GameObject> shots = Shots(scene);

        string printed = Printed(scene.Fire);
        GameObject shot = shots[0];

        Vector3 barrel = scene.gun.GetComponentInChildren<ShootPosition>().transform.position;
        // The projectile spawns 0.05 short of the barrel point on z, compared to five decimal
        // places.
        Assert.Equal(barrel.z - 0.05f, shot.transform.position.z, 5);
        ProjectileHit hit = shot.GetComponent<ProjectileHit>();
        Assert.Equal(20f, hit.damage);
        Assert.True(hit.isOwner);
        Assert.Same(scene.gun.transform, hit.gunThatShotMe);
        Assert.Equal((0, 1), (hit.bulletBatchID, hit.bulletBatchSize));
        Assert.Equal(29, scene.gun.bullets);
        Assert.Equal(29, scene.player.m_inventory.GetWeaponAmmo(Pickup.EquipSlots.Weapon1));
        Assert.Equal(1, shootEvents);
        // A negative z velocity on the gun's rigidbody is the recoil from the shot.
        Assert.True(scene.gun.rig.velocity.z < 0f);
        Assert.Contains("sound: shot", printed);
    }

    [Fact]
    public void Fire_EmptiesTheMagazineOnceThenRefusesWithAnEmptyClick()
    {
        Scene scene = Loaded();
        int outOfBullets = 0;
        scene.gun.outOfBulletsEvent.AddListener(() => outOfBullets++);

        // Holding for 3.5 s spends all 30 rounds and raises the out-of-bullets event once without
        // a click; only a fresh pull on the empty gun plays the empty click and spawns nothing.
        string held = Printed(() => scene.Hold(3.5f));
        Assert.Equal(0, scene.gun.bullets);
        Assert.Equal(30, scene.spawned);
        Assert.Equal(1, outOfBullets);
        Assert.DoesNotContain("empty click", held);

        string pulled = Printed(scene.Fire);
        Assert.Equal(30, scene.spawned);
        Assert.Contains("sound: empty click", pulled);
    }

    [Fact]
    public void Spread_GrowsFromARestedFirstShotAndIsWiderFromTheHipThanAimed()
    {
        Scene scene = Loaded();
        // The first shot after rest has no spread, and one 0.1 s later has some. With the
        // first-shot rule turned off, a hip shot's spread is 2 and an aimed one's is 0.
        float rested = SpreadOfNextShot(scene);
        scene.Wait(0.1f);
        float quickSecond = SpreadOfNextShot(scene);
        Assert.Equal(0f, rested);
        Assert.InRange(quickSecond, 0.1f, 1.9f);

        scene.gun.ignoreFirstShotMultiplier = true;
        scene.Wait(0.2f);
        float hip = SpreadOfNextShot(scene);
        scene.Aim();
        scene.Wait(0.2f);
        Assert.Equal(2f, hip);
        Assert.Equal(0f, SpreadOfNextShot(scene));
    }

    [Fact]
    public void ChangeFireMode_RunsDownThroughTheModesTheGunHas()
    {
        Gun gun = Loaded().gun;
        // Tracing the removals: once burst is off, 1 no longer comes up; once single fire is off,
        // only 2 is left. So 0, 1 and 2 stand for single fire, burst and full auto. The count runs
        // down from the default 0 and wraps to 2, and -1 means no mode is left.
        Assert.Equal(new[] { 2, 1, 0, 2 }, new[] { gun.ChangeFireMode(), gun.ChangeFireMode(), gun.ChangeFireMode(), gun.ChangeFireMode() });
        gun.hasBurst = false;
        Assert.Equal(new[] { 0, 2 }, new[] { gun.ChangeFireMode(), gun.ChangeFireMode() });
        gun.hasSingleFire = false;
        Assert.Equal(2, gun.ChangeFireMode());
        gun.hasFullAuto = false;
        Assert.Equal(-1, gun.ChangeFireMode());
    }

    [Fact]
    public void HeldFire_ShootsAtTheRateOfFire()
    {
        Scene scene = Loaded();
        scene.Hold(1f);
        // Eleven shots fit one at once and one every 0.1 s after it, the gap the spread test also
        // fires at.
        Assert.Equal(11, scene.spawned);
    }

    [Fact]
    public void WindUp_RaisesTheRateShotByShotWithinItsBound()
    {
        Scene scene = Loaded();
        scene.gun.hasWindUp = true;
        scene.Hold(1f);
        // Wind-up gives 15 shots in the second instead of 11.
        Assert.Equal(15, scene.spawned);
    }

    [Fact]
    public void Burst_OnlyInBurstModeOnePullFiresTheWholeBurst()
    {
        Scene scene = Loaded();
        scene.Fire();
        scene.Wait(0.5f);
        Assert.Equal(1, scene.spawned);

        // From the default 0, two changes reach 1, burst. The pull spawns one shot at once and two
        // more within 0.5 s, so a burst is three rounds, and 30 less the four shots leaves 26.
        scene.gun.ChangeFireMode();
        scene.gun.ChangeFireMode();
        scene.Fire();
        Assert.Equal(2, scene.spawned);
        scene.Wait(0.5f);
        Assert.Equal(4, scene.spawned);
        Assert.Equal(26, scene.gun.bullets);
    }

    [Fact]
    public void Reload_TakesWhatTheMagazineLacksAfterHalfTheReloadTime()
    {
        Scene scene = Loaded();
        Gun gun = scene.gun;
        scene.Hold(0.4f);
        int left = gun.bullets;
        int spawned = scene.spawned;

        // The second call starts no second reload. For the first 0.2 s a pull neither spends nor
        // spawns, and by 0.25 s the magazine is full. The stock then loses only what the magazine
        // lacked: 60 - (30 - left).
        gun.ReloadGun();
        gun.ReloadGun();
        scene.Wait(0.2f);
        scene.Fire();
        Assert.Equal((left, spawned), (gun.bullets, scene.spawned));
        scene.Wait(0.05f);
        Assert.Equal(30, gun.bullets);
        Assert.Equal(60 - (30 - left), Rounds(scene));

        // A full magazine starts no reload and plays no reload sound.
        string printed = Printed(() => gun.ReloadGun());
        Assert.False(gun.reloading);
        Assert.DoesNotContain("sound: reload", printed);

        // With reloadSpeedMultiplier 2, the magazine is full within 0.15 s, before the 0.2 s at
        // which a normal reload still had not loaded.
        scene.player.stats.reloadSpeedMultiplier = 2f;
        scene.Fire();
        gun.ReloadGun();
        scene.Wait(0.15f);
        Assert.Equal(30, gun.bullets);
    }

    [Fact]
    public void AmmoByHand_LoadsNoMoreThanGivenAndReturnsTheSlotsRounds()
    {
        Scene scene = Loaded();
        Gun gun = scene.gun;
        Inventory inventory = scene.player.m_inventory;
        scene.Hold(0.4f);
        int left = gun.bullets;

        // A count of 0 starts nothing. A count of 3 loads exactly three rounds, and the stock
        // drops from 60 to 57.
        gun.ReloadGun(0);
        Assert.False(gun.reloading);
        gun.ReloadGun(3);
        scene.Wait(0.3f);
        Assert.Equal(left + 3, gun.bullets);
        Assert.Equal(57, inventory.HowManyExistsInInventoryOfType(gun.AmmoItemIndex));

        gun.AddBulletToCurrentMag();
        Assert.Equal(left + 4, gun.bullets);
        gun.ReturnBulletsInMag(Pickup.EquipSlots.Weapon1, inventory);
        Assert.Equal(0, gun.bullets);
        // The final stock, 57 + left + 3, equals 60 + left, while the slot's recorded ammo goes to
        // 0.
        Assert.Equal(57 + left + 3, Rounds(scene));
        Assert.Equal(0, inventory.GetWeaponAmmo(Pickup.EquipSlots.Weapon1));
    }

    [Fact]
    public void Attachment_TakesTheBarrelAndStatsShowsTheRailingAndStylesTheBullets()
    {
        // The railing starts inactive, and the visual child is given to the projectile prefab
        // through PublicGameObject, so each shot should carry its own cloned visual.
        Scene scene = Loaded();
        AttachmentStats stats = scene.suppressor.GetComponent<AttachmentStats>();
        stats.spreadMultiplier = 0.5f;
        stats.fireRateMultiplier = 2f;
        stats.bulletSpeedMultiplier = 2f;
        stats.recoilMultiplier = 0.5f;
        stats.bulletMaterial = new Material();
        stats.setColor = true;
        stats.trailGradient = new Gradient();
        scene.suppressor.AddComponent<ScopeADS>();
        GameObject railing = new GameObject("railing");
        railing.SetActive(false);
        railing.AddComponent<Railing>();
        railing.transform.parent = scene.gun.transform;
        GameObject visual = new GameObject("bullet visual");
        visual.AddComponent<MeshRenderer>();
        visual.AddComponent<BulletTrail>();
        visual.transform.parent = scene.gun.projectile.transform;
        scene.gun.projectile.AddComponent<PublicGameObject>().publicGameObject = visual;
        scene.gun.ignoreFirstShotMultiplier = true;

        scene.Attach();
        scene.Wait(0.1f);
        List<GameObject> shots = Shots(scene);
        string printed = Printed(scene.Fire);
        GameObject shot = shots[0];

        Vector3 muzzle = scene.suppressor.GetComponentInChildren<AttachmentShootPosition>().transform.position;
        Assert.Equal(muzzle.z - 0.05f, shot.transform.position.z, 5);
        Assert.Equal(muzzle.z, scene.gun.GetComponentInChildren<ShootPosition>().GetComponentInChildren<ParticleSystem>().transform.position.z, 5);
        // Spread 1 is half the hip spread of 2 from the spread test, which matches
        // spreadMultiplier 0.5. Recoil is -0.5 on z, and the particle system under the barrel sits
        // at the suppressor's muzzle.
        Assert.Equal(16f, shot.GetComponent<ProjectileHit>().damage, 4);
        Assert.Equal(1f, shot.GetComponent<RandomizeRotation>().spread);
        Assert.Equal(200f, shot.GetComponent<MoveTransform>().startForce.z);
        Assert.Equal(-0.5f, scene.gun.rig.velocity.z);
        Assert.Contains("sound: suppressed shot", printed);
        Assert.True(railing.activeSelf);
        GameObject shotVisual = shot.GetComponent<PublicGameObject>().publicGameObject;
        Assert.NotSame(visual, shotVisual);
        Assert.Same(stats.bulletMaterial, shotVisual.GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Same(stats.trailGradient, shotVisual.GetComponent<BulletTrail>().color);
        Assert.True(shotVisual.GetComponent<BulletTrail>().supressed);

        scene.Hold(1f);
        // One earlier shot plus 20 in the held second: at the doubled fire rate the gap is 0.05 s.
        Assert.Equal(21, scene.spawned);
    }

    [Fact]
    public void Network_TheLocalPlayersHitsAreForwardedAndARemoteGunFiresTheReceivedShot()
    {
        Scene scene = Loaded();
        ShootWrapper sent = null;
        ProjectileHit[] localHits = null;
        scene.player.networkShootAction = (hits, received, burstID) => localHits = hits;
        List<GameObject> shots = Shots(scene);
        // The local player's network action receives the hits of the spawned projectile. The sent
        // wrapper carries no position data but does carry a weapon type, melee.
        scene.gun.Shoot(scene.player.transform, false, wrapper => sent = wrapper, false, null, false, true);
        Assert.Same(shots[0], localHits[0].gameObject);
        Assert.Equal((false, true, WeaponType.Melee), (sent.ContainsPositionData, sent.UseWeaponType, sent.WeaponType));

        LootDatabase.Instance.GetDataEntry(1).prefab.name = "MGL";
        Player remote = Scene.BuildPlayer(false, 7);
        GameObject body = new GameObject("remote gun");
        body.SetActive(false);
        Gun gun = Scene.BuildGun(body, remote);
        gun.networkSyncProjectile = true;
        gun.projectile.AddComponent<ProjectileSyncWatcher>();
        bool remoteForwarded = false;
        remote.networkShootAction = (hits, received, burstID) => remoteForwarded = true;
        GameObject shot = null;
        gun.SpawnProjectileAction += spawned => shot = spawned;
        scene.Wait(0.2f);
        // Built on an inactive body, the remote player's gun has no rounds and is reloading 0.2 s
        // later, yet it still fires the received shot below.
        Assert.Equal((0, true), (gun.bullets, gun.reloading));

        var shotFrom = new ShootDirectionWrapper { ContainsPositionData = true, Position = new Vector3(5f, 0f, 0f), Direction = Quaternion.identity, SyncIndex = 42 };
        // The received shot is fired from x 5 with sync index 42. It forwards no hits, and the
        // projectile is not owned here and carries owner 7. Its watcher keeps index 42 and is not
        // driven here, and the sent wrapper carries position data and that watcher.
        gun.Shoot(remote.transform, false, wrapper => sent = wrapper, false, shotFrom, false, true);

        Assert.False(remoteForwarded);
        Assert.Equal(5f, shot.transform.position.x);
        Assert.False(shot.GetComponent<ProjectileHit>().isOwner);
        Assert.Equal(7, shot.GetComponent<NetworkOwner>().ownerIndex);
        ProjectileSyncWatcher watcher = shot.GetComponent<ProjectileSyncWatcher>();
        Assert.Equal((42, false), (watcher.syncIndex, watcher.drivenHere));
        Assert.True(sent.ContainsPositionData);
        Assert.Same(watcher, sent.SyncWatcher);

        gun.networkSyncProjectile = false;
        scene.Wait(0.2f);
        // Even with projectile sync off and an empty received wrapper, the sent wrapper has
        // position data.
        gun.Shoot(remote.transform, false, wrapper => sent = wrapper, false, new ShootDirectionWrapper(), false, true);
        Assert.True(sent.ContainsPositionData);
    }

    [Fact]
    public void Standalone_FiresWhileSpaceIsHeldEvenWhileReloading()
    {
        Scene scene = Loaded();
        // A gun whose body has a GenericInputHandler fires on its own input. It spawns nothing for
        // 0.5 s with no key held, keeps firing while Space is held even after a reload starts, and
        // stops once Space is released.
        GameObject body = new GameObject("turret");
        body.SetActive(false);
        body.AddComponent<GenericInputHandler>();
        Gun turret = Scene.BuildGun(body, scene.player);
        int shots = 0;
        turret.SpawnProjectileAction += projectile => shots++;
        scene.Wait(0.5f);
        Assert.Equal(0, shots);

        Input.SetKey(KeyCode.Space, true);
        scene.Wait(0.2f);
        turret.ReloadGun();
        int before = shots;
        scene.Wait(0.1f);
        Assert.True(turret.reloading);
        Assert.True(shots > before);

        Input.SetKey(KeyCode.Space, false);
        before = shots;
        scene.Wait(0.2f);
        Assert.Equal(before, shots);
    }

    [Fact]
    public void Hooks_AreCalledAtTheirPointsUntilTheGunIsDestroyed()
    {
        Scene scene = Loaded();
        Gun gun = scene.gun;
        int reloads = 0, shots = 0, burstStarts = 0, outOfBullets = 0, doneReloading = 0;
        gun.AddReloadAction(() => reloads++);
        gun.AddShootAction(() => shots++);
        gun.AddBurstStartAction(() => burstStarts++);
        gun.AddOutOfBulletsAction(() => outOfBullets++);
        gun.AddDoneReloadingAction(() => doneReloading++);

        // Tracing the counts: the first pull is shot 1, and the pull with one round is shot 2,
        // which empties the gun and raises out-of-bullets. The reload hook runs when the reload is
        // called, and the done hook runs within 0.3 s. Burst mode then adds shots 3 to 5 with one
        // burst start.
        scene.Fire();
        gun.bullets = 1;
        scene.Wait(0.2f);
        scene.Fire();
        gun.ReloadGun();
        Assert.Equal((1, 0), (reloads, doneReloading));
        scene.Wait(0.3f);
        gun.ChangeFireMode();
        gun.ChangeFireMode();
        scene.Fire();
        scene.Wait(0.5f);
        Assert.Equal((1, 5, 1, 1, 1), (reloads, shots, burstStarts, outOfBullets, doneReloading));

        // A pull 0.4 s into a 0.5 s hold-off fires nothing, while one at 0.6 s fires shot 6.
        gun.DontShootFor(0.5f);
        scene.Wait(0.4f);
        scene.Fire();
        Assert.Equal(5, shots);
        scene.Wait(0.2f);
        scene.Fire();
        Assert.Equal(6, shots);

        UnityEngine.Object.Destroy(gun.gameObject);
        // The counter is forced to 1 so the call is not held back by the clock; the shot hook must
        // still stay silent once the gun is destroyed.
        gun.counter = 1f;
        gun.Shoot(null, false);
        Assert.Equal(6, shots);
    }

    /// <summary>
    /// A fresh scene whose gun has loaded itself and whose fire clock is ready.
    /// </summary>
    private static Scene Loaded()
    {
        var scene = new Scene();
        // Half a second covers the start-up reload, which the first test shows done within 0.25 s,
        // and the fire clock's wait.
        scene.Wait(0.5f);
        return scene;
    }

    private static int Rounds(Scene scene)
    {
        // Ammo type 0 is the type whose stock the reload tests see drop as this gun's magazine
        // fills.
        return scene.player.m_inventory.HowManyExistsInInventoryOfType(0);
    }

    /// <summary>
    /// The projectiles that the scene's gun spawns from now on.
    /// </summary>
    private static List<GameObject> Shots(Scene scene)
    {
        var shots = new List<GameObject>();
        // The hook is never removed, so each call adds another listener for the rest of the scene.
        scene.gun.SpawnProjectileAction += shots.Add;
        return shots;
    }

    private static float SpreadOfNextShot(Scene scene)
    {
        List<GameObject> shots = Shots(scene);
        scene.Fire();
        // The pull must spawn a projectile, or indexing the empty list throws.
        return shots[0].GetComponent<RandomizeRotation>().spread;
    }

    private static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        // Only Console.Out is captured; LogError writes to Console.Error and does not show up
        // here.
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            // The old writer is restored even when the action throws, so a failing assertion does
            // not leave later tests writing into this StringWriter.
            Console.SetOut(console);
        }

        return printed.ToString();
    }
}
