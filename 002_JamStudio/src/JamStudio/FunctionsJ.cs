using System;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using System.IO;
using NetworkStateManagement;
using JamStudio.Recording;
using CalypsoHelper;
using Microsoft.Xna.Framework.GamerServices;

namespace JamStudio
{
    /// <summary>
    /// This class contains global functions for the game. 
    /// Do Not rename this class or any declarations in it, since this class is necessary for the game.
    /// </summary>
    public static class FunctionsJ
    {
        /// <summary>
        /// This property allows the game to retrieve the type used to serialize a song save game file
        ///     type: Type[]
        /// </summary>
        public static Type SaveType
        {
            get { return GameConstants.Instance().SaveType; }
        }

        /// <summary>
        /// This function allows the game to load a song save game file. 
        /// </summary>
        /// <param name="fileName">The name of the save file to load</param>
        /// <returns>The loaded song save</returns>
        public static ISongSave LoadSaveGame(string fileName)
        {
            return (ISongSave)FileManager.LoadFile(fileName, GameConstants.Instance().SaveType);
        }

        /// <summary>
        /// This function allow the game to load a save game file from an xml file located in the "TitleLocation" folder (usually in the engine's "bin\windows" directory)
        /// </summary>
        /// <param name="fileName">Name of the save file</param>
        /// <returns></returns>
        public static ISongSave LoadSaveGameFromTitleLocation(string fileName)
        {
            return (ISongSave)FileManager.LoadFromTitleLocation(Path.Combine(GameConstants.Instance().TitleLocationSubfolder, fileName), SaveType);
        }

        /// <summary>
        /// Followups with a OUT OF MEMORY notification.  Any initial notifications should be added prior to calling this method so they will appear after the memory notification.
        /// </summary>
        public static void DisplayOutOfMemory()
        {
            ScreenManager.AddNotificationBoxS("OUT OF MEMORY.  You need to delete parts\nof your recording to free up memory.");
        }

        /// <summary>
        /// Brings up the Send Song to Player(s) Menu.
        /// </summary>
        /// <param name="thisScreen"></param>
        public static void OnSendPlayer(GameScreen thisScreen)
        {
            // The default exits two screens, counting the active one.
            OnSendPlayer(thisScreen, 2);
        }

        private static GameScreen thisScreen;
        private static int numScreensToExit;

        /// <summary>
        /// Brings up the Send Song to Player(s) Menu.
        /// </summary>
        /// <param name="thisScreen"></param>
        /// <param name="numScreensToExit">Number of screens to exit up including active screen.</param>
        public static void OnSendPlayer(GameScreen thisScreen, int numScreensToExit)
        {
            // Stored in statics because DelegateSendSong is invoked later by the player list and
            // has no other way to reach the screen.
            FunctionsJ.thisScreen = thisScreen;
            FunctionsJ.numScreensToExit = numScreensToExit;

            if (RecordingEditor.Song == null || RecordingEditor.Song.IsEmpty)
            {
                thisScreen.ScreenManager.AddNotificationBox("You have no recording in your Editing Space to share.  \nPlease load a recording first.");
                return;
            }

            // Checked after the song check, so an empty song is reported even when the room is
            // empty.
            if (LobbyObject.NetworkSession.RemoteGamers.Count == 0)
            {
                thisScreen.ScreenManager.AddNotificationBox("There is no one in the room to send your recording to!");
                return;
            }

            PlayerListMenuScreen playerSelect = new PlayerListMenuScreen("Send Recording", LobbyObject.NetworkSession.RemoteGamers, new PlayerListMenuScreen.Method(DelegateSendSong));
            thisScreen.ScreenManager.AddScreen(playerSelect, thisScreen.ControllingPlayer);
        }

        private static void DelegateSendSong(NetworkGamer gamer, PlayerIndex playerIndex)
        {
            // The song is not sent here; only the flag and recipient are set, for the online music
            // room to act on.
            JamStudioOnlineScreen.OnlineMusicRoom.sendSongShareRequest = true;
            JamStudioOnlineScreen.OnlineMusicRoom.sendSongRecipient = gamer;

            PlayerListMenuScreen.ExitFlag = true;

            // Exits the number of screens given to the latest OnSendPlayer call.
            thisScreen.ExitScreenAndParents(numScreensToExit);
        }

        /// <summary>
        /// Common handler for OnNameSong.  Shows the keyboard, or returns the requesting player if the Guide is already visible.
        /// </summary>
        /// <param name="e"></param>
        public static void OnNameSong(PlayerIndexEventArgs e, out PlayerIndex? keyboardRequested)
        {
            // Only one Guide can be shown at a time; when it is busy, the caller gets the player
            // back and can open the keyboard later.
            if (!Guide.IsVisible)
            {
                ShowKeyboard(e.PlayerIndex);
                keyboardRequested = null;
            }
            else
            {
                keyboardRequested = e.PlayerIndex;
            }
        }

        public static void ShowKeyboard(PlayerIndex playerIndex)
        {
            Guide.BeginShowKeyboardInput(playerIndex, "", "Enter song name:",
                JamStudioOnlineScreen.OnlineMusicRoom.editingSpaceSongName, OnSongNameEntered, null);
        }

        private static void OnSongNameEntered(IAsyncResult result)
        {
            // Null means the player cancelled, and the current name is then kept.
            string viewScreenTitle = Guide.EndShowKeyboardInput(result);

            if (viewScreenTitle != null)
                JamStudioOnlineScreen.OnlineMusicRoom.editingSpaceSongName = viewScreenTitle;
        }
    }
}
