using UnityEngine;

/// <summary>
/// An item of the loot database.
/// </summary>
public class LootDatabaseEntry
{
    public GameObject prefab;
}
