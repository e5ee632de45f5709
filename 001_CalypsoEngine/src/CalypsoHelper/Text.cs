using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CalypsoEngine;

namespace CalypsoHelper
{
    public class Text
    {       
        static int x = 0;
        static int y = 0;
        static SpriteFont Arial = null; // Initialize only once

        private static int X
        {
            get
            {
                // Zero means "use the GameConstants default", so an axis cannot be set to exactly
                // 0. SetPosition(0, 50) draws at MessageX, 50.
                if (x == 0)
                {
                    return CalypsoHelper.GameConstants.Instance().MessageX;
                }
                else
                {
                    return x;
                }
            }
        }
        private static int Y
        {
            get
            {
                if (y == 0)
                {
                    return CalypsoHelper.GameConstants.Instance().MessageY;
                }
                else
                {
                    return y;
                }
            }
        }


        public delegate string GetStringCallback();

        struct DebugText
        {
            public string desc;
            public GetStringCallback method;
        }

        static List<DebugText> debugTextList = new List<DebugText>(); 
        
        public static void SetPosition(int x, int y)
        {
            Text.x = x;
            Text.y = y;
        }

        public static void SetPosition(Vector2 newPosition)
        {
            x = (int)newPosition.X;
            y = (int)newPosition.Y;
        }

        public static void UseDefaultPosition()
        {
            x = 0;
            y = 0;
        }

        public static void AddDebugText(string desc, GetStringCallback method)
        {
            // If the description is already in the list, don't add it (there can't be more than 1 debug text with the same description)
            IEnumerable<DebugText> existingDebugText = from n in debugTextList
                                                       where n.desc == desc
                                                       select n;

            // FirstOrDefault on a struct yields an entry with a null desc when nothing matches;
            // that is how absence is detected. A null description therefore never counts as a
            // duplicate.
            if (existingDebugText.FirstOrDefault<DebugText>().desc == null)
            {
                DebugText newDebugText = new DebugText();
                newDebugText.desc = desc;
                newDebugText.method = method;

                debugTextList.Add(newDebugText);
            }
            else
            {
                Text.DisplayMessage("Redundant debug text not added.");
            }
        }

        public static void RemoveDebugText(string descr)
        {
            IEnumerable<DebugText> existingDebugText = from n in debugTextList
                                                       where n.desc == descr
                                                       select n;

            // With no match the default entry is passed, and nothing is removed.
            debugTextList.Remove(existingDebugText.FirstOrDefault<DebugText>());
        }
        private static void DrawDebugText(SpriteBatch spriteBatch, SpriteFont font)
        {
            // Retrieve how many elements we've already drawn to the screen
            int debugTextCount = 0;
            GameConstants gc = GameConstants.Instance();

            foreach (DebugText entry in debugTextList)
            {
                // Each callback runs on every draw while debug text is enabled.
                string value = entry.desc + " " + entry.method();
                Vector2 vector = new Vector2();
                vector.X = gc.DebugTextX;
                // Rows stack downward; the third entry sits at DebugTextYPosition + 2 *
                // DebugTextYSpacing.
                vector.Y = gc.DebugTextYPosition + debugTextCount * gc.DebugTextYSpacing;

                spriteBatch.DrawString(font, value, vector, gc.DebugTextColor);

                debugTextCount += 1;
            }
        }
        /// <summary>
        /// Must run before the Draw overload without a font, since that overload uses Arial.
        /// </summary>
        public static void Initialize(ContentManager Content)
        {
            Arial = Content.Load<SpriteFont>(@"Fonts/Arial");
        }

        // Create a new structure that we will use to hold the Text and the time they
        // are to be displayed in the Queue.
        private struct Message
        {
            public string messageText;
            public double time;
        }
        
        // Create the Queue that will hold the Time and Text
        private static Queue<Message> messageQueue = new Queue<Message>();

        // A copy of gameTime so Text.DisplayMessage() doesn't need a GameTime argument
        private static GameTime gameTimeCopy = new GameTime();

        /// <summary>
        /// A message expires once its age in milliseconds reaches MessageDisplayTime; an age
        /// exactly equal to it counts as expired.
        /// </summary>
        private static bool IsPastExpiry(double time, GameTime gameTime)
        {
            // Calculate now minus the expire time
            double timeElapsed = gameTime.TotalGameTime.TotalMilliseconds - time;

            // Indicate whether the specified time is after the expire time.
            if (timeElapsed < GameConstants.Instance().MessageDisplayTime)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // Handle any chore/updates we have for Text and configure Text.DisplayMessage()
        // so it doesn't require a gameTime argument
        public static void Update(GameTime gameTime)
        {
            // Remove any text that has timed out.
            if (messageQueue.Count > 0)
            {
                Message topMessage = messageQueue.Peek();
                // Only the front is checked, relying on the queue being oldest first, so removal
                // stops at the first live message.
                while ((messageQueue.Count > 0) && IsPastExpiry(topMessage.time, gameTime))
                {
                    messageQueue.Dequeue();
                    if (messageQueue.Count > 0)
                    {
                        topMessage = messageQueue.Peek();
                    }
                }
            }

            // Make a copy of the gameTime in an easily accessible location
            gameTimeCopy = gameTime;
        }

        // Display a message with the current time
        public static void DisplayMessage(string messageText, GameTime gameTime)
        {
            Message messageVar;
            messageVar.messageText = messageText;
            messageVar.time = gameTime.TotalGameTime.TotalMilliseconds;
            messageQueue.Enqueue(messageVar);

            // Make sure the message buffer is no larger than it's supposed to be
            while (messageQueue.Count > GameConstants.Instance().MessageBufferSize)
            {
                // When the buffer is full, the oldest messages are dropped even if they have not
                // expired.
                messageQueue.Dequeue();
            }
        }

        // Alternate for DisplayMessage()
        public static void DisplayMessage(string message)
        {
            // Before the first Update this uses zero game time, so the message is stamped at 0 and
            // expires once game time reaches MessageDisplayTime.
            DisplayMessage(message, gameTimeCopy);
        }

        // Draw the message to the screen
        // * This only draws the most recent message. the older messages still exist in
        //   the messageQueue. Memory managment is still taken care of in Text.Update()
        public static void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Draw(spriteBatch, Arial, gameTime);
        }

        // Alternative for when someone wants to specify which font instead of using the default, Arial
        public static void Draw(SpriteBatch spritebatch, SpriteFont font, GameTime gameTime)
        {
            spritebatch.Begin();

            if (GameConstants.displayDebugText)
            {
                DrawDebugText(spritebatch, font);
            }

            GameConstants gc = GameConstants.Instance();
            
            // Every unexpired message is drawn, newest at Y and older ones below it, one line
            // spacing apart.
            for (int i = messageQueue.Count - 1; i >=0; i--)
            {
                double timeElapsed = gameTime.TotalGameTime.TotalMilliseconds - messageQueue.ElementAt(i).time;

                // Skips expired messages still queued until the next Update.
                if (timeElapsed < gc.MessageDisplayTime)
                {
                    // Remaining time is capped at 1000 ms, so a message stays opaque until its
                    // last second and then fades. With 400 ms left, alpha is 0.4 * 255 = 102.
                    double alpha = (gc.MessageDisplayTime - timeElapsed);
                    if (alpha > 1000) alpha = 1000;
                    Color color = Functions.Color(Color.White, (byte)((alpha / 1000.0) * 255.0));
                    Vector2 position = new Vector2(X, Y + (messageQueue.Count - 1 - i) * font.LineSpacing);

                    CalypsoHelper.DrawFunctions.DrawString(spritebatch, font, messageQueue.ElementAt(i).messageText, position, color);
                }
            }

            spritebatch.End();
        }
    }
}
