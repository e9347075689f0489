using UnityEngine;

namespace TABGInput
{
    /// <summary>
    /// One input action, bound to a key.
    /// </summary>
    public class PlayerAction
    {
        private readonly KeyCode key;

        public PlayerAction(KeyCode key)
        {
            this.key = key;
        }

        public bool WasPressed
        {
            get
            {
                return Input.GetKeyDown(key);
            }
        }
    }
}
