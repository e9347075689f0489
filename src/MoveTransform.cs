using UnityEngine;

/// <summary>
/// A projectile's start velocity.
/// </summary>
public class MoveTransform : MonoBehaviour
{
    public Vector3 startForce;
}
