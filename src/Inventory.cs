using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's items, counted by item index, and the ammo loaded in each weapon slot.
/// </summary>
public class Inventory : MonoBehaviour
{
    public Dictionary<int, int> items = new Dictionary<int, int>();

    public Dictionary<Pickup.EquipSlots, int> weaponAmmo = new Dictionary<Pickup.EquipSlots, int>();

    public int HowManyExistsInInventoryOfType(int item)
    {
        items.TryGetValue(item, out int count);
        return count;
    }

    public void AddItem(int item, int amount)
    {
        items[item] = HowManyExistsInInventoryOfType(item) + amount;
    }

    /// <summary>
    /// Takes up to amount of the item and returns how many it took. Gun takes from the bag, slot
    /// None.
    /// </summary>
    public int RemoveItem(int item, int amount, Pickup.EquipSlots slot)
    {
        int removed = Mathf.Clamp(amount, 0, HowManyExistsInInventoryOfType(item));
        items[item] = HowManyExistsInInventoryOfType(item) - removed;
        return removed;
    }

    public void SetWeaponAmmo(Pickup.EquipSlots slot, int ammo)
    {
        weaponAmmo[slot] = ammo;
    }

    public int GetWeaponAmmo(Pickup.EquipSlots slot)
    {
        weaponAmmo.TryGetValue(slot, out int ammo);
        return ammo;
    }
}
