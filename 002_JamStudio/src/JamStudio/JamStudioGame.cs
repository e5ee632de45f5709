/*
 * Builds and starts the game. The constructor sets the content root and creates the graphics
 * manager before adding the Calypso engine component. It then loads game constants, settings and
 * the drum database, and sets up graphics and audio. It also configures the boot screen and tells
 * the screen manager which screen types to use for the main menu, gameplay, debug menu and online
 * lobby. Initialize creates the players only if the drum database loaded, then always runs the
 * base initialization.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

//For dynamic resolution


// for disabling incomplete methods
#endregion

namespace JamStudio
{
    /// <summary>
    /// JamStudio!
    /// A simple music recording studio
    /// </summary>
    public class JamStudioGame : Microsoft.Xna.Framework.Game
    {
        public static GraphicsDeviceManager graphics;

        /// <summary>
        /// The number of screens the edit menu closes when it was opened straight from gameplay:
        /// itself alone, so that the gameplay screen stays.
        /// </summary>
        public const int DOUBLETS = 1;

        /// <summary>
        /// Starts true and is overwritten in the constructor by the drum database load result.
        /// Initialize reads it to decide whether to create players.
        /// </summary>
        bool dataFilesVerified = true;

        public JamStudioGame()
        {
            Content.RootDirectory = "Content";
            graphics = new GraphicsDeviceManager(this);
             
            CalypsoEngine.Calypso c = new CalypsoEngine.Calypso(this);
            
            

            this.Components.Add(c);

            NetworkStateManagement.NetworkSessionComponent.AllowInvites(c.screenManager);

            GameConstants.Load("gameconstants.xml");
            GameConstants.Instance().ChangeToTitleSafe();
            GameConstants.SetJamStudioParameters();

            Type s = ((SettingsJ)SettingsJ.Instance).GetType();
            // When this returns false, Initialize skips player creation.
            dataFilesVerified = DrumDatabase.Instance.Load();
            CalypsoEngineGraphics.DrawManager.InitGraphics(graphics, false);

            GameConstants.RecalculateMessageX();
            
            Audio.Initialize();
            CalypsoEngine.GameStateManagement.BackgroundScreen.BackgroundImage = "Textures/MainMenuBackground";

            CalypsoEngine.GameStateManagement.BackgroundScreen.orientation =
                CalypsoEngine.GameStateManagement.BackgroundScreen.Orientation.Stretch;

            // The "press start" offset is 18% of the screen height. It is computed after the
            // graphics are initialized.
            CalypsoEngine.GameStateManagement.BootScreen.PressStartYOffset = CalypsoHelper.Functions.PercentOfHeight(.18);

            // Activate the first screens.
            c.SetFirstScreen(new CalypsoEngine.GameStateManagement.BootScreen(
                GameConstants.Instance().gameLogoFileName));

            CalypsoEngine.GameStateManagement.ScreenManager.MainMenuType = typeof(JamStudio.Screen.MainMenuScreenJ);

            c.GameplayScreenType =
                typeof(JamStudio.Screen.JamStudioGameplayScreen);

            CalypsoEngine.GameStateManagement.ScreenManager.DebugMenuType =
                typeof(JamStudio.Screen.DebugMenuScreenJ);

            CalypsoEngine.GameStateManagement.ScreenManager.LobbyScreenType =
                typeof(JamStudioOnlineScreen.OnlineMusicRoom);
        }

        void OnCorruptAccept(object sender, CalypsoEngine.GameStateManagement.PlayerIndexEventArgs e)
        {
            this.Exit();
        }

        /// <summary>
        /// Set initial states
        /// </summary>
        protected override void Initialize()
        {
            if (dataFilesVerified)
            {
                CalypsoEngine.PlayerManager.Reset();
                // Adds four players, one per PlayerIndex from One to Four. Each starts on drums
                // and reads gamepad i, so player Two uses gamepad 1.
                for (int i = 0; i < 4; i++)
                {
                    Player p = new Player();
                    p.playerIndex = (Microsoft.Xna.Framework.PlayerIndex)i;
                    p.SetToDrums();
                    p.inputSource.SetSource(CalypsoEngine.InputSource.InputSourceType.GamePad, i);
                    CalypsoEngine.PlayerManager.AddPlayer(p);
                }
            }
            // Runs whether or not any players were added.
            base.Initialize();
        }
    }
}
