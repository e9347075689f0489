using UnityEngine;

/// <summary>
/// Marks a scope.
/// </summary>
public class ScopeADS : MonoBehaviour
{
}
