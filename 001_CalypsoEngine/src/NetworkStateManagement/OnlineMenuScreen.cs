/*
 * Offers Player Match, System Link and Exit. Either network choice first pushes a profile sign-in
 * screen for that session type. Only once that screen signals a signed-in profile is a
 * create-or-find-session screen pushed for the same player. Exit and cancel just close this
 * screen.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;

#endregion

namespace NetworkStateManagement
{
    public class OnlineMenuScreen : MenuScreen
    {
        #region Initialization
        public OnlineMenuScreen()
            : base(Resources.MainMenu)
        {
            MenuEntry liveMenuEntry = new MenuEntry(Resources.PlayerMatch);
            MenuEntry systemLinkMenuEntry = new MenuEntry(Resources.SystemLink);
            MenuEntry exitMenuEntry = new MenuEntry(Resources.Exit);

            liveMenuEntry.Selected += LiveMenuEntrySelected;
            systemLinkMenuEntry.Selected += SystemLinkMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(liveMenuEntry);
            MenuEntries.Add(systemLinkMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }
        #endregion
        #region Handle Input/Events
        void LiveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.PlayerMatch, e.PlayerIndex);
        }

        void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CreateOrFindSession(NetworkSessionType.SystemLink, e.PlayerIndex);
        }

        void CreateOrFindSession(NetworkSessionType sessionType, PlayerIndex playerIndex)
        {
            ProfileSignInScreen autoScreen = new ProfileSignInScreen(sessionType);

            // The handler captures sessionType and playerIndex so the follow-up screen uses the
            // values chosen here; it is subscribed before the sign-in screen is added.
            autoScreen.ProfileSignedIn += delegate(object source, EventArgs args)
            {
                GameScreen createOrFindScreen = new CreateOrFindSessionScreen(sessionType);
                ScreenManager.AddScreen(createOrFindScreen, playerIndex);
            };

            ScreenManager.AddScreen(autoScreen, playerIndex);
        }


        /// <summary>
        /// Overrides the base cancel so it only closes this screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }
        #endregion
    }
}
