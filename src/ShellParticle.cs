using UnityEngine;

/// <summary>
/// Marks the particle system that throws the shells.
/// </summary>
public class ShellParticle : MonoBehaviour
{
}
