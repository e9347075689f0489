using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// The player's index on the network.
    /// </summary>
    public class NetworkPlayer : MonoBehaviour
    {
        public byte Index;
    }
}
