/*
 * Holds game-wide display, menu, message and save settings as one XML-serializable singleton.
 * Instance() lazily creates a default object and derives the message and debug-text rows from the
 * screen height. Load instead replaces the singleton with an object read from the title location,
 * possibly of a subclass, and SetInstance installs a given object directly. Static fields such as
 * the lead controller and sign-in flag are shared by every instance and are not written by
 * XmlSerializer, so they never come from the file.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace CalypsoHelper
{
    /// <summary>
    /// Fixes the XML type name, so files keep matching whatever namespace the class lives in.
    /// </summary>
    [XmlType("CalypsoEngine.GameConstants")]
    public class GameConstants
    {
        public const string WindowBackgroundImage = "Textures/roundCorners";
        public const string UnavailableOptionText = "You must sign in to a profile and \nrestart the title to save or load data.";
        public const string TrialModeSecondaryText = "Only available in\nthe full version.";
        public const string TrialModePromptText = "Sign in to an Xbox LIVE profile to purchase the full version.";
        public const string SignInChangeDetected = "A profile sign-in change has been detected on \nthe lead controller.  \nYou will now be returned to the title screen.";

        public string GameTitleName = "*Your Game Name Here";
        public string SaveGameContainerName = "Calypso Engine Game";
        public string TitleLocationSubfolder;
        public string gameLogoFileName;

        public float DisplayScale = 1.0f;

        public bool FullScreen = false;
        public bool ScreenForceFourByThree = false;
        public bool ScreenLetterbox = false;

        public int ScreenWidth = 1920;
        public int ScreenHeight = 1080;

        public int ActualScreenWidth = 1920;
        public int ActualScreenHeight = 1080;

        public int DebugTextX;
        /// <summary>
        /// -1 until Init derives it from ScreenHeight.
        /// </summary>
        public int DebugTextYPosition = -1;
        public int DebugTextYSpacing = 20;
        public static bool displayDebugText = false;
        public Color DebugTextColor = Color.White;

        public int MessageBufferSize = 3;
        public int MessageDisplayTime = 2000;
        public int MessageY = -1;
        public int MessageX = 5;

        public int MenuTitleXPos = 400;
        public int MenuTitleYPos = 200;
        public int MenuX = 440;
        public int MenuY = 220;
        public int MenuOptionSpacing = 30;
        public float CameraHeight = 30000;

        public string MenuFont = "menufont";

        public bool DisplayFileSize = true;

        public static PlayerIndex leadController = PlayerIndex.One;
        public static bool IsSignedIn = true;

        public bool PurchaseDetected;
        public bool Booted;

        public bool ClearScreensOnEnterLobby;
        public string SellScreen;

        public int MinStorageBytes;

        protected static GameConstants instance;

        /// <summary>
        /// Protected so outside code goes through Instance, Load, SetInstance or a subclass.
        /// </summary>
        protected GameConstants()
        {
        }

        public static void SetInstance(GameConstants instance)
        {
            GameConstants.instance = instance;
        }

        public static GameConstants Instance()
        {
            if (instance == null)
            {
                // Objects installed by Load or SetInstance skip this Init, so their derived
                // positions come from the file or their creator.
                instance = new GameConstants();
                instance.Init();
            }
            return instance;
        }


        public void Init()
        {
            SetSuggestedMessageY();
            SetSuggestedDebugTextYPosition();
        }

        public void SetSuggestedMessageY()
        {
            // Writes to this object, which need not be the shared instance. At 1080 height this
            // gives 864.
            MessageY = (int)(0.8 * ScreenHeight);
        }

        public void SetSuggestedDebugTextYPosition()
        {
            // At 1080 height this is 270.
            DebugTextYPosition = ScreenHeight / 4;
        }

        /// <summary>
        /// Load really should only be used for program constants that do not belong in the Content Folder somewhere,
        /// because this will only run really quickly once at the start before you're in a state machine of menus.
        /// It's otherwise horribly slow to run at "any" other time.
        /// </summary>
        public static bool Load(string fileName, Type derivedType)
        {
            // derivedType lets the file deserialize into a subclass; the result must still be a
            // GameConstants or the cast throws.
            object obj = FileManager.LoadFromTitleLocation(fileName, derivedType);
            if (obj != null)
            {
                instance = (GameConstants)obj;
                return true;
            }
            // On failure the previous instance stays in place.
            return false;
        }

        public static void Save(string fileName)
        {
            // Writes whatever instance holds, including any subclass fields.
            FileManager.SaveToTitleLocation(fileName, instance);
        }

        public void ChangeToTitleSafe()
        {
            // Five percent of the width, 96 at 1920, applied to both left margins.
            int multiplier = (int)(0.05 * ScreenWidth);
            DebugTextX = multiplier;
            MessageX = multiplier;
        }

        /// <summary>
        /// Get-only, so XmlSerializer skips it and it is recomputed from the current width on each
        /// read.
        /// </summary>
        public float MenuSecondaryTextOffset
        {
            get
            {
                return Functions.PercentOfWidth(0.15);
            }
        }
    }
}
