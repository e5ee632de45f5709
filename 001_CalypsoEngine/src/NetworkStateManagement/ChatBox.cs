#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace NetworkStateManagement
{
    /// <summary>
    /// Keeps at most 16 wrapped rows. Each row has its own id, and Say returns the id of a
    /// message's first row.
    /// </summary>
    public class ChatBox
    {  
        #region Message structure
        struct ChatMessage
        {
            public int Id;
            public string Message;

            public ChatMessage(int id, string message)
            {
                Id = id;
                Message = message;
            }
        }
        #endregion

        #region Fields
        public SpriteFont font = SaveLoad.Fonts.GearInfoFont;

        const int maxChatLogLength = 16;
        const int maxChatMessageCharacters = 50;

        int currentId = 0;

        List<ChatMessage> chatLog = new List<ChatMessage>();

        Vector2 position;

        Texture2D backTexture;
        #endregion
        #region Screen-specific window positioning
        Vector2 DefaultPosition
        {
            get
            {
                // Setting it relative to the top left corner
                return new Vector2(CalypsoHelper.Functions.PercentOfActualWidth(0.1), CalypsoHelper.Functions.PercentOfActualHeight(0.1));
            }
        }

        int Width
        {
            get
            {
                return CalypsoHelper.Functions.PercentOfWidth(0.33);
            }
        }
        #endregion

        #region Initialization
        public ChatBox()
        {
            position = DefaultPosition;
        }

        public void LoadContent(ContentManager content)
        {
            backTexture = content.Load<Texture2D>("gradient");
        }

        public void RecalculatePosition()
        {
            position = DefaultPosition;
        }
        #endregion
        #region Saying message
        /// <summary>
        /// Wraps while the text is wider than 90% of Width.
        /// </summary>
        public int Say(string message)
        {
            int id = -1;

            // Distribute lines on multiple chatlog rows depending on length
            while (font.MeasureString(message).X > this.Width * 0.9)
            {
                // Truncate the string to allowed size
                string subString = message.Substring(0, Math.Min(maxChatMessageCharacters, message.Length));

                // A row is cut at the last space within the first 50 characters, and the next row
                // begins with that space. With no space past index 0, it is cut after those 50
                // (or fewer) characters.
                int breakPos = subString.LastIndexOf(" ");

                // If there's no " ", break at allowed size
                if (breakPos <= 0)
                {
                    breakPos = subString.Length;
                }
                else
                {
                    // Else break at that last " "
                    subString = subString.Substring(0, breakPos);
                }

                // Add the substring
                chatLog.Add(new ChatMessage(currentId, subString));
                if (id == -1) id = currentId;
                currentId++;

                // Change the remaining part of the message for the next iteration
                message = message.Substring(breakPos);
            }

            // Add the newly chosen part of the message
            chatLog.Add(new ChatMessage(currentId, message));

            if (id == -1) id = currentId;
            // Ids are consecutive and never reused. A message wrapped into three rows from
            // currentId 5 gets ids 5, 6 and 7 and returns 5.
            currentId++;

            // The oldest rows are dropped first, so an id returned earlier may no longer be found
            // by UpdateMessage.
            while (chatLog.Count > maxChatLogLength)
                chatLog.RemoveAt(0);

            return id;
        }

        /// <summary>
        /// Replaces the text of one row without rewrapping it. Returns false once the id has been
        /// dropped from the log.
        /// </summary>
        public bool UpdateMessage(int id, string message)
        {
            for (int i = 0; i < this.chatLog.Count; i++)
            {
                if (this.chatLog.ElementAt(i).Id == id)
                {
                    ChatMessage message2 = new ChatMessage(id, message);
                    // ChatMessage is a struct, so the whole row is replaced rather than edited in
                    // place.
                    chatLog[i] = message2;
                    return true;
                }
            }
            return false;
        }

        #endregion
        #region Drawing
        /// <summary>
        /// Begin and End are called here, so this must not run inside another Begin/End on the same
        /// SpriteBatch.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Draw your lines from top down
            spriteBatch.Begin();

            Color overlayColor = new Color(96, 96, 64, 160);
            // 17 line spacings cover the 16 rows plus half a line of padding above and below.
            Rectangle background = new Rectangle((int)(position.X - this.font.LineSpacing), (int)(position.Y - 0.5 * this.font.LineSpacing), Width, 17 * this.font.LineSpacing);
            CalypsoHelper.DrawFunctions.Draw(spriteBatch, backTexture, background, overlayColor);
            for (int i = 0; i < chatLog.Count; i++)
            {
                CalypsoHelper.DrawFunctions.DrawString(spriteBatch, this.font, chatLog.ElementAt(i).Message,
                    new Vector2(position.X, position.Y + i * this.font.LineSpacing));
            }
            
            spriteBatch.End();
        }
        #endregion
    }
}
