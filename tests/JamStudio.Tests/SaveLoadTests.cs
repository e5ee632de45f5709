/*
 * Drives the game's save and load menus with key presses on the one shared game from GameFixture,
 * then checks the files in the save container on disk and the descriptions SaveLoadManager lists.
 * Each test starts by building a fresh main menu with ToMainMenu. That call also boots the game
 * the first time any test needs it. Paid runs a body as a bought game and restores trial mode in a
 * finally block. Tests in the "Game" collection run one after another against shared static state,
 * so each test puts back what it changes.
 */
using System;
using System.IO;
using System.Linq;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using JamStudio.Recording;
using JamStudio.Screen;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JamStudio.Tests
{
    /// <summary>
    /// Recordings, sample recordings and settings saved and loaded through the game's menus. Each
    /// test starts from a fresh main menu; the paid path runs with the Guide set to paid.
    /// </summary>
    [Collection("Game")]
    public class SaveLoadTests
    {
        readonly GameFixture game;

        public SaveLoadTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// The fixture points XNA_STORAGE_ROOT at StorageRoot, so saves land in this folder under
        /// it.
        /// </summary>
        static string Container
        {
            get { return Path.Combine(GameFixture.StorageRoot, JamStudio.GameConstants.Instance().SaveGameContainerName); }
        }

        /// <summary>
        /// Returns names only, for files starting with "Song", sorted so the asserts can compare
        /// arrays without depending on directory order.
        /// </summary>
        static string[] SongFiles()
        {
            return Directory.GetFiles(Container, "Song*").Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        /// <summary>A main menu built afresh, as quitting a recording session builds it.</summary>
        void ToMainMenu()
        {
            game.Boot();
            LoadingScreen.Load(game.ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreenJ());
            // Waiting until the menu is on top makes sure the next Press reaches the menu and not
            // a screen still leaving.
            game.FramesUntil(() => game.TopScreen is MainMenuScreenJ);
        }

        /// <summary>Runs the body as a bought game, with saves cleared, then returns to the trial.</summary>
        void Paid(Action body)
        {
            // Kept so the finally block can put back whatever state the game had before.
            bool purchaseDetected = JamStudio.GameConstants.Instance().PurchaseDetected;
            Guide.SimulateTrialMode = false;
            // As the boot screen records a run that is not a trial.
            JamStudio.GameConstants.Instance().PurchaseDetected = true;
            try
            {
                ToMainMenu();
                // Clearing old song saves makes numbering start again at 1, which the asserts on
                // "SongSaveGame1.xml" depend on.
                foreach (string file in SongFiles())
                    File.Delete(Path.Combine(Container, file));
                body();
            }
            finally
            {
                // Runs even when an assert in the body throws, so later tests still see a trial
                // game.
                Guide.SimulateTrialMode = true;
                JamStudio.GameConstants.Instance().PurchaseDetected = purchaseDetected;
                ToMainMenu();
            }
        }

        void PressAll(params Keys[] keys)
        {
            foreach (Keys key in keys)
                game.Press(key);
        }

        [Fact]
        public void TrialRefusesLoadingWithTheSellScreen()
        {
            ToMainMenu();
            // On the main menu, one Down then Enter picks Load Recording; a trial answers with the
            // SellScreen.
            PressAll(Keys.Down, Keys.Enter);                  // Load Recording
            Assert.IsType<SellScreen>(game.TopScreen);

            ToMainMenu();
            // In the in-game save/load menu, Load Recording sits two rows down instead of one.
            game.ScreenManager.AddScreen(new NewSaveLoadMenuScreen(), null);
            PressAll(Keys.Down, Keys.Down, Keys.Enter);       // Load Recording, in game
            Assert.IsType<SellScreen>(game.TopScreen);
            ToMainMenu();
        }

        [Fact]
        public void TwoTakeRecordingIsSavedLoadedInANewSessionAndDeleted()
        {
            SongSaveMic song = new SongSaveMic();
            // The byte values i * 7 and i * 3 wrap modulo 256, so each take has distinct, non-zero
            // data that a faulty load could not match by chance.
            song.Add(new AudioSegment(Enumerable.Range(0, 3200).Select(i => (byte)(i * 7)).ToArray(), 16000, 0));
            song.Add(new AudioSegment(Enumerable.Range(0, 4800).Select(i => (byte)(i * 3)).ToArray(), 16000, 0.25));
            Paid(() =>
            {
                RecordingEditor.SetSong(song);
                game.ScreenManager.AddScreen(new NewSaveLoadMenuScreen(), null);
                PressAll(Keys.Down, Keys.Enter);              // Save Recording
                Assert.IsType<SaveLoad.SaveGameScreen>(game.TopScreen);

                // The simulated cancel ends the name prompt without a save; the flag is reset even
                // if the press throws.
                Guide.SimulateKeyboardCancel = true;
                try { game.Press(Keys.Enter); }               // *New Save*, the name cancelled
                finally { Guide.SimulateKeyboardCancel = false; }
                Assert.Empty(SongFiles());

                game.Press(Keys.Enter);                       // *New Save*, the offered name
                // One save writes two numbered files, the recording and its description.
                Assert.Equal(new[] { "SongSaveGame1.xml", "SongSaveGameDescription1.xml" }, SongFiles());
                Assert.Equal("Recording 0", SaveLoad.SaveLoadManager.SaveGameDescriptions[0].ChapterName);

                // Taken so the later check can prove the overwrite really wrote the save again.
                DateTime saved = SaveLoad.SaveLoadManager.SaveGameDescriptions[0].Timestamp;
                game.Press(Keys.Enter);                       // the saved slot: overwriting asks first
                game.Answer();
                Assert.Equal(new[] { "SongSaveGame1.xml", "SongSaveGameDescription1.xml" }, SongFiles());
                Assert.True(SaveLoad.SaveLoadManager.SaveGameDescriptions[0].Timestamp > saved);

                RecordingEditor.SetSong(null);
                ToMainMenu();
                PressAll(Keys.Down, Keys.Enter, Keys.Enter);  // Load Recording, Load Recording
                game.Press(Keys.Enter);                       // the save
                game.Answer();                                     // "Do you want to load this recording?"
                game.FramesUntil(() => game.Screen<JamStudioGameplayScreen>() != null);
                var loaded = ((SongSaveMic)RecordingEditor.Song).songSegmentList;
                Assert.Equal(2, loaded.Count);
                // Audio, sample rate, start time and id must all survive the round trip for each
                // take.
                for (int i = 0; i < 2; i++)
                {
                    Assert.Equal(song.songSegmentList[i].audioData, loaded[i].audioData);
                    Assert.Equal(song.songSegmentList[i].sampleRate, loaded[i].sampleRate);
                    Assert.Equal(song.songSegmentList[i].time, loaded[i].time);
                    Assert.Equal(song.songSegmentList[i].id, loaded[i].id);
                }

                ToMainMenu();
                PressAll(Keys.Down, Keys.Enter, Keys.Enter);
                // Back on a slot deletes it, after the confirmation answered below.
                game.Press(Keys.Back);                        // delete the save
                game.Answer();
                Assert.Empty(SongFiles());
                game.Press(Keys.Enter);                       // nothing left to load: nothing happens
                Assert.IsType<SaveLoad.LoadGameScreen>(game.TopScreen);

                // Seven saves fill more than the six rows; deleting the last, scrolled to, leaves
                // the window past the shorter list's end.
                RecordingEditor.SetSong(song);
                // Seven saves make 14 files. Six Downs from the first row reach the seventh save,
                // and deleting it leaves 12.
                for (int i = 0; i < 7; i++)
                {
                    game.ScreenManager.AddScreen(new NewSaveLoadMenuScreen(), null);
                    PressAll(Keys.Down, Keys.Enter, Keys.Enter);   // Save Recording, *New Save*
                }
                ToMainMenu();
                PressAll(Keys.Down, Keys.Enter, Keys.Enter);
                PressAll(Enumerable.Repeat(Keys.Down, 6).ToArray());
                game.Press(Keys.Back);
                game.Answer();
                // The two frames let the load screen update with its window past the list's end,
                // and it must still be on top afterwards.
                game.Frames(2);
                Assert.Equal(12, SongFiles().Length);
                Assert.IsType<SaveLoad.LoadGameScreen>(game.TopScreen);
            });
        }

        [Fact]
        public void AFailedLoadStillEndsItsPopupAndGoesToGameplay()
        {
            Paid(() =>
            {
                // A description whose recording is missing, and a corrupt one.
                File.WriteAllText(Path.Combine(Container, "SongSaveGameDescription1.xml"),
                    "<SaveGameDescription><FileName>SongSaveGame1.xml</FileName><ChapterName>Lost</ChapterName></SaveGameDescription>");
                // Truncated XML, so this description cannot be parsed.
                File.WriteAllText(Path.Combine(Container, "SongSaveGameDescription2.xml"), "<SaveGameDescr");
                RecordingEditor.SetSong(null);

                PressAll(Keys.Down, Keys.Enter, Keys.Enter);
                // The description whose recording is missing keeps its own name, "Lost", and the
                // unparsable one is listed as "CORRUPTED DATA". Sorting makes the check
                // independent of listing order.
                Assert.Equal(new[] { "CORRUPTED DATA", "Lost" },
                    SaveLoad.SaveLoadManager.SaveGameDescriptions.Select(d => d.ChapterName).OrderBy(n => n));
                game.Press(Keys.Enter);                       // either one fails to load
                game.Answer();
                game.FramesUntil(() => game.Screen<JamStudioGameplayScreen>() != null);
                // Even after the failure, no loading pop-up is left behind and the session opens
                // with an empty song.
                Assert.Null(game.Screen<LoadingPopUpScreen>());
                Assert.True(RecordingEditor.Song.IsEmpty);
            });
        }

        [Fact]
        public void SampleRecordingLoadsIntoGameplay()
        {
            ToMainMenu();
            PressAll(Keys.Down, Keys.Down, Keys.Enter);       // Load Sample Recording
            // The sample list holds exactly one entry.
            Assert.Equal("Sample: A440 Tone", Assert.Single(SaveLoad.SaveLoadManager.SaveGameDescriptions).ChapterName);
            game.Press(Keys.Enter);
            game.Answer();
            game.FramesUntil(() => game.Screen<JamStudioGameplayScreen>() != null);
            AudioSegment tone = Assert.Single(((SongSaveMic)RecordingEditor.Song).songSegmentList);
            Assert.Equal(16000, tone.sampleRate);
            Assert.Equal(1.0, tone.LengthSeconds);
            ToMainMenu();
        }

        [Fact]
        public void SettingsAreSavedFromOptionsAndReadBack()
        {
            ToMainMenu();
            string path = Path.Combine(Container, Settings.FileName);
            // The original value is kept so the finally block can write it back to the settings
            // file for later tests.
            bool repeat = SettingsJ.Instance.repeatAtEndOfPlayback;
            try
            {
                // The welcome shown at boot is in the pop-up list, which autosave wrote.
                Assert.Contains("<int>" + (int)PopUpManager.ScreenId.MainMenu + "</int>", File.ReadAllText(path));

                game.ScreenManager.AddScreen(new OptionsMenuScreenJ(), null);
                // Three Downs and Enter toggle Repeat; three more Downs reach Save settings.
                PressAll(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);   // Repeat
                PressAll(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);   // Save settings
                // The file stores the boolean in lower case, hence ToLower on the expected value.
                Assert.Contains("<repeatAtEndOfPlayback>" + (!repeat).ToString().ToLower() + "<", File.ReadAllText(path));

                // Resetting the in-memory value first proves that the flipped value read next
                // comes from the file.
                SettingsJ.Instance.repeatAtEndOfPlayback = repeat;
                Assert.True(Settings.Instance.Load());
                Assert.Equal(!repeat, SettingsJ.Instance.repeatAtEndOfPlayback);

                // An unreadable file is not loaded: the settings in use stay.
                File.WriteAllText(path, "<SettingsJ><repeatAtEnd");
                Assert.False(Settings.Instance.Load());
                Assert.Equal(!repeat, SettingsJ.Instance.repeatAtEndOfPlayback);
            }
            finally
            {
                SettingsJ.Instance.repeatAtEndOfPlayback = repeat;
                // Save(true) rewrites the settings file, replacing the corrupt one written above.
                Settings.Instance.Save(true);
            }
            ToMainMenu();
        }
    }
}
