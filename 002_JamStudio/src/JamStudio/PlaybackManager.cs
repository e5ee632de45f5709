/*
 * Plays back a saved song against a timer. It keeps the song, the timer and the next pending note.
 * Each Update plays every note whose time has passed, drives the drummer animation and calls a
 * shared callback. SetTime and SetTimer seek by rewinding the song's note cursor and skipping past
 * notes already due. At the end of the song, it either restarts or pauses when AutoStop is set.
 */
using System;
using Microsoft.Xna.Framework;
using CalypsoHelper;
using CalypsoEngine;

namespace JamStudio
{
    public class PlaybackManager
    {
        CalypsoHelper.Timer time;
        SongSave songSave;
        /// <summary>
        /// The earliest note not yet played; null before the first fetch or once the song has run
        /// out.
        /// </summary>
        private SongSave.NoteEntry nextNote;
        bool autoStop = true;

        /// <summary>
        /// Static, so one callback is shared by every instance; AddActionOnDrumHit replaces it
        /// rather than adding to it.
        /// </summary>
        static Method onDrumHit;

        #region Accessors

        public SongSave Song
        {
            get
            {
                return songSave;
            }
        }

        public CalypsoHelper.Timer PlaybackTimer { get { return time; } }

        /// <summary>
        /// A null timer counts as paused, not playing.
        /// </summary>
        public bool IsPlaying { get { return time != null && !time.Paused; } }

        public bool IsPaused { get { return time == null || time.Paused; } }

        public bool AutoStop { get { return autoStop; } set { autoStop = value; } }
        #endregion

        public TimeSpan GetTime()
        {
            if (time != null)
            {
                return time.GetTime();
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// The song must not be null, since its note cursor is rewound here; clearing the timer
        /// leaves playback paused until SetTimer, SetTime or Start.
        /// </summary>
        public void SetSong(SongSave songSaveP)
        {
            this.songSave = songSaveP;
            songSave.ResetCurrentNote();
            time = null;
            nextNote = null;
        }

        /// <summary>
        /// Static method that will be called upon each drum hit
        /// </summary>
        public static void AddActionOnDrumHit(Method onDrumHit)
        {
            PlaybackManager.onDrumHit = onDrumHit;
        }

        /// <summary>
        /// Needs a non-null timer. Skips every note at or before the current time: with notes at
        /// 0.5, 1.0 and 2.0 s and the timer at 1.0 s, nextNote ends on the 2.0 s note.
        /// </summary>
        private void JumpCurrentNote()
        {
            if (this.songSave == null)
            {
                songSave = new SongSave();
            }
            else
            {
                songSave.ResetCurrentNote();
            }
            nextNote = songSave.GetNextNote();
            if (nextNote != null)
            {
                while (nextNote != null && time.GetTime().TotalSeconds >= nextNote.time)
                {
                    nextNote = songSave.GetNextNote();
                }
            }
        }

        public void SetTimer(CalypsoHelper.Timer newTimer)
        {
            this.time = newTimer;
            if (this.time != null)
            {
                JumpCurrentNote();
            }
        }

        public void SetTime(double timeToSet)
        {
            if (this.time == null)
            {
                this.time = new CalypsoHelper.Timer();
            }
            this.time.Pause();
            // Whole seconds plus milliseconds from the fraction: 2.75 becomes 2 s and 750 ms. The
            // timer stays paused after the seek.
            this.time.Set(new TimeSpan(0, 0, 0, (int)timeToSet, ((int)(timeToSet % 1 * 1000))));
            if (this.songSave == null)
            {
                this.songSave = new SongSave();
            }
            JumpCurrentNote();
        }

        public void Start()
        {
            // Seeking to zero repositions the note cursor, and then the paused timer is replaced
            // by a new one.
            SetTime(0);
            this.time = new CalypsoHelper.Timer();
        }

        public void Clear()
        {
            songSave = null;
            time = null;
            nextNote = null;
        }

        public void Pause()
        {
            if (time != null)
            {
                time.Pause();
            }
        }

        /// <summary>
        /// Does nothing if no timer has been set yet, as Pause does.
        /// </summary>
        public void UnPause()
        {
            if (time != null)
            {
                time.UnPause();
            }
        }

        public delegate void Method(string cue, int anim, float vol);

        /// <summary>
        /// Does nothing unless a timer is running. Every note whose time has passed is played in
        /// the same call, so one long frame can fire several notes.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (time != null && !time.Paused)
            {
                if (nextNote == null)
                {
                    nextNote = songSave.GetNextNote();
                }

                if (nextNote != null)
                {
                    while (nextNote != null && time.GetTime().TotalSeconds >= nextNote.time)
                    {
                        Audio.PlayCue(nextNote.note, nextNote.volume);
                        DrawManager.drummer1.HitDrumPad((DrummerCharacter.Drum)nextNote.animation, gameTime);
                        nextNote = songSave.GetNextNote();
                        // The callback gets the note just fetched, which is the upcoming one, not
                        // the one played, and is skipped after the last note.
                        if (onDrumHit != null && nextNote!=null)
                        {
                            onDrumHit(nextNote.note, nextNote.animation, nextNote.volume);
                        }
                    }
                }
                else if (autoStop)
                {
                    // At the end of the song, repeat restarts from zero through Start; otherwise
                    // the timer is paused where it ended.
                    if (SettingsJ.Instance.repeatAtEndOfPlayback)
                    {
                        Start();
                    }
                    else
                    {
                        time.Pause();
                    }
                }
            }
        }
    }
}
