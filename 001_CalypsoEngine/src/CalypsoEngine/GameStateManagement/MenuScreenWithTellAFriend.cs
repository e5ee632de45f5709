using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// A menu with a "Tell A Friend" entry, which opens a message about the game to send to
    /// friends.
    /// </summary>
    public abstract class MenuScreenWithTellAFriend : MenuScreen
    {
        string tellAFriendMessage;
        PlayerIndex? tellFriendRequested;

        protected MenuScreenWithTellAFriend(string menuTitle, string tellAFriendMessage)
            : base(menuTitle)
        {
            this.tellAFriendMessage = tellAFriendMessage;
        }

        protected void AddTellAFriend(bool spacer)
        {
            AddMenuEntry("Tell A Friend", "Tell a friend about \n" + CalypsoHelper.GameConstants.Instance().GameTitleName + "!",
                         OnTellFriend, spacer);
        }

        /// <summary>
        /// When the user selects tell a friend!
        /// </summary>
        void OnTellFriend(object sender, PlayerIndexEventArgs e)
        {
            // Guide UI cannot be opened while the Guide is already showing, so the request is
            // parked and replayed from RefreshEntries once the Guide closes.
            if (!Guide.IsVisible)
                ShowComposeMessage(e.PlayerIndex);
            else
                tellFriendRequested = e.PlayerIndex;
        }


        void ShowComposeMessage(PlayerIndex playerIndex)
        {
            // Compose needs a profile signed in to Xbox LIVE, not just a local profile; otherwise
            // the user only gets a notification.
            if (CalypsoHelper.Functions.CheckIfSignedIn(playerIndex) && CalypsoHelper.Functions.SignedInGamerAt(playerIndex).IsSignedInToLive)
                Guide.ShowComposeMessage(playerIndex, tellAFriendMessage, null);
            else
                ScreenManager.AddNotificationBox("Please sign in to Xbox LIVE to tell your friends!");
        }

        /// <summary>
        /// Shows a pending tell a friend message once the guide
        /// is no longer visible, then refreshes the menu entries.
        /// </summary>
        protected override void RefreshEntries()
        {
            // Only one pending request is kept; a second Tell A Friend press while the Guide is up
            // overwrites the first player's index.
            if (tellFriendRequested.HasValue && !Guide.IsVisible)
            {
                ShowComposeMessage(tellFriendRequested.Value);
                // Cleared after showing so the compose message is not reopened on every later
                // refresh.
                tellFriendRequested = null;
            }
            base.RefreshEntries();
        }
    }
}
