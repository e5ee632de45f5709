/*
 * Builds the game's menu screens: the main menu, a drummer picker, a list of drum sound
 * categories, a new/save/load song menu and an undo/redo edit menu. The main menu picks its
 * entries from sign-in and trial status and plays menu music. Starting play, or loading a song
 * from it, queues gameplay, optional help slides, the drummer picker and controller selection
 * behind a loading screen. Song loads go through LoadGameScreen, whose LoadingSaveGame event
 * returns a description that the handler deserializes into a SongSave for RecordingEditor.SetSong.
 * State shared between screens sits in static singletons: SettingsJ, GameConstants,
 * RecordingEditor and DrawManager.
 */
#region Using Statements
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CalypsoEngine;
using CalypsoHelper;
using GameStateManagement;
using SaveLoad;
using JamStudio;
#endregion

namespace JamStudioMenus
{
    /// <summary>
    /// Main menu. Its entries are fixed when it is built; afterwards only RefreshEntries changes
    /// them, reactivating Load Song and dropping the purchase entry once the trial ends.
    /// </summary>
    class MainMenuScreenJ : MainMenuScreen
    {
        /// <summary>
        /// Kept as a field so RefreshEntries can reactivate it and clear its text after an upgrade
        /// from the trial.
        /// </summary>
        MenuEntry loadSongMenuEntry;
        /// <summary>
        /// Stays null unless the constructor runs in trial mode.
        /// </summary>
        MenuEntry purchaseGameEntry;
        Texture2D gameLogoTexture;
        /// <summary>
        /// The menu music cue. Update swaps in a fresh cue from JamStudio.Audio when the current
        /// one has stopped.
        /// </summary>
        Cue music;
        /// <summary>
        /// Set on first boot and consumed by the first Update, which pushes the welcome slide.
        /// </summary>
        bool showWelcome;

        public MainMenuScreenJ() 
        {
            menuTitle = "";

            // Load song Menu Entry
            loadSongMenuEntry = new MenuEntry("Load Song");
            loadSongMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnLoadSong);
            // Shifts the secondary text right by 5% of the screen width.
            loadSongMenuEntry.SecondaryTextOffset += Functions.PercentOfWidth(0.05d);
            MenuEntries.Add(loadSongMenuEntry);
            AddMenuEntry("Load Sample Song", OnLoadSampleSong);

            // Configure drums option
            AddMenuEntry("Configure Drums", this.ConfigureDrumsEntrySelected);

            // Options menu
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            MenuEntries.Add(optionsMenuEntry);
	
            // Help Menu
            AddMenuEntry("Help", OnHelp);

            // Credits & Release Notes Menu
            AddMenuEntry("Credits & Release Notes", OnCredits);

            // Purchase Game Menu
            if (!CalypsoHelper.GameConstants.IsSignedIn || Guide.IsTrialMode)
            {
                // Load Song is greyed out when no profile is signed in or the game is a trial.
                // Selecting it then goes to OnInactiveMenuEntrySelected instead of OnLoadSong.
                loadSongMenuEntry.IsActive = false;

                // Only the trial gets the explanatory texts and the purchase entry. A signed-out
                // full version just shows Load Song inactive, with no text.
                if (Guide.IsTrialMode)
                { 
                    loadSongMenuEntry.SecondaryText = "Only available in the full version.";
                    loadSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
                    
                    purchaseGameEntry = new MenuEntry("PURCHASE GAME");
                    purchaseGameEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnPurchaseGame);
                    purchaseGameEntry.SecondaryText = "Buy the full version now!";
                    purchaseGameEntry.SecondaryTextOffset += Functions.PercentOfWidth(0.05d);
                    MenuEntries.Add(purchaseGameEntry);
                }
            }
            // Added after every other entry, so exit is the last item.
            AddExitGameOption(); 

            float aspectRatio = (float)JamStudioGame.graphics.PreferredBackBufferWidth /
                (float)JamStudioGame.graphics.PreferredBackBufferHeight;
            // The ratio must agree with the widescreen setting, with 1.5 as the dividing line. For
            // example, 1280x720 gives 1.78, which matches widescreen on, and 640x480 gives 1.33,
            // which matches widescreen off. A ratio of exactly 1.5, such as 720x480, matches
            // neither, so the graphics are always reinitialized.
            bool matchesSetting = aspectRatio > 1.5f && Settings.Instance.widescreen.Value ||
                aspectRatio < 1.5f && !Settings.Instance.widescreen.Value;
            if (!matchesSetting)
            {
                // Rebuilds the graphics setup through DrawManager, then ApplyChanges pushes the
                // new back buffer to the device.
                CalypsoEngine.DrawManager.InitGraphics(JamStudioGame.graphics);
                JamStudioGame.graphics.ApplyChanges();
            }

            // firstBoot is cleared only in PlayGameMenuEntrySelected. Until the player starts a
            // game, every new main menu shows the welcome again.
            if (SettingsJ.Instance.firstBoot)
                showWelcome = true;
        }

        /// <summary>
        /// Update reads music every frame, so the cue has to be created here before the first
        /// Update.
        /// </summary>
        public override void LoadContent()
        {
            gameLogoTexture = this.ScreenManager.Game.Content.Load<Texture2D>("Textures/drumStudioLogo");

            // Drum Studio music
            music = JamStudio.Audio.GetMusicCue("MainMenu");
            music.Play();

            base.LoadContent();
        }

        /// <summary>
        /// Builds the screen stack for a session. It is also called with null arguments by both
        /// song-load handlers, so it must not read sender or e.
        /// </summary>
        protected override void PlayGameMenuEntrySelected(Object sender, PlayerIndexEventArgs e)
        {
            GameScreen[] screens;
            
            if (SettingsJ.Instance.firstBoot)
            {
                // On first boot a short help slideshow is placed between gameplay and the drummer
                // picker.
                screens = new GameScreen[] 
                { 
                    new JamStudioGameplayScreen(),
                    new SlideshowScreen(1, JamStudio.GameConstants.Instance().HelpScreensListShort), 
                    new CharacterSelectScreen(1),
                    new ControllerSelectScreen()
                };

                // The flag is cleared in memory at once but written to storage only when autosave
                // is on.
                SettingsJ.Instance.firstBoot = false;
                if (SettingsJ.Instance.autosave)
                    SettingsJ.Instance.Save(true);
            }
            else
            {
                screens = new GameScreen[] 
                {                    
                    new JamStudioGameplayScreen(),
                    new CharacterSelectScreen(1),
                    new ControllerSelectScreen()
                };
            }

            // The menu exits and its music is stopped before the loading screen takes over, so the
            // music does not carry into gameplay.
            ExitScreen();
            music.Stop(AudioStopOptions.AsAuthored);
            // A null controlling player lets the loaded screens take input from any controller.
            LoadingScreen.Load(ScreenManager, false, null, screens);
        }

        void OnLoadSong(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this song?";
            LoadGameScreen loadGameScreen = new LoadGameScreen(message, "Song");
            loadGameScreen.LoadingSaveGame += new LoadGameScreen.LoadingSaveGameHandler(loadGameScreen_LoadingSaveGame);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void loadGameScreen_LoadingSaveGame(SaveGameDescription saveGameDescription)
        {
            // LoadFile returns an object that is cast to SongSave. If the result is null, nothing
            // happens and the player stays on the load screen.
            SongSave song = (SongSave)FileManager.LoadFile(saveGameDescription.FileName, typeof(SongSave));

            if (song != null)
            {
                // Gameplay is queued first, and the loaded song is then put into RecordingEditor's
                // static state.
                PlayGameMenuEntrySelected(null, null);
                RecordingEditor.SetSong(song); 
                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");
            } 
        }

        void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this song?";
            // The extra true argument requests the sample list. Its handler reads from the title's
            // own storage rather than the player's save files.
            LoadGameScreen loadGameScreen = new LoadGameScreen(message, "Song", true);
            loadGameScreen.LoadingSaveGame += new LoadGameScreen.LoadingSaveGameHandler(LoadSampleSongResult);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void LoadSampleSongResult(SaveGameDescription saveGameDescription)
        {
            // Sample files sit under a subfolder of the title location, so the listed file name is
            // joined onto that subfolder.
            string fileLocation = Path.Combine(JamStudio.GameConstants.Instance().TitleLocationSubfolder, saveGameDescription.FileName);
            SongSave song = (SongSave)FileManager.LoadFromTitleLocation(fileLocation, typeof(SongSave));

            if (song != null)
            {
                PlayGameMenuEntrySelected(null, null);
                RecordingEditor.SetSong(song);
                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");
            }
        }

        void ConfigureDrumsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Pauses rather than stops the music. Update resumes it once this screen is no longer
            // covered.
            music.Pause();
            ScreenManager.AddScreen(new ConfigureDrumsMenuScreen(e.PlayerIndex, false), null);
        }

        protected void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreenJ(), null);
        }

        void OnHelp(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SlideshowScreen(JamStudio.GameConstants.Instance().HelpScreensList), null);
        }

        void OnCredits(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SlideshowScreen(JamStudio.GameConstants.Instance().CreditsScreensList), null);
        }

        protected void OnPurchaseGame(object sender, PlayerIndexEventArgs e)
        {
            // When no marketplace offer can be made, a notice asks the player to sign in.
            bool offered = Functions.MakeMarketplaceOffer(e.PlayerIndex);
            if (!offered)
            {
                string message = "Sign in to an Xbox LIVE profile to purchase the full version.";
                NotificationBoxScreen notificationScreen = new NotificationBoxScreen(message);
                ScreenManager.AddScreen(notificationScreen, ControllingPlayer);
            }
        }

        // When the user cancels the main menu, ask if Drum Studio should exit.
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Are you sure you want to exit Drum Studio?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        /// <summary>
        /// In trial mode, any inactive entry opens the sell screen. Otherwise the base behaviour
        /// applies.
        /// </summary>
        protected override void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            if (Guide.IsTrialMode)
                ScreenManager.AddScreen(new SellScreen(JamStudio.GameConstants.Instance().SellScreen), playerIndex);
            else
                base.OnInactiveMenuEntrySelected(playerIndex);
        }

        /// <summary>
        /// Fires when trial mode is off and no purchase has been recorded yet. Setting
        /// PurchaseDetected on the shared GameConstants stops this block, and the one in
        /// NewSaveLoadMenuScreen, from running again.
        /// </summary>
        protected override void RefreshEntries()
        {
            if (!JamStudio.GameConstants.Instance().PurchaseDetected && !Guide.IsTrialMode)
            {
                loadSongMenuEntry.IsActive = true;
                loadSongMenuEntry.SecondaryText = null;
                MenuEntries.Remove(purchaseGameEntry);
                ThankYouForPurchase();
                JamStudio.GameConstants.Instance().PurchaseDetected = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The welcome slide is pushed from Update because ScreenManager and ControllingPlayer
            // exist only after this screen has been added. The flag is cleared so the slide is
            // pushed only once.
            if (showWelcome)
            {
                ScreenManager.AddScreen(new SlideshowScreen(new string[] { JamStudio.GameConstants.Instance().WelcomeScreen }), ControllingPlayer);
                showWelcome = false;
            }

            if (!IsExiting)
            {
                // Resumes paused music once nothing covers the menu. If the cue has fully stopped
                // while the menu is active, a new cue is fetched and played instead of reusing the
                // stopped one.
                if (!coveredByOtherScreen && music.IsPaused)
                {
                    music.Resume();
                }
                else if (music.IsStopped && IsActive)
                {
                    music = JamStudio.Audio.GetMusicCue("MainMenu");
                    music.Play();
                }
            }
            else if (!music.IsStopping && !music.IsStopped)
            {
                music.Stop(AudioStopOptions.AsAuthored);
            }

            // Lets the audio system advance each frame, including while this menu is exiting.
            JamStudio.Audio.Update();

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // Places the logo 55% of the width in from the right edge and 76% down. With both
            // width measures at 1280 and a height of 720, that is x = 1280 − 704 = 576 and y =
            // 547.2.
            DrawFunctions.Draw(spriteBatch, gameLogoTexture,
                new Vector2(JamStudio.GameConstants.Instance().ActualScreenWidth - Functions.PercentOfWidth(0.55),
                Functions.PercentOfHeight(0.76)), Color.White);

            spriteBatch.End();
            base.Draw(gameTime);

            // If the game is transitioning between menus, draw the transition
            if (TransitionPosition > 0)
            {
                // While the screen is transitioning, the back buffer is darkened with an alpha of
                // 280 − TransitionAlpha, capped at 255. For example, a TransitionAlpha of 255
                // gives 25, and a TransitionAlpha of 100 gives 180.
                int alpha = Math.Min(255 - TransitionAlpha + 25, 255);
                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }
    }

    /// <summary>
    /// Lets the player pick one of two drummers. The choice is written into
    /// JamStudio.DrawManager.drummer1, and the HUD stays off until a choice is made.
    /// </summary>
    class CharacterSelectScreen : GameScreen
    {
        DrummerCharacter drummer1 = new DrummerCharacter("Drummer1", 8, 279, new Vector2(131, 225));
        DrummerCharacter drummer2 = new DrummerCharacter("Drummer2", 5, 262, new Vector2(118, 201));
        /// <summary>
        /// 0 selects drummer1 and 1 selects drummer2.
        /// </summary>
        int selectedCharacter = 0;
        bool hide = false;
        double hideLength;
        TimeSpan hideStart;

        public CharacterSelectScreen() : this(0) { }
        /// <summary>
        /// hideTime is in seconds. Any nonzero value delays drawing; the main menu passes 1. Input
        /// is still handled while the screen is hidden.
        /// </summary>
        public CharacterSelectScreen(double hideTime)
        {
            hideLength = hideTime;

            if (hideTime != 0)
                hide = true;

            RecordingEditor.DrawHUD = false;
        }

        public override void LoadContent()
        {
            drummer1.LoadContent(ScreenManager.Game.Content);
            drummer2.LoadContent(ScreenManager.Game.Content);

            // drummer1 is placed one width left of CenterX, so its right edge sits at CenterX.
            // drummer2 starts at half the actual width.
            drummer1.PositionX = Functions.CenterX
                 - drummer1.Width;
            drummer2.PositionX = Functions.PercentOfActualWidth(0.5);
        }

        public override void HandleInput(InputState input)
        {
            // Any vertical or horizontal input toggles between the two characters. The increment
            // wraps 1 back to 0.
            if (input.IsMenuUp(ControllingPlayer) ||
                input.IsMenuDown(ControllingPlayer) ||
                input.CheckLeftThumbstick(ControllingPlayer) == true ||
                input.CheckDPadLeftRight(ControllingPlayer))
            {
                selectedCharacter++;
                if (selectedCharacter > 1)
                    selectedCharacter = 0;
            }

            PlayerIndex player;
            if (input.IsMenuSelect(ControllingPlayer, out player))
            {
                // The chosen instance becomes the one DrawManager draws. Its positions are
                // recalculated after the assignment so they are computed for that drummer.
                ExitScreen();
                if (selectedCharacter == 0)
                    JamStudio.DrawManager.drummer1 = drummer1;
                else
                    JamStudio.DrawManager.drummer1 = drummer2;

                JamStudio.DrawManager.drummer1.CalculatePositions();

                RecordingEditor.DrawHUD = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Only the highlighted drummer animates, and only while the screen is uncovered.
            if (!coveredByOtherScreen)
            {
                if (selectedCharacter == 0)
                    drummer1.Update(gameTime);
                else
                    drummer2.Update(gameTime);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            if (hide)
            {
                // hideStart is taken on the first Draw, so the delay counts from when this screen
                // first drew.
                if (hideStart == TimeSpan.Zero)
                {
                    hideStart = gameTime.TotalRealTime;
                }
                // Counts real seconds since hideStart. With hideLength 1, every Draw returns early
                // for the first second.
                double time = gameTime.TotalRealTime.TotalSeconds - hideStart.TotalSeconds;
                if (time < hideLength)
                    return;
                else
                {
                    hide = false;
                    return; // make it wait one more frame to clear the previous screen
                }
            }

            SpriteBatch batch = ScreenManager.SpriteBatch;

            batch.Begin();
            // temporary graphics
            Vector2 pos = new Vector2(Functions.PercentOfActualWidth(0.3),
                Functions.PercentOfHeight(0.15));
            DrawFunctions.DrawString(batch, ScreenManager.Font, "Choose your drummer", pos, Color.White);

            // Opaque mid-grey tint used to dim the drummer that is not selected.
            Color tempColor = new Color((byte)96, (byte)96, (byte)96, (byte)255);
            float titleScale = 2;

            if (selectedCharacter == 0)
            {
                DrawFunctions.DrawString(batch, ScreenManager.Font, "Dave", new Vector2(drummer1.Position.X +
                Functions.PercentOfWidth(0.05), drummer1.Position.Y + Functions.PercentOfHeight(0.05)), Color.White,
                    0f, Vector2.Zero, titleScale, SpriteEffects.None, 0f);
                drummer1.Color = Color.White;
                drummer2.Color = tempColor;
            }
            else
            {
                DrawFunctions.DrawString(batch, ScreenManager.Font, "Riley", new Vector2(drummer2.Position.X +
                Functions.PercentOfWidth(0.05), drummer2.Position.Y + Functions.PercentOfHeight(0.05)), Color.White,
                    0f, Vector2.Zero, titleScale, SpriteEffects.None, 0f);
                drummer1.Color = tempColor;
                drummer2.Color = Color.White;
            }

            drummer1.Draw(batch);
            drummer2.Draw(batch);

            batch.End();
        }
    }

    /// <summary>
    /// Lists the drum sound categories. Its entries are added in SoundsList order and no back entry
    /// is appended, so SelectedEntry indexes SoundsList directly.
    /// </summary>
    class ConfigureDrumsCategoryMenuScreen : MenuScreen
    {
        InputDrum.DrumPad drumPadToChange;
        DrumDatabase drumDatabase = DrumDatabase.Instance;

        public ConfigureDrumsCategoryMenuScreen(InputDrum.DrumPad drumPad) : base("Category")
        {
            drumPadToChange = drumPad;

            foreach (DrumDatabase.Category category in drumDatabase.SoundsList)
            {
                MenuEntry tempEntry = new MenuEntry(category.Name);
                tempEntry.Selected += this.CategoryEntrySelected;
                MenuEntries.Add(tempEntry);
            }
        }

        private void CategoryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Relies on entry order matching SoundsList. Adding an entry before the categories
            // would shift this index.
            ScreenManager.AddScreen(new ConfigureDrumsSoundListMenuScreen(drumPadToChange,
                drumDatabase.SoundsList[SelectedEntry]), e.PlayerIndex);
        }
    }

    /// <summary>
    /// In-game song menu. Unlike the main menu, a new or loaded song is installed in place and the
    /// menus close back to gameplay.
    /// </summary>
    class NewSaveLoadMenuScreen : MenuScreen
    {
        MenuEntry saveSongMenuEntry;
        MenuEntry loadSongMenuEntry;

        public NewSaveLoadMenuScreen()
            : base("New/Save/Load")
        {
            // New song
            MenuEntry newSongMenuEntry = new MenuEntry("New Song");
            newSongMenuEntry.Selected += this.NewSongEntrySelected;
            MenuEntries.Add(newSongMenuEntry);

            // Save Load Menu
            saveSongMenuEntry = new MenuEntry("Save song");
            loadSongMenuEntry = new MenuEntry("Load song");
            // Signed-out play disables both save and load. Trial mode further disables load and
            // gives it explanatory text.
            if (!CalypsoHelper.GameConstants.IsSignedIn)
            {
                saveSongMenuEntry.IsActive = false;
                loadSongMenuEntry.IsActive = false;
            }
            if (Guide.IsTrialMode)
            { 
                loadSongMenuEntry.IsActive = false;
                loadSongMenuEntry.SecondaryText = "Only available in the full version.";
                loadSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
            }
            // Handlers are attached even to inactive entries. Selecting an inactive entry goes to
            // OnInactiveMenuEntrySelected instead.
            saveSongMenuEntry.Selected += this.SaveSongEntrySelected;
            loadSongMenuEntry.Selected += this.LoadSongEntrySelected;

            MenuEntries.Add(saveSongMenuEntry);
            MenuEntries.Add(loadSongMenuEntry);
            AddMenuEntry("Load Sample Song", OnLoadSampleSong);

            AddBackOption();
        }

        /// <summary>
        /// Signed-out or trial play keeps load disabled. Otherwise, the first time through, load is
        /// reactivated and the purchase is acknowledged. The save entry is not touched here.
        /// </summary>
        protected override void RefreshEntries()
        {
            if (!CalypsoHelper.GameConstants.IsSignedIn ||
                Guide.IsTrialMode)
            {
                loadSongMenuEntry.IsActive = false;
                return;
            }
            if (!JamStudio.GameConstants.Instance().PurchaseDetected)
            {
                loadSongMenuEntry.IsActive = true;
                loadSongMenuEntry.SecondaryText = null;
                ThankYouForPurchase();
                JamStudio.GameConstants.Instance().PurchaseDetected = true;
            }
        }

        protected override void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            // Matches by display text, so this string must stay identical to the one given to
            // loadSongMenuEntry.
            if (Guide.IsTrialMode && MenuEntries[SelectedEntry].Text == "Load song")
                ScreenManager.AddScreen(new SellScreen(JamStudio.GameConstants.Instance().SellScreen), playerIndex);
            else
                base.OnInactiveMenuEntrySelected(playerIndex);
        }

        void NewSongEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            const string message = "Are you sure you want to start a new song?  \nAny unsaved song will be lost.";

            MessageBoxScreen confirmNewSongMessageBox = new MessageBoxScreen(message);
            confirmNewSongMessageBox.Accepted += ConfirmNewSongMessageBoxAccepted;
            ScreenManager.AddScreen(confirmNewSongMessageBox, e.PlayerIndex);
        }

        protected void ConfirmNewSongMessageBoxAccepted(object sender, EventArgs e)
        {
            RecordingEditor.SetSong(new SongSave());
            // Closes this menu and its parent so play resumes with the empty song.
            ExitScreenAndParent();
        }

        void LoadSongEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this song?  \nAny unsaved song will be lost.";
            LoadGameScreen loadGameScreen = new LoadGameScreen(message, "Song");
            loadGameScreen.LoadingSaveGame += new LoadGameScreen.LoadingSaveGameHandler(loadGameScreen_LoadingSaveGame);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void loadGameScreen_LoadingSaveGame(SaveGameDescription saveGameDescription)
        {
            SongSave song = (SongSave)FileManager.LoadFile(saveGameDescription.FileName, typeof(SongSave));

            if (song != null)
            {
                RecordingEditor.SetSong(song);
                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");
                ExitScreenAndParent();
            } 
        }

        void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this song?  \nAny unsaved song will be lost.";
            LoadGameScreen loadGameScreen = new LoadGameScreen(message, "Song", true);
            loadGameScreen.LoadingSaveGame += new LoadGameScreen.LoadingSaveGameHandler(LoadSampleSongResult);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void LoadSampleSongResult(SaveGameDescription saveGameDescription)
        {
            string fileLocation = Path.Combine(JamStudio.GameConstants.Instance().TitleLocationSubfolder, saveGameDescription.FileName);
            SongSave song = (SongSave)FileManager.LoadFromTitleLocation(fileLocation, typeof(SongSave));

            if (song != null)
            {
                RecordingEditor.SetSong(song);
                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");
                ExitScreenAndParent();
            }
        }

        void SaveSongEntrySelected(Object sender, PlayerIndexEventArgs e)
        {
            // Saving is offered only when the song has content; an empty song gets a hint on how
            // to start recording instead.
            if (!RecordingEditor.Song.IsEmpty)
            {
                // Calculate Play Time
                double time = RecordingEditor.Song.SongLength;
                // The cast applies before the modulo. SongLength 125.7 becomes 125, giving 125 %
                // 60 = 5, padded to "05", and 125 / 60 = 2, so the text is "2:05".
                int seconds = (int)time % 60;
                String Zero;
                if (seconds < 10) Zero = "0" + seconds.ToString(); else Zero = seconds.ToString();
                int minutes = (int)time / 60;
                string playTime = minutes + ":" + Zero;

                // A struct local passed by value must have every field assigned. Any field later
                // added to ScreenText has to be set here as well.
                SaveGameScreen.ScreenText text;
                text.title = "Save Song";
                text.instructionToUser = "Enter your song name";
                text.defaultText = "Song";
                ScreenManager.AddScreen(new SaveGameScreen(RecordingEditor.Song, playTime, text, "Song"), e.PlayerIndex);
            }
            else
            {
                string message = "No recording to save.  \nPress Up on the DPad during gameplay to start recording.";
                NotificationBoxScreen notificationScreen = new NotificationBoxScreen(message);
                ScreenManager.AddScreen(notificationScreen, ControllingPlayer);
            }
        }
    }

    /// <summary>
    /// Edit menu. The undo and redo entries show their stack depths as rows of bars, which are
    /// refreshed after each successful action.
    /// </summary>
    class UndoRedoMenuScreen : MenuScreen
    {
        MenuEntry undoMenuEntry;
        MenuEntry redoMenuEntry;

        public UndoRedoMenuScreen() : base("Edit Song")
        { 
            undoMenuEntry = new MenuEntry("Undo");
            undoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.UndoStackSize);
            undoMenuEntry.SecondaryTextOnHighlight = false;
            undoMenuEntry.Selected += this.UndoEntrySelected;
            MenuEntries.Add(undoMenuEntry);

            redoMenuEntry = new MenuEntry("Redo");
            redoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.RedoStackSize);
            redoMenuEntry.SecondaryTextOnHighlight = false;
            redoMenuEntry.Selected += this.RedoEntrySelected;
            MenuEntries.Add(redoMenuEntry);

            AddMenuEntry("Delete", "Select a section of the song to delete", OnDelete, false);
        }

        /// <summary>
        /// Returns one "[]" per item, capped at 24, so the text is at most 48 characters. For
        /// example, a count of 3 gives "[][][]", and zero or a negative count gives "".
        /// </summary>
        private string SecondaryText(int count)
        {
            if (count > 24)
                count = 24;
            string text = "";

            for (int i = 0; i < count; i++)
                text += "[]";

            return text;
        }

        private void UpdateEntries()
        {
            undoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.UndoStackSize);
            redoMenuEntry.SecondaryText = SecondaryText(RecordingEditor.RedoStackSize);
        }

        // event to set the Undo command.
        private void UndoEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The bars are refreshed only on success, because a failed undo leaves both stacks as
            // they were.
            bool success = RecordingEditor.Undo();
            if (success)
            {
                UpdateEntries();
                Text.DisplayMessage("Undo");
            }
            else
                Text.DisplayMessage("Nothing to undo!");
        }

        // event to set the Redo command.
        private void RedoEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            bool success = RecordingEditor.Redo();
            if (success)
            {
                UpdateEntries();
                Text.DisplayMessage("Redo");
            }
            else
                Text.DisplayMessage("Nothing to redo!");
        }

        void OnDelete(object sender, PlayerIndexEventArgs e)
        {
            // Turns on delete mode and closes the menus, so the section to delete is chosen during
            // gameplay.
            RecordingEditor.DeleteMode = true;
            ExitScreenAndParent();
        }
    }
}
