/*
 * Pause menu that always starts with a Resume entry, can gain a Quit entry, and closes on a fresh
 * Start press. Quit goes through a confirmation box. Accepting it hands ScreenManager a loading
 * screen that replaces the current screens with a background and a new main menu, plus a sell
 * screen in trial mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    public class PauseMenuScreen : MenuScreen
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(): base("Paused")
        {
            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
        }

        /// <summary>
        /// Callers decide whether to add Quit, so it always sits after Resume; spacer is passed
        /// straight on to AddMenuEntry.
        /// </summary>
        public void AddQuitOption(bool spacer)
        {
            AddMenuEntry("Quit Game", QuitGameMenuEntrySelected, spacer);
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex aimlessPlayer;
            // A fresh Start press closes the menu the same way Resume does, and the base handler
            // still processes the same input afterward.
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out aimlessPlayer))
            {
                OnCancel(aimlessPlayer);
            }

            // Otherwise pass input through to the default handler.
            base.HandleInput(input);
        }

        /// <summary>
        /// Virtual so derived pause menus can swap the prompt or the handling.
        /// </summary>
        protected virtual void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            string message = "Are you sure you want to exit to the main menu?  \nAny unsaved progress will be lost.";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);
            confirmExitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
            ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
        }

        protected virtual void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            if (Guide.IsTrialMode)
            {
                // MainMenuType is instantiated by reflection, so it needs a public parameterless
                // constructor; in trial mode a sell screen built from the configured SellScreen
                // name is queued after the menu.
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), (GameScreen)Activator.CreateInstance(ScreenManager.MainMenuType), new SellScreen(GameConstants.Instance().SellScreen));
            }
            else
            {
                LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), (GameScreen)Activator.CreateInstance(ScreenManager.MainMenuType));
            }
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
