/*
 * Online-room version of the recording pause menu. It keeps PauseMenuScreenJ's entries but removes
 * New/Save/Load and Select Microphones. It inserts Save/Load, Share Etc. and room help just after
 * the first entry and renames the final entry to Leave Room. Choosing that entry leaves the
 * network session instead of running the inherited quit.
 */
using System.Collections.Generic;
using JamStudio.Screen;
using CalypsoEngine.GameStateManagement;
using JamStudio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace JamStudioOnlineScreen
{
    class OnlinePauseMenuScreen : PauseMenuScreenJ
    {
        public OnlinePauseMenuScreen()
            : base()
        {
            float offsetY = CalypsoHelper.Functions.PercentOfWidth(0.23f);
            int index = 1;

            // Removed before inserting, so the index positions below count only the remaining
            // entries.
            MenuEntries.Remove(newSaveLoad);
            MenuEntries.Remove(selectMicrophones);

            // The index starts at 1, so Save/Load goes to position 1, Share Etc. to 2 and help to
            // 3, all right after Resume.
            InsertMenuEntry("Save/Load", (sender, e) =>
            {
                ScreenManager.AddScreen(new OnlineNewSaveLoadMenuScreen(), ControllingPlayer);
            },
                index++, true);

            InsertMenuEntry("Share Etc.",
                "Invite friends, share your\nrecording, and more",
                CalypsoHelper.Functions.PercentOfWidth(0.3f),
                (sender, e) =>
                {
                    ScreenManager.AddScreen(new OnlinePauseSubMenuScreen(), ControllingPlayer);
                },
                index);
            index++;

            InsertMenuEntry("Online Sharing Room Help",
                OnMusicRoomHelp,
                index++, false);

            // The final entry is the exit entry from the base constructor, now relabelled and
            // shown with a spacer.
            MenuEntries[MenuEntries.Count - 1].Text = "Leave Room";
            MenuEntries[MenuEntries.Count - 1].Spacer = true;
        }

        void OnMusicRoomHelp(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SlideshowScreen(GameConstants.Instance().OnlineHelpScreensListLong), ControllingPlayer);
        }

        void OnHideInterface(object sender, PlayerIndexEventArgs e)
        {
            // Toggles a static flag on OnlineMusicRoom, reports the new state, then closes this
            // menu.
            OnlineMusicRoom.hideInterface = !OnlineMusicRoom.hideInterface;
            if (OnlineMusicRoom.hideInterface)
                CalypsoHelper.Text.DisplayMessage("Interface hidden.");
            else
                CalypsoHelper.Text.DisplayMessage("Interface shown.");
            ExitScreen();
        }

        protected override void ConfigureDrumsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ConfigureDrumsMenuScreen(e.PlayerIndex, true, true));
        }

        protected override void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreenJInGame(true));
        }

        protected override void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Overrides the inherited quit handler, so Leave Room ends the network session for the
            // selecting player.
            NetworkStateManagement.NetworkSessionComponent.LeaveSession(ScreenManager, e.PlayerIndex);
        }
    }
}
