/*
 * A help menu that opens slideshows built from the help slide list held in GameConstants. "Show
 * All Help" shows the whole list. Each topic entry shares OnSubScreen, which starts the slideshow
 * at that topic's slide and runs to the end of the list. The audio tutorial entry loads a sample
 * song, passing a flag based on whether the menu was opened from gameplay.
 */
#region Using Statements

using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
#endregion

namespace JamStudio.Screen
{
    /// <summary>
    /// The help menu screen gives access to the help slides and tutorials.
    /// </summary>
    internal class HelpMenuScreen : MenuScreen
    {
        /// <summary>
        /// Starting indices in HelpScreensList for each help topic.
        /// </summary>
        const int RecordingControls = 0;
        const int TipsAndTricks = 1;
        const int OnlineSharingRooms = 4;
        const int OnlineSharingRoomTips = 6;

        /// <summary>
        /// OnAudioTutorial passes the inverse of this flag to OnLoadSampleSong.
        /// </summary>
        bool inGameplay;

        public HelpMenuScreen(bool inGameplay)
            : base("Help & Tutorials")
        {
            this.inGameplay = inGameplay;

            // Create our menu entries.
            AddMenuEntry("Show All Help",
                OnShowAll);

            AddMenuEntry("Recording Controls",
                OnSubScreen, true);

            AddMenuEntry("Tips & Tricks",
                OnSubScreen);

            AddMenuEntry("Online Sharing Rooms",
                OnSubScreen);

            AddMenuEntry("Online Sharing Room Tips",
                OnSubScreen);

            AddMenuEntry("Audio Tutorial & Sample Recordings",
        OnAudioTutorial, true);

            int width = Functions.PercentOfWidth(.28);

            // A delegate resets the one-time pop-ups, so they appear again.
            AddMenuEntry("Reset Pop-up Help", "Restore first time help pop-ups", width,
                delegate(object i, PlayerIndexEventArgs j)
                {
                    PopUpManager.ResetOneTimePopups();
                }, true);

            AddBackOption(true);
        }

        void OnShowAll(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(
                new SlideshowScreen(
                GameConstants.Instance().HelpScreensList));
        }

        void OnSubScreen(object sender, PlayerIndexEventArgs e)
        {
            string[] slidesArray = GameConstants.Instance().HelpScreensList;

            // recording controls
            int startingPoint = RecordingControls;

            // The check relies on the order entries were added: entry 0 is Show All and entry 1 is
            // Recording Controls, which keeps start 0. Entries 2, 3 and 4 start at slides 1, 4 and
            // 6.
            if (SelectedEntry == 2)
            {
                startingPoint = TipsAndTricks;
            }
            else if (SelectedEntry == 3)
            {
                startingPoint = OnlineSharingRooms;
            }
            else if (SelectedEntry == 4)
            {
                startingPoint = OnlineSharingRoomTips;
            }

            // Copies from the starting slide through the end of the list. With 8 slides and start
            // 4, slides 4 to 7 are shown. A topic is not cut off where the next topic begins.
            string[] slides = new string[slidesArray.Length - startingPoint];

            for (int i = 0; i < slides.Length; i++)
            {
                slides[i] = slidesArray[i + startingPoint];
            }

            ScreenManager.AddScreen(
                new SlideshowScreen(slides));
        }

        /// <summary>
        /// Event handler for when the Audio Tutorial menu entry is selected.
        /// </summary>
        void OnAudioTutorial(object sender, PlayerIndexEventArgs e)
        {
            if (inGameplay)
            {
                SaveLoadManager.OnLoadSampleSong(
                    this, false, e);
            }
            else
            {
                SaveLoadManager.OnLoadSampleSong(
                    this, true, e);
            }
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void OnCredits(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(
                new SlideshowScreen(
                GameConstants.Instance().CreditsScreensList));
        }

        /// <summary>
        /// Event handler for when the Release Notes menu entry is selected.
        /// </summary>
        void OnReleaseNotes(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(
                new SlideshowScreen(
                    GameConstants.Instance().ReleaseNotesScreensList));
        }
    }
}
