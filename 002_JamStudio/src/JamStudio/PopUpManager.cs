/*
 * Builds a lookup from screen ids to help pop-ups the first time one is requested. Each pop-up
 * either names texture assets shown as a slideshow or holds text lines joined into a notification
 * box. The first-time-only methods record shown ids in SettingsJ.Instance.ShownPopups as ints and
 * save settings when autosave is on. ResetOneTimePopups clears that record, so every pop-up can
 * show once more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalypsoEngine.GameStateManagement;

namespace JamStudio
{
    public static class PopUpManager 
    {
        /// <summary>
        /// Stays null until GetScreen first runs Initialize.
        /// </summary>
        private static Dictionary<ScreenId, PopUp> textDictionary;

        public enum ScreenId
        {
            MainMenu,
            MicrophoneSelect,
            GameplayControls,
            GameplayTips,
            DeleteMode,
            Online
        }

        /// <summary>
        /// When isImages is true, each text entry is a texture asset path, not a line of text.
        /// </summary>
        private struct PopUp
        {
            public bool isImages;
            public string[] text;
        }

        private static PopUp GetPopUp(bool isImage, params string[] text)
        {
            return new PopUp() { isImages = isImage, text = text };
        }

        private static void Initialize()
        {
            // The capacity is the number of ScreenId values, and all six get an entry below.
            textDictionary = new Dictionary<ScreenId, PopUp>(CalypsoHelper.Functions.GetEnumLength<ScreenId>());

            textDictionary.Add(ScreenId.MainMenu, GetPopUp(true,
                "Textures/HelpScreens/welcome" ));

            textDictionary.Add(ScreenId.MicrophoneSelect, GetPopUp(false,
                "This is the Microphone Select screen.\n",
                "Here, you can choose which microphones you want to use",
                "to record.  Highlight a microphone and press the",
                "A button to activate it.  When you are ready, press Start",
                "to continue.\n",
                "If you only want to listen to recordings, you can press",
                "Start and advance without activating any microphones."));

            textDictionary.Add(ScreenId.GameplayControls, GetPopUp(true,
                "Textures/HelpScreens/helpRecord" ));

            textDictionary.Add(ScreenId.GameplayTips, GetPopUp(false,
                "Press X to start recording.  Press X again to stop.",
                "After recording, press A to playback what you recorded.\n",
                "That's just the beginning of what you can do with",
                "Recording Studio!"));

            textDictionary.Add(ScreenId.DeleteMode, GetPopUp(false,
            "Welcome to Delete Mode\n",
            "To delete a section of your recording, scroll to the point",
            "you want to start deleting from and press the A button to",
            "drop a marker there.\n",
            "Then navigate to the point where you want the delete to",
            "end and drop another marker there.\n",
            "You will then be able to choose which tracks you want to",
            "delete from."));

            textDictionary.Add(ScreenId.Online, GetPopUp(true,
                "Textures/HelpScreens/OnlineHelpScreen",
                "Textures/HelpScreens/OnlineHelpScreen2",
                "Textures/HelpScreens/OnlineHelpScreen3" ));
        }

        public static void ResetOneTimePopups()
        {
            // Emptying the shown set lets every first-time pop-up appear again on its next
            // request.
            SettingsJ.Instance.ShownPopups.Clear();
            CalypsoHelper.Text.DisplayMessage("First time pop-ups reset.");
        }


        public static void DisplayFirstTimeOnly(ScreenId screenId)
        {
            // Ids are stored as ints, so the cast must match the one used when adding.
            if (SettingsJ.Instance.ShownPopups.Contains((int)screenId))
                return;

            Display(screenId);

            // The id is recorded only after the screen has been queued, and settings are saved
            // right away when autosave is on.
            SettingsJ.Instance.ShownPopups.Add((int)screenId);
            if (SettingsJ.Instance.autosave)
                SettingsJ.Instance.Save(true);
        }

        public static void Display(ScreenId screenId)
        {
            var screen = GetScreen(screenId);
            ScreenManager.AddScreenS(screen);
        }

        /// <summary>
        /// Unlike DisplayFirstTimeOnly, this marks the id as shown before building the screen and
        /// leaves displaying it to the caller. It returns null when the id was already shown.
        /// </summary>
        public static GameScreen GetScreenFirstTimeOnly(ScreenId screenId)
        {
            if (SettingsJ.Instance.ShownPopups.Contains((int)screenId))
                return null;

            SettingsJ.Instance.ShownPopups.Add((int)screenId);
            if (SettingsJ.Instance.autosave)
                SettingsJ.Instance.Save(true);

            return GetScreen(screenId);
        }
        public static GameScreen GetScreen(ScreenId screenId)
        {
            // Lazy setup, so the table is built on the first request from any public path.
            if (textDictionary == null)
                Initialize();

            PopUp popup;
            if (textDictionary.TryGetValue(screenId, out popup))
            {
                if (popup.isImages)
                {
                    // Each image path becomes one slide of the slideshow.
                    var screen = new SlideshowScreen(1, popup.text);
                    return screen;
                }
                else
                {
                    // Every line gets a trailing newline, so a line that already ends in "\n"
                    // leaves a blank line. For example, "A\n" and "B" become "A\n\nB\n", giving a
                    // paragraph break.
                    string text = string.Empty;
                    foreach (var t in popup.text)
                        text += t + "\n";
                    var screen = new NotificationBoxScreen(text);

                    return screen;
                }
            }
            // Every declared ScreenId is added in Initialize, so this is reached only for an int
            // cast to a value outside the enum.
            return null;
        }
    }
}
