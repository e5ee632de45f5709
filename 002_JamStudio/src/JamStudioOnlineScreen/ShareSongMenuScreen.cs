#region File Description
//-----------------------------------------------------------------------------
// ShareSongMenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;

// XNA 4.0 compatibility
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

using JamStudio;
using JamStudio.Screen;
using JamStudio.Recording;

using NetworkStateManagement;
#endregion

namespace JamStudioOnlineScreen
{
    class ShareSongMenuScreen : MenuScreen
    {
        private PlayerIndex? keyboardRequested = null; //null for no kb requested, playerindex 1 for single player, or requester's index for network play.
        /// <summary>
        /// The menu has three entries, which share a song, send it to one player, or name it.
        /// </summary>
        public ShareSongMenuScreen()
            : base("Share Song")
        {
            this.AddMenuEntry("Send to everyone", OnSendEveryone);
            this.AddMenuEntry("Send to specific player", OnSendPlayer);
            this.AddMenuEntry("Name your song", OnNameSong);
        }

        private void OnSendEveryone(Object sender, PlayerIndexEventArgs e)
        {
            // The null test comes first so that the short-circuit skips IsEmpty when no song is
            // loaded.
            if (RecordingEditor.Song == null || RecordingEditor.Song.IsEmpty)
            {
                ScreenManager.AddNotificationBox("You have no song in your Editing Space to share.  \nPlease compose or load a song first.");
            }
            else if (LobbyObject.NetworkSession.RemoteGamers.Count == 0)
            {
                ScreenManager.AddNotificationBox("There is no one in the room to send your song to!");
            }
            else
            {
                // The share request is recorded in static fields of OnlineMusicRoom rather than
                // being sent from this screen. A null recipient goes with the send-to-everyone
                // choice.
                OnlineMusicRoom.sendSongShareRequest = true;
                OnlineMusicRoom.sendSongRecipient = null;
                ExitScreenAndParents(3);
            }
        }

        private void OnSendPlayer(Object sender, PlayerIndexEventArgs e)
        {
            FunctionsJ.OnSendPlayer(this);
        }

        private void OnNameSong(Object sender, PlayerIndexEventArgs e)
        {
            // FunctionsJ sets keyboardRequested through the out parameter. The keyboard is not
            // shown here but on a later Update.
            FunctionsJ.OnNameSong(e, out keyboardRequested);
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // XNA cannot show keyboard input while the Guide is visible, so the request waits for
            // a frame where it is hidden. It is then cleared, so the keyboard opens once per
            // request.
            if (keyboardRequested != null && !Guide.IsVisible)
            {
                FunctionsJ.ShowKeyboard((PlayerIndex)keyboardRequested);
                keyboardRequested = null;
            }
            // The base update runs every frame, whether or not a keyboard request is pending.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        
    }
}
