/*
 * Builds the online menu for finding or creating sharing rooms over Xbox LIVE or system link.
 * Every entry first calls ProfileCheck, which pushes a sign-in screen and runs the entry's
 * continuation only after a profile is signed in and the microphone hasn't been accessed this run.
 * For the LIVE entries, a player other than the lead controller is shown a confirmation box, and
 * the continuation is handed to that box's handler. Browsing stores its session type and player in
 * fields because FindSessions, used as a message-box handler, receives no parameters of its own.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine.GameStateManagement;
using NetworkStateManagement;

namespace JamStudioOnlineScreen
{
    /// <summary>
    /// The online room menu lets the user pick what kind of room to
    /// create. It also provides options for browsing existing rooms,
    /// system link sessions, and telling a friend about the title.
    /// </summary>
    class OnlineMenuScreenJ : MenuScreenWithTellAFriend
    {
        #region Fields

        /// <summary>
        /// Inserted into the screen title and the three room entry labels.
        /// </summary>
        const string roomAdj = "Sharing";
        /// <summary>
        /// Written by OnBrowseRooms and read later by FindSessions.
        /// </summary>
        NetworkSessionType sessionType;
        PlayerIndex playerGoingOnline;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OnlineMenuScreenJ()
            : base("Online " + roomAdj + " Rooms", JamStudio.GameConstants.tellAFriendText)
        {
			// Find Public Rooms
			AddMenuEntry("Find Public " + roomAdj + " Rooms", OnBrowseRooms);

			// Create Public Room
			AddMenuEntry("Create Public " + roomAdj + " Room", OnCreatePublicRoom);

			// Create Private Room
			AddMenuEntry("Create Private " + roomAdj + " Room", OnCreatePrivateRoom);

            // System Link Sessions
            AddMenuEntry("System Link", "Connect to other Xbox 360's on your \n" +
                "home network", OnSystemLink, true);

            // Tell a friend!
            AddTellAFriend(true);

        }


        #endregion

        #region Event Handling


        /// <summary>
        /// Before going to online rooms, check to see if a profile
        /// needs to be signed in or to show the sign in confirmation.
        /// </summary>
        void ProfileCheck(NetworkSessionType sessionType, PlayerIndex playerIndex,
            EventHandler<EventArgs> onProfileSignedIn)
        {
            // The continuation passed in runs only from this ProfileSignedIn handler, never
            // directly.
            ProfileSignInScreen signedInScreen = new ProfileSignInScreen(sessionType);
            signedInScreen.ProfileSignedIn += delegate(object sender, EventArgs e)
                {
                    // Once the microphone has been accessed, online features need a restart, so
                    // the notice replaces the continuation entirely.
                    if (JamStudio.GameConstants.Instance().microphoneAccessed)
                    {
                        ScreenManager.AddNotificationBox("The title must be restarted to access online features.\n\n" +
                            "Please exit to the Dashboard, restart the title,\nand access this option again.  Thank you.");
                    }
                    else
                    {
                        onProfileSignedIn(this, EventArgs.Empty);
                    }
                };
            ScreenManager.AddScreen(signedInScreen, playerIndex);

        }

        /// <summary>
        /// Event handler for the Browse Rooms button
        /// </summary>
        void OnBrowseRooms(object sender, PlayerIndexEventArgs e)
        {
            // Stored before ProfileCheck because FindSessions may run later from the message box
            // and has no access to e.
            playerGoingOnline = e.PlayerIndex;
            sessionType = NetworkSessionType.PlayerMatch;

            ProfileCheck(NetworkSessionType.PlayerMatch,
                         e.PlayerIndex, delegate(object o, EventArgs x)
            {
                // Both branches end in FindSessions; the message box only adds a confirmation step
                // for a non-lead player.
                if (e.PlayerIndex != CalypsoHelper.GameConstants.leadController)
                    ScreenManager.AddMessageBox(CalypsoHelper.Functions.GetGamertag(e.PlayerIndex) + " will be set as lead profile to continue.\n\n" +
                        "Continue?",
                        new EventHandler<PlayerIndexEventArgs>(FindSessions));
                else
                    FindSessions(sender, e);
            });
        }


        void FindSessions(object sender, EventArgs e)
        {
            // Uses the stored player as the one going online and this screen's ControllingPlayer
            // as a separate argument.
            CreateOrFindSessionScreen.FindSessions(ScreenManager, sessionType, playerGoingOnline, ControllingPlayer);
        }

        /// <summary>
        /// Event handler for the Create Public Room button
        /// </summary>
        void OnCreatePublicRoom(object sender, PlayerIndexEventArgs e)
        {
            // Public rooms pass true to RoomSizeMenuScreen; the private-room handler is identical
            // except that it passes false.
            ProfileCheck(NetworkSessionType.PlayerMatch, e.PlayerIndex, delegate(object o, EventArgs x)
                {
                    if (e.PlayerIndex != CalypsoHelper.GameConstants.leadController)
                        ScreenManager.AddMessageBox(CalypsoHelper.Functions.GetGamertag(e.PlayerIndex) + " will be set as lead profile to continue.\n\n" +
                            "Continue?",
                            delegate(object m, PlayerIndexEventArgs p)
                            {
                                // Uses e.PlayerIndex from the outer handler, not the message box's
                                // own argument p.
                                RoomSizeMenuScreen screen = new RoomSizeMenuScreen(NetworkSessionType.PlayerMatch, true);

                                ScreenManager.AddScreen(screen, e.PlayerIndex);                                    
                            });
                    else
                    {
                        RoomSizeMenuScreen screen = new RoomSizeMenuScreen(NetworkSessionType.PlayerMatch, true);

                        ScreenManager.AddScreen(screen, e.PlayerIndex);
                    }
                });
        }


        /// <summary>
        /// Event handler for the Create Private Room button
        /// </summary>
        void OnCreatePrivateRoom(object sender, PlayerIndexEventArgs e)
        {
            // Same flow as the public room, still a PlayerMatch session; only the false flag to
            // RoomSizeMenuScreen differs.
            ProfileCheck(NetworkSessionType.PlayerMatch, e.PlayerIndex, delegate(object o, EventArgs x)
            {
                if (e.PlayerIndex != CalypsoHelper.GameConstants.leadController)
                    ScreenManager.AddMessageBox(CalypsoHelper.Functions.GetGamertag(e.PlayerIndex) + " will be set as lead profile to continue.\n\n" +
                        "Continue?",
                        delegate(object m, PlayerIndexEventArgs p)
                        {
                            RoomSizeMenuScreen screen = new RoomSizeMenuScreen(NetworkSessionType.PlayerMatch, false);

                            ScreenManager.AddScreen(screen, e.PlayerIndex);                                    
                        });
                else
                {
                    RoomSizeMenuScreen screen = new RoomSizeMenuScreen(NetworkSessionType.PlayerMatch, false);

                    ScreenManager.AddScreen(screen, e.PlayerIndex);
                }
            });
        }

        /// <summary>
        /// Event handler for the System Link button
        /// </summary>
        void OnSystemLink(object sender, PlayerIndexEventArgs e)
        {
            // System link skips the lead-controller confirmation and goes straight to a
            // create-or-find screen with sharing-room labels.
            ProfileCheck(NetworkSessionType.SystemLink, e.PlayerIndex, delegate(object o, EventArgs x)
            {
                GameScreen screen = new CreateOrFindSessionScreen(NetworkSessionType.SystemLink, "Create Sharing Room", "Find Sharing Room");

                ScreenManager.AddScreen(screen, e.PlayerIndex);
            });
        }
        #endregion
    }
}
