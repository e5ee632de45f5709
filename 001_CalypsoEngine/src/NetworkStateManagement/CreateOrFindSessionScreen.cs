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
            try
            {
                IEnumerable<SignedInGamer> gamers = NetworkSessionComponent.ChooseGamers(sessionType, e.PlayerIndex);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(
                    NetworkSession.BeginFind(sessionType, gamers, null, null, null));
                busyScreen.OperationCompleted += FindSessionsOperationCompleted;

                ScreenManager.AddScreen(busyScreen, e.PlayerIndex);
            }
            catch (Exception exception)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(exception), e.PlayerIndex);
            }
        }

        /// <summary>
        /// Shows the sessions found, or says that there were none.
        /// </summary>
        void FindSessionsOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            GameScreen screen;

            try
            {
                AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(e.AsyncResult);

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
                screen = new NetworkErrorScreen(exception);
            }

            ScreenManager.AddScreen(screen, ControllingPlayer);
        }
    }
}
