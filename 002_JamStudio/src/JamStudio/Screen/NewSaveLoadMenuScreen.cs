/*
 * Offers new, save and load actions for a recording, and gates them on sign-in and trial state.
 * When no profile is signed in, the save and load entries are inactive. In trial mode the two load
 * entries are inactive and marked as full-version only, and choosing one opens a sell screen.
 * RefreshEntries unlocks the load entries once, the first time a signed-in full version is seen,
 * and thanks the player. Save and load choices hand off to SaveLoadManager, and a new recording
 * replaces the song only after a confirming message box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine.GameStateManagement;
using JamStudio.Recording;

namespace JamStudio.Screen
{
	/// <summary>
	/// The New/Save/Load screen for the Jam Studio game.
	/// </summary>
	class NewSaveLoadMenuScreen : MenuScreen
	{
		/// <summary>
		/// Protected so derived screens can reach the new-recording entry.
		/// </summary>
		protected MenuEntry newSongMenuEntry;
		MenuEntry saveSongMenuEntry, loadSongMenuEntry, loadDownloadedSongMenuEntry;

		/// <summary>
		/// Constructor.
		/// </summary>
		public NewSaveLoadMenuScreen()
			: base("New/Save/Load")
		{
			newSongMenuEntry = new MenuEntry("New Recording");
			newSongMenuEntry.Selected += NewSongEntrySelected;
			MenuEntries.Add(newSongMenuEntry);
			saveSongMenuEntry = new MenuEntry("Save Recording");
			loadSongMenuEntry = new MenuEntry("Load Recording");
			loadDownloadedSongMenuEntry = new MenuEntry("Load Downloaded Recording");

			// Without a signed-in profile, all three storage entries start inactive.
			if (!CalypsoHelper.GameConstants.IsSignedIn)
			{
				saveSongMenuEntry.IsActive = false;
				loadSongMenuEntry.IsActive = false;
				loadDownloadedSongMenuEntry.IsActive = false;
			}

			if (Guide.IsTrialMode)
			{
				loadSongMenuEntry.IsActive = false;
				loadDownloadedSongMenuEntry.IsActive = false;

				// The trial notes on the two locked load entries start at 31% of the screen width.
				int xPos = CalypsoHelper.Functions.PercentOfWidth(0.31f);

				loadSongMenuEntry.SecondaryText = "Only available in\nthe full version.";
				loadSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
				loadSongMenuEntry.SecondaryTextOffset = xPos;

				loadDownloadedSongMenuEntry.SecondaryText = "Only available in\nthe full version.";
				loadDownloadedSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
				loadDownloadedSongMenuEntry.SecondaryTextOffset = xPos;
			}
			saveSongMenuEntry.Selected += SaveSongEntrySelected;
			loadSongMenuEntry.Selected += LoadSongEntrySelected;
			loadDownloadedSongMenuEntry.Selected += OnLoadDownloadedSong;
			loadSongMenuEntry.Spacer = true;
			MenuEntries.Add(saveSongMenuEntry);
			MenuEntries.Add(loadSongMenuEntry);
			MenuEntries.Add(loadDownloadedSongMenuEntry);
			AddMenuEntry("Load Sample Recording", OnLoadSampleSong);
			AddBackOption(true);
		}

		/// <summary>
		/// While the player is not signed in or still in trial, both load entries stay inactive.
		/// Otherwise, if GameConstants has no purchase recorded yet, the load entries are unlocked,
		/// their trial notes are cleared, the thank-you is shown, and PurchaseDetected is set so
		/// this branch runs only once. Only the load entries are changed here; the save entry keeps
		/// the state set in the constructor.
		/// </summary>
		protected override void RefreshEntries()
		{
			if (!CalypsoHelper.GameConstants.IsSignedIn || Guide.IsTrialMode)
			{
				loadSongMenuEntry.IsActive = false;
				loadDownloadedSongMenuEntry.IsActive = false;
			}
			else if (!GameConstants.Instance().PurchaseDetected)
			{
				loadSongMenuEntry.IsActive = true;
				loadSongMenuEntry.SecondaryText = null;

				loadDownloadedSongMenuEntry.IsActive = true;
				loadDownloadedSongMenuEntry.SecondaryText = null;

				ThankYouForPurchase();

				GameConstants.Instance().PurchaseDetected = true;
			}
		}

		protected override void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
		{
			// In trial mode, an inactive load entry leads to the sell screen. Any other inactive
			// entry gets the base behavior.
			if (Guide.IsTrialMode && (MenuEntries[SelectedEntry] == loadSongMenuEntry || MenuEntries[SelectedEntry] == loadDownloadedSongMenuEntry))
				ScreenManager.AddScreen(new CalypsoEngine.GameStateManagement.SellScreen(GameConstants.Instance().SellScreen), playerIndex);
			else
				base.OnInactiveMenuEntrySelected(playerIndex);
		}

		private void NewSongEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// Starting over discards any unsaved recording, so the player must confirm first.
			MessageBoxScreen newMessageBox = new MessageBoxScreen("Are you sure you want to start a new recording?  \nAny unsaved recording will be lost.");
			newMessageBox.Accepted += ConfirmNewSongMessageBoxAccepted;
			ScreenManager.AddScreen(newMessageBox, e.PlayerIndex);
		}

		protected void ConfirmNewSongMessageBoxAccepted(object sender, System.EventArgs e)
		{
			// Creates a blank song of the type named by GameConstants.SaveType, passing an empty
			// argument array. It then becomes the editor's song, and this menu and its parent
			// close.
			RecordingEditor.SetSong((ISongSave)CalypsoHelper.Functions.CreateInstance(GameConstants.Instance().SaveType, new object[0]));
			
			ExitScreenAndParent();
		}

		/// <summary>
		/// The load and save handlers are virtual so derived screens can route them differently.
		/// Each passes this screen to SaveLoadManager, with false for the loads and null for the
		/// save.
		/// </summary>
		protected virtual void LoadSongEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			SaveLoadManager.OnLoadSong(this, false, e);
		}

		protected virtual void OnLoadDownloadedSong(object sender, PlayerIndexEventArgs e)
		{
			SaveLoadManager.OnLoadDownloadedSong(this, false, e);
		}

		protected virtual void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
		{
			SaveLoadManager.OnLoadSampleSong(this, false, e);
		}

		protected virtual void SaveSongEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			SaveLoadManager.OnSaveSong(this, null, e);
		}
	}
}
