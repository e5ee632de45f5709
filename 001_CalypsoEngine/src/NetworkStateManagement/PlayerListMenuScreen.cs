using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;


namespace NetworkStateManagement
{
    /// <summary>
    /// Args that define what to do when a certain method is complete.
    /// </summary>
    public class OperationCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the IAsyncResult of a finished asynchronous call to its completion handler.
        /// </summary>
        private IAsyncResult asyncResult;

        public IAsyncResult AsyncResult
        {
            get { return asyncResult; }
            set { asyncResult = value; }
        }

        /// <summary>
        /// Creates an OperationCompletedEventArgs out of an IAsync result.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult to use.</param>
        public OperationCompletedEventArgs(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
        }
    }

    /// <summary>
    /// List of players in the currently established network session.
    /// </summary>
    public class PlayerListMenuScreen : CalypsoEngine.GameStateManagement.MenuScreen
    {
        /// <summary>
        /// Static, so any code can request that the open player list close. The first instance to
        /// update clears it, so one request closes one screen.
        /// </summary>
        public static bool ExitFlag = false;
        public delegate void Method(NetworkGamer selectedGamer, PlayerIndex playerIndex);

        private Method OnSelection;
        private List<NetworkGamer> entryGamers = new List<NetworkGamer>();

        /// <param name="gamers">The GamerCollection to interpret as a menu entry</param>
        public PlayerListMenuScreen(string title, GamerCollection<NetworkGamer> gamers, Method OnSelection)
            : base(title)
        {
            this.OnSelection = OnSelection;

            // Entries are built once from the collection as it stands now. Gamers leaving later
            // shrink the collection but not the menu.
            foreach (NetworkGamer gamer in gamers)
            {
                AddMenuEntry(gamer.Gamertag, InternalOnSelection);
                entryGamers.Add(gamer);
            }
        }
        /*************************************************************/

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (ExitFlag)
            {
                ExitScreen();
                ExitFlag = false;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        /*************************************************************/

        private void InternalOnSelection(object sender, CalypsoEngine.GameStateManagement.PlayerIndexEventArgs e)
        {
            // Menu entries map by index to the gamers captured when the menu was built. If that
            // gamer has since left the session, the selection is refused.
            if (entryGamers.Count > SelectedEntry && !entryGamers[SelectedEntry].HasLeftSession)
            {
                OnSelection(entryGamers[SelectedEntry], e.PlayerIndex);
            }
            else
            {
                ScreenManager.AddNotificationBox("That selection is no longer valid.");
            }
        }
    }
}
