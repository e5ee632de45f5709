/*
 * Builds a debug menu on top of MenuScreen with a toggle for on-screen debug text, entries that
 * hand storage-device work to FileManager, a virtual keyboard test and Back. The constructor wires
 * each entry's Selected event, and MenuScreen raises the highlighted entry's handler when the
 * player confirms. The keyboard test is asynchronous: VirtualKeyboardEntrySelected opens the Guide
 * keyboard, and OnKeyboardEntry later receives the result and echoes it through
 * Text.DisplayMessage.
 */
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SaveLoad;
using System;

namespace CalypsoEngine.GameStateManagement
{
    public class DebugMenuScreen : MenuScreen
    {
        /// <summary>
        /// Kept as a field rather than a local so DebugTextEntrySelected can rewrite its ON/OFF
        /// label after each toggle.
        /// </summary>
        MenuEntry debugTextMenuEntry;

        public DebugMenuScreen()
            : base("*Debug Menu")
        {
            debugTextMenuEntry = new MenuEntry("Debug Text:");
            // The label is seeded from the current flag so it matches the real setting when the
            // menu opens.
            if (GameConstants.displayDebugText)
                debugTextMenuEntry.SecondaryText = "ON";
            else
                debugTextMenuEntry.SecondaryText = "OFF";
            debugTextMenuEntry.SecondaryTextOnHighlight = false;
            debugTextMenuEntry.Selected += DebugTextEntrySelected;
            
            // Added first, so it sits at index 0 and is highlighted on open, since MenuScreen
            // starts selectedEntry at 0.
            MenuEntries.Add(debugTextMenuEntry);

            MenuEntry selectStorageDeviceEntry = new MenuEntry("Select storage device");
            MenuEntry checkStorageDeviceEntry = new MenuEntry("Check storage device");
            MenuEntry loadGame = new MenuEntry("Load game");
            MenuEntry saveGame = new MenuEntry("Save game");
            MenuEntry virtualKeyboard = new MenuEntry("Access virtual keyboard");
            MenuEntry backEntry = new MenuEntry("Back");

            selectStorageDeviceEntry.Selected += SelectStorageDeviceEntrySelected;
            checkStorageDeviceEntry.Selected += CheckStorageDeviceEntrySelected;
            loadGame.Selected += LoadGameEntrySelected;
            saveGame.Selected += SaveGameEntrySelected;
            virtualKeyboard.Selected += VirtualKeyboardEntrySelected;
            // This overload forwards to OnCancel(PlayerIndex), which calls ExitScreen, so Back
            // closes the screen exactly like pressing cancel.
            backEntry.Selected += OnCancel;
            

            // The order of these calls is both the display order and the navigation order;
            // MenuScreen wraps the selection from the last entry to the first.
            MenuEntries.Add(selectStorageDeviceEntry);
            MenuEntries.Add(checkStorageDeviceEntry);
            MenuEntries.Add(loadGame);
            MenuEntries.Add(saveGame);
            MenuEntries.Add(virtualKeyboard);
            MenuEntries.Add(backEntry);
        }

        protected void DebugTextEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            
            Functions.ToggleDebugText();

            // The label is set from the flag after the toggle rather than flipped locally, so it
            // cannot drift from the actual setting.
            if (GameConstants.displayDebugText)
                debugTextMenuEntry.SecondaryText = "ON";
            else
                debugTextMenuEntry.SecondaryText = "OFF";

        }

        protected void SelectStorageDeviceEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            FileManager.SetStorageDevice();
        }

        protected void CheckStorageDeviceEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            FileManager.CheckStorageDevice();
        }

        protected void LoadGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Text.DisplayMessage("This option is currently disabled");
        }

        void loadGameScreen_LoadingSaveGame(SaveLoad.SaveGameDescription saveGameDescription)
        {
            ExitScreen();
        }

        protected void SaveGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Text.DisplayMessage("This option is currently disabled.");
        }

        private void VirtualKeyboardEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Returns at once. When the player finishes or cancels, OnKeyboardEntry is invoked
            // with the async result, and the trailing null is the unused state object.
            Guide.BeginShowKeyboardInput(PlayerIndex.One, "Title test", "description goes here", "default text goes here", OnKeyboardEntry, null);
        }

        private void OnKeyboardEntry(IAsyncResult result)
        {
            // EndShowKeyboardInput gives null when the player cancels, and the branch below
            // reports that instead of echoing text.
            string input = Guide.EndShowKeyboardInput(result);

            if (input == null)
            {
                Text.DisplayMessage("Text entry cancelled");
            }
            else
            {
                Text.DisplayMessage(input);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
