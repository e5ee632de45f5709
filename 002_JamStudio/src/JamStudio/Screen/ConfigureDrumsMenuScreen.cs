/*
 * Lets one player at a time assign a sound cue to each drum pad of their InputDrum. It also offers
 * randomize, restore-default, save and load for the whole pad array. The drum entries sit at the
 * top of the menu, one per DrumPadColor, and their secondary text is the cue of the configuring
 * player's pad. For a Rock Band kit the entry at position 3 is absent, so entry 3 and every entry
 * after it maps to pad index + 1. LoadContent, ConfigureDrumPadEntrySelected, OnChangePlayer and
 * RefreshDescriptions all keep that offset. Update refreshes the shown cues every frame.
 * Cancelling autosaves every player's pads when a profile is signed in.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using System.Linq;
#endregion

namespace JamStudio.Screen
{
    /// <summary>
    /// The drum configuration screen lets a player choose the sound
    /// played by each drum pad and manage drum profiles.
    /// </summary>
    internal class ConfigureDrumsMenuScreen : MenuScreen
    {
        /// <summary>
        /// Index into the player manager's player list for the player whose drums are shown. Change
        /// Player moves it to the next active controller.
        /// </summary>
        private PlayerIndex configuringPlayer;
        private bool isRockBandDrumKit = false;
        bool controllerOption;
        bool onlineMode;

        MenuEntry loadDrumProfileMenuEntry;
        MenuEntry saveDrumProfileMenuEntry;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigureDrumsMenuScreen(PlayerIndex playerIndex)
            : this(playerIndex, true)
        {
        }

        /// <summary>
        /// The one-argument constructor passes true here. This constructor passes false for
        /// onlineMode.
        /// </summary>
        public ConfigureDrumsMenuScreen(PlayerIndex playerIndex, bool controllerOption)
            : this(playerIndex, controllerOption, false)
        {

        }

        /// <summary>
        /// Shared by every GetRandomDrumPad call made by this screen.
        /// </summary>
        Random random = new Random();

        public ConfigureDrumsMenuScreen(PlayerIndex playerIndex, bool controllerOption, bool onlineMode)
            : base("")
        {
            this.controllerOption = controllerOption;
            this.onlineMode = onlineMode;
            string menuTitle = "Configure Drums for " +
                CalypsoHelper.Functions.GetGamertag(playerIndex);

            this.configuringPlayer = playerIndex;
            // The kit type is read here and again on Change Player, which adds or removes the
            // cymbal entry to match.
            if (Functions.IsRockBandDrumKit(configuringPlayer))
                isRockBandDrumKit = true;

            this.menuTitle = menuTitle;
        }

        /// <summary>
        /// Kick pedal and orange cymbal get fixed names. Yellow becomes "Yellow Cymbal" unless the
        /// kit is a Rock Band kit. Every other pad becomes its enum name plus " Drum Pad", for
        /// example Red gives "Red Drum Pad".
        /// </summary>
        private string GetMenuEntryText(InputDrum.DrumPadColor drumPad)
        {
            string text = drumPad.ToString();

            if (drumPad == InputDrum.DrumPadColor.KickPedal)
                return "Kick Pedal";

            if (drumPad == InputDrum.DrumPadColor.Yellow && !isRockBandDrumKit)
                return "Yellow Cymbal";

            if (drumPad == InputDrum.DrumPadColor.OrangeCymbal)
                return "Orange Cymbal";

            return text + " Drum Pad";
        }

        /// <summary>
        /// Maps each pad to the gamepad button that plays it. Any color not listed, such as the
        /// kick pedal, falls through to "Left Bumper".
        /// </summary>
        private string GetMenuEntryTextGamePad(InputDrum.DrumPadColor drumPad)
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

            return "Left Bumper";
        }

        private string GetMenuEntrySecondaryText(InputDrum.DrumPadColor drumPad)
        {
            // Reads the cue live from the player's InputDrum each time, so the shown text follows
            // any change to the pad array.
            return ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads[(int)drumPad].SoundCue;
        }

        // the percussion settings menu
        public override void LoadContent()
        {
            // With no players there is no InputDrum to edit. The screen shows a message and exits
            // before building any entries.
            if (CalypsoEngine.PlayerManager.player.Count == 0)
            {
                //loading from main menu most likely
                Text.DisplayMessage("Whoops!  Enter this screen from gameplay to use.");
                this.ExitScreen();
                return;
            }

            // Add an entry to choose each drum types
            foreach (InputDrum.DrumPadColor d in Functions.GetEnumValues<InputDrum.DrumPadColor>())
            {
                MenuEntry e;

                // Button names are used only when the player is on a gamepad and fake drums are
                // not being drawn. Otherwise the pad names are used.
                if (Functions.IsGamePad(configuringPlayer) && !ControllerSelectScreen.DrawFakeDrums)
                {
                    e = new MenuEntry(GetMenuEntryTextGamePad(d));
                }
                else
                {
                    e = new MenuEntry(GetMenuEntryText(d));
                }

                // Every drum entry shares one handler, which works out the pad from SelectedEntry.
                e.Selected += ConfigureDrumPadEntrySelected;
                e.SecondaryText = GetMenuEntrySecondaryText(d);
                e.SecondaryTextOffset = Functions.PercentOfWidth(.18);
                e.SecondaryTextOnHighlight = false;
                MenuEntries.Add(e);
            }

            //remove cymbal for rock band kit
            if (isRockBandDrumKit)
                MenuEntries.RemoveAt(3);

            // The remaining entries follow the drum entries, whose count is one lower for a Rock
            // Band kit. Code that maps entries to pads only touches that top block.
            AddMenuEntry("Change Player", "Configure another player's drums",
                Functions.PercentOfWidth(.18), OnChangePlayer, true);

            if (controllerOption)
                AddMenuEntry("Add/Remove Controllers", OnControllers);

            AddMenuEntry("Randomize Drums", OnRandomize, true);
            AddMenuEntry("Restore Default", OnDefault);

            // The save and load entries are kept in fields so their IsActive can be switched with
            // the sign-in state, here and on every update.
            saveDrumProfileMenuEntry = new MenuEntry("Save Drum Profile");
                saveDrumProfileMenuEntry.Selected += SaveDrumProfileEntrySelected;
                saveDrumProfileMenuEntry.Spacer = true;
                MenuEntries.Add(saveDrumProfileMenuEntry);

            loadDrumProfileMenuEntry = new MenuEntry("Load Drum Profile");
                loadDrumProfileMenuEntry.Selected += LoadDrumProfileEntrySelected;
                MenuEntries.Add(loadDrumProfileMenuEntry);

            AddMenuEntry("Load Drum Profile Preset", OnLoadDrumProfilePreset);

            // Profiles need a signed-in profile. RefreshDescriptions turns these entries back on
            // once one is signed in.
            if (!GameConstants.IsSignedIn)
            {
                loadDrumProfileMenuEntry.IsActive = false;
                saveDrumProfileMenuEntry.IsActive = false;
            }

            // Previews the cue of the entry highlighted when the screen opens, matching what
            // HandleInput does on each move.
            Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);

            base.LoadContent();
        }

        /// <summary>
        /// Event handler for when the percussion pad entry is selected.
        /// </summary>
        private void ConfigureDrumPadEntrySelected(
            object sender, PlayerIndexEventArgs e)
        {
            InputDrum.DrumPad drumPad;

            // Undoes the Rock Band gap: entry 3 opens pad 4, entry 4 opens pad 5. Below 3, entries
            // and pads share an index.
            if (isRockBandDrumKit && SelectedEntry >= 3)
            {
                drumPad = ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads[(int)SelectedEntry + 1];
            }
            else
            {
                drumPad = ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads[SelectedEntry];
            }
            
            // The chosen pad is handed to the category screen. Its new cue shows up here through
            // RefreshDescriptions.
            ScreenManager.AddScreen(new ConfigureDrumsCategoryMenuScreen(drumPad), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Change Player menu entry is selected.
        /// </summary>
        private void OnChangePlayer(object sender, PlayerIndexEventArgs e)
        {
            // Kept so the code can tell whether the search below came back to the same player.
            PlayerIndex oldPlayer = configuringPlayer;

            //incrament the controlling player
            configuringPlayer++;
            if ((int)configuringPlayer > 3)
                configuringPlayer = (PlayerIndex)0;

            //skip past inactive players
            while (!InputState.IsActive[(int)configuringPlayer])
            {
                configuringPlayer++;
                if ((int)configuringPlayer > 3)
                    configuringPlayer = (PlayerIndex)0;
            }

            // The search came back to the starting player, so no other controller is active. The
            // player stays unchanged and a notice is shown.
            if (oldPlayer == configuringPlayer)
            {
                string messageBoxText = "Only one controller is active.  \nSelect Add/Remove Controllers and add more " +
                    "\ncontrollers to be able to configure them.";

                NotificationBoxScreen AskAboutPlayerOne = new NotificationBoxScreen(messageBoxText);
                ScreenManager.AddScreen(AskAboutPlayerOne);

                return;
            }
            else
            {
                menuTitle = "Configure Drums for " +
                    CalypsoHelper.Functions.GetGamertag(configuringPlayer);

                // Match the cymbal entry to the new player's kit type.
                bool wasRockBandDrumKit = isRockBandDrumKit;
                isRockBandDrumKit = Functions.IsRockBandDrumKit(configuringPlayer);
                if (isRockBandDrumKit && !wasRockBandDrumKit)
                {
                    MenuEntries.RemoveAt(3);
                    selectedEntry--;
                }
                else if (!isRockBandDrumKit && wasRockBandDrumKit)
                {
                    // The re-added entry gets the orange cymbal cue. Its empty label is filled in
                    // by the relabel loop below.
                    MenuEntry cymbalEntry = new MenuEntry("");
                    cymbalEntry.Selected += ConfigureDrumPadEntrySelected;
                    cymbalEntry.SecondaryText = GetMenuEntrySecondaryText(InputDrum.DrumPadColor.OrangeCymbal);
                    cymbalEntry.SecondaryTextOffset = Functions.PercentOfWidth(.18);
                    cymbalEntry.SecondaryTextOnHighlight = false;
                    MenuEntries.Insert(3, cymbalEntry);
                    selectedEntry++;
                }

                // Only the drum entries at the top are relabeled, as many as the new player's kit
                // type has.
                int drumPadsCount = CalypsoHelper.Functions.GetEnumLength<InputDrum.DrumPadColor>();

                if (isRockBandDrumKit)
                    drumPadsCount--;

                for (int i = 0; i < (drumPadsCount); i++)
                {
                    if (Functions.IsGamePad(configuringPlayer))
                    {
                        MenuEntries[i].Text = GetMenuEntryTextGamePad((InputDrum.DrumPadColor)i);
                    }
                    else
                    {
                        // Same index + 1 offset as in ConfigureDrumPadEntrySelected.
                        if (isRockBandDrumKit && i >= 3)
                            MenuEntries[i].Text = GetMenuEntryText((InputDrum.DrumPadColor)(i + 1));
                        else
                            MenuEntries[i].Text = GetMenuEntryText((InputDrum.DrumPadColor)i);
                    }
                }
            }
        }

        /// <summary>
        /// Picks a kit uniformly, then a sound within that kit. Each sound's chance depends on its
        /// kit's size. With kits of 2 and 10 sounds, a sound in the small kit is chosen with
        /// probability 1/2 × 1/2 = 1/4.
        /// </summary>
        InputDrum.DrumPad GetRandomDrumPad()
        {
            int totalSoundEffects = DrumDatabase.Instance.SoundsList.Count;
            int selectedSoundEffectKit = random.Next(totalSoundEffects);

            int totalSoundEffectSounds = DrumDatabase.Instance.SoundsList[selectedSoundEffectKit].Sounds.Count;
            int selectedSoundEffectSound = random.Next(totalSoundEffectSounds);

            DrumDatabase.Sound sound = DrumDatabase.Instance.SoundsList[selectedSoundEffectKit].Sounds[selectedSoundEffectSound];

            // The sound's Animation value is cast to the drummer drum that the pad animates.
            return new InputDrum.DrumPad { SoundCue = sound.Name, Animation = (DrummerCharacter.Drum)sound.Animation };
        }

        /// <summary>
        /// Event handler for when randomizing the drums is confirmed.
        /// </summary>
        private void OnRandomizeConfirm(object sender, PlayerIndexEventArgs e)
        {
            // Every pad color is replaced, including the one hidden for Rock Band kits.
            foreach (InputDrum.DrumPadColor dpc in Functions.GetEnumValues<InputDrum.DrumPadColor>())
            {
                ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads[(int)dpc] = GetRandomDrumPad();
            }
        }

        /// <summary>
        /// Event handler for when the Randomize Drums menu entry is selected.
        /// </summary>
        private void OnRandomize(object sender, PlayerIndexEventArgs e)
        {
            string messageBoxText = "Randomize drums?  \nThis will replace your current drum profile.";
            // The drums change only if the message box is accepted.
            MessageBoxScreen s = new MessageBoxScreen(messageBoxText);
            s.Accepted += OnRandomizeConfirm;
            ScreenManager.AddScreen(s, e.PlayerIndex);
        }

        /// <summary>
        /// Runs only after Restore Default is accepted. It calls Init on the configuring player's
        /// InputDrum.
        /// </summary>
        private void OnRestoreConfirm(object sender, PlayerIndexEventArgs e)
        {
            ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).Init();
        }

        /// <summary>
        /// Event handler for when the Defaults menu entry is selected.
        /// </summary>
        private void OnDefault(object sender, PlayerIndexEventArgs e)
        {
            string messageBoxText = "Restore default drum profile?  \nThis will replace your current drum profile.";
            MessageBoxScreen s = new MessageBoxScreen(messageBoxText);
            s.Accepted += OnRestoreConfirm;
            ScreenManager.AddScreen(s, e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Add/Remove Controllers menu entry is selected.
        /// </summary>
        private void OnControllers(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.AddScreen(
                new ControllerSelectScreen(true, onlineMode));
        }

        /// <summary>
        /// Event handler for when the Load Drum Profile menu entry is selected.
        /// </summary>
        private void LoadDrumProfileEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string messageBoxText = "Are you sure you want to load this drum profile?  \nIt will replace your current drum profile.";
            // The pad array is replaced only when the load screen raises LoadingSaveGame.
            SaveLoad.LoadGameScreen loadGameScreen = new SaveLoad.LoadGameScreen(messageBoxText, "Drum Profile", "Drum Profile");
            loadGameScreen.LoadingSaveGame += loadGameScreen_LoadingSaveGame;
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        void loadGameScreen_LoadingSaveGame(SaveLoad.SaveGameDescription saveGameDescription)
        {
            // The file is read back as a whole DrumPad array and replaces the player's array in
            // one assignment. A null result leaves the pads unchanged and shows no message.
            InputDrum.DrumPad[] dp =
                (InputDrum.DrumPad[])CalypsoHelper.FileManager.LoadFile(saveGameDescription.FileName, typeof(InputDrum.DrumPad[]));

            if (dp != null)
            {
                ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads = dp;

                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded.");
            }
        }

        /// <summary>
        /// Event handler for when the Load Drum Profile Preset menu entry is selected.
        /// </summary>
        private void OnLoadDrumProfilePreset(object sender, PlayerIndexEventArgs e)
        {
            string messageBoxText = "Are you sure you want to load this drum profile?  \nIt will replace your current drum profile.";
            SaveLoad.LoadGameScreen loadGameScreen = new SaveLoad.LoadGameScreen(messageBoxText, "Drum Profile", 
                "Drum Profile Preset", true);
            loadGameScreen.LoadingSaveGame += LoadDrumProfilePresetResult;
            ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
        }

        private void LoadDrumProfilePresetResult(SaveLoad.SaveGameDescription saveGameDescription)
        {
            // Presets are read from the title location subfolder rather than from player storage.
            // A null result is handled the same way as for a user profile.
            InputDrum.DrumPad[] dp =
                (InputDrum.DrumPad[])CalypsoHelper.FileManager.LoadFromTitleLocation(System.IO.Path.Combine(GameConstants.Instance().TitleLocationSubfolder, saveGameDescription.FileName),
                typeof(InputDrum.DrumPad[]));

            if (dp != null)
            {
                ((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads = dp;

                Text.DisplayMessage(saveGameDescription.ChapterName + " loaded.");
            }
        }

        /// <summary>
        /// Event handler for when the Save Drum Profile menu entry is selected.
        /// </summary>
        private void SaveDrumProfileEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // ScreenText is assigned field by field before it is passed to the save screen.
            SaveLoad.SaveGameScreen.ScreenText screenText;
            screenText.title = "Save Drum Profile";
            screenText.instructionToUser = "Enter drum profile name:";
            screenText.defaultText = "Drum Profile";

            // The configuring player's current pad array is what gets saved.
            ScreenManager.AddScreen(new SaveLoad.SaveGameScreen(((InputDrum)CalypsoEngine.PlayerManager.player[(int)configuringPlayer].inputSource.input).DrumPads,
                1000, 
                null, screenText, "Drum Profile", "Drum Profile"), e.PlayerIndex);
        }

        /// <summary>
        /// When this screen is cancelled save
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Autosave runs only when signed in and autosave is on. Either way the base cancel
            // still runs afterwards.
            if (GameConstants.IsSignedIn)
            {
                if (SettingsJ.Instance.autosave)
                {
                    // The lead controller's pads are stored separately as well as inside the full
                    // list.
                    SettingsJ.Instance.leadDrumProfile =
                        ((InputDrum)CalypsoEngine.PlayerManager.player[(int)GameConstants.leadController].inputSource.input).DrumPads;

                    List<InputDrum.DrumPad[]> dinkus = new List<InputDrum.DrumPad[]>();

                    // Collects all four players' arrays in PlayerIndex order, so list position n
                    // belongs to player n.
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        dinkus.Add(((InputDrum)CalypsoEngine.PlayerManager.player[(int)i].inputSource.input).DrumPads);
                    }

                    SettingsJ.Instance.drumProfiles = dinkus;

                    // "Settings autosaved." is shown only when Save(true) returns true.
                    if (SettingsJ.Instance.Save(true))
                    {
                        Text.DisplayMessage("Settings autosaved.");
                    }
                }
             }

            base.OnCancel(playerIndex);
        }

        /// <summary>
        /// Replaces the base input handling so each highlight move previews the new entry's cue. Up
        /// from entry 0 wraps to the last entry, and down from the last wraps to 0. Select and
        /// cancel are dispatched here too.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = MenuEntries.Count - 1;

                Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= MenuEntries.Count)
                    selectedEntry = 0;

                Audio.PlayCue(MenuEntries[SelectedEntry].SecondaryText);
            }

            // Accept or cancel the menu?
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Runs every update, so cues changed by the category screen, a load, a randomize or a
        /// restore appear without rebuilding the menu.
        /// </summary>
        void RefreshDescriptions()
        {
            InputDrum.DrumPadColor[] drumPads = Functions.GetEnumValues<InputDrum.DrumPadColor>();

            int entryCount;

            // Mirrors the entry count built in LoadContent, so no non-drum entry is overwritten.
            if (isRockBandDrumKit)
                entryCount = drumPads.Length - 1;
            else
                entryCount = drumPads.Length;

            // Refresh the sound shown for each drum pad
            for (int i = 0; i < entryCount; i++)
            {
                if (isRockBandDrumKit && i >= 3)
                    MenuEntries[i].SecondaryText = GetMenuEntrySecondaryText(drumPads[i + 1]);
                else
                    MenuEntries[i].SecondaryText = GetMenuEntrySecondaryText(drumPads[i]);
            }

            // Recomputed each update, so signing in or out while on this screen enables or
            // disables profile save and load.
            if (!GameConstants.IsSignedIn)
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
    }
}
