#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
#endregion

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a message to the user, and a single
    /// confirmation option (example: "Sorry, you are dead, press A to exit").
    /// </summary>
    public class NotificationBoxScreen : GameScreen
    {
        #region Fields

        protected string message;
        Texture2D gradientTexture;
        Texture2D AbuttonTexture;
        protected bool hasUsageText;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the user presses A or Enter to accept the
        /// currently displayed message. Subscribers must not save a
        /// direct reference to the delegate, because that would prevent our
        /// screen from being garbage collected when it is removed.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new notification screen with the usage text and the default delay.
        /// </summary>
        /// <param name="message"></param>
        public NotificationBoxScreen(string message) : this(message, true, 0.2) { }


        /// <summary>
        /// Constructs a new notification screen with a custom message.
        /// </summary>
        public NotificationBoxScreen(string message, bool includeUsageText, double delay) 
        {
            // With usage text on, the "A button = ok" hint is added after a blank line. The
            // one-argument constructor always does this and uses a 0.2 second delay.
            hasUsageText = includeUsageText;
            if (includeUsageText)
            {
                this.message = message + "\n\n A  button = ok";
            }
            else
            {
                this.message = message;
            }

            // Marked as a popup: Draw only darkens the screens drawn beneath it, so they stay
            // visible behind the box.
            IsPopup = true;
            // The delay only sets how long the screen takes to appear. Closing always takes 0.2
            // seconds.
            TransitionOnTime = TimeSpan.FromSeconds(delay);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent NotificationBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            var content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("Textures/roundCorners");
            AbuttonTexture = content.Load<Texture2D>("Textures/Buttons/AButton");
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the notification.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a
            // null controlling player, the InputState helper returns to us
            // which player actually provided the input. We pass that through to
            // our Accepted event, soina  multiplayer game it is possible
            // to see which player triggered the message to close.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // Accepted is raised before ExitScreen, so handlers run while this screen is still
                // in the manager.
                ExitScreen();
            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the notification box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Vector2 gameSize = new Vector2(GameConstants.Instance().ActualScreenWidth, GameConstants.Instance().ActualScreenHeight);
            // The whole message is measured as one block, including the appended hint line when
            // there is one.
            Vector2 textSize = font.MeasureString(message);
            // Centred on the full game size. For example, a 1280x720 screen and 400x100 text give
            // a position of (440, 310).
            Vector2 textPosition = (gameSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            

            // Fade the popup alpha during transitions.
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

            // The background is padded by 32 px left and right and 16 px top and bottom. With the
            // numbers above, that gives the rectangle (408, 294, 464, 132).
            spriteBatch.Begin();

            // Draw the background rectangle.
            DrawFunctions.Draw(spriteBatch, gradientTexture, backgroundRectangle, Functions.Color(Color.Gray, TransitionAlpha));

            // Draw the message box text.
            DrawFunctions.DrawString(spriteBatch, font, message, textPosition, color);
            // The origin is the icon's bottom-left corner. Its bottom edge therefore lines up with
            // the bottom of the text, so it sits on the last line, which is the hint line when
            // usage text is on.
            Vector2 ATextPos = new Vector2(0, AbuttonTexture.Height);
            if (hasUsageText)
                DrawFunctions.Draw(spriteBatch, AbuttonTexture, new Vector2(textPosition.X, textPosition.Y + textSize.Y), null, Color.White, 0, ATextPos, 1, SpriteEffects.None, 0);

            spriteBatch.End();
        }


        #endregion
    }
}
