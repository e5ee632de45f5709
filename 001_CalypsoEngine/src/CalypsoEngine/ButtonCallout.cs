/*
 * Pairs a button icon with a caption and draws them on one line. The icon's left edge sits at x
 * and it is centred vertically on y. The caption starts 1.1 icon widths to the right and is also
 * centred on y.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace CalypsoEngine
{
    public class ButtonCallout
    {
        public Texture2D icon;
        public String callout;

        public ButtonCallout() { } // Derivables

        public ButtonCallout(Texture2D icon, String callout)
        {
            this.icon = icon;
            this.callout = callout;
        }

        public int CalculateSpaceTaken(SpriteFont font)
        {
            // This is the pixel width Draw covers: the icon plus a 10% gap, plus the caption's
            // measured width, truncated to int. For example, a 40 px icon and 100 px text give 44
            // + 100 = 144.
            return (int)(1.1f * icon.Width + font.MeasureString(callout).X);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteFont font, int x, int y)
        {
            // The icon is to be centered around the height of the text
            DrawFunctions.Draw(spriteBatch, icon, new Vector2(x, y), null, Color.White, 0, new Vector2(0, icon.Height / 2.0f), 1, SpriteEffects.None, 0);
            Vector2 position = new Vector2(x + 1.1f * icon.Width, y);
            DrawFunctions.DrawString(spriteBatch, font, callout, position, Color.White,
                0, new Vector2(0, font.LineSpacing / 2.0f), 1, SpriteEffects.None, 0);
        }
    }
}
