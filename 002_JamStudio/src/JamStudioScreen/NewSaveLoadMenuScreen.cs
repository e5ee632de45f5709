using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using GameStateManagement;
using CalypsoHelper;
using SaveLoad;
using JamStudio;

namespace JamStudioScreen
{
	/// <summary>
	/// The New/Save/Load screen lets the user start a new song,
	/// save the current song, or load a saved, downloaded or sample song.
	/// </summary>
	class NewSaveLoadMenuScreen : MenuScreen
	{
		#region Fields
		/// <summary>
		/// Kept as fields so RefreshEntries can turn them on or off after a sign-in or purchase
		/// change.
		/// </summary>
		private MenuEntry saveSongMenuEntry;
		private MenuEntry loadSongMenuEntry;
		private MenuEntry loadDownloadedSongMenuEntry;
		#endregion	// Fields

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public NewSaveLoadMenuScreen()
			: base("New/Save/Load")
		{
			MenuEntry newSongMenuEntry = new MenuEntry("New Song");
			newSongMenuEntry.Selected += NewSongEntrySelected;

			// Create our menu entries.
			saveSongMenuEntry = new MenuEntry("Save song");
			loadSongMenuEntry = new MenuEntry("Load song");
			loadDownloadedSongMenuEntry = new MenuEntry("Load downloaded song");

			// if not signed in to an xbox live profile, these menu entries are disabled.  It wouldn't work.
			if (!CalypsoHelper.GameConstants.IsSignedIn)
			{
				saveSongMenuEntry.IsActive = false;
				loadSongMenuEntry.IsActive = false;
				loadDownloadedSongMenuEntry.IsActive = false;
			}

			// if we are in trial mode, we need to disable two options.
			if (Guide.IsTrialMode)
			{
				// disable the two buttons
				loadSongMenuEntry.IsActive = false;
				loadDownloadedSongMenuEntry.IsActive = false;

				// set the new secondary text
				loadSongMenuEntry.SecondaryText = "Only available in the full version.";
				loadSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
				loadDownloadedSongMenuEntry.SecondaryText = "Only available in the full version.";
				loadDownloadedSongMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
				// Only the downloaded-song entry gets this larger offset, set to 25% of width.
				loadDownloadedSongMenuEntry.SecondaryTextOffset = Functions.PercentOfWidth(0.25f);
			}

			// Hook up menu event handlers.
			saveSongMenuEntry.Selected += SaveSongEntrySelected;
			loadSongMenuEntry.Selected += LoadSongEntrySelected;
			loadDownloadedSongMenuEntry.Selected += OnLoadDownloadedSong;
			
			// spacer after this menu item
			loadSongMenuEntry.Spacer = true;

			// Add entries to the menu.
			MenuEntries.Add(newSongMenuEntry);
			MenuEntries.Add(saveSongMenuEntry);
			MenuEntries.Add(loadSongMenuEntry);
			MenuEntries.Add(loadDownloadedSongMenuEntry);
			AddMenuEntry("Load Sample Song", OnLoadSampleSong);

			// this is the option to return back to the pause menu screen
			AddBackOption(true);
		}

		//--------------------------------------------------------------

		protected override void RefreshEntries()
		{
			// handle "PURCHASE GAME"
			if (!CalypsoHelper.GameConstants.IsSignedIn || Guide.IsTrialMode)
			{
				loadSongMenuEntry.IsActive = false;
				loadDownloadedSongMenuEntry.IsActive = false;
				return;
			}

			// First refresh after buying: turn the load entries on, clear the trial text, and
			// thank the player once.
			if (!JamStudio.GameConstants.Instance().PurchaseDetected)
			{
				// enable the buttons
				loadSongMenuEntry.IsActive = true;
				loadDownloadedSongMenuEntry.IsActive = true;
				// remove the secondary text
				loadSongMenuEntry.SecondaryText = null;
				loadDownloadedSongMenuEntry.SecondaryText = null;
				// thanks for purchasing
				ThankYouForPurchase();
				JamStudio.GameConstants.Instance().PurchaseDetected = true;
			}
		}

		protected override void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
		{
			// if we are in trial mode, we need to disable two options.
			if (Guide.IsTrialMode && 
				((MenuEntries[SelectedEntry].Text == "Load song") || 
				(MenuEntries[SelectedEntry] == loadDownloadedSongMenuEntry)))
			{
				ScreenManager.AddScreen(new SellScreen(JamStudio.GameConstants.Instance().SellScreen), playerIndex);
			}
			else
			{
				base.OnInactiveMenuEntrySelected(playerIndex);
			}
		}
		#endregion	// constructors

		#region New song
		//--------------------------------------------------------------

		void NewSongEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			MessageBoxScreen confirmNewSongMessageBox = new MessageBoxScreen("Are you sure you want to start a new song?  \nAny unsaved song will be lost.");

			confirmNewSongMessageBox.Accepted += ConfirmNewSongMessageBoxAccepted;

			ScreenManager.AddScreen(confirmNewSongMessageBox, e.PlayerIndex);
		}

		//--------------------------------------------------------------

		protected void ConfirmNewSongMessageBoxAccepted(object sender, EventArgs e)
		{
			// An empty SongSave replaces the current song without saving it, which the
			// confirmation warns about.
			RecordingEditor.SetSong(new SongSave());

			// Closes this menu and the pause menu beneath it, returning to play.
			ExitScreenAndParent();
		}
		#endregion

		#region load song
		//--------------------------------------------------------------

		void LoadSongEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			string messageBoxText = "Are you sure you want to load this song?  \nAny unsaved song will be lost.";

			LoadGameScreen loadGameScreen = new LoadGameScreen(messageBoxText, "Song", "Song");

			loadGameScreen.LoadingSaveGame += loadGameScreen_LoadingSaveGame;

			ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
		}
		//--------------------------------------------------------------

		private void OnLoadDownloadedSong(object sender, PlayerIndexEventArgs e)
		{
			string messageBoxText = "Are you sure you want to load this song?  \nAny unsaved song will be lost.";

			LoadGameScreen loadGameScreen = new LoadGameScreen(messageBoxText, "DownloadedSong", "Downloaded Song");

			loadGameScreen.LoadingSaveGame += loadGameScreen_LoadingSaveGame;

			ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
		}

		//--------------------------------------------------------------

		protected virtual void loadGameScreen_LoadingSaveGame(SaveGameDescription saveGameDescription)
		{
			//Load the selected object
			SongSave song = (SongSave)FileManager.LoadFile(saveGameDescription.FileName, typeof(SongSave));

			//if the file attempt wasn't a complete failure
			if (song != null)
			{
				RecordingEditor.SetSong(song);

				Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");

				//Exit the screen and its parent
				ExitScreenAndParent();
			}
		}

		//--------------------------------------------------------------------------
		private void OnLoadSampleSong(object sender, PlayerIndexEventArgs e)
		{
			string messageBoxText = "Are you sure you want to load this song?  \nAny unsaved song will be lost.";

			// The trailing true makes this list sample songs instead of the player's saves.
			LoadGameScreen loadGameScreen = new LoadGameScreen(messageBoxText, "Song", "Sample Song", true);

			loadGameScreen.LoadingSaveGame += LoadSampleSongResult;

			ScreenManager.AddScreen(loadGameScreen, e.PlayerIndex);
		}

		//--------------------------------------------------------------

		protected virtual void LoadSampleSongResult(SaveGameDescription saveGameDescription)
		{
			//Load the selected object
			SongSave song = FileManager.LoadFromTitleLocation(Path.Combine(JamStudio.GameConstants.Instance().TitleLocationSubfolder,saveGameDescription.FileName),
				typeof(SongSave)) as SongSave;

			//if the file attempt wasn't a complete failure
			if (song != null)
			{
				RecordingEditor.SetSong(song);

				Text.DisplayMessage(saveGameDescription.ChapterName + " loaded for playback.");

				//Exit the screen and its parent
				ExitScreenAndParent();
			}
		}
		#endregion	// load song

		#region save song
		//--------------------------------------------------------------

		protected virtual void SaveSongEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// An empty song shows a hint instead of the save screen.
			if(!RecordingEditor.Song.IsEmpty)
			{
				// convert the song length to a displayable string
				double songLength = RecordingEditor.Song.SongLength;
				// Fractional seconds are cut off, and seconds get a leading zero: 125.7 s gives
				// "2:05".
				int seconds = ((int)songLength) % 60;
				string strSeconds;

				if(seconds < 10)
				{
					strSeconds = "0" + seconds;
				}
				else
				{
					strSeconds = "" + seconds;
				}

				int minutes = ((int)songLength) / 60;

				string songTime = "" + minutes + ":" + strSeconds;
				
				SaveGameScreen.ScreenText screenText;
				screenText.title = "Save Song";
				screenText.instructionToUser = "Enter your song name";
				screenText.defaultText = "Song";

				ScreenManager.AddScreen(new SaveGameScreen(
					RecordingEditor.Song,	// the actual song data
					songTime,					// the song time
					screenText, "Song","Song"),	// the screen text, file name start and file extension.
					e.PlayerIndex);
			}
			//there was nothing to save
			else
			{
				string message = "No recording to save.  \nPress Up on the DPad during gameplay to start recording.";
				NotificationBoxScreen notificationBoxScreen = new NotificationBoxScreen(message);
				ScreenManager.AddScreen(notificationBoxScreen, ControllingPlayer);
			}
		}
		#endregion
	}
}
