using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SolmevoHelper;

namespace GameStateManagement
{
    /// <summary>
    /// The constructor adds only Play Game. Subclasses add Exit through AddExitGameOption.
    /// </summary>
    public class MainMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// The main menu screen is the first thing displayed when the game starts up.
        /// </summary>
        public MainMenuScreen() : base("Main Menu")
        {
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
            // Exit with no spacer.
            AddExitGameOption(false);
        }

        protected void AddExitGameOption(bool spacer)
        {
            MenuEntry exitGameMenuEntry = new MenuEntry("Exit");
            // Exit goes through OnCancel, so it asks for confirmation just like backing out.
            exitGameMenuEntry.Selected += OnCancel;
            exitGameMenuEntry.Spacer = spacer;
            MenuEntries.Add(exitGameMenuEntry);
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        protected virtual void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Loads ScreenManager.GameplayScreenType through the loading screen, with no
            // controlling player.
            LoadingScreen.Load(ScreenManager, null, ScreenManager.GameplayScreenType);
        }

        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the sample.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Backing out of the main menu never quits directly. Only accepting this box exits.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit this sample?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            // The box is controlled by whichever player cancelled.
            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        protected void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Ends the whole game, not just this screen.
            ScreenManager.Game.Exit();
        }
        #endregion
    }
}
