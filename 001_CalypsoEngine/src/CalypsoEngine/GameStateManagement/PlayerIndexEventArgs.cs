using System;
using Microsoft.Xna.Framework;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// Event arguments carrying the index of the player who raised the event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        /// <summary>
        /// The index is set only here and exposed read-only.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get
            {
                return playerIndex;
            }
        }
    }
}
