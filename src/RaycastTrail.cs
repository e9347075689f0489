using UnityEngine;

/// <summary>
/// A projectile trail and the layers its rays hit.
/// </summary>
public class RaycastTrail : MonoBehaviour
{
    public int mask;
}
