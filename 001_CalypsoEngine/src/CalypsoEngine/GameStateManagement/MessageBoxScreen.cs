using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?" confirmation messages.
    /// </summary>
    public class MessageBoxScreen : NotificationBoxScreen
    {
        Texture2D BbuttonTexture;

        /// <summary>
        /// Event raised when the user hits the B, Back, Start or Esc keys.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;


        /// <summary>
        /// Constructs a new message box screen.
        /// </summary>
        /// <param name="message">The text to display in the message box.</param>
        public MessageBoxScreen(string message)
            : this(message, true)
        {
        }

        /// <summary>
        /// Constructs a new message box screen.
        /// </summary>
        /// <param name="message">The text to display in the message box.</param>
        public MessageBoxScreen(string message, bool includeUsageText)
            : this(message, includeUsageText, 0.2)
        {
        }

        /// <summary>
        /// Constructs a new message box screen.
        /// </summary>
        /// <param name="message">The text to display in the message box.</param>
        public MessageBoxScreen(string message, bool includeUsageText, double delay)
            : base(message, includeUsageText, delay)
        {
            // Append the button usage text.
            if (includeUsageText)
                this.message = message + "\n\n A  button = ok        B  button = cancel";
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            // The button texture is used unconditionally in Draw(), so this must run before the
            // first draw.
            base.LoadContent();
            ContentManager content = ScreenManager.Game.Content;
            BbuttonTexture = content.Load<Texture2D>("Textures/Buttons/BButton");
        }


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Input is ignored unless the screen is fully active, e.g. during its opening or
            // closing transition.
            if (ScreenState != ScreenState.Active) return;
            // Base input handling runs before the cancel check on the same input state.
            base.HandleInput(input);

            PlayerIndex player;
            if (input.IsMenuCancel(ControllingPlayer, out player))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(player));

                // Cancelled is raised before ExitScreen(), so handlers run while the box is still
                // on screen.
                ExitScreen();
            }
        }


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Center the message text in the viewport.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Vector2 viewportSize = new Vector2(GameConstants.Instance().ActualScreenWidth, GameConstants.Instance().ActualScreenHeight);
            Vector2 textSize = ScreenManager.Font.MeasureString(message);
            // Centers the whole message. For example, a 1280x720 screen and 400x100 text give a
            // position of (440, 310).
            Vector2 position = (viewportSize - textSize) / 2;

            // A bottom-left origin places the icon's bottom edge on the bottom of the text block,
            // over the usage line.
            Vector2 buttonOrigin = new Vector2(0, BbuttonTexture.Height);

            // This batch is separate from anything the base Draw() begins and ends.
            spriteBatch.Begin();

            // Draw the "B" button
            if (hasUsageText)
                DrawFunctions.Draw(spriteBatch, BbuttonTexture, new Vector2(position.X + font.MeasureString(" A  button = ok      ").X, position.Y + textSize.Y), null, Color.White, 0.0f, buttonOrigin, 1.0f, SpriteEffects.None, 0.0f);

            spriteBatch.End();
        }
    }
}
