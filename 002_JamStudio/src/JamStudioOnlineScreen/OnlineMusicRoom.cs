/*
 * Online jam screen that shows two editors: the local Editing Space (recordingEditor) and the
 * Sharing Space (playbackEditor), which holds recordings received from other players. Much of the
 * signalling goes through public static flags. ChildForceUpdate consumes each flag once, sends the
 * matching packet through the static PacketManager, updates the editors and then reads incoming
 * packets. Setting RealTimeJamming hooks or unhooks packetManager.SendNote on drum hits for live
 * play. Input goes either to the base editing handler or to the Sharing Space controls, depending
 * on currentScreenSpace. Drawing orders the two editors by which one is active.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using SaveLoad;
using JamStudio;
using JamStudio.Recording;
using NetworkStateManagement;


namespace JamStudioOnlineScreen
{
    class OnlineMusicRoom : JamStudio.Screen.JamStudioGameplayScreen
    {
        #region Gamer Joined Variables and Objects

        /// <summary>
        /// This places the player list so that its right edge sits at 90% of the screen width.
        /// </summary>
        int PlayerListDefaultX{
            get{
                return CalypsoHelper.Functions.PercentOfActualWidth(0.9) - LobbyObject.Width;
            }
        }
                
        /// <summary>
        /// The status text sits 15% across and one chat line above the 48% height mark.
        /// </summary>
        Vector2 TextPosition{
            get{
                return new Vector2(CalypsoHelper.Functions.PercentOfActualWidth(0.15),
                    CalypsoHelper.Functions.PercentOfActualHeight(0.48) - chatBox.font.LineSpacing);
            }
        }      

        #endregion

        #region Global Variables and Objects

        public static string editingSpaceSongName;
        public static string shareSpaceSongName;
        ChatBox chatBox = new ChatBox();
        /// <summary>
        /// The field is static, so the jamming state is shared by every instance of the screen.
        /// </summary>
        static bool realTimeJamming = false;
        public static bool RealTimeJamming
        {
            get
            {
                return realTimeJamming;
            }
            set
            {
                // Setting true registers SendNote with both UpdateManager and PlaybackManagerDrum,
                // so both live hits and played-back hits are sent. Setting false passes null to
                // both. Building the delegate needs a non-null packetManager, which exists only
                // after ChildLoadContent.
                realTimeJamming = value;
                if (realTimeJamming)
                {
                    JamStudio.UpdateManager.AddActionOnDrumHit(
                        new JamStudio.UpdateManager.Method(packetManager.SendNote));
                    JamStudio.Recording.PlaybackManagerDrum.AddActionOnDrumHit(
                        new JamStudio.Recording.PlaybackManagerDrum.Method(packetManager.SendNote));
                }
                else
                {
                    JamStudio.UpdateManager.AddActionOnDrumHit(null);
                    JamStudio.Recording.PlaybackManagerDrum.AddActionOnDrumHit(null);
                }
            }
        }

        protected override Type PauseMenuType
        {
            get
            {
                return typeof(OnlinePauseMenuScreen);
            }
        }
        

        /// <summary>
        /// Each of these request flags is cleared by ChildForceUpdate once acted on;
        /// recalculateFlag triggers a one-time repositioning.
        /// </summary>
        public static bool sendSongShareRequest = false;
        public static NetworkGamer sendSongRecipient = null;
        public static bool realTimeJamRequest = false;
        public static bool StopJamFlag = false;
        public static bool hideInterface = false;
        public static bool recalculateFlag = false;
                
        internal enum ScreenSpace
        { 
            SharingSpace,
            EditingSpace
        }
       
        #endregion
                
        
        #region Space Navigation

        /// <summary>
        /// A static initializer builds this editor once, so it and its song outlive any single
        /// screen instance.
        /// </summary>
        public static PlaybackEditor playbackEditor = new PlaybackEditor(JamStudio.GameConstants.Instance().SaveType);
        /// <summary>
        /// Starts in the Editing Space. Back switches to the Sharing Space, and Back there switches
        /// again.
        /// </summary>
        internal static ScreenSpace currentScreenSpace = ScreenSpace.EditingSpace;

        #endregion
                
        /// <summary>
        /// This holds the pad whose chat request arrived while the Guide was visible.
        /// ChildHandleInput opens the keyboard for it once the Guide closes.
        /// </summary>
        PlayerIndex? keyboardRequested = null;

        #region Initialization
        //lobby
        //network gets passed in on the menu screen, and when we construct ourselves.
        public OnlineMusicRoom(NetworkSession networkSession)
        {
            // The static song names are reset every time a new room is built.
            editingSpaceSongName = "Untitled";
            shareSpaceSongName = String.Empty;
            
            Vector2 position = new Vector2(PlayerListDefaultX,
                CalypsoHelper.Functions.PercentOfActualHeight(0.1));
            // lobbyObject is static and is assigned here. ChildLoadContent passes it to the
            // PacketManager, so the constructor must run first.
            lobbyObject = new LobbyObject(networkSession, SaveLoad.Fonts.HeaderFont, "Players", position);

            #region Setup EditingSpaceEditor
            recordingEditor = new JamStudio.Recording.EditingSpaceEditor(this);
            // The editing editor moves down by 5% of screen height plus 60 pixels, less one chat
            // line. The sharing editor is then placed 21% of height plus 30 pixels above it.
            recordingEditor.Y = recordingEditor.Y
              + CalypsoHelper.Functions.PercentOfActualHeight(0.05) + 60 - chatBox.font.LineSpacing;
            playbackEditor.Y = recordingEditor.Y - 
                (CalypsoHelper.Functions.PercentOfActualHeight(0.21) + 30);
            #endregion //end EditingSpaceEditor setup


            #region texmsg
            Text.SetPosition(TextPosition);           
            #endregion //end texmsg


            // The join and leave callbacks only post a line to the chat box.
            NetworkSessionComponent.SetOnGamerJoin(OnGamerJoin);
            NetworkSessionComponent.SetOnGamerLeave(OnGamerLeave);


            networkSession.LocalGamers[0].SignedInGamer.Presence.PresenceMode =
                GamerPresenceMode.AtMenu;
        }



        #region Packet Manager
        static JamStudio.PacketManager packetManager; //constructor needs action recipients as args
        #endregion //end packet manager

        

        

        #region Multiplayer - LobbyObject
        static LobbyObject lobbyObject; //the players list
        #endregion

        /// <summary>
        /// The chat box, lobby and ControllingPlayer passed to PacketManager come from the
        /// constructor, which therefore has to run first.
        /// </summary>
        protected override void ChildLoadContent(CalypsoEngine.GameStateManagement.ScreenManager screenManager)
        {
            //packetmanager and lobby object must be constructed before base call
            packetManager = new JamStudio.PacketManager(lobbyObject, chatBox, ScreenManager, ControllingPlayer);

            base.ChildLoadContent(screenManager);

            #region Setup BoundaryEditor
            // The shared editor, lobby and chat box load their content after the base content.
            playbackEditor.LoadContent(screenManager.Game.Content);
            #endregion //end BoundaryEditor setup

            #region Load LobbyObject and ChatBox ContentManager
            lobbyObject.LoadContent(screenManager.Game.Content);
            chatBox.LoadContent(screenManager.Game.Content);
            #endregion //end LobbyObject and ChatBox ContentManager
        }

        #endregion //end Initialization

        void OnGamerJoin(string gamerTag)
        {
            chatBox.Say(gamerTag + " has joined the room.");
        }


        void OnGamerLeave(string gamerTag)
        {
            chatBox.Say(gamerTag + " has left the room.");
        }

        
        protected override GameScreen ScreenToLoad()
        {
            return null;
        }

        #region Updates and Server Disconnects
        protected override void ChildUpdate(GameTime gameTime)
        {
            PopUpManager.DisplayFirstTimeOnly(PopUpManager.ScreenId.Online);

            base.ChildUpdate(gameTime);
            
            // In XNA the network session must be updated every frame for its packets and gamer
            // events to be processed.
            LobbyObject.NetworkSession.Update();
        }

        #endregion

        #region Update and HandleInput (and Back)

        protected override void ChildForceUpdate(GameTime gameTime)
        {
            // Repositioning runs once per request because the flag is cleared right after.
            if (recalculateFlag)
            {
                //Player List
                lobbyObject.PositionX = PlayerListDefaultX;

                //Chat Box
                chatBox.RecalculatePosition();

                //Text
                Text.SetPosition(TextPosition);

                //Set back to false
                recalculateFlag = false;
            }

            // Each flag is cleared inside the loop, so with several local gamers only the first
            // one sends that request. Starting a jam sets RealTimeJamming before the request goes
            // out, and stopping clears it before the stop is sent.
            foreach (LocalNetworkGamer gamer in lobbyObject.LocalGamers)
            {
                if (sendSongShareRequest)
                {
                    packetManager.SendSongShareRequest(gamer, sendSongRecipient);
                    sendSongShareRequest = false;
                }
              
                if (realTimeJamRequest)
                {
                    RealTimeJamming = true;
                    packetManager.SendJamRequest(gamer);
                    realTimeJamRequest = false;
                }

                if (StopJamFlag)
                {
                    RealTimeJamming = false;
                    packetManager.SendJamStop(gamer);
                    StopJamFlag = false;
                }
            }


            #region Draw And Update Components
            // The editors update before incoming packets are read, so data received this frame is
            // seen by them on the next update.
            DrawManager.Update(gameTime);
            recordingEditor.Update(gameTime);
            playbackEditor.Update(gameTime);
            #endregion

            #region Update Packets
            foreach (LocalNetworkGamer gamer in lobbyObject.LocalGamers)
            {
                packetManager.ReadIncomingPackets(gamer);
            }
            #endregion

        }

        /// <summary>
        /// Back in the Editing Space only switches to the Sharing Space; it does not leave the
        /// screen.
        /// </summary>
        protected override void OnBackPressed()
        {
            currentScreenSpace = ScreenSpace.SharingSpace;
            Text.DisplayMessage("Your Sharing Space is now active.");
        }

        protected override void JoinCheck(CalypsoEngine.GameStateManagement.InputState input)
        {
            PlayerIndex index = PlayerIndex.One;

            // IsNewButtonPress writes the pad that pressed Start into index.
            bool isOpen =
                input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out index, true);


            if (isOpen)
            {
                SignedInGamer gamer = Functions.SignedInGamerAt(index);
                // The pad is activated for a missing signed-in gamer, a guest, or a profile
                // allowed online sessions. Any other profile gets a notice telling the player to
                // sign it out.
                if (gamer == null || gamer.IsGuest || gamer.Privileges.AllowOnlineSessions)
                {
                    CalypsoEngine.GameStateManagement.InputState.IsActive[(int)index] = true;
                    
                    Text.DisplayMessage(
                        Functions.GetGamertag(index) + " has joined in!");
                 
                }
                else
                {
                    string gamerTag = gamer.Gamertag;
                    ScreenManager.AddNotificationBox(
                        gamerTag + " does not have an Xbox LIVE Gold membership.\n\nYou must sign "
                        + gamerTag + " out of Controller " + index + " to use\nController " + index + ".");
                }
            }
        }

        protected override void ChildHandleInput(CalypsoEngine.GameStateManagement.InputState input)
        {
            // In the Editing Space the base input handling runs and this method returns early, so
            // the controls below work only in the Sharing Space.
            if (currentScreenSpace == ScreenSpace.EditingSpace)
            {
                base.ChildHandleInput(input);
                return;
            }

            playbackEditor.HandleInput(input, ControllingPlayer);

            PlayerIndex? playerIndex = ControllingPlayer;
            PlayerIndex index = PlayerIndex.One;


            // Y opens the chat keyboard. If the Guide is already showing, the request waits in
            // keyboardRequested.
            if (input.IsNewButtonPress(Buttons.Y, playerIndex, out index))
            {
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                {
                    ShowKeyboard(index);
                }
                else
                {
                    keyboardRequested = index;
                }
            }

            if (input.IsNewButtonPress(Buttons.X, playerIndex, out index))
            {
                OnSaveSharedSong();
            }
            if (input.IsNewButtonPress(Buttons.B, playerIndex, out index))
            {
                OnCopySelected();
            }
            if (input.IsNewButtonPress(Buttons.Back, playerIndex, out index))
            {
                currentScreenSpace = ScreenSpace.EditingSpace;
                Text.DisplayMessage("Your Editing Space is now active.");
            }


            //server stuff below
            if (playbackEditor.NothingToPlayback)
            {
                // This notice is raised whenever playbackEditor reports NothingToPlayback during
                // Sharing Space input.
                ScreenManager.AddNotificationBox("Nothing to playback.  Someone must\n"
                    + "send you a recording to playback here.");
            }

            // A deferred keyboard request is served once the Guide is gone, then cleared.
            if (keyboardRequested.HasValue && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                ShowKeyboard(keyboardRequested.Value);
                keyboardRequested = null;
            }
        }

        void OnCopySelected()
        {
            // With no received song, or an empty one, a notice is shown and no confirmation dialog
            // opens.
            if (playbackEditor.Song == null || playbackEditor.Song.IsEmpty)
            {
                ScreenManager.AddNotificationBox("Nothing to copy.  Someone must send\n"
                    + "you a recording first.");
                return;
            }

            string message = "Copy recording to your Editing Space?";

            // The overwrite warning is added only when the Editing Space already holds a non-empty
            // song.
            if (JamStudio.Recording.RecordingEditor.Song != null &&
                !JamStudio.Recording.RecordingEditor.Song.IsEmpty)
            {
                message += "  \nThis will overwrite your current recording.";
            }

            ScreenManager.AddMessageBox(message,
                                        OnCopyAccepted, ControllingPlayer);
        }

        void OnCopyAccepted(object sender, PlayerIndexEventArgs e)
        {
            editingSpaceSongName = shareSpaceSongName;
            // The result of playbackEditor.Song.Copy() goes to RecordingEditor.SetSong. The shared
            // song name is taken over as well, and the view switches to the Editing Space.
            JamStudio.Recording.RecordingEditor.SetSong(playbackEditor.Song.Copy());
            Text.DisplayMessage("recording copied to your Editing Space.");
            currentScreenSpace = ScreenSpace.EditingSpace;
        }

        void OnSaveSharedSong()
        {
            SaveLoadManager.OnSaveDownloadedSong(this);
        }

        void ShowKeyboard(PlayerIndex playerIndex)
        {
            // The keyboard opens asynchronously, and OnChatTextEntered receives the result.
            Guide.BeginShowKeyboardInput(playerIndex, "", "Enter chat text:", "",
                                         OnChatTextEntered, null);
        }

        void OnChatTextEntered(IAsyncResult result)
        {
            // EndShowKeyboardInput returns null when the user cancels, so only text that was
            // actually entered is sent.
            string text = Guide.EndShowKeyboardInput(result);

            if (text != null)
            {
                packetManager.SendChat(text);
            }
        }

        public void HandleMenuCancel(LocalNetworkGamer gamer)
        {
            // The gamer's controller index decides which local player leaves the session.
            PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;
            // Tell the networked game you want to leave.
            NetworkSessionComponent.LeaveSession(ScreenManager,
                                                 playerIndex);
        }

        #endregion

        #region Draw

        protected override void ChildDraw(GameTime gameTime)
        {
            graphicsDevice.Clear(Color.CornflowerBlue);

            // Waveform data from both editors is combined. The recording editor's list comes
            // first, and the playback editor's chunks are appended to it when both are playing.
            List<byte[]> audioStreamedContent = null;
            if (recordingEditor.PlaybackManager.IsPlaying)
            {
                audioStreamedContent = ((PlaybackManagerMic)recordingEditor.PlaybackManager).GetWaveformData();
            }

            if (playbackEditor.PlaybackManager.IsPlaying)
            {
                List<byte[]> content = ((PlaybackManagerMic)playbackEditor.PlaybackManager).GetWaveformData();

                if(audioStreamedContent == null)
                {
                    audioStreamedContent = content;
                }
                else
                {
                    audioStreamedContent.AddRange(content);
                }
            }

            DrawManager.Draw(audioStreamedContent, gameTime);

            // hideInterface suppresses the chat, lobby, editors and status text. The background
            // and DrawManager output are still drawn.
            if (!hideInterface)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                chatBox.Draw(ScreenManager.SpriteBatch);
                lobbyObject.Draw(gameTime, ScreenManager.SpriteBatch);

                string editingSpaceHeader = "Editing Space";
                string sharingSpaceHeader = "Sharing Space";

                #region Drawing Editing and Boundary Space
                // Draw order puts the active space's editor first (flag true) and the other one
                // dimmed (flag false). Status text is drawn between them.
                if (currentScreenSpace == ScreenSpace.EditingSpace)
                {
                    recordingEditor.Draw(spriteBatch, gameTime, true, editingSpaceHeader, editingSpaceSongName);

                    Text.Draw(spriteBatch, gameTime);

                    playbackEditor.Draw(ScreenManager.SpriteBatch,
                        gameTime, false, sharingSpaceHeader, shareSpaceSongName);
                }
                else //currentScreenSpace = ScreenSpace.SharingSpace
                {
                    playbackEditor.Draw(ScreenManager.SpriteBatch,
                        gameTime, true, sharingSpaceHeader, shareSpaceSongName);

                    Text.Draw(spriteBatch, gameTime);

                    recordingEditor.Draw(spriteBatch, gameTime, false, editingSpaceHeader, editingSpaceSongName);
                }
                #endregion
            }

        }

        #endregion

        public override void ExitScreen()
        {
            // Clearing the flag unhooks SendNote from both drum-hit sources before the screen
            // closes.
            if (RealTimeJamming)
            {
                RealTimeJamming = false;
            }

            // The status text goes back to its default position for other screens.
            Text.UseDefaultPosition();

            // The presence mode is reset only when a local gamer is still in the session.
            if (LobbyObject.NetworkSession.LocalGamers.Count > 0)
            {
                LobbyObject.NetworkSession.LocalGamers[0].SignedInGamer.Presence.PresenceMode =
                    GamerPresenceMode.None;
            }
            base.ExitScreen();
        } 
    }
}
