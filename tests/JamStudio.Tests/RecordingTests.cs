using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using JamStudio.Recording;
using JamStudio.Screen;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JamStudio.Tests
{
    /// <summary>
    /// A recording session as "Begin Recording Session" loads it, on top of whatever the game
    /// shows; everything the tests add is taken away again afterwards.
    /// </summary>
    [Collection("Game")]
    public class RecordingTests : IDisposable
    {
        const int MB = 1024 * 1024;

        class Session : JamStudioGameplayScreen
        {
            public RecordingEditor Editor { get { return recordingEditor; } }
        }

        readonly GameFixture game;
        readonly GameScreen[] screensBefore;
        readonly GameScreen gameplayScreenBefore = ScreenManager.GameplayScreen;
        readonly List<int> shownPopupsBefore = SettingsJ.Instance.ShownPopups.ToList();
        readonly bool microphoneAccessedBefore = GameConstants.Instance().microphoneAccessed;

        public RecordingTests(GameFixture game)
        {
            this.game = game;
            game.Frames(2);   // screens the game has asked for come up first
            screensBefore = game.ScreenManager.GetScreens();
        }

        public void Dispose()
        {
            game.Frames(1);
            foreach (GameScreen screen in game.ScreenManager.GetScreens().Except(screensBefore))
                game.ScreenManager.RemoveScreen(screen);
            ScreenManager.GameplayScreen = gameplayScreenBefore;
            SettingsJ.Instance.ShownPopups = shownPopupsBefore;
            GameConstants.Instance().microphoneAccessed = microphoneAccessedBefore;
            MicrophoneManager.MicrophoneList.Clear();
            MemoryManager.Reset(0);
        }

        Session StartSession()
        {
            RecordingEditor.SetSong(null);   // a new session's empty song, whatever earlier tests left
            Session session = new Session();
            game.ScreenManager.AddScreen(session, null);
            // Its first update while active queues the pop-ups and the microphone select screen.
            game.FramesUntil(() => ScreensAbove(session).Contains(typeof(MicrophoneSelectScreen)));
            game.Frames(1);
            return session;
        }

        Type[] ScreensAbove(GameScreen screen)
        {
            return game.ScreenManager.GetScreens().SkipWhile(s => s != screen).Skip(1).Select(s => s.GetType()).ToArray();
        }

        /// <summary>
        /// A microphone switched on as the microphone select screen does it. MonoGame makes
        /// microphones only for capture devices, and with ALSOFT_DRIVERS=null there is none, so
        /// the device is built here and marked started.
        /// </summary>
        static MicrophoneWrapper ActivateMicrophone()
        {
            Microphone microphone = (Microphone)Activator.CreateInstance(typeof(Microphone),
                BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { "Test microphone" }, null);
            typeof(Microphone).GetField("_state", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(microphone, MicrophoneState.Started);
            Assert.True(MicrophoneManager.FlipState(microphone));
            return MicrophoneManager.MicrophoneList.Last();
        }

        /// <summary>What MicrophoneWrapper.BufferReady does with each full buffer from the device.</summary>
        static void Hear(MicrophoneWrapper microphone, byte[] samples)
        {
            MethodInfo processBuffer = typeof(MicrophoneWrapper).GetMethod("ProcessBuffer", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < samples.Length; i += microphone.MicSamples.Length)
            {
                Array.Copy(samples, i, microphone.MicSamples, 0, microphone.MicSamples.Length);
                processBuffer.Invoke(microphone, null);
            }
        }

        static byte[] Tone(double frequency, double seconds, int sampleRate)
        {
            byte[] data = new byte[2 * (int)(seconds * sampleRate)];
            for (int i = 0; i < data.Length / 2; i++)
                BitConverter.TryWriteBytes(data.AsSpan(2 * i), (short)(8000 * Math.Sin(2 * Math.PI * frequency * i / sampleRate)));
            return data;
        }

        IEnumerable<string> Notifications()
        {
            return game.ScreenManager.GetScreens().OfType<NotificationBoxScreen>().Select(GameFixture.Message);
        }

        [Fact]
        public void TakesLandInTheSongAtTheirTimeAndPlayBack()
        {
            Session session = StartSession();
            game.ScreenManager.RemoveChildren(session);
            Assert.InRange(session.Editor.Y, 0, GameConstants.Instance().ScreenHeight);   // the time bar is on the screen
            MicrophoneWrapper microphone = ActivateMicrophone();
            byte[] first = Tone(440, 1, microphone.SampleRate);
            byte[] second = Tone(880, 1, microphone.SampleRate);

            game.Press(Keys.X);   // X records from the cursor at 0:00 ...
            Hear(microphone, first);
            game.Press(Keys.X);   // ... and stops: the take joins the song, the cursor goes to its end
            game.Press(Keys.X);
            Hear(microphone, second);
            game.Press(Keys.X);

            // A take starts 0.2 s before the cursor, so that its source is heard; at 0:00 that
            // lead-in is cut off.
            List<AudioSegment> takes = ((SongSaveMic)RecordingEditor.Song).songSegmentList;
            Assert.Equal(2, takes.Count);
            Assert.Equal(0, takes[0].time);
            Assert.Equal(first.Skip(2 * microphone.SampleRate / 5), takes[0].audioData);
            Assert.Equal(takes[0].EndTime - 0.2, takes[1].time, 6);
            Assert.Equal(second, takes[1].audioData);

            // A plays from the start; each take is handed to a sound of its own when its time
            // comes, and its samples to the waveform display.
            PlaybackManagerMic playback = (PlaybackManagerMic)session.Editor.PlaybackManager;
            FieldInfo sounds = typeof(PlaybackManagerMic).GetField("playbackList", BindingFlags.NonPublic | BindingFlags.Instance);
            game.Press(Keys.Enter);
            foreach (AudioSegment take in takes)
            {
                game.FramesUntil(() => playback.GetTime().TotalSeconds > take.time + 0.3);
                Assert.Contains((List<DynamicSoundEffectInstance>)sounds.GetValue(playback), sound => sound.State == SoundState.Playing);
                byte[] shown = Assert.Single(playback.GetWaveformData());
                Assert.True(take.audioData.AsSpan().IndexOf(shown) >= 0);
            }

            // A again pauses; a while later A goes on from where the time bar stands.
            game.Press(Keys.Enter);
            double pausedAt = playback.GetTime().TotalSeconds;
            game.Frames(30);
            game.Press(Keys.Enter);
            Assert.InRange(playback.GetTime().TotalSeconds, pausedAt - 0.1, pausedAt + 0.2);
        }

        [Fact]
        public void NearTheBudgetTheSessionWarnsAndAtItRecordingStops()
        {
            // A session left before this one, as a player who goes back to the main menu.
            game.ScreenManager.RemoveScreenAndChildren(StartSession());
            Session session = StartSession();
            game.ScreenManager.RemoveChildren(session);
            MicrophoneWrapper microphone = ActivateMicrophone();

            // The microphone's feed grows five minutes at a time. 40 MB below the budget five
            // minutes fit but the next five would not, so the microphone stops at their end.
            MemoryManager.Reset(MemoryManager.MaxMB * MB - 40 * MB);
            game.Press(Keys.X);
            Hear(microphone, new byte[microphone.SampleRate * 2 * 300]);
            game.Frames(1);

            Assert.False(CalypsoEngine.Recorder.IsRecording);
            Assert.Single(((SongSaveMic)RecordingEditor.Song).songSegmentList);
            // Past nine tenths of the budget OnLowMemory finds no undo history to drop, so it warns.
            Assert.Contains(Notifications(), text => text.Contains("approaching the maximum recording size"));
            Assert.Contains(Notifications(), text => text.StartsWith("OUT OF MEMORY"));

            // At the budget X does not start a recording.
            game.ScreenManager.RemoveChildren(session);
            MemoryManager.Reset(MemoryManager.MaxMB * MB);
            game.Press(Keys.X);
            Assert.False(CalypsoEngine.Recorder.IsRecording);
            Assert.Contains(Notifications(), text => text.StartsWith("OUT OF MEMORY"));
        }

        [Fact]
        public void FirstTimePopUpsAreShownOnce()
        {
            FileManager.SetStorageDevice();
            SettingsJ.Instance.ShownPopups.Clear();   // a player who never began a session
            Session first = StartSession();
            Assert.Equal(new[] { typeof(NotificationBoxScreen), typeof(SlideshowScreen), typeof(MicrophoneSelectScreen), typeof(NotificationBoxScreen) },
                ScreensAbove(first));
            game.ScreenManager.RemoveScreenAndChildren(first);

            // What was shown is kept in the settings file.
            Assert.True(SettingsJ.Instance.Load());
            Session second = StartSession();
            Assert.Equal(new[] { typeof(MicrophoneSelectScreen) }, ScreensAbove(second));
        }
    }
}
