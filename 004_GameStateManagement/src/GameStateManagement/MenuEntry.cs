#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntry
    {
        #region Fields

        /// <summary>
        /// The text rendered for this entry.
        /// </summary>
        string text;


        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        float selectionFade;

        /// <summary>
        /// Secondary text for the menu entry that displays partway down the entry
        /// </summary>
        string secondaryText;
        /// <summary>
        /// When true, the secondary text is drawn only while this entry is selected. When false, it
        /// is always drawn.
        /// </summary>
        bool secondaryTextOnHighlight = true;
        /// <summary>
        /// Read once at construction. InsertMenuEntry keeps this value when it is given an offset
        /// of 0.
        /// </summary>
        float secondaryTextOffset = GameConstants.Instance().MenuSecondaryTextOffset;

        /// <summary>
        /// A spacer after the menu entry
        /// </summary>
        bool spacer = false;

        /// <summary>
        /// Is this option active?
        /// </summary>
        bool active = true;


        /// <summary>
        /// If we cannot activate this entry,
        /// We use this text to tell the user why.
        /// </summary>
        string unavailableText = "You must sign in to a profile and \nrestart the title to save or load data.";


        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }


        /// <summary>
        /// Inactive entries are still navigable and drawn the same way. Only selecting them behaves
        /// differently.
        /// </summary>
        public bool IsActive
        {
            get { return active; }
            set { active = value; }
        }

        public string UnavailableText
        {
            get { return unavailableText; }
            set { unavailableText = value; }
        }

        /// <summary>
        /// Gets or sets the secondary text of this menu entry.
        /// </summary>
        public string SecondaryText
        {
            get { return secondaryText; }
            set { secondaryText = value; }
        }

        /// <summary>
        /// Sets secondary text of this menu entry
        /// either when mouse-over or always display.
        /// </summary>
        public bool SecondaryTextOnHighlight
        {
            set { secondaryTextOnHighlight = value; }
        }

        /// <summary>
        /// Gets and sets how far down the menu entry the secondary text is
        /// </summary>
        public float SecondaryTextOffset
        {
            get { return secondaryTextOffset; }
            set { secondaryTextOffset = value; }
        }

        public bool Spacer
        {
            get { return spacer; }
            set { spacer = value; }
        }
        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;



        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // The event field is null while no handler is subscribed.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // At 4 units per second, a full fade in or out takes 0.25 s. The value is clamped to
            // 0..1.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position,
                                                    bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in yellow, otherwise white.
            Color color = isSelected ? Color.Yellow : Color.White;

            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;

            // Sin + 1 ranges from 0 to 2, so a fully faded-in entry pulses between scale 1.0 and
            // 1.1 about once every 1.05 s.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            float scale = (1 + pulsate * 0.05f * selectionFade);

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // A vertical origin of half a line makes position the vertical middle of the text
            // line.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            DrawFunctions.DrawString(spriteBatch, font, text, position, color,
                0, origin, scale, SpriteEffects.None, 0);

            // now do the same thing for the secondary text, if we have it
            if (secondaryText != null)
            {
                if (!secondaryTextOnHighlight ||
                    (secondaryTextOnHighlight && isSelected == true))
                {
                    // The secondary text keeps the row's Y, colour, scale and origin. It is
                    // shifted only along X.
                    Vector2 positionPosition = new Vector2(
                        position.X + secondaryTextOffset,
                        position.Y);

                    DrawFunctions.DrawString(spriteBatch, font, secondaryText, positionPosition, color,
                        0, origin, scale, SpriteEffects.None, 0);
                }
            }
        }


        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Every entry is one font line tall. A spacer adds one more line above the entry.
            return ScreenManager.Font.LineSpacing;
        }


        #endregion

    }
}
