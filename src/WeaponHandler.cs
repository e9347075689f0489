using UnityEngine;

/// <summary>
/// Handles the player's weapons; shows their reloads.
/// </summary>
public class WeaponHandler : MonoBehaviour
{
    public void OnReload(int bullets, int magSize)
    {
        Debug.Log("reloading " + bullets + "/" + magSize);
    }
}
