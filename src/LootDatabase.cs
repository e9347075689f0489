using UnityEngine;

/// <summary>
/// The game's items by item index.
/// </summary>
public class LootDatabase : MonoBehaviour
{
    public static LootDatabase Instance;

    public LootDatabaseEntry[] entries;

    private void Awake()
    {
        Instance = this;
    }

    public LootDatabaseEntry GetDataEntry(int index)
    {
        return entries[index];
    }
}
