/*
 * Records notes into a shared working song, deletes ranges of notes, and undoes or redoes both
 * kinds of change, on top of the playback view. Almost all state is static and shared by every
 * instance. Static calls such as SetSong, Undo, Redo and TimeBarAddNote only set pending fields.
 * Update then applies them to the working song and the time bar, before base.Update runs.
 * HandleInput starts and stops recording and drives a two-marker delete flow that ends in a
 * confirmation box. Each accepted merge or delete pushes its notes onto the undo stack.
 */
using System;
using System.Collections.Generic;
using CalypsoEngine;
using CalypsoHelper;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using JamStudioScreen;

namespace JamStudio
{
    public class RecordingEditor : PlaybackEditor
    {

        #region internals
        /// <summary>
        /// One reversible change. IsAddedNotes is true for notes merged in from a recording and
        /// false for notes removed by a delete, and Notes holds exactly those notes.
        /// </summary>
        struct UndoData
        {
            public bool IsAddedNotes;
            public SongSave Notes;

            public UndoData(bool isAddedNotes, SongSave notes)
            {
                IsAddedNotes = isAddedNotes;
                Notes = notes;
            }
        }

        /// <summary>
        /// Pending request flags and values set by static methods. Update consumes each one and
        /// resets it.
        /// </summary>
        static bool timeBarResetMarkers = false;

        static bool timeBarSetSong = false;

        static bool calculateButtonCalloutPositions = false;

        /// <summary>
        /// -1 means no note is queued, so a note can never be queued at time -1.
        /// </summary>
        static double timeBarAddNoteTime = -1;

        static Stack<UndoData> undoStack = new Stack<UndoData>();
        static Stack<UndoData> redoStack = new Stack<UndoData>();

        /// <summary>
        /// Pending undo and redo actions. A non-null Notes marks the action as waiting for Update.
        /// </summary>
        static UndoData undoMe;
        static UndoData redoMe;

        static bool deleteMode = false;

        Type pauseMenuType;

        ScreenManager screenManager;
        #endregion


        public RecordingEditor(Type pauseMenuType, bool alternateText)
            : base(false, alternateText)
        {
            this.pauseMenuType = pauseMenuType;

            // SetSong raises timeBarSetSong until Update hands the song to the base class. If
            // SetSong was called just before construction, that song is kept; otherwise the editor
            // starts from an empty one.
            if (!timeBarSetSong)
            {
                SetSong(new SongSave());
            }

            CalypsoEngine.Recorder.Stop();
            ClearUndoRedo();
        }


        #region save states
        // you need to call clearundoredo() after any significant changes.
        public static void ClearUndoRedo()
        {
            undoStack.Clear();
            redoStack.Clear();
        }


        static SongSave workingCopy;
        public static void SetSong(SongSave song)
        {
            // A null song is replaced by an empty one, so workingCopy is never null after this
            // call.
            if (song == null) song = new SongSave();
            workingCopy = song;
            ClearUndoRedo();
            timeBarSetSong = true;
        }

        public static SongSave Song
        {
            get { return workingCopy; }
        }

        #endregion


        #region Interaction

        public static void TimeBarAddNote(double time)
        {
            timeBarAddNoteTime = time;
        }

        public static void CalculateButtonCalloutPositions()
        {
            calculateButtonCalloutPositions = true;
        }

        public static int UndoStackSize
        {
            get
            {
                return undoStack.Count;
            }
        }
        public static int RedoStackSize
        {
            get
            {
                return redoStack.Count;
            }
        }

        public static bool DeleteMode
        {
            get
            {
                return deleteMode;
            }
            set
            {
                deleteMode = value;

                // Entering delete mode queues a marker reset for the next Update. Leaving through
                // this setter does not clear the markers.
                if (deleteMode)
                    timeBarResetMarkers = true;
            }
        }
        public ScreenManager ScreenManager
        {
            set { screenManager = value; }
        }

        #endregion



        public override void Update(GameTime gameTime)
        {
            if (timeBarResetMarkers)
            {
                timeBar.ResetMarkers();
                timeBarResetMarkers = false;
            }

            if (timeBarSetSong)
            {
                // Base SetSong is deferred to Update, so static callers never touch the time bar
                // directly.
                base.SetSong(workingCopy);
                timeBarSetSong = false;
            }
            if (undoMe.Notes != null)
            {
                // Undoing a recording removes its notes again, from both the song and the time
                // bar.
                if (undoMe.IsAddedNotes)
                {
                    // undo added notes, so remove noes
                    workingCopy.RemoveNotes(undoMe.Notes);
                    timeBar.RemoveNotes(undoMe.Notes);
                }
                else
                {
                    // undo removed notes, so merge back in (slow)
                    workingCopy.Merge(undoMe.Notes);
                    foreach (SongSave.NoteEntry note in undoMe.Notes.NotesList)
                    {
                        timeBar.AddNote(note.time);
                    }
                }
                // UndoData is a struct, so this clears only the pending copy in undoMe. The copy
                // already pushed onto redoStack keeps its notes.
                undoMe.Notes = null;
            }

            if (redoMe.Notes != null)
            {
                // Redo repeats the original change: merge for recordings and removal for deletes,
                // mirroring the undo branch above.
                if (redoMe.IsAddedNotes)
                {
                    // added again
                    workingCopy.Merge(redoMe.Notes);
                    foreach (SongSave.NoteEntry note in redoMe.Notes.NotesList)
                    {
                        timeBar.AddNote(note.time);
                    }
                }
                else
                {
                    // removed again
                    workingCopy.RemoveNotes(redoMe.Notes);
                    timeBar.RemoveNotes(redoMe.Notes);
                }
                redoMe.Notes = null;
            }

            if (timeBarAddNoteTime != -1)
            {
                timeBar.AddNote(timeBarAddNoteTime);
                timeBarAddNoteTime = -1;
            }

            if (calculateButtonCalloutPositions)
            {
                timeBar.CalculateButtonCalloutPositions();
                calculateButtonCalloutPositions = false;
            }

            base.Update(gameTime);
        }


        #region interactions

        public void StopRecordingAndMerge()
        {

            // Restores the playback settings that starting a recording changed: AutoStop back on,
            // and the timer detached from the recorder.
            PlaybackManager.AutoStop = true;
            PlaybackManager.Pause();
            PlaybackManager.SetTimer(null);
            CalypsoEngine.Recorder.Stop();
            // An empty take leaves no undo entry. Otherwise the whole take becomes one undo step,
            // so a single Undo removes all of it.
            if (Recorder.HasData)
            {
                undoStack.Push(new UndoData(true, Recorder.Song));
                workingCopy.Merge(Recorder.Song);
            }

        }

        public static bool Undo()
        {
            if (undoStack.Count > 0)
            {
                // The popped entry moves onto the opposite stack, so Undo and Redo can alternate
                // over the same change. Only the latest call before Update is applied.
                undoMe = undoStack.Pop();
                redoStack.Push(undoMe);
                return true;
            }
            return false;
        }
        public static bool Redo()
        {
            if (redoStack.Count > 0)
            {
                redoMe = redoStack.Pop();
                undoStack.Push(redoMe);
                return true;
            }
            return false;
        }


        public void ExitDeleteMode()
        {
            timeBar.ResetMarkers();
            deleteMode = false;
            CalypsoHelper.Text.DisplayMessage("Exiting Delete Mode...");
        }

        #endregion


        public override void  HandleInput(InputState input, PlayerIndex? ControllingPlayer)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // detect gamepad disconnect
            GamePadState[] gamepadStates = input.CurrentGamePadStates;
            bool disconnected = false;
            // Checks the four controller slots and stops at the first one that was connected and
            // no longer is. Clearing its flag makes each disconnect count only once.
            for (int i = 0; i < 4; i++)
            {
                disconnected = !gamepadStates[i].IsConnected && input.GamePadWasConnected[i];
                if (disconnected)
                {
                    input.GamePadWasConnected[i] = false;
                    break;
                }
            }
            // cancel game and return to pause
            if (input.IsPauseGame(ControllingPlayer) || disconnected)
            {
                // Pausing or a disconnect ends any recording in progress, so the take is merged
                // and undoable. The early return skips all other input this frame.
                if (CalypsoEngine.Recorder.IsRecording)
                {
                    StopRecordingAndMerge();
                }
                PlaybackManager.Pause();
                return;
            }

            // If playing, stop playing
            base.HandleInput(input, ControllingPlayer);


            PlayerIndex playerIndex;

            // record and stop
            if (input.IsNewButtonPress(Buttons.DPadUp, ControllingPlayer, out playerIndex)
                && !RecordingEditor.DPadLeftRightHeldDown(input, ControllingPlayer)
                && !input.IsButtonHeldDown(Buttons.DPadDown, ControllingPlayer, out playerIndex))
            {
                if (deleteMode)
                {
                    CalypsoHelper.Text.DisplayMessage("Exit Delete Mode to Record.");
                }
                else
                {
                    if (!CalypsoEngine.Recorder.IsRecording)
                    {
                        // Starting a take turns AutoStop off, places the recorder at the time
                        // bar's current position, and makes playback follow the recorder's timer.
                        // StopRecordingAndMerge reverses these steps.
                        PlaybackManager.AutoStop = false;
                        Recorder.Reset();
                        CalypsoEngine.Recorder.SetTime(timeBar.CurrentTime);
                        PlaybackManager.SetTimer(CalypsoEngine.Recorder.RecorderTimer);
                        CalypsoEngine.Recorder.UnPause();
                    }
                    else
                    {
                        StopRecordingAndMerge();
                    }
                }
            }

            if (deleteMode)
            {

                // exit delete mode
                if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
                {
                    // With no marker set, A leaves delete mode and opens the pause menu with the
                    // undo/redo menu above it. With a marker set, A only steps one marker back.
                    if (!timeBar.MarkerOneSet)
                    {
                        ExitDeleteMode();
                        screenManager.AddScreen(pauseMenuType, ControllingPlayer);
                        screenManager.AddScreen(typeof(UndoRedoMenuScreen), ControllingPlayer);
                    }
                    else
                    {
                        timeBar.UnsetMarker();
                    }
                }
                // delete
                if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
                {
                    // The first B sets one marker and the second sets the other. Once both are
                    // set, a confirmation box asks before deleting. A new box and handler pair is
                    // created on every request.
                    timeBar.SetMarker();
                    if (timeBar.MarkersSet)
                    {
                        string message = "Delete the selected notes?";
                        MessageBoxScreen confirmDeleteMessageBox = new MessageBoxScreen(message);

                        confirmDeleteMessageBox.Accepted += OnConfirmDelete;
                        confirmDeleteMessageBox.Cancelled += OnDeleteCancelled;

                        if (screenManager != null)
                        {

                            screenManager.AddScreen(confirmDeleteMessageBox, ControllingPlayer);

                        }


                    }
                }

            }

        }

        protected override void OnNothingToPlayback()
        {
            // Delete mode leaves out the recording hint, because recording is refused in that
            // mode.
            if (deleteMode)
            {
                CalypsoHelper.Text.DisplayMessage("Nothing to playback!");
            }
            else
            {
                CalypsoHelper.Text.DisplayMessage("Nothing to playback.  Press Up on the DPad to begin recording.");
            }
        }

        void OnConfirmDelete(object sender, PlayerIndexEventArgs e)
        {
            double t1, t2;
            // The markers may be placed in either order, so they are sorted into a range. For
            // example, marker one at 12.5 and marker two at 4.0 give t1 = 4.0 and t2 = 12.5.
            if (timeBar.MarkerOne < timeBar.MarkerTwo)
            {
                t1 = timeBar.MarkerOne;
                t2 = timeBar.MarkerTwo;
            }
            else
            {
                t1 = timeBar.MarkerTwo;
                t2 = timeBar.MarkerOne;
            }

            // The returned song holds the notes taken out of the range. When it has notes, it
            // becomes an undo entry with IsAddedNotes false and is removed from the time bar.
            SongSave song = workingCopy.RemoveNotes(t1, t2);
            if (!song.IsEmpty)
            {
                undoStack.Push(new UndoData(false, song));
                timeBar.RemoveNotes(song);
                timeBar.ResetMarkers();
            }
            else
            {
                string message = "No notes selected!";
                NotificationBoxScreen confirmDeleteMessageBox = new NotificationBoxScreen(message);
                screenManager.AddScreen(confirmDeleteMessageBox, e.PlayerIndex);
                // When the range holds no notes, only the last marker is unset, so the user can
                // choose a new end point without starting over.
                timeBar.UnsetMarker();
            }

            

        }
        void OnDeleteCancelled(object sender, PlayerIndexEventArgs e)
        {
            // Cancelling keeps the first marker and drops only the second.
            timeBar.UnsetMarker();
        }

    }


}
