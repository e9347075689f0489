using UnityEngine;

/// <summary>
/// A projectile's spread.
/// </summary>
public class RandomizeRotation : MonoBehaviour
{
    public float spread;
}
