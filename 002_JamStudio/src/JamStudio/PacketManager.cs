/*
 * Carries all peer-to-peer traffic of the online music room over an XNA network session: chat
 * lines, jam invitations, live drum notes and shared recordings. Every outgoing message goes
 * through one shared PacketWriter, which gets a TransmissionType integer first and then that
 * type's fields. ReadIncomingPackets reads the same integer to dispatch each incoming packet. A
 * recording share is a handshake: SendRequest, then AcceptRequest, then SongStart carrying the
 * first chunk, after which the receiver asks with RequestPiece for each further SongPiece until it
 * answers RecordingReceived. The songSend and songReceive cursors and the isSending and
 * isReceiving flags allow one outgoing and one incoming recording at a time, and either side can
 * abort with SendCancelled or ReceiveCancelled.
 */
using System;
using System.Linq;
using JamStudio.Recording;

using CalypsoHelper;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoEngine.GameStateManagement;

namespace JamStudio
{
    internal class PacketManager
    {
        /// <summary>
        /// Static, so every PacketManager writes into the same buffer; each Send method must fill
        /// and send (or discard) a whole message before another one starts, or the two would go out
        /// merged in one packet.
        /// </summary>
        private static PacketWriter packetWriter = new PacketWriter();
        /// <summary>
        /// Refilled by ReceiveData for every packet; the handlers must read fields in exactly the
        /// order the matching Send method wrote them.
        /// </summary>
        private PacketReader packetReader = new PacketReader();
        /// <summary>
        /// Passed as the delay argument to every confirmation prompt this class opens.
        /// </summary>
        private double promptDelay = 1.0;
        private NetworkStateManagement.ChatBox chatBox;
        private ScreenManager ScreenManager;
        private NetworkStateManagement.LobbyObject lobbyObject;
        private PlayerIndex? ControllingPlayer;

        /// <summary>
        /// Total recording size in megabytes as text, set by SendSong on the sender and read from
        /// SongStart on the receiver, and shown in the progress lines.
        /// </summary>
        private string fileSize;
        /// <summary>
        /// Audio bytes per packet. Both peers split segments with this same value, which is how the
        /// receiver knows where a packet's audio ends; the per-segment header fields do not count
        /// against it.
        /// </summary>
        private int maxPacketSize = 100000;

        /// <summary>
        /// Sample rate range accepted by DynamicSoundEffectInstance.
        /// </summary>
        private const int MinSampleRate = 8000;
        private const int MaxSampleRate = 48000;
        /// <summary>
        /// Chat entry id of the current transfer's progress line, or -1 when none has been posted
        /// yet.
        /// </summary>
        private int progressChatId = -1;

        /// <summary>
        /// Cursor over a mic recording in transfer. On the sending side audioSegmentNum is the
        /// index of the segment being written; on the receiving side it holds the segment count
        /// announced in SongStart.
        /// </summary>
        private struct SongInTransit
        {
            public SongSaveMic song;
            public int audioSegmentNum;
            /// <summary>
            /// Offset into the current segment's audio data; 0 means the next read or write begins
            /// with that segment's header.
            /// </summary>
            public int currentByte;
            /// <summary>
            /// Packets of audio handled so far, used only for the progress text.
            /// </summary>
            public int packetCounter;
            /// <summary>
            /// Peer at the other end; pieces from, or piece requests by, anyone else are answered
            /// with a cancel.
            /// </summary>
            public string gamerTag;
        }
        /// <summary>
        /// Separate send and receive cursors let a peer send one recording while receiving another.
        /// </summary>
        private SongInTransit songSend;

        private SongInTransit songReceive;

        /// <summary>
        /// Segment being reassembled; kept in a field because a segment's bytes can span several
        /// packets.
        /// </summary>
        private AudioSegment audioSegmentBuffer;
        /// <summary>
        /// Byte length announced in the segment header, compared with currentByte to know how much
        /// is still to come.
        /// </summary>
        private int audioSegmentSize;

        /// <summary>
        /// Gamertag of the most recent share requester; accepting any share prompt replies to this
        /// one.
        /// </summary>
        private string senderGamerTag;
        /// <summary>
        /// isSending is set by SendSong for mic recordings and cleared when the last segment is
        /// written or a cancel arrives; isReceiving spans a receive the same way.
        /// </summary>
        private bool isSending = false;
        private bool isReceiving = false;

        internal PacketManager(NetworkStateManagement.LobbyObject lobbyObject,
                                NetworkStateManagement.ChatBox chatBox,
                                ScreenManager screenManager,
                                PlayerIndex? controllingPlayer)
        {
            this.lobbyObject = lobbyObject;
            this.chatBox = chatBox;
            this.ScreenManager = screenManager;
            this.ControllingPlayer = controllingPlayer;
        }

        /// <summary>
        /// Message id written as an Int32 at the start of every packet; the numeric values must
        /// agree on both peers.
        /// </summary>
        private enum TransmissionType {
            SendRequest,
            AcceptRequest,
            SongStart,
            SongPiece,
            RequestPiece,
            RecordingReceived,
            SendCancelled,
            ReceiveCancelled,
            ChatText,
            JamRequest,
            JamAccept,
            JamStop,
            Note,
        }

        /// <summary>
        /// Live note for real-time jamming, broadcast with SendDataOptions.None, so delivery and
        /// order are not guaranteed. The field order cue, anim, vol matches ReceiveNote.
        /// </summary>
        internal void SendNote(string cue, int anim, float vol)
        {
            packetWriter.Write((Int32)TransmissionType.Note);
            packetWriter.Write(cue);
            packetWriter.Write(anim);
            packetWriter.Write(vol);
            lobbyObject.LocalGamers[0].SendData(packetWriter, SendDataOptions.None);
        }

        /// <summary>
        /// Broadcasts the line prefixed with the local gamertag and then echoes it locally, because
        /// ReadIncomingPackets drops packets whose sender is local.
        /// </summary>
        internal void SendChat(string chatText)
        {
            chatText = lobbyObject.LocalGamers[0].Gamertag.ToString() + ": " + chatText;
            packetWriter.Write((Int32)TransmissionType.ChatText);
            packetWriter.Write(chatText);
            lobbyObject.LocalGamers[0].SendData(packetWriter, SendDataOptions.Chat);
            chatBox.Say(chatText);
        }

        internal void SendJamRequest(LocalNetworkGamer gamer)
        {
            //Id first, then sender gamertag
            packetWriter.Write((Int32)TransmissionType.JamRequest);
            packetWriter.Write(gamer.Gamertag);
            gamer.SendData(packetWriter, SendDataOptions.ReliableInOrder);
            chatBox.Say("You have sent a jam request.");
        }

        /// <summary>
        /// The "now jamming" line is posted for every request; a prompt to join opens only while
        /// real-time jamming is still off here.
        /// </summary>
        private void OnReceiveJamRequest(string gamerTag)
        {
            chatBox.Say(gamerTag + " is now jamming in real-time.");
            if (!JamStudioOnlineScreen.OnlineMusicRoom.RealTimeJamming)
            {
                string promptString = gamerTag + " wants to jam in real-time with you.";
                chatBox.Say(promptString);
                ScreenManager.AddMessageBox(promptString, promptDelay, OnAcceptJamRequest, ControllingPlayer);
            }
        }

        /// <summary>
        /// Confirmation handler for the jam prompt: turns jamming on locally and broadcasts
        /// JamAccept, which other peers only show as a chat line.
        /// </summary>
        private void OnAcceptJamRequest(object sender, PlayerIndexEventArgs e)
        {
            JamStudioOnlineScreen.OnlineMusicRoom.RealTimeJamming = true;
            chatBox.Say("You are now jamming in real-time.");

            SendJamAccept();
        }

        internal void SendJamAccept()
        {
            //Id first, then sender gamertag
            packetWriter.Write((Int32)TransmissionType.JamAccept);
            packetWriter.Write(lobbyObject.LocalGamers[0].Gamertag);
            lobbyObject.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder);
        }

        internal void SendJamStop(LocalNetworkGamer gamer)
        {
            //Id first, then sender gamertag
            packetWriter.Write((Int32)TransmissionType.JamStop);
            packetWriter.Write(gamer.Gamertag);
            gamer.SendData(packetWriter, SendDataOptions.ReliableInOrder);
            chatBox.Say("You have stopped real-time jamming.");
        }

        /// <summary>
        /// A null recipient broadcasts the request to everyone in the session. While a mic
        /// recording is still being sent, the user is asked first; confirming clears isSending,
        /// sends SendCancelled to the current recipient and calls this method again, which then
        /// takes the first branch.
        /// </summary>
        internal void SendSongShareRequest(LocalNetworkGamer senderGamer, NetworkGamer recipientGamer)
        {
            if (!isSending)
            {
                //Id first, then sender gamertag, then song name
                packetWriter.Write((Int32)TransmissionType.SendRequest);
                packetWriter.Write(senderGamer.Gamertag);
                packetWriter.Write(JamStudioOnlineScreen.OnlineMusicRoom.editingSpaceSongName);
                if (recipientGamer == null)
                {
                    senderGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder);
                    chatBox.Say("You have sent a recording share request to everyone.");
                }
                else
                {
                    senderGamer.SendData(packetWriter, SendDataOptions.ReliableInOrder, recipientGamer);
                    chatBox.Say("You have sent a recording share request to " + recipientGamer.Gamertag + ".");
                }
            }
            else
            {
                ScreenManager.AddMessageBox(
                    "You are currently sending a recording.\nSending a new share request will cancel this transfer.\n\nContinue?",
                    (e, m) => {
                        isSending = false;
                        packetWriter.Write((Int32)TransmissionType.SendCancelled);
                        SendData(songSend.gamerTag);
                        chatBox.Say("Send cancelled by " + senderGamer.Gamertag);
                        SendSongShareRequest(senderGamer, recipientGamer);
                    },
                    ControllingPlayer);
            }
        }

        /// <summary>
        /// Remembers the requester in senderGamerTag so OnAcceptSongShareRequest knows whom to
        /// answer; the prompt warns when accepting would abort a receive in progress.
        /// </summary>
        private void OnReceiveSongShareRequest(string gamerTag, string songName)
        {
            senderGamerTag = gamerTag;
            string stringToSay = gamerTag + " wants to send you the recording \"" + songName + "\".";
            chatBox.Say(stringToSay);

            string promptString = gamerTag + " wants to send you\nthe recording \"" + songName + "\".";

            if (isReceiving)
                promptString += "\n\n(You are currently receiving a recording.\n Accepting a new share request will cancel this transfer.)";

            MessageBoxScreen confirmMessageBox = new MessageBoxScreen(promptString, true, promptDelay);
            confirmMessageBox.Accepted += OnAcceptSongShareRequest;
            ScreenManager.AddScreen(confirmMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// First aborts any running receive by sending ReceiveCancelled to its sender. Then it
        /// answers the requester with AcceptRequest carrying the local gamertag, which makes that
        /// side call SendSong. Resetting progressChatId makes the new transfer post a fresh
        /// progress line.
        /// </summary>
        internal void OnAcceptSongShareRequest(object sender, PlayerIndexEventArgs e)
        {
            if (isReceiving)
            {
                isReceiving = false;
                packetWriter.Write((Int32)TransmissionType.ReceiveCancelled);
                SendData(songReceive.gamerTag);
                chatBox.Say("Receive cancelled by " + lobbyObject.LocalGamers[0].Gamertag);
            }

            //Id first, then recipient gamertag
            packetWriter.Write((Int32)TransmissionType.AcceptRequest);
            packetWriter.Write(lobbyObject.LocalGamers[0].Gamertag);
            SendData(senderGamerTag);
            chatBox.Say("Receiving recording...");
            progressChatId = -1;
        }

        /// <summary>
        /// Bytes to decimal megabytes with one decimal place, e.g. 2,345,678 bytes gives "2.3".
        /// </summary>
        string FormatFileSize(int byteSize)
        {
            return (Math.Round(byteSize / 1000000.0, 1)).ToString();
        }

        /// <summary>
        /// Answers an AcceptRequest. Drum recordings go out whole in this one packet as note
        /// records that ReceiveSong reads back in the same order. Mic recordings set up songSend,
        /// write the size text and segment count, then as much audio as one packet holds; the rest
        /// follows one RequestPiece at a time. For any other type only a message is shown, and the
        /// packet still goes out with just the id and the name.
        /// </summary>
        private void SendSong(string gamerTag)
        {
            //Id first, then name, then file size, then song
            packetWriter.Write((Int32)TransmissionType.SongStart);
            packetWriter.Write(JamStudioOnlineScreen.OnlineMusicRoom.editingSpaceSongName + " by " + lobbyObject.LocalGamers[0].Gamertag);
            ISongSave song = RecordingEditor.Song;

            if (song is SongSaveDrum)
            {
                foreach (SongSaveDrum.NoteEntry note in ((SongSaveDrum)song).NotesList)
                {
                    packetWriter.Write(note.note);
                    packetWriter.Write(note.animation);
                    packetWriter.Write(note.time);
                    packetWriter.Write(note.volume);
                }
            }
            else if (song is SongSaveMic)
            {
                isSending = true;

                fileSize = FormatFileSize(song.Size);
                songSend = new SongInTransit();
                songSend.song = (SongSaveMic)song;
                songSend.audioSegmentNum = 0;
                songSend.currentByte = 0;
                songSend.packetCounter = 0;
                songSend.gamerTag = gamerTag;

                packetWriter.Write(fileSize);
                packetWriter.Write(songSend.song.songSegmentList.Count);

                WriteSongToPacket();
            }
            else
            {
                Text.DisplayMessage("SendSong not implemented for " + song.GetType().ToString());
            }

            SendData(gamerTag);
        }

        /// <summary>
        /// Progress estimate that assumes every packet carried a full maxPacketSize of audio, e.g.
        /// 7 packets gives 7 × 100000 / 1000000 = "0.7".
        /// </summary>
        string PacketCountToMB(int packetCounter)
        {
            return ((packetCounter * maxPacketSize) / 1000000.0).ToString();
        }

        /// <summary>
        /// Keeps one progress line per transfer by editing it in place; when UpdateMessage reports
        /// the entry can no longer be updated, a new line is posted and its id kept instead.
        /// </summary>
        void UpdateProgressMessage(string progressMessage)
        {
            if (progressChatId == -1)
                progressChatId = chatBox.Say(progressMessage);
            else
            {
                bool sayNewMessage = !chatBox.UpdateMessage(progressChatId, progressMessage);
                if (sayNewMessage)
                    progressChatId = chatBox.Say(progressMessage);
            }
        }

        /// <summary>
        /// Handles RequestPiece. Only the peer named in songSend gets more audio, and only while a
        /// send is running. Anyone else, or a request after the send finished or was cancelled,
        /// gets SendCancelled, which clears isReceiving on their side. The counter is raised first,
        /// so the first request reports the SongStart packet as 0.1 MB sent.
        /// </summary>
        private void SendPiece(string gamerTag)
        {
            if (isSending && gamerTag == songSend.gamerTag)
            {
                songSend.packetCounter++;

                string progressMessage = string.Format("{0} MB of {1} MB sent...", PacketCountToMB(songSend.packetCounter), fileSize);
                UpdateProgressMessage(progressMessage);

                packetWriter.Write((Int32)TransmissionType.SongPiece);
                WriteSongToPacket();
                SendData(gamerTag);
            }
            else
            {
                packetWriter.Write((Int32)TransmissionType.SendCancelled);
                SendData(gamerTag);
            }
        }

        /// <summary>
        /// Fills the packet with up to maxPacketSize audio bytes from songSend's cursor. A segment
        /// whose currentByte is 0 first gets a header of id, time, sample rate and data length. Its
        /// remaining bytes go out whole if they fit in the space left; otherwise only enough to
        /// fill the packet, and currentByte records where to resume. Example with segments of
        /// 250000 and 40000 bytes: packet 1 carries header 1 and bytes 0–99999, packet 2 bytes
        /// 100000–199999, packet 3 the last 50000 bytes, header 2 and all 40000 bytes, ending the
        /// song.
        /// </summary>
        private void WriteSongToPacket()
        {
            bool fillPacket = false;
            int bytesInPacket = 0;

            do {
                AudioSegment audioSegment = songSend.song.songSegmentList[songSend.audioSegmentNum];
                if (songSend.currentByte == 0)
                {
                    packetWriter.Write(audioSegment.id);
                    packetWriter.Write(audioSegment.time);
                    packetWriter.Write(audioSegment.sampleRate);
                    packetWriter.Write(audioSegment.audioData.Length);
                }
                if (audioSegment.audioData.Length - songSend.currentByte <= maxPacketSize - bytesInPacket)
                {
                    // Byte arrays are written raw without a length prefix; the receiver gets the
                    // count from the header and maxPacketSize.
                    packetWriter.Write(audioSegment.audioData.ToList().GetRange(songSend.currentByte, audioSegment.audioData.Length - songSend.currentByte).ToArray());

                    //Song End
                    if (songSend.audioSegmentNum >= songSend.song.songSegmentList.Count - 1)
                    {
                        // Last segment written: the packet ends here even if not full, and
                        // isSending drops so SendPiece answers any further request with
                        // SendCancelled.
                        fillPacket = true;
                        isSending = false;
                    }
                    else //Not song end
                    {
                        bytesInPacket += audioSegment.audioData.Length - songSend.currentByte;  //Add current amount to number of bytes in packet
                        songSend.audioSegmentNum++;
                        songSend.currentByte = 0;
                        // A segment that ends exactly on the limit closes the packet, and the next
                        // packet then starts with the following segment's header.
                        if (bytesInPacket == maxPacketSize)
                            fillPacket = true;
                    }
                }
                else
                {
                    // Exactly the space left, so the packet totals maxPacketSize audio bytes and
                    // the receiver can compute the same split.
                    packetWriter.Write(audioSegment.audioData.ToList().GetRange(songSend.currentByte, maxPacketSize-bytesInPacket).ToArray());
                    songSend.currentByte += maxPacketSize - bytesInPacket;
                    fillPacket = true;
                }
            }
            while (!fillPacket);
        }

        /// <summary>
        /// Reads cue, anim and vol in SendNote's order, then plays and records the note, but only
        /// while real-time jamming is on here; otherwise the packet is ignored.
        /// </summary>
        private void ReceiveNote()
        {
            if (JamStudioOnlineScreen.OnlineMusicRoom.RealTimeJamming)
            {
                string cue = packetReader.ReadString();
                int anim = packetReader.ReadInt32();
                float vol = packetReader.ReadSingle();
                Audio.PlayCue(cue, vol);
                Recorder.RecordDrumNote(cue, anim, vol);

                //If record do the thingie.
                if (CalypsoEngine.Recorder.IsRecording)
                {
                    // While recording, also marks the note on the editor's time bar at the
                    // recorder's current time.
                    RecordingEditor.TimeBarAddNote(CalypsoEngine.Recorder.RecorderTimer.GetTime().TotalSeconds);
                }
            }
        }

        /// <summary>
        /// Handles SongStart. The format is chosen from the local GameConstants save type, not from
        /// anything in the packet, so both peers must use the same type. Drum packets hold all
        /// notes and are read to the end of the packet; mic packets start songReceive with the
        /// announced segment count and read the first chunk.
        /// </summary>
        private void ReceiveSong(NetworkGamer sender)
        {
            JamStudioOnlineScreen.OnlineMusicRoom.shareSpaceSongName = packetReader.ReadString();
            Type saveType = GameConstants.Instance().SaveType;

            if (saveType == typeof(SongSaveDrum))
            {
                ISongSave song = (ISongSave)CalypsoHelper.Functions.CreateInstance(saveType);

                while (packetReader.Position < packetReader.Length)
                {
                    SongSaveDrum.NoteEntry note = new SongSaveDrum.NoteEntry();
                    note.note = packetReader.ReadString();
                    note.animation = packetReader.ReadInt32();
                    note.time = packetReader.ReadDouble();
                    note.volume = packetReader.ReadSingle();
                    ((SongSaveDrum)song).NotesList.Add(note);
                }

                JamStudioOnlineScreen.OnlineMusicRoom.playbackEditor.SetSong(song, true);
                JamStudioOnlineScreen.OnlineMusicRoom.currentScreenSpace = JamStudioOnlineScreen.OnlineMusicRoom.ScreenSpace.SharingSpace;
            }
            else if (saveType == typeof(SongSaveMic))
            {
                isReceiving = true;

                songReceive = new SongInTransit();
                songReceive.song = new SongSaveMic();
                songReceive.gamerTag = sender.Gamertag;

                fileSize = packetReader.ReadString();
                // Holds the total segment count here, which ReadSongFromPacket compares with the
                // segments collected so far.
                songReceive.audioSegmentNum = packetReader.ReadInt32();
                songReceive.currentByte = 0;
                songReceive.packetCounter = 0;

                ReadSongFromPacket(sender);
            }
            else
            {
                Text.DisplayMessage("Receiving song not implemented for " + saveType.ToString());
            }
        }

        /// <summary>
        /// Pieces are accepted only from the gamer whose SongStart began this receive; a piece from
        /// anyone else gets ReceiveCancelled back, which makes that sender stop.
        /// </summary>
        private void ReceivePiece(NetworkGamer sender)
        {
            if (songReceive.gamerTag == sender.Gamertag)
            {
                ReadSongFromPacket(sender);
            }
            else
            {
                packetWriter.Write((Int32)TransmissionType.ReceiveCancelled);
                SendData(sender);
            }
        }

        /// <summary>
        /// Stops the receive and tells the sender, whose ReadIncomingPackets then clears isSending.
        /// </summary>
        private void CancelReceive(NetworkGamer sender)
        {
            isReceiving = false;
            packetWriter.Write((Int32)TransmissionType.ReceiveCancelled);
            SendData(sender);
            chatBox.Say("Receive cancelled by " + lobbyObject.LocalGamers[0].Gamertag);
        }

        /// <summary>
        /// Mirror of WriteSongToPacket: reads headers and audio with the same maxPacketSize split
        /// until the packet is exhausted, appending each completed segment to songReceive.song. A
        /// segment cut at the packet end stays in audioSegmentBuffer, with currentByte marking how
        /// much has arrived. When the collected count reaches the announced count,
        /// RecordingReceived is sent; otherwise the next piece is requested. The song received so
        /// far goes to the playback editor after every packet.
        /// </summary>
        private void ReadSongFromPacket(NetworkGamer sender)
        {
            int bytesInPacket = 0;

            // A negative announced count can never be reached, so the receive is cancelled at
            // once.
            if (songReceive.audioSegmentNum < 0)
            {
                CancelReceive(sender);
                return;
            }

            while (packetReader.Position < packetReader.Length)
            {
                if (songReceive.currentByte == 0)
                {
                    audioSegmentBuffer = new AudioSegment();
                    audioSegmentBuffer.audioData = new byte[0];

                    audioSegmentBuffer.id = packetReader.ReadInt32();
                    audioSegmentBuffer.time = packetReader.ReadDouble();
                    audioSegmentBuffer.sampleRate = packetReader.ReadInt32();
                    audioSegmentSize = packetReader.ReadInt32();

                    // Length must be non-negative and even (a whole number of 16-bit samples), and
                    // the rate must lie in the range DynamicSoundEffectInstance accepts; otherwise
                    // the transfer is cancelled before any audio is read.
                    if (audioSegmentSize < 0 || audioSegmentSize % 2 != 0 ||
                        audioSegmentBuffer.sampleRate < MinSampleRate || audioSegmentBuffer.sampleRate > MaxSampleRate)
                    {
                        CancelReceive(sender);
                        return;
                    }
                }

                if (audioSegmentSize - songReceive.currentByte <= maxPacketSize - bytesInPacket)
                {
                    // The rest of the segment fits in this packet, so it is read and stored, and
                    // currentByte returns to 0 so the next pass reads a header.
                    audioSegmentBuffer.audioData = audioSegmentBuffer.audioData.ToList().Concat(packetReader.ReadBytes(audioSegmentSize - songReceive.currentByte)).ToArray();
                    bytesInPacket += audioSegmentSize - songReceive.currentByte;

                    songReceive.song.songSegmentList.Add(audioSegmentBuffer);

                    songReceive.currentByte = 0;
                }
                else
                {
                    // Only the bytes left in this packet belong to the segment; currentByte
                    // records the progress for the next SongPiece.
                    audioSegmentBuffer.audioData = audioSegmentBuffer.audioData.ToList().Concat(packetReader.ReadBytes(maxPacketSize - bytesInPacket)).ToArray();
                    songReceive.currentByte += maxPacketSize - bytesInPacket;
                }
            }

            if (songReceive.audioSegmentNum == songReceive.song.songSegmentList.Count)
            {
                chatBox.Say("You have received a recording.");
                packetWriter.Write((Int32)TransmissionType.RecordingReceived);
                SendData(sender);

                isReceiving = false;
            }
            else if (isReceiving)
            {
                // Only reached while isReceiving is set, so a receive cancelled by either side
                // stops asking for pieces.
                songReceive.packetCounter++;

                string progressMessage = string.Format("{0} MB of {1} MB received...", PacketCountToMB(songReceive.packetCounter), fileSize);
                UpdateProgressMessage(progressMessage);

                packetWriter.Write((Int32)TransmissionType.RequestPiece);
                SendData(sender);
            }

            // Runs after every packet that gets past the checks above, so the editor holds the
            // segments received so far; false is passed as resetPosition.
            JamStudioOnlineScreen.OnlineMusicRoom.playbackEditor.SetSong(songReceive.song, false);
        }

        /// <summary>
        /// Sends the buffered message to one gamer. If SendData throws, the buffer is emptied so
        /// the failed message is not sent along with the next one, and false is returned.
        /// </summary>
        private bool SendData(NetworkGamer recipient)
        {
            try
            {
                lobbyObject.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder, recipient);
                return true;
            }
            catch (Exception)
            {
                packetWriter.BaseStream.SetLength(0);
                return false;
            }
        }

        /// <summary>
        /// Finds the recipient by gamertag among the session's remote gamers; if that gamer has
        /// left, the buffered message is discarded instead of being prefixed to the next one.
        /// </summary>
        private void SendData(string gamerTag)
        {
            NetworkGamer recipient = null;
            foreach (NetworkGamer gamer in NetworkStateManagement.LobbyObject.NetworkSession.RemoteGamers)
                if (gamer.Gamertag == gamerTag)
                {
                    recipient = gamer;
                    break;
                }

            if (recipient != null)
                lobbyObject.LocalGamers[0].SendData(packetWriter, SendDataOptions.ReliableInOrder, recipient);
            else
                packetWriter.BaseStream.SetLength(0);
        }

        /// <summary>
        /// Drains every packet queued for this local gamer. Packets from local gamers are skipped,
        /// which is why SendChat echoes its own line. The leading Int32 selects the handler, and an
        /// id matching no branch is ignored.
        /// </summary>
        internal void ReadIncomingPackets(LocalNetworkGamer gamer)
        {
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);

                if (!sender.IsLocal)
                {
                    TransmissionType transmissionType = (TransmissionType)packetReader.ReadInt32();

                    if (transmissionType == TransmissionType.ChatText)
                    {
                        string chatText = packetReader.ReadString();
                        chatBox.Say(chatText);
                    }
                    else if (transmissionType == TransmissionType.SendRequest)
                    {
                        string senderGamerTag = packetReader.ReadString();
                        string songName = packetReader.ReadString();
                        OnReceiveSongShareRequest(senderGamerTag, songName);
                    }
                    else if (transmissionType == TransmissionType.AcceptRequest)
                    {
                        string recipientGamerTag = packetReader.ReadString();
                        // For mic recordings SendSong sets isSending and sends the first chunk
                        // before the chat line appears; progressChatId is reset afterwards so the
                        // first RequestPiece posts a new progress line.
                        SendSong(recipientGamerTag);
                        string stringToSay = recipientGamerTag + " has accepted your send request. Sending recording...";
                        chatBox.Say(stringToSay);
                        progressChatId = -1;
                    }
                    else if (transmissionType == TransmissionType.SongStart)
                    {
                        ReceiveSong(sender);
                    }
                    else if (transmissionType == TransmissionType.RequestPiece)
                    {
                        SendPiece(sender.Gamertag);
                    }
                    else if (transmissionType == TransmissionType.SongPiece)
                    {
                        ReceivePiece(sender);
                    }
                    else if (transmissionType == TransmissionType.SendCancelled)
                    {
                        chatBox.Say("Send cancelled by " + sender.Gamertag);
                        // The sender gave up, so no more RequestPiece packets go out; the partial
                        // song stays with the editor.
                        isReceiving = false;
                    }
                    else if (transmissionType == TransmissionType.ReceiveCancelled)
                    {
                        chatBox.Say("Receive cancelled by " + sender.Gamertag);
                        // The receiver gave up, so SendPiece answers any further request with
                        // SendCancelled.
                        isSending = false;
                    }
                    else if (transmissionType == TransmissionType.JamRequest)
                    {
                        string senderGamerTag = packetReader.ReadString();
                        OnReceiveJamRequest(senderGamerTag);
                    }
                    else if (transmissionType == TransmissionType.JamAccept)
                    {
                        string senderGamerTag = packetReader.ReadString();
                        chatBox.Say(senderGamerTag + " is now jamming in real-time.");
                    }
                    else if (transmissionType == TransmissionType.JamStop)
                    {
                        string senderGamerTag = packetReader.ReadString();
                        chatBox.Say(senderGamerTag + " has stopped jamming.");
                    }
                    else if (transmissionType == TransmissionType.Note)//Receiving notes
                    {
                        ReceiveNote();
                    }
                    else if (transmissionType == TransmissionType.RecordingReceived)
                    {
                        chatBox.Say("Send completed.");
                    }
                }
            }
        }
    }
}
