/*
 * Offers the current song's segments as a track list, stores the player's choice in
 * RecordingEditor.TracksToCopy, and then calls ExitScreenAndParents with the menuLevels count
 * given at construction.
 */
using System.Collections.Generic;
using CalypsoEngine.GameStateManagement;

using JamStudio.Recording;

namespace JamStudio.Screen
{
    class CopyTrackMenuScreen : TrackMenuScreen
    {
        int menuLevels;

        public CopyTrackMenuScreen(int menuLevels)
            : base("Select tracks to copy", "Copy", "Please select which tracks in the list you want to copy.",
            ((SongSaveMic)RecordingEditor.Song).songSegmentList, false)
        {
            this.menuLevels = menuLevels;
        }

        protected override void Execute(List<int> selectedTracks)
        {
            RecordingEditor.TracksToCopy = selectedTracks;

            // Runs after the selection is stored, so whatever screen follows can read
            // TracksToCopy.
            this.ExitScreenAndParents(menuLevels);
        }
    }
}
