/*
 * Lists one menu entry per PlayerIndex, showing the signed-in gamertag or whether that controller
 * is unsigned or disconnected, and lets the user make a signed-in profile the lead. Choosing a
 * profile asks for confirmation, records it as the lead controller, asks for a storage device and
 * loads that profile's settings. Entry positions stand for controller indexes throughout, so
 * SelectedEntry is cast straight back to a PlayerIndex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoHelper;

namespace GameStateManagement {
    public class ChangeProfileMenuScreen : MenuScreen {

        public ChangeProfileMenuScreen()
            : base("Change Lead Profile") {
            RefreshEntries();
        }



        /// <summary>
        /// Each loop pass adds exactly one entry, so entry indexes follow the order GetEnumValues
        /// returns, which the MenuEntries and SelectedEntry casts treat as the PlayerIndex value.
        /// </summary>
        protected override void RefreshEntries() {
            while (MenuEntries.Count > 0) {
                MenuEntries.RemoveAt(0);
            }

            foreach (PlayerIndex playerIndex in Functions.GetEnumValues<PlayerIndex>()) {
                SignedInGamer gamer = Functions.SignedInGamerAt(playerIndex);
                if (gamer!=null){
                    AddMenuEntry(gamer.Gamertag, OnSelection);
                    // The "Lead" tag is shown only when this controller is the lead and the lead
                    // is marked as signed in.
                    if(playerIndex==GameConstants.leadController && GameConstants.IsSignedIn){
                        MenuEntries[(int)playerIndex].SecondaryText = "Lead";
                        MenuEntries[(int)playerIndex].SecondaryTextOffset = Functions.PercentOfWidth(.20);
                        MenuEntries[(int)playerIndex].SecondaryTextOnHighlight = false;
                    }
                }
                else {
                    if (GamePad.GetCapabilities(playerIndex).IsConnected)
                        AddMenuEntry("Controller " + ((int)playerIndex + 1).ToString() + " not signed in", OnNonProfile);
                    else
                        AddMenuEntry("Controller " + ((int)playerIndex + 1).ToString() + " not connected", OnNoController);
                }
            }
        }

        void OnSelection(object sender, PlayerIndexEventArgs e) {
            PlayerIndex oldPlayerIndex = GameConstants.leadController;
            bool oldSignInState = GameConstants.IsSignedIn;

            string newGamertag = Functions.GetGamertag((PlayerIndex)SelectedEntry);

            // Example: with PlayerIndex.Two as the signed-in lead, picking entry 1 only shows a
            // notice and changes nothing.
            if ((int)oldPlayerIndex == SelectedEntry && oldSignInState) {
                this.ScreenManager.AddNotificationBox(newGamertag + " is already the lead profile.");
            }
            else {
                string message = "Are you sure you want to set " + newGamertag + " as your lead profile?  \n";
                message+="This will load " + newGamertag + "'s settings and save data.";

                this.ScreenManager.AddMessageBox(message, OnConfirmSelection, ControllingPlayer);
            }
        }


        void OnConfirmSelection(object sender, PlayerIndexEventArgs e) {

            // The lead and the signed-in state are set before a device is chosen, so they stay
            // changed even if no device is picked.
            GameConstants.leadController = (PlayerIndex)SelectedEntry;
            GameConstants.IsSignedIn = true;

            FileManager.SetStorageDevice(OnStorageDeviceResult, false, true);
        }

        void OnStorageDeviceResult(StorageDevice storageDevice) {
            // Cancelling the box runs OnConfirmSelection again, which reopens device selection;
            // accepting it adds nothing further here.
            if (storageDevice == null) {
                MessageBoxScreen screen = new MessageBoxScreen("No storage device selected.  \nAre you sure you want to continue without saving?");
                screen.Cancelled += OnConfirmSelection;
                ScreenManager.AddScreen(screen, ControllingPlayer);
            }
            else {
                Settings.Instance.Load();
            }
        }

        void OnNonProfile(object sender, PlayerIndexEventArgs e) {
            // SelectedEntry is zero-based, so 1 is added to show the controller number.
            this.ScreenManager.AddNotificationBox("There is no profile signed into Controller " + (SelectedEntry + 1).ToString());
        }

        void OnNoController(object sender, PlayerIndexEventArgs e) {
            this.ScreenManager.AddNotificationBox("Controller " + (SelectedEntry + 1).ToString() + " is not connected.");
        }



    }
}
