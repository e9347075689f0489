using UnityEngine;

/// <summary>
/// The player's own sounds.
/// </summary>
public class Player2dSFX : MonoBehaviour
{
    public AudioClip reloadDone;

    public void PlayReloadDone(Vector3 position)
    {
        AudioSource.PlayClipAtPoint(reloadDone, position);
    }
}
