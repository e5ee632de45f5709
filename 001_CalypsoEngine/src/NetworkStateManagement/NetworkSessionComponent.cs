#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace NetworkStateManagement
{
    /// <summary>
    /// Owns one NetworkSession. Create registers it as a game service and adds this component;
    /// Dispose undoes both and disposes the session.
    /// </summary>
    public class NetworkSessionComponent : GameComponent
    {
        public const int MaxGamers = 8;
        /// <summary>
        /// At 1, the leader already fills the list in ChooseGamers, so no other local gamer is
        /// added.
        /// </summary>
        public const int MaxLocalGamers = 1;

        private NetworkSession networkSession;
        private string sessionEndMessage;
        /// <summary>
        /// Stored statically because JoinInvitedOperationBegin takes no arguments and may run
        /// later, after the boot screen.
        /// </summary>
        private static PlayerIndex invitedPlayer;

        public delegate void Method(string gamerTag);

        /// <summary>
        /// Cleared when the session raises SessionEnded, so both must be set again for each new
        /// session.
        /// </summary>
        static Method onGamerJoin;
        static Method onGamerLeave;

        /// <summary>
        /// Shared by all instances. It is overwritten by the constructor and by InviteAccepted, and
        /// read by LeaveSession and ReturnToMainMenu.
        /// </summary>
        static ScreenManager screenManager;


        /// <summary>
        /// Constructor.
        /// </summary>
        private NetworkSessionComponent(ScreenManager screenManager, NetworkSession networkSession)
            : base(screenManager.Game)
        {
            // Private; use Create, which also registers the session as a game service.
            NetworkSessionComponent.screenManager = screenManager;

            this.networkSession = networkSession;

            networkSession.GamerJoined += GamerJoined;
            networkSession.GamerLeft += GamerLeft;
            networkSession.SessionEnded += NetworkSessionEnded;
        }

        public static void AllowInvites(ScreenManager screenManager)
        {
            // Each call adds another handler, so calling this twice runs InviteAccepted twice per
            // accepted invite.
            NetworkSession.InviteAccepted += (sender, e) => InviteAccepted(screenManager, e);
        }

        public static void SetOnGamerJoin(Method onGamerJoin)
        {
            NetworkSessionComponent.onGamerJoin = onGamerJoin;
        }
        public static void SetOnGamerLeave(Method onGamerLeave)
        {
            NetworkSessionComponent.onGamerLeave = onGamerLeave;
        }

        public static void Create(ScreenManager screenManager, NetworkSession networkSession)
        {
            Game game = screenManager.Game;

            // AddService throws if a NetworkSession service already exists, so any previous
            // component must be disposed first, as JoinInvitedOperationBegin does.
            game.Services.AddService(typeof(NetworkSession), networkSession);
            game.Components.Add(new NetworkSessionComponent(screenManager, networkSession));
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the component and service first keeps FindSessionComponent and service
                // lookups from seeing this session while it is torn down.
                Game.Components.Remove(this);
                Game.Services.RemoveService(typeof(NetworkSession));

                if (networkSession != null)
                {
                    networkSession.Dispose();
                    // Null makes Update return early and lets a repeated Dispose skip the session.
                    networkSession = null;
                }
            }

            base.Dispose(disposing);
        }
        public override void Update(GameTime gameTime)
        {
            if (networkSession == null)
                return;

            // An Ended state leaves with whatever message NetworkSessionEnded stored. Any
            // exception stores ErrorNetwork and leaves as well.
            try
            {
                // Update the network session.
                networkSession.Update();

                // Has the session ended?
                if (networkSession.SessionState == NetworkSessionState.Ended)
                    LeaveSession();
            }
            catch (Exception)
            {
                sessionEndMessage = Resources.ErrorNetwork;

                LeaveSession();
            }
        }
        
        private void GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            if (onGamerJoin != null)
                onGamerJoin(e.Gamer.Gamertag);
        }

        private void GamerLeft(object sender, GamerLeftEventArgs e)
        {
            if (onGamerLeave != null)
                onGamerLeave(e.Gamer.Gamertag);
        }

        private void NetworkSessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            // ClientSignedOut, Disconnected and any unlisted reason all show ErrorDisconnected.
            switch (e.EndReason)
            {
                case NetworkSessionEndReason.ClientSignedOut:
                    sessionEndMessage = Resources.ErrorDisconnected;
                    break;

                case NetworkSessionEndReason.HostEndedSession:
                    sessionEndMessage = Resources.ErrorHostEndedSession;
                    break;

                case NetworkSessionEndReason.RemovedByHost:
                    sessionEndMessage = Resources.ErrorRemovedByHost;
                    break;
                    
                case NetworkSessionEndReason.Disconnected:
                default:

                    sessionEndMessage = Resources.ErrorDisconnected;
                    break;
            }
            // Cleared so a later session does not call handlers set for this one.
            onGamerJoin = null;
            onGamerLeave = null;
        }


        public static void InviteAccepted(ScreenManager screenManager, InviteAcceptedEventArgs e)
        {
            NetworkSessionComponent.screenManager = screenManager;

            invitedPlayer = e.Gamer.PlayerIndex;

            // Before boot has finished, the join is handed to BootScreen; otherwise it starts at
            // once.
            if (GameConstants.Instance().Booted == false)
                screenManager.AddScreen(new BootScreen(GameConstants.Instance().gameLogoFileName, JoinInvitedOperationBegin), null);
            else
                JoinInvitedOperationBegin();
        }


        // code is reused
        private static void JoinInvitedOperationBegin()
        {
            // If we're already in a session, make sure to clean up properly
            NetworkSessionComponent sessionComponent = FindSessionComponent(screenManager.Game);

            // This will also take care of removing the components, so if we're in a network session at current, this will take care of it
            if (sessionComponent != null)
                sessionComponent.Dispose();

            // ChooseGamers throws GamerPrivilegeException when no gamer is signed in at
            // invitedPlayer. That and any join failure return to the main menu with an error
            // screen.
            try
            {
                IEnumerable<SignedInGamer> gamers = ChooseGamers(NetworkSessionType.PlayerMatch, invitedPlayer);
                IAsyncResult asyncResult = NetworkSession.BeginJoinInvited(
                                                                            gamers,
                                                                            null,
                                                                            null
                    );

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);

                // JoinInvitedOperationCompleted finishes the join when the busy screen raises
                // OperationCompleted.
                busyScreen.OperationCompleted += JoinInvitedOperationCompleted;

                LoadingScreen.Load(screenManager, false, null, new BackgroundScreen(), busyScreen);
                

            }
            catch (Exception exception)
            {
                // Create an error message screen that we will display no matter what happens
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(exception);
                
                // Return to the main menu and display the error message
                LoadingScreen.Load(screenManager, false, null,
                                   new BackgroundScreen(),
                                   (GameScreen)Functions.CreateInstance(ScreenManager.MainMenuType),
                                   errorScreen);
            }
        }


        private static void JoinInvitedOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            // Taken from the busy screen that raised the event.
            ScreenManager screenManager = ((GameScreen)sender).ScreenManager;

            try
            {
                NetworkSession networkSession;

                networkSession = NetworkSession.EndJoinInvited(e.AsyncResult);

                // If EndJoinInvited throws, Create is skipped and the catch adds the main menu and
                // an error screen on top of the current screens.
                Create(screenManager, networkSession);

                // Transition to the lobby before checking for exceptions
                // so a full game wont return you to your home screen
                if (GameConstants.Instance().ClearScreensOnEnterLobby)
                {
                    // With ClearScreensOnEnterLobby the lobby goes through LoadingScreen.Load;
                    // otherwise it is added over the current screens.
                    LoadingScreen.Load(screenManager, null, ScreenManager.LobbyScreenType, networkSession);
                }
                else
                {
                    screenManager.AddScreen(ScreenManager.LobbyScreenType, null, networkSession);
                }
            }
            catch (Exception exception)
            {
                // Return to the main menu
                screenManager.AddScreen(ScreenManager.MainMenuType, null);

                // Create an error message screen
                NetworkErrorScreen errorScreen = new NetworkErrorScreen(exception);

                // Show the error message
                screenManager.AddScreen(errorScreen, null);
            }
        }

        /// <summary>
        /// Looks up whether the specified session type requires a connection to Xbox LIVE.
        /// </summary>
        public static bool IsOnlineSessionType(NetworkSessionType sessionType)
        {
            // Any type other than these four throws NotSupportedException.
            switch (sessionType)
            {
                case NetworkSessionType.Local:
                case NetworkSessionType.SystemLink:
                    return false;

                case NetworkSessionType.PlayerMatch:
                case NetworkSessionType.Ranked:
                    return true;

                default:
                    throw new NotSupportedException();
            }
        }
        
        /// <summary>
        /// Helper used to select which signed in gamers will be added to a network session.
        /// </summary>
        public static IEnumerable<SignedInGamer> ChooseGamers(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();

            // Always start with the leader of the session (the person initiating who is kind of "in charge")
            SignedInGamer leader = Gamer.SignedInGamers[playerIndex];
            
            // Thrown when no gamer is signed in at playerIndex.
            if (leader == null)
            {
                throw new GamerPrivilegeException();
            }

            // Change the leaders status
            if (leader.PlayerIndex != GameConstants.leadController)
            {
                // A different leader becomes the lead controller; the storage device is reselected
                // and Settings are reloaded in the device callback.
                Text.DisplayMessage("Setting " + leader.Gamertag + " as lead profile...");
                GameConstants.leadController = leader.PlayerIndex;

                // Change lead player of storage device
                FileManager.SetStorageDevice(delegate(StorageDevice device)
                {
                    // Everything done for change of lead controller
                        Settings.Instance.Load();
                    }, false, true);
            }
            // The leader is always added first.
            gamers.Add(leader);

            // For live sessions we add all the other local gamers first, so that
            // if there are two people on the same console, they will be next to
            // each other in the gamer list, rather than being split up by remote
            // players who happened to join before their friend.
            foreach (var otherGamer in Gamer.SignedInGamers)
            {
                // Online session types require that every gamer be signed in for Live,
                // and also have appropriate privileges to join online sessions.
                if (gamers.Count < MaxLocalGamers)
                {
                    if (otherGamer != leader)
                    {
                        if (!IsOnlineSessionType(sessionType) ||
                             (otherGamer.IsSignedInToLive && otherGamer.Privileges.AllowOnlineSessions))
                        {
                            // A guest leader gives first place to an eligible non-guest, but only
                            // while the leader is still at index 0.
                            if (leader.IsGuest && !otherGamer.IsGuest && gamers[0] == leader)
                            {
                                gamers.Insert(0, otherGamer);
                            }
                            else
                            {
                                gamers.Add(otherGamer);
                            }
                        }
                    }
                }
            }
            return gamers;
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to leave this session" messagebox.
        /// </summary>
        public static void LeaveSession(ScreenManager screenManager, PlayerIndex playerIndex)
        {
            // Does nothing when no session component exists.
            NetworkSessionComponent self = FindSessionComponent(screenManager.Game);

            if (self == null)
                return;

            string message;

            // Host and client get different confirmation texts.
            if (self.networkSession.IsHost)
                message = Resources.ConfirmEndSession;
            else
                message = Resources.ConfirmLeaveSession;

            MessageBoxScreen confirmLeaveMessageBox = new MessageBoxScreen(message);

            confirmLeaveMessageBox.Accepted += delegate
            {
                // The session is left only if the confirmation is accepted.
                self.LeaveSession();
            };

            screenManager.AddScreen(confirmLeaveMessageBox, playerIndex);
        }
        /// <summary>
        /// Starts leaving a network session by disposing the NetworkSessionComponent.
        /// </summary>
        private void LeaveSession()
        {
            // Disposed first so the session, component and service are gone before any screen
            // loads.
            Dispose();

            NotificationBoxScreen messageBox;

            // If there is a session end message, there was an error
            if (!String.IsNullOrEmpty(sessionEndMessage))
            {
                // A stored end reason is shown first, and the main menu loads only after it is
                // accepted. With no reason, the main menu loads at once.
                messageBox = new NotificationBoxScreen(sessionEndMessage);


                messageBox.Accepted += delegate
                {
                    ReturnToMainMenu();
                };
                screenManager.AddScreen(messageBox, null);
            }
            // No actual error
            else
            {
                // It's null because it wasn't created
                messageBox = null;
            }

            if (messageBox == null)
                ReturnToMainMenu();
        }

        private void ReturnToMainMenu()
        {
            LoadingScreen.Load(screenManager, false, null,
                               new BackgroundScreen(),
                               (GameScreen)Functions.CreateInstance(ScreenManager.MainMenuType)
                               );
        }


        /// <summary>
        /// Helper used by screens that want to check whether the Game object
        /// contains a NetworkSessionComponent. This might seem like overkill,
        /// since the component adds itself to the Game object when created,
        /// and removes itself again when disposed, so you might think we could
        /// just look up Game.Components to see if a NetworkSessionComponent exists,
        /// without needing to add our custom FindSessionComponent helper. But this
        /// is complicated by the fact that GetService returns null if you try to
        /// look it up during Dispose. We need our screens to know that Dispose
        /// is in the process of removing the NetworkSessionComponent, and hence
        /// treat this as if the component no longer exists, so we cannot rely on
        /// Game.Components being up to date, and must manually check IsDisposed.
        /// </summary>
        private static NetworkSessionComponent FindSessionComponent(Game game)
        {
            // Dispose removes the component from Game.Components, so a disposed component is not
            // returned. Returns null when there is none.
            return game.Components.OfType<NetworkSessionComponent>().FirstOrDefault();
        }
    }
}
