using UnityEngine;

/// <summary>
/// Who spawned this object.
/// </summary>
public class SpawnerHolder : MonoBehaviour
{
    public Transform spawner;
}
