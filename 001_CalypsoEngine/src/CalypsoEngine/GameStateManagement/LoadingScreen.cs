using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game, and the loading screen is a good way to
    /// achieve that.
    /// </summary>
    public class LoadingScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Set only from the Load overloads and never changed afterwards; it decides whether the
        /// loading message is drawn at all.
        /// </summary>
        private bool loadingIsSlow;
        /// <summary>
        /// Set in Draw, not Update, so that at least one frame has been drawn without the old
        /// screens before the load runs.
        /// </summary>
        private bool otherScreensAreGone;

        /// <summary>
        /// Entries may be null; Update skips null entries instead of adding them.
        /// </summary>
        private GameScreen[] screensToLoad;

        #endregion

        #region Initialization

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            // Only the transition-on time is set here, so the loading message fades in over half a
            // second.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Load

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, PlayerIndex? controllingPlayer,
            Type screenTypeToLoad, params object[] args)
        {
            // Loading is treated as fast unless the caller says otherwise, so no "Loading..."
            // message is drawn.
            Load(screenManager, false, controllingPlayer, screenTypeToLoad, args);
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer,
            Type screenTypeToLoad, params object[] args)
        {
            // Create the screen to load.
            GameScreen loadingScreen = (GameScreen)
                Functions.CreateInstance(screenTypeToLoad, args);

            // The single screen is built with the caller's arguments before any current screen is
            // told to exit.
            Load(screenManager, loadingIsSlow, controllingPlayer, new GameScreen[] { loadingScreen });
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, PlayerIndex? controllingPlayer,
            params Type[] screenTypesToLoad)
        {
            Load(screenManager, false, controllingPlayer, screenTypesToLoad);
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer,
            params Type[] screenTypesToLoad)
        {
            // Create the screens to load.
            GameScreen[] loadingScreens = new GameScreen[screenTypesToLoad.Length];
            // Each type needs a public parameterless constructor, because Activator.CreateInstance
            // is called with no arguments.
            for (int i = 0; i < loadingScreens.Length; i++)
            {
                // A type that does not derive from GameScreen fails at this cast, and it fails
                // before any current screen is exited.
                GameScreen loadingScreen = (GameScreen)
                    Activator.CreateInstance(screenTypesToLoad[i]);

                loadingScreens[i] = loadingScreen;
            }

            Load(screenManager, loadingIsSlow, controllingPlayer, loadingScreens);
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer,
            params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            // The loading screen is added after every existing screen has been asked to exit, so
            // it is the only screen left once their transitions finish.
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Run the base update first so the transition state is current before the load check.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // Remove this screen before adding the loaded screens, so the count of one screen
                // that Draw checks cannot be reached again by this instance.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        // Every loaded screen gets the same controlling player that activated the
                        // loading screen.
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell the game's
                // timing mechanism that we have just finished a very long frame, and that
                // it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if (ScreenManager.GetScreens().Length == 1)
                otherScreensAreGone = true;

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (otherScreensAreGone)
                ScreenManager.GraphicsDevice.Clear(Color.Black);

            // The text uses TransitionAlpha, so it fades in along with the screen's own
            // transition.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

                String message = "Loading...";
                Vector2 textSize = font.MeasureString(message);
                // Centre the text on the viewport. With a 1280x720 viewport and text measuring
                // 200x40, it is drawn at (540, 340).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                Color textColor = new Color(255, 255, 255, (int)TransitionAlpha);

                spriteBatch.Begin();
                spriteBatch.DrawString(font, message, textPosition, textColor);
                spriteBatch.End();
            }
        }
        #endregion
    }
}
