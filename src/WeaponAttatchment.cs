using UnityEngine;

/// <summary>
/// Marks the root of an attachment.
/// </summary>
public class WeaponAttatchment : MonoBehaviour
{
}
