using System;
using SolmevoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    public class MessageBoxScreen : NotificationBoxScreen
    {
        #region Fields
        Texture2D BbuttonTexture;
        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion
        #region Initialization

        /// <summary>
        /// Defaults: the A/B prompt is included and the box fades in over 0.2 s.
        /// </summary>
        public MessageBoxScreen(string message) : this(message, true) { }

        public MessageBoxScreen(string message, bool includeUsageText) : this(message, includeUsageText, 0.2) { }

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText, double delay) : base(message, includeUsageText, delay)
        {
            // The base constructor has already appended the A-only prompt. Rebuilding from the
            // original message replaces it, so only this A/B prompt remains.
            const string usageText = "\n\n A  button = ok        B  button = cancel";

            if (includeUsageText)
                this.message = message + usageText;
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            // The base loads the gradient and the A icon. Its Draw uses them, so this call must
            // stay.
            base.LoadContent();

            ContentManager content = ScreenManager.Game.Content;
            BbuttonTexture = content.Load<Texture2D>("Textures/Buttons/BButton");
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Ignores all input unless fully active, e.g. while fading in or out.
            if (ScreenState != ScreenState.Active)
                return;

            // The base handles accept (Accepted, then exit). Cancel is checked here afterwards.
            base.HandleInput(input);

            PlayerIndex playerIndex;

            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancelled is raised only when there is a listener, and before ExitScreen.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draw the notification box stuff
            base.Draw(gameTime);

            // We now have the notification box screen, we add more stuff...
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Repeats the base layout calculation so the B icon lines up with the text the base
            // drew. Both must change together.
            Vector2 viewportSize = new Vector2(GameConstants.Instance().ActualScreenWidth, GameConstants.Instance().ActualScreenHeight);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Bottom-left origin, matching the A icon, so both icons sit on the prompt line.
            Vector2 BbuttonTextureOrigin = new Vector2(0, BbuttonTexture.Height);

            spriteBatch.Begin();

            // The X offset is the measured width of the A half of the prompt. This places the B
            // icon after it on the same line, so rewording the prompt means updating this string
            // too.
            if (hasUsageText)
                DrawFunctions.Draw(spriteBatch, BbuttonTexture,
                    new Vector2(textPosition.X + font.MeasureString(" A  button = ok      ").X, 
                        textPosition.Y + textSize.Y),
                    null, Color.White, 0, BbuttonTextureOrigin, 1f, SpriteEffects.None, 0f);

            spriteBatch.End();

        }


        #endregion
    }
}
