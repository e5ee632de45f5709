#region File Description
//-----------------------------------------------------------------------------
// OnlineNewSaveLoadMenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System.Collections.Generic;

// XNA 4.0 compatibility
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using CalypsoHelper;

using CalypsoEngine.GameStateManagement;

using JamStudio;
using JamStudio.Screen;

#endregion

namespace JamStudioOnlineScreen
{
    /// <summary>
    /// Online Save/Load selection screen
    /// </summary>
    class OnlineNewSaveLoadMenuScreen : NewSaveLoadMenuScreen
    {
        /// <summary>
        /// Inititalize and add menu items
        /// </summary>
        public OnlineNewSaveLoadMenuScreen()
            :base()
        {
            //base class loads some menu items before I can get here, so delete some items in order to reuse them
            menuTitle = "Save/Load";

            //change some menu text
            MenuEntries[1].SecondaryText = "Save the recording\nin your Editing Space";
            // The base constructor has already built the menu, so these edits address its entries
            // by position and depend on its order. Every secondary text is placed at 30 percent of
            // the screen width.
            MenuEntries[1].SecondaryTextOffset = (float)CalypsoHelper.Functions.PercentOfWidth(0.3);
            // The final argument 2 places the new entry at index 2. The base entries that were at
            // 2 and later each move down one, which is why the following edits use indexes 3, 4
            // and 5.
            InsertMenuEntry("Save Downloaded Recording", "Save the recording\nin the Share Space", (float)CalypsoHelper.Functions.PercentOfWidth(0.25), OnSaveDownloadedSong, 2);
            // This sets the offset to the same 0.3 as the other rows, replacing the 0.25 passed in
            // the insert just above.
            MenuEntries[2].SecondaryTextOffset = (float)CalypsoHelper.Functions.PercentOfWidth(0.3);
            MenuEntries[3].SecondaryText = "Load a recording\ninto your Editing Space";
            MenuEntries[3].SecondaryTextOffset = (float)CalypsoHelper.Functions.PercentOfWidth(0.3);
            MenuEntries[4].SecondaryText = "Load a saved downloaded\nrecording into your Editing Space";
            MenuEntries[4].SecondaryTextOffset = (float)CalypsoHelper.Functions.PercentOfWidth(0.3);
            MenuEntries[5].SecondaryText = "Load a sample recording into \nyour Editing Space";
            MenuEntries[5].SecondaryTextOffset = (float)CalypsoHelper.Functions.PercentOfWidth(0.3);

            // The entry is removed by reference and only after the index-based edits, so those
            // indexes still match the layout they were written against.
            MenuEntries.Remove(newSongMenuEntry);
        }

        protected override void SaveSongEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In this screen, saving uses the editing-space song name kept by OnlineMusicRoom.
            SaveLoadManager.OnSaveSong(this, OnlineMusicRoom.editingSpaceSongName, e);
        }

        private void OnSaveDownloadedSong(object sender, PlayerIndexEventArgs e)
        {
            SaveLoadManager.OnSaveDownloadedSong(this);
        }

        protected override void LoadSongEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The three load overrides pass the same false and true flags to SaveLoadManager,
            // along with this screen and the event arguments.
            SaveLoadManager.OnLoadSong(this, false, true, e);
        }

        protected override void OnLoadDownloadedSong(object sender, PlayerIndexEventArgs e)
        {
            SaveLoadManager.OnLoadDownloadedSong(this, false, true, e);
        }

        protected override void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
        {
            SaveLoadManager.OnLoadSampleSong(this, false, true, e);
        }
    }
}
