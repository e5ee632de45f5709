using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine.GameStateManagement;

namespace NetworkStateManagement
{
    /// <summary>
    /// Offers to create a session of one type, through the room size menu, or to find the
    /// sessions of that type and join one of them.
    /// </summary>
    public class CreateOrFindSessionScreen : MenuScreen
    {
        NetworkSessionType sessionType;

        public CreateOrFindSessionScreen(NetworkSessionType sessionType)
            : this(sessionType, Resources.CreateSession, Resources.FindSessions)
        {
        }

        public CreateOrFindSessionScreen(NetworkSessionType sessionType, string createText, string findText)
            : base(sessionType == NetworkSessionType.SystemLink ? Resources.SystemLink : Resources.PlayerMatch)
        {
            this.sessionType = sessionType;

            AddMenuEntry(createText, OnCreateSession);
            AddMenuEntry(findText, OnFindSessions);
            AddBackOption();
        }

        void OnCreateSession(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new RoomSizeMenuScreen(sessionType, true), e.PlayerIndex);
        }

        void OnFindSessions(object sender, PlayerIndexEventArgs e)
        {
            FindSessions(ScreenManager, sessionType, e.PlayerIndex, e.PlayerIndex);
        }

        /// <summary>
        /// Searches for sessions of a type for the player going online: a busy screen while the
        /// search runs, then the sessions found, or a message that there were none.
        /// </summary>
        public static void FindSessions(ScreenManager screenManager, NetworkSessionType sessionType,
                                        PlayerIndex playerGoingOnline, PlayerIndex? controllingPlayer)
        {
            try
            {
                // Start asynchronously finding a session.
                IEnumerable<SignedInGamer> gamers =
                    NetworkSessionComponent.ChooseGamers(sessionType, playerGoingOnline);

                // Any exception from choosing gamers or starting the search goes to the network
                // error screen instead of leaving the menu.
                IAsyncResult result =
                    NetworkSession.BeginFind(sessionType, gamers, null, null, null);

                // Go and display the animated 'searching for sessions' screen.
                NetworkBusyScreen networkBusyScreen = new NetworkBusyScreen(result);

                // The busy screen owns the async result and raises this event when the find
                // finishes, which is where EndFind is called.
                networkBusyScreen.OperationCompleted += delegate(object sender, OperationCompletedEventArgs e)
                {
                    FindSessionsOperationCompleted(screenManager, controllingPlayer, e);
                };

                screenManager.AddScreen(networkBusyScreen, controllingPlayer);
            }
            catch (Exception exception)
            {
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(exception);

                screenManager.AddScreen(errorScreen, controllingPlayer);
            }

        }

        /// <summary>
        /// Event handler for when the asynchronous FindSession operation completes.
        /// </summary>
        static void FindSessionsOperationCompleted(ScreenManager screenManager, PlayerIndex? controllingPlayer, OperationCompletedEventArgs e)
        {
            GameScreen screen;

            try
            {
                // End the find.
                AvailableNetworkSessionCollection availableSessions =
                    NetworkSession.EndFind(e.AsyncResult);

                // An empty collection is disposed here because no screen takes it; a non-empty one
                // is handed to JoinSessionScreen.
                if (availableSessions.Count == 0)
                {
                    availableSessions.Dispose();

                    screen = new NotificationBoxScreen(Resources.NoSessionsFound);
                }
                else
                {
                    screen = new JoinSessionScreen(availableSessions);
                }
            }
            catch (Exception exception)
            {
                // EndFind rethrows failures from the async search, so they surface here as an
                // error screen.
                screen = new NetworkErrorScreen(exception);
            }

            // Exactly one screen is always added, whether sessions were found, none were found, or
            // the find failed.
            screenManager.AddScreen(screen, controllingPlayer);
        }
    }
}
