using UnityEngine;

/// <summary>
/// Keeps a synced projectile's index and whether this client drives it.
/// </summary>
public class ProjectileSyncWatcher : MonoBehaviour
{
    public int syncIndex;

    public bool drivenHere;

    public void Init(int index, bool hasControl)
    {
        syncIndex = index;
        drivenHere = hasControl;
    }

    public void LocalInit(int index)
    {
        Init(index, true);
    }
}
