using UnityEngine;

/// <summary>
/// A barrel on an attachment.
/// </summary>
public class AttachmentShootPosition : MonoBehaviour
{
    public bool removeMuzzle;
}
