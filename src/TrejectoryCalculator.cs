using UnityEngine;

/// <summary>
/// Marks a projectile's trajectory part, switched on when it is fired.
/// </summary>
public class TrejectoryCalculator : MonoBehaviour
{
}
