using UnityEngine;

/// <summary>
/// A seat a player can sit on.
/// </summary>
public class Seat : MonoBehaviour
{
}
