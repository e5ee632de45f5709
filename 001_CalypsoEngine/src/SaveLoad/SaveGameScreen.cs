/*
 * Lets a player save game data either to a new slot or over an existing one, asking for a save
 * name through the Guide's on-screen keyboard. A menu selection on slot -1 (the new-save entry)
 * goes straight to the keyboard, while an existing slot first needs the player to accept an
 * overwrite message box. If the Guide is already on screen, the keyboard request is stored and
 * Update retries it each frame until the Guide closes. The keyboard callback passes the entered
 * name, the description and the data to SaveLoadManager.SaveSession, and the screen exits if
 * saving fails.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine.GameStateManagement;
#endregion

namespace SaveLoad
{
    public class SaveGameScreen : SaveLoadScreen
    {
        /// <summary>
        /// Texts for the keyboard dialog: its title, the prompt shown to the user, and the starting
        /// name for a new save.
        /// </summary>
        public struct ScreenText
        {
            public string title;
            public string instructionToUser;
            public string defaultText;
        }

        protected ScreenText screenText;

        /// <summary>
        /// Stored in a field so that a deferred keyboard request in Update shows the same default
        /// name that ConfirmSaveMessageBoxAccepted worked out.
        /// </summary>
        string defaultTextFinal;

        //Save content Parameters
        protected object data;
        int dataSize;

        protected string newDescription;

        /// <summary>
        /// Same as the full constructor with numbering of new save names switched on.
        /// </summary>
        public SaveGameScreen(Object data, int dataSize, string description, ScreenText screenText, string saveType, string saveTypeName)
            : this(data, dataSize, description, screenText, saveType, saveTypeName, true)
        {
        }

        bool addNumberToSaveName = true;

        public SaveGameScreen(Object data, int dataSize, string description, ScreenText screenText,
            string saveType, string saveTypeName, bool addNumberToSaveName)
        {
            SaveLoadManager.UsingTitleLocation = false;
            this.mode = SaveLoadScreen.SaveLoadScreenMode.Save;
            this.newDescription = description;
            this.screenText = screenText;
            this.addNumberToSaveName = addNumberToSaveName;
            this.data = data;
            this.dataSize = dataSize;

            this.Init(saveType, saveTypeName);

            // Set after Init so that, whatever Init selects, the screen opens on the new-save
            // slot.
            this.currentSlot = -1;

        }

        protected override void OnMenuSelect(PlayerIndex playerIndex)
        {
            // Slot -1 is the new-save entry, and 0 up to Count - 1 are existing saves; any other
            // value ignores the selection.
            if (this.currentSlot >= -1 && this.currentSlot < SaveLoadManager.SaveGameDescriptions.Count)
            {
                //Make sure that "*New Save*" is selected
                if (this.currentSlot == -1)
                {
                    ConfirmSaveMessageBoxAccepted(playerIndex);
                }
                //overwrite?
                else
                {
                    MessageBoxScreen confirmSaveMessageBox =
                        new MessageBoxScreen("Are you sure you want to overwrite this save game?");

                    // The lambda captures playerIndex, so the keyboard opens for the player who
                    // made the selection, not the one who accepted the box.
                    confirmSaveMessageBox.Accepted += (object sender, PlayerIndexEventArgs pie) => ConfirmSaveMessageBoxAccepted(playerIndex);

                    ScreenManager.AddScreen(confirmSaveMessageBox, playerIndex);
                }
            }
        }

        PlayerIndex? keyboardRequested = null;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Opens a deferred keyboard request once the Guide is no longer visible, then clears
            // it so the keyboard opens only once.
            if (keyboardRequested.HasValue && !Guide.IsVisible)
            {
                Guide.BeginShowKeyboardInput(keyboardRequested.Value, screenText.title,
                            screenText.instructionToUser, defaultTextFinal, OnSaveDescriptionEntered, null);
                keyboardRequested = null;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Loads the new save game description and initiates the save game.
        /// </summary>
        protected void ConfirmSaveMessageBoxAccepted(PlayerIndex playerIndex)
        {
            if (this.currentSlot >= -1 && this.currentSlot < SaveLoadManager.SaveGameDescriptions.Count)
            {
                if (this.currentSlot == -1)
                {
                    defaultTextFinal = screenText.defaultText;

                    if (addNumberToSaveName)
                    {
                        // Numbers a new save by the count of existing saves: a default text of
                        // "Save" with 3 saves gives "Save 3".
                        defaultTextFinal += " " + SaveLoadManager.SaveGameDescriptions.Count.ToString();
                    }
                }
                else
                {
                    // When overwriting, the keyboard starts with that slot's ChapterName.
                    defaultTextFinal = SaveLoadManager.SaveGameDescriptions[this.currentSlot].ChapterName;
                }

                if (!Guide.IsVisible)
                {
                    Guide.BeginShowKeyboardInput(playerIndex, screenText.title,
                    screenText.instructionToUser, defaultTextFinal, OnSaveDescriptionEntered, null);
                }
                else
                {
                    keyboardRequested = playerIndex;
                }
            }
        }

        void OnSaveDescriptionEntered(IAsyncResult result)
        {
            //get text entered by the user
            string saveName = Guide.EndShowKeyboardInput(result);

            //only accept it, as long as it didn't get cancelled
            if (saveName != null)
            {
                // A new save passes null as the existing description, and an overwrite passes the
                // selected slot's description. Afterwards the slot is reset to 0 so the selection
                // is no longer on the new-save entry, and a failed save closes the screen.
                bool saved;

                //either save to a new slot..
                if (this.currentSlot == -1)
                    saved = SaveLoadManager.SaveSession(null, saveName, this.newDescription, this.data, this.dataSize);
                else //..or overwrite the selected slot
                    saved = SaveLoadManager.SaveSession(SaveLoadManager.SaveGameDescriptions[this.currentSlot],
                        saveName, this.newDescription, this.data, this.dataSize);

                //Make sure we are not in the New Save slot
                this.currentSlot = 0;

                //if an error occured, leave the screen
                if (!saved)
                    this.ExitScreen();
            }
        }
    }
}
