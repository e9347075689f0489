using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hit of a projectile: its damage, whether this client owns it, and the roots it must not hit.
/// </summary>
public class ProjectileHit : MonoBehaviour
{
    public float damage;

    public float healingMultiplier;

    public int bulletBatchID;

    public int bulletBatchSize;

    public Transform gunThatShotMe;

    public bool isOwner;

    private readonly List<Transform> ignoredRoots = new List<Transform>();

    public void SetOwnership(bool owner)
    {
        isOwner = owner;
    }

    public void AddIgnoredRoot(Transform root)
    {
        ignoredRoots.Add(root);
    }
}
