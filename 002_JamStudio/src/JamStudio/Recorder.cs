using CalypsoEngine;

namespace JamStudio
{
    /// <summary>
    /// Helpful Hints:
    /// 1: To make a recording, first call Recorder.Clear().
    /// 2: To test if a beat was recorded, call Recorder.Song.NotesList.Count.
    /// 3: To record a beat, call Recorder.RecordDrumNote(...), which only
    ///    writes the note while Recorder.IsRecording.
    /// 
    /// </summary>
    public class Recorder : CalypsoEngine.Recorder
    {
        /// <summary>
        /// A single static song is shared by every caller and replaced on Clear, Reset and Load, so
        /// a reference taken from Song earlier can go stale.
        /// </summary>
        static SongSave songSave = new SongSave();
        public static SongSave Song
        {
            get { return songSave; }
        }
        public static bool HasData
        {
            get { return songSave.NotesList.Count > 0; }
        }

        /// <summary>
        /// This records at full volume.
        /// </summary>
        public static bool RecordDrumNote(string soundCue, int animation)
        {
            return RecordDrumNote(soundCue, animation, 1.0f);
        }

        public static bool RecordDrumNote(string soundCue, int animation, float volume)
        {
            // A note is written only while recording, and the return value says whether it was
            // written.
            if (IsRecording)
            {
                songSave.WriteDrumNote(soundCue, animation, GetTime(), volume);
                return true;
            }
            else
                return false;
        }

        public static void Clear()
        {
            // Clear only replaces the song and does not stop recording, unlike Reset.
            songSave = new SongSave();
        }

        public static void Reset()
        {
            Recorder.Stop();
            songSave = new SongSave();
        }
        public static void Load(SongSave song)
        {
            Recorder.Stop();
            // The given song becomes the current recording itself, with no copy made.
            songSave = song;
        }
    }
}
