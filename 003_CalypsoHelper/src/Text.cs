using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace CalypsoHelper
{
    public class Text
    {
        static SpriteFont Arial;

        static int x = 0;
        static int y = 0;

        // Returns the current x position for the message system
        static int X
        {
            get
            {
                // Zero means no position was set, so an explicit coordinate of 0 cannot be kept
                // and falls back to GameConstants.
                if (x == 0)
                {
                    return GameConstants.Instance().MessageX;
                }
                else
                {
                    return x;
                }
            }
        }

        // Returns the current y position for the message system
        static int Y
        {
            get
            {
                if (y == 0)
                {
                    return GameConstants.Instance().MessageY;
                }
                else
                {
                    return y;
                }
            }
        }

        // Sets the position of the message system using individual coordinates
        public static void SetPosition(int x, int y)
        {
            Text.x = x;
            Text.y = y;
        }

        // Same as SetPosition, but takes a vector instead (truncated to int)
        public static void SetPosition(Vector2 newPosition)
        {
            x = (int)newPosition.X;
            y = (int)newPosition.Y;
        }

        // Resets the position of the message system to the Game Constants' values
        public static void UseDefaultPosition()
        {
            x = 0;
            y = 0;
        }

        /// <summary>
        /// Supplies the live value text for a debug entry each frame.
        /// </summary>
        public delegate String GetStringCallback();

        struct DebugText
        {
            public string desc;
            public GetStringCallback method;
        }

        static List<DebugText> debugTextList = new List<DebugText>();

        // Adds debug text to the debug display
        public static void AddDebugText(String desc, GetStringCallback method)
        {

            DebugText t = new DebugText();
            t.desc = desc;
            t.method = method;
            debugTextList.Add(t);

        }

        // Removes debug text from the debug display for a given descriptor string
        public static void RemoveDebugText(String descr)
        {
          
            // Find returns a default struct when no entry matches, and removing it changes
            // nothing; with duplicate descriptors only the first match is removed.
            DebugText debugTextObject = debugTextList.Find(debugText => debugText.desc == descr);
            debugTextList.Remove(debugTextObject);

        }

        // Loops through each item in the debugging list and displays it onscreen
        private static void DrawDebugText(SpriteBatch spriteBatch, SpriteFont font)
        {

            int i = 0;
            GameConstants gc = GameConstants.Instance();

            foreach (DebugText t in debugTextList)
            {

                // The callback is invoked on every draw, so it must be cheap and valid for as long
                // as it stays registered.
                String message = t.desc + " " + t.method();
                Vector2 position = new Vector2();
                position.X = gc.DebugTextX;
                position.Y = gc.DebugTextYPosition + i * gc.DebugTextYSpacing;

                spriteBatch.DrawString(font, message, position, gc.DebugTextColor);
                i++;
            }

        }

        // Actual message system
        
        struct Message {
            public String messageText;
            // Real time in milliseconds at which the message was displayed
            public double time;
        }
        
        static Queue<Message> messageQueue = new Queue<Message>();

        // Stores the current time so it can be referenced from anywhere in the code
        static GameTime gameTimeCopy = new GameTime();

        public static void Initialize(ContentManager Content)
        {
            // Must run before the Draw overload without a font is called, or Arial is still null.
            Arial = Content.Load<SpriteFont>("Fonts/Arial");
        }

        // Returns true if this message is past its expiry date
        private static bool IsPastExpiry(double time, GameTime gameTime)
        {
            double diffTime = gameTime.TotalRealTime.TotalMilliseconds - time;
            // A message expires once at least MessageDisplayTime milliseconds of real time have
            // passed, so it lasts exactly that long, not one tick more.
            if (diffTime < GameConstants.Instance().MessageDisplayTime)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static void Update(GameTime gameTime)
        {

            // Only one expired message is removed per update; others expire on later frames, and
            // Draw skips them meanwhile because it repeats the age check.
            if (messageQueue.Count > 0)
            {
                // If the oldest message in the queue is past its expiry date, remove it
                if (IsPastExpiry(messageQueue.Peek().time, gameTime))
                {
                    messageQueue.Dequeue();
                }
            }

            // Store the current game time for use elsewhere in the Text class
            gameTimeCopy = gameTime;
        }

        public static void DisplayMessage(String messageText, GameTime gameTime)
        {
            Message message;
            message.messageText = messageText;
            message.time = gameTime.TotalRealTime.TotalMilliseconds;

            messageQueue.Enqueue(message);

            // The newest message is enqueued first, so once the buffer is full the oldest is
            // dropped to make room, keeping the count at MessageBufferSize.
            if (messageQueue.Count > GameConstants.Instance().MessageBufferSize)
            {
                messageQueue.Dequeue();
            }
        }

        // Same as DisplayMessage(String, GameTime), but does not require a GameTime to be passed
        public static void DisplayMessage(String message)
        {
            // Uses the time saved by the last Update; before any Update runs, it is a freshly
            // created GameTime.
            DisplayMessage(message, gameTimeCopy);
        }

        // Draw the displayed messages and also the debug info if needed
        public static void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Use the arial font by default
            Text.Draw(spriteBatch, Arial, gameTime);
        }

        // Draw the displayed messages and also the debug info if needed
        public static void Draw(SpriteBatch spritebatch, SpriteFont font, GameTime gameTime)
        {
            
            // Begin and End wrap both the debug text and the messages, so the caller must not have
            // this sprite batch already begun.
            spritebatch.Begin();

            if (GameConstants.displayDebugText)
            {
                Text.DrawDebugText(spritebatch, font);
            }

            // Grab the instance once for performance reasons
            GameConstants gc = GameConstants.Instance();

            // Loop from highest index to lowest index
            int i = messageQueue.Count - 1;
            // The queue runs oldest to newest, so the oldest message takes the largest index and
            // sits lowest; only unexpired messages use up a row, so a skipped one leaves no gap.
            foreach (Message m in messageQueue)
            {
                
                double diffTime = gameTime.TotalRealTime.TotalMilliseconds - m.time;

                if (diffTime < gc.MessageDisplayTime)
                {
                    // Since messages should stick around for MessageDisplayTime,
                    // calculate the amount of time left in milliseconds until expiry
                    double timeLeftToLive = gc.MessageDisplayTime - diffTime;

                    // If the message has more than 1000 milliseconds left to live,
                    // snap it down to 1000 so that it stays fully opaque until
                    // its last second
                    if (timeLeftToLive > 1000)
                    {
                        // Alpha is the remaining milliseconds scaled to 0-255: with 400 ms left it
                        // is (byte)(0.4 * 255) = 102; anything over 1000 ms stays at 255.
                        timeLeftToLive = 1000;
                    }

                    // Calculate a color for this message's current expiry time
                    Color color = new Color(255, 255, 255, (byte)(timeLeftToLive / 1000 * 255));

                    // 0 is topmost
                    Vector2 position = new Vector2((float)X, (float)(Y + i * font.LineSpacing));

                    DrawFunctions.DrawString(spritebatch, font, m.messageText, position, color);


                    i--;
                }
            }

            spritebatch.End();
        }
    }
}
