using UnityEngine;

/// <summary>
/// A shot received from the network. SyncIndex int.MaxValue means it carries no sync index.
/// </summary>
public class ShootDirectionWrapper
{
    public bool ContainsPositionData;

    public Vector3 Position;

    public Quaternion Direction;

    public int SyncIndex = int.MaxValue;
}
