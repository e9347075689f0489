using System;
using UnityEngine;

/// <summary>
/// The game mode's hook for each gun that is spawned.
/// </summary>
public class GM_SpawnWeaponAction : MonoBehaviour
{
    public static GM_SpawnWeaponAction instance;

    public Action<GameObject> spawnGunAction;

    private void Awake()
    {
        instance = this;
    }
}
