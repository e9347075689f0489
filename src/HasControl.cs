using UnityEngine;

/// <summary>
/// Whether this client controls the player.
/// </summary>
public class HasControl : MonoBehaviour
{
    public bool hasControl;
}
