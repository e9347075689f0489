using UnityEngine;

/// <summary>
/// Base of the weapons: the slot it sits in and who holds it.
/// </summary>
public class TABGWeapon : MonoBehaviour
{
    public Pickup.EquipSlots weaponSlot;

    public bool isDualWeilding;

    /// <summary>
    /// The player holding this weapon, as its HoldableObject says.
    /// </summary>
    public Player player
    {
        get
        {
            return GetComponent<HoldableObject>().m_player;
        }
    }
}
