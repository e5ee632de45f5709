/*
 * Lets the user save the given data into a new slot (currentSlot -1) or over an existing one,
 * asking for confirmation before an overwrite. The Guide on-screen keyboard then asks for a
 * description, prefilled with a default name, and the entered text is saved through
 * SaveLoadManager together with the data and the description passed to the constructor. If the
 * Guide is already visible when the keyboard is needed, the request is kept in keyboardRequested
 * and Update opens it once the Guide closes.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using GameStateManagement;
using CalypsoHelper;

namespace SaveLoad {
    public class SaveGameScreen : SaveLoadScreen {

        /// <summary>
        /// Texts handed to the Guide keyboard: its title, its prompt, and the base default name for
        /// new saves.
        /// </summary>
        public struct ScreenText {
            public string title;
            public string instructionToUser;
            public string defaultText;
        }

        protected ScreenText screenText;

        bool addNumberToSaveName = true;
        string defaultTextFinal;

        protected object data;
        protected string newDescription;

        public SaveGameScreen(object data, string description, ScreenText screenText, string saveType, string saveTypeName)
            :this(data, description, screenText, saveType, saveTypeName, true){
        }


        public SaveGameScreen(object data, string description, ScreenText screenText, string saveType, string saveTypeName, bool addNumberToSaveName) {
            // Done before Init, and mode is set to Save, so the base screen is set up for saving.
            SaveLoadManager.UsingTitleLocation = false;
            //we start in save mode
            mode = SaveLoadScreenMode.Save;
            this.newDescription = description;
            this.screenText = screenText;
            this.addNumberToSaveName = addNumberToSaveName;
            this.data = data;
            Init(saveType, saveTypeName);
            //we start with a new slot selected
            currentSlot = -1;
        }



        protected override void OnMenuSelect(PlayerIndex playerIndex) {
            // Valid slots run from -1, the new-save slot, to one below the number of existing
            // saves.
            if (currentSlot >= -1 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count) {
                if (currentSlot == -1) {
                    //if user is creating a new save, just confirm and save
                    ConfirmSaveMessageBoxAccepted(playerIndex);
                }
                else {
                    //if user is overwriting a save, first verify
                    MessageBoxScreen confirmSaveMessageBox = new MessageBoxScreen("Are you sure you want to overwrite this save game?");
                    // The delegate captures the controller that picked the slot, so the keyboard
                    // opens for that controller and not for whoever accepted the box.
                    confirmSaveMessageBox.Accepted += delegate(object s, PlayerIndexEventArgs e) { ConfirmSaveMessageBoxAccepted(playerIndex); };
                    ScreenManager.AddScreen(confirmSaveMessageBox, playerIndex);
                }
            }
        }

        /// <summary>
        /// Controller that still needs the description keyboard; null when nothing is pending.
        /// </summary>
        private PlayerIndex? keyboardRequested = null;
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) { 
            if (keyboardRequested != null && !Guide.IsVisible) {
                PlayerIndex playerIndex = keyboardRequested.Value;
                Guide.BeginShowKeyboardInput(playerIndex, screenText.title, screenText.instructionToUser, defaultTextFinal, OnSaveDescriptionEntered, null);
                keyboardRequested = null;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        protected void ConfirmSaveMessageBoxAccepted(PlayerIndex playerIndex) {
            if (currentSlot >= -1 && currentSlot < SaveLoadManager.SaveGameDescriptions.Count) {

                if (currentSlot == -1) {
                    defaultTextFinal = screenText.defaultText;
                    //only add the number when this is a new file.  Could change if we want existing numbers to be overwritten.
                    if (addNumberToSaveName) {
                        // Example: defaultText "Save" with 3 existing saves gives the default name
                        // "Save 3".
                        defaultTextFinal = defaultTextFinal + " " + SaveLoadManager.SaveGameDescriptions.Count.ToString();
                    }
                }
                else {
                    // An overwrite starts from the existing save's ChapterName.
                    defaultTextFinal = SaveLoadManager.SaveGameDescriptions[currentSlot].ChapterName;
                }

                if (!Guide.IsVisible) {
                    // Get the description
                    Guide.BeginShowKeyboardInput(playerIndex, screenText.title, screenText.instructionToUser, defaultTextFinal, OnSaveDescriptionEntered, null);
                }else {
                    // If guide is down, wait until it comes back up to prompt for description
                    keyboardRequested = playerIndex;
                }
            }
        }


        void OnSaveDescriptionEntered(IAsyncResult result) {
            // EndShowKeyboardInput returns null when the keyboard is cancelled, and then nothing
            // is saved.
            string description = Guide.EndShowKeyboardInput(result);
            if (description != null) {
                // Save the game
                bool saved;

                if (currentSlot == -1) {
                    // A null slot description makes this a new save, not an overwrite.
                    saved = SaveLoadManager.SaveSession(null, description, this.newDescription, data);
                }
                else {
                    saved = SaveLoadManager.SaveSession(SaveLoadManager.SaveGameDescriptions[currentSlot], description, this.newDescription, data);
                }

                currentSlot = 0;

                if (!saved) {
                    ExitScreen();
                }

            }
        }

    }
}
