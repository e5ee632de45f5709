/*
 * Drives the load and save dialogs for recordings. A load request stores its screen, its
 * destination and its storage flags in static fields, then opens a load screen. When a save is
 * chosen, a loading popup reads the file and hands the song to the recording editor, and
 * afterwards either gameplay opens or the gameplay screen's children close. Because those fields
 * are shared, a second load started before the first completes overwrites them. Saving checks that
 * a song exists, formats its length as m:ss and opens a save screen with a default name and an
 * overwrite rule.
 */
using CalypsoEngine.GameStateManagement;

namespace JamStudio
{
    static class SaveLoadManager
    {
        private delegate void LoadSongResult(SaveLoad.SaveGameDescription saveGameDescription);

        /// <summary>
        /// Set by DoLoad and read later by the callbacks, which receive no other context.
        /// </summary>
        private static GameScreen thisScreen;
        private static bool goToGameplay;
        private static bool online;
        /// <summary>
        /// When true, LoadThread reads from the title location; only the sample-song path sets it.
        /// </summary>
        private static bool useTitleLocation = false;

        /// <summary>
        /// The confirmation message depends on whether the load leads to gameplay; saveType,
        /// saveTypeName and the title-location flag go to the load screen unchanged.
        /// </summary>
        private static void DoLoad(GameScreen thisScreen, bool goToGameplay, bool online, PlayerIndexEventArgs e, string saveType,
            string saveTypeName, bool useTitleLocation)
        {
            SaveLoadManager.thisScreen = thisScreen;
            SaveLoadManager.goToGameplay = goToGameplay;
            SaveLoadManager.online = online;
            SaveLoadManager.useTitleLocation = useTitleLocation;
            string message;
            if (goToGameplay) message = "Do you want to load this recording?";
            else message = "Are you sure you want to load this recording?  \nAny unsaved recording will be lost.";
            SaveLoad.LoadGameScreen s = new SaveLoad.LoadGameScreen(message, saveType, saveTypeName, useTitleLocation);
            s.LoadingSaveGame += loadGameScreen_LoadingSaveGame;
            thisScreen.ScreenManager.AddScreen(s, e.PlayerIndex);
        }

        public static void OnLoadSong(GameScreen thisScreen, bool goToGameplay, PlayerIndexEventArgs e)
        {
            OnLoadSong(thisScreen, goToGameplay, false, e);
        }

        public static void OnLoadSong(GameScreen thisScreen, bool goToGameplay, bool online, PlayerIndexEventArgs e)
        {
            DoLoad(thisScreen, goToGameplay, online, e, "Song", "Recording", false);
        }

        public static void OnLoadDownloadedSong(GameScreen thisScreen, bool goToGameplay, PlayerIndexEventArgs e)
        {
            OnLoadDownloadedSong(thisScreen, goToGameplay, false, e);
        }

        public static void OnLoadDownloadedSong(GameScreen thisScreen, bool goToGameplay, bool online, PlayerIndexEventArgs e)
        {
            DoLoad(thisScreen, goToGameplay, online, e, "DownloadedSong", "Downloaded Recording", false);
        }

        /// <summary>
        /// Passed to the loading popup as its operation. It reads the save either from the title
        /// location or through FunctionsJ.LoadSaveGame, and on success gives the song to the editor
        /// and shows a message naming the chapter; it returns false when the load yields null.
        /// </summary>
        private static bool LoadThread(object data)
        {
            SaveLoad.SaveGameDescription saveGameDescription = (SaveLoad.SaveGameDescription)data;
            Recording.ISongSave ss;
            if (useTitleLocation)
            {
                ss = FunctionsJ.LoadSaveGameFromTitleLocation(saveGameDescription.FileName);
            }
            else
            {
                ss = FunctionsJ.LoadSaveGame(saveGameDescription.FileName);
            }
            if (ss != null)
            {
                Recording.RecordingEditor.SetSong(ss);
                CalypsoHelper.Text.DisplayMessage(saveGameDescription.ChapterName + " loaded " + "for playback.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs once a save is chosen. For online loads, the chapter name becomes the editing space
        /// song name before the popup is added.
        /// </summary>
        static void loadGameScreen_LoadingSaveGame(SaveLoad.SaveGameDescription saveGameDescription)
        {
            if (online)
            {
                JamStudioOnlineScreen.OnlineMusicRoom.editingSpaceSongName = saveGameDescription.ChapterName;
            }
            LoadingPopUpScreen loadMessageSc = new LoadingPopUpScreen(
                LoadThread,
                saveGameDescription
            );
            loadMessageSc.OperationCompleted += GoToGameplay;
            thisScreen.ScreenManager.AddScreen(loadMessageSc, null);
        }

        public static void OnLoadSampleSong(GameScreen thisScreen, bool goToGameplay, PlayerIndexEventArgs e)
        {
            OnLoadSampleSong(thisScreen, goToGameplay, false, e);
        }

        public static void OnLoadSampleSong(GameScreen thisScreen, bool goToGameplay, bool online, PlayerIndexEventArgs e)
        {
            // Sample songs use the ordinary "Song" type but load from the title location.
            DoLoad(thisScreen, goToGameplay, online, e, "Song", "Sample Recording", true);
        }

        /// <summary>
        /// Runs when the popup completes: it either loads the gameplay screen behind a loading
        /// screen or removes the gameplay screen's child screens.
        /// </summary>
        private static void GoToGameplay(object sender, NetworkStateManagement.OperationCompletedEventArgs e)
        {
            if (goToGameplay) LoadingScreen.Load(thisScreen.ScreenManager, null, ScreenManager.GameplayScreenType);
            else thisScreen.ScreenManager.RemoveChildren(ScreenManager.GameplayScreen);
        }

        /// <summary>
        /// The cast binds before the modulo, so 125.7 gives 5 seconds and 2 minutes, formatted as
        /// "2:05".
        /// </summary>
        private static string SongLengthString(double songLength)
        {
            // Construct string for length of song
            int songSeconds = (int)songLength % 60;
            string seconds;
            if (songSeconds < 10)
                seconds = "0" + songSeconds.ToString();
            else
                seconds = songSeconds.ToString();
            int songMins = (int)songLength / 60;
            return songMins + ":" + seconds;
        }

        /// <summary>
        /// A null name falls back to "Recording" as the default text.
        /// </summary>
        private static SaveLoad.SaveGameScreen.ScreenText GenerateScreenText(string songName)
        {
            SaveLoad.SaveGameScreen.ScreenText screenText;
            screenText.title = "Save Recording";
            screenText.instructionToUser = "Enter your recording name";
            if (songName == null)
                screenText.defaultText = "Recording"; // the music room doesn't know about the chapter name
            else screenText.defaultText = songName;
            return screenText;
        }

        /// <summary>
        /// An empty editor song shows a notice instead of a save screen. When songName is null, the
        /// save screen is told to prevent overwriting.
        /// </summary>
        public static void OnSaveSong(GameScreen sender, string songName, PlayerIndexEventArgs e)
        {
            if (!Recording.RecordingEditor.Song.IsEmpty)
            {
                double songLength = Recording.RecordingEditor.Song.SongLength;
                // Despite its name, this holds the full m:ss length.
                string seconds = SongLengthString(songLength);

                // Set up the screen text
                SaveLoad.SaveGameScreen.ScreenText screenText = GenerateScreenText(songName);

                bool preventOverwrite = (songName == null);
                sender.ScreenManager.AddScreen(new SaveLoad.SaveGameScreen(Recording.RecordingEditor.Song,
                    Recording.RecordingEditor.Song.Size,
                    seconds, screenText,
                    "Song", "Recording",
                    preventOverwrite),
                    e.PlayerIndex
                );
            }
            else
            {
                string message = "No recording to save.  \nPress X during gameplay to start recording.";
                NotificationBoxScreen sc = new NotificationBoxScreen(message);
                sender.ScreenManager.AddScreen(sc, sender.ControllingPlayer);
            }
        }

        public static void OnSaveDownloadedSong(GameScreen sender)
        {
            // Saves the song held by the online room's playback editor under the "DownloadedSong"
            // type, offering the share space song name as the default and allowing overwrite; a
            // missing or empty song shows a notice instead.
            Recording.ISongSave ss = JamStudioOnlineScreen.OnlineMusicRoom.playbackEditor.Song;
            if(ss != null && !ss.IsEmpty)
            {
                double songLength = ss.SongLength;
                string seconds = SongLengthString(songLength);

                // Set up the screen text
                SaveLoad.SaveGameScreen.ScreenText screenText = GenerateScreenText(JamStudioOnlineScreen.OnlineMusicRoom.shareSpaceSongName);
                sender.ScreenManager.AddScreen(new SaveLoad.SaveGameScreen(ss,
                   ss.Size,
                   seconds, screenText,
                   "DownloadedSong", "Downloaded Recording",
                   false),
                   sender.ControllingPlayer
               );
            }
            else
            {
                sender.ScreenManager.AddNotificationBox("There is no recording in your Share Space.  \n" +
                    "Someone must send you a recording first.");
            }
        }
    }
}
