using System;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// The engine's and the player's part: builds the scene from the game's classes, as a scene file
/// would, runs its frames at 60 a second and makes the calls that the game makes on the player's
/// input.
/// </summary>
public class Scene
{
    public const float Frame = 1f / 60f;

    public readonly Player player;

    public readonly Gun gun;

    public readonly GameObject suppressor;

    public int spawned;

    public bool aiming;

    /// <summary>
    /// A fresh scene: the loot database (item 0 the ammo, item 1 the gun), the local player with
    /// 90 rounds, its gun in slot Weapon1 and a suppressor lying ready to fit.
    /// </summary>
    public Scene()
    {
        Engine.NewScene();
        new GameObject("camera").AddComponent<Camera>();

        GameObject ammo = new GameObject("Ammo");
        ammo.AddComponent<Pickup>().m_itemIndex = 0;
        GameObject rifle = new GameObject("Rifle");
        rifle.SetActive(false);
        LootDatabase loot = new GameObject("loot database").AddComponent<LootDatabase>();
        loot.entries = new[] { new LootDatabaseEntry { prefab = ammo }, new LootDatabaseEntry { prefab = rifle } };

        player = BuildPlayer(true, 1);
        gun = BuildGun(rifle, player);
        gun.SpawnProjectileAction += projectile => spawned++;

        suppressor = new GameObject("suppressor");
        suppressor.AddComponent<WeaponAttatchment>();
        AttachmentStats stats = suppressor.AddComponent<AttachmentStats>();
        stats.suppressor = true;
        stats.damageMultiplier = 0.8f;
        Child(suppressor, "suppressor barrel", new Vector3(0f, 0f, 0.3f)).AddComponent<AttachmentShootPosition>();
    }

    /// <summary>
    /// A player with 90 rounds of ammo and all its parts.
    /// </summary>
    public static Player BuildPlayer(bool hasControl, byte networkIndex)
    {
        GameObject body = new GameObject("player");
        body.SetActive(false);
        body.AddComponent<Inventory>().AddItem(0, 90);
        body.AddComponent<PlayerStats>();
        body.AddComponent<HasControl>().hasControl = hasControl;
        body.AddComponent<PlayerDeath>();
        body.AddComponent<WeaponHandler>();
        body.AddComponent<Player2dSFX>().reloadDone = Blank("reload done");
        body.AddComponent<InputHandler>();
        body.AddComponent<Sitting>();
        body.AddComponent<NetworkPlayer>().Index = networkIndex;
        Player built = body.AddComponent<Player>();
        body.SetActive(true);
        return built;
    }

    /// <summary>
    /// Makes the inactive object a gun of item 1 that the holder holds in slot Weapon1: one barrel
    /// with its muzzle flash, a shell particle, a magazine of 30, bursts of 3 and all three fire
    /// modes. It wakes empty; its Start loads it from the holder's inventory.
    /// </summary>
    public static Gun BuildGun(GameObject body, Player holder)
    {
        GameObject barrel = Child(body, "barrel", new Vector3(0f, 0f, 0.5f));
        barrel.AddComponent<ShootPosition>();
        Child(barrel, "muzzle flash", Vector3.zero).AddComponent<ParticleSystem>();
        GameObject shell = Child(body, "shell", new Vector3(0f, 0.1f, 0f));
        shell.AddComponent<ShellParticle>();
        shell.AddComponent<ParticleSystem>();

        GameObject bullet = new GameObject("bullet");
        bullet.AddComponent<ProjectileHit>().damage = 20f;
        bullet.AddComponent<MoveTransform>().startForce = Vector3.forward * 100f;
        bullet.AddComponent<RandomizeRotation>();

        body.AddComponent<Rigidbody>();
        body.AddComponent<Recoil>();
        body.AddComponent<AddScreenShake>();
        GunSFX sfx = body.AddComponent<GunSFX>();
        sfx.shootClip = Blank("shot");
        sfx.supressedClip = Blank("suppressed shot");
        sfx.reloadClip = Blank("reload");
        sfx.emptyClip = Blank("empty click");
        body.AddComponent<Pickup>().m_itemIndex = 1;
        HoldableObject holdable = body.AddComponent<HoldableObject>();
        holdable.m_player = holder;
        holdable.isHeld = true;
        Gun built = body.AddComponent<Gun>();
        built.projectile = bullet;
        built.m_ammoType = LootDatabase.Instance.GetDataEntry(0).prefab;
        built.burst = 3;
        built.rateOfBurst = 0.05f;
        built.weaponSlot = Pickup.EquipSlots.Weapon1;
        body.SetActive(true);
        return built;
    }

    /// <summary>
    /// Frames of game time pass.
    /// </summary>
    public void Wait(float seconds)
    {
        for (int frame = 0; frame < Frames(seconds); frame++)
        {
            Engine.RunFrame(Frame);
        }
    }

    /// <summary>
    /// One pull of the trigger: the first shot.
    /// </summary>
    public void Fire()
    {
        Hold(0f);
    }

    /// <summary>
    /// The trigger held down: the first shot, then a shot every frame until it is let go.
    /// </summary>
    public void Hold(float seconds)
    {
        Input.SetKey(KeyCode.Mouse0, true);
        gun.Shoot(player.transform, aiming, null, false, null, false, true);
        for (int frame = 0; frame < Frames(seconds); frame++)
        {
            Engine.RunFrame(Frame);
            gun.Shoot(player.transform, aiming);
        }

        Input.SetKey(KeyCode.Mouse0, false);
    }

    /// <summary>
    /// Aims down the sights, or stops aiming.
    /// </summary>
    public void Aim()
    {
        aiming = !aiming;
        (aiming ? gun.startADSEvent : gun.stopADSEvent).Invoke();
    }

    /// <summary>
    /// Fits the suppressor on the barrel.
    /// </summary>
    public void Attach()
    {
        suppressor.transform.parent = gun.transform;
        suppressor.transform.position = gun.GetComponentInChildren<ShootPosition>().transform.position;
        gun.LookForAttachments();
    }

    public string Status()
    {
        int rounds = player.m_inventory.HowManyExistsInInventoryOfType(gun.AmmoItemIndex);
        return "mode " + gun.currentFireMode + ", mag " + gun.bullets + "/" + gun.bulletsInMag + ", inventory " + rounds
            + ", spawned " + spawned + ", reloading " + (gun.reloading ? "yes" : "no");
    }

    private static int Frames(float seconds)
    {
        return (int)Math.Round(seconds / Frame);
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    private static AudioClip Blank(string name)
    {
        return new AudioClip { name = name };
    }
}
