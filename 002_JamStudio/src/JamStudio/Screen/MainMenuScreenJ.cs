/*
 * Builds the main menu on top of the base menu and greys out Load Recording when no profile is
 * signed in or the game is in trial mode. In trial mode it also adds a purchase entry. LoadContent
 * creates the menu music cue, and Update, ExitScreen and the drum-configuration handler all use
 * that cue afterwards. Each frame Update resumes, restarts or stops the music depending on cover
 * and exit state. The first Update in the process also checks the graphics settings.
 * RefreshEntries lifts the trial limits once a purchase shows up, and Draw adds the logo and the
 * fade-out.
 */
using System;
using System.Collections.Generic;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using JamStudioOnlineScreen;
using CalypsoEngineGraphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using GameTime = Microsoft.Xna.Framework.GameTime;

namespace JamStudio.Screen
{
    class MainMenuScreenJ : MainMenuScreen
    {
        #region Menu Entries

        /// <summary>
        /// Kept as a field so RefreshEntries can turn the entry back on after a purchase.
        /// </summary>
        MenuEntry loadSongMenuEntry;
        /// <summary>
        /// Set only in trial mode; otherwise it stays null when RefreshEntries asks MenuEntries to
        /// remove it.
        /// </summary>
        MenuEntry purchaseGameEntry;

        #endregion Menu Entries

        #region Textures

        Texture2D gameLogoTexture;

        #endregion Textures

        #region Business Logic

        /// <summary>
        /// Per instance, so each new main menu passes the main-menu id once; DisplayFirstTimeOnly
        /// decides whether anything appears.
        /// </summary>
        bool showWelcome = true;

        /// <summary>
        /// Static, so the graphics check runs once for the whole process, not once per menu
        /// instance.
        /// </summary>
        static bool appliedGraphicSettings = false;

        #endregion Business Logic

        public MainMenuScreenJ() : base()
        {
            // set title
            menuTitle = "";

            // replace beat song menu entry with play item
            MenuEntries[0].Text = "Begin Recording Session";
            
            // create load song menu entry
            loadSongMenuEntry = new MenuEntry("Load Recording");

            // hook up menu event handler
            loadSongMenuEntry.Selected += OnLoadSong;

            // add offset on menu entry
            loadSongMenuEntry.SecondaryTextOffset += Functions.PercentOfWidth(0.08);

            // add spacer
            loadSongMenuEntry.Spacer = true;

            // add menu entry
            MenuEntries.Add(loadSongMenuEntry);

            // Entries added here follow the ones the base constructor created; their order of
            // addition is the order shown.
            AddMenuEntry("Load Sample Recording", OnLoadSampleSong);
            AddMenuEntry("Online", OnOnline);

            // if not signed in disable full song menu items
            if (!GameConstants.IsSignedIn || Guide.IsTrialMode)
            {
                // A signed-out player in the full version also gets the entry disabled, but
                // without secondary text, because that text is set only in trial mode.
                loadSongMenuEntry.IsActive = false;

                if (Guide.IsTrialMode)
                {
                    loadSongMenuEntry.SecondaryText = "Only available in\nthe full version.";

                    loadSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";

                    // purchase game menu entry
                    purchaseGameEntry = new MenuEntry("PURCHASE GAME");

                    // hook up menu event handler
                    purchaseGameEntry.Selected += OnPurchaseGame;

                    // Added after Online and before Options & Help, since the later entries are
                    // appended after this block.
                    purchaseGameEntry.SecondaryText = "Buy the full version now!";

                    // add offset on menu entry
                    purchaseGameEntry.SecondaryTextOffset += Functions.PercentOfWidth(0.08);

                    // add menu entry
                    MenuEntries.Add(purchaseGameEntry);

                }
            }

            // options and help menu entry
            AddMenuEntry("Options & Help", (object e, PlayerIndexEventArgs m) =>
            {
                // Uses the screen's ControllingPlayer rather than the player index carried in the
                // event arguments.
                ScreenManager.AddScreen(new OptionsAndHelpMenuScreen(false), ControllingPlayer);
            }, true);

            AddMenuEntry("Trailers", OnOtherGames);

            // add exit option
            AddExitGameOption(true);
        }

        /// <summary>
        /// Must run before Update, ExitScreen or ConfigureDrumsEntrySelected, because all of them
        /// dereference music.
        /// </summary>
        public override void LoadContent()
        {
            // load game logo
            gameLogoTexture = ScreenManager.Game.Content.Load<Texture2D>(GameConstants.Instance().gameLogoFileName);

            music = Audio.GetMusicCue("MainMenu");
            music.Play();

            // base method
            base.LoadContent();
        }

        /// <summary>
        /// Exiting first also stops the menu music through the ExitScreen override, before the
        /// gameplay screen starts loading.
        /// </summary>
        protected override void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // exit screen
            ExitScreen();

            // load gameplay
            LoadingScreen.Load(ScreenManager, true, default(PlayerIndex?), ScreenManager.GameplayScreenType);
        }

        void OnLoadSong(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new LoadMenuScreen(true, false), ControllingPlayer);
        }

        void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
        {
            // event argument contains the ActivePlayer enum value describing the player who selected the item
            SaveLoadManager.OnLoadSampleSong(this, true, e);
        }

        /// <summary>
        /// Pauses the music instead of stopping it; Update resumes it once this screen is no longer
        /// covered.
        /// </summary>
        void ConfigureDrumsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            music.Pause();
            ScreenManager.AddScreen(new ConfigureDrumsMenuScreen(e.PlayerIndex, false), default(PlayerIndex?));
        }
        
        void OnOnline(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OnlineMenuScreenJ(), default(PlayerIndex?));
        }

        
        protected void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreenJ(), default(PlayerIndex?));
        }

        void OnHelp(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HelpMenuScreen(false), ControllingPlayer);
        }

        

        /// <summary>
        /// The current music cue is handed to AdScreen together with the two trailer ads.
        /// </summary>
        void OnOtherGames(object sender, PlayerIndexEventArgs e)
        {
            List<AdScreen.Ad> adList = new List<AdScreen.Ad>();

            adList.Add(new AdScreen.Ad("Watch Drum Studio trailer", "Textures\\Ads\\adDrumStudio", "drumStudio"));
            adList.Add(new AdScreen.Ad("Watch Recording Studio trailer", "Textures\\Ads\\adRecordingStudio", "RecordingStudio"));

            ScreenManager.AddScreen(new AdScreen(adList, music), default(PlayerIndex?));
        }

        
        protected void OnPurchaseGame(object sender, PlayerIndexEventArgs e)
        {
            // False means the offer could not be shown, which the handler treats as no signed-in
            // profile and answers with a notification.
            bool result = Functions.MakeMarketplaceOffer(e.PlayerIndex);

            if (!result)
            {
                // not signed in
                string message = "Sign in to an Xbox LIVE profile to purchase the full version.";
                NotificationBoxScreen messageBoxScreen = new NotificationBoxScreen(message);

                ScreenManager.AddScreen(messageBoxScreen, ControllingPlayer);
            }
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Cancel does not exit directly; it only queues a confirmation box, and its Accepted
            // handler does the exiting.
            string message = "Are you sure you want to exit " + GameConstants.Instance().GameTitleName + "?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        

        protected override void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            // if shareware, show the sell screen
            if (Guide.IsTrialMode)
            {
                // In trial mode every disabled entry leads to the sell screen; in the full version
                // the base handling applies.
                ScreenManager.AddScreen(
                    new SellScreen(GameConstants.Instance().SellScreen),
                    playerIndex);
            }
            else
            {
                base.OnInactiveMenuEntrySelected(playerIndex);
            }
        }

        public override void ExitScreen()
        {
            // Stops the cue with its authored fade before the base exit starts the transition.
            music.Stop(AudioStopOptions.AsAuthored);

            base.ExitScreen();
        }

        protected override void RefreshEntries()
        {
            // if not purchased yet, but no longer in trial mode then they must have just purchased
            if (!GameConstants.Instance().PurchaseDetected && !Guide.IsTrialMode)
            {
                // refresh menu entries so updated purchase information is displayed
                loadSongMenuEntry.IsActive = true;
                loadSongMenuEntry.SecondaryText = null;

                // purchase game menu entry
                MenuEntries.Remove(purchaseGameEntry);

                ThankYouForPurchase();

                GameConstants.Instance().PurchaseDetected = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // apply graphics settings only once
            if (!appliedGraphicSettings)
            {
                //checks if graphics work with current settings
                //if not revert to default settings
                float aspectRatio = JamStudioGame.graphics.PreferredBackBufferWidth /
                    (float)JamStudioGame.graphics.PreferredBackBufferHeight;

                // The widescreen setting must match the back buffer shape. At 1280x720 the ratio
                // is 1.78, which passes with widescreen on. At 640x480 it is 1.33, which passes
                // with widescreen off. A ratio of exactly 1.5, such as 720x480, passes neither
                // way.
                bool trueIfNoCrash = (aspectRatio > 1.5f && Settings.Instance.widescreen.Value)
                    || (aspectRatio < 1.5f && !Settings.Instance.widescreen.Value);

                if (!trueIfNoCrash)
                {
                    // On a mismatch the graphics are set up again with false and applied. The
                    // message X position is then recalculated for the new buffer size.
                    DrawManager.InitGraphics(JamStudioGame.graphics, false);
                    JamStudioGame.graphics.ApplyChanges();

                    GameConstants.RecalculateMessageX();
                }

                appliedGraphicSettings = true;
            }

            if (showWelcome)
            {
                PopUpManager.DisplayFirstTimeOnly(PopUpManager.ScreenId.MainMenu);
                showWelcome = false;
            }

            // exiting audio logic
            if (!IsExiting)
            {
                // resume playing music if paused
                if (!coveredByOtherScreen && music.IsPaused)
                {
                    // Music paused while another screen covered this one picks up where it left
                    // off.
                    music.Resume();
                }
                else
                {
                    // start playing music if previous cue finished and active
                    // hack music.IsStopped still returns true when immediately calling Play after a Stop
                    if (music.IsStopped && IsActive)
                    {
                        // A stopped cue is replaced by a fresh one from Audio before playing, so
                        // the menu track loops while the screen is active.
                        music = Audio.GetMusicCue("MainMenu");
                        music.Play();
                    }
                }
            }
            else
            {
                // stop playing music
                if (!music.IsStopping && !music.IsStopped)
                {
                    // The IsStopping check keeps the stop from being issued again on every frame
                    // of the exit transition.
                    music.Stop(AudioStopOptions.AsAuthored);
                }
            }

            // Runs every frame, whether or not the screen is exiting.
            Audio.Update();

            // update base
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The logo's origin is its own bottom-right corner, so that corner sits at 90% of the
            // actual width and height.
            spriteBatch.Begin();

            // draw game logo
            DrawFunctions.Draw(spriteBatch, gameLogoTexture,
                new Vector2((float)Functions.PercentOfActualWidth(0.9), (float)Functions.PercentOfActualHeight(0.9)),
                null,
                Color.White,
                0,
                new Vector2(gameLogoTexture.Width, gameLogoTexture.Height),
                1, SpriteEffects.None, 0);

            spriteBatch.End();

            // draw base
            base.Draw(gameTime);

            // If the screen is going away to die, it should transition off.
            if (TransitionPosition > 0)
            {
                // The fade grows as TransitionAlpha falls: 255 gives 25, 100 gives 180, and
                // anything under 25 is capped at 255. Drawing it after base.Draw darkens the menu
                // as well.
                int alpha = Math.Min(255 - TransitionAlpha + 25, 255);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }
    }
}
