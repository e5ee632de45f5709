using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CalypsoHelper
{
    // Typename attribute is required for instance serialization through
    // a base class pointer to work for some reason
    [XmlTypeAttribute(TypeName = "CalypsoEngine.GameConstants")]
    public class GameConstants
    {
        // Dev Notes: add '\n' at certain places to make it look correct in-game

        public const string UnavailableOptionText = "You must sign in to a profile and "
                                            + "\nrestart the title to save or load data.";
        public const string TrialModeSecondaryText = "Only available in the full version.";
        public const string TrialModePromptText = "Sign in to an Xbox LIVE profile to " +
                    "purchase the full version.";

        public const string SignInChangeDetected = "A profile sign-in change has been detected on " +
                        "\nthe lead controller.  " + "\nYou will now be returned to the title screen.";

        protected static GameConstants instance;

        public string TitleLocationSubfolder;
        public string GameTitleName = "*Your Game Name Here";

        public string SaveGameContainerName = "Calypso Engine Game";

        public string gameLogoFileName;
        public bool FullScreen;
        /// <summary>
        /// When screen is run in fullscreen mode, should
        /// the screen be letterboxed instead of stretched to
        /// 16:9?  Also applies to non-fullscreen mode requesting a 16:9 resolution
        /// </summary>
        public bool ScreenForceFourByThree = false;
        /// <summary>
        /// If forcing 4:3 mode, specify whether to actually center the screen data
        /// with black on either side, or to just display a 16:9 circumference using
        /// the normal display size
        /// </summary>
        public bool ScreenLetterbox = false;

        public float DisplayScale = 1.0f;

        // The resolution that Calypso Engine will display the game at.
        // Note that this resolution will be scaled up or down
        // by XNA if the native resolution of the display differs.
        public int ScreenWidth = 1260;
        public int ScreenHeight = 788;

        // Actual back buffer resolution to display at
        public int ActualScreenWidth = 1920;
        public int ActualScreenHeight = 1080;

        public float CameraHeight = 30000.0f;

        public int DebugTextX;
        /// <summary>
        /// Likewise set by Init to a quarter of ScreenHeight.
        /// </summary>
        public int DebugTextYPosition = -1;
        public int DebugTextYSpacing = 20;
        public Color DebugTextColor = Color.White;
        /// <summary>
        /// Static fields are not part of XML serialization of the instance, so they are not kept by
        /// Save or Load.
        /// </summary>
        public static bool displayDebugText;

        public int MessageBufferSize = 3;
        public int MessageDisplayTime = 2000;
        /// <summary>
        /// -1 is a placeholder that Init overwrites with 80% of ScreenHeight when the instance is
        /// created on first use.
        /// </summary>
        public int MessageY = -1;
        public int MessageX = 5;

        public int MenuTitleXPos = 400;
        public int MenuTitleYPos = 200;
        public int MenuX = 440;
        public int MenuY = 220;
        public int MenuOptionSpacing = 30;
        public string MenuFont = "menufont";

        /// <summary>
        /// The PlayerIndex of the lead controller.
        /// </summary>
        public static PlayerIndex leadController;

        public bool PurchaseDetected = false;
        public bool Booted = false;
        public bool ClearScreensOnEnterLobby;

        public string SellScreen;

        /// <summary>
        /// Is the player currently signed in
        /// </summary>
        public static bool IsSignedIn = true;

        /// <summary>
        /// Protected so that subclasses can be registered through SetInstance or Load.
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
                instance = new GameConstants();
                // Init fills in the placeholder positions from ScreenHeight. With
                // the default ScreenHeight of 788, MessageY becomes 630 and DebugTextYPosition
                // 197.
                instance.Init();
            }

            return instance;
        }

        public void Init()
        {
            // Set up some default values
            SetSuggestedMessageY();
            SetSuggestedDebugTextYPosition();
        }

        public void SetSuggestedMessageY()
        {
            // Writes to this object, which need not be the shared instance.
            MessageY = (int)(0.8 * ScreenHeight);
        }

        public void SetSuggestedDebugTextYPosition()
        {
            DebugTextYPosition = ScreenHeight / 4;
        }

        /// <summary>
        /// Load the instance from a file in the title location
        /// </summary>
        public static bool Load(string fileName, Type derivedType)
        {

            // derivedType lets a subclass be deserialized and still stored through the base class
            // reference.
            object obj = FileManager.LoadFromTitleLocation(fileName, derivedType);

            // Cast it against the instance
            if (obj != null)
            {
                // Replaces the singleton without calling Init, so MessageY and DebugTextYPosition
                // keep whatever values were loaded from the file.
                instance = (GameConstants)obj;
                return true;
            }

            return false;

        }

        // Save the current instance of the Game Constants object
        public static void Save(string fileName)
        {
            // Serializes whatever instance holds; if Instance() has never been called and nothing
            // was loaded, this passes null.
            FileManager.SaveToTitleLocation(fileName, instance);
        }

        public void ChangeToTitleSafe()
        {
            // Move the debug text and the messages inside the title-safe area
            // so that the user can still see everything
            // if the TV can't display the entire screen.

            // Use a margin of 5% of the screen width.
            int safeScreenWidth = (int)(0.05 * ScreenWidth);
            // With ScreenWidth 1260 the margin is (int)63.0 = 63 pixels; the vertical positions
            // stay as they are.
            DebugTextX = safeScreenWidth;
            MessageX = safeScreenWidth;
        }

        public float MenuSecondaryTextOffset
        {
            get
            {

                // The distance between the main text and its secondary text is 15% of the width
                return Functions.PercentOfWidth(.15);
            }
        }
    }
}
