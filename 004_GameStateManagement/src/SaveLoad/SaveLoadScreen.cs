#region Using Statements
using System;
using CalypsoHelper;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion


namespace SaveLoad
{
    /// <summary>
    /// The save/load menu comes up over the top of the game,
    /// letting the player pick, save to, load or delete a save game.
    /// </summary>
    public abstract class SaveLoadScreen : GameScreen
    {
        #region Fields

        public enum SaveLoadScreenMode { Save, Load };
        protected SaveLoadScreenMode     mode;
        /// <summary>
        /// Holds -1 for the new-name slot in save mode. Otherwise it holds an index into
        /// SaveLoadManager.SaveGameDescriptions.
        /// </summary>
        protected int                    currentSlot;
        protected bool                   initialized;

        private SaveLoadScreenDrawer     saveLoadScreenDrawer;
        private bool                     disconnected;
        #endregion

        #region Initialization


        protected abstract void OnMenuSelect(PlayerIndex playerIndex);


        /// <summary>
        /// Derived screens must set mode before calling this, because the drawer takes the mode
        /// when it is constructed.
        /// </summary>
        protected void Init(string saveType, string saveTypeName)
        {
            // Save Load Manager uses the saveType to determine what prefix
            // to use on saved files.
            SaveLoadManager.SaveType = saveType;

            // Use the savetype to retrieve a list of save games.
            bool refreshed = SaveLoadManager.RefreshSaveGameDescriptions();

            // Sometimes in rare circumstances the storage device can change.
            // In the event that this happens, the save game descriptions are invalid and an attempt
            // to requery will be handled.
            if (!refreshed)
            {
                // This call will cause a storage device pull.
                FileManager.SetStorageDevice();
                // The result of the second attempt is not checked. Until a refresh completes,
                // SaveGameDescriptions returns an empty list.
                SaveLoadManager.RefreshSaveGameDescriptions();
            }

            // Setup the drawer
            saveLoadScreenDrawer = new SaveLoadScreenDrawer(mode, saveTypeName);
        }


        /// <summary>
        /// Load graphics content for the save load screen.
        /// </summary>
        public override void LoadContent()
        {
            // Init must already have run, because it creates the drawer.
            saveLoadScreenDrawer.LoadContent(ScreenManager);

            base.LoadContent();
        }


        /// <summary>
        /// Unloads any artifacts before this screen gets removed from the screen stack.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, allowing the user to pick, select or delete a save game.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // The menu screen is going away, so return to the previous screen.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel is checked before the WaitForActivity guard, so the player can leave even
                // while a refresh is pending.
                ExitScreen();
                return;
            }

            // Select, delete and movement are all ignored until the pending refresh finishes.
            if (!SaveLoadManager.WaitForActivity)
            {
                // Detect the number of save games.
                int numSaveGames = SaveLoadManager.SaveGameDescriptions.Count;

                // The user pressed select on a particular save game.
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex) && SaveLoadManager.SaveGameDescriptions != null)
                {
                    // Called for any slot, including -1 and an empty list, so OnMenuSelect must
                    // handle those cases itself.
                    OnMenuSelect(playerIndex);
                }
                else if (!SaveLoadManager.UsingTitleLocation &&
                         input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex) &&
                         SaveLoadManager.SaveGameDescriptions != null)
                {
                    if (currentSlot < 0 || currentSlot >= SaveLoadManager.SaveGameDescriptions.Count ||
                        SaveLoadManager.SaveGameDescriptions[currentSlot] == null)
                        return;

                    MessageBoxScreen messageBox =
                        new MessageBoxScreen("Are you sure you want to delete this save game?");

                    messageBox.Accepted += ConfirmDeleteMessageBoxAccepted;

                    // The slot is checked again on acceptance, because the list may be refreshed
                    // while the box is open.
                    ScreenManager.AddScreen(messageBox, playerIndex);

                }
                // Move down the games
                else if (input.IsMenuDown(ControllingPlayer) && SaveLoadManager.SaveGameDescriptions != null)
                {
                    // Example with 3 saves at slot 2: load mode wraps to 0 and save mode goes to
                    // -1. With no saves, save mode also goes to -1.
                    if (currentSlot < numSaveGames-1)
                    {
                        currentSlot++;
                    }
                    else if (mode == SaveLoadScreenMode.Load)
                    {
                        // If we're in load mode, we can wrap around.
                        currentSlot = 0;
                    }
                    else
                    {
                        // Otherwise we're in save mode. We either allow a new name slot or wrap around
                        currentSlot = -1;
                    }
                }
                // Move up the games
                else if (input.IsMenuUp(ControllingPlayer) && SaveLoadManager.SaveGameDescriptions != null)
                {
                    // Moving up from -1, or up in load mode at 0, goes to numSaveGames - 1. With
                    // no saves that is -1 in either mode.
                    if (currentSlot >= 1)
                    {
                        currentSlot--;
                    }
                    else if (mode == SaveLoadScreenMode.Save && currentSlot >= 0)
                    {
                        // If we're in save mode and at slot zero, allow a new name slot.
                        currentSlot--;
                    }
                    else
                    {
                        // If we're loading or in new name mode, wrap around from zero to the number of games.
                        currentSlot = numSaveGames - 1;
                    }
                }
            }
        }


        void ConfirmDeleteMessageBoxAccepted(object sender, EventArgs e)
        {
            // The same bounds are rechecked here because the list may have changed since the
            // confirmation box was opened.
            if (SaveLoadManager.SaveGameDescriptions != null &&
                currentSlot >= 0 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count &&
                SaveLoadManager.SaveGameDescriptions[currentSlot] != null)
            {
                SaveLoadManager.DeleteSaveGame(SaveLoadManager.SaveGameDescriptions[currentSlot]);
            }
        }


        /// <summary>
        /// Event handler for storage device removal.
        /// </summary>
        private void OnStorageDevicePull()
        {
            NotificationBoxScreen notificationBox = new NotificationBoxScreen(
                    "The selected storage device was removed.  Operation aborted.");

            notificationBox.Accepted += StorageDeviceMessageBoxAccepted;

            ScreenManager.AddScreen(notificationBox, ControllingPlayer);
        }


        void StorageDeviceMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ExitScreenAndChildren();
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Update.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Check for storage device removal.
            if (!disconnected && FileManager.StorageDeviceSelected && !FileManager.StorageDeviceConnected &&
                !SaveLoadManager.UsingTitleLocation)
            {
                // The flag makes sure the notification is added only once, not on every frame
                // while the device stays absent.
                disconnected = true;
                OnStorageDevicePull();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Draws the save load screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            saveLoadScreenDrawer.Draw(currentSlot, spriteBatch);
        }

        #endregion
    }
}
