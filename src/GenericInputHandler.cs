using UnityEngine;

/// <summary>
/// Input for an object that no player holds.
/// </summary>
public class GenericInputHandler : MonoBehaviour
{
    public bool space
    {
        get
        {
            return Input.GetKey(KeyCode.Space);
        }
    }
}
