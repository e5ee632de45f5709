/*
 * Shows a short star sparkle at a fixed spot near screen center: it grows over 0.25 s, shrinks
 * over the next 0.25 s, then stays hidden for a random wait before repeating. The timing advances
 * only when Draw is called, and nothing is drawn while the Recorder is recording.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CalypsoHelper;

namespace JamStudio
{
    public class Star
    {
        private Texture2D texture;
        /// <summary>
        /// MinValue makes the first Draw see a huge gap, so the cycle restarts at once instead of
        /// waiting.
        /// </summary>
        private TimeSpan lastDraw = TimeSpan.MinValue;
        private int waitSec = 5;

        public Star()
        {
        }

        public void LoadContent(ContentManager contentManager)
        {
            texture = contentManager.Load<Texture2D>("Textures/star");
        }

        private void DrawHelper(SpriteBatch spriteBatch, Vector2 location, float scale)
        {
            if (!CalypsoEngine.Recorder.IsRecording)
            {
                DrawFunctions.DrawCentered(spriteBatch, texture, location, Functions.Color(Color.White, .75f), scale);
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            double difference = gameTime.TotalGameTime.TotalSeconds - lastDraw.TotalSeconds;
            Vector2 location;
            if (difference < .5)
            {
                location = 
                    new Vector2(Functions.CenterX + Functions.PercentOfWidth(.015),
                    Functions.CenterY - Functions.PercentOfHeight(.14));
                if (difference < .25)
                {
                    // Scale grows linearly from 0 to 1; for example, 0.1 s gives 0.4.
                    DrawHelper(spriteBatch, location, (float)difference * 4);
                }
                else
                {
                    // Scale falls from 1 to 0 between 0.25 and 0.5 s; for example, 0.375 s gives 1
                    // - (1.5 - 1) = 0.5.
                    float sca1e = 1f - ((float)difference * 4f - 1);
                    DrawHelper(spriteBatch, location, sca1e);
                }
            }
            else if (difference > waitSec)
            {
                lastDraw = gameTime.TotalGameTime;
                // The next wait is 5 seconds plus Functions.GetRandom(5).
                waitSec = Functions.GetRandom(5) + 5;
            }
        }
    }
}
