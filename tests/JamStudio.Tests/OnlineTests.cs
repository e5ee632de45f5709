/*
 * Exercises the online sharing rooms over system link sessions inside one process. The game's own
 * menus create, find and join rooms, while extra NetworkSession objects made with Host and
 * JoinAsSecondMachine play the other machines. Tests drive screens with key presses and frames
 * through the shared fixture, and use reflection to reach the non-public fields where a room keeps
 * its editors. Each test disposes the sessions it made itself and clears the shared statics it
 * changed, such as trial mode, the microphone flag and the editors' songs.
 */
using System;
using System.Linq;
using System.Reflection;
using CalypsoEngine.GameStateManagement;
using JamStudio.Recording;
using JamStudioOnlineScreen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using NetworkStateManagement;
using Xunit;

namespace JamStudio.Tests
{
    /// <summary>
    /// Online sharing rooms on the network stand-in. A second machine is a second view of the
    /// same session, made by finding and joining the room as the game's JoinSessionScreen does.
    /// </summary>
    [Collection("Game")]
    public class OnlineTests
    {
        readonly GameFixture game;

        public OnlineTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Presses Down the given number of times from the current selection, then Enter. Select(0)
        /// presses Enter on whatever is already selected.
        /// </summary>
        void Select(int downs)
        {
            for (int i = 0; i < downs; i++)
                game.Press(Keys.Down);
            game.Press(Keys.Enter);
        }

        /// <summary>
        /// Creates the room synchronously with a Begin and End pair, using zero private slots and
        /// no session properties.
        /// </summary>
        static NetworkSession Host(int maxGamers)
        {
            return NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink,
                Gamer.SignedInGamers, maxGamers, 0, null, null, null));
        }

        static NetworkSession JoinAsSecondMachine()
        {
            // Single requires exactly one open room, so a test joins only while it has one host
            // open.
            AvailableNetworkSessionCollection found = NetworkSession.EndFind(
                NetworkSession.BeginFind(NetworkSessionType.SystemLink, Gamer.SignedInGamers, null, null, null));
            return NetworkSession.EndJoin(NetworkSession.BeginJoin(found.Single(), null, null));
        }

        /// <summary>Passes the first-time pop-ups that a room or the main menu opens over itself.</summary>
        void UntilOnTop<T>() where T : GameScreen
        {
            // Runs up to 20 rounds of 20 frames, pressing Enter only while another screen covers
            // T, and stops once T is active on top.
            for (int i = 0; i < 20 && !(game.TopScreen is T && game.TopScreen.ScreenState == ScreenState.Active); i++)
            {
                game.Frames(20);
                if (!(game.TopScreen is T))
                    game.Press(Keys.Enter);
            }
            Assert.IsType<T>(game.TopScreen);
        }

        /// <summary>Lets the main menu, if the game is there, open its first-time pop-up first.</summary>
        void Settle()
        {
            // Five frames give the main menu time to open a pop-up before UntilOnTop passes it.
            game.Frames(5);
            if (game.Screen<JamStudio.Screen.MainMenuScreenJ>() != null)
                UntilOnTop<JamStudio.Screen.MainMenuScreenJ>();
        }

        /// <summary>
        /// Runs a frame and tells which space's editor was drawn active: only an active time bar
        /// draws its button callouts, which keep the sprite batch they were last drawn with.
        /// </summary>
        OnlineMusicRoom.ScreenSpace SpaceDrawnActive()
        {
            // Clears the sprite batch held by both editors' button callouts, runs one frame, and
            // reports whichever callouts got a batch back. The assert requires exactly one of the
            // two.
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo timeBar = typeof(PlaybackEditor).GetField("timeBar", flags);
            FieldInfo callouts = typeof(TimeBar).GetField("buttonCallouts", flags);
            FieldInfo batch = callouts.FieldType.GetField("spriteBatch", flags);
            // The recording editor is read from the room instance, while the playback editor is a
            // static of OnlineMusicRoom.
            object editing = callouts.GetValue(timeBar.GetValue(typeof(OnlineMusicRoom)
                .GetField("recordingEditor", flags).GetValue(game.Screen<OnlineMusicRoom>())));
            object sharing = callouts.GetValue(timeBar.GetValue(OnlineMusicRoom.playbackEditor));
            batch.SetValue(editing, null);
            batch.SetValue(sharing, null);
            game.Frames(1);
            bool editingActive = batch.GetValue(editing) != null;
            Assert.NotEqual(editingActive, batch.GetValue(sharing) != null);
            return editingActive ? OnlineMusicRoom.ScreenSpace.EditingSpace : OnlineMusicRoom.ScreenSpace.SharingSpace;
        }

        [Fact]
        public void ASystemLinkRoomIsCreatedHostedAndEndedByLeavingIt()
        {
            Settle();
            // Opens the online menu straight over whatever is on top, with no player index.
            game.ScreenManager.AddScreen(new OnlineMenuScreenJ(), null);
            game.Frames(2);
            Select(3);                                   // System Link, which a trial may use
            game.FramesUntil(() => game.Screen<CreateOrFindSessionScreen>() != null);
            Select(0);                                   // Create Sharing Room
            game.FramesUntil(() => game.Screen<RoomSizeMenuScreen>() != null);
            Select(2);                                   // 2 Players
            game.FramesUntil(() => game.Screen<OnlineMusicRoom>() != null);

            // The room's session is read from LobbyObject's static field.
            NetworkSession session = LobbyObject.NetworkSession;
            Assert.True(session.IsHost);
            Assert.Equal(NetworkSessionType.SystemLink, session.SessionType);
            Assert.Equal(2, session.MaxGamers);

            // The second machine joins the room and records why its session ends.
            NetworkSession guest = JoinAsSecondMachine();
            NetworkSessionEndReason? guestEnd = null;
            guest.SessionEnded += (s, e) => guestEnd = e.EndReason;

            UntilOnTop<OnlineMusicRoom>();
            // The space the buttons act on is the one drawn active, before and after Back.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(OnlineMusicRoom.currentScreenSpace, SpaceDrawnActive());
                game.Press(Keys.Back);
            }
            game.Press(Keys.S);                          // Start: the room's pause menu
            game.FramesUntil(() => game.TopScreen is OnlinePauseMenuScreen);
            game.Press(Keys.Up);                         // the last entry, Leave Room
            game.Press(Keys.Enter);
            Assert.StartsWith(Resources.ConfirmEndSession, game.Answer());
            UntilOnTop<JamStudio.Screen.MainMenuScreenJ>();

            // The guest learns of the end only when it updates.
            guest.Update();
            Assert.Equal(NetworkSessionEndReason.HostEndedSession, guestEnd);
            Assert.Equal(NetworkSessionState.Ended, session.SessionState);
            // Leaving also removes the game's session component.
            Assert.Empty(game.Game.Components.OfType<NetworkSessionComponent>());
            guest.Dispose();
        }

        [Fact]
        public void PacketManagerSendsATwoSegmentRecordingWhole()
        {
            Settle();
            NetworkSession host = Host(2);
            NetworkSession guest = JoinAsSecondMachine();
            // The room keeps its session in LobbyObject's static field; each machine's turn
            // points it at that machine's view, as each machine's room would.
            Action<NetworkSession> turnOf = s => new LobbyObject(s, null, "Players", Vector2.Zero);
            PacketManager sender = new PacketManager(new LobbyObject(host, null, "Players", Vector2.Zero), new ChatBox(), game.ScreenManager, null);
            PacketManager receiver = new PacketManager(new LobbyObject(guest, null, "Players", Vector2.Zero), new ChatBox(), game.ScreenManager, null);

            // A fixed seed gives the same data every run. The two segments differ in size, sample
            // rate and start time, so a swap or loss shows in the comparison.
            Random random = new Random(7);
            byte[] first = new byte[150000], second = new byte[60000];
            random.NextBytes(first);
            random.NextBytes(second);
            SongSaveMic song = new SongSaveMic();
            song.Add(new AudioSegment(first, 44100, 0.0));
            song.Add(new AudioSegment(second, 16000, 1.25));
            RecordingEditor.SetSong(song);
            // Sets the editing-space song name a room would have.
            OnlineMusicRoom.editingSpaceSongName = "Untitled";     // as a room starts
            try
            {
                turnOf(host);
                // The host sends the request. The guest reads it, and the box it raises is
                // accepted with Enter.
                sender.SendSongShareRequest(host.LocalGamers[0], host.RemoteGamers[0]);
                turnOf(guest);
                receiver.ReadIncomingPackets(guest.LocalGamers[0]);
                game.Answer();                    // "... wants to send you the recording"

                // Ten rounds in which each side reads what the other sent; the test expects both
                // segments to arrive within them.
                for (int i = 0; i < 10; i++)
                {
                    turnOf(host);
                    sender.ReadIncomingPackets(host.LocalGamers[0]);
                    turnOf(guest);
                    receiver.ReadIncomingPackets(guest.LocalGamers[0]);
                }

                // The received song lands in the static playback editor and is compared field by
                // field with what was sent.
                SongSaveMic received = (SongSaveMic)OnlineMusicRoom.playbackEditor.Song;
                Assert.Equal(2, received.songSegmentList.Count);
                for (int i = 0; i < 2; i++)
                {
                    AudioSegment sent = song.songSegmentList[i], got = received.songSegmentList[i];
                    Assert.Equal(sent.audioData, got.audioData);
                    Assert.Equal(sent.sampleRate, got.sampleRate);
                    Assert.Equal(sent.time, got.time);
                    Assert.Equal(sent.id, got.id);
                }
            }
            finally
            {
                RecordingEditor.SetSong(null);
                OnlineMusicRoom.playbackEditor.SetSong(null, true);
                host.Dispose();
                guest.Dispose();
            }
        }

        [Fact]
        public void TheHostRelaysBetweenJoinedMachinesAndAClosedConnectionIsItsGamersLeaving()
        {
            NetworkSession host = Host(4);
            NetworkSession first = JoinAsSecondMachine();
            NetworkSession second = JoinAsSecondMachine();
            try
            {
                PacketWriter writer = new PacketWriter();
                writer.Write("hello");
                // The first joiner sends data, which the host and the second joiner each receive.
                first.LocalGamers[0].SendData(writer, SendDataOptions.Chat);
                foreach (NetworkSession view in new[] { host, second })
                {
                    LocalNetworkGamer gamer = view.LocalGamers[0];
                    Assert.True(gamer.IsDataAvailable);
                    PacketReader reader = new PacketReader();
                    gamer.ReceiveData(reader, out NetworkGamer sender);
                    Assert.Equal("hello", reader.ReadString());
                    // For the second joiner the sender is neither local nor the host, so the data
                    // came from the first joiner through the host.
                    Assert.False(sender.IsLocal || sender.IsHost);
                }

                // Closing the first joiner's connection raises GamerLeft on the others after they
                // update, and each count drops from 3 to 2.
                first.Dispose();
                string left = null;
                second.GamerLeft += (s, e) => left = e.Gamer.Gamertag;
                host.Update();
                second.Update();
                Assert.NotNull(left);
                Assert.Equal(2, host.AllGamers.Count);
                Assert.Equal(2, second.AllGamers.Count);
            }
            finally
            {
                host.Dispose();
                first.Dispose();
                second.Dispose();
            }
        }

        [Fact]
        public void AFoundRoomIsJoinedAndTheHostRemovingThisMachineEndsIt()
        {
            Settle();
            // Opens the create-or-find menu straight away for player one.
            game.ScreenManager.AddScreen(new CreateOrFindSessionScreen(NetworkSessionType.SystemLink), PlayerIndex.One);
            game.Frames(2);
            Select(1);                                   // Find: no room is open
            Assert.StartsWith(Resources.NoSessionsFound, game.Answer());

            NetworkSession host = Host(4);
            game.FramesUntil(() => game.TopScreen is CreateOrFindSessionScreen);
            // Select(0) presses Enter on the Find entry, which is still selected from before.
            Select(0);                                   // Find again
            game.FramesUntil(() => game.TopScreen is JoinSessionScreen);
            Select(0);                                   // the host's room
            game.FramesUntil(() => game.Screen<OnlineMusicRoom>() != null);
            // The game joined the room rather than hosting it, and the host now counts two gamers.
            Assert.False(LobbyObject.NetworkSession.IsHost);
            Assert.Equal(2, host.AllGamers.Count);
            UntilOnTop<OnlineMusicRoom>();

            host.RemoteGamers[0].Machine.RemoveFromSession();   // the host's Kick Player
            // Being removed raises a box with the removed-by-host message, and the game then
            // returns to the main menu.
            Assert.StartsWith(Resources.ErrorRemovedByHost, game.Answer());
            UntilOnTop<JamStudio.Screen.MainMenuScreenJ>();
            host.Dispose();
        }

        [Fact]
        public void JoiningARoomThatFilledOrEndedShowsWhy()
        {
            Settle();
            NetworkSession host = Host(2);
            game.ScreenManager.AddScreen(new CreateOrFindSessionScreen(NetworkSessionType.SystemLink), PlayerIndex.One);
            game.Frames(2);
            Select(1);
            game.FramesUntil(() => game.TopScreen is JoinSessionScreen);

            NetworkSession other = JoinAsSecondMachine();      // takes the last place first
            // Enters the first listed room, which the other session has already filled.
            Select(0);
            Assert.StartsWith(Resources.ErrorSessionFull, game.Answer());

            // With the host gone, the listed room no longer exists.
            host.Dispose();
            game.FramesUntil(() => game.TopScreen is JoinSessionScreen);
            Select(0);
            Assert.StartsWith(Resources.ErrorSessionNotFound, game.Answer());

            // Disposes the other session and backs out of the join and create-or-find screens with
            // Escape.
            other.Dispose();
            game.FramesUntil(() => game.TopScreen is JoinSessionScreen);
            game.Press(Keys.Escape);
            game.FramesUntil(() => game.TopScreen is CreateOrFindSessionScreen);
            game.Press(Keys.Escape);
        }

        [Fact]
        public void TrialRefusesLiveRoomsButNotSystemLink()
        {
            Settle();
            // Adds a sign-in screen, runs one update directly with the trial setting under test,
            // and reports whether the profile signed in. A sell screen that opens is closed with
            // Escape.
            Func<NetworkSessionType, bool, bool> signsIn = (type, trial) =>
            {
                bool signedIn = false;
                ProfileSignInScreen screen = new ProfileSignInScreen(type);
                screen.ProfileSignedIn += (s, e) => signedIn = true;
                game.ScreenManager.AddScreen(screen, PlayerIndex.One);
                // Paid for this one update only: the main menu would take it for a purchase.
                Guide.SimulateTrialMode = trial;
                try
                {
                    // The update is called directly rather than through a frame, so no other
                    // screen updates while the trial setting is changed.
                    screen.Update(new GameTime(), false, false);
                }
                finally
                {
                    Guide.SimulateTrialMode = true;
                }
                game.Frames(3);
                if (game.TopScreen is SellScreen)
                    game.Press(Keys.Escape);
                game.FramesUntil(() => game.Screen<ProfileSignInScreen>() == null);
                return signedIn;
            };

            // A trial is refused PlayerMatch, a trial is allowed System Link, and a paid game is
            // allowed PlayerMatch.
            Assert.False(signsIn(NetworkSessionType.PlayerMatch, true));
            Assert.True(signsIn(NetworkSessionType.SystemLink, true));
            Assert.True(signsIn(NetworkSessionType.PlayerMatch, false));
        }

        [Fact]
        public void MicrophoneUseRefusesGoingOnline()
        {
            Settle();
            // With the microphone flag set, choosing System Link shows a restart message and opens
            // no create-or-find screen. The flag is cleared in finally.
            GameConstants.Instance().microphoneAccessed = true;
            try
            {
                game.ScreenManager.AddScreen(new OnlineMenuScreenJ(), null);
                game.Frames(2);
                Select(3);                               // System Link
                Assert.StartsWith("The title must be restarted", game.Answer());
                Assert.Null(game.Screen<CreateOrFindSessionScreen>());
                game.FramesUntil(() => game.TopScreen is OnlineMenuScreenJ);
                game.Press(Keys.Escape);
            }
            finally
            {
                GameConstants.Instance().microphoneAccessed = false;
            }
        }
    }
}
