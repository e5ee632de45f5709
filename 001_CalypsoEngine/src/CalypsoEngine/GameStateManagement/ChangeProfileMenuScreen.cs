/*
 * Lists one menu entry per controller and lets the player make a signed-in profile the lead.
 * RefreshEntries rebuilds the list from the current sign-in and connection state, and tags the
 * lead's entry. Choosing a signed-in entry asks for confirmation. Confirming stores the controller
 * in GameConstants' static lead fields and asks FileManager for a storage device. Once a device
 * comes back, the shared Settings are reloaded from it; cancelling the device prompt raises a
 * warning that can loop back to the confirmation step. Entries for controllers with no profile or
 * no pad only show a notice.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    public class ChangeProfileMenuScreen : MenuScreen
    {
        public ChangeProfileMenuScreen() : base ("Change Lead Profile")
        {
            RefreshEntries();
        }

        protected override void RefreshEntries()
        {
            // Old entries are cleared first so a refresh rebuilds the list rather than appending
            // to it.
            while (MenuEntries.Count > 0)
            {
                MenuEntries.RemoveAt(0);
            }

            SignedInGamer gamer;
            // Each pass adds exactly one entry whichever branch runs, so an entry's position
            // equals its controller's number (One at 0) when values arrive in order; the "Lead"
            // tag below and every cast of SelectedEntry rely on this.
            foreach (PlayerIndex i in Functions.GetEnumValues<PlayerIndex>())
            {
                gamer = Functions.SignedInGamerAt(i);
                if (gamer != null)
                {
                    AddMenuEntry(gamer.Gamertag, OnSelection);

                    // The tag needs IsSignedIn as well, so a lead controller whose flag is cleared
                    // shows no tag.
                    if (i == GameConstants.leadController && GameConstants.IsSignedIn)
                    {
                        MenuEntries[(int)i].SecondaryText = "Lead";
                        MenuEntries[(int)i].SecondaryTextOffset = Functions.PercentOfWidth(0.2);
                        MenuEntries[(int)i].SecondaryTextOnHighlight = false;
                    }
                }
                else
                {
                    GamePadCapabilities padCap;
                    padCap = GamePad.GetCapabilities(i);
                    if (padCap.IsConnected)
                    {
                        AddMenuEntry("Controller " + ((int)i + 1).ToString() + " not signed in", OnNonProfile);
                    }
                    else
                    {
                        AddMenuEntry("Controller " + ((int)i + 1).ToString() + " not connected", OnNoController);
                    }
                    
                    
                }
            }
        }

        void OnSelection(object sender, PlayerIndexEventArgs e)
        {
            PlayerIndex i = GameConstants.leadController;
            bool b = GameConstants.IsSignedIn;

            // SelectedEntry is turned back into a controller through the position rule kept by
            // RefreshEntries.
            String gTag = Functions.GetGamertag((PlayerIndex)SelectedEntry);
            if ((int)i == SelectedEntry && b)
            {
                ScreenManager.AddNotificationBox(gTag + " is already the lead profile.");
            }
            else
            {
                String mB = "Are you sure you want to set " + gTag + " as your lead profile?  \nThis will load " +
                    gTag + "'s settings and save data.";


                // OnConfirmSelection is handed to the message box as the callback, so nothing
                // changes until the player confirms.
                ScreenManager.AddMessageBox(mB, OnConfirmSelection, ControllingPlayer);
            }
        }

        private void OnConfirmSelection(object sender, PlayerIndexEventArgs e)
        {
            // These two statics are what OnSelection and RefreshEntries test to find the current
            // lead.
            GameConstants.leadController = (PlayerIndex)SelectedEntry;
            GameConstants.IsSignedIn = true;
            FileManager.SetStorageDevice(OnStorageDeviceResult, false, true);
        }

        private void OnStorageDeviceResult(StorageDevice storageDevice)
        {
            if (storageDevice == null)
            {
                // user hit cancel - this is bad because settings will be wiped out and lost!
                MessageBoxScreen confirmResume = new MessageBoxScreen("No storage device selected.  \nAre you sure you want to continue without saving?");
                // Cancelling this warning reruns the confirmation step, which asks for a device
                // again; accepting it has no handler, so play continues and Settings are not
                // reloaded.
                confirmResume.Cancelled += OnConfirmSelection;

                ScreenManager.AddScreen(confirmResume, ControllingPlayer);
            }
            else
            {
                // Replaces the shared Settings instance with the one read from the chosen device,
                // if one loads.
                Settings.Instance.Load();
            }
        }

        private void OnNonProfile(object sender, PlayerIndexEventArgs e)
        {
            // SelectedEntry is zero-based, so the first controller shows as 1.
            ScreenManager.AddNotificationBox("There is no profile signed into Controller " + (SelectedEntry + 1).ToString());
        }

        private void OnNoController(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddNotificationBox("Controller " + (SelectedEntry + 1).ToString() + " is not connected.");
        }
    }
}
