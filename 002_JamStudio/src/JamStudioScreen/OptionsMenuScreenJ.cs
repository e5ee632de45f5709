/*
 * Options menu whose entries each toggle one setting: aspect ratio and autosave on the shared
 * Settings singleton, drum-hit notification, velocity sensitivity, repeat and motion blur on
 * SettingsJ, and the gameplay screen's static psychedelic flag. Each handler flips its flag and
 * then rewrites its entry's label from fixed ON/OFF strings. The constructor chooses the same
 * strings, so both places must agree. Changes stay in memory until they are saved, either through
 * the Save settings entry or on leaving the screen when signed in with autosave on. Both saving
 * entries are disabled when no profile is signed in.
 */
using System;
using Microsoft.Xna.Framework;
using GameStateManagement;
using CalypsoHelper;
using CalypsoEngine;

namespace JamStudioScreen
{
    class OptionsMenuScreenJ : MenuScreen
    {
        const string aspectRatioWideText = "Aspect ratio: WIDESCREEN";
        const string aspectRatioNormalText = "Aspect ratio: NORMAL";
        const string autoSaveOnText = "Autosave Settings: ON";
        const string autoSaveOffText = "Autosave Settings: OFF";
        const string drumHitNotificationOnText = "Drum Hit Notification: ON";
        const string drumHitNotificationOffText = "Drum Hit Notification: OFF";
        /// <summary>
        /// Embedded line breaks split the secondary descriptions across several lines.
        /// </summary>
        const string drumHitSecondaryText = "Display the name of each\ndrum when you hit it.";
        const string velocitySensitiveOnText = "Velocity Sensitive Drums: ON";
        const string velocitySensitiveOffText = "Velocity Sensitive Drums: OFF";
        const string velocitySensitiveSecondaryText = "Change volume depending \non how hard drum is hit \n(Only on supported \n drum kits).";
        const string repeatOnFinishOnText = "Repeat: ON";
        const string repeatOnFinishOffText = "Repeat: OFF";
        const string repeatOnFinishSecondaryText = "Repeat a song at the end of playback.";
        const string motionBlurSecondaryText = "Motion blur during \nintense drumming.";
        /// <summary>
        /// Entries kept as fields so each toggle handler can rewrite its own label.
        /// </summary>
        MenuEntry changeAspectRatio, drumHitNotification, velocitySensitiveEntry, repeatOnFinish, motionBlurEntry, psychedelicMode, autoSaveEntry, saveSettingsEntry;

        /// <summary>
        /// Recomputed on every read. The label is assigned once at construction and again in
        /// OnMotionBlur, so it only updates when reassigned.
        /// </summary>
        string GetMotionBlurText
        {
            get
            {
                if (JamStudio.SettingsJ.Instance.motionBlur)
                    return "Motion Blur: ON";
                return "Motion Blur: OFF";
            }
        }

        /// <summary>
        /// Returns the psychedelic state for the secondary text; the main label stays fixed.
        /// </summary>
        string GetPsychedelicModeSecondaryText
        {
            get
            {
                if (JamStudioGameplayScreen.PsychedelicMode)
                    return "ON";
                return "OFF";
            }
        }

        public OptionsMenuScreenJ() : base("Options")
        {
            string aspHitText;
            // The label reflects the stored widescreen value when the menu is opened.
            if (Settings.Instance.widescreen.Value)
                aspHitText = aspectRatioWideText;
            else
                aspHitText = aspectRatioNormalText;
            changeAspectRatio = new MenuEntry(aspHitText);
            changeAspectRatio.Selected += new EventHandler<PlayerIndexEventArgs>(ChangeAspectRatio);
            MenuEntries.Add(changeAspectRatio);

            string drumNoteHitText;
            if (JamStudio.SettingsJ.Instance.drumHitNotification)
                drumNoteHitText = drumHitNotificationOnText;
            else
                drumNoteHitText = drumHitNotificationOffText;
            drumHitNotification = new MenuEntry(drumNoteHitText);
            drumHitNotification.Selected += new EventHandler<PlayerIndexEventArgs>(DrumHitEntrySelected);
            drumHitNotification.SecondaryText = drumHitSecondaryText;
            drumHitNotification.SecondaryTextOffset = (float)Functions.PercentOfWidth(0.3);
            MenuEntries.Add(drumHitNotification);

            string velText;
            if (JamStudio.SettingsJ.Instance.velocitySensitive)
                velText = velocitySensitiveOnText;
            else
                velText = velocitySensitiveOffText;
            velocitySensitiveEntry = new MenuEntry(velText);
            velocitySensitiveEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnVelocitySensitive);
            velocitySensitiveEntry.SecondaryText = velocitySensitiveSecondaryText;
            velocitySensitiveEntry.SecondaryTextOffset = (float)Functions.PercentOfWidth(0.3);
            MenuEntries.Add(velocitySensitiveEntry);

            string repeatText;
            if (JamStudio.SettingsJ.Instance.repeatAtEndOfPlayback)
                repeatText = repeatOnFinishOnText;
            else
                repeatText = repeatOnFinishOffText;
            repeatOnFinish = new MenuEntry(repeatText);
            repeatOnFinish.Selected += new EventHandler<PlayerIndexEventArgs>(OnRepeatOnFinish);
            repeatOnFinish.SecondaryText = repeatOnFinishSecondaryText;
            repeatOnFinish.SecondaryTextOffset = (float)Functions.PercentOfWidth(0.23);
            MenuEntries.Add(repeatOnFinish);

            motionBlurEntry = new MenuEntry(GetMotionBlurText);
            motionBlurEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnMotionBlur);
            motionBlurEntry.SecondaryText = motionBlurSecondaryText;
            motionBlurEntry.SecondaryTextOffset = (float)Functions.PercentOfWidth(0.25);
            MenuEntries.Add(motionBlurEntry);

            psychedelicMode = new MenuEntry("Psychedelic Mode:");
            psychedelicMode.Selected += new EventHandler<PlayerIndexEventArgs>(OnPsychedelicMode);
            psychedelicMode.SecondaryText = GetPsychedelicModeSecondaryText;
            psychedelicMode.SecondaryTextOffset = (float)Functions.PercentOfWidth(0.2);
            // The on/off state is carried in the secondary text, and this entry alone turns
            // SecondaryTextOnHighlight off.
            psychedelicMode.SecondaryTextOnHighlight = false;
            MenuEntries.Add(psychedelicMode);

            string saveText;
            if (Settings.Instance.autosave)
                saveText = autoSaveOnText;
            else
                saveText = autoSaveOffText;
            autoSaveEntry = new MenuEntry(saveText);
            autoSaveEntry.Selected += new EventHandler<PlayerIndexEventArgs>(AutoSaveEntrySelected);
            // Autosave is marked as a spacer entry, which sets it apart from the toggles above it.
            autoSaveEntry.Spacer = true;
            MenuEntries.Add(autoSaveEntry);

            saveSettingsEntry = new MenuEntry("Save settings");
            saveSettingsEntry.Selected += new EventHandler<PlayerIndexEventArgs>(OnSaveSettings);
            MenuEntries.Add(saveSettingsEntry);

            // Without a signed-in profile, both the autosave toggle and manual save are disabled.
            if (!GameConstants.IsSignedIn)
            {
                autoSaveEntry.IsActive = false;
                saveSettingsEntry.IsActive = false;
            }

            AddBackOption(true);
        }

        protected void ChangeAspectRatio(object sender, PlayerIndexEventArgs e)
        {
            // Flips the widescreen setting, then re-initialises and applies the graphics settings.
            // OnAspectRatioChange runs before the label is updated to match.
            Settings.Instance.widescreen = !Settings.Instance.widescreen;
            DrawManager.InitGraphics(JamStudio.JamStudioGame.graphics);
            JamStudio.JamStudioGame.graphics.ApplyChanges();
            OnAspectRatioChange();
            if (Settings.Instance.widescreen.Value)
                changeAspectRatio.Text = aspectRatioWideText;
            else
                changeAspectRatio.Text = aspectRatioNormalText;
        }

        /// <summary>
        /// Hook for subclasses to respond to an aspect ratio change. It is empty here.
        /// </summary>
        protected virtual void OnAspectRatioChange()
        {
        }

        protected void AutoSaveEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This only changes the flag. Whether it persists depends on a later save, which
            // OnCancel performs when the flag ends up on.
            Settings.Instance.autosave = !Settings.Instance.autosave;
            if (Settings.Instance.autosave)
                autoSaveEntry.Text = autoSaveOnText;
            else
                autoSaveEntry.Text = autoSaveOffText;
        }

        protected void DrumHitEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            JamStudio.SettingsJ.Instance.drumHitNotification = !JamStudio.SettingsJ.Instance.drumHitNotification;
            if (JamStudio.SettingsJ.Instance.drumHitNotification)
                drumHitNotification.Text = drumHitNotificationOnText;
            else
                drumHitNotification.Text = drumHitNotificationOffText;
        }

        void OnVelocitySensitive(object sender, PlayerIndexEventArgs e)
        {
            JamStudio.SettingsJ.Instance.velocitySensitive = !JamStudio.SettingsJ.Instance.velocitySensitive;
            if (JamStudio.SettingsJ.Instance.velocitySensitive)
                velocitySensitiveEntry.Text = velocitySensitiveOnText;
            else
                velocitySensitiveEntry.Text = velocitySensitiveOffText;
        }

        void OnRepeatOnFinish(object sender, PlayerIndexEventArgs e)
        {
            JamStudio.SettingsJ.Instance.repeatAtEndOfPlayback = !JamStudio.SettingsJ.Instance.repeatAtEndOfPlayback;
            if (JamStudio.SettingsJ.Instance.repeatAtEndOfPlayback)
                repeatOnFinish.Text = repeatOnFinishOnText;
            else
                repeatOnFinish.Text = repeatOnFinishOffText;
        }

        void OnMotionBlur(object sender, PlayerIndexEventArgs e)
        {
            JamStudio.SettingsJ.Instance.motionBlur = !JamStudio.SettingsJ.Instance.motionBlur;
            motionBlurEntry.Text = GetMotionBlurText;
            // Blur is reset to 0 only when both motion blur and psychedelic mode are off.
            if (!JamStudio.SettingsJ.Instance.motionBlur && !JamStudioGameplayScreen.PsychedelicMode)
                DrawManager.blur = 0;
        }

        void OnPsychedelicMode(object sender, PlayerIndexEventArgs e)
        {
            JamStudioGameplayScreen.PsychedelicMode = !JamStudioGameplayScreen.PsychedelicMode;
            // The state is shown in the secondary text, so that text is rewritten here instead of
            // the label.
            psychedelicMode.SecondaryText = GetPsychedelicModeSecondaryText;
        }

        protected void OnSaveSettings(object sender, PlayerIndexEventArgs e)
        {
            // The message is set before saving so the save reports a manual save; OnCancel sets a
            // different one for autosaves.
            Settings.saveString = "Settings saved.";
            Settings.Instance.Save();
        }

        protected override void OnCancel(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // Leaving the menu saves automatically only when signed in and autosave is on. The
            // save happens before the base cancel closes the screen.
            if (GameConstants.IsSignedIn && Settings.Instance.autosave)
            {
                Settings.saveString = "Settings autosaved.";
                Settings.Instance.Save();
            }
            base.OnCancel(playerIndex);
        }
    }
}
