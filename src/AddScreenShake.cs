using UnityEngine;

/// <summary>
/// Shakes the view: the main camera jumps by the shake times this strength and is back the next
/// frame.
/// </summary>
public class AddScreenShake : MonoBehaviour
{
    public float strength = 0.05f;

    private Vector3 offset;

    public void DoShake(float amount)
    {
        Transform view = Camera.main.transform;
        view.position -= offset;
        offset = UnityEngine.Random.insideUnitSphere * (amount * strength);
        view.position += offset;
    }

    private void Update()
    {
        Transform view = Camera.main.transform;
        view.position -= offset;
        offset = Vector3.zero;
    }
}
