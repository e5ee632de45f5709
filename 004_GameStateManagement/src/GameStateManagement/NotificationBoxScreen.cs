/*
 * Shows a centered popup message over a dimmed background, optionally followed by an "A button =
 * ok" prompt with the A button icon. The constructor builds the final message text and transition
 * timing, LoadContent fetches textures from the game's shared content manager, HandleInput waits
 * for a menu select, and Draw renders the box. Subclasses such as MessageBoxScreen read
 * hasUsageText and may rewrite message.
 */
using System;
using SolmevoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// A popup notification screen, dismissed with the A button.
    /// </summary>
    public class NotificationBoxScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Text that is measured and drawn, including the usage suffix when it is enabled.
        /// </summary>
        protected string message;

        Texture2D gradientTexture;
        Texture2D AbuttonTexture;
        /// <summary>
        /// Set once in the constructor; Draw uses it to decide whether the A button icon is drawn.
        /// </summary>
        protected bool hasUsageText;

        #endregion

        #region Events

        /// <summary>
        /// Raised before ExitScreen, with the index of the player who pressed select.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Initialization

        public NotificationBoxScreen(string message) : this(message, true, 0.2)
        {
        }

        public NotificationBoxScreen(string message, bool includeUsageText, double delay)
        {
            const string usageText = "\n\n A  button = ok";

            hasUsageText = includeUsageText;
            if (includeUsageText)
                this.message = message + usageText;
            else
                this.message = message;

            IsPopup = true;

            // The delay argument controls only the transition-on time; transition-off is fixed at
            // 0.2 seconds.
            TransitionOnTime = TimeSpan.FromSeconds(delay);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("gradient");
            AbuttonTexture = content.Load<Texture2D>("Textures/Buttons/AButton");
        }


        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }


        #endregion

        #region Draw


        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Dims what is behind to two thirds of the transition alpha, e.g. 255 becomes 170.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Vector2 viewportSize = new Vector2(GameConstants.Instance().ActualScreenWidth, GameConstants.Instance().ActualScreenHeight);
            Vector2 textSize = font.MeasureString(message);
            // Centers the text; e.g. a 1280x720 screen and 400x100 text give (440, 310).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Pads the background by 32 pixels left and right and 16 pixels top and bottom.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            Color color = new Color(255, 255, 255, TransitionAlpha);

            spriteBatch.Begin();

            DrawFunctions.Draw(spriteBatch, gradientTexture, backgroundRectangle, new Color(Color.Gray, TransitionAlpha));

            DrawFunctions.DrawString(spriteBatch, font, message, textPosition, color);

            // A bottom-left origin places the icon's bottom edge on the text's bottom edge, at the
            // left of the last line.
            Vector2 origin = new Vector2(0, AbuttonTexture.Height);

            if (hasUsageText)
                DrawFunctions.Draw(spriteBatch, AbuttonTexture, 
                    new Vector2(textPosition.X, textPosition.Y + textSize.Y),
                    null, Color.White, 0, origin, 1f, SpriteEffects.None, 0f);

            spriteBatch.End();
        }


        #endregion
    }

}
