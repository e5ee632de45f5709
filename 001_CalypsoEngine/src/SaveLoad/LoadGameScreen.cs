using System;

using Microsoft.Xna.Framework;

using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace SaveLoad
{
    /// <summary>
    /// Screen class for loading a game.
    /// </summary>
	public class LoadGameScreen : SaveLoadScreen
    {
        /// <summary>
        /// The user needs to confirm this message before savegames will load.
        /// </summary>
        string loadConfirmation;

        /// <summary>
        /// Construct a LoadGameScreen.
        /// </summary>
        public LoadGameScreen(string loadConfirmation, string saveType, string saveTypeName)
            : this(loadConfirmation, saveType, saveTypeName, false)
        {
        }

        /// <summary>
        /// Construct a LoadGameScreen.
        /// </summary>
        public LoadGameScreen(
            string loadConfirmation, string saveType, string saveTypeName, bool useTitleLocation)
        {
            // Save our save-load data for later.
            SaveLoadManager.UsingTitleLocation = useTitleLocation;
            // UsingTitleLocation, set just above, is static and stays in force for every later
            // SaveLoadManager call.
            mode = SaveLoadScreenMode.Load;
            this.loadConfirmation = loadConfirmation;

            // Initialize our object.
            Init(saveType, saveTypeName);
        }
        /// <summary>
        /// An empty list or an out-of-range slot does nothing.
        /// </summary>
        protected override void OnMenuSelect(PlayerIndex playerIndex)
        {
            // Do the load operation only if there is a save description.
            if (currentSlot >= 0 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count &&
                SaveLoadManager.SaveGameDescriptions[currentSlot] != null)
            {
                // Ask the player to confirm loading the game.
                MessageBoxScreen messageBox = new MessageBoxScreen(loadConfirmation);

                // Only acceptance is handled; cancelling just closes the box.
                messageBox.Accepted += ConfirmLoadMessageBoxAccepted;

                ScreenManager.AddScreen(messageBox, playerIndex);
            }
        }

        /// <summary>
        /// Event raised when the player has confirmed loading a save slot.
        /// </summary>
        public event LoadingSaveGameHandler LoadingSaveGame;
        public delegate void LoadingSaveGameHandler(SaveGameDescription saveGameDescription);

        /// <summary>
        /// Event handler for when the user confirms loading the selected save slot.
        /// </summary>
        protected void ConfirmLoadMessageBoxAccepted(object sender, EventArgs e)
        {
            // The slot is checked again because the list can be refreshed or replaced while the
            // box is open. If nothing is subscribed, acceptance does nothing.
            if (SaveLoadManager.SaveGameDescriptions != null &&
                currentSlot >= 0 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count &&
                SaveLoadManager.SaveGameDescriptions[currentSlot] != null &&
                LoadingSaveGame != null)
            {
                // Fire the LoadingGame event to allow the creation of the GameplayScreen
                // outside this class, keeping this class free of dependencies on
                // the overall game code.
                LoadingSaveGame(SaveLoadManager.SaveGameDescriptions[currentSlot]);
            }
        }
    }
}
