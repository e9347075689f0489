using UnityEngine;

/// <summary>
/// A bullet's trail: its colour and whether it is suppressed.
/// </summary>
public class BulletTrail : MonoBehaviour
{
    public Gradient color;

    public bool supressed;

    public void SetColor(Gradient gradient)
    {
        color = gradient;
    }
}
