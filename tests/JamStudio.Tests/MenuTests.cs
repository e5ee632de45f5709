/*
 * Drives the main menu through the shared game as a player would, pressing keys on the top screen
 * and running frames, then checks what each menu job changes in settings, screens, music, trial
 * state and game exit. Choose uses reflection on MenuScreen's non-public entry list and selected
 * index to step down to an entry by its text. Each test starts by closing screens back to the main
 * menu, and tests that change shared state restore it in finally blocks so the next test in the
 * one-game collection finds the same menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using JamStudio.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JamStudio.Tests
{
    /// <summary>
    /// The menu jobs, each from the main menu as a player reaches them: options, help pages,
    /// trailers, the trial's sell screen and purchase, the trial timer and leaving the game.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Cached handles on MenuScreen's non-public entries and selected index. They are read
        /// again on every call, so a rebuilt entry list or a moved selection is seen.
        /// </summary>
        static readonly PropertyInfo menuEntries = typeof(MenuScreen).GetProperty("MenuEntries", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly PropertyInfo selectedEntry = typeof(MenuScreen).GetProperty("SelectedEntry", BindingFlags.Instance | BindingFlags.NonPublic);

        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        static IList<MenuEntry> Entries(MenuScreen menu)
        {
            return (IList<MenuEntry>)menuEntries.GetValue(menu);
        }

        static string[] Texts(MenuScreen menu)
        {
            return Entries(menu).Select(e => e.Text).ToArray();
        }

        /// <summary>Moves down the menu on top to the entry with this text and selects it.</summary>
        MenuEntry Choose(string text)
        {
            // Assumes the top screen is a menu. Single throws if no entry, or more than one, has
            // this text.
            MenuScreen menu = (MenuScreen)game.TopScreen;
            MenuEntry entry = Entries(menu).Single(e => e.Text == text);
            // Presses only Down, re-reading the index after each press; each press also runs a
            // frame.
            while (Entries(menu)[(int)selectedEntry.GetValue(menu)] != entry)
                game.Press(Keys.Down);
            game.Press(Keys.Enter);
            // Returns the entry so a caller can check it later, for example whether it is active.
            return entry;
        }

        /// <summary>
        /// Closes what lies over a screen of type T as a player would (Enter on the boot screen
        /// and on boxes, Escape elsewhere) until that screen is on top and settled.
        /// </summary>
        T CloseUntil<T>() where T : GameScreen
        {
            // Each check takes one step, either a frame or a key press, and FramesUntil adds a
            // frame between checks. The whole wait is capped at its 600 frames.
            game.FramesUntil(() =>
            {
                GameScreen top = game.TopScreen;
                // A screen still moving in or out gets a frame instead of a key, so keys only
                // reach a settled screen.
                if (top.ScreenState != ScreenState.Active)
                    game.Frames(1);
                else if (!(top is T))
                    game.Press(top is NotificationBoxScreen || top is BootScreen ? Keys.Enter : Keys.Escape);
                return top is T && top.ScreenState == ScreenState.Active;
            });
            return (T)game.TopScreen;
        }

        MainMenuScreenJ ToMainMenu()
        {
            return CloseUntil<MainMenuScreenJ>();
        }

        /// <summary>Begin Recording Session, past the first-time pop-ups and the microphones.</summary>
        JamStudioGameplayScreen StartSession()
        {
            ToMainMenu();
            Choose("Begin Recording Session");
            // After waiting for the microphone screen, CloseUntil presses Escape or Enter on
            // whatever opens over the session until the gameplay screen is active.
            game.FramesUntil(() => game.Screen<MicrophoneSelectScreen>() != null);
            return CloseUntil<JamStudioGameplayScreen>();
        }

        void ExitSession()
        {
            // Escape brings up the menu holding the exit entry, and the confirmation box that
            // follows is accepted with Enter.
            game.Press(Keys.Escape);
            Choose("Exit Recording Session");
            game.Answer(Keys.Enter);
        }

        [Fact]
        public void EachOptionChangesItsSettingAndItsText()
        {
            ToMainMenu();
            // Copies the shown pop-ups before Reset Pop-up Help empties the list. The finally
            // block puts them back.
            List<int> shownPopups = new List<int>(SettingsJ.Instance.ShownPopups);
            try
            {
                Choose("Options & Help");
                Choose("Options");
                OptionsMenuScreenJ options = (OptionsMenuScreenJ)game.TopScreen;

                bool wide = SettingsJ.Instance.widescreen.Value;
                Choose(wide ? "Aspect ratio: WIDESCREEN" : "Aspect ratio: NORMAL");
                Assert.Equal(!wide, SettingsJ.Instance.widescreen);
                Assert.Contains(wide ? "Aspect ratio: NORMAL" : "Aspect ratio: WIDESCREEN", Texts(options));
                // Switching to widescreen gives 1280 and to normal gives 960. If wide was true it
                // is now normal, so the width must be 960.
                Assert.Equal(wide ? 960 : 1280, JamStudioGame.graphics.PreferredBackBufferWidth);

                // Reads the setting, chooses the label matching its current state, then expects
                // the setting flipped and the label showing the opposite state.
                void Toggle(string name, Func<bool> setting)
                {
                    bool before = setting();
                    Choose(name + (before ? ": ON" : ": OFF"));
                    Assert.Equal(!before, setting());
                    Assert.Contains(name + (before ? ": OFF" : ": ON"), Texts(options));
                }
                Toggle("Headset audio boost", () => SettingsJ.Instance.audioBoostEnabled);
                Toggle("Mic playback during recording", () => SettingsJ.Instance.micPlaybackDuringRecording);
                Toggle("Repeat", () => SettingsJ.Instance.repeatAtEndOfPlayback);
                Toggle("Autosave Settings", () => SettingsJ.Instance.autosave);

                // A pop-up must already be recorded as shown, so the reset has something to clear.
                Assert.NotEmpty(SettingsJ.Instance.ShownPopups);
                Choose("Reset Pop-up Help");
                Assert.Empty(SettingsJ.Instance.ShownPopups);

                // Saved through the storage stand-in, as the settings are loaded at boot.
                Choose("Save settings");
                // Reads the file back by the same name and type the settings use, so each toggled
                // value can be compared with what is in memory.
                SettingsJ saved = (SettingsJ)FileManager.LoadFile(Settings.FileName, typeof(SettingsJ));
                Assert.Equal(SettingsJ.Instance.widescreen, saved.widescreen);
                Assert.Equal(SettingsJ.Instance.audioBoostEnabled, saved.audioBoostEnabled);
                Assert.Equal(SettingsJ.Instance.micPlaybackDuringRecording, saved.micPlaybackDuringRecording);
                Assert.Equal(SettingsJ.Instance.repeatAtEndOfPlayback, saved.repeatAtEndOfPlayback);
                Assert.Equal(SettingsJ.Instance.autosave, saved.autosave);

                Choose("Restore Defaults");
                // Restore Defaults asks first, and Enter accepts.
                game.Answer(Keys.Enter);
                // The default aspect follows the adapter, and the width follows it: 1280 for wide,
                // 960 otherwise.
                bool defaultWide = GraphicsAdapter.DefaultAdapter.IsWideScreen;
                Assert.Equal(defaultWide, SettingsJ.Instance.widescreen);
                Assert.Equal(defaultWide ? 1280 : 960, JamStudioGame.graphics.PreferredBackBufferWidth);
                // After defaults the whole entry list is checked, order and labels both, not just
                // the changed ones.
                Assert.Equal(new[] { defaultWide ? "Aspect ratio: WIDESCREEN" : "Aspect ratio: NORMAL",
                    "Headset audio boost: ON", "Mic playback during recording: OFF", "Repeat: OFF",
                    "Reset Pop-up Help", "Autosave Settings: ON", "Save settings", "Restore Defaults", "Back" }, Texts(options));
                Assert.True(SettingsJ.Instance.audioBoostEnabled && SettingsJ.Instance.autosave);
                Assert.False(SettingsJ.Instance.micPlaybackDuringRecording || SettingsJ.Instance.repeatAtEndOfPlayback);
            }
            finally
            {
                // ShownPopups was emptied by the reset, so adding the snapshot back restores its
                // earlier contents.
                SettingsJ.Instance.ShownPopups.AddRange(shownPopups);
                ToMainMenu();
            }
        }

        [Fact]
        public void HelpPagesTurnLeftAndRightAndCloseAfterTheLastOrOnB()
        {
            ToMainMenu();
            Choose("Options & Help");
            Choose("Help & Tutorials");

            // From the fifth help page to the eighth: four pages.
            Choose("Online Sharing Rooms");
            SlideshowScreen pages = (SlideshowScreen)game.TopScreen;
            // Trace: page 1, Right to 2, Left to 1, Left stays on 1, then three Rights reach page
            // 4, the last. The next Right closes the pages.
            game.Press(Keys.Right);
            game.Press(Keys.Left);
            game.Press(Keys.Left);      // stays on the first page
            game.Press(Keys.Right);
            game.Press(Keys.Right);
            game.Press(Keys.Right);
            Assert.False(pages.IsExiting);
            game.Press(Keys.Right);     // past the last page
            Assert.True(pages.IsExiting);

            // Lets the slideshow finish exiting and returns to the help menu.
            CloseUntil<HelpMenuScreen>();
            Choose("Tips & Tricks");
            pages = (SlideshowScreen)game.TopScreen;
            // B closes the pages from any page, here the first.
            game.Press(Keys.B);
            Assert.True(pages.IsExiting);
            ToMainMenu();
        }

        [Fact]
        public void TrailerPlaysUntilBSkipsItAndTheAdScreenResumesItsMusic()
        {
            ToMainMenu();
            Choose("Trailers");
            AdScreen ads = (AdScreen)game.TopScreen;
            // Reads the ad screen's non-public music cue so its pause state can be checked.
            Cue music = (Cue)typeof(AdScreen).GetField("music", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ads);

            Choose("Watch Recording Studio trailer");
            game.Frames(10);            // the placeholder video lasts three seconds
            // Ten frames in, the video screen is still on top and the ad music is paused.
            Assert.IsType<VideoPlayerScreen>(game.TopScreen);
            Assert.True(music.IsPaused);

            game.Press(Keys.B);
            // Waits until the ad screen is back on top, then runs one more frame so it has updated
            // there before the resume is checked.
            game.FramesUntil(() => game.TopScreen == ads);
            game.Frames(1);
            Assert.False(music.IsPaused);
            ToMainMenu();
        }

        [Fact]
        public void TrialSellsLockedEntriesKeepsTheTrialOnPurchaseAndThanksOncePaid()
        {
            MainMenuScreenJ menu = ToMainMenu();
            // Load Recording is locked in the trial, so choosing it opens the sell screen instead.
            MenuEntry load = Choose("Load Recording");
            Assert.IsType<SellScreen>(game.TopScreen);
            game.Press(Keys.Enter);     // A: the marketplace offer, which sells nothing
            Assert.True(Guide.IsTrialMode);

            ToMainMenu();
            Choose("PURCHASE GAME");
            game.Frames(2);
            Assert.True(Guide.IsTrialMode);
            // Choosing PURCHASE GAME without paying leaves the same menu on top, still in trial,
            // with Load Recording inactive.
            Assert.Same(menu, game.TopScreen);
            Assert.False(load.IsActive);

            // Leaving trial mode looks like a purchase. On the next frame the menu shows a box,
            // unlocks Load Recording and drops the purchase entry.
            Guide.SimulateTrialMode = false;
            try
            {
                game.Frames(1);
                Assert.IsType<NotificationBoxScreen>(game.TopScreen);
                Assert.True(load.IsActive);
                Assert.DoesNotContain("PURCHASE GAME", Texts(menu));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // Returns to trial mode and clears the purchase flag so later tests start as a
                // trial again.
                GameConstants.Instance().PurchaseDetected = false;
                // The menu was rebuilt for the full version: bring back a trial one, as the game
                // does when it leaves a recording session.
                LoadingScreen.Load(game.ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreenJ());
                // Waits until the newly loaded main menu replaces the one this test held.
                game.FramesUntil(() => game.Screen<MainMenuScreenJ>() != menu);
                ToMainMenu();
            }
        }

        [Fact]
        public void TrialSessionWarnsOnceAfterSevenAndAQuarterMinutesOfGameTime()
        {
            StartSession();
            GameTime clock = ScreenManager.GameTime;    // the game's own clock, handed to every update
            // The clock has not yet passed 7.25 minutes, so the warning cannot have been due
            // before it is moved.
            Assert.True(clock.TotalGameTime < TimeSpan.FromMinutes(7.25));
            // Moving the shared clock forward makes the warning appear on the next frame. After
            // Enter and 30 frames the gameplay screen is on top again, so no second warning has
            // opened.
            clock.TotalGameTime += TimeSpan.FromMinutes(7.25);
            try
            {
                game.Frames(1);
                Assert.IsType<NotificationBoxScreen>(game.TopScreen);
                game.Press(Keys.Enter);
                game.Frames(30);
                Assert.IsType<JamStudioGameplayScreen>(game.TopScreen);
            }
            finally
            {
                // Moves the clock back so later tests see the time they started with.
                clock.TotalGameTime -= TimeSpan.FromMinutes(7.25);
                CloseUntil<JamStudioGameplayScreen>();
                ExitSession();
                ToMainMenu();
            }
        }

        [Fact]
        public void LeavingASessionOrTheGameAsksFirst()
        {
            StartSession();
            ExitSession();
            game.FramesUntil(() => game.TopScreen is SellScreen);  // a trial comes back to the sell screen
            // The session screen is gone and the main menu is still in the stack below the sell
            // screen.
            Assert.Null(game.Screen<JamStudioGameplayScreen>());
            Assert.NotNull(game.Screen<MainMenuScreenJ>());

            ToMainMenu();
            bool exiting = false;
            // Records the exit request and cancels it, so the one game of the test run keeps
            // running.
            EventHandler<ExitingEventArgs> onExiting = (sender, e) => { exiting = true; e.Cancel = true; };
            game.Game.Exiting += onExiting;
            try
            {
                Choose("Exit");
                // Escape refuses the question, so no exit is raised.
                game.Answer(Keys.Escape);
                game.Frames(1);
                Assert.False(exiting);

                game.Press(Keys.Escape);    // the same question as the Exit entry
                // Enter accepts, and the next frame raises Exiting.
                game.Answer(Keys.Enter);
                game.Frames(1);
                Assert.True(exiting);
            }
            finally
            {
                game.Game.Exiting -= onExiting;
            }
        }
    }
}
