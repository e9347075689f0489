using UnityEngine;

/// <summary>
/// The player's modifiers to its weapons.
/// </summary>
public class PlayerStats : MonoBehaviour
{
    public float magSizeMultiplier = 1f;

    public float reloadSpeedMultiplier = 1f;

    public float bulletSpeedMultiplier = 1f;

    public float spreadAdd;

    public float spreadMultiplier = 1f;

    // How much faster the fire clock runs for each point of missing health.
    public float rateOfFirePerMissingHealth;

    public float GetRateOfFire(float missingHealth)
    {
        return 1f + missingHealth * rateOfFirePerMissingHealth;
    }
}
