using UnityEngine;

/// <summary>
/// Kicks the gun's Rigidbody back along its barrel on a shot, half as much when aiming.
/// </summary>
public class Recoil : MonoBehaviour
{
    public float force = 1f;

    public float hiddenMultiplier = 1f;

    public float projectileMultiplier = 1f;

    public void AddRecoil(bool ADS)
    {
        float kick = force * hiddenMultiplier * projectileMultiplier;
        if (ADS)
        {
            kick *= 0.5f;
        }

        GetComponent<Rigidbody>().AddForce(transform.forward * -kick, ForceMode.VelocityChange);
    }
}
