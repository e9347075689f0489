using UnityEngine;

/// <summary>
/// Whether the player sits, and on which seat.
/// </summary>
public class Sitting : MonoBehaviour
{
    public bool isSeated;

    public Seat currentSeat;
}
