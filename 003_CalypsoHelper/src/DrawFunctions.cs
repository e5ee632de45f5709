using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace CalypsoHelper
{
    public static class DrawFunctions
    {
        #region Reusable Transformation Tools
        /// <summary>
        /// Scales a rectangle to match the viewport size
        /// </summary>
        /// <param name="rectangle">Rectangle to scale</param>
        /// <returns></returns>
        static Rectangle Scale(Rectangle rectangle)
        {
            // Adjust scale for screen size
            double scale = GameConstants.Instance().DisplayScale;
            // Truncating each field separately means a rectangle at 0.5 scale with X 3 and Width 3
            // becomes X 1 and Width 1, so adjacent rectangles can open or close one-pixel gaps.
            rectangle.X = (int)(rectangle.X * scale);
            rectangle.Y = (int)(rectangle.Y * scale);
            rectangle.Width = (int)(rectangle.Width * scale);
            rectangle.Height = (int)(rectangle.Height * scale);

            return rectangle;
        }

        /// <summary>
        /// Scales a rectangle to match the viewport size,
        /// but keeps a minimum width and height of 1.
        /// </summary>
        /// <param name="rectangle">Rectangle to scale</param>
        /// <returns></returns>
        static Rectangle ScaleMin(Rectangle rectangle)
        {
            // Adjust scale for screen size
            double scale = GameConstants.Instance().DisplayScale;
            rectangle.X = (int)(rectangle.X * scale);
            rectangle.Y = (int)(rectangle.Y * scale);
            // Clamping to 1 keeps thin lines visible when scaling down; for example, a width of 1
            // at a scale of 0.5 would otherwise truncate to 0.
            rectangle.Width = Math.Max((int)(rectangle.Width * scale), 1);
            rectangle.Height = Math.Max((int)(rectangle.Height * scale), 1);

            return rectangle;
        }

        /// <summary>
        /// Scales a vector to match the viewport size and rounds it down
        /// </summary>
        /// <param name="position">Vector to scale</param>
        /// <returns></returns>
        static Vector2 ScaleRound(Vector2 position)
        {
            // Adjust scale for screen size
            float scale = (float)GameConstants.Instance().DisplayScale;
            // Truncating to whole pixels avoids filtering blur on sprites drawn at fractional
            // positions; 10.7 becomes 10, and negative values move toward zero.
            position.X = (int)(position.X * scale);
            position.Y = (int)(position.Y * scale);

            return position;
        }

        /// <summary>
        /// Scales a vector to match the viewport size
        /// </summary>
        /// <param name="position">Vector to scale</param>
        /// <returns></returns>
        static Vector2 Scale(Vector2 position)
        {
            // Adjust scale for screen size
            float scale = (float)GameConstants.Instance().DisplayScale;
            // Fractional positions are kept here so motion stays smooth at non-integer scales.
            position.X = position.X * scale;
            position.Y = position.Y * scale;

            return position;
        }

        /// <summary>
        /// Scales a float to match the viewport size
        /// </summary>
        /// <param name="scale">scale to adjust</param>
        /// <returns></returns>
        static float Scale(float scale)
        {
            // Adjust scale for screen size
            return scale * GameConstants.Instance().DisplayScale;
        }
        
        #endregion

        #region SpriteExtensions
        // SpriteBatch extensions, for scaling purposes.
        // Since I call the same few overloads so often, I map the method calls
        // to the primary overload. This saves having to recalculate the scaling.
        
        // Draw(Texture2D, Vector2)
        /// <summary>
        /// Overload of SpriteBatch.Draw that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="texture"></param>
        /// <param name="position"></param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position)
        {
            Draw(spriteBatch, texture, position, Color.White);
        }

        // Draw(Texture2D, Vector2, Color)
        /// <summary>
        /// Overload of SpriteBatch.Draw that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="texture"></param>
        /// <param name="position"></param>
        /// <param name="color"></param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color)
        {
            // Routing through the full overload means position scaling is applied in one place
            // only.
            Draw(spriteBatch, texture, position, null, color, 0, Vector2.Zero, 1f, SpriteEffects.None, 0);
        }

        // Draw(Texture2D, Rectangle, Color)
        /// <summary>
        /// Overload of SpriteBatch.Draw that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="texture"></param>
        /// <param name="rectangle"></param>
        /// <param name="color"></param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle rectangle, Color color)
        {
            Draw(spriteBatch, texture, rectangle, color, false);
        }

        /// <summary>
        /// Overload of SpriteBatch.Draw that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="texture"></param>
        /// <param name="rectangle"></param>
        /// <param name="color"></param>
        /// <param name="forceMinSize"></param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle rectangle, Color color, bool forceMinSize)
        {
            Rectangle rectangleToDraw;
            if (forceMinSize)
            {
                // The minimum-size version only matters when the scale is below 1 and the
                // rectangle would otherwise collapse to zero width or height.
                rectangleToDraw = ScaleMin(rectangle);
            }
            else
            {
                rectangleToDraw = Scale(rectangle);
            }
            spriteBatch.Draw(texture, rectangleToDraw, color);
        }
        
        // Draw(Texture2D, Vector2, Rectangle, Color, float, Vector2, float, SpriteEffects, float)
        /// <summary>
        /// Overload of SpriteBatch.Draw that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="texture"></param>
        /// <param name="position"></param>
        /// <param name="sourceRectangle"></param>
        /// <param name="color"></param>
        /// <param name="rotation"></param>
        /// <param name="origin"></param>
        /// <param name="scale"></param>
        /// <param name="effects"></param>
        /// <param name="layerDepth"></param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Vector2 vectorToDraw = Scale(position);
            // The sprite scale is multiplied by the display scale so the drawn size tracks the
            // position scaling.
            float scaleToDraw = Scale(scale);
            spriteBatch.Draw(texture, vectorToDraw, sourceRectangle, color, rotation, origin, scaleToDraw, effects, layerDepth);
        }

        // DrawRounded(Texture2D, Vector2, Rectangle, Color, float, Vector2, float, SpriteEffects, float)
        /// <summary>
        /// Overload of SpriteBatch.Draw that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="texture"></param>
        /// <param name="position"></param>
        /// <param name="sourceRectangle"></param>
        /// <param name="color"></param>
        /// <param name="rotation"></param>
        /// <param name="origin"></param>
        /// <param name="scale"></param>
        /// <param name="effects"></param>
        /// <param name="layerDepth"></param>
        public static void DrawRounded(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Vector2 vectorToDraw = ScaleRound(position);
            float scaleToDraw = Scale(scale);
            spriteBatch.Draw(texture, vectorToDraw, sourceRectangle, color, rotation, origin, scaleToDraw, effects, layerDepth);
        }


        // DrawStringRightJustified(SpriteFont, String, Vector2)
        /// <summary>
        /// Overload of SpriteBatch.DrawString that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="font"></param>
        /// <param name="text"></param>
        /// <param name="position"></param>
        public static void DrawStringRightJustified(SpriteBatch spriteBatch, SpriteFont font, String text, Vector2 position)
        {
            DrawStringRightJustified(spriteBatch, font, text, position, Color.White);
        }

        // DrawStringRightJustified(SpriteFont, String, Vector2, Color)
        /// <summary>
        /// Overload of SpriteBatch.DrawString that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="font"></param>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <param name="color"></param>
        public static void DrawStringRightJustified(SpriteBatch spriteBatch, SpriteFont font, String text, Vector2 position, Color color)
        {
            Vector2 vectorToDraw = Scale(position);

            // The origin is the unscaled text width, because SpriteBatch applies the scale after
            // the origin, so the right edge lands on the scaled position.
            spriteBatch.DrawString(font, text, vectorToDraw, color, 0f, new Vector2(font.MeasureString(text).X, 0), (float)GameConstants.Instance().DisplayScale, SpriteEffects.None, 0f);
        }

        // DrawString(SpriteFont, String, Vector2)
        /// <summary>
        /// Overload of SpriteBatch.DrawString that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="font"></param>
        /// <param name="text"></param>
        /// <param name="position"></param>
        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, String text, Vector2 position)
        {
            DrawString(spriteBatch, font, text, position, Color.White);
        }
        
        // DrawString(SpriteFont, String, Vector2, Color)
        /// <summary>
        /// Overload of SpriteBatch.DrawString that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="font"></param>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <param name="color"></param>
        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, String text, Vector2 position, Color color)
        {
            DrawString(spriteBatch, font, text, position, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
        }

        // DrawString(SpriteFont, String, Vector2, Color, float, Vector2, float, SpriteEffects, float)
        /// <summary>
        /// Overload of SpriteBatch.DrawString that takes into account the viewport size.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="font"></param>
        /// <param name="text"></param>
        /// <param name="position"></param>
        /// <param name="color"></param>
        /// <param name="rotation"></param>
        /// <param name="origin"></param>
        /// <param name="scale"></param>
        /// <param name="effects"></param>
        /// <param name="layerDepth"></param>
        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, String text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Vector2 vectorToDraw = Scale(position);
            // The caller's scale is multiplied by the display scale, so a scale of 1 means the
            // font's native size at the reference resolution.
            spriteBatch.DrawString(font, text, vectorToDraw, color, rotation, origin, (float)GameConstants.Instance().DisplayScale * scale, effects, layerDepth);
        }
        #endregion
    }
}
