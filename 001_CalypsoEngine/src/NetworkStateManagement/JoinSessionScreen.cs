/*
 * Turns each session a search found into one menu entry. When one is picked, it joins that session
 * behind a busy screen, creates the session component and opens the lobby. This screen owns the
 * collection it is given, which is disposed once a join succeeds or when the player backs out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace NetworkStateManagement
{
    /// <summary>
    /// Lists the sessions a search found, by their host, and joins the one chosen; the lobby
    /// screen then opens on the joined session.
    /// </summary>
    public class JoinSessionScreen : MenuScreen
    {
        AvailableNetworkSessionCollection availableSessions;

        public JoinSessionScreen(AvailableNetworkSessionCollection availableSessions)
            : base(Resources.JoinSession)
        {
            this.availableSessions = availableSessions;

            // A session with 3 gamers and 5 open public slots reads as its host's gamertag
            // followed by (3/8).
            foreach (AvailableNetworkSession availableSession in availableSessions)
                AddMenuEntry(availableSession.HostGamertag + " (" + availableSession.CurrentGamerCount + "/" +
                             (availableSession.CurrentGamerCount + availableSession.OpenPublicGamerSlots) + ")",
                             OnJoinSession);

            AddBackOption();
        }

        void OnJoinSession(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                // SelectedEntry indexes the collection directly, which holds because the entries
                // were added in the collection's order, ahead of the back option.
                NetworkBusyScreen busyScreen = new NetworkBusyScreen(
                    NetworkSession.BeginJoin(availableSessions[SelectedEntry], null, null));
                busyScreen.OperationCompleted += JoinSessionOperationCompleted;

                ScreenManager.AddScreen(busyScreen, e.PlayerIndex);
            }
            catch (Exception exception)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(exception), e.PlayerIndex);
            }
        }

        void JoinSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                NetworkSession networkSession = NetworkSession.EndJoin(e.AsyncResult);

                NetworkSessionComponent.Create(ScreenManager, networkSession);

                // The collection is disposed only after the join and the component creation
                // succeed; if either throws, the collection is left as it was.
                availableSessions.Dispose();

                if (GameConstants.Instance().ClearScreensOnEnterLobby)
                    LoadingScreen.Load(ScreenManager, true, null, ScreenManager.LobbyScreenType, networkSession);
                else
                    ScreenManager.AddScreen(ScreenManager.LobbyScreenType, null, networkSession);
            }
            catch (Exception exception)
            {
                ScreenManager.AddScreen(new NetworkErrorScreen(exception), ControllingPlayer);
            }
        }

        /// <summary>
        /// Backing out is the other path that disposes the collection.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            availableSessions.Dispose();
            base.OnCancel(playerIndex);
        }
    }
}
