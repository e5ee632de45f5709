/*
 * Base for song playback: subclasses supply the song, seeking, clearing and the per-frame update,
 * while this class owns the Timer that measures the playback position. Until Start or SetTimer
 * supplies a timer the field is null, and every query treats that as paused at time zero.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using CalypsoHelper;
using Microsoft.Xna.Framework.Media;

namespace JamStudio.Recording
{
    public abstract class PlaybackManager
    {
        protected Timer time;

        public abstract ISongSave Song { get; }

        public abstract void SetSong(ISongSave songSaveP, bool resetPosition);
        protected abstract void JumpCurrentNote();
        public abstract void SetTime(double timeToSet);
        public abstract void Clear();
        public abstract void Update(GameTime gameTime);

        #region Public Methods

        public Timer PlaybackTimer { get { return time; } }
        public bool IsPlaying { get { return time != null && !time.Paused; } }
        public bool IsPaused { get { return time == null || time.Paused; } }
        public bool AutoStop { get { return autoStop; } set { autoStop = value; } }

        public TimeSpan GetTime()
        {
            if (time != null)
                return time.GetTime();

            return TimeSpan.Zero;
        }

        public void SetTimer(Timer newTimer)
        {
            // The timer is stored before JumpCurrentNote runs, so the subclass sees the new timer;
            // passing null skips that call.
            time = newTimer;
            if (time != null)
                JumpCurrentNote();
        }

        public virtual void Start()
        {
            // SetTime(0) runs while the old timer, possibly null, is still in place; the fresh
            // Timer replaces it afterwards.
            SetTime(0);
            time = new Timer();
        }

        public virtual void Pause()
        {
            if (time != null)
                time.Pause();
        }

        public virtual void UnPause()
        {
            // Does nothing if Start or SetTimer has not set a timer yet, as Pause does.
            if (time != null)
                time.UnPause();
        }

        #endregion

        protected bool autoStop = true;
    }
}
