using System;
using SolmevoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;

namespace GameStateManagement
{
    /// <summary>
    /// Base for gameplay screens. Update, Draw, HandleInput and LoadContent are sealed, so
    /// subclasses work through the Child* hooks and must supply PauseMenuType.
    /// </summary>
    public abstract class GameplayScreen : GameScreen
    {
        #region Fields

        protected ContentManager content;
        SpriteFont gameFont;

        protected GraphicsDevice graphicsDevice;

        protected Timer timer;

        /// <summary>
        /// Instantiated on every pause through Activator. It needs a public parameterless
        /// constructor and must derive from GameScreen.
        /// </summary>
        protected abstract Type PauseMenuType { get; }

        #endregion

        #region Initialization

        public GameplayScreen()
        {
            // Gameplay fades in over 1 s and out over 0.5 s.
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        protected virtual void ChildLoadContent(ScreenManager screenManager) { }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public sealed override void LoadContent()
        {
            // A screen-owned ContentManager lets UnloadContent free only this screen's assets, not
            // the shared Game.Content. It is created once, so a reload reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("gamefont");
            graphicsDevice = ScreenManager.GraphicsDevice;

            // A new timer on every load. It is reset after the subclass load so loading time is
            // not counted.
            timer = new Timer();

            ChildLoadContent(ScreenManager);

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
            timer.Reset();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // Assumes LoadContent has run; content is null before that.
            content.Unload();
        }


        #endregion

        #region Update

        protected virtual void ChildUpdate(GameTime gameTime) { }
        protected virtual void ChildForceUpdate(GameTime gameTime) { }

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public sealed override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // After the base update, ChildUpdate runs only while active. ChildForceUpdate also
            // runs while covered, e.g. under the pause menu, and stops once exiting begins.
            base.UpdateHalf(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If we are active and not covered by some other screen
            if (IsActive)
            {
                // resume the timer if it was paused
                if (timer.Paused)
                {
                    // Resumes the timer paused by ChildOnPause once the pause menu has closed.
                    timer.UnPause();
                }
                ChildUpdate(gameTime);
            }
            // if we are not exiting
            if (!IsExiting)
            {
                // update the fixed function anyway
                ChildForceUpdate(gameTime);
            }
        }

        #endregion

        #region Handle Input

        protected virtual void ChildOnPause()
        {
            // The timer stops before the pause menu opens. The menu gets a null controlling
            // player, so any pad can use it.
            timer.Pause();
            // Otherwise pause the game and activate the pause menu.
            ScreenManager.AddScreen((GameScreen)Activator.CreateInstance(PauseMenuType), null);
        }

        protected virtual void ChildHandleInput(InputState input) { }

        public sealed override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            GamePadState[] currentGamePadStates = input.CurrentGamePadStates;

            // Look for any controller that was disconnected
            bool wasDisconnected = false;

            // Checks pads 0-3, only those flagged in InputState.IsActive. Clearing
            // GamePadWasConnected stops a pad that stays unplugged from reopening the pause menu
            // every frame. The loop stops at the first disconnection found.
            for (int i = 0; i < 4; i++)
            {
                // Only do something for connected GamePads (not keyboard)
                if (InputState.IsActive[i])
                {
                    if (!currentGamePadStates[i].IsConnected &&
                        input.GamePadWasConnected[(int)i])
                    {
                        wasDisconnected = true;
                        input.GamePadWasConnected[i] = false;
                        break;
                    }
                }
            }

            // null lets any player pause. On the frame the game pauses, ChildHandleInput is
            // skipped.
            if (input.IsPauseGame(null) || wasDisconnected)
            {
                ChildOnPause();
            }
            else
            {
                ChildHandleInput(input);
            }
            // Base input handling runs whether or not the game paused.
            base.HandleInput(input);
        }

        #endregion

        #region Draw

        protected virtual  void ChildDraw(GameTime gameTime) { }

        public sealed override void Draw(GameTime gameTime)
        {
            // The subclass draws first; the dimmer and transition fades are then laid over it. 255
            // - alpha means fully visible gives 0 (no fade) and alpha 0 gives solid black.
            ChildDraw(gameTime);
            if (DimmerPosition > 0)
            ScreenManager.FadeBackBufferToBlack(255 - DimmerAlpha);

            if (TransitionPosition > 0)
            {
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }


        #endregion
    }
}
