/*
 * Main menu of the game. It starts and manages the menu music, draws the logo, and offers loading
 * a saved or sample song, online play, drum setup, options, help and exit. In trial mode, or when
 * no profile is signed in, Load Song is locked; in trial mode a purchase entry is also added, and
 * RefreshEntries removes it once a purchase is detected. The constructor also re-initialises
 * graphics when the back buffer shape does not match the widescreen setting, and flags a one-time
 * welcome slideshow on first boot. Update shows that slideshow and keeps the music paused,
 * resumed, restarted or stopped to match the screen's state.
 */
using System;
using Microsoft.Xna.Framework;
using GameStateManagement;
using JamStudio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using SaveLoad;
using System.IO;
using CalypsoHelper;
using Microsoft.Xna.Framework.Storage;

namespace JamStudioScreen
{
    class MainMenuScreenJ : MainMenuScreen
    {
        /// <summary>
        /// purchaseGameEntry exists only when the menu was built in trial mode.
        /// </summary>
        MenuEntry loadSongMenuEntry, purchaseGameEntry;
        Texture2D gameLogoTexture;
        /// <summary>
        /// Current main-menu music cue. It is replaced with a fresh cue whenever playback must
        /// start again after stopping.
        /// </summary>
        Cue music;
        /// <summary>
        /// Set in the constructor on first boot and cleared by Update after the welcome slideshow
        /// is pushed, so the slideshow shows once per menu instance.
        /// </summary>
        bool showWelcome;

        public MainMenuScreenJ()
        {
            menuTitle = "";

            loadSongMenuEntry = new MenuEntry("Load Song");
            loadSongMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnLoadSong);
            loadSongMenuEntry.SecondaryTextOffset += Functions.PercentOfWidth(0.05);
            MenuEntries.Add(loadSongMenuEntry);
            AddMenuEntry("Load Sample Song", new EventHandler<PlayerIndexEventArgs>(OnLoadSampleSong));
            AddMenuEntry("Online", new EventHandler<PlayerIndexEventArgs>(OnOnline));
            // Load Song is disabled for players who are not signed in and in trial mode. The trial
            // notice and purchase entry are added only in trial mode, so a signed-out full-version
            // player sees the entry disabled with no explanation text.
            if (!CalypsoHelper.GameConstants.IsSignedIn || Guide.IsTrialMode)
            {
                loadSongMenuEntry.IsActive = false;

                if (Guide.IsTrialMode)
                {
                    loadSongMenuEntry.SecondaryText = "Only available in the full version.";
                    loadSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";

                    purchaseGameEntry = new MenuEntry("PURCHASE GAME");
                    purchaseGameEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnPurchaseGame);
                    purchaseGameEntry.SecondaryText = "Buy the full version now!";
                    purchaseGameEntry.SecondaryTextOffset += Functions.PercentOfWidth(0.05);
                    MenuEntries.Add(purchaseGameEntry);
                }
            }
            AddMenuEntry("Configure Drums", new EventHandler<PlayerIndexEventArgs>(ConfigureDrumsEntrySelected), true);
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            optionsMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OptionsMenuEntrySelected);
            MenuEntries.Add(optionsMenuEntry);
            AddMenuEntry("Help & Tutorials", new EventHandler<PlayerIndexEventArgs>(OnHelp));
            AddExitGameOption(true);

            // Compares the back buffer shape with the widescreen setting. 1280x720 gives 1.78,
            // which is correct with widescreen on; 640x480 gives 1.33, which is correct with it
            // off. A ratio of exactly 1.5 never counts as correct, so graphics are always
            // re-initialised in that case.
            float targetRatio = (float)JamStudioGame.graphics.PreferredBackBufferWidth / (float)JamStudioGame.graphics.PreferredBackBufferHeight;
            bool aspectRatioCorrect = ((targetRatio > 1.5f && Settings.Instance.widescreen.Value) || (targetRatio < 1.5f && !Settings.Instance.widescreen.Value));
            if (!aspectRatioCorrect)
            {
                CalypsoEngine.DrawManager.InitGraphics(JamStudioGame.graphics);
                JamStudioGame.graphics.ApplyChanges();
            }

            // The slideshow is pushed from Update rather than here, because ScreenManager is not
            // yet available while the constructor runs.
            if (SettingsJ.Instance.firstBoot)
                showWelcome = true;
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            gameLogoTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/drumStudioLogo");
            // Music starts as soon as content loads. Update later keeps it in step with the
            // screen's state.
            music = Audio.GetMusicCue("MainMenu");
            music.Play();
            base.LoadContent();
        }
        
        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        protected override void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Goes through the overridden ExitScreen, which also stops the menu music, and then
            // loads the gameplay screen type held by the screen manager.
            ExitScreen();
            LoadingScreen.Load(ScreenManager, null, ScreenManager.GameplayScreenType);
        }

        /// <summary>
        /// Event handler for when the Load Song menu entry is selected.
        /// </summary>
        void OnLoadSong(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new LoadMenuScreen(), ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the Load Sample Song menu entry is selected.
        /// </summary>
        void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this song?";
            // The confirmation screen raises LoadingSaveGame when the player accepts, and
            // LoadSampleSongResult does the actual loading.
            LoadGameScreen loadScreen = new LoadGameScreen(message, "Song", "Sample Song", true);
            loadScreen.LoadingSaveGame += new LoadGameScreen.LoadingSaveGameHandler(LoadSampleSongResult);
            ScreenManager.AddScreen(loadScreen, e.PlayerIndex);
        }

        void LoadSampleSongResult(SaveGameDescription saveGameDescription)
        {
            // Reads the sample song from the title's read-only location, under the configured
            // subfolder. If the cast result is null, nothing happens and the menu stays open.
            SongSave loadedSong = (SongSave)FileManager.LoadFromTitleLocation(Path.Combine(JamStudio.GameConstants.Instance().TitleLocationSubfolder, saveGameDescription.FileName), typeof(SongSave));
            if (loadedSong != null)
            {
                // Leaving the menu and queuing the gameplay load comes before SetSong, so the song
                // is handed to the recording editor while the loading screen takes over.
                PlayGameMenuEntrySelected(null, null);
                RecordingEditor.SetSong(loadedSong);
                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");
            }
        }

        /// <summary>
        /// Event handler for when the Configure Drums menu entry is selected.
        /// </summary>
        void ConfigureDrumsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Music is paused, not stopped, so Update can resume it when the drum setup screen
            // closes and this menu is uncovered.
            music.Pause();
            // A null controlling player is passed, unlike OnLoadSong and OnHelp, which pass this
            // menu's ControllingPlayer.
            ScreenManager.AddScreen(new ConfigureDrumsMenuScreen(e.PlayerIndex, false), null);
        }

        /// <summary>
        /// Event handler for when the Online menu entry is selected.
        /// </summary>
        void OnOnline(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new JamStudioOnlineScreen.OnlineMenuScreenJ(), null);
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        protected void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreenJ(), null);
        }

        /// <summary>
        /// Event handler for when the Help Information menu entry is selected.
        /// </summary>
        void OnHelp(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HelpMenuScreen(), ControllingPlayer);
        }

        protected void OnPurchaseGame(object sender, PlayerIndexEventArgs e)
        {
            // If the marketplace offer cannot be made, a notice asks the player to sign in.
            bool offerSuccess = Functions.MakeMarketplaceOffer(e.PlayerIndex);

            if (!offerSuccess)
            {
                string message = "Sign in to an Xbox LIVE profile to purchase the full version.";
                NotificationBoxScreen notificationBoxScreen = new NotificationBoxScreen(message);
                ScreenManager.AddScreen(notificationBoxScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Are you sure you want to exit Drum Studio?";
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        protected override void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            // In trial mode, picking a locked entry opens the sell screen; otherwise the base menu
            // behaviour applies.
            if (Guide.IsTrialMode)
                ScreenManager.AddScreen(new SellScreen(JamStudio.GameConstants.Instance().SellScreen), (PlayerIndex?)playerIndex);
            else
                base.OnInactiveMenuEntrySelected(playerIndex);
        }

        public override void ExitScreen()
        {
            // Stops the music, letting the cue end as authored, before the base exit runs. Every
            // exit path, including starting gameplay, silences the menu.
            music.Stop(AudioStopOptions.AsAuthored);
            base.ExitScreen();
        }

        protected override void RefreshEntries()
        {
            // Runs once per purchase. When trial mode has ended and PurchaseDetected is still
            // false, it unlocks Load Song, removes the purchase entry, thanks the player and sets
            // the shared flag.
            if (!JamStudio.GameConstants.Instance().PurchaseDetected && !Guide.IsTrialMode)
            {
                loadSongMenuEntry.IsActive = true;
                loadSongMenuEntry.SecondaryText = null;
                MenuEntries.Remove(purchaseGameEntry);
                ThankYouForPurchase();
                JamStudio.GameConstants.Instance().PurchaseDetected = true;
            }
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Pushes the welcome slideshow on the first update and clears the flag so it is not
            // pushed again.
            if (showWelcome)
            {
                ScreenManager.AddScreen(new SlideshowScreen(new string[] { JamStudio.GameConstants.Instance().WelcomeScreen }), ControllingPlayer);
                showWelcome = false;
            }

            if (!IsExiting)
            {
                // When uncovered, a paused cue resumes. A cue that has fully stopped cannot be
                // played again in XACT, so a new MainMenu cue is fetched and started instead, but
                // only while this screen is active.
                if (!coveredByOtherScreen && music.IsPaused)
                {
                    music.Resume();
                }
                else if (music.IsStopped && IsActive)
                {
                    music = Audio.GetMusicCue("MainMenu");
                    music.Play();
                }
            }
            else if (!music.IsStopping && !music.IsStopped)
            {
                music.Stop(AudioStopOptions.AsAuthored);
            }
            // Audio is updated every frame, before the base menu update.
            Audio.Update();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the game logo and the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            // The logo is drawn first, so the menu entries drawn by base.Draw appear over it. It
            // is placed 55% of the screen width from the right edge and 71% of the height down.
            DrawFunctions.Draw(spriteBatch, gameLogoTexture, new Vector2((float)(JamStudio.GameConstants.Instance().ActualScreenWidth - Functions.PercentOfWidth(0.55)), (float)Functions.PercentOfHeight(0.71)), Color.White);
            spriteBatch.End();

            base.Draw(gameTime);

            // Fade the back buffer to black while the screen is transitioning.
            if (TransitionPosition > 0)
            {
                // Adds 25 to the inverse of TransitionAlpha and caps the result at 255.
                // TransitionAlpha 255 gives 25, 100 gives 180, and 0 gives 280, capped to 255.
                int alpha = Math.Min(255 - TransitionAlpha + 25, 255);
                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }
    }
}
