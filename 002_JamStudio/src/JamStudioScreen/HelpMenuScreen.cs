#region File Description
//-----------------------------------------------------------------------------
// HelpMenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using GameStateManagement;
using JamStudio;
#endregion

namespace JamStudioScreen
{
    /// <summary>
    /// The help menu gives access to slideshows.
    /// </summary>
    class HelpMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public HelpMenuScreen()
            : base("Help & Tutorials")
        {
            // Add all help slides option.
            MenuEntry showAll = new MenuEntry("Show All Help");
            // Selecting this entry opens every help slide, starting from the first one.
            showAll.Selected += OnShowAll;           
            MenuEntries.Add(showAll);

            MenuEntry defaultControls = new MenuEntry("Default Controls");
            // This entry shares the Show All handler, so it also starts at the first slide rather
            // than at a slide of its own.
            defaultControls.Selected += OnShowAll;
            // The spacer flag sets this entry apart from the topic entries that follow it.
            defaultControls.Spacer = true;
            MenuEntries.Add(defaultControls);

            MenuEntry multipleDrumKits = new MenuEntry("Multiple Drum Kits");
            // The four topic entries below also use OnSubScreen, which picks the starting slide
            // from the entry's position in the menu. Inserting or reordering entries above the
            // Drumming Tutorial entry therefore changes which slide each entry opens.
            multipleDrumKits.Selected += OnSubScreen;
            MenuEntries.Add(multipleDrumKits);

            MenuEntry recordingControls = new MenuEntry("Recording Controls");
            recordingControls.Selected += OnSubScreen;
            MenuEntries.Add(recordingControls);

            MenuEntry onlineMusicRooms = new MenuEntry("Online Music Rooms");
            onlineMusicRooms.Selected += OnSubScreen;
            MenuEntries.Add(onlineMusicRooms);

            MenuEntry onlineMusicRoomTips = new MenuEntry("Online Music Room Tips");
            onlineMusicRoomTips.Selected += OnSubScreen;
            MenuEntries.Add(onlineMusicRoomTips);

            MenuEntry tipsAndTricks = new MenuEntry("Tips & Tricks");
            tipsAndTricks.Selected += OnSubScreen;
            MenuEntries.Add(tipsAndTricks);

            // Add tutorial option.
            AddMenuEntry("Drumming Tutorial",
                         "The basics of drumming",
                         CalypsoHelper.Functions.PercentOfWidth(0.23),
                         delegate(object e, PlayerIndexEventArgs x)
                    {
                        // The tutorial screen is given this menu's ControllingPlayer, not the
                        // player index carried by the event.
                        ScreenManager.AddScreen(new TutorialMenuScreen(), ControllingPlayer);
                    },
                    true);

            // Add credits and release notes option.
            AddMenuEntry("Credits", OnCredits,true);
            AddMenuEntry("Release Notes", OnReleaseNotes);
        }
        #endregion

        #region Handle Input


        /// <summary>
        /// Respond to all help slides option..
        /// </summary>
        void OnShowAll(object sender, PlayerIndexEventArgs e)
        {
            // Passing null as the controlling player lets the slideshow take input from any
            // player.
            ScreenManager.AddScreen(new SlideshowScreen(GameConstants.Instance().HelpScreensList), null);
        }

        void OnSubScreen(object sender, PlayerIndexEventArgs e)
        {
            // The help list is shared with Show All; this handler only chooses where to start in
            // it.
            string[] screens = GameConstants.Instance().HelpScreensList;
            
            // Traced by menu index: Multiple Drum Kits (2) starts at slide 1, Recording Controls
            // (3) at 2, Online Music Rooms (4) at 3, Online Music Room Tips (5) at 5 and Tips &
            // Tricks (6) at 7. Slides 4 and 6 are only reached by paging forward from an earlier
            // start.
            int startingScreen = SelectedEntry;
            if (startingScreen < 5)
                startingScreen--;
            else if (startingScreen == 5)
                startingScreen = startingScreen;
            else
                startingScreen++;

            // The copy is the tail of the help list, from the chosen slide to the end. The list
            // must hold more slides than the start index, at least 8 for Tips & Tricks, or the
            // array length would be zero or negative.
            string[] tmp = new string[screens.Length - startingScreen];
            for (int n = 0; n < tmp.Length; n++)
                tmp[n] = screens[n + startingScreen];
            ScreenManager.AddScreen(new SlideshowScreen(tmp), null);
        }

        /// <summary>
        /// Respond to credits option.
        /// </summary>
        void OnCredits(object sender, PlayerIndexEventArgs e)
        {
            // Credits and release notes each open their own slide list from its first slide.
            ScreenManager.AddScreen(new SlideshowScreen(GameConstants.Instance().CreditsScreensList), null);
        }


        /// <summary>
        /// Respond to release notes option.
        /// </summary>
        void OnReleaseNotes(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SlideshowScreen(GameConstants.Instance().ReleaseNotesScreensList), null);
        }

        #endregion
    }
}
