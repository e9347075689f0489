using UnityEngine;

/// <summary>
/// The player's health.
/// </summary>
public class PlayerDeath : MonoBehaviour
{
    public float health = 100f;
}
