using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using System;
using Microsoft.Xna.Framework.Input;
using SaveLoad;
using SolmevoHelper;

namespace GameStateManagement
{
    /// <summary>
    /// Debug tools: debug-text toggle, storage device checks, and a test of the on-screen keyboard.
    /// Back returns through OnCancel.
    /// </summary>
    public class DebugMenuScreen : MenuScreen
    {
        MenuEntry debugTextMenuEntry;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DebugMenuScreen() : base("*Debug Menu")
        {
            debugTextMenuEntry = new MenuEntry("Debug Text:");
            
            // The label shows the static flag's value when the menu is built.
            if (GameConstants.displayDebugText)
            {
                debugTextMenuEntry.SecondaryText = "ON";
            }
            else
            {
                debugTextMenuEntry.SecondaryText = "OFF";
            }

            debugTextMenuEntry.SecondaryTextOnHighlight = false;

            debugTextMenuEntry.Selected += DebugTextEntrySelected;
            MenuEntries.Add(debugTextMenuEntry);


            // Create our menu entries.
            MenuEntry selectStorageDeviceMenuEntry = new MenuEntry("Select storage device");
            MenuEntry checkStorageDeviceMenuEntry = new MenuEntry("Check storage device");
            MenuEntry loadGameMenuEntry = new MenuEntry("Load game");
            MenuEntry saveGameMenuEntry = new MenuEntry("Save game");
            MenuEntry virtualKeyboardEntry = new MenuEntry("Access virtual keyboard");
            MenuEntry back = new MenuEntry("Back");

            // Hook up menu event handlers.
            selectStorageDeviceMenuEntry.Selected += SelectStorageDeviceEntrySelected;
            checkStorageDeviceMenuEntry.Selected += CheckStorageDeviceEntrySelected;
            loadGameMenuEntry.Selected += LoadGameEntrySelected;
            saveGameMenuEntry.Selected += SaveGameEntrySelected;
            virtualKeyboardEntry.Selected += VirtualKeyboardEntrySelected;
            back.Selected += OnCancel;
            

            // Add entries to the menu.
            MenuEntries.Add(selectStorageDeviceMenuEntry);
            MenuEntries.Add(checkStorageDeviceMenuEntry);
            MenuEntries.Add(loadGameMenuEntry);
            MenuEntries.Add(saveGameMenuEntry);
            MenuEntries.Add(virtualKeyboardEntry);
            MenuEntries.Add(back);
        }

        #region Handle Input

        /// <summary>
        /// Event handler for when the "Debug Text" entry is selected.
        /// </summary>
        protected void DebugTextEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Toggles first, then re-reads the flag, so the label always matches the actual state.
            SolmevoHelper.Functions.ToggleDebugText();

            if (GameConstants.displayDebugText)
            {
                debugTextMenuEntry.SecondaryText = "ON";
            }
            else
            {
                debugTextMenuEntry.SecondaryText = "OFF";
            }
        }


        /// <summary>
        /// Event handler for when the "Select storage device" gamer service menu entry is selected.
        /// </summary>
        protected void SelectStorageDeviceEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Storage selection is delegated to FileManager.
            SolmevoHelper.FileManager.SetStorageDevice();
        }

        /// <summary>
        /// Event handler for when the "Check storage device" gamer service menu entry is selected.
        /// </summary>
        protected void CheckStorageDeviceEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SolmevoHelper.FileManager.CheckStorageDevice();
        }


        /// <summary>
        /// Event handler for when the "Load game" gamer service menu entry is selected.
        /// </summary>
        protected void LoadGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Load only shows a message; nothing is loaded.
            SolmevoHelper.Text.DisplayMessage("This option is currently disabled");
        }

        private void loadGameScreen_LoadingSaveGame(SaveGameDescription saveGameDescription)
        {
            ExitScreen();
        }

        /// <summary>
        /// Event handler for when the "Save game" gamer service menu entry is selected.
        /// </summary>
        protected void SaveGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Save only shows a message; nothing is saved.
            SolmevoHelper.Text.DisplayMessage("This option is currently disabled.");
        }


        /// <summary>
        /// Event handler for when the "Access virtual keyboard" menu entry is selected.
        /// </summary>
        private void VirtualKeyboardEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Asynchronous: OnKeyboardEntry runs later, once the keyboard closes. It always opens
            // for PlayerIndex.One, whoever selected the entry.
            Guide.BeginShowKeyboardInput(PlayerIndex.One, "Title test", "description goes here", "default text goes here", OnKeyboardEntry, null);
        }


        private void OnKeyboardEntry(IAsyncResult result)
        {
            // EndShowKeyboardInput returns null when the user cancels the keyboard.
            string name = Guide.EndShowKeyboardInput(result);

            if (name == null)
            {
                Text.DisplayMessage("Text entry cancelled");
                return;
            }

            // Shows the entered text as-is, which may be empty.
            Text.DisplayMessage(name);
        }


        #endregion
        #region Draw

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        #endregion
    }
}
