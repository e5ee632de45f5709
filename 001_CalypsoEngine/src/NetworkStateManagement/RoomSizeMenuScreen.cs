/*
 * Lets the player pick 8, 4 or 2 players, then hosts a network session of that size. CreateSession
 * starts an asynchronous create and shows a busy screen. When that finishes, the session is
 * completed, wrapped by NetworkSessionComponent, and a lobby screen is shown. An exception at
 * either stage becomes a network error screen instead of propagating.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
#endregion

namespace NetworkStateManagement
{
    public class RoomSizeMenuScreen : CalypsoEngine.GameStateManagement.MenuScreen
    {
        #region Variables
        NetworkSessionType sessionType;
        /// <summary>
        /// False makes every slot but one private.
        /// </summary>
        bool publicSession;
        #endregion

        #region Initialization
        public RoomSizeMenuScreen(NetworkSessionType sessionType, bool publicSession) 
            : base("Choose Room Size")
        {
            this.sessionType = sessionType;
            this.publicSession = publicSession;

            AddMenuEntry("8 Players", OnEightPlayers);
            AddMenuEntry("4 Players", OnFourPlayers);
            AddMenuEntry("2 Players", OnTwoPlayers);
        }
        #endregion
        #region Handle Input
        void OnEightPlayers(object sender, PlayerIndexEventArgs e)
        {
            CreateSession(8);
        }
        void OnFourPlayers(object sender, PlayerIndexEventArgs e)
        {
            CreateSession(4);
        }
        void OnTwoPlayers(object sender, PlayerIndexEventArgs e)
        {
            CreateSession(2);
        }
        void CreateSession(int roomSize)
        {
            try
            {
                // ControllingPlayer.Value throws when no controlling player is set; the catch
                // below turns that into an error screen too.
                IEnumerable<SignedInGamer> gamers = NetworkSessionComponent.ChooseGamers(sessionType, ControllingPlayer.Value);

                int privateSlots;
                if (publicSession)
                {
                    privateSlots = 0;
                }
                else
                {
                    // Reserves every slot but the host's: a 4-player private room gets 3 private
                    // slots, while public rooms keep none.
                    privateSlots = roomSize - 1;
                }

                // Returns at once; the busy screen waits on asyncResult and raises
                // OperationCompleted.
                IAsyncResult asyncResult = NetworkSession.BeginCreate(sessionType, gamers, roomSize, privateSlots, null, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);

                busyScreen.OperationCompleted += CreateSessionOperationCompleted;

                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }
            catch (Exception exception)
            {
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(exception);
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }

        protected virtual void CreateSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                NetworkSession session = NetworkSession.EndCreate(e.AsyncResult);
                // Lets another player take over hosting if the host leaves.
                session.AllowHostMigration = true;

                NetworkSessionComponent.Create(ScreenManager, session);

                // Chooses between a loading screen that clears existing screens before the lobby,
                // or stacking the lobby on top of them.
                if (GameConstants.Instance().ClearScreensOnEnterLobby)
                {
                    LoadingScreen.Load(ScreenManager, true, null, ScreenManager.LobbyScreenType, session);
                }
                else
                {
                    ScreenManager.AddScreen(ScreenManager.LobbyScreenType, null, session);
                }
            }
            catch (Exception exception)
            {
                // Failures from EndCreate or lobby setup land here.
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(exception);
                ScreenManager.AddScreen(errorScreen, ControllingPlayer);
            }
        }
        #endregion
    }
}
