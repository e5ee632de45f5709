/*
 * Track picker for delete mode, built on TrackMenuScreen with delete-specific title, button and
 * prompt. Confirming hands the chosen track ids to RecordingEditor's static state and leaves
 * delete mode. Cancelling flags the time bar marker for unsetting.
 */
using System.Collections.Generic;
using JamStudio.Recording;

namespace JamStudio.Screen
{

    internal class DeleteTrackMenuScreen : TrackMenuScreen
    {
        public DeleteTrackMenuScreen(List<int> trackIds, List<AudioSegment> trackList)
            : base("Select tracks to delete from", "Confirm Delete", "Please select which tracks in the\nlist you want to delete from.", trackList, trackIds, false)
        {
        }

        protected override void Execute(List<int> selectedTracks)
        {
            // The chosen ids go to the editor through static fields, and DeleteMode is cleared
            // before this screen exits.
            RecordingEditor.TracksToDelete = selectedTracks;
            RecordingEditor.DeleteMode = false;
            ExitScreen();
        }

        protected override void OnCancel(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // Set before the base cancel so the editor sees the flag once this menu is gone.
            RecordingEditor.timeBarUnsetMarker = true;
            base.OnCancel(playerIndex);
        }
    }
}
