/*
 * Draws a lobby panel for one network session: a translucent background, one row per gamer with
 * ready and voice icons and the gamertag, and a title showing the player count against the session
 * maximum. The session is held in a static field, so every instance draws from the session given
 * to the most recent constructor. LoadContent must run before Draw, because Draw and DrawGamer use
 * the loaded textures. Draw lays out the background, then calls DrawGamer for each gamer while
 * moving down the rows, and draws the title last.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;

using CalypsoEngine.GameStateManagement;

namespace NetworkStateManagement
{
    /// <summary>
    /// Represents the contents of the lobby
    /// </summary>
    public class LobbyObject
    {
        //Aquired
        protected static NetworkSession networkSession;

        //Loaded
        Texture2D isReadyTexture;
        Texture2D hasVoiceTexture;
        Texture2D isTalkingTexture;
        Texture2D voiceMutedTexture;
        Texture2D backTexture;

        //Set
        SpriteFont font;

        /// <summary>
        /// Horizontal step of 34 pixels between the ready icon, the voice icon and the name in each
        /// row; the title is indented by three steps (102 pixels).
        /// </summary>
        Vector2 iconWidth = new Vector2(34, 0);
        string title;
        Vector2 listPosition;


        /// <summary>
        /// Moves the panel sideways only; the vertical position is fixed when the object is
        /// constructed.
        /// </summary>
        public int PositionX { set { listPosition.X = value; } }


        /// <summary>
        /// Session for the lobby
        /// </summary>
        public static NetworkSession NetworkSession { get { return networkSession; } }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return networkSession.LocalGamers; } }

        /// <summary>
        /// Panel width comes from the helper called with 0.25 and is shared by all instances.
        /// </summary>
        public static int Width { get { return CalypsoHelper.Functions.PercentOfWidth(0.25); } }

        public LobbyObject(NetworkSession networkSession, SpriteFont font, string title, Vector2 position)
        {
            // Assigned through the class name because the field is static, so this replaces the
            // session for every existing instance.
            LobbyObject.networkSession = networkSession;

            this.font = font;

            this.title = title;

            listPosition = position;
        }

        public void LoadContent(ContentManager content)
        {
            isReadyTexture = content.Load<Texture2D>("Networking/chat_ready");
            hasVoiceTexture = content.Load<Texture2D>("Networking/chat_able");
            isTalkingTexture = content.Load<Texture2D>("Networking/chat_talking");
            voiceMutedTexture = content.Load<Texture2D>("Networking/chat_mute");
            backTexture = content.Load<Texture2D>("gradient");
        }

        public virtual void ChildUpdate(GameTime gameTime)
        {
            
        }

        void ConfirmStartGameMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Starts the game only while the session is still in the Lobby state, so an accept
            // that arrives after the game has begun does nothing.
            if (networkSession.SessionState == NetworkSessionState.Lobby)
                networkSession.StartGame();
        }


        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            //At the moment, the "listPosition" is set to the upper left corner .. which sucks, but hey
            //: OK, the LobbyObject really draws at "listPosition.X", "listPosition.Y - 0.5f * font.LineSpacing"
            

            spriteBatch.Begin();
            //background
            Color color = new Color(64, 64, 64, 196);
            // Height grows with the gamer count: with 4 gamers and a LineSpacing of 20, the height
            // is (1.5 + 4) * 1.5 * 20 = 165 pixels, and the top sits half a line above
            // listPosition.Y.
            Rectangle rectangle = new Rectangle((int)listPosition.X, (int)(listPosition.Y - 0.5f * font.LineSpacing),
                Width, (int)((1.5 + networkSession.AllGamers.Count) * 1.5 * font.LineSpacing));

            CalypsoHelper.DrawFunctions.Draw(spriteBatch, backTexture, rectangle, color);


            //display info about each remote gamer in the session
            Vector2 pos = new Vector2(listPosition.X, listPosition.Y + 1.5f * font.LineSpacing);
            // Counts the gamers drawn so far; it drives the column wrap and becomes the shown
            // player count.
            int ct = 0;

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                DrawGamer(gamer, pos, spriteBatch);

                // After the eighth gamer the rows continue in a second column 433 pixels to the
                // right, restarting at Y = 150 rather than at the panel's own top.
                if (++ct == 8)
                {
                    pos.X += 545 - 112;
                    pos.Y = 150;
                }
                else
                    pos.Y += 1.5f * font.LineSpacing;
            }

            //title
            Vector2 titlePosition = new Vector2(listPosition.X + 3 * iconWidth.X,
                listPosition.Y);
            Color titleColor = new Color(192, 192, 192);
            float titleScale = 1.25f;

            // Because ct has been incremented for every gamer, this equals AllGamers.Count, e.g. "
            // (3/8)" for three gamers in an eight-player session.
            string playerCount = " (" + ct + "/" + networkSession.MaxGamers + ")";

            CalypsoHelper.DrawFunctions.DrawString(spriteBatch, font, title + playerCount, titlePosition,
                titleColor, 0, Vector2.Zero, titleScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws info about the specified network gamer.
        /// </summary>
        private void DrawGamer(NetworkGamer gamer, Vector2 position, SpriteBatch spriteBatch)
        {
            // What microphone icon should we display?
            Vector2 iconOffset = new Vector2(0, 0);

            Vector2 iconPosition = position + iconOffset;

            // Ready?
            if (gamer.IsReady)
            {
                CalypsoHelper.DrawFunctions.Draw(spriteBatch, isReadyTexture, iconPosition, FadeAlphaDuringTransition(Color.Lime));
            }

            // Does this guy have a voice?
            iconPosition += iconWidth;
            // Only one microphone icon is shown, chosen in priority order: muted over talking over
            // merely having voice; with none of these the slot stays empty.
            if (gamer.IsMutedByLocalUser)
            {
                CalypsoHelper.DrawFunctions.Draw(spriteBatch, voiceMutedTexture, iconPosition, FadeAlphaDuringTransition(Color.Red));
            }
            else if (gamer.IsTalking)
            {
                CalypsoHelper.DrawFunctions.Draw(spriteBatch, isTalkingTexture, iconPosition, FadeAlphaDuringTransition(Color.Yellow));
            }
            else if (gamer.HasVoice)
            {
                CalypsoHelper.DrawFunctions.Draw(spriteBatch, hasVoiceTexture, iconPosition, FadeAlphaDuringTransition(Color.White));
            }


            string displayedName = gamer.Gamertag;
            // The host suffix comes from the Resources strings and is appended to the gamertag.
            if (gamer.IsHost)
                displayedName += Resources.HostSuffix;

            // Yellow for local players, white for remote ones.
            Color color = gamer.IsLocal ? Color.Yellow : Color.White;

            CalypsoHelper.DrawFunctions.DrawString(spriteBatch, font, displayedName, position + iconWidth * 2, FadeAlphaDuringTransition(color));
        }

        private Color FadeAlphaDuringTransition(Color color)
        {
            // Rebuilds the colour from its red, green and blue parts with the three-argument
            // constructor, which gives full opacity, so any alpha in the input is dropped.
            return new Color((int)color.R, (int)color.G, (int)color.B);
        }

    }
}
