using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SaveLoad;
using Microsoft.Xna.Framework.Content;

namespace CalypsoEngine.GameStateManagement
{
    public abstract class GameplayScreen : GameScreen
    {

        #region Fields
        protected ContentManager content;
        private SpriteFont gameFont;

        protected GraphicsDevice graphicsDevice;

        /// <summary>
        /// CreateInstance needs a public parameterless constructor, and the result must be a
        /// GameScreen or the cast throws.
        /// </summary>
        protected abstract Type PauseMenuType {get;}

        protected CalypsoHelper.Timer timer;

        #endregion

        #region Initialization
        public GameplayScreen()
        {
            
            TransitionOnTime = TimeSpan.FromSeconds(1);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        protected virtual void ChildLoadContent(ScreenManager screenManager)
        {
        }

        /// <summary>
        /// Sealed; subclasses load their own assets in ChildLoadContent, which runs after the font,
        /// device and timer are ready.
        /// </summary>
        public sealed override void LoadContent()
        {
            ScreenManager.GameplayScreen = this;

            // An existing ContentManager is reused, so a reloaded screen keeps loading through it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("gamefont");

            graphicsDevice = ScreenManager.GraphicsDevice;

            timer = new CalypsoHelper.Timer();

            ChildLoadContent(ScreenManager);

            //avoid any delay during level startup
            ScreenManager.Game.ResetElapsedTime();

            // Reset last so loading time does not count toward the level time.
            timer.Reset(); // This is used to determine the length of a level completion time
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion

        #region Update and Draw

        protected virtual void ChildUpdate(GameTime gameTime)
        {
        }

        protected virtual void ChildForceUpdate(GameTime gameTime)
        {
        }

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public sealed override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            

            // Uses UpdateHalf so the game stays drawn, dimmed, beneath the pause menu instead of
            // being hidden.
            base.UpdateHalf(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                //start playing the level again if we just returned
                if (timer.Paused)
                    timer.UnPause();
                ChildUpdate(gameTime);
            }

            if (!IsExiting)
            {
                // Runs even while paused or covered, and stops once the screen begins exiting.
                ChildForceUpdate(gameTime);
            }
        }

        protected virtual void ChildOnPause()
        {
            // Unactive the timer - This stops the level competion test from counding against
            // the player after exiting the loading screen even though they have made
            // the next level a completed level
            timer.Pause();

            // A null controlling player lets any player operate the pause menu.
            ScreenManager.AddScreen((GameScreen)Activator.CreateInstance(PauseMenuType), null);
        }

        protected virtual void ChildHandleInput(InputState input)
        {
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public sealed override void HandleInput(InputState input)
        {
            
            if (input == null)
                throw new ArgumentNullException("input");

            GamePadState[] currentGamePadStates = input.CurrentGamePadStates;
            bool gamePadDisconnected = false;

            //This code, put here for the Xbox 360, handles the possibility that a player will remove
            //their wireless controller. If that occurs, we pause the game

            for (int i = 0; i < 4; i++)
            {
                // Only players flagged active are checked, and the loop stops at the first pad
                // found disconnected.
                if (InputState.IsActive[i])
                {

                    if (input.GamePadWasConnected[i])
                    {
                        gamePadDisconnected = !currentGamePadStates[i].IsConnected &&
                        input.GamePadWasConnected[i];
                        if (gamePadDisconnected)
                        {
                            // Set this to false so we don't get multiple game pad
                            //disconnected messages while the game is paused
                            input.GamePadWasConnected[i] = false;
                            break;
                        }
                    }
               }
            }

            // pause if the player pressed the pause button, or if we detected a disconnected gamepad
            if (input.IsPauseGame(null) || gamePadDisconnected)
            {
                ChildOnPause();
            }
            else
            {
                ChildHandleInput(input);
            }

            base.HandleInput(input);
        }

        protected virtual void ChildDraw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the screen during play.
        /// </summary>
        /// <param name="gameTime"></param>
        public sealed override void Draw(GameTime gameTime)
        {
            ChildDraw(gameTime);

            // The dimmer fade and the transition fade are applied one after the other, so both can
            // darken the same frame; a dimmer at 0.67 fades by about 170.
            if (DimmerPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - DimmerAlpha);
            }

            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }
        #endregion
    }
}
