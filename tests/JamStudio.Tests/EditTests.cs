using System;
using System.Collections.Generic;
using System.Linq;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using JamStudio.Recording;
using JamStudio.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JamStudio.Tests
{
    /// <summary>
    /// The edit jobs of a recording session: the screens hand their choice to RecordingEditor's
    /// statics and the session's editor carries it out on its next frame, as here.
    /// </summary>
    [Collection("Game")]
    public class EditTests : IDisposable
    {
        readonly GameFixture game;
        /// <summary>
        /// Snapshot taken in the constructor, so Dispose removes only the screens that appeared
        /// during the test.
        /// </summary>
        readonly GameScreen[] screensBefore;

        public EditTests(GameFixture game)
        {
            this.game = game;
            screensBefore = game.ScreenManager.GetScreens();
        }

        public void Dispose()
        {
            RecordingEditor.DeleteMode = false;
            RecordingEditor.TracksToDelete = null;
            // LowMemoryDropsTheOlderHistory reserves most of the budget, so it is reset here
            // before the next test.
            MemoryManager.Reset(0);
            // A second round takes the first-time pop-up that a frame adds after the first.
            for (int round = 0; round < 2; round++)
            {
                foreach (GameScreen screen in game.ScreenManager.GetScreens().Except(screensBefore))
                    game.ScreenManager.RemoveScreen(screen);
                game.Frames(1);
            }
        }

        /// <summary>A session's editor, with its time bar in reach.</summary>
        class Editor : RecordingEditor
        {
            public Editor() : base(typeof(PauseMenuScreenJ), false, typeof(SongSaveMic)) { }
            /// <summary>
            /// Exposes the protected time bar, so tests can place the cursor with SetTime.
            /// </summary>
            public TimeBar Bar { get { return timeBar; } }
            /// <summary>
            /// Each call runs the protected Update once with an empty GameTime, so a test steps the
            /// editor one frame at a time.
            /// </summary>
            public void Frame() { Update(new GameTime()); }
        }

        static AudioSegment Take(double time)
        {
            // 32,000 bytes at 8000 per second, which the tests read as two seconds, so Take(3)
            // appears as 3.0-5.0.
            return new AudioSegment(new byte[2 * 2 * 8000], 8000, time);   // two seconds
        }

        /// <summary>A session on a recording of two takes (by default track 1 at 0-2 s, track 2 at 3-5 s).</summary>
        Editor Session(params AudioSegment[] takes)
        {
            SongSaveMic song = new SongSaveMic();
            // With no takes given, two default takes are added, and the song numbers them 1 and 2
            // as Segments shows.
            foreach (AudioSegment take in takes.Length > 0 ? takes : new[] { Take(0), Take(3) })
                song.Add(take);
            RecordingEditor.SetSong(song);
            Editor editor = new Editor { ScreenManager = game.ScreenManager };
            // One frame is run so the editor has been updated once before the test's own steps.
            editor.Frame();
            return editor;
        }

        static string Segments()
        {
            // Ordering by id and formatting invariantly to one decimal keeps the strings
            // comparable on any locale; track 2 at 3 s gives "2:3.0-5.0".
            return string.Join(" ", ((SongSaveMic)RecordingEditor.Song).songSegmentList.OrderBy(s => s.id)
                .Select(s => FormattableString.Invariant($"{s.id}:{s.time:0.0}-{s.EndTime:0.0}")));
        }

        static InputState Input(Keys key)
        {
            InputState input = new InputState();
            // The key is held on all MaxInputs keyboards, so the screen sees it whichever player
            // it reads.
            for (int i = 0; i < InputState.MaxInputs; i++)
                input.CurrentKeyboardStates[i] = new KeyboardState(key);
            return input;
        }

        static void Press(GameScreen screen, params Keys[] keys)
        {
            // Each key gets its own InputState and its own HandleInput call, so Enter, Up, Enter
            // counts as three presses.
            foreach (Keys key in keys)
                screen.HandleInput(Input(key));
        }

        /// <summary>
        /// A take recorded as X starts and stops it, without a microphone: the take gets the track
        /// id that the microphone's recorder reserves in the song.
        /// </summary>
        static void Record(Editor editor, AudioSegment take)
        {
            JamStudio.Recording.Recorder.Reset();
            JamStudio.Recording.Recorder.UnPause();
            // The id comes from the session song's GetNextId, so the take carries the id a live
            // recording would reserve.
            take.id = ((SongSaveMic)RecordingEditor.Song).GetNextId();
            ((SongSaveMic)JamStudio.Recording.Recorder.Song).Add(take);
            // The merge is recorded as one action: the first test undoes the whole take in one
            // step.
            editor.StopRecordingAndMerge();
        }

        [Fact]
        public void UndoRemovesTheSecondTakeAndRedoBringsItBack()
        {
            Editor editor = Session(Take(0));
            Record(editor, Take(3));
            Assert.Equal("1:0.0-2.0 2:3.0-5.0", Segments());

            // Undo only queues the job; the segments change on the next Frame, which is why each
            // Undo or Redo is followed by one.
            Assert.True(RecordingEditor.Undo());
            editor.Frame();
            Assert.Equal("1:0.0-2.0", Segments());

            Assert.True(RecordingEditor.Redo());
            editor.Frame();
            Assert.Equal("1:0.0-2.0 2:3.0-5.0", Segments());
        }

        [Fact]
        public void CopyPutsTheCopyInMoveModeAndAPlacesIt()
        {
            Editor editor = Session();
            RecordingEditor.TracksToCopy = new List<int> { 1 };
            editor.Frame();
            // The copy of track 1 takes the next free id, 3, and is put straight into move mode.
            Assert.Equal(new[] { 3 }, RecordingEditor.TracksToMove);

            editor.Bar.SetTime(6);
            editor.HandleInput(Input(Keys.Enter), null);
            Assert.False(RecordingEditor.MoveMode);
            // With the cursor at 6, Enter places the copy at 6.0-8.0 and leaves move mode.
            Assert.Equal("1:0.0-2.0 2:3.0-5.0 3:6.0-8.0", Segments());

            // Placing and copying are two steps back.
            RecordingEditor.Undo();
            editor.Frame();
            // The first undo returns the copy to 0.0, its source's start, rather than removing it.
            Assert.Equal("1:0.0-2.0 2:3.0-5.0 3:0.0-2.0", Segments());
            RecordingEditor.Undo();
            editor.Frame();
            Assert.Equal("1:0.0-2.0 2:3.0-5.0", Segments());
        }

        [Fact]
        public void MoveTakesTheTrackToTheCursor()
        {
            Editor editor = Session();
            RecordingEditor.SetMoveMode(new List<int> { 2 });
            editor.Frame();
            // Entering move mode moves the cursor to the moved track's start, 3.
            Assert.Equal(3, editor.Bar.CurrentTime);

            editor.Bar.SetTime(8);
            editor.HandleInput(Input(Keys.Enter), null);
            // The track keeps its two-second length: at 8 it spans 8.0-10.0.
            Assert.Equal("1:0.0-2.0 2:8.0-10.0", Segments());

            RecordingEditor.Undo();
            editor.Frame();
            Assert.Equal("1:0.0-2.0 2:3.0-5.0", Segments());
        }

        [Fact]
        public void DeleteCutsTheMarkedSpanOfTheChosenTracks()
        {
            Editor editor = Session();
            RecordingEditor.DeleteMode = true;
            editor.Frame();
            editor.Bar.SetTime(4);
            editor.HandleInput(Input(Keys.Enter), null);
            // Enter at 4 set a marker; after B lifts it, the marks at 1 and 4 fix the span 1-4.
            editor.HandleInput(Input(Keys.B), null);     // B lifts the marker
            editor.Bar.SetTime(1);
            editor.HandleInput(Input(Keys.Enter), null);
            editor.Bar.SetTime(4);
            editor.HandleInput(Input(Keys.Enter), null);

            // Select all, then Up to Confirm Delete.
            Press(game.Screen<DeleteTrackMenuScreen>(), Keys.Enter, Keys.Up, Keys.Enter);
            editor.Frame();
            Assert.False(RecordingEditor.DeleteMode);
            // Cut at 1-4, track 1 keeps 0.0-1.0 and track 2 keeps 4.0-5.0, and both remainders get
            // new ids, 3 and 4.
            Assert.Equal("3:0.0-1.0 4:4.0-5.0", Segments());

            RecordingEditor.Undo();
            editor.Frame();
            Assert.Equal("1:0.0-2.0 2:3.0-5.0", Segments());
        }

        [Fact]
        public void ANewActionClearsTheRedoList()
        {
            Editor editor = Session(Take(0));
            Record(editor, Take(3));
            RecordingEditor.Undo();
            editor.Frame();
            Assert.Equal(1, RecordingEditor.RedoStackSize);

            Record(editor, Take(6));
            // Recording a new take after an undo empties the redo list.
            Assert.Equal(0, RecordingEditor.RedoStackSize);
        }

        [Fact]
        public void LowMemoryDropsTheOlderHistory()
        {
            game.ScreenManager.AddScreen(new JamStudioGameplayScreen(), null);
            Editor editor = Session();
            // Two history entries made directly: a cut of 0-1 from track 1, then a move of track
            // 2.
            RecordingEditor.undoManager.Delete(0, 1, RecordingEditor.Song, new List<int> { 1 }, editor.Bar, game.ScreenManager, null);
            RecordingEditor.undoManager.Move(new List<int> { 2 }, 1, RecordingEditor.Song, editor.Bar);

            // A little past nine tenths of the budget: the session frees the cut audio kept for undo.
            MemoryManager.Reset(0);
            // Nine tenths of the budget in bytes plus 1000; for example, were MaxMB 100, that is
            // 94,371,840 + 1000.
            MemoryManager.Reserve((int)(MemoryManager.MaxMB * 1024L * 1024L / 10 * 9) + 1000);
            // Crossing that mark drops the older entry, the delete, and keeps only the move.
            Assert.Equal(1, RecordingEditor.UndoStackSize);

            RecordingEditor.Undo();
            editor.Frame();
            // Undoing the remaining move puts track 2 back at 3.0, while the cut stays, leaving
            // track 1's remainder as id 3 at 1.0-2.0.
            Assert.Equal("2:3.0-5.0 3:1.0-2.0", Segments());
        }

        [Fact]
        public void EditMenuOpenedFromTheSessionLeavesTheSessionOpen()
        {
            JamStudioGameplayScreen session = new JamStudioGameplayScreen();
            game.ScreenManager.AddScreen(session, null);
            Press(session, Keys.Y);
            EditMenuScreen menu = game.Screen<EditMenuScreen>();

            // Four Downs then Enter choose the fifth entry of the menu that Y opened.
            Press(menu, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter);   // Delete
            Assert.True(RecordingEditor.DeleteMode);
            Assert.DoesNotContain(menu, game.ScreenManager.GetScreens());
            Assert.Contains(session, game.ScreenManager.GetScreens());
        }
    }
}
