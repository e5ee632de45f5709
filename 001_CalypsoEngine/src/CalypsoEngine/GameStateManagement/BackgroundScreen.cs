using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// Draws the menu background image under all the other screens. It sits at the bottom of the
    /// stack and is never covered, so it stays drawn whatever lies on top of it.
    /// </summary>
    public class BackgroundScreen : GameScreen
    {
        /// <summary>
        /// Center draws the image at the screen's width, keeping its proportions; Stretch fills
        /// the whole screen.
        /// </summary>
        public enum Orientation { Center, Stretch }

        /// <summary>
        /// The texture asset every background screen draws; the game sets it before the first
        /// screen is added.
        /// </summary>
        public static string BackgroundImage;

        public static Orientation orientation = Orientation.Center;

        ContentManager content;
        Texture2D backgroundTexture;

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The texture goes into a content manager of its own, so it is unloaded with the screen.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            if (BackgroundImage != null)
                backgroundTexture = content.Load<Texture2D>(BackgroundImage);
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Passes false for coveredByOtherScreen, so that the screen never goes hidden when a
        /// menu comes on top of it.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            if (backgroundTexture == null)
                return;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

            spriteBatch.Begin();
            if (orientation == Orientation.Stretch)
            {
                Rectangle fullscreen = new Rectangle(0, 0, GameConstants.Instance().ActualScreenWidth,
                                                     GameConstants.Instance().ActualScreenHeight);
                DrawFunctions.Draw(spriteBatch, backgroundTexture, fullscreen, color);
            }
            else
            {
                spriteBatch.DrawFullScreen(backgroundTexture);
            }
            spriteBatch.End();
        }
    }
}
