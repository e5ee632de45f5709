/*
 * Lets the player toggle display, audio, playback and settings-storage options. Each change is
 * written straight into the settings singletons, and the entry's label is rewritten to match. An
 * aspect ratio change rebuilds the graphics setup and then calls the OnAspectRatioChange hook,
 * which derived screens override to reposition their own drawing. Settings are saved through the
 * Save entry, or on leaving the screen when autosave is on and a profile is signed in. Restore
 * Defaults asks for confirmation, resets everything, reapplies graphics only if widescreen
 * changed, and rewrites the other labels.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine.GameStateManagement;

namespace JamStudio.Screen
{
	/// <summary>
	/// Options Menu Screen for the game.
	/// </summary>
	class OptionsMenuScreenJ : MenuScreen
	{
		/// <summary>
		/// Each toggle shows the ON or OFF text of its pair, matching the current setting; the
		/// secondary strings explain the option beside it.
		/// </summary>
		const string aspectRatioWideText = "Aspect ratio: WIDESCREEN";
		const string aspectRatioNormalText = "Aspect ratio: NORMAL";
		const string audioBoostOnText = "Headset audio boost: ON";
		const string audioBoostOffText = "Headset audio boost: OFF";
		const string audioBoostSecondaryText = "Boost audio on\nheadset mics.";
		const string micPlaybackOnText = "Mic playback during recording: ON";
		const string micPlaybackOffText = "Mic playback during recording: OFF";
		const string micPlaybackSecondaryText = "Playback microphone\ninput while recording.";
		const string autoSaveOnText = "Autosave Settings: ON";
		const string autoSaveOffText = "Autosave Settings: OFF";
		const string repeatOnFinishOnText = "Repeat: ON";
		const string repeatOnFinishOffText = "Repeat: OFF";
		const string repeatOnFinishSecondaryText = "Repeat a recording at\nthe end of playback.";
		MenuEntry changeAspectRatio, audioBoost, micPlayback, repeatOnFinish, autoSaveEntry, saveSettingsEntry;
		
		private string GetMotionBlurText
		{
			get { return SettingsJ.Instance.motionBlur ? "Motion Blur: ON" : "Motion Blur: OFF"; }
		}

		private string GetPsychedelicModeSecondaryText
		{
			get { return JamStudioGameplayScreen.PsychedelicMode ? "ON" : "OFF"; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public OptionsMenuScreenJ() : base("Options")
		{
			// Create  menu entries.
			string aspectRatioText = CalypsoHelper.Settings.Instance.widescreen.Value ? aspectRatioWideText : aspectRatioNormalText;

			changeAspectRatio = new MenuEntry(aspectRatioText);
				
			changeAspectRatio.Selected += ChangeAspectRatioSetting;
			MenuEntries.Add(changeAspectRatio);

			// Secondary text for the toggle entries starts at 38% of the screen width.
			int xPos = CalypsoHelper.Functions.PercentOfWidth(0.38);

			string audioBoostText = SettingsJ.Instance.audioBoostEnabled ? audioBoostOnText : audioBoostOffText;
			audioBoost = new MenuEntry(audioBoostText);
			audioBoost.Selected += OnAudioBoost;
			audioBoost.SecondaryText = audioBoostSecondaryText;
			audioBoost.SecondaryTextOffset = xPos;
			MenuEntries.Add(audioBoost);

			string micPlaybackText = SettingsJ.Instance.micPlaybackDuringRecording ? micPlaybackOnText : micPlaybackOffText;
			micPlayback = new MenuEntry(micPlaybackText, OnMicPlayback);
			micPlayback.SecondaryText = micPlaybackSecondaryText;
			micPlayback.SecondaryTextOffset = xPos;
			MenuEntries.Add(micPlayback);

			string repeatOnFinishText = SettingsJ.Instance.repeatAtEndOfPlayback ? repeatOnFinishOnText : repeatOnFinishOffText;
			repeatOnFinish = new MenuEntry(repeatOnFinishText);
			repeatOnFinish.Selected += OnRepeatOnFinish;
			repeatOnFinish.SecondaryText = repeatOnFinishSecondaryText;
			repeatOnFinish.SecondaryTextOffset = xPos;
			MenuEntries.Add(repeatOnFinish);

			// Resets the one-time help pop-ups through PopUpManager; this entry's label never
			// changes.
			AddMenuEntry("Reset Pop-up Help", "Restore first time\nhelp pop-ups", xPos, (e, m) => PopUpManager.ResetOneTimePopups(), true);
			
			string autoSaveString = CalypsoHelper.Settings.Instance.autosave ? autoSaveOnText : autoSaveOffText;
			autoSaveEntry = new MenuEntry(autoSaveString);
			autoSaveEntry.Selected += AutoSaveEntrySelected;
			autoSaveEntry.Spacer = true;
			MenuEntries.Add(autoSaveEntry);

			saveSettingsEntry = new MenuEntry("Save settings");
			saveSettingsEntry.Selected += OnSaveSettings;
			MenuEntries.Add(saveSettingsEntry);

			// Saving is tied to a signed-in profile (OnCancel checks the same), so both
			// save-related entries start inactive without one.
			if (!CalypsoHelper.GameConstants.IsSignedIn)
			{
				autoSaveEntry.IsActive = false;
				saveSettingsEntry.IsActive = false;
			}
			
			AddMenuEntry("Restore Defaults", OnRestoreDefaults, true);
			AddBackOption(true);
		}

		protected void ChangeAspectRatioSetting(object sender, PlayerIndexEventArgs e)
		{
			// widescreen is a nullable bool, as .Value below shows. Flipping it and then applying
			// the change keeps the setting and the graphics in step.
			CalypsoHelper.Settings.Instance.widescreen = !CalypsoHelper.Settings.Instance.widescreen;
			ApplyAspectRatioChange();
		}

		private void ApplyAspectRatioChange()
		{
			// Graphics are reinitialized and applied first, so the message position, the hook and
			// the label below all follow the new setting.
			CalypsoEngineGraphics.DrawManager.InitGraphics(JamStudioGame.graphics, false);
			JamStudioGame.graphics.ApplyChanges();

			GameConstants.RecalculateMessageX();

			// Runs after the graphics change and before the aspect label is updated.
			OnAspectRatioChange();

			if (CalypsoHelper.Settings.Instance.widescreen.Value)
				changeAspectRatio.Text = aspectRatioWideText;
			else
				changeAspectRatio.Text = aspectRatioNormalText;
		}

		/// <summary>
		/// Empty by default; the in-game options screen overrides it to recompute draw positions.
		/// </summary>
		protected virtual void OnAspectRatioChange()
		{
		}

		protected void AutoSaveEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// Like every toggle here, it flips the setting and then relabels the entry from the
			// new value.
			CalypsoHelper.Settings.Instance.autosave = !CalypsoHelper.Settings.Instance.autosave;

			if (CalypsoHelper.Settings.Instance.autosave)
				autoSaveEntry.Text = autoSaveOnText;
			else
				autoSaveEntry.Text = autoSaveOffText;
		}

		void OnAudioBoost(object sender, PlayerIndexEventArgs e)
		{
			SettingsJ.Instance.audioBoostEnabled = !SettingsJ.Instance.audioBoostEnabled;
			if (SettingsJ.Instance.audioBoostEnabled)
				audioBoost.Text = audioBoostOnText;
			else
				audioBoost.Text = audioBoostOffText;
		}

		void OnMicPlayback(object sender, PlayerIndexEventArgs e)
		{
			SettingsJ.Instance.micPlaybackDuringRecording = !SettingsJ.Instance.micPlaybackDuringRecording;
			micPlayback.Text = SettingsJ.Instance.micPlaybackDuringRecording ? micPlaybackOnText : micPlaybackOffText;
		}

		void OnRepeatOnFinish(object sender, PlayerIndexEventArgs e)
		{
			SettingsJ.Instance.repeatAtEndOfPlayback = !SettingsJ.Instance.repeatAtEndOfPlayback;
			if (SettingsJ.Instance.repeatAtEndOfPlayback)
				repeatOnFinish.Text = repeatOnFinishOnText;
			else
				repeatOnFinish.Text = repeatOnFinishOffText;
		}

		protected void OnSaveSettings(object sender, PlayerIndexEventArgs e)
		{
			// saveString is set before each Save call, here and in OnCancel, so a manual save and
			// an autosave carry different text.
			CalypsoHelper.Settings.saveString = "Settings saved.";
			CalypsoHelper.Settings.Instance.Save();
		}

		protected void OnRestoreDefaults(object sender, PlayerIndexEventArgs e)
		{
			// ConfirmRestoreDefaults is the callback handed to the message box, so nothing is
			// reset until the player confirms.
			ScreenManager.AddMessageBox("Restore default settings?", ConfirmRestoreDefaults, ControllingPlayer);
		}

		private void ConfirmRestoreDefaults(object sender, PlayerIndexEventArgs e)
		{
			// Widescreen is sampled before and after the reset. The graphics rebuild, which also
			// calls OnAspectRatioChange and relabels the aspect entry, runs only when the value
			// actually changed.
			bool? original = SettingsJ.Instance.widescreen;
			SettingsJ.Instance.RestoreDefaults();
			bool? restored = SettingsJ.Instance.widescreen;

			if (original != restored)
				ApplyAspectRatioChange();
			
			// RefreshText covers every toggle except aspect ratio, whose label
			// ApplyAspectRatioChange already handles.
			RefreshText();
			CalypsoHelper.Text.DisplayMessage("Defaults restored.");
		}

		/// <summary>
		/// Rewrites the audio boost, mic playback, repeat and autosave labels from the current
		/// settings, as needed after a bulk reset.
		/// </summary>
		private void RefreshText()
		{
			if (SettingsJ.Instance.audioBoostEnabled)
				audioBoost.Text = audioBoostOnText;
			else
				audioBoost.Text = audioBoostOffText;
			micPlayback.Text = SettingsJ.Instance.micPlaybackDuringRecording ? micPlaybackOnText : micPlaybackOffText;
			if (SettingsJ.Instance.repeatAtEndOfPlayback)
				repeatOnFinish.Text = repeatOnFinishOnText;
			else
				repeatOnFinish.Text = repeatOnFinishOffText;
			if (CalypsoHelper.Settings.Instance.autosave)
				autoSaveEntry.Text = autoSaveOnText;
			else
				autoSaveEntry.Text = autoSaveOffText;
		}

		/// <summary>
		/// Backing out autosaves only when a profile is signed in and autosave is on. The base
		/// cancel runs afterward in every case.
		/// </summary>
		protected override void OnCancel(PlayerIndex playerIndex)
		{
			if (CalypsoHelper.GameConstants.IsSignedIn && CalypsoHelper.Settings.Instance.autosave)
			{
				CalypsoHelper.Settings.saveString = "Settings autosaved.";
				CalypsoHelper.Settings.Instance.Save();
			}

			base.OnCancel(playerIndex);
		}
	}
}
