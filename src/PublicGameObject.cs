using UnityEngine;

/// <summary>
/// Points at a projectile's visual.
/// </summary>
public class PublicGameObject : MonoBehaviour
{
    public GameObject publicGameObject;
}
