using UnityEngine;

namespace TABGInput
{
    /// <summary>
    /// The player's input actions.
    /// </summary>
    public class PlayerActions
    {
        public static readonly PlayerActions Instance = new PlayerActions();

        public readonly PlayerAction Fire = new PlayerAction(KeyCode.Mouse0);
    }
}
