using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Custom event argument which includes the index of the player who
    /// is responsible for the event.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Set only in the constructor, with no setter, so every handler of an event sees the same
        /// player.
        /// </summary>
        PlayerIndex playerIndex;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Gets the index of the player who is responsible for this event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
