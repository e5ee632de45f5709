/*
 * Builds the in-game pause menu for a recording session on top of PauseMenuScreen. It renames the
 * inherited first entry and adds editing, save/load, microphone, options and exit entries, plus a
 * purchase entry in trial mode, each opening its own screen through ScreenManager. RefreshEntries
 * removes the purchase entry once a purchase is detected. The New/Save/Load and Select Microphones
 * entries are kept in protected fields so subclasses such as the online pause menu can remove
 * them.
 */
using System;
using System.Collections.Generic;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoHelper;

namespace JamStudio.Screen
{
    class PauseMenuScreenJ : PauseMenuScreen
    {
        /// <summary>
        /// Assigned only when the menu is built in trial mode.
        /// </summary>
        MenuEntry purchaseGameEntry;

        protected MenuEntry selectMicrophones;
        protected MenuEntry newSaveLoad;

        public PauseMenuScreenJ()
            : base()
        {
            menuTitle = GameConstants.Instance().GameTitleName.ToUpper();
            // Relies on the base constructor having already added an entry at index 0.
            MenuEntries[0].Text = "Resume Recording Session";

            // Entries are appended in display order: edit, new/save/load, microphones, options,
            // then purchase when in trial.
            var undoRedoEntry = new MenuEntry("Edit Recording");
            undoRedoEntry.Selected += UndoRedoEntrySelected;
            undoRedoEntry.Spacer = true;
            MenuEntries.Add(undoRedoEntry);

            newSaveLoad = new MenuEntry("New/Save/Load");
            newSaveLoad.Selected += NewSaveLoadEntrySelected;
            MenuEntries.Add(newSaveLoad);

            selectMicrophones = new MenuEntry("Select Microphones");
            selectMicrophones.Selected += OnMicrophoneSelect;
            selectMicrophones.Spacer = true;
            MenuEntries.Add(selectMicrophones);


            AddMenuEntry("Options & Help",
                (sender, e) =>
                {
                    ScreenManager.AddScreen(new OptionsAndHelpMenuScreen(true), ControllingPlayer);
                });


            // PURCHASE GAME
            if (Guide.IsTrialMode)
            {
                purchaseGameEntry = new MenuEntry("PURCHASE GAME");
                purchaseGameEntry.Selected += OnPurchaseGame;
                purchaseGameEntry.SecondaryText = "Buy the full version now!";
                // Moves the purchase entry's secondary text right by 5% of screen width.
                purchaseGameEntry.SecondaryTextOffset += CalypsoHelper.Functions.PercentOfWidth(0.05f);

               MenuEntries.Add(purchaseGameEntry);
            }

            // Added last, so it ends the list, which OnlinePauseMenuScreen depends on when
            // relabelling the final entry.
            AddMenuEntry("Exit Recording Session", QuitGameMenuEntrySelected, true);
        }

        void UndoRedoEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new EditMenuScreen(), e.PlayerIndex);
        }

        void ChangeInstrumentMenuEntrySelected(object sender,
                                                     PlayerIndexEventArgs e)
        {
            // The engine's player slot for the selecting controller is cast to this game's Player,
            // so that slot must hold a JamStudio.Player.
            JamStudio.Player player = (JamStudio.Player)CalypsoEngine.PlayerManager.player[(int)e.PlayerIndex];
            player.ChangeInstrument();
            // Reads the instrument after the toggle, so the message reports the new one.
            if (player.InstrumentType == Player.Instrument.Guitar)
                CalypsoHelper.Text.DisplayMessage("Switched to Guitar...");
            else
                CalypsoHelper.Text.DisplayMessage("Switched to Drums...");
        }

        void NewSaveLoadEntrySelected(object sender,
             PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new NewSaveLoadMenuScreen(), e.PlayerIndex);
        }


        protected virtual void ConfigureDrumsEntrySelected(object sender,
            PlayerIndexEventArgs e)
        {
            // Opens drum configuration for the player who chose the entry, and
            // OnlinePauseMenuScreen overrides this with extra flags.
            ScreenManager.AddScreen(new ConfigureDrumsMenuScreen(e.PlayerIndex));
        }

        void OnMicrophoneSelect(object sender, PlayerIndexEventArgs e)
        {
            // Uses the menu's controlling player rather than the player in the event args.
            ScreenManager.AddScreen(new MicrophoneSelectScreen(), ControllingPlayer);
        }

        protected virtual void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreenJInGame());
        }

        void OnHelp(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HelpMenuScreen(true));
        }

        protected void OnPurchaseGame(object sender, PlayerIndexEventArgs e)
        {
            // A false result from the marketplace offer is treated as no signed-in profile, and
            // the player is asked to sign in.
            bool success = CalypsoHelper.Functions.MakeMarketplaceOffer(e.PlayerIndex);
            if (!success)
            {
                string message = "Sign in to an Xbox LIVE profile to purchase the full version.";

                NotificationBoxScreen notificationBox = new NotificationBoxScreen(message);

                ScreenManager.AddScreen(notificationBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Passes straight through to the base quit handling.
        /// </summary>
        protected override void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            base.ConfirmQuitMessageBoxAccepted(sender, e);
        }

        protected override void RefreshEntries()
        {
            // This runs the first time the game is seen out of trial. PurchaseDetected is shared
            // through GameConstants, so the entry removal and thank-you happen once, not on every
            // refresh.
            if (!GameConstants.Instance().PurchaseDetected && !Guide.IsTrialMode)
            {
                MenuEntries.Remove(purchaseGameEntry);
                GameConstants.Instance().PurchaseDetected = true;

                ThankYouForPurchase();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
    }
}
