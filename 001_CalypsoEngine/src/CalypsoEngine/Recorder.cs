using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

using CalypsoHelper;

namespace CalypsoEngine
{
    /// <summary>
    /// Recorder class.  It records stuff!
    /// </summary>
    public class Recorder
    {
        /// <summary>
        /// The timer that keeps track of how long you've been playing.
        /// </summary>
        protected static Timer recordTimer;
        /// <summary>
        /// The timer that keeps track of how long you've been playing.
        /// </summary>
        public static Timer RecorderTimer { get { return recordTimer; } }
        /// <summary>
        /// True if the recorder is paused.
        /// </summary>
        public static bool IsPaused { get { if (recordTimer == null) return true; return recordTimer.Paused; } }
        /// <summary>
        /// True if the recorder is stopped.
        /// </summary>
        public static bool IsStopped { get { return recordTimer == null; } }
        /// <summary>
        /// True if the recorder is currently recording.
        /// </summary>
        public static bool IsRecording { get { return (!IsStopped && !recordTimer.Paused); } }

        /// <summary>
        /// Starts the recorder.
        /// </summary>
        public static void Start()
        {
            // Replaces any existing timer, so starting again begins from zero and clears any
            // pause.
            recordTimer = new Timer();
        }

        /// <summary>
        /// Pauses the recorder.
        /// </summary>
        /// <returns>True if the recorder was running.</returns>
        public static bool Pause()
        {
            if (recordTimer != null && !recordTimer.Paused)
            {
                recordTimer.Pause();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unpauses the recorder.
        /// </summary>
        /// <returns>True if the recorder was paused.</returns>
        public static bool UnPause()
        {
            if (recordTimer != null && recordTimer.Paused)
            {
                recordTimer.UnPause();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops the recorder from keeping track of time.
        /// </summary>
        public static void Stop()
        {
            // A null timer is the stopped state. IsPaused reports true and GetTime() returns zero
            // until Start(), SetTime() or SetTimer() is called.
            recordTimer = null;
        }

        /// <summary>
        /// Sets the recorder to a specific time.
        /// </summary>
        public static void SetTime(double timeToSet)
        {
            // Setting a time also starts a stopped recorder.
            if (recordTimer == null)
            {
                recordTimer = new Timer();
            }
            // Splits seconds into whole seconds and milliseconds. For example, 75.25 gives 75 s
            // and 250 ms. Anything below a millisecond is dropped.
            recordTimer.Set(new TimeSpan(0, 0, 0, (int)timeToSet, (int)(timeToSet % 1 * 1000)));
        }

        /// <summary>
        /// Sets the recordTimer object directly.
        /// </summary>
        /// <param name="newTimer">New value for the recordTimer object.  Can be null.</param>
        public static void SetTimer(CalypsoHelper.Timer newTimer)
        {
            // Passing null has the same effect as Stop().
            recordTimer = newTimer;
        }

        /// <summary>
        /// GetTime function for a recorder.
        /// </summary>
        public static TimeSpan GetTime()
        {
            if (recordTimer != null)
            {
                return recordTimer.GetTime();
            }
            return TimeSpan.Zero;
        }
    }
}
