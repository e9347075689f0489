using UnityEngine;

/// <summary>
/// The player's input state.
/// </summary>
public class InputHandler : MonoBehaviour
{
    public bool IsGMode;
}
