/*
 * Shows a load-game menu built on SaveLoadScreen in load mode and reports which saved game the
 * player chose. Selecting a slot opens a confirmation message box only when currentSlot indexes an
 * existing, non-null entry of SaveLoadManager.SaveGameDescriptions. Accepting that box repeats the
 * check, starts this screen's exit and raises LoadingSaveGame with that slot's description.
 */
using System;
using Microsoft.Xna.Framework;
using GameStateManagement;
using System.Xml.Serialization;

namespace SaveLoad
{
    public class LoadGameScreen : SaveLoadScreen
    {
        public delegate void LoadingSaveGameHandler(SaveGameDescription saveGameDescription);

        #region Initialization

        public LoadGameScreen(string loadConfirmation, string saveType, string saveTypeName)
            : this(loadConfirmation, saveType, saveTypeName, false)
        { }


        public LoadGameScreen(string loadConfirmation, string saveType, string saveTypeName, bool useTitleLocation)
        {
            // This is stored on SaveLoadManager, not on this screen, so the setting is shared by
            // every later user of the manager.
            SaveLoadManager.UsingTitleLocation = useTitleLocation;
            mode = SaveLoadScreenMode.Load;

            this.loadConfirmation = loadConfirmation;
            
            Init(saveType, saveTypeName);
        }

        #endregion

        protected override void OnMenuSelect(PlayerIndex playerIndex)
        {
            // For example, with three descriptions a slot of 3 or -1 does nothing, and so does a
            // null entry.
            if (currentSlot >= 0 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count)
            {
                if (SaveLoadManager.SaveGameDescriptions[currentSlot] != null)
                {
                    MessageBoxScreen confirmLoadMessageBox = new MessageBoxScreen(loadConfirmation);

                    confirmLoadMessageBox.Accepted += ConfirmLoadMessageBoxAccepted;

                    ScreenManager.AddScreen(confirmLoadMessageBox, playerIndex);
                }
            }
        }

        public event LoadingSaveGameHandler LoadingSaveGame;
        

        protected void ConfirmLoadMessageBoxAccepted(object sender, EventArgs e)
        {
            if (SaveLoadManager.SaveGameDescriptions != null && currentSlot >= 0 &&
                currentSlot < SaveLoadManager.SaveGameDescriptions.Count)
            {
                if (SaveLoadManager.SaveGameDescriptions[currentSlot] != null)
                {
                    // The exit starts before subscribers run; with no subscribers attached the
                    // screen just closes.
                    ExitScreen();

                    if (LoadingSaveGame != null)
                    {
                        LoadingSaveGame(SaveLoadManager.SaveGameDescriptions[currentSlot]);
                    }
                }
            }
        }

        private string loadConfirmation;
    }
}
