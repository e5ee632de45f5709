using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace CalypsoHelper
{
    /// <summary>
    /// Class for timing events.
    /// </summary>
    public class Timer
    {

        /// <summary>
        /// Current game time - this is what makes Timer class much more efficient than a stopwatch.
        /// </summary>
        private static TimeSpan currentTime;

        /// <summary>
        /// The start time for this timer.
        /// </summary>
        private TimeSpan startTime;

        /// <summary>
        /// The time this timer is paused at, if paused.
        /// </summary>
        private TimeSpan pauseTime;

        /// <summary>
        /// True if this timer is paused.
        /// </summary>
        private bool paused;

        /// <summary>
        /// True if this timer is paused.
        /// </summary>
        public bool Paused { get { return paused; } }

        /// <summary>
        /// Timer constructor.
        /// </summary>
        public Timer()
        {
            // A new timer reads the shared static clock, so it counts from the game time of the
            // last Update() call, or from zero if Update() has not run yet.
            startTime = currentTime;
        }

        /// <summary>
        /// Resets this timer.
        /// </summary>
        public void Reset()
        {
            startTime = currentTime;
            paused = false;
        }

        /// <summary>
        /// Returns the time since this timer was reset or started.
        /// </summary>
        public TimeSpan GetTime()
        {
            if (paused)
            {
                // While paused, the elapsed time stays frozen at the moment Pause() was called.
                return pauseTime - startTime;
            }
            return currentTime - startTime;
        }

        /// <summary>
        /// Pauses this timer if it isn't already paused.
        /// </summary>
        /// <returns>True if the timer was paused.</returns>
        public bool Pause()
        {
            if (paused) return false;
            pauseTime = currentTime; paused = true;
            return true;
        }

        /// <summary>
        /// Unpauses this timer if it is paused.
        /// </summary>
        /// <returns>True if the timer was unpaused.</returns>
        public bool UnPause()
        {
            if (paused)
            {
                TimeSpan unpausedTime = currentTime - pauseTime;
                // Moving the start forward by the paused span leaves that span out of GetTime().
                // For example, start 10s, pause at 15s, unpause at 20s: start becomes 15s and
                // GetTime() returns 5s.
                startTime = startTime + unpausedTime;
                paused = false; 
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets this timer to the specified time.
        /// </summary>
        /// <param name="newTime">New time for the timer.</param>
        public void Set(TimeSpan newTime)
        {
            // Backdates the start so GetTime() returns newTime right now. For example, clock 100s
            // and newTime 30s give a start of 70s. The paused flag is left as it is; a paused
            // timer counts from the moment it was paused.
            startTime = (paused ? pauseTime : currentTime) - newTime;
        }

        /// <summary>
        /// Updates this time with the current game time.  This is static so you only
        /// ever have to call it once per frame.
        /// </summary>
        /// <param name="gameTime">Game time from the Draw or Update functions.</param>
        public static void Update(GameTime gameTime)
        {
            // Every timer reads this one static value, so all timers stand still until this is
            // called again.
            currentTime = gameTime.TotalGameTime;
        }
    }
}
