using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen.
    /// This class changes the normal settings on a MenuEntry to make it more
    /// flexible.
    /// </summary>
    public class MenuEntry
    {
        /// <summary>
        /// Text contents of the menu entry.
        /// </summary>
        string text;
        /// <summary>
        /// Text contents of the menu entry.
        /// </summary>
        public string Text { get { return text; } set { text = value; } }

        /// <summary>
        /// Tracks a fading selection effect on the entry.
        ///
        /// <para>The entry is always in one of three states: full selected, not
        /// selected, or in the process of transitioning from one to the other.</para>
        /// </summary>
        float selectionFade;

        /// <summary>
        /// True if you can access this menu option.  Used to gray this menu option out, for example.
        /// </summary>
        bool active = true;
        public bool IsActive { get { return active; } set { active = value; } }
        /// <summary>
        /// Text to display if you try to access this IsActive = false menu option
        /// </summary>
        string unavailableText = "You must sign in to a profile and \nrestart the title to save or load data.";
        public string UnavailableText { get { return unavailableText; } set { unavailableText = value; } }

        /// <summary>
        /// Secondary text for the menu entry.
        /// </summary>
        string secondaryText;
        /// <summary>
        /// Secondary text for the menu entry.
        /// </summary>
        public string SecondaryText { get { return secondaryText; } set { secondaryText = value; } }
        /// <summary>
        /// True if the secondary text only appears when the entry is selected.
        /// </summary>
        bool secondaryTextOnHighlight = true;
        /// <summary>
        /// True if the secondary text only appears when the entry is selected.
        /// </summary>
        public bool SecondaryTextOnHighlight { set { secondaryTextOnHighlight = value; } }
        /// <summary>
        /// If greater than zero, how far from the right side of this menu entry's name
        /// the Secondary Text should start.
        /// </summary>
        float secondaryTextOffset = GameConstants.Instance().MenuSecondaryTextOffset;
        /// <summary>
        /// If greater than zero, how far from the right side of this menu entry's name
        /// the Secondary Text should start.
        /// </summary>
        public float SecondaryTextOffset { get { return secondaryTextOffset; } set { secondaryTextOffset = value; } }

        /// <summary>
        /// True if this menu item is not clickable.  Used to render areas of a menu
        /// that need words, but don't do anything.
        /// </summary>
        bool spacer;
        /// <summary>
        /// True if this menu item is not clickable.  Used to render areas of a menu
        /// that need words, but don't do anything.
        /// </summary>
        public bool Spacer { get { return spacer; } set { spacer = value; } }

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;


        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // If we have an event handler, raise it with the selecting player.
            if (Selected != null)
            {
                // The handler receives this entry as the sender.
                Selected(this, new PlayerIndexEventArgs(playerIndex));
            }
        }


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }


        /// <summary>
        /// Constructs a new menu entry with the specified text and Selected event.
        /// </summary>
        public MenuEntry(string text, EventHandler<PlayerIndexEventArgs> Selected)
        {
            this.text = text;
            // The parameter shadows the event: this.Selected is the event and Selected is the
            // handler. A null handler leaves the event unset.
            this.Selected += Selected;
        }

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // At 4 units per second a full fade takes 0.25 s, clamped to the range 0 to 1. At 60
            // fps that is about 15 frames.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in yellow, otherwise white.
            Color color = isSelected ? Color.Yellow : Color.White;

            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;

            // Ranges from 0 to 2 with a period of about 1.05 s (2π/6).
            float pulsate = (float)Math.Sin(time * 6) + 1;

            // Scale runs from 1.0 to 1.1 at full selection. Deselected entries have a fade of 0
            // and do not pulse, while the colour switches at once.
            float scale = 1 + pulsate * 0.05f * selectionFade;

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            // A half-line origin makes position.Y the vertical middle of the line. Integer
            // division truncates, e.g. a line spacing of 25 gives 12.
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            DrawFunctions.DrawString(spriteBatch, font, text, position, color, 0, origin, scale, SpriteEffects.None, 0);

            // Draw the secondary text next to the primary text, if we have any.
            if (secondaryText != null && (!secondaryTextOnHighlight || (secondaryTextOnHighlight && isSelected)))
            {
                // The offset is measured from the entry's start X, not from the end of its text.
                // The text is shown when highlighting is not required, or when the entry is
                // selected.
                DrawFunctions.DrawString(spriteBatch, font, secondaryText, new Vector2(position.X + secondaryTextOffset, position.Y), color, 0, origin, scale, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public static int GetHeight()
        {
            // One font line for every entry, ignoring the pulsing scale.
            return ScreenManager.Font.LineSpacing;
        }
    }
}
