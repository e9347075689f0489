/*
 * Read-only shot record with two constructors. The first takes a position and rotation and sets
 * ContainsPositionData. The second carries a weapon type instead.
 */
using UnityEngine;

/// <summary>
/// A shot's data handed to the network: where it came from, or only the weapon type.
/// </summary>
public class ShootWrapper
{
    public readonly bool ContainsPositionData;

    public readonly Vector3 Position;

    public readonly Quaternion Rotation;

    public readonly bool UseWeaponType;

    public readonly WeaponType WeaponType;

    public readonly ProjectileSyncWatcher SyncWatcher;

    public readonly BulletEffectType BulletEffect;

    public ShootWrapper(Vector3 position, Quaternion rotation, ProjectileSyncWatcher syncWatcher, BulletEffectType bulletEffect)
    {
        ContainsPositionData = true;
        Position = position;
        Rotation = rotation;
        SyncWatcher = syncWatcher;
        BulletEffect = bulletEffect;
    }

    /// <summary>
    /// ContainsPositionData stays false here. Position stays zero and Rotation stays (0,0,0,0)
    /// rather than Quaternion.identity, so readers must check the flag first.
    /// </summary>
    public ShootWrapper(bool useWeaponType, WeaponType weaponType, ProjectileSyncWatcher syncWatcher, BulletEffectType bulletEffect)
    {
        UseWeaponType = useWeaponType;
        WeaponType = weaponType;
        SyncWatcher = syncWatcher;
        BulletEffect = bulletEffect;
    }
}
