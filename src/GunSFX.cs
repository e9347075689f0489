/*
 * Plays each of the gun's four clips as a one-shot sound. The normal and suppressed shot sounds
 * play at a position the caller passes in, and the reload and empty sounds play at the gun's own
 * position.
 */
using UnityEngine;

/// <summary>
/// The gun's sounds.
/// </summary>
public class GunSFX : MonoBehaviour
{
    public AudioClip shootClip;

    public AudioClip supressedClip;

    public AudioClip reloadClip;

    public AudioClip emptyClip;

    public void PlayShootSound(Vector3 position)
    {
        AudioSource.PlayClipAtPoint(shootClip, position);
    }

    public void PlaySupressedSound(Vector3 position)
    {
        AudioSource.PlayClipAtPoint(supressedClip, position);
    }

    public void PlayReloadSound()
    {
        AudioSource.PlayClipAtPoint(reloadClip, transform.position);
    }

    public void PlayEmptySound()
    {
        AudioSource.PlayClipAtPoint(emptyClip, transform.position);
    }
}
