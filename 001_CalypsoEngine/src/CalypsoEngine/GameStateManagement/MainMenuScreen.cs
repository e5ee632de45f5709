/*
 * Builds the opening menu with a Play Game entry that hands off to the gameplay screen through a
 * loading screen. Cancelling the menu opens a confirmation popup, and accepting it exits the game.
 * Subclasses can add an Exit entry that reuses the cancel path, so both ways out ask the same
 * question. A static music cue is shared by every instance, so other screens can pause it without
 * holding a menu.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using CalypsoHelper;
#endregion

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        #region Initialization
        /// <summary>
        /// Static, so a single cue is shared by all main menu instances and reachable without one.
        /// </summary>
        protected static Cue music;

        /// <summary>
        /// Does nothing while no cue is assigned, so callers such as the video screen can call it
        /// at any point.
        /// </summary>
        public static void PauseMusic()
        {
            if (music != null)
            {
                music.Pause();
            }

        }

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("Main Menu")
        {
            // Create our menu entries.
            Initialize();
        }

        private void Initialize()
        {
            MenuEntry playGameMenuEntry = new MenuEntry("Play Game");
            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            MenuEntries.Add(playGameMenuEntry);
        }

        protected void AddExitGameOption()
        {
            AddExitGameOption(false);
        }

        protected void AddExitGameOption(bool spacer)
        {
            
            MenuEntry exitMenuEntry = new MenuEntry("Exit");
            // Choosing Exit runs the same confirmation as cancelling the menu rather than quitting
            // at once.
            exitMenuEntry.Selected += OnCancel;
            exitMenuEntry.Spacer = spacer;
            MenuEntries.Add(exitMenuEntry);
        }

        #endregion

        #region Handle Input
        /// <summary>
        /// Virtual so a derived menu can replace the start action; the screen type to load comes
        /// from the screen manager.
        /// </summary>
        protected virtual void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, null, ScreenManager.GameplayScreenType);
        }
        
        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the sample.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit this sample?");
            
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        protected void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }
        #endregion
    }
}
