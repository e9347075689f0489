using UnityEngine;

/// <summary>
/// Which network player owns this object.
/// </summary>
public class NetworkOwner : MonoBehaviour
{
    public byte ownerIndex;

    public Transform owner;

    public void Init(byte index, Transform ownerTransform)
    {
        ownerIndex = index;
        owner = ownerTransform;
    }
}
