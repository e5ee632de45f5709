#region File Description
//-----------------------------------------------------------------------------
// LoadMenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;
using JamStudio;
#endregion

namespace JamStudioScreen
{
    /// <summary>
    /// The load menu lets the user load a saved, downloaded or sample song.
    /// </summary>
    class LoadMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public LoadMenuScreen()
            : base("Load")
        {
            // Each load entry opens a file picker; the handlers differ only in the folder and
            // caption strings passed to it and in where the file is read from.
            AddMenuEntry( "Load Song", OnLoadSong);
            AddMenuEntry("Load Downloaded Song", OnLoadDownloadedSong);
            AddMenuEntry("Load Sample Song", OnLoadSampleSong);
            AddBackOption();
        }

        /// <summary>
        /// The warning text goes to the picker because loading replaces the current song, and
        /// anything not yet saved is lost.
        /// </summary>
        void OnLoadSong(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this song?  \nAny unsaved song will be lost.";
            SaveLoad.LoadGameScreen loadGameScreen = new SaveLoad.LoadGameScreen(message, "Song", "Song");
            // The picker calls the handler with the chosen save's description, and the handler
            // reads the actual song file.
            loadGameScreen.LoadingSaveGame += new SaveLoad.LoadGameScreen.LoadingSaveGameHandler(loadGameScreen_LoadingSaveGame);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void OnLoadDownloadedSong(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this song?  \nAny unsaved song will be lost.";
            // Downloaded songs use the same result handler as saved songs, so both are read
            // through LoadFile from the user's storage.
            SaveLoad.LoadGameScreen loadGameScreen = new SaveLoad.LoadGameScreen(message, "DownloadedSong", "Downloaded Song");
            loadGameScreen.LoadingSaveGame += new SaveLoad.LoadGameScreen.LoadingSaveGameHandler(loadGameScreen_LoadingSaveGame);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void loadGameScreen_LoadingSaveGame(SaveLoad.SaveGameDescription saveGameDescription)
        {
            // The file is deserialized as a SongSave. A null result means nothing happens and the
            // user stays on this screen.
            SongSave songSave = (SongSave)CalypsoHelper.FileManager.LoadFile(saveGameDescription.FileName,
                                        typeof(SongSave));

            if (songSave != null)
            {
                // Here the song is handed to the editor before the switch to gameplay is started.
                RecordingEditor.SetSong(songSave);
                CalypsoHelper.Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");
                GoToGameplay();
            }
        }

        void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this song?  \nAny unsaved song will be lost.";
            
            // The extra true argument marks this picker as a sample list, which is read from the
            // title location rather than from user storage.
            SaveLoad.LoadGameScreen loadGameScreen = new SaveLoad.LoadGameScreen(message, "Song", "Sample Song",true);

            loadGameScreen.LoadingSaveGame += new SaveLoad.LoadGameScreen.LoadingSaveGameHandler(LoadSampleSongResult);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void LoadSampleSongResult(SaveLoad.SaveGameDescription saveGameDescription)
        {
            // The file name from the picker is combined with the title-location subfolder to build
            // the path for the bundled sample song.
            SongSave songSave = (SongSave)CalypsoHelper.FileManager.LoadFromTitleLocation(
                System.IO.Path.Combine(GameConstants.Instance().TitleLocationSubfolder,saveGameDescription.FileName),
                typeof(SongSave));
            if (songSave != null)
            {
                // On this path, the gameplay load is started before SetSong is called, the reverse
                // of the saved-song path at 752.
                GoToGameplay();
                RecordingEditor.SetSong(songSave);
                CalypsoHelper.Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");
            }
        }

        void GoToGameplay()
        {
            // The gameplay screen is loaded with no controlling player, so input from any player
            // is accepted.
            LoadingScreen.Load(ScreenManager, null, ScreenManager.GameplayScreenType);
        }

        #endregion
    }
}
