/*
 * Help menu whose entries open a SlideshowScreen over GameConstants.HelpScreensList. The first two
 * entries show the whole list, while each later entry starts part way into it and runs to the end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoEngineGraphics;
using CalypsoHelper;

namespace JamStudio.Screen
{
    class HelpMenuSubScreen : MenuScreen
    {
        public HelpMenuSubScreen()
            :base ("Help")
        {
            AddMenuEntry("Show All Help", OnShowAll);
            AddMenuEntry("Default Controls", OnShowAll, true);
            AddMenuEntry("Multiple Drum Kits", OnSubScreen);
            AddMenuEntry("Recording Controls", OnSubScreen);
            AddMenuEntry("Online Music Rooms", OnSubScreen);
            AddMenuEntry("Online Music Room Tips", OnSubScreen);
            AddMenuEntry("Tips & Tricks", OnSubScreen);
        }

        private void OnShowAll(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SlideshowScreen(GameConstants.Instance().HelpScreensList));
        }

        private void OnSubScreen(object sender, PlayerIndexEventArgs e)
        {
            string[] strArr = GameConstants.Instance().HelpScreensList;

            // Maps the selected entry to a start index in the help list: entries 2, 3 and 4 give
            // 1, 2 and 3, entry 5 gives 5, and entry 6 gives 7. For example, Tips & Tricks skips
            // the first seven screens. Entries 0 and 1 use OnShowAll and never reach this.
            int x;
            if (SelectedEntry < 5)
                x = SelectedEntry - 1;
            else if (SelectedEntry == 5)
                x = SelectedEntry;
            else
                x = SelectedEntry + 1;

            // The help list must hold at least x screens, or this length goes negative.
            string[] newStrArr = new string[strArr.Length - x];

            for (int i = 0; i < newStrArr.Length; i++)
            {
                newStrArr[i] = strArr[i + x];
            }
            ScreenManager.AddScreen(new SlideshowScreen(newStrArr));
        }
    }
}
