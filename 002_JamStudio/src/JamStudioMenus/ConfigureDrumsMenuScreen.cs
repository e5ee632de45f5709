/*
 * Lets a player remap each drum pad of their InputDrum to a sound. There is one menu entry per
 * DrumPadColor, showing the pad's label and, as secondary text, its current cue; choosing an entry
 * opens a category screen for that pad. Further entries switch to another active player, add or
 * remove controllers, randomize, restore defaults, and save or load profiles from storage or from
 * title presets. Every Update re-reads the cues so that changes made by child screens appear, and
 * moving the highlight previews the cue. On a Rock Band kit the kick pedal entry is removed, so
 * menu positions from 3 upward map to pad index plus one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using CalypsoHelper;
using CalypsoEngine;
using GameStateManagement;
using JamStudio;
using SaveLoad;

namespace JamStudioMenus
{
    /// <summary>
    /// The configure drums menu screen is popped up from settings and presents a menu of each of the
    /// mapped drum pads so that the user can select a drum pad to change.
    /// </summary>
    internal class ConfigureDrumsMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Index into PlayerManager.player of the player whose pads every handler here reads and
        /// writes; OnChangePlayer moves it.
        /// </summary>
        PlayerIndex configuringPlayer;              // player index of player to configure.
        /// <summary>
        /// When true, the kick pedal entry is absent from MenuEntries, and every mapping between
        /// menu position and pad index shifts by one from position 3 onward.
        /// </summary>
        bool isRockBandDrumKit;
        /// <summary>
        /// Controls whether LoadContent adds the Add/Remove Controllers entry.
        /// </summary>
        bool controllerOption;

        MenuEntry loadDrumProfileMenuEntry;
        MenuEntry saveDrumProfileMenuEntry;

        /// <summary>
        /// This is default behavior - Allow option to add/remove controllers.
        /// </summary>
        public ConfigureDrumsMenuScreen(PlayerIndex playerIndex) : this(playerIndex, true)
        {
        }

        /// <summary>
        /// Shared generator used by GetRandomDrumPad for both the category and the sound picks.
        /// </summary>
        Random random = new Random();

        /// <summary>
        /// Can allow or disallow changes to controllers (GamePads and Drum Kit #2s).
        /// </summary>
        public ConfigureDrumsMenuScreen(PlayerIndex playerIndex, bool controllerOption) : base("")
        {
            this.controllerOption = controllerOption;
            // The title is built here and assigned after the base constructor, because it needs
            // the configuring player's gamertag.
            string menuTitle = "Configure Drums for " + Functions.GetGamertag(playerIndex);

            configuringPlayer = playerIndex;
            if (Functions.IsRockBandDrumKit(configuringPlayer))
                isRockBandDrumKit = true;

            this.menuTitle = menuTitle;
        }

        #endregion

        #region Public Methods

        private string GetMenuEntryText(InputDrum.DrumPadColor drumPad)
        {
            // Need usable names.
            string drum = drumPad.ToString();
            // Labels differ by pad: Yellow is called a cymbal only when the kit is not a Rock Band
            // kit, OrangeCymbal and KickPedal get fixed names, and any other pad becomes its enum
            // name followed by "Drum Pad".
            if (drumPad == InputDrum.DrumPadColor.KickPedal)
                return "Kick Pedal";
            else if (drumPad == InputDrum.DrumPadColor.Yellow && !isRockBandDrumKit)
                return "Yellow Cymbal";
            else if (drumPad == InputDrum.DrumPadColor.OrangeCymbal)
                return "Orange Cymbal";
            else return drum + " Drum Pad";
        }

        private string GetMenuEntryTextGamePad(InputDrum.DrumPadColor drumPad)
        {
            // Maps each pad colour to the controller button that triggers it; any colour not
            // listed here falls through to "Left Bumper".
            if (drumPad == InputDrum.DrumPadColor.Red) return "B Button";
            else if (drumPad == InputDrum.DrumPadColor.Yellow) return "Y Button";
            else if (drumPad == InputDrum.DrumPadColor.Blue) return "X Button";
            else if (drumPad == InputDrum.DrumPadColor.OrangeCymbal) return "Right Bumper";
            else if (drumPad == InputDrum.DrumPadColor.Green) return "A Button";
            else return "Left Bumper";
        }

        /// <summary>
        /// This needs to be recalculated when sound is changed or controller is swapped.
        /// </summary>
        private string GetMenuEntrySecondaryText(InputDrum.DrumPadColor drumPad)
        {
            // The current cue name of the pad is read straight from the player's input each time
            // it is called, so the result tracks any later change to that pad.
            return ((InputDrum)PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads[(int)drumPad].SoundCue;
        }

        public override void LoadContent()
        {
            // With no players loaded there are no drum pads to configure, so the screen closes
            // itself before building any entries.
            if (PlayerManager.player.Count == 0)
            {
                Text.DisplayMessage("Whoops!  Enter this screen from gameplay to use.");
                ExitScreen();
                return;
            }

            InputDrum.DrumPadColor[] drums = Functions.GetEnumValues<InputDrum.DrumPadColor>();
            // Position i is cast directly to DrumPadColor, so the entry order follows the enum's
            // numeric values starting at 0.
            for (int i = 0; i < drums.Length; i++)
            {
                MenuEntry configureDrumEntry;

                // Two ways to add entry - if controller, then <type> Button, if drum pad, then <type> Drum Pad.
                if (Functions.IsGamePad(configuringPlayer))
                    configureDrumEntry = new MenuEntry(GetMenuEntryTextGamePad((InputDrum.DrumPadColor)i));
                else
                    configureDrumEntry = new MenuEntry(GetMenuEntryText((InputDrum.DrumPadColor)i));
                
                configureDrumEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(ConfigureDrumPadEntrySelected);
                configureDrumEntry.SecondaryText = GetMenuEntrySecondaryText((InputDrum.DrumPadColor)i);
                // The secondary text (the current cue) is drawn offset by 18% of the screen width
                // from the label, and it also stays visible when the entry is not highlighted.
                configureDrumEntry.SecondaryTextOffset = Functions.PercentOfWidth(0.18);
                configureDrumEntry.SecondaryTextOnHighlight = false;

                MenuEntries.Add(configureDrumEntry);
            }

            // Remove kick drum on Rock Band Drum Set because it is triggered from foot pedal.
            if (isRockBandDrumKit)
            {
                // Position 3 is where the kick pedal entry sits in this list;
                // ConfigureDrumPadEntrySelected, OnChangePlayer and RefreshDescriptions all rely
                // on that position.
                MenuEntries.RemoveAt(3);
            }

            AddMenuEntry("Change Player", "Configure another player's drums", Functions.PercentOfWidth(0.18), OnChangePlayer, true);
            if (controllerOption)
                AddMenuEntry("Add/Remove Controllers", OnControllers);
            AddMenuEntry("Randomize Drums", OnRandomize, true);
            AddMenuEntry("Restore Default", OnDefault);

            saveDrumProfileMenuEntry = new MenuEntry("Save Drum Profile");
            saveDrumProfileMenuEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(SaveDrumProfileEntrySelected);
            saveDrumProfileMenuEntry.Spacer = true;
            MenuEntries.Add(saveDrumProfileMenuEntry);

            loadDrumProfileMenuEntry = new MenuEntry("Load Drum Profile");
            loadDrumProfileMenuEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(LoadDrumProfileEntrySelected);
            MenuEntries.Add(loadDrumProfileMenuEntry);

            AddMenuEntry("Load Drum Profile Preset", OnLoadDrumProfilePreset);

            // Storage-backed save and load need a signed-in profile; RefreshDescriptions
            // re-evaluates this on every Update, so signing in later enables these entries.
            if (!CalypsoHelper.GameConstants.IsSignedIn)
            {
                loadDrumProfileMenuEntry.IsActive = false;
                saveDrumProfileMenuEntry.IsActive = false;
            }

            // Preview the selected sound.
            Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);
            base.LoadContent();
        }

        #endregion

        #region Handle Input
        /// <summary>
        /// Event handler for when the Configure Drum Pad menu entry is selected.
        /// </summary>
        void ConfigureDrumPadEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            InputDrum.DrumPad drumPadEntry;
            // Turns the menu position back into a pad index. Example: on a Rock Band kit, position
            // 3 is the fourth listed pad but opens DrumPads[4], because the kick pedal at index 3
            // has no entry.
            if (isRockBandDrumKit && SelectedEntry >= 3)
                drumPadEntry = ((InputDrum)PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads[SelectedEntry + 1];
            else
                drumPadEntry = ((InputDrum)PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads[SelectedEntry];

            ScreenManager.AddScreen(new ConfigureDrumsCategoryMenuScreen(drumPadEntry), e.PlayerIndex);
        }

        private void OnChangePlayer(object sender, PlayerIndexEventArgs e)
        {
            PlayerIndex playerIndexBeforeCheck = configuringPlayer;
            // Steps to the next player index, wrapping from Four to One.
            if (configuringPlayer == PlayerIndex.Four)
                configuringPlayer = PlayerIndex.One;
            else
                configuringPlayer++;

            // Keeps stepping cyclically until an active index is found. Example: configuring Two
            // with only One and Two active moves through Three and Four and stops at One.
            while (InputState.IsActive[(int)configuringPlayer] != true)
            {
                if (configuringPlayer == PlayerIndex.Four)
                    configuringPlayer = PlayerIndex.One;
                else
                    configuringPlayer++;
            }

            // Landing back on the starting index means no other controller is active, so the
            // player stays the same and a notice is shown instead.
            if (playerIndexBeforeCheck == configuringPlayer)
            {
                string message1 = "Only one controller is active.  \nSelect Add/Remove Controllers and add more \ncontrollers to be able to configure them.";
                NotificationBoxScreen messageScreen = new NotificationBoxScreen(message1);
                ScreenManager.AddScreen(messageScreen, null);
                return;
            }

            menuTitle = "Configure Drums for " + Functions.GetGamertag(configuringPlayer);
            bool wasRockBandDrumKit = isRockBandDrumKit;
            isRockBandDrumKit = Functions.IsRockBandDrumKit(configuringPlayer);
            // When the kit type changes, the kick pedal entry is removed or re-inserted at
            // position 3, and the selection index is moved with it so the same entry stays
            // highlighted. The re-inserted entry gets its secondary text from RefreshDescriptions
            // on the next Update.
            if (isRockBandDrumKit && !wasRockBandDrumKit)
            {
                MenuEntries.RemoveAt(3);
                selectedEntry--;
            }
            else if (!isRockBandDrumKit && wasRockBandDrumKit)
            {
                MenuEntry kickPedalEntry = new MenuEntry(GetMenuEntryText(InputDrum.DrumPadColor.KickPedal));
                kickPedalEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(ConfigureDrumPadEntrySelected);
                kickPedalEntry.SecondaryTextOffset = Functions.PercentOfWidth(0.18);
                kickPedalEntry.SecondaryTextOnHighlight = false;
                MenuEntries.Insert(3, kickPedalEntry);
                selectedEntry++;
            }
            // Only the pad entries are relabelled, one fewer on a Rock Band kit, using the same
            // position-to-pad shift as elsewhere; the entries that follow keep their text.
            int numPads = Functions.GetEnumLength<InputDrum.DrumPadColor>();
            if (isRockBandDrumKit)  // kick pedal
                numPads--;
            for (int i = 0; i < numPads; i++)
            {
                if (Functions.IsGamePad(configuringPlayer))
                    MenuEntries[i].Text = GetMenuEntryTextGamePad((InputDrum.DrumPadColor)i);
                else if (isRockBandDrumKit && i >= 3)
                    MenuEntries[i].Text = this.GetMenuEntryText((InputDrum.DrumPadColor)i + 1);
                else
                    MenuEntries[i].Text = GetMenuEntryText((InputDrum.DrumPadColor)i);
            }
        }

        private InputDrum.DrumPad GetRandomDrumPad()
        {
            // Picks a category uniformly and then a sound within it, so sounds in small categories
            // come up more often. Example: with categories of 2 and 10 sounds, each of the first
            // category's sounds has a 1/4 chance and each of the second's a 1/20 chance. Every
            // category must contain at least one sound.
            int categoryOfSounds = DrumDatabase.Instance.SoundsList.Count;
            int numberOfSoundsInCategory;
            int indexOfRandomSound;
            int indexOfRandomCategory = random.Next(categoryOfSounds);

            numberOfSoundsInCategory = DrumDatabase.Instance.SoundsList[indexOfRandomCategory].Sounds.Count;
            indexOfRandomSound = random.Next(numberOfSoundsInCategory);
            DrumDatabase.Sound soundEntry = DrumDatabase.Instance.SoundsList[indexOfRandomCategory].Sounds[indexOfRandomSound];
            return new InputDrum.DrumPad()
            {
                SoundCue = soundEntry.Name,
                Animation = (DrummerCharacter.Drum)soundEntry.Animation
            };
        }

        private void OnRandomizeConfirm(object sender, PlayerIndexEventArgs e)
        {
            // Every pad colour, including the kick pedal on a Rock Band kit, receives a new random
            // pad.
            foreach (InputDrum.DrumPadColor color in Functions.GetEnumValues<InputDrum.DrumPadColor>())
            {
                ((InputDrum)PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads[(int)color] = GetRandomDrumPad();
            }
        }

        private void OnRandomize(object sender, PlayerIndexEventArgs e)
        {
            string message = "Randomize drums?  \nThis will replace your current drum profile.";

            MessageBoxScreen confirmRandomizeMessageBox = new MessageBoxScreen(message);

            // The randomizing runs only if the player accepts the confirmation box.
            confirmRandomizeMessageBox.Accepted += OnRandomizeConfirm;

            ScreenManager.AddScreen(confirmRandomizeMessageBox, e.PlayerIndex);
        }

        private void OnRestoreConfirm(object sender, PlayerIndexEventArgs e)
        {
            ((InputDrum)PlayerManager.player[(int)configuringPlayer].inputSource.input).Init();
        }

        private void OnDefault(object sender, PlayerIndexEventArgs e)
        {
            string message = "Restore default drum profile?  \nThis will replace your current drum profile.";

            MessageBoxScreen confirmRestoreMessageBox = new MessageBoxScreen(message);

            confirmRestoreMessageBox.Accepted += OnRestoreConfirm;

            ScreenManager.AddScreen(confirmRestoreMessageBox, e.PlayerIndex);
        }

        private void OnControllers(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControllerSelectScreen(true), null);
        }

        void LoadDrumProfileEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this drum profile?  \nIt will replace your current drum profile.";
            LoadGameScreen loadGameScreen = new LoadGameScreen(message, "Drum Profile");
            // The chosen save is handed back through loadGameScreen_LoadingSaveGame.
            loadGameScreen.LoadingSaveGame += new LoadGameScreen.LoadingSaveGameHandler(loadGameScreen_LoadingSaveGame);

            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void loadGameScreen_LoadingSaveGame(SaveLoad.SaveGameDescription saveGameDescription)
        {
            // The file is read as a whole DrumPad array and replaces the player's array; if the
            // load returns null, the profile stays unchanged.
            InputDrum.DrumPad[] drumPad = (InputDrum.DrumPad[])FileManager.LoadFile(saveGameDescription.FileName, typeof(InputDrum.DrumPad[]));
            if (drumPad != null)
            {
                ((InputDrum)PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads = drumPad;
                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded.");
            }
        }

        void OnLoadDrumProfilePreset(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to load this drum profile?  \nIt will replace your current drum profile.";
            // The extra true argument gives the preset variant, whose result handler reads from
            // the title location rather than from user storage.
            LoadGameScreen loadGameScreen = new LoadGameScreen(message, "Drum Profile", true);
            loadGameScreen.LoadingSaveGame += new LoadGameScreen.LoadingSaveGameHandler(LoadDrumProfilePresetResult);

            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void LoadDrumProfilePresetResult(SaveLoad.SaveGameDescription saveGameDescription)
        {
            // Preset files are looked up inside the title-location subfolder configured in
            // GameConstants, joined with the chosen file name.
            InputDrum.DrumPad[] drumPad = (InputDrum.DrumPad[])FileManager.LoadFromTitleLocation(Path.Combine(JamStudio.GameConstants.Instance().TitleLocationSubfolder,saveGameDescription.FileName),typeof(InputDrum.DrumPad[]));
            if (drumPad != null)
            {
                ((InputDrum)PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads = drumPad;
                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded.");
            }
        }

        void SaveDrumProfileEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SaveGameScreen.ScreenText screenText;
            screenText.title = "Save Drum Profile";
            screenText.instructionToUser = "Enter drum profile name:";
            screenText.defaultText = "Drum Profile";
            // The player's current DrumPads array is passed to the save screen, along with the
            // prompt text and the "Drum Profile" type.
            ScreenManager.AddScreen(new SaveGameScreen(((InputDrum)PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads, null, screenText, "Drum Profile"), e.PlayerIndex);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Autosave happens only when a profile is signed in and the autosave setting is on. It
            // stores the lead controller's pads separately and also collects all four players'
            // pads in order One to Four, so PlayerManager.player must hold an entry for each of
            // the four indices.
            if (CalypsoHelper.GameConstants.IsSignedIn && SettingsJ.Instance.autosave)
            {
                SettingsJ.Instance.leadDrumProfile = ((InputDrum)PlayerManager.player[(int)CalypsoHelper.GameConstants.leadController].inputSource.input).DrumPads;
                List<InputDrum.DrumPad[]> drumProfiles = new List<InputDrum.DrumPad[]>();
                for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                {
                    drumProfiles.Add(((InputDrum)PlayerManager.player[(int)p].inputSource.input).DrumPads);
                }
                SettingsJ.Instance.drumProfiles = drumProfiles;
                SettingsJ.Instance.Save();
                Text.DisplayMessage("Settings autosaved.");
            }
            base.OnCancel(playerIndex);
        }
        #endregion Handle Input

        #region Update and Draw

        /// <summary>
        /// Replaces the base menu input so that moving the highlight wraps around and previews each
        /// entry's cue. Example: pressing up on entry 0 selects the last entry and plays its
        /// secondary text as a cue.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // As we move through the available cues, automatically preview them.
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = MenuEntries.Count - 1;

                // Preview the selected cue.
                Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);
            }

            // As we move through the available cues, automatically preview them.
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                if (selectedEntry >= MenuEntries.Count)
                    selectedEntry = 0;

                // Preview the selected cue.
                Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);
            }

            PlayerIndex playerIndex;
            // Select and cancel are still routed to the base OnSelectEntry and the overridden
            // OnCancel.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        private void RefreshDescriptions()
        {
            // Need to update all the secondary text at once.
            InputDrum.DrumPadColor[] drumPad = Functions.GetEnumValues<InputDrum.DrumPadColor>();
            int menuEntriesCount;
            if (isRockBandDrumKit)
                menuEntriesCount = drumPad.Count() - 1;
            else
                menuEntriesCount = drumPad.Count();

            for (int i = 0; i < menuEntriesCount; i++)
            {
                // The same position-to-pad shift as in ConfigureDrumPadEntrySelected: on a Rock
                // Band kit, entry i from 3 upward shows pad i + 1.
                if (isRockBandDrumKit && i >= 3)
                    MenuEntries[i].SecondaryText = GetMenuEntrySecondaryText((InputDrum.DrumPadColor)i + 1);
                else
                    MenuEntries[i].SecondaryText = GetMenuEntrySecondaryText((InputDrum.DrumPadColor)i);
            }

            // The save and load entries are enabled or disabled on every refresh, following the
            // current sign-in state.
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
            // Need both Update and HandleInput (think both Update and Draw).
            RefreshDescriptions();
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion Update and Draw
    }
}
