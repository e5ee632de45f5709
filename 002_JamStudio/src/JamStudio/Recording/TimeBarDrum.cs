#region File Description
//-----------------------------------------------------------------------------
// TimeBarDrum.cs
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
    /// DrumBox-specific members of Timebar.
    /// </summary>
    class TimeBarDrum
    {
        #region public member functions

        /// <summary>
        /// Adds the note times in the loaded song to the list
        /// </summary>
        public void PopulateNoteTimesList(ISongSave songSave)
        {
            // The list is rebuilt from scratch, so calling this twice does not duplicate markers.
            // It assumes a drum song.
            noteTimesList.Clear();
            foreach (SongSaveDrum.NoteEntry note in ((SongSaveDrum)songSave).NotesList)
            {
                noteTimesList.Add(note.time);
            }
        }

        /// <summary>
        /// Add the note time of the just played note to the list.
        /// </summary>
        public void AddNote(double time)
        {
            // Notes are appended in the order they are played, and the list is not sorted again.
            noteTimesList.Add(time);
        }

        /// <summary>
        /// Delete the given notes from the list.
        /// </summary>
        /// <param name="undoMe"></param>
        internal void RemoveNotes(SongSaveDrum undoMe)
        {
            double time;
            foreach (SongSaveDrum.NoteEntry entry in undoMe.NotesList)
            {
                time = entry.time;
                // Each time is removed by value, one match per note. If several notes share a
                // time, one matching entry is removed for each.
                noteTimesList.Remove(time);
            }
        }

        /// <summary>
        /// draws a drum note marker at appropriate x coordinates - sub-function of Draw();
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, double maxTime, int length, int height, Texture2D timeBarTexture, int x, int y)
        {
            // Marker width is one sixth of the pixels per song second, but at least 1 pixel. For
            // example, a 10 s song on a 600 px bar gives 10 px.
            int scaling = Math.Max((int)(((1 / (6 * maxTime)) * length)), 1);
            Rectangle location = new Rectangle(0, y, scaling, height);
            double localTime;
            foreach (double time in noteTimesList)
            {
                localTime = (double)time;
                // The x position is proportional to the note time. For example, 5 s in a 10 s song
                // on a 600 px bar starting at 100 lands at 400.
                location.X = (int)(x + (localTime / maxTime) * length);
                DrawFunctions.Draw(spriteBatch, timeBarTexture, location, Color.Turquoise, true);
            }
        }
        #endregion

        #region private members
        private List<double> noteTimesList = new List<double>(); //the recorded notes
        #endregion
    }
}
