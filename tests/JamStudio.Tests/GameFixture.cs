using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CalypsoEngine.GameStateManagement;
using JamStudio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JamStudio.Tests
{
    /// <summary>
    /// The one JamStudioGame of the test run, started as Program starts it (the engine holds its
    /// state in statics, so a process has one game). Storage, and the list of open network
    /// sessions, go to a folder of its own.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public static readonly string StorageRoot = Path.Combine(Path.GetTempPath(), "JamStudioTests-" + Environment.ProcessId);

        public JamStudioGame Game { get; }

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", StorageRoot);
            Environment.SetEnvironmentVariable("XNA_SESSIONS_ROOT", Path.Combine(StorageRoot, "Sessions"));
            Game = new JamStudioGame();
            Game.RunOneFrame();
        }

        public ScreenManager ScreenManager
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        public GameScreen TopScreen
        {
            get { return ScreenManager.GetScreens().Last(s => s.ScreenState != ScreenState.Hidden && !s.IsExiting); }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Runs frames until the condition holds; fails after about ten seconds.</summary>
        public void FramesUntil(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
                Game.RunOneFrame();
            Assert.True(condition(), "the game did not reach the expected state; screens: " +
                string.Join(", ", ScreenManager.GetScreens().Select(s => s.GetType().Name + " " + s.ScreenState)));
        }

        /// <summary>
        /// Presses keys on the screen that has the focus, through an InputState as the
        /// ScreenManager hands it on, then lets a frame run.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            InputState input = new InputState();
            for (int i = 0; i < InputState.MaxInputs; i++)
                input.CurrentKeyboardStates[i] = new KeyboardState(keys);
            TopScreen.HandleInput(input);
            Frames(1);
        }

        /// <summary>
        /// Takes the game past its boot screen as a player does, the first time it is asked:
        /// Enter past the company logo, Enter (the A button) at "Press Start", and Enter to close
        /// the first-time welcome page over the main menu.
        /// </summary>
        public void Boot()
        {
            if (JamStudio.GameConstants.Instance().Booted)
                return;
            FramesUntil(() => Screen<BootScreen>() != null);
            Frames(40);
            Press(Keys.Enter);
            Frames(40);
            Press(Keys.Enter);
            FramesUntil(() => Screen<SlideshowScreen>() != null);
            Press(Keys.Enter);
            FramesUntil(() => Screen<SlideshowScreen>() == null);
        }

        /// <summary>
        /// Answers the box on top once it takes input, Enter accepting and Escape refusing, and
        /// tells what it said.
        /// </summary>
        public string Answer(Keys key = Keys.Enter)
        {
            FramesUntil(() => TopScreen is NotificationBoxScreen && TopScreen.ScreenState == ScreenState.Active);
            string text = Message((NotificationBoxScreen)TopScreen);
            Press(key);
            return text;
        }

        public static string Message(NotificationBoxScreen box)
        {
            return (string)typeof(NotificationBoxScreen).GetField("message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        public T Screen<T>() where T : GameScreen
        {
            return ScreenManager.GetScreens().OfType<T>().LastOrDefault();
        }

        public void Dispose()
        {
            Game.Dispose();
            try { Directory.Delete(StorageRoot, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
