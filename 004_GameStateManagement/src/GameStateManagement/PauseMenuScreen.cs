using System;
using Microsoft.Xna.Framework;
using SolmevoHelper;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    public class PauseMenuScreen : MenuScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen() : base("Paused")
        {
            // Resume reuses the cancel handler, so choosing it behaves exactly like backing out of
            // the menu.
            MenuEntry menuEntry = new MenuEntry("Resume Game");
            menuEntry.Selected += OnCancel;
            MenuEntries.Add(menuEntry);
        }

        /// <summary>
        /// Add the Quit option
        /// </summary>
        public void AddQuitOption()
        {
            // The constructor adds only Resume; a caller must call this to offer Quit.
            AddMenuEntry("Quit Game", QuitGameMenuEntrySelected);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex p;
            // Start closes the menu the same way Resume does; p receives the player who pressed
            // it, which may differ from ControllingPlayer when that is null.
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out p))
            {
                OnCancel(p);
            }

            // menu controls
            base.HandleInput(input);
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        protected virtual void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Only Accepted is handled; cancelling just closes the box and leaves this pause menu
            // open.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to exit to the main menu?  \nAny unsaved progress will be lost.");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        // How to go back from a gameplay screen to the main menu. Based on XNA sample (GameStateManagement).
        protected virtual void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Goes back to the main menu through the loading screen with a new background.
            // MainMenuType needs a public parameterless constructor, and it must derive from
            // GameScreen or the cast throws.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(),
                                               (GameScreen)Activator.CreateInstance(ScreenManager.MainMenuType));
        }
        #endregion

        public override void Draw(GameTime gameTime)
        {
            // Draw the menu screen
            base.Draw(gameTime);
        }
    }
}
