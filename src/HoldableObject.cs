using UnityEngine;

/// <summary>
/// An object a player can hold, and who holds it.
/// </summary>
public class HoldableObject : MonoBehaviour
{
    public Player m_player;

    public bool isHeld;
}
