/*
 * Main pause menu for the drum studio, opening sub-screens for song editing, new/save/load, drum
 * configuration, options and help. In trial mode it adds a purchase entry and sends a quitting
 * player through the sell screen. Once RefreshEntries sees that the game has left trial mode, it
 * removes that entry and thanks the player. NewSaveLoadMenuScreen also sets PurchaseDetected on
 * the shared JamStudio.GameConstants instance, so whichever of the two screens notices the
 * purchase first shows the thank-you.
 */
using System;
using Microsoft.Xna.Framework;
using CalypsoHelper;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine;
using JamStudio;


namespace JamStudioScreen
{
    class PauseMenuScreenJ : PauseMenuScreen
    {
        private MenuEntry purchaseGameEntry;

        public PauseMenuScreenJ()
        {
			menuTitle = "DRUM STUDIO";
            //pause text
            MenuEntry undoRedoMenuEntry = new MenuEntry("Edit Song");
            undoRedoMenuEntry.Selected += UndoRedoEntrySelected;
            MenuEntry configureEntry = new MenuEntry("Configure Drums");
			configureEntry.Selected += ConfigureDrumsEntrySelected;
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;

            // Insertion order sets the menu order: Edit Song, New/Save/Load, Configure Drums,
            // Options and Help, then the trial-only purchase entry, with the quit option last.
            MenuEntries.Add(undoRedoMenuEntry); 
			AddMenuEntry("New/Save/Load", NewSaveLoadEntrySelected);
			MenuEntries.Add(configureEntry);
			MenuEntries.Add(optionsMenuEntry);
            AddMenuEntry("Help & Tutorials", OnHelp);

			if (Guide.IsTrialMode)
			{
				purchaseGameEntry = new MenuEntry("PURCHASE GAME");
				purchaseGameEntry.Selected += OnPurchaseGame;
				purchaseGameEntry.SecondaryText = "Buy the full version now!";
				// Moves the secondary text further than its default offset by
				// PercentOfWidth(0.05).
				purchaseGameEntry.SecondaryTextOffset = purchaseGameEntry.SecondaryTextOffset + Functions.PercentOfWidth(0.05);
				MenuEntries.Add(purchaseGameEntry);
			}
			AddQuitOption();
        }

        void UndoRedoEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new UndoRedoMenuScreen(), e.PlayerIndex);
        }

		void ChangeInstrumentMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
		    Player player = (Player)PlayerManager.player[(int)e.PlayerIndex];

            player.ChangeInstrument();

            if (player.InstrumentType == Instrument.Drum)
			{
				Text.DisplayMessage("Switched to Guitar...");
			}
			else
			{
				Text.DisplayMessage("Switched to Drums...");
			}
		}

		void NewSaveLoadEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.AddScreen(new NewSaveLoadMenuScreen(), e.PlayerIndex);
		}

        void ConfigureDrumsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
			// The drum configuration screen receives the player who opened it.
			ScreenManager.AddScreen(new ConfigureDrumsMenuScreen(e.PlayerIndex), null);
        }

        void ControllersEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControllerSelectScreen(true), null);
        }

        protected void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreenJInGame(), null);
        }

		private void OnHelp(object sender, PlayerIndexEventArgs e)
		{
            ScreenManager.AddScreen(new HelpMenuScreen(), null);
		}

		protected void OnPurchaseGame(object sender, PlayerIndexEventArgs e)
		{
			// When MakeMarketplaceOffer returns false, a sign-in notice is shown instead of an
			// offer.
			bool marketplaceOfferMade = Functions.MakeMarketplaceOffer(e.PlayerIndex);
			if (!marketplaceOfferMade)
			{
				string message = "Sign in to an Xbox LIVE profile to purchase the full version.";
				NotificationBoxScreen notificationBoxScreen = new NotificationBoxScreen(message);
				ScreenManager.AddScreen(notificationBoxScreen, ControllingPlayer);
			}
		}

        protected override void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
		{
			// In trial mode, quitting loads the background, a main menu created from
			// ScreenManager.MainMenuType and the sell screen on top, in place of the base quit.
			if (Guide.IsTrialMode)
			{
				LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(),
				  (GameScreen)Activator.CreateInstance(ScreenManager.MainMenuType), new SellScreen(JamStudio.GameConstants.Instance().SellScreen));
			}
			else
			{
				base.ConfirmQuitMessageBoxAccepted(sender, e);
			}
		}

		protected override void RefreshEntries()
		{
            // Runs once per purchase: setting PurchaseDetected stops later refreshes from removing
            // the entry or thanking the player again.
            if (!JamStudio.GameConstants.Instance().PurchaseDetected && !Guide.IsTrialMode)
			{
				//Remove purchaseGameEntry
				MenuEntries.Remove(purchaseGameEntry);

				JamStudio.GameConstants.Instance().PurchaseDetected = true;
				ThankYouForPurchase();
			}
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}
    }
}
