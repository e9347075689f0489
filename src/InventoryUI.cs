/*
 * Keeps the drag and in-use state in static fields. RepaintInventory logs one line that lists the
 * local player's item counts by loot-database prefab name, then the ammo loaded in each weapon
 * slot.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inventory panel: shows the local player's inventory as text, and the stack being dragged.
/// </summary>
public static class InventoryUI
{
    public static bool IsDragging;

    public static int DraggingAmount;

    /// <summary>
    /// -1 means nothing is being dragged, and IsDraggingObject returns the value unchanged.
    /// </summary>
    public static int DraggedItem = -1;

    /// <summary>
    /// -1 means no item is in use. Otherwise the entry whose index matches gets " (in use)", as in
    /// "Ammo x90 (in use)".
    /// </summary>
    private static int usingItem = -1;

    public static int IsDraggingObject()
    {
        return DraggedItem;
    }

    public static void StartUsingItem(int item)
    {
        usingItem = item;
    }

    public static void StopUsingItem()
    {
        usingItem = -1;
    }

    public static void RepaintInventory()
    {
        // Needs Player.localPlayer to be set, and LootDatabase entries that cover every item index
        // in the inventory. If either is missing, the method throws.
        Inventory inventory = Player.localPlayer.m_inventory;
        List<string> lines = new List<string>();
        foreach (KeyValuePair<int, int> item in inventory.items)
        {
            string inUse = item.Key == usingItem ? " (in use)" : "";
            lines.Add(LootDatabase.Instance.GetDataEntry(item.Key).prefab.name + " x" + item.Value + inUse);
        }

        foreach (KeyValuePair<Pickup.EquipSlots, int> slot in inventory.weaponAmmo)
        {
            lines.Add(slot.Key + ": " + slot.Value + " loaded");
        }

        Debug.Log("inventory: " + string.Join(", ", lines));
    }
}
