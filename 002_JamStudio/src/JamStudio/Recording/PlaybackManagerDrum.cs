/*
 * Plays back a recorded drum song against a timer inherited from PlaybackManager. Update fires
 * every note whose time has passed, playing its cue and animating the drummer, while SetTime and
 * JumpCurrentNote rewind the song's position and skip ahead to the first note after the timer.
 * SetSong and Clear drop the timer, so nothing plays until SetTime creates a new one and it is
 * started.
 */
using System;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

namespace JamStudio.Recording
{
    public class PlaybackManagerDrum : PlaybackManager
    {
        private SongSaveDrum songSave;
        /// <summary>
        /// Next note not yet played; it is null before the first lookup and after the song has run
        /// out.
        /// </summary>
        private SongSaveDrum.NoteEntry nextNote;
        public delegate void Method(string cue, int anim, float vol);
        /// <summary>
        /// One static handler shared by all instances; AddActionOnDrumHit replaces it rather than
        /// adding to it.
        /// </summary>
        private static Method onDrumHit;

        public override ISongSave Song
        {
            get
            {
                return songSave;
            }
        }

        public override void SetSong(ISongSave songSaveP, bool resetPosition)
        {
            songSave = (SongSaveDrum)songSaveP;
            if (resetPosition)
                songSave.ResetCurrentPosition();
            time = null;
            nextNote = null;
        }

        public static void AddActionOnDrumHit(Method onDrumHit)
        {
            PlaybackManagerDrum.onDrumHit = onDrumHit;
        }

        /// <summary>
        /// Rewinds to the song's start, then skips every note at or before the current timer time,
        /// so playback resumes with the first note strictly after it. The timer must already exist,
        /// which SetTime ensures.
        /// </summary>
        protected override void JumpCurrentNote()
        {
            if (songSave == null)
            {
                songSave = new SongSaveDrum();
            }
            else
            {
                songSave.ResetCurrentPosition();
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

        public override void SetTime(double timeToSet)
        {

            if (time == null) {
                time = new CalypsoHelper.Timer();
            }
            time.Pause();
            // Splits the seconds into whole seconds and milliseconds, so 2.5 becomes 2 s and 500
            // ms; the timer is left paused.
            time.Set(new TimeSpan(0, 0, 0, (int)timeToSet, (int)(timeToSet % 1.0 * 1000)));
            if (songSave == null)
            {
                songSave = new SongSaveDrum();
            }
            JumpCurrentNote();
        }

        public override void Clear()
        {
            songSave = null;
            time = null;
            nextNote = null;
        }

        /// <summary>
        /// Does nothing while the timer is missing or paused. Several notes can fire in one frame
        /// when all their times have passed.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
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
                        // The handler receives the note that follows the one just played, and is
                        // not called after the last note.
                        if (onDrumHit != null && nextNote != null)
                            onDrumHit(nextNote.note, nextNote.animation, nextNote.volume);
                    }
                }
                else
                {
                    // At the end of the song with autoStop on, playback restarts if the repeat
                    // setting is on and pauses otherwise. With autoStop off, the timer keeps
                    // running and each frame asks the song for another note.
                    if (autoStop)
                    {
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
}
