using System;
using Microsoft.Xna.Framework;

namespace CalypsoHelper
{
    /// <summary>
    /// Adapted from Extra Games class
    /// </summary>
    public class Timer
    {
        /// <summary>
        /// Represents the amount of time that
        /// has passed since the timer system started
        /// </summary>
        private static TimeSpan currentTime;

        /// <summary>
        /// The time on the system timer when
        /// this timer was started
        /// </summary>
        private TimeSpan startTime;

        private TimeSpan pauseTime;

        private bool paused = false;

        /// <summary>
        /// Returns if the timer is initialiazed and paused
        /// </summary>

        public bool Paused
        {
            get
            {
                return paused;
            }
        }

        /// <summary>
        /// Creates a new timer
        /// </summary>
        public Timer()
        {
            // Timers started before the first Update read zero as the base time.
            startTime = Timer.currentTime;
        }

        /// <summary>
        /// Resets the timer references to current time
        /// and unpauses if it is paused
        /// </summary>
        public void Reset()
        {
            startTime = Timer.currentTime;
            // pauseTime is left stale, but it is rewritten by the next Pause before it is read
            // again.
            this.paused = false;
        }

        /// <summary>
        /// Gets the difference between the current time
        /// and the startTime
        /// </summary>
        public TimeSpan GetTime()
        {
            if (paused)
            {
                // While paused, the elapsed time is frozen at the moment of pausing.
                return pauseTime - startTime;
            }
            return Timer.currentTime - startTime;
        }

        /// <summary>
        /// Pauses the timer
        /// Returns false if the timer is already paused
        /// </summary>
        /// <returns></returns>
        public bool Pause()
        {
            if (this.paused)
            {
                return false;
            }
            this.pauseTime = Timer.currentTime;
            this.paused = true;
            return true;
        }

        /// <summary>
        /// Un-pauses the timer
        /// Returns false if it was not paused before
        /// </summary>
        /// <returns></returns>
        public bool UnPause()
        {
            if (this.paused)
            {
                TimeSpan timeElapsedInPause = Timer.currentTime - pauseTime;
                // Moving the start forward by the paused span removes that span from GetTime; for
                // example, pausing at 10 s and unpausing at 15 s with a start of 2 s gives a start
                // of 7 s.
                this.startTime += timeElapsedInPause;
                this.paused = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the timer to the new time passed in
        /// </summary>
        /// <param name="newTime"></param>
        public void Set(TimeSpan newTime)
        {
            // With the timer paused, this shifts startTime against pauseTime, which GetTime
            // reads, so the result is as set both while paused and once unpaused.
            startTime = (paused ? pauseTime : Timer.currentTime) - newTime;
        }

        /// <summary>
        /// Updates the currentTime on the timer in game time
        /// </summary>
        /// <param name="gameTime"></param>
        public static void Update(GameTime gameTime)
        {
            // This is the only place the shared clock advances, so every timer stays frozen until
            // this is called each frame. Real time is used, so the timers keep running when the
            // game's fixed-step time slows.
            Timer.currentTime = gameTime.TotalRealTime;
        }
    }
}
