using UnityEngine;

/// <summary>
/// Marks the rail that a scope sits on.
/// </summary>
public class Railing : MonoBehaviour
{
}
