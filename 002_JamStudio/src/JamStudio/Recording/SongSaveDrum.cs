#region File Description
//-----------------------------------------------------------------------------
// SongSaveDrum.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

// XNA 4.0 compatibility
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

using JamStudio.Recording;

#endregion

namespace JamStudio.Recording
{
    /// <summary>
    /// Drum save data - only stores note, time, and animation type for each note played.
    /// </summary>
    public class SongSaveDrum : SaveGame, ISongSave
    {
        #region the notes list
        /// <summary>
        /// a new class description of a note entry - defines the object that makes up each note in the save file.
        /// </summary>
        public class NoteEntry
        {
            public string note; //id of the note played
            public int animation; //id of the animation to play
            public double time; //Song time
            /// <summary>
            /// Defaults to full volume for notes written without a volume.
            /// </summary>
            public float volume = 1; //no longer Output.SystemVolume as of version 1.4
        }

        /// <summary>
        /// a list of NoteEntries - this is what is serialized to XML to create a save file.
        /// </summary>
        public List<NoteEntry> NotesList = new List<NoteEntry>();
        #endregion
        #region members of ISongSave
        /// <summary>
        /// Returns the length of the song in seconds.
        /// </summary>
        public double SongLength { get { if (NotesList.Count > 0) return NotesList[NotesList.Count - 1].time; else return 0; } }
        /// <summary>
        /// Returns an estimate of how much memory is occupied by this song
        /// </summary>
        public int Size { get { return NotesList.Count * 1000; } }
        /// <summary>
        /// Returns if the song is empty.
        /// </summary>
        public bool IsEmpty { get { return (NotesList.Count == 0); } }
        #endregion
        /// <summary>
        /// Stores which note we are up to when laying back notes one at a time
        /// </summary>
        private int currentNote = 0;

        /// <summary>
        /// create a new song object (probably need one everytime we call recordingEditor.SetSong())
        /// </summary>
        public SongSaveDrum()
            : base()
        {
        }

        /// <summary>
        /// Returns a deep-copy of this SongSaveDrum object.
        /// </summary>
        /// <returns></returns>
        public ISongSave Copy()
        {
            SongSaveDrum copy = new SongSaveDrum();

            //See http://msdn.microsoft.com/en-us/library/system.collections.generic.list%60%601.aspx

            //Create a copy of the list by enumeration
            copy.NotesList = new List<NoteEntry>(this.NotesList);

            return copy;
        }

        /// <summary>
        /// Inserts the otherSong notes into this song - merge
        /// </summary>
        /// <param name="otherSong">the song to merge</param>
        public void Merge(ISongSave otherSong)
        {
            // This is a sorted merge and assumes both lists are ordered by time. It uses and
            // resets otherSong's read position.
            SongSaveDrum song = (SongSaveDrum)otherSong;
            int thisCounter = 0;
            song.ResetCurrentPosition();
            NoteEntry otherNote = song.GetNextNote();
            //iterate through our song
            while (thisCounter < this.NotesList.Count)
            {
                //if our note was played later, then the other song has a note that we skipped over
                while (otherNote != null && this.NotesList[thisCounter].time > otherNote.time)
                {
                    //so we insert that skipped note, and advance
                    this.NotesList.Insert(thisCounter, otherNote);
                    otherNote = song.GetNextNote();
                    //increment, since we know this is a new note, we want the next note that we need to check to be the next one, even though our song has not moved
                    thisCounter++;
                }
                thisCounter++;
            }
            // Notes later than our last note are appended. Any still unread come from the current
            // read position onward.
            if (otherNote != null)
            {
                //if our song ends, then we need to merge in its remainder minus the last one, then put in the last one, and then the rest of the second song
                this.NotesList.Add(otherNote);
                this.NotesList.AddRange(song.GetRestOfNotes());
            }
        }

        /// <summary>
        /// Removes the notes in notesToDelete from this song
        /// </summary>
        /// <param name="notesToDelete">the notes to remove</param>
        public void RemoveNotes(SongSaveDrum notesToDelete)
        {
            foreach (NoteEntry nextNote in notesToDelete.NotesList)
            {
                // Removal uses object identity, not time. Only the same NoteEntry instances, such
                // as those returned by the range overload, are removed.
                this.NotesList.Remove(nextNote);
            }
        }

        /// <summary>
        /// Returns a copy of the notes that were in between startTime and endTime, while also removing them from this object.
        /// </summary>
        /// <param name="startTime">song time to start</param>
        /// <param name="endTime">song time to end</param>
        /// <returns>the notes that were removed</returns>
        public SongSaveDrum RemoveNotes(double startTime, double endTime)
        {
            SongSaveDrum deletedNotes = new SongSaveDrum();
            // Both ends of the range are included. The matches are collected first because the
            // list cannot change while it is being enumerated.
            foreach (NoteEntry note in NotesList)
            {
                if (note.time >= startTime && note.time <= endTime)
                {
                    deletedNotes.NotesList.Add(note);
                }
            }
            this.RemoveNotes(deletedNotes);
            return deletedNotes;
        }

        #region helpful functions
        /// <summary>
        /// Adds a note, by ID, and animation (because whether or not a pad is hit will influence how it looks)
        /// time is the time which has passed in the song (time since first note)
        /// </summary>
        public void WriteDrumNote(string note, int animation, TimeSpan time, float volume)
        {
            NoteEntry drumToSave = new NoteEntry();
            drumToSave.note = note;
            drumToSave.animation = animation;
            // The time is stored in seconds as a double, to match SongLength and the time bar.
            drumToSave.time = time.TotalSeconds; //song time, measured in seconds
            drumToSave.volume = volume;
            NotesList.Add(drumToSave);
        }

        /// <summary>
        /// Adds a note, by ID, and animation (because whether or not a pad is hit will influence how it looks)
        /// time is the time which has passed in the song (time since first note)
        /// </summary>
        public void WriteDrumNote(string note, int animation, TimeSpan time)
        {
            WriteDrumNote(note, animation, time, 1.0f);
        }

        /// <summary>
        /// Reset current position, to prepare for GetNext() calls
        /// </summary>
        public void ResetCurrentPosition()
        {
            currentNote = 0;
        }

        /// <summary>
        /// Returns the note entry for the next note in line.
        /// Keeps track of which note to return, starting with the first one in the list.
        /// </summary>
        /// <returns>the next note in line</returns>
        public NoteEntry GetNextNote()
        {
            NoteEntry result = null; //start with no note, then assign it if we have a note.
            // Returns null when there are no notes left, and this null ends loops such as the one
            // in Merge.
            if (NotesList.Count > currentNote)
            {
                result = NotesList[currentNote];
                currentNote++;
            }
            return result;
        }

        /// <summary>
        /// NOT YOUR CUP OF TEA, is it, bub? well then this one's for you!
        /// Subtracts one position from GetNextNote, resembles the 'move back one step'.
        /// </summary>
        public void MinusPosition()
        {
            // There is no lower bound check, so stepping back before 0 makes the next read throw.
            currentNote--;
        }

        /// <summary>
        /// Returns the notes from the current note to the end of the song
        /// </summary>
        /// <returns>the list of remaining notes, by reference of course.</returns>
        public List<NoteEntry> GetRestOfNotes()
        {
            // GetRange returns a new list that holds the same NoteEntry objects.
            return NotesList.GetRange(currentNote, NotesList.Count - currentNote);
        }

        /// <summary>
        /// Determine whether this song is still going at timeInSeconds.
        /// </summary>
        /// <param name="timeInSeconds">the time in seconds to check</param>
        /// <returns>true if timeInSeconds is before the end of this song</returns>
        public bool WithinSong(double timeInSeconds)
        {
            // The end is excluded: a time equal to the last note's time counts as outside the
            // song.
            return timeInSeconds < SongLength;
        }
        #endregion
    }
}
