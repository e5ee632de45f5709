#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
#endregion

namespace CalypsoHelper
{
    /// <summary>
    /// Drawing related functions.
    /// </summary>
    public static class DrawFunctions
    {
        /// <summary>
        /// Returns a scaled Rectangle for making calls to SpriteBatch.Draw().
        /// </summary>
        private static Rectangle Scale(Rectangle rectangle)
        {
            double displayScale = GameConstants.Instance().DisplayScale;

            // Each value is multiplied by DisplayScale and truncated toward zero. At a scale of
            // 0.5, a width of 3 becomes 1 and a width of 1 becomes 0.
            rectangle.X = (int)(rectangle.X * displayScale);
            rectangle.Y = (int)(rectangle.Y * displayScale);
            rectangle.Width = (int)(rectangle.Width * displayScale);
            rectangle.Height = (int)(rectangle.Height * displayScale);

            return rectangle;
        }

        /// <summary>
        /// Returns a scaled Rectangle for making calls to SpriteBatch.Draw(); never scale smaller than 1x1 pixel.
        /// </summary>
        private static Rectangle ScaleMin(Rectangle rectangle)
        {
            double displayScale = GameConstants.Instance().DisplayScale;

            rectangle.X = (int)(rectangle.X * displayScale);
            rectangle.Y = (int)(rectangle.Y * displayScale);
            // The minimum of 1 keeps thin lines visible. At a scale of 0.4, a 2-pixel width would
            // truncate to 0 but is drawn at 1.
            rectangle.Width = Math.Max((int)(rectangle.Width * displayScale), 1);
            rectangle.Height = Math.Max((int)(rectangle.Height * displayScale), 1);

            return rectangle;
        }

        /// <summary>
        /// Returns a scaled Vector2 for making calls to SpriteBatch.Draw(), rounding x and y first.
        /// </summary>
        private static Vector2 ScaleRound(Vector2 position)
        {
            float displayScale = (float)(GameConstants.Instance().DisplayScale);

            // Truncating to whole pixels avoids blurry sampling between pixels. At a scale of 1.5,
            // x = 101 becomes 151 rather than 151.5.
            position.X = (int)(position.X * displayScale);
            position.Y = (int)(position.Y * displayScale);

            return position;
        }

        /// <summary>
        /// Returns a scaled Vector2 for making calls to SpriteBatch.Draw().
        /// </summary>
        private static Vector2 Scale(Vector2 position)
        {
            float displayScale = (float)(GameConstants.Instance().DisplayScale);

            position.X = position.X * displayScale;
            position.Y = position.Y * displayScale;

            return position;
        }

        /// <summary>
        /// Returns a scaled value for making calls to SpriteBatch.Draw().
        /// </summary>
        private static float Scale(float scale)
        {
            return scale * GameConstants.Instance().DisplayScale;
        }

        /// <summary>
        /// Draws a texture.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch object used for the draw call.</param>
        /// <param name="texture">The texture to draw.</param>
        /// <param name="position">The top-left position at which to draw the texture.</param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position)
        {
            Draw(spriteBatch, texture, position, Color.White);
        }

        /// <summary>
        /// Draws a texture.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch object used for the draw call.</param>
        /// <param name="texture">The texture to draw.</param>
        /// <param name="position">The top-left position at which to draw the texture.</param>
        /// <param name="color">The color tint to use when drawing the texture.</param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color)
        {
            Draw(spriteBatch, texture, position, null, color, 0, Vector2.Zero, 1, 0, 0);
        }

        /// <summary>
        /// Draws a rectangular region of a texture.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch object used for the draw call.</param>
        /// <param name="texture">The texture to draw.</param>
        /// <param name="rectangle">The screen-space rectangle defining where the texture should be drawn.</param>
        /// <param name="color">The color tint to use when drawing the texture.</param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle rectangle, Color color)
        {
            Draw(spriteBatch, texture, rectangle, color, false);
        }

        /// <summary>
        /// Draws a rectangular region of a texture.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch object used for the draw call.</param>
        /// <param name="texture">The texture to draw.</param>
        /// <param name="rectangle">The screen-space rectangle defining where the texture should be drawn.</param>
        /// <param name="color">The color tint to use when drawing the texture.</param>
        /// <param name="forceMinSize">Flag indidicating to force 1x1 pixel minimum size for the rectangle.</param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle rectangle, Color color, bool forceMinSize)
        {
            Rectangle scaledRectangle = forceMinSize ? ScaleMin(rectangle) : Scale(rectangle);
            // The tint is treated as non-premultiplied and converted for SpriteBatch's
            // premultiplied blending. White at alpha 0.5 becomes (0.5, 0.5, 0.5, 0.5).
            color = Color.FromNonPremultiplied(color.ToVector4());

            spriteBatch.Draw(texture, scaledRectangle, color);
        }

        /// <summary>
        /// Draws a texture.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch object used for the draw call.</param>
        /// <param name="texture">The texture to draw.</param>
        /// <param name="position">The top-left position at which to draw the texture.</param>
        /// <param name="sourceRectangle">The region of the texture to draw.</param>
        /// <param name="color">The color tint to use when drawing the texture.</param>
        /// <param name="rotation">The rotation to apply when drawing the texture.</param>
        /// <param name="origin">The origin to use when drawing the texture.</param>
        /// <param name="scale">The scale to use when drawing the texture.</param>
        /// <param name="effects">The sprite effects to apply when drawing the texture.</param>
        /// <param name="layerDepth">The layer depth to use when drawing the texture.</param>
        public static void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRectangle,
                                Color color, float rotation, Vector2 origin, float scale,
                                SpriteEffects effects, float layerDepth)
        {
            // Only the position and the scale are multiplied by DisplayScale. The origin stays in
            // texture pixels, since SpriteBatch applies scale around it.
            Vector2 scaledOrigin = Scale(position);
            float scaledScale = Scale(scale);
            color = Color.FromNonPremultiplied(color.ToVector4());

            spriteBatch.Draw(texture, scaledOrigin, sourceRectangle, color, rotation, origin, scaledScale, effects, layerDepth);
        }


        /// <summary>
        /// Draws a texture fullscreen.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch object used for the draw call.</param>
        /// <param name="texture">The texture to draw.</param>
        public static void DrawFullScreen(this SpriteBatch spriteBatch, Texture2D texture)
        {
            // Scaled to fit the screen width only, so a texture with a different aspect ratio may
            // leave bands or be cropped vertically.
            DrawCentered(spriteBatch, texture, new Vector2(GameConstants.Instance().ActualScreenWidth / 2, GameConstants.Instance().ActualScreenHeight / 2), Color.White, (float)(GameConstants.Instance().ActualScreenWidth) / texture.Width);
        }

        /// <summary>
        /// Draws a texture centered around a given point.
        /// </summary>
        public static void DrawCentered(SpriteBatch spriteBatch, Texture2D texture, Vector2 position)
        {
            DrawCentered(spriteBatch, texture, position, Color.White, 1.0f);
        }

        /// <summary>
        /// Draws a texture centered around a given point with color.
        /// </summary>
        public static void DrawCentered(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color)
        {
            DrawCentered(spriteBatch, texture, position, color, 1.0f);
        }

        /// <summary>
        /// Draws a texture with scaling and centered around a given point.
        /// </summary>
        public static void DrawCentered(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Color color,
            float scale)
        {
            // Halving by integers puts the origin on whole pixels. A 101-pixel-wide texture gets
            // an origin x of 50.
            Draw(spriteBatch, texture, position, null, color, 0, new Vector2((int)(texture.Width / 2), (int)(texture.Height / 2)), scale, 0, 0);
        }

        /// <summary>
        /// Rounds the x and y parameters of the vector first and then calls the SpriteBatch's Draw fucntion.
        /// </summary>
        public static void DrawRounded(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRectangle,
                                Color color, float rotation, Vector2 origin, float scale,
                                SpriteEffects effects, float layerDepth)
        {
            Vector2 scaledOrigin = ScaleRound(position);
            float scaledScale = Scale(scale);
            color = Color.FromNonPremultiplied(color.ToVector4());

            spriteBatch.Draw(texture, scaledOrigin, sourceRectangle, color, rotation, origin, scaledScale, effects, layerDepth);
        }

        public static void DrawStringRightJustified(SpriteBatch spriteBatch, SpriteFont font, String text, Vector2 position)
        {
            DrawStringRightJustified(spriteBatch, font, text, position, Color.White);
        }


        /// <summary>
        /// Draws a string right justified at the given position.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch used for drawing.</param>
        /// <param name="font">The font to use when drawing the text.</param>
        /// <param name="text">The text string to draw.</param>
        /// <param name="position">The right position at which to draw the string.</param>
        /// <param name="color">The color to tint the string.</param>
        public static void DrawStringRightJustified(SpriteBatch spriteBatch, SpriteFont font, String text, Vector2 position, Color color)
        {
            Vector2 scaledPosition = Scale(position);
            color = Color.FromNonPremultiplied(color.ToVector4());
            // Using the full measured width as the origin x makes the position the right edge of
            // the text.
            spriteBatch.DrawString(font, text, scaledPosition, color, 0, new Vector2(font.MeasureString(text).X, 0), (float)GameConstants.Instance().DisplayScale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws a string centered at the given position.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch used for drawing.</param>
        /// <param name="font">The font to use when drawing the text.</param>
        /// <param name="text">The text string to draw.</param>
        /// <param name="position">The center position at which to draw the string.</param>
        public static void DrawStringCentered(SpriteBatch spriteBatch, SpriteFont font, String text,
            Vector2 position)
        {
            DrawStringCentered(spriteBatch, font, text, position, 1.0f);
        }

        /// <summary>
        /// Draws a string centered at the given position.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch used for drawing.</param>
        /// <param name="font">The font to use when drawing the text.</param>
        /// <param name="text">The text string to draw.</param>
        /// <param name="position">The center position at which to draw the string.</param>
        /// <param name="scale">The scale factor to apply to the drawn text.</param>
        public static void DrawStringCentered(SpriteBatch spriteBatch, SpriteFont font, String text,
            Vector2 position, float scale)
        {
            DrawStringCentered(spriteBatch, font, text, position, Color.White, scale);
        }

        /// <summary>
        /// Draws a string centered at the given position.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch used for drawing.</param>
        /// <param name="font">The font to use when drawing the text.</param>
        /// <param name="text">The text string to draw.</param>
        /// <param name="position">The center position at which to draw the string.</param>
        /// <param name="color">The color to tint the string.</param>
        /// <param name="scale">The scale factor to apply to the drawn text.</param>
        public static void DrawStringCentered(SpriteBatch spriteBatch, SpriteFont font, String text,
            Vector2 position, Color color, float scale)
        {
            // The measured half-size is the origin, so the position is the centre of the text's
            // box.
            DrawString(spriteBatch, font, text, position, color, 0, new Vector2(font.MeasureString(text).X / 2, font.MeasureString(text).Y / 2), scale, 0, 0);
        }

        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text,
            Vector2 position)
        {
            DrawString(spriteBatch, font, text, position, Color.White);
        }

        /// <summary>
        /// Draws a string color tinted fully opaque at the left edge of given position.
        /// </summary>
        /// <param name="spriteBatch">The SpriteBatch used for drawing.</param>
        /// <param name="font">The font to use when drawing the text.</param>
        /// <param name="text">The text string to draw.</param>
        /// <param name="position">The left position at which to draw the string.</param>
        /// <param name="color">The color to tint the string.</param>
        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text,
            Vector2 position, Color color)
        {
            DrawString(spriteBatch, font, text, position, color, 0, Vector2.Zero, 1, 0, 0);
        }

        /// <summary>Draws a string using the sprite batch class.</summary>
        /// <param name="spriteBatch">The SpriteBatch used for drawing.</param>
        /// <param name="font">The font to use when drawing the text.</param>
        /// <param name="text">The text string to draw.</param>
        /// <param name="position">The left position at which to draw the string.</param>
        /// <param name="color">The color to tint the string.</param>
        /// <param name="rotation">The angle, in radians, the object is rotated</param>
        /// <param name="origin">The origin point about which the object is rotated</param>
        /// <param name="scale">The amount by which the sprite is sized for drawing</param>
        /// <param name="effects">SpriteEffects used for drawing the underlying texture</param>
        /// <param name="layerDepth">Depth of the layer of this sprite</param>
        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text,
            Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Vector2 scaledPosition = Scale(position);
            color = Color.FromNonPremultiplied(color.ToVector4());

            spriteBatch.DrawString(font, text, scaledPosition, color, rotation, origin, (float)(GameConstants.Instance().DisplayScale) * scale,
                effects, layerDepth);
        }

        /// <summary>
        /// Allows us to scale vertices and draw them.
        /// </summary>
        public static void DrawUserPrimitives(GraphicsDevice graphicsDevice, PrimitiveType primitiveType, VertexPositionColor[] vertexData, int vertexOffset,
            int primitiveCount)
        {
            // Positions are scaled in a copy, so the caller's array stays as it was given.
            vertexData = (VertexPositionColor[])vertexData.Clone();
            for (int i = 0; i < vertexData.Length; ++i)
            {
                vertexData[i].Position.X = Scale(vertexData[i].Position.X);
                vertexData[i].Position.Y = Scale(vertexData[i].Position.Y);
            }
            graphicsDevice.DrawUserPrimitives<VertexPositionColor>(primitiveType, vertexData, vertexOffset, primitiveCount);
        }
        
    }
}
