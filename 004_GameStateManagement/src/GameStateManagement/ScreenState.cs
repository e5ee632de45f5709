using System;

namespace GameStateManagement
{
    /// <summary>
    /// Enum defining the current state of a screen
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Declaration order fixes the underlying values at 0 to 3, so reordering changes them.
        /// </summary>
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
