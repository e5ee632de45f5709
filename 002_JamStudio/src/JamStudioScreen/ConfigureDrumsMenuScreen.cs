#region File Description
//-----------------------------------------------------------------------------
// ConfigureDrumsMenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CalypsoEngine;
using GameStateManagement;
using JamStudio;
#endregion

namespace JamStudioScreen
{
    /// <summary>
    /// Configure drums menu screen.
    /// </summary>
    class ConfigureDrumsMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// The player whose drum pads this menu currently shows and edits; Change Player can change
        /// it.
        /// </summary>
        PlayerIndex configuringPlayer;
        /// <summary>
        /// Set when the configuring player's kit is a Rock Band drum kit. The Yellow menu entry is
        /// then removed, and every entry from index 3 onward maps to the drum pad one higher.
        /// </summary>
        bool isRockBandDrumKit = false;
        bool controllerOption = false;
        MenuEntry loadDrumProfileMenuEntry;
        MenuEntry saveDrumProfileMenuEntry;
        System.Random random = new System.Random();
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigureDrumsMenuScreen(PlayerIndex playerIndex)
            : this(playerIndex, true)
        {
        }

        /// <summary>
        /// controllerOption decides whether the Add/Remove Controllers entry is added.
        /// </summary>
        public ConfigureDrumsMenuScreen(PlayerIndex playerIndex, bool controllerOption)
            : base("")
        {
            this.controllerOption = controllerOption;
            string menuTitleText = "Configure Drums for " + CalypsoHelper.Functions.GetGamertag(playerIndex);
            configuringPlayer = playerIndex;

            if (CalypsoHelper.Functions.IsRockBandDrumKit(configuringPlayer))
                isRockBandDrumKit = true;

            // Build up a tile that says which player is configuring their settings.
            menuTitle = menuTitleText;
        }

        /// <summary>
        /// Gets the text to display for each drum menu entry.
        /// </summary>
        string GetMenuEntryText(InputDrum.DrumPadColor drumPad)
        {
            string text = drumPad.ToString();
            if (drumPad == InputDrum.DrumPadColor.KickPedal)
                return "Kick Pedal";
            // On kits that are not Rock Band kits, Yellow is labelled as a cymbal.
            if (drumPad == InputDrum.DrumPadColor.Yellow && !isRockBandDrumKit)
                return "Yellow Cymbal";
            if (drumPad == InputDrum.DrumPadColor.OrangeCymbal)
                return "Orange Cymbal";
            return text += " Drum Pad";
        }

        string GetMenuEntryTextGamePad(InputDrum.DrumPadColor drumPad)
        {
            if (drumPad == InputDrum.DrumPadColor.Red)
                return "B Button";
            if (drumPad == InputDrum.DrumPadColor.Yellow)
                return "Y Button";
            if (drumPad == InputDrum.DrumPadColor.Blue)
                return "X Button";
            if (drumPad == InputDrum.DrumPadColor.OrangeCymbal)
                return "Right Bumper";
            if (drumPad == InputDrum.DrumPadColor.Green)
                return "A Button";
            // Any pad not matched above, including KickPedal, is labelled as the left bumper.
            return "Left Bumper";
        }

        /// <summary>
        /// Gets the text to display for secondary menu entry descriptions.
        /// </summary>
        string GetMenuEntrySecondaryText(InputDrum.DrumPadColor drumPad)
        {
            // This assumes the player's input is an InputDrum. If it is not, drum is null and the
            // next line throws.
            InputDrum drum = CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input as InputDrum;
            return drum.DrumPads[(int)drumPad].SoundCue;
        }

        /// <summary>
        /// Load the menu contents.
        /// </summary>
        public override void LoadContent()
        {
            // The drum entries read from PlayerManager.player, so with no players the screen
            // closes before building any entries.
            if (PlayerManager.player.Count == 0)
            {
                CalypsoHelper.Text.DisplayMessage("Whoops!  Enter this screen from gameplay to use.");
                ExitScreen();
                return;
            }

            InputDrum.DrumPadColor[] drumPads = CalypsoHelper.Functions.GetEnumValues<InputDrum.DrumPadColor>();

            // Entry n is built for pad n, so each drum entry's index equals its pad's enum value
            // until the Yellow entry is removed below.
            for (int n = 0; n < drumPads.Length; n++)
            {
                MenuEntry drumMenuEntry;
                if (CalypsoHelper.Functions.IsGamePad(configuringPlayer))
                {
                    if (!ControllerSelectScreen.DrawFakeDrums)
                        drumMenuEntry = new MenuEntry(GetMenuEntryTextGamePad((InputDrum.DrumPadColor)n));
                    else
                        drumMenuEntry = new MenuEntry(GetMenuEntryText((InputDrum.DrumPadColor)n));
                }
                else
                    drumMenuEntry = new MenuEntry(GetMenuEntryText((InputDrum.DrumPadColor)n));

                drumMenuEntry.Selected += ConfigureDrumPadEntrySelected;
                // Set the secondary entry text
                drumMenuEntry.SecondaryText = GetMenuEntrySecondaryText((InputDrum.DrumPadColor)n);
                // The sound name is drawn at a fixed offset from the entry label.
                drumMenuEntry.SecondaryTextOffset = (float)CalypsoHelper.Functions.PercentOfWidth(0.18);               
                drumMenuEntry.SecondaryTextOnHighlight = false;
                MenuEntries.Add(drumMenuEntry);
            }

            // If playing Rock Band Drums, remove Yellow drum entry.  
            // There is no Scarlett (no fake drum pad with that color).
            if (isRockBandDrumKit)
                MenuEntries.RemoveAt(3);

            // Add a custom entry to change the active player.

            AddMenuEntry("Change Player","Configure another player's drums",CalypsoHelper.Functions.PercentOfWidth(0.18), 
                OnChangePlayer,true);

            // Add entry to allow user to add more controllers.
            if (controllerOption)
                AddMenuEntry( "Add/Remove Controllers",OnControllers);

            // Add entry to allow user to Randomize drums.         
            AddMenuEntry("Randomize Drums", OnRandomize,true);

            // Add entry to allow user to Default drums.
            AddMenuEntry("Restore Default", OnDefault);

            saveDrumProfileMenuEntry = new MenuEntry("Save Drum Profile");
            saveDrumProfileMenuEntry.Selected += SaveDrumProfileEntrySelected;
            saveDrumProfileMenuEntry.Spacer = true;
            MenuEntries.Add(saveDrumProfileMenuEntry);

            loadDrumProfileMenuEntry = new MenuEntry("Load Drum Profile");
            loadDrumProfileMenuEntry.Selected += LoadDrumProfileEntrySelected;
            MenuEntries.Add(loadDrumProfileMenuEntry);

            AddMenuEntry("Load Drum Profile Preset", OnLoadDrumProfilePreset);

            // Saving and loading a drum profile need a signed-in player, so those entries start
            // inactive. RefreshDescriptions updates them every frame.
            if (!CalypsoHelper.GameConstants.IsSignedIn)
            {
                loadDrumProfileMenuEntry.IsActive = false;
                saveDrumProfileMenuEntry.IsActive = false;
            }

            // Play the highlighted entry's sound.
            Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);
            base.LoadContent();
        }
        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Change Drum menu entry is selected.
        /// </summary>
        void ConfigureDrumPadEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // On a Rock Band kit, entries at index 3 and above sit one below their pad because the
            // Yellow entry was removed, so the pad index is SelectedEntry + 1.
            if (isRockBandDrumKit && SelectedEntry >= 3)
            {
                // Kick drum is set to the Green drum pad.
                ScreenManager.AddScreen(new ConfigureDrumsCategoryMenuScreen(
                    (CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input as InputDrum).DrumPads[SelectedEntry + 1]), 
                    e.PlayerIndex);
            }
            else
                ScreenManager.AddScreen(new ConfigureDrumsCategoryMenuScreen(
                    (CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input as InputDrum).DrumPads[SelectedEntry]), 
                    e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for the change player menu entry is selected - 
        /// and goes to the next player.
        /// </summary>
        void OnChangePlayer(object sender, PlayerIndexEventArgs e)
        {
            PlayerIndex oldPlayer = configuringPlayer;
            // Go to the next player
            configuringPlayer++;
            // The player index wraps from Four back to One.
            if (configuringPlayer > PlayerIndex.Four)
                configuringPlayer = PlayerIndex.One;

            // This loop looks for the next active player. It never ends if no player is active,
            // and it returns to the starting player when that player is the only active one.
            while (!InputState.IsActive[(int)configuringPlayer])
            {
                configuringPlayer++;
                if (configuringPlayer > PlayerIndex.Four)
                    configuringPlayer = PlayerIndex.One;
            }
            // If this player is the same as the old player, update the title screen.
            if (oldPlayer == configuringPlayer)
            {
                // There is only one player active.
                // Tell user there is only one player active. 
                string msg = "Only one controller is active.  \nSelect Add/Remove Controllers and add more "
                    + "\ncontrollers to be able to configure them.";
                NotificationBoxScreen msgScreen = new NotificationBoxScreen(msg);
                ScreenManager.AddScreen(msgScreen, null);
                return;
            }


            // Set the radio select screen title.
            menuTitle = "Configure Drums for " + CalypsoHelper.Functions.GetGamertag(configuringPlayer);

            // Match the Yellow entry to the new player's kit type.
            bool wasRockBandDrumKit = isRockBandDrumKit;
            isRockBandDrumKit = CalypsoHelper.Functions.IsRockBandDrumKit(configuringPlayer);
            if (isRockBandDrumKit && !wasRockBandDrumKit)
            {
                MenuEntries.RemoveAt(3);
                selectedEntry--;
            }
            else if (!isRockBandDrumKit && wasRockBandDrumKit)
            {
                MenuEntry yellowMenuEntry = new MenuEntry("");
                yellowMenuEntry.Selected += ConfigureDrumPadEntrySelected;
                yellowMenuEntry.SecondaryTextOffset = (float)CalypsoHelper.Functions.PercentOfWidth(0.18);
                yellowMenuEntry.SecondaryTextOnHighlight = false;
                MenuEntries.Insert(3, yellowMenuEntry);
                selectedEntry++;
            }

            // Set each menu entry to the new player.
            int entriesToModify = CalypsoHelper.Functions.GetEnumLength<InputDrum.DrumPadColor>();

            // The Rock Band kit shows one drum entry fewer, so one fewer label is rewritten.
            if (isRockBandDrumKit)
                entriesToModify--;

            for (int n = 0; n < entriesToModify; n++)                
            {
                // When the new player uses a gamepad, it gets button labels with no Rock Band
                // index shift.
                if (CalypsoHelper.Functions.IsGamePad(configuringPlayer))
                    MenuEntries[n].Text = GetMenuEntryTextGamePad((InputDrum.DrumPadColor)n);
                else if (isRockBandDrumKit && n >= 3)
                    MenuEntries[n].Text = GetMenuEntryText((InputDrum.DrumPadColor)(n + 1));
                else
                    MenuEntries[n].Text = GetMenuEntryText((InputDrum.DrumPadColor)n);
            }
        }

        /// <summary>
        /// Gets a random drum pad from the database.
        /// </summary>
        /// <returns></returns>
        InputDrum.DrumPad GetRandomDrumPad()
        {
            int size = DrumDatabase.Instance.SoundsList.Count;
            // Get a random type
            int subSet = random.Next(size);

            // Get a random animation from the type.
            int animationIndex = DrumDatabase.Instance.SoundsList[subSet].Sounds.Count;
            // Both Next calls return a value from 0 to the count minus one. If either list is
            // empty, Next returns 0 and the indexing throws.
            int animationCount = random.Next(animationIndex);

            // Get a random sound and set it to 
            DrumDatabase.Sound sound = DrumDatabase.Instance.SoundsList[subSet].Sounds[animationCount];

            InputDrum.DrumPad drumPad = new InputDrum.DrumPad();
            drumPad.SoundCue = sound.Name;
            // The sound's animation value is cast directly to the drummer animation enum.
            drumPad.Animation = (DrummerCharacter.Drum)sound.Animation;

            return drumPad;
        }

        void OnRandomizeConfirm(object sender, PlayerIndexEventArgs e)
        {
            InputDrum.DrumPadColor[] drumPads = CalypsoHelper.Functions.GetEnumValues<InputDrum.DrumPadColor>();
            // Every pad gets its own random sound, including pads that have no menu entry on a
            // Rock Band kit.
            for (int n = 0; n < drumPads.Length; n++)
                (CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input as InputDrum).DrumPads[(int)drumPads[n]] = GetRandomDrumPad();
        }

        void OnRandomize(object sender, PlayerIndexEventArgs e)
        {
            string message = "Randomize drums?  \nThis will replace your current drum profile.";
            MessageBoxScreen confirmRandomize = new MessageBoxScreen(message);
            // Pads change only once the player accepts; if they cancel, the profile is left as it
            // is.
            confirmRandomize.Accepted += OnRandomizeConfirm;
            ScreenManager.AddScreen(confirmRandomize, e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the default menu entry is selected.
        /// </summary>
        void OnRestoreConfirm(object sender, PlayerIndexEventArgs e)
        {
            (CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input as InputDrum).Init();
        }

        void OnDefault(object sender, PlayerIndexEventArgs e)
        {
            string message = "Restore default drum profile?  \nThis will replace your current drum profile.";
            MessageBoxScreen confirmDefault = new MessageBoxScreen(message);
            confirmDefault.Accepted += OnRestoreConfirm;
            ScreenManager.AddScreen(confirmDefault, e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the controllers menu entry is selected.
        /// Launches a new screen allowing player to add/remove controllers.
        /// </summary>
        void OnControllers(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControllerSelectScreen(true), null);
        }
        

        private void LoadDrumProfileEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this drum profile?  \nIt will replace your current drum profile.";
            SaveLoad.LoadGameScreen loadGameScreen = new SaveLoad.LoadGameScreen(message, "Drum Profile", "Drum Profile");

            loadGameScreen.LoadingSaveGame += new SaveLoad.LoadGameScreen.LoadingSaveGameHandler(loadGameScreen_LoadingSaveGame);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void loadGameScreen_LoadingSaveGame(SaveLoad.SaveGameDescription saveGameDescription)
        {
            InputDrum.DrumPad[] drumPads = (InputDrum.DrumPad[])CalypsoHelper.FileManager.LoadFile(saveGameDescription.FileName,
                typeof(InputDrum.DrumPad[]));

            // A null result leaves the current pads unchanged and shows no message.
            if (drumPads != null)
            {
                ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads = drumPads;
                CalypsoHelper.Text.DisplayMessage(saveGameDescription.ChapterName + " loaded.");
            }
        }

        void OnLoadDrumProfilePreset(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this drum profile?  \nIt will replace your current drum profile.";
            SaveLoad.LoadGameScreen loadGameScreen = new SaveLoad.LoadGameScreen(message, "Drum Profile", "Drum Profile Preset",true);

            loadGameScreen.LoadingSaveGame += new SaveLoad.LoadGameScreen.LoadingSaveGameHandler(LoadDrumProfilePresetResult);
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void LoadDrumProfilePresetResult(SaveLoad.SaveGameDescription saveGameDescription)
        {
            // Preset profiles are read from the title location subfolder, not from the user's own
            // save storage.
            InputDrum.DrumPad[] drumPads = (InputDrum.DrumPad[])CalypsoHelper.FileManager.LoadFromTitleLocation(
                System.IO.Path.Combine(GameConstants.Instance().TitleLocationSubfolder, saveGameDescription.FileName),
                typeof(InputDrum.DrumPad[]));
            if (drumPads != null)
            {
                ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads = drumPads;
                CalypsoHelper.Text.DisplayMessage(saveGameDescription.ChapterName + " loaded.");
            }
        }

        /// <summary>
        /// Event handler for save drum presets custom menu entry is selected.
        /// </summary>
        void SaveDrumProfileEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SaveLoad.SaveGameScreen.ScreenText screenText = new SaveLoad.SaveGameScreen.ScreenText();
            screenText.title = "Save Drum Profile";
            screenText.instructionToUser = "Enter drum profile name:";
            screenText.defaultText = "Drum Profile";

            // This passes the player's current pad array directly to the save screen.
            ScreenManager.AddScreen(new SaveLoad.SaveGameScreen(((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads,
                null, screenText, "Drum Profile", "Drum Profile"), e.PlayerIndex);
        }

        /// <summary>
        /// Exits screen and prompts user to autosave their controller profiles.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (CalypsoHelper.GameConstants.IsSignedIn && SettingsJ.Instance.autosave)
            {
                // The lead controller's pads are stored on their own, as well as inside the
                // per-player list.
                SettingsJ.Instance.leadDrumProfile = ((InputDrum)CalypsoEngine.PlayerManager.player[(int)CalypsoHelper.GameConstants.leadController].inputSource.input).DrumPads;

                List<InputDrum.DrumPad[]> drumProfiles = new List<InputDrum.DrumPad[]>();
                // Profiles are collected for players One through Four, in order, so list index n
                // matches player n.
                for (PlayerIndex n = 0; n <= PlayerIndex.Four; n++)
                {

                    drumProfiles.Add(((InputDrum)CalypsoEngine.PlayerManager.player[(int)n].inputSource.input).DrumPads);
                }
                SettingsJ.Instance.drumProfiles = drumProfiles;
                // The autosave message appears only when Save reports success; the screen exits
                // either way.
                if (SettingsJ.Instance.Save(true))
                    CalypsoHelper.Text.DisplayMessage("Settings autosaved.");
            }
            base.OnCancel(playerIndex);
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Moving up or down wraps around the ends of the list and plays the highlighted
                // entry's SecondaryText as a sound cue.
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = MenuEntries.Count - 1;
                // Play the highlighted entry's sound.
                Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= MenuEntries.Count)
                    selectedEntry = 0;

                // Play the highlighted entry's sound.
                Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);
            }

            // Accept or cancel the menu?
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Launches a new screen allowing player to change the drum pad.
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }

        }
        #endregion

        #region Draw

        /// <summary>
        /// This runs every frame from Update, so pad changes made on other screens and sign-in
        /// changes show up without rebuilding the menu.
        /// </summary>
        void RefreshDescriptions()
        {
            // Set each menu entry the corresponding drum sound name (per selected person).
            // Ignore color, don't need it for this menu.

            InputDrum.DrumPadColor[] drumPads = CalypsoHelper.Functions.GetEnumValues<InputDrum.DrumPadColor>();
            int size;
            if (isRockBandDrumKit)
                size = drumPads.Length - 1;
            else
                size = drumPads.Length;
            for (int n = 0; n < size; n++)
            {
                // On a Rock Band kit, entries from index 3 onward show the sound of the pad one
                // higher, which skips the removed Yellow entry.
                if (isRockBandDrumKit && n >= 3)
                {
                    // Kick drum is set to the Green drum pad.
                    MenuEntries[n].SecondaryText = GetMenuEntrySecondaryText((InputDrum.DrumPadColor)(n+1));
                }
                else
                {
                    MenuEntries[n].SecondaryText = GetMenuEntrySecondaryText((InputDrum.DrumPadColor)(n));
                }
            }

            if (!CalypsoHelper.GameConstants.IsSignedIn)
            {
                loadDrumProfileMenuEntry.IsActive = false;
                saveDrumProfileMenuEntry.IsActive = false;
            }
            else
            {
                loadDrumProfileMenuEntry.IsActive = true;
                saveDrumProfileMenuEntry.IsActive = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            RefreshDescriptions();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion
    }
}
