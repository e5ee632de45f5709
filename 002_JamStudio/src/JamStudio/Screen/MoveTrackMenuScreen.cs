/*
 * Lets the user pick recorded microphone tracks, then puts the recording editor into move mode for
 * them and closes this menu along with menuLevels parent screens. The editor's song must be a
 * SongSaveMic, or the cast in the constructor throws.
 */
using System.Collections.Generic;

namespace JamStudio.Screen
{
    class MoveTrackMenuScreen : TrackMenuScreen
    {
        private int menuLevels;

        public MoveTrackMenuScreen(int menuLevels)
            : base("Select tracks to move", "Continue", "Please select which tracks in the list you want to move.",
            ((Recording.SongSaveMic)Recording.RecordingEditor.Song).songSegmentList, false)
        {
            this.menuLevels = menuLevels;
        }

        protected override void Execute(List<int> selectedTracks)
        {
            Recording.RecordingEditor.SetMoveMode(selectedTracks);
            ExitScreenAndParents(menuLevels);
        }
    }
}
