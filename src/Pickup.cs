using UnityEngine;

/// <summary>
/// An item that can be picked up.
/// </summary>
public class Pickup : MonoBehaviour
{
    public enum EquipSlots
    {
        None,
        Weapon1,
        Weapon2,
        Weapon3,
    }

    public int m_itemIndex;

    public bool shouldNotBeCulled;
}
