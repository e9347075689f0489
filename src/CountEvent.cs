using UnityEngine;

/// <summary>
/// Marks a projectile part that is switched on when it is fired.
/// </summary>
public class CountEvent : MonoBehaviour
{
}
