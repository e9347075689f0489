using UnityEngine;

/// <summary>
/// Marks a barrel of a gun: where its shots come from.
/// </summary>
public class ShootPosition : MonoBehaviour
{
}
