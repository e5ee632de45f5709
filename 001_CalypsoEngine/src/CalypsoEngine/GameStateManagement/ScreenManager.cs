using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CalypsoEngine.GameStateManagement
{
	/// <summary>
	/// The screen manager is a component which manages one or more GameScreen
	/// instances. It maintains a stack of screens, calls their Update and Draw
	/// methods at the appropriate times, and automatically routes input to the
	/// topmost active screen.
	/// </summary>
	public class ScreenManager : DrawableGameComponent
	{
        private List<GameScreen> screens = new List<GameScreen>();
        private List<GameScreen> screensToUpdate = new List<GameScreen>();
        public List<GameScreen> ScreensList { get { return screens; } }
        private InputState input = new InputState();

        /// <summary>
        /// Static so that code without a manager instance can reach it.
        /// </summary>
        public static GameScreen GameplayScreen = null;

        /// <summary>
        /// The static requests below are single slots. A second call before the next Update
        /// replaces the first, and only the last request is shown.
        /// </summary>
        private static string pendingNotificationBoxScreenText = null;
        private static GameScreen pendingScreen = null;

        private static SpriteBatch spriteBatch;
        private static SpriteFont font;
        private Texture2D blankTexture;

        private bool isInitialized = false;
        private bool traceEnabled = false;

        /// <summary>
        /// These type slots are static and replaceable, so the game can substitute its own screen
        /// classes before screens are created.
        /// </summary>
        private static System.Type mainMenuType = typeof(MainMenuScreen);
        private static System.Type gameplayScreenType = typeof(GameplayScreen);
        private static System.Type pauseMenuType = typeof(PauseMenuScreen);
        private static System.Type debugMenuType = typeof(DebugMenuScreen);
        private static System.Type lobbyScreenType;

        public static System.Type MainMenuType { get { return mainMenuType; } set { mainMenuType = value; } }

        public static System.Type GameplayScreenType { get { return gameplayScreenType; } set { gameplayScreenType = value; } }

        public static System.Type DebugMenuType { get { return debugMenuType; } set { debugMenuType = value; } }

        public static System.Type LobbyScreenType { get { return lobbyScreenType; } set { lobbyScreenType = value; } }

        public static SpriteBatch SpriteBatch { get { return spriteBatch; } }
        public static SpriteFont Font { get { return font; } }

        public static bool cheatMode = false;
        private static int cheatCodeCount = 0;

        private static GameTime gameTime;

        public static GameTime GameTime { get { return gameTime; } }

        public bool TraceEnabled { get { return traceEnabled; } set { traceEnabled = value; } }

        public ScreenManager(Game game)
            : base(game)
        {
            
        }

		public override void Initialize()
        {
            base.Initialize();
            
            isInitialized = true;
        }

				protected override void LoadContent()
		{
        ContentManager content = Game.Content;

        spriteBatch = new SpriteBatch(GraphicsDevice);
        font = content.Load<SpriteFont>(CalypsoHelper.GameConstants.Instance().MenuFont);
        blankTexture = content.Load<Texture2D>("blank");


        // Tell each of the screens to load their content.
        foreach (GameScreen screen in screens)
        {
          screen.LoadContent();
        }
        SaveLoad.Fonts.LoadContent(content);
    }


    protected override void UnloadContent()
		{
    // Tell each of the screens to unload their content.
    foreach (GameScreen screen in screens)
    {
      screen.UnloadContent();
    }

      SaveLoad.Fonts.UnloadContent();
	}


        /// <summary>
        /// A new press of the expected key advances the count. Any other newly pressed key resets
        /// it, and the reset runs after the advance, so pressing both in the same frame still
        /// resets. Only keyboard state 0 is read.
        /// </summary>
        private void CheckCheatCodeKey( Microsoft.Xna.Framework.Input.Keys key, InputState input)
        {
            if (input.IsNewKeyPress(key))
                ++cheatCodeCount;

            Keys[] keys = input.CurrentKeyboardStates[0].GetPressedKeys();
            foreach (Keys k in keys)
            {
                if (k != key && input.IsNewKeyPress(k))
                    cheatCodeCount = 0;
            }
        }

        /// <summary>
        /// Expects C, A, L, Y, P, S, O in order. Returns true only on the frame the seventh key
        /// completes the sequence, and resets the count so the next toggle needs the full sequence
        /// again.
        /// </summary>
        private bool CheckCheatCode(InputState input)
        {
            if (cheatCodeCount == 0)
            {
                CheckCheatCodeKey(Microsoft.Xna.Framework.Input.Keys.C, input);
            }
            else if (cheatCodeCount == 1)
            {
                CheckCheatCodeKey(Microsoft.Xna.Framework.Input.Keys.A, input);
            }
            else if (cheatCodeCount == 2)
            {
                CheckCheatCodeKey(Microsoft.Xna.Framework.Input.Keys.L, input);
            }
            else if (cheatCodeCount == 3)
            {
                CheckCheatCodeKey(Microsoft.Xna.Framework.Input.Keys.Y, input);
            }
            else if (cheatCodeCount == 4)
            {
                CheckCheatCodeKey(Microsoft.Xna.Framework.Input.Keys.P, input);
            }
            else if (cheatCodeCount == 5)
            {
                CheckCheatCodeKey(Microsoft.Xna.Framework.Input.Keys.S, input);
            }
            else if (cheatCodeCount == 6)
            {
                CheckCheatCodeKey(Microsoft.Xna.Framework.Input.Keys.O, input);
                if (cheatCodeCount == 7)
                {
                    cheatCodeCount = 0;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Stored first so that screens updated below, and AnimatedTexture, read this frame's
            // time.
            ScreenManager.gameTime = gameTime;

            // Requests made through the static AddNotificationBoxS and AddScreenS are applied
            // here, at the start of an update. The pending screen gets no controlling player.
            if (pendingNotificationBoxScreenText != null)
            {
                AddNotificationBox(pendingNotificationBoxScreenText);
                pendingNotificationBoxScreenText = null;
            }

            if (pendingScreen != null)
            {
              AddScreen(pendingScreen, null);
              pendingScreen = null;
            }

            input.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // When the game window is inactive, no screen gets input this frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Walks from the top of the stack down, so the topmost screen gets the first
                // chance at input.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active ||
                    screen.ScreenState == ScreenState.TransitionOff)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        // A screen that is transitioning off still takes focus but receives no
                        // input, so screens below it don't react either.
                        if (screen.ScreenState != ScreenState.TransitionOff)
                        {
                            screen.HandleInput(input);
                        }

                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Checked after the screens have handled input, every frame, whichever screen has
            // focus.
            if (CheckCheatCode(input))
            {
                cheatMode = !cheatMode;
                if (cheatMode)
                {
                    CalypsoHelper.GameConstants.displayDebugText = true;
                    CalypsoHelper.Text.AddDebugText("SignedInGamers: ", CalypsoHelper.Functions.SignedInGamerList);
                    CalypsoHelper.Text.AddDebugText("Last Sign out: ", CalypsoHelper.Functions.LastSignOut);
                    CalypsoHelper.Text.AddDebugText("Last Sign in: ", CalypsoHelper.Functions.LastSignIn);
                    CalypsoHelper.Text.DisplayMessage("Cheat Mode enabled");
                }
                else
                {
                    CalypsoHelper.GameConstants.displayDebugText = false;
                    CalypsoHelper.Text.DisplayMessage("Cheat Mode disabled");
                }
            }

            if (cheatMode)
            {
                // F and D only act while cheat mode is on.
                if (input.IsNewKeyPress(Keys.F))
                {
                    ControllerSelectScreen.DrawFakeDrums = !ControllerSelectScreen.DrawFakeDrums;

                    if (ControllerSelectScreen.DrawFakeDrums)
                    {
                        CalypsoHelper.Text.DisplayMessage("Fake Drums ON");
                    }
                    else
                    {
                        CalypsoHelper.Text.DisplayMessage("Fake Drums OFF");
                    }
                }

                if (input.IsNewKeyPress(Keys.D))
                {
                    CalypsoHelper.Functions.ToggleDebugText();
                }
            }
            

            if (traceEnabled)
                TraceScreens();
        }

		private void TraceScreens()
        {
        List<string> screenNames = new List<string>();

        foreach (GameScreen screen in screens)
        {
        screenNames.Add(screen.GetType().Name);
        }
    }



    /// <summary>
    /// Tells each screen to draw itself.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
        // Draws bottom to top, so later screens overlay earlier ones.
        foreach (GameScreen screen in screens)
        {
          if (screen.ScreenState == ScreenState.Hidden)
            continue;

          screen.Draw(gameTime);
        }
      }

      public void AddScreen(Type screenType, PlayerIndex? controllingPlayer)
      {
        // The type needs a public parameterless constructor.
        AddScreen((GameScreen) System.Activator.CreateInstance(screenType), controllingPlayer);
      }

      public void AddScreen(Type screenType, PlayerIndex? controllingPlayer, params object[] args)
      {
          AddScreen((GameScreen)CalypsoHelper.Functions.CreateInstance(screenType, args), controllingPlayer);
      }

      /// <summary>
      /// Adds a new screen that any player may control.
      /// </summary>
      public void AddScreen(GameScreen screen)
      {
        AddScreen(screen, null);
      }

      /// <summary>
      /// Adds a new screen to the screen manager.
      /// </summary>
      public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
      {
        screen.ControllingPlayer = controllingPlayer;
        screen.ScreenManager = this;
        screen.IsExiting = false;

        // If we have a graphics device, tell the screen to load content.
        if (isInitialized)
        {
          screen.LoadContent();
        }

        screens.Add(screen);
      }


        public void AddMessageBox(string message, EventHandler<PlayerIndexEventArgs> action)
        {
            AddMessageBox(message, action, null);
        }


        public void AddMessageBox(string message, EventHandler<PlayerIndexEventArgs> action, PlayerIndex? controllingPlayer)
        {
            AddMessageBox(message, 0.2, action, controllingPlayer);
        }


        public void AddMessageBox(string message, double delay, EventHandler<PlayerIndexEventArgs> action, PlayerIndex? controllingPlayer)
        {
            MessageBoxScreen messageBox = new MessageBoxScreen(message, true, delay);
            messageBox.Accepted += action;
            AddScreen(messageBox, controllingPlayer);
        }


        public void AddNotificationBox(string message)
        {
            AddNotificationBox(message, 0.2);
        }


        public void AddNotificationBox(string message, double delay)
        {
            NotificationBoxScreen notificationBox = new NotificationBoxScreen(message, true, delay);
            AddScreen(notificationBox, null);
        }

        public static void AddNotificationBoxS(string message)
        {
          pendingNotificationBoxScreenText = message;
        }

        public static void AddScreenS(GameScreen gameScreen)
        {
          pendingScreen = gameScreen;
        }

        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
            	screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also dropped from this frame's update list, so a screen removed during Update isn't
            // updated later in the same frame.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Removes the screen and every screen above it. Each removal shifts the next one down into
        /// idx: with 5 screens and idx 2, indices 2, 3 and 4 go. Nothing happens if the screen
        /// isn't listed.
        /// </summary>
        public void RemoveScreenAndChildren(GameScreen screen)
        {
            int idx = screens.IndexOf(screen);
            if(idx >= 0)
            {
                for(int i = screens.Count - 1; i >= idx ; --i)
                {
                    RemoveScreen(screens[idx]);
                }
            }
        }

        public void RemoveChildren(GameScreen screen)
        {
            // An unlisted screen gives IndexOf -1, so idx is 0 and nothing is removed. The screen
            // itself is kept.
            int idx = screens.IndexOf(screen) + 1;
            if (idx > 0)
            {
                for (int i = screens.Count - 1; i >= idx; --i)
                {
                    RemoveScreen(screens[idx]);
                }
            }
        }

        public void RemoveScreenAndParent(GameScreen screen)
        {
            int idx = screens.IndexOf(screen);
            // Needs a screen below this one. The bottom screen or an unlisted screen removes
            // nothing.
            if (idx > 0)
            {
                RemoveScreen(screen);
                // After the first removal, idx - 1 still points at the screen that was directly
                // below it.
                RemoveScreen(screens[idx - 1]);
            }
        }


        /// <summary>
        /// Removes from the top. numScreensToRemove must not exceed the number of screens, or the
        /// index goes to -1 and throws.
        /// </summary>
        public void RemoveScreens(int numScreensToRemove)
        {
            for (int i = 0; i < numScreensToRemove; ++i)
            {
                RemoveScreen(screens[screens.Count - 1]);
            }
        }


        /// <summary>
        /// Removes the screen and then walks downward, stopping at the bottom. For [A, B, C, D]
        /// with C and 2, C then B are removed. Nothing happens if the screen isn't listed.
        /// </summary>
        public void RemoveScreens(GameScreen screen, int numScreensToRemove)
        {
            int index = screens.IndexOf(screen);
            for (int i = 0; i < numScreensToRemove && index >= 0; --index, ++i)
            {
                RemoveScreen(screens[index]);
            }
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }


        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (int)(byte)alpha));

            spriteBatch.End();
        }


        /// <summary>
        /// Adds the background screen followed by the given first screen.
        /// </summary>
        public void AddFirstScreen(GameScreen firstScreen)
        {
            // The background goes in first so it stays at the bottom of the stack.
            this.AddScreen(new BackgroundScreen(), null);
            this.AddScreen(firstScreen, null);
        }
	}
}
