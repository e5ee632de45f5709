/*
 * Holds the game-specific settings and fixed strings, extending the helper library's constants
 * class and sharing its single static instance. Instance creates and initialises that object on
 * first use. Load goes through the base loader and, when that fails, replaces the instance with
 * defaults and applies SetJamStudioParameters. SetJamStudioParameters writes titles, fonts,
 * storage size and message placement into the current instance, using RecalculateMessageX for the
 * horizontal message position.
 */
using CalypsoHelper;
using JamStudio.Recording;
using Microsoft.Xna.Framework;
using System;
using System.Xml.Serialization;

namespace JamStudio
{
    /// <summary>
    /// Fixes the XML type name used when these settings are serialized.
    /// </summary>
    [XmlTypeAttribute(TypeName = "JamStudio.GameConstants")]
    public class GameConstants : CalypsoHelper.GameConstants
    {
        public Type SaveType = typeof(SongSaveMic);
        public const string tellAFriendText = "Hey, check out Recording Studio on Xbox LIVE indie games!  We can make recordings with a headset, microphone, or Kinect and share them with each other online!";
        public const string trialAlmostUpText = "Your trial is almost up.\nThis would be a good time to save your recording!";
        public const string saveNameLC = "recording";
        public const string saveNameUC = "Recording";
        public const string dlcName = "Downloaded Recording";
        public const string sampleName = "Sample Recording";
        public const string loadText = "Load Recording";
        public const string loadDLCText = "Load Downloaded Recording";
        public const string loadSampleText = "Load Sample Recording";
        public bool AvatarViewerMode = false;
        public bool PropViewerMode = false;
        public bool microphoneAccessed = false;

        public double HammerOnActionWindow = 500;

        /// <summary>
        /// Includes the four online help screens, which OnlineHelpScreensListLong also lists on
        /// their own.
        /// </summary>
        public string[] HelpScreensList = new string[] { "Textures/HelpScreens/helpRecord", "Textures/HelpScreens/helpTips0",
            "Textures/HelpScreens/helpTips1", "Textures/HelpScreens/helpTips2",
            "Textures/HelpScreens/OnlineHelpScreen", "Textures/HelpScreens/OnlineHelpScreen2",
            "Textures/HelpScreens/OnlineHelpScreen3", "Textures/HelpScreens/OnlineHelpScreen4" };

        public string[] OnlineHelpScreensListLong = new string[] {
            "Textures/HelpScreens/OnlineHelpScreen", "Textures/HelpScreens/OnlineHelpScreen2",
            "Textures/HelpScreens/OnlineHelpScreen3", "Textures/HelpScreens/OnlineHelpScreen4" };

        public string[] TutorialScreensList = new string[] { "Textures/Tutorial/tutorial1", "Textures/Tutorial/tutorial2",
            "Textures/Tutorial/tutorial3", "Textures/Tutorial/tutorial4", "Textures/Tutorial/tutorial5",
            "Textures/Tutorial/tutorial6" };

        public string[] CreditsScreensList = new string[] { "Textures/HelpScreens/credits", "Textures/HelpScreens/credits2", "Textures/HelpScreens/credits3" };
        public string[] ReleaseNotesScreensList = new string[] { "Textures/HelpScreens/releaseNotes" };
        public const string loadConfirmationMainMenu = "Do you want to load this recording?";
        public const string loadConfirmationInGame = "Are you sure you want to load this recording?  \nAny unsaved recording will be lost.";
        public bool kinectMode = false;
        public const int MaxTracks = 250; 

        /// <summary>
        /// Hides the base Instance so callers get this subclass. The cast assumes the shared
        /// instance was created as this type, as both this method and the Load fallback do.
        /// </summary>
        public static new GameConstants Instance()
        {
            if (GameConstants.instance == null)
            {
                GameConstants.instance = new GameConstants();
                GameConstants.instance.Init();
            }
            return (GameConstants)GameConstants.instance;
        }

        public static new bool Load(string fileName)
        {
            // Passes this type to the base loader; a true result returns at once without applying
            // the parameters below.
            bool returnVal = Load(fileName, typeof(GameConstants));

            if (returnVal)
                return true;

            // Replaces any existing instance with fresh defaults, then overlays the game
            // parameters.
            GameConstants.instance = new GameConstants();
            SetJamStudioParameters();

            Text.DisplayMessage("ERROR: " + fileName + " not found.  Using default settings.");
            return false;
        }
        static public void RecalculateMessageX()
        {
            int notesWidth = 50;
            // Example: an ActualScreenWidth of 1280 gives a messageWidth of 921. Integer division
            // halves that to 460, so with CenterX at 640 the result is 640 - 460 - 25 = 155, plus
            // five percent of the width.
            int messageWidth = (int)(Instance().ActualScreenWidth * 0.72);
            instance.MessageX = (int)(Functions.CenterX - messageWidth / 2 - 0.5 * notesWidth) + Functions.PercentOfWidth(0.05);

        }
        static public void SetJamStudioParameters()
        {
            // Assumes instance is already set, as it is in the Load fallback; otherwise this first
            // write fails.
            instance.GameTitleName = "Recording Studio";
            instance.SaveGameContainerName = "Recording Studio";
            instance.TitleLocationSubfolder = "Content\\SampleSongs\\";
            instance.gameLogoFileName = "Textures/recordingStudioLogo";
            instance.MenuFont = "Peric24";
            instance.DebugTextYPosition = 100;
            instance.MessageBufferSize = 5;
            instance.DebugTextColor = new Color(196, 196, 196, 196);
            // Runs after the fields above are set, and reads ActualScreenWidth from the same
            // instance.
            RecalculateMessageX();
            instance.MessageY = 690;

            instance.ClearScreensOnEnterLobby = true;
            instance.SellScreen = "Textures/HelpScreens/sellScreen";
            instance.MinStorageBytes = 20000000;
        }
    }
}
