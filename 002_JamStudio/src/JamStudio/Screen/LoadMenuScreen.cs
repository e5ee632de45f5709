/*
 * Builds the load menu: two entries that load saved or downloaded recordings, a sample-recording
 * entry and a back option, each handing its goToGameplay and online flags to SaveLoadManager. The
 * first two are disabled when no profile is signed in or the game is in trial mode, and in trial
 * mode they carry upsell text. While in trial, selecting one of them opens the sell screen.
 * RefreshEntries re-enables them once the player is signed in and out of trial, thanks the player,
 * and sets PurchaseDetected.
 */
using Microsoft.Xna.Framework;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;

namespace JamStudio.Screen
{
    class LoadMenuScreen : MenuScreen
    {
        /// <summary>
        /// Passed unchanged to every SaveLoadManager call.
        /// </summary>
        bool goToGameplay, online;

        MenuEntry loadSongMenuEntry;
        MenuEntry loadDownloadedSongMenuEntry;

        public LoadMenuScreen(bool goToGameplay, bool online) : base("Load")
        {
            this.goToGameplay = goToGameplay;
            this.online = online;

            loadSongMenuEntry = new MenuEntry("Load Recording");
            loadDownloadedSongMenuEntry = new MenuEntry("Load Downloaded Recording");

            if (!CalypsoHelper.GameConstants.IsSignedIn)
            {
                loadSongMenuEntry.IsActive = false;
                loadDownloadedSongMenuEntry.IsActive = false;
            }

            // Checked separately from sign-in because only trial mode adds the upsell texts.
            if (Guide.IsTrialMode)
            {
                loadSongMenuEntry.IsActive = false;
                loadDownloadedSongMenuEntry.IsActive = false;

                loadSongMenuEntry.SecondaryText = "Only available in\nthe full version.";
                loadSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
                loadSongMenuEntry.SecondaryTextOffset = CalypsoHelper.Functions.PercentOfWidth(0.3f);

                loadDownloadedSongMenuEntry.SecondaryText = "Only available in\nthe full version.";
                loadDownloadedSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
                loadDownloadedSongMenuEntry.SecondaryTextOffset = CalypsoHelper.Functions.PercentOfWidth(0.3f);
            }

            loadSongMenuEntry.Selected += OnLoadSong;
            loadDownloadedSongMenuEntry.Selected += OnLoadDownloadedSong;

            MenuEntries.Add(loadSongMenuEntry);
            MenuEntries.Add(loadDownloadedSongMenuEntry);
            // Added without a gate, so the sample recording stays available to signed-out and
            // trial players.
            AddMenuEntry("Load Sample Recording", OnLoadSampleSong);

            base.AddBackOption();
        }

        void OnLoadSong(object sender, PlayerIndexEventArgs e)
        {
            SaveLoadManager.OnLoadSong(this, goToGameplay, online, e);
        }

        void OnLoadDownloadedSong(object sender, PlayerIndexEventArgs e)
        {
            SaveLoadManager.OnLoadDownloadedSong(this, goToGameplay, online, e);
        }

        void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
        {
            SaveLoadManager.OnLoadSampleSong(this, goToGameplay, online, e);
        }

        protected override void OnInactiveMenuEntrySelected(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            if (Guide.IsTrialMode)
            {
                // Only the two gated entries lead to the sell screen; any other inactive entry
                // keeps the base behaviour.
                if (MenuEntries[SelectedEntry] == loadSongMenuEntry || MenuEntries[SelectedEntry] == loadDownloadedSongMenuEntry)
                {
                    ScreenManager.AddScreen(new SellScreen(GameConstants.Instance().SellScreen), playerIndex);
                }
                else
                    base.OnInactiveMenuEntrySelected(playerIndex);
            }
            else
                base.OnInactiveMenuEntrySelected(playerIndex);
        }

        protected override void RefreshEntries()
        {
            // Keeps the gated entries disabled for as long as either condition holds.
            if (!CalypsoHelper.GameConstants.IsSignedIn || Guide.IsTrialMode)
            {
                loadSongMenuEntry.IsActive = false;
                loadDownloadedSongMenuEntry.IsActive = false;
            }
            else if (!GameConstants.Instance().PurchaseDetected)
            {
                loadSongMenuEntry.IsActive = true;
                // Clears the trial upsell text that was set in the constructor.
                loadSongMenuEntry.SecondaryText = null;
                loadDownloadedSongMenuEntry.IsActive = true;
                loadDownloadedSongMenuEntry.SecondaryText = null;

                ThankYouForPurchase();

                GameConstants.Instance().PurchaseDetected = true;
            }
        }
    }
}
