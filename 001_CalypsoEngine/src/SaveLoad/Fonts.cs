using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SaveLoad
{
    /// <summary>
    /// The fonts and colours of the save/load screens, which the rest of the game's text borrows.
    /// The ScreenManager loads them with its content.
    /// </summary>
    public static class Fonts
    {
        public static SpriteFont HeaderFont { get; private set; }
        public static SpriteFont ButtonNamesFont { get; private set; }
        public static SpriteFont CaptionFont { get; private set; }
        public static SpriteFont GearInfoFont { get; private set; }

        public static readonly Color TitleColor = new Color(255, 255, 255);
        public static readonly Color HighlightColor = new Color(255, 210, 80);

        public static void LoadContent(ContentManager contentManager)
        {
            HeaderFont = contentManager.Load<SpriteFont>("Fonts/HeaderFont");
            ButtonNamesFont = contentManager.Load<SpriteFont>("Fonts/ButtonNamesFont");
            CaptionFont = contentManager.Load<SpriteFont>("Fonts/CaptionFont");
            GearInfoFont = contentManager.Load<SpriteFont>("Fonts/GearInfoFont");
        }

        /// <summary>
        /// The fonts belong to the content manager that loaded them; only the references go.
        /// </summary>
        public static void UnloadContent()
        {
            HeaderFont = null;
            ButtonNamesFont = null;
            CaptionFont = null;
            GearInfoFont = null;
        }
    }
}
