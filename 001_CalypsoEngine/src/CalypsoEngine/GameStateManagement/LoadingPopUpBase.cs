/*
 * Centres the message in a grey box over the screens below, which it darkens, and fades in over a
 * tenth of a second. The finished IAsyncResult passed to OnLoadComplete reaches every
 * OperationCompleted handler before the pop-up exits.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;
using NetworkStateManagement;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// A pop-up that shows a message while an operation runs. A subclass calls OnLoadComplete when
    /// the operation has finished: OperationCompleted is raised and the pop-up closes.
    /// </summary>
    public abstract class LoadingPopUpBase : GameScreen
    {
        /// <summary>
        /// Subclasses may replace the text, and the box is sized to it again on every draw.
        /// </summary>
        protected string message = "Loading...";

        Texture2D backgroundTexture;

        public event EventHandler<OperationCompletedEventArgs> OperationCompleted;

        protected LoadingPopUpBase()
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.1);
        }

        public override void LoadContent()
        {
            backgroundTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/roundCorners");
        }

        protected void OnLoadComplete(IAsyncResult asyncResult)
        {
            // With no handler attached, the result is dropped and the pop-up simply exits.
            if (OperationCompleted != null)
                OperationCompleted(this, new OperationCompletedEventArgs(asyncResult));

            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Fades the screens below towards black by two thirds of the transition alpha, so a
            // fully shown pop-up at 255 darkens them by 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Vector2 gameSize = new Vector2(GameConstants.Instance().ActualScreenWidth, GameConstants.Instance().ActualScreenHeight);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (gameSize - textSize) / 2;
            // For a 200 by 40 message on a 1280 by 720 screen, the text starts at (540, 340) and
            // the box is (508, 324, 264, 72), with 32 pixels of margin at the sides and 16 above
            // and below.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32, (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64, (int)textSize.Y + 32);

            spriteBatch.Begin();
            DrawFunctions.Draw(spriteBatch, backgroundTexture, backgroundRectangle, Functions.Color(Color.Gray, TransitionAlpha));
            DrawFunctions.DrawString(spriteBatch, font, message, textPosition, new Color(255, 255, 255, (int)TransitionAlpha));
            spriteBatch.End();
        }
    }
}
