/*
 * Holds a song as a list of timed note entries and the edits made to it. WriteDrumNote appends
 * notes. RemoveNotes cuts a time range out and returns it as its own SongSave. Merge folds another
 * song back in by walking that song with its own read cursor (ResetCurrentNote, GetNextNote,
 * GetRestOfNotes). SongLength reads the last entry's time, so it and Merge both rely on the list
 * staying sorted by time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalypsoEngine;
using JamStudio;

namespace JamStudio
{
    [Serializable]
    public class SongSave : SaveGame
    {
        public class NoteEntry
        {
            public string note;
            public int animation;
            public double time;
            public float volume = 1f;
        }

        public List<NoteEntry> NotesList = new List<NoteEntry>();
        int currentNote;

        public double SongLength
        {
            get
            {
                if (NotesList.Count > 0)
                {
                    return NotesList[NotesList.Count - 1].time;
                }
                else
                {
                    return 0;
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                return NotesList.Count == 0;
            }
        }

        public SongSave() { }

        public SongSave Copy()
        {
            SongSave otherSong = new JamStudio.SongSave();
            // The new list holds the same NoteEntry objects, so a change to an entry shows in both
            // songs, but adding or removing entries does not.
            otherSong.NotesList = new List<NoteEntry>(NotesList);
            return otherSong;
        }

        /// <summary>
        /// Both lists must be sorted by time. Each incoming note goes in before the first existing
        /// note with a later time, so notes with equal times end up after the existing ones.
        /// Example: this [1, 3] and other [2, 4]: 2 goes in before 3, giving [1, 2, 3], and 4 is
        /// left over and appended.
        /// </summary>
        public void Merge(SongSave otherSong)
        {
            int i = 0;
            otherSong.ResetCurrentNote();
            NoteEntry nextNote = otherSong.GetNextNote();

            while (i < NotesList.Count)
            {
                while (nextNote != null && NotesList[i].time > nextNote.time)
                {
                    NotesList.Insert(i, nextNote);
                    nextNote = otherSong.GetNextNote();
                    i++;
                }
                // Move current note one ahead
                i++;
            }

            // Incoming notes later than every existing note, or all of them when this song is
            // empty, are appended in order from the cursor on.
            if (nextNote != null)
            {
                NotesList.Add(nextNote);
                NotesList.AddRange(otherSong.GetRestOfNotes());
            }
        }

        /// <summary>
        /// Matches by object identity, since NoteEntry doesn't override equality, and removes only
        /// the first occurrence of each entry.
        /// </summary>
        public void RemoveNotes(SongSave notesToDelete)
        {
            foreach (SongSave.NoteEntry note in notesToDelete.NotesList)
            {
                NotesList.Remove(note);
            }
        }

        /// <summary>
        /// Both bounds are inclusive. The matching notes leave this song and come back as a
        /// separate SongSave that Merge can put back.
        /// </summary>
        public SongSave RemoveNotes(double startTime, double endTime)
        {
            SongSave notesToDelete = new SongSave();

            foreach (SongSave.NoteEntry note in NotesList)
            {
                if (note.time >= startTime && note.time <= endTime)
                {
                    notesToDelete.NotesList.Add(note);

                }
            }
            RemoveNotes(notesToDelete);
            return notesToDelete;
        }

        public void WriteDrumNote(string note, int animation, TimeSpan time, float volume)
        {
            NoteEntry entry = new NoteEntry();
            entry.note = note;
            entry.animation = animation;
            entry.time = time.TotalSeconds;
            entry.volume = volume;

            // Appended without sorting, so callers must write notes in increasing time for
            // SongLength and Merge to hold.
            NotesList.Add(entry);
        }

        public void WriteDrumNote(string note, int animation, TimeSpan time)
        {
            WriteDrumNote(note, animation, time, 1f);
        }

        public void ResetCurrentNote()
        {
            currentNote = 0;
        }

        public NoteEntry GetNextNote()
        {
            NoteEntry nextNote = null;
            if (NotesList.Count > currentNote)
            {
                nextNote = NotesList[currentNote];
                currentNote++;
            }
            return nextNote;
        }

        public void MinusPosition()
        {
            currentNote--;
        }

        public List<NoteEntry> GetRestOfNotes()
        {
            return NotesList.GetRange(currentNote, NotesList.Count - currentNote);
        }

        public bool CheckTime(double timeInSeconds)
        {
            return timeInSeconds < SongLength;
        }
    }
}
