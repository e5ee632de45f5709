/*
 * Pause submenu for an online music room that offers sharing, renaming, gamercards, kicking and
 * friend invites. Entries are inserted by a running index, so the host-only Kick Player entry can
 * shift Invite Friends without breaking the index-based edits after it. Friend-list and keyboard
 * requests held in the nullable fields are shown from Update once the Guide is not visible.
 * Kicking runs in three steps: a player list, a confirmation box, then removal of the chosen
 * gamer's machine from the session.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoEngineGraphics;
using CalypsoHelper;
using JamStudio;
using NetworkStateManagement;

namespace JamStudioOnlineScreen
{
    class OnlinePauseSubMenuScreen : MenuScreenWithTellAFriend
    {
        /// <summary>
        /// Non-null means a request is waiting for the Guide to close; Update clears it once shown.
        /// </summary>
        private PlayerIndex? friendListRequested = null;
        private PlayerIndex? keyboardRequested = null;

        /// <summary>
        /// Gamer picked in the kick list, kept until the confirmation box answers.
        /// </summary>
        private NetworkGamer kickMe;

        public OnlinePauseSubMenuScreen()
            :base("Share Etc.", JamStudio.GameConstants.tellAFriendText)
        {
            float spacer = Functions.PercentOfWidth(.28);
            int count = 0;
            // Post-increment means MenuEntries[count - 1] on the following lines is the entry just
            // inserted.
            InsertMenuEntry("Share Your Recording", "Send your recording\nto others in the room", spacer, OnShareSong, count++);
            MenuEntries[count - 1].Spacer = true;
            InsertMenuEntry("Rename your Recording", OnNameSong, count++);
            InsertMenuEntry("View Gamercards", OnViewGamercards, count++);
            MenuEntries[count - 1].Spacer = true;

            // Only offered when the first local gamer is the session host.
            if (LobbyObject.NetworkSession.LocalGamers[0].IsHost)
            {
                InsertMenuEntry("Kick Player", OnKickPlayer, count++);
            }
            // Inserted at count without incrementing, so the MenuEntries[count] edits below reach
            // Invite Friends whether or not Kick Player was added; count advances afterwards.
            InsertMenuEntry("Invite Friends", "Invite your friends to the room", 0, OnInviteFriends, count);
            MenuEntries[count].Spacer = true;

            // Outside PlayerMatch sessions the entry stays listed but inactive, with text saying
            // why.
            if (LobbyObject.NetworkSession.SessionType != NetworkSessionType.PlayerMatch)
            {
                MenuEntries[count].IsActive = false;
                MenuEntries[count].SecondaryText = "Unavailable in System Link mode.";
                MenuEntries[count].UnavailableText = "This option is only available in Xbox LIVE sessions.";
            }
            count++;

            AddTellAFriend(false);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            if (friendListRequested != null && !Guide.IsVisible)
            {
                ShowFriendsList((PlayerIndex)friendListRequested);
                friendListRequested = null;
            }

            if (keyboardRequested != null && !Guide.IsVisible)
            {
                JamStudio.FunctionsJ.ShowKeyboard((PlayerIndex)keyboardRequested);
                keyboardRequested = null;
            }
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private void OnShareSong(object sender, PlayerIndexEventArgs e)
        {
            JamStudio.FunctionsJ.OnSendPlayer(this);
        }

        private void OnNameSong(object sender, PlayerIndexEventArgs e)
        {
            // OnNameSong fills keyboardRequested through its out parameter, and Update shows a
            // non-null value once the Guide closes.
            JamStudio.FunctionsJ.OnNameSong(e, out keyboardRequested);
        }

        private void OnRealTimeJam(object sender, PlayerIndexEventArgs e)
        {
            // With remote gamers present, this sets a static flag on OnlineMusicRoom and closes
            // this screen and its parent; otherwise it only shows a notice.
            if (LobbyObject.NetworkSession.RemoteGamers.Count > 0)
            {
                OnlineMusicRoom.realTimeJamRequest = true;
                ExitScreenAndParent();
            }
            else
            {
                ScreenManager.AddNotificationBox("There is no one in the room to jam with!");
            }
        }

        private void OnStopJam(object sender, PlayerIndexEventArgs e)
        {
            OnlineMusicRoom.StopJamFlag = true;
            ExitScreenAndParent();
        }

        private void OnViewGamercards(object sender, PlayerIndexEventArgs e)
        {
            PlayerListMenuScreen screen = new PlayerListMenuScreen("View Gamercards", LobbyObject.NetworkSession.AllGamers, DelegateViewGamerCard);
            ScreenManager.AddScreen(screen, ControllingPlayer);
        }

        private void DelegateViewGamerCard(NetworkGamer gamer, PlayerIndex playerIndex)
        {
            // Does nothing while the Guide is already showing.
            if (!Guide.IsVisible)
            {
                ShowGamerCard(gamer, playerIndex);
            }
        }

        /// <summary>
        /// Displays the gamer card for the given network gamer.
        /// </summary>
        private void ShowGamerCard(NetworkGamer gamer, PlayerIndex playerIndex)
        {
            //Can't display a gamertag if not signed in.
            SignedInGamer signinGamer = Functions.SignedInGamerAt(playerIndex);
            if (signinGamer != null && (signinGamer.IsSignedInToLive))
            {
                // Any exception from Guide.ShowGamerCard is reported as the user having no
                // gamercard.
                try
                {
                    Guide.ShowGamerCard(playerIndex, gamer);
                }
                catch
                {
                    ScreenManager.AddNotificationBox("This user does not have a gamercard.");
                }
            }
            else
            {
                ScreenManager.AddNotificationBox("Please use a controller signed \ninto Xbox LIVE to view gamercards.");
            }
        }

        private void OnKickPlayer(object sender, PlayerIndexEventArgs e)
        {
            GamerCollection<NetworkGamer> remoteGamers = LobbyObject.NetworkSession.RemoteGamers;
            if (remoteGamers.Count > 0)
            {
                PlayerListMenuScreen screen = new PlayerListMenuScreen("Kick Player", remoteGamers, DelegateKickPlayer);
                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
            else
            {
                ScreenManager.AddNotificationBox("There is no one in the room to kick.");
            }
        }

        private void DelegateKickPlayer(NetworkGamer gamer, PlayerIndex playerIndex)
        {
            // Stored so that OnConfirmKick knows whom to remove once the message box is accepted.
            kickMe = gamer;
            ScreenManager.AddMessageBox("Are you sure you want to kick " + gamer.Gamertag + "?",
                    OnConfirmKick, ControllingPlayer);
        }

        private void OnConfirmKick(object sender, PlayerIndexEventArgs e)
        {
            // Removing the machine takes every gamer on it out of the session, not only the one
            // picked.
            kickMe.Machine.RemoveFromSession();
            PlayerListMenuScreen.ExitFlag = true;
        }

        private void OnInviteFriends(object sender, PlayerIndexEventArgs e)
        {
            // While the Guide is open, the request is kept in friendListRequested for Update to
            // show later.
            if (!Guide.IsVisible)
            {
                ShowFriendsList(e.PlayerIndex);
            }
            else
            {
                friendListRequested = e.PlayerIndex;
            }
        }

        private void ShowFriendsList(PlayerIndex playerIndex)
        {
            // Only the first local gamer's controller may open the friends list; any other
            // controller gets a notice naming that gamer's gamertag.
            SignedInGamer hostGamer = LobbyObject.NetworkSession.LocalGamers[0].SignedInGamer;

            if (playerIndex == hostGamer.PlayerIndex)
            {
                Guide.ShowFriends(playerIndex);
            }
            else
            {
                NotificationBoxScreen warning =
                    new NotificationBoxScreen("Please use " + hostGamer.Gamertag + "'s controller to invite friends.");

                ScreenManager.AddScreen(warning, null);
            }
        }
    }
}
