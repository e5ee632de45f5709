using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// Pages through full-screen images: help pages, tutorials, credits and the sell screen.
    /// Right or A goes to the next page and closes the slideshow after the last one, left goes
    /// back a page, and B closes it.
    /// </summary>
    public class SlideshowScreen : GameScreen
    {
        protected ContentManager localContentManager;

        /// <summary>
        /// The texture assets of the pages, in order; subclasses may set it before LoadContent.
        /// </summary>
        protected string[] screenTexturesToLoad;

        protected List<Texture2D> screenTexturesList = new List<Texture2D>();

        protected int currentScreen;

        public SlideshowScreen()
            : this(0, new string[0])
        {
        }

        public SlideshowScreen(string[] screenTexturesToLoad)
            : this(0, screenTexturesToLoad)
        {
        }

        /// <summary>
        /// The slideshow takes transitionOnSeconds to fade in, as a pop-up shown over the
        /// screen that raised it.
        /// </summary>
        public SlideshowScreen(int transitionOnSeconds, string[] screenTexturesToLoad)
        {
            this.screenTexturesToLoad = screenTexturesToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(Math.Max(transitionOnSeconds, 0.5));
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            localContentManager = new ContentManager(ScreenManager.Game.Services, "Content");

            foreach (string texture in screenTexturesToLoad)
                screenTexturesList.Add(localContentManager.Load<Texture2D>(texture));

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            localContentManager.Unload();
            base.UnloadContent();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsNewButtonPressRight(ControllingPlayer, out playerIndex) ||
                input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (currentScreen >= screenTexturesList.Count - 1)
                    ExitScreen();
                else
                    currentScreen++;
            }
            else if (input.IsNewButtonPressLeft(ControllingPlayer, out playerIndex))
            {
                if (currentScreen > 0)
                    currentScreen--;
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            if (currentScreen >= 0 && currentScreen < screenTexturesList.Count)
            {
                spriteBatch.Begin();
                spriteBatch.DrawFullScreen(screenTexturesList[currentScreen]);
                spriteBatch.End();
            }

            base.Draw(gameTime);

            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
    }
}
