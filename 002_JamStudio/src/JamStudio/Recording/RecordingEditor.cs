/*
 * Manages the song being built from microphone takes: it records new takes, merges them into a
 * shared working copy and lets the user delete, copy and move tracks, with each change going
 * through a shared undo manager. The song, the undo manager and the mode flags are static, so
 * other screens can queue requests by setting fields such as TracksToDelete, TracksToCopy or
 * lowerVolume. The next Update call then carries each request out against the time bar in a fixed
 * order and clears it. Recording starts in OnRecord. Every way of stopping it (the record button,
 * pause, the edit menu or a microphone force stop) ends in DoMerge, which adds the take to the
 * working copy as one undoable step. Delete mode picks a time range with two time bar markers.
 * Move mode shifts a set of track ids by the distance from the first track to the cursor.
 */
namespace JamStudio.Recording
{
    #region Using Statements

    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using CalypsoEngine;
    using JamStudio.Screen;
    using CalypsoEngine.GameStateManagement;
    using CalypsoHelper;
    #endregion
    /// <summary>
    /// Adds recording, undo/redo and delete/move/copy modes to the playback editor; most of its
    /// state is static and shared by every instance.
    /// </summary>
    public class RecordingEditor : PlaybackEditor
    {
        #region Delete/Copy Variables
        /// <summary>
        /// Track ids chosen for deletion on another screen; when non-null, the next Update deletes
        /// them over the marker range and sets this back to null.
        /// </summary>
        public static List<int> TracksToDelete = null;
        /// <summary>
        /// Track ids to duplicate; when non-null, the next Update runs ExecuteCopy and sets this
        /// back to null.
        /// </summary>
        public static List<int> TracksToCopy = null;
        /// <summary>
        /// Set by the static DeleteMode setter so that the next Update resets the time bar markers.
        /// </summary>
        private static bool timeBarResetMarkers = false;
        public static bool timeBarUnsetMarker = false;
        /// <summary>
        /// Set by SetSong; Update hands the working copy to the base editor, and the constructor
        /// keeps an already chosen song instead of creating an empty one.
        /// </summary>
        private static bool timeBarSetSong = false;
        /// <summary>
        /// Set when move mode begins; the next Update moves the time bar cursor to the first track
        /// being moved.
        /// </summary>
        private static bool setMoveMode = false;
        /// <summary>
        /// Time of a note queued by TimeBarAddNote; -1 means nothing is queued.
        /// </summary>
        private static double timeBarAddNoteTime = -1;
        /// <summary>
        /// When set, the next Update saves the current master volume and drops it to 0.1;
        /// restoreVolume later puts the saved value back.
        /// </summary>
        public static bool lowerVolume = false;
        public static bool restoreVolume = false;
        #endregion


        #region delete mode
        /// <summary>
        /// Whether or not the current song is in delete mode.
        /// </summary>
        protected static bool deleteMode = false;

        /// <summary>
        /// Whether or not the current song is in move mode.
        /// tracksToMove contains the list of track ids we are planning to move.
        /// </summary>
        private static List<int> tracksToMove = null;

        #endregion

        #region Properties
        public static ISongSave Song
        {
            get { return RecordingEditor.workingCopy; }
        }

        public static int UndoStackSize
        {
            get { return undoManager.undoStack.Count; }
        }

        public static int RedoStackSize
        {
            get { return undoManager.redoStack.Count; }
        }

        public static bool DeleteMode
        {
            get { return deleteMode; }
            // Turning delete mode on resets the markers and leaves move mode (which always shows
            // the exit message). Turning it off only clears the flag; ExitDeleteMode does the full
            // exit.
            set
            {
                deleteMode = value;
                if (deleteMode)
                {
                    PopUpManager.DisplayFirstTimeOnly(PopUpManager.ScreenId.DeleteMode);
                    timeBarResetMarkers = true;
                    ExitMoveMode();
                }
            }
        }

        public static List<int> TracksToMove
        {
            get { return tracksToMove; }
        }

        public static bool MoveMode
        {
            // Move mode has no flag of its own: it is on whenever a list of track ids is held.
            get { return tracksToMove != null; }
        }

        /// <summary>
        /// Starts move mode for the given ids. The list must be non-empty and its first id must be
        /// in the working copy, because Update looks that track up to place the cursor.
        /// </summary>
        public static void SetMoveMode(List<int> tracks)
        {
            tracksToMove = tracks;
            setMoveMode = true;
        }

        private static void ExitMoveMode()
        {
            tracksToMove = null;
            Text.DisplayMessage("Exiting Move Mode...");
        }

        public static bool NormalMode
        {
            get { return !MoveMode && !deleteMode; }
        }
        #endregion

        /// <summary>
        /// Replaced by each new editor, so Undo, Redo and the stack sizes always refer to the
        /// newest instance.
        /// </summary>
        internal static UndoManager undoManager;
        private Type pauseMenuType;

        private static ISongSave workingCopy;

        /// <summary>
        /// Static so that a new editor can detach the previous editor's handler before attaching
        /// its own.
        /// </summary>
        private static Recorder.MicrophoneForceStopEventHandler forceStopHandler;

        /// <summary>
        /// Master volume saved by the lowerVolume request, so that restoreVolume can bring it back.
        /// </summary>
        float oldVolume = 1;

        protected ScreenManager screenManager;

        public ScreenManager ScreenManager
        {
            set { screenManager = value; }
        }

        /// <summary>
        /// Creates a new undo manager and an empty song of saveType unless SetSong has already
        /// queued one. It then takes over the microphone force stop event, stops the recorder and
        /// empties the undo history.
        /// </summary>
        public RecordingEditor(Type pauseMenuType,
            bool alternateText,
            Type saveType)
            : base(false, alternateText, saveType)
        {
            undoManager = new UndoManager();
            this.pauseMenuType = pauseMenuType;

            if (!timeBarSetSong)
            {
                SetSong((ISongSave)CalypsoHelper.Functions.CreateInstance(saveType));
            }

            // A forced stop from the microphone still merges whatever was recorded, through
            // OnForceStop of the newest editor only: the song and the undo history are shared, so
            // an earlier editor's handler would merge the take a second time.
            Recorder.MicrophoneForceStop -= forceStopHandler;
            forceStopHandler = OnForceStop;
            Recorder.MicrophoneForceStop += forceStopHandler;
            Recorder.Stop();

            ClearUndoRedo();
        }

        /// <summary>
        /// Checks for null because it is static and can run before any editor has created the undo
        /// manager.
        /// </summary>
        public static void ClearUndoRedo()
        {
            if (undoManager != null)
            {
                undoManager.undoStack.Clear();
                undoManager.redoStack.Clear();
            }
        }

        protected override float MasterVolume
        {
            get
            {
                return base.MasterVolume;
            }
            // Passes the value to the microphones as well, so their level follows the playback
            // master volume.
            set
            {
                MicrophoneManager.SetVolume(value);
                base.MasterVolume = value;
            }
        }

        /// <summary>
        /// A null song is replaced by an empty instance of the configured save type. The song must
        /// be a SongSaveMic, because the cast below throws for any other type. The memory budget
        /// restarts from the song's size, and the time bar picks up the song on the next Update.
        /// </summary>
        public static void SetSong(ISongSave song)
        {
            if (song == null)
            {
                song = (ISongSave)CalypsoHelper.Functions.CreateInstance(JamStudio.GameConstants.Instance().SaveType);
            }
            workingCopy = song;
            ((SongSaveMic)workingCopy).AssignIds();
            ClearUndoRedo();
            MemoryManager.Reset(workingCopy.Size);
            timeBarSetSong = true;
        }

        public static void TimeBarAddNote(double time)
        {
            timeBarAddNoteTime = time;
        }

        /// <summary>
        /// Applies queued requests in this order: delete, copy, marker changes, song change,
        /// move-mode start, undo manager update, queued note and volume changes, and finally the
        /// base update. If lowerVolume and restoreVolume are both set in one frame, the volume is
        /// lowered first and then restored, so it ends where it started.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (TracksToDelete != null)
            {
                OnConfirmDelete(null, null);
                TracksToDelete = null;
            }

            if (TracksToCopy != null)
            {
                ExecuteCopy();
                TracksToCopy = null;
            }

            if (timeBarUnsetMarker)
            {
                timeBar.UnsetMarker();
                timeBarUnsetMarker = false;
            }

            if (timeBarResetMarkers)
            {
                timeBar.ResetMarkers();
                timeBarResetMarkers = false;
            }

            // Calls the base editor's two-argument SetSong, not the static one above, so the
            // timeBarSetSong flag is not set again.
            if (timeBarSetSong)
            {
                SetSong(workingCopy, true);
                timeBarSetSong = false;
            }

            if (setMoveMode)
            {
                timeBar.PopulateNoteTimesList();
                // Finds the first track to move and puts the cursor at its start time; the other
                // tracks keep their positions relative to it.
                int firstTrackId = tracksToMove[0];
                AudioSegment track = CalypsoHelper.Functions.Find<AudioSegment>(((SongSaveMic)workingCopy).songSegmentList, (segment) => segment.id == firstTrackId);
                timeBar.SetTime(track.time);
                setMoveMode = false;
            }

            undoManager.Update(workingCopy, timeBar);

            if (timeBarAddNoteTime != -1)
            {
                timeBar.AddNote(timeBarAddNoteTime);
                timeBarAddNoteTime = -1;
            }

            if (lowerVolume)
            {
                oldVolume = this.MasterVolume;
                this.MasterVolume = 0.1f;
                lowerVolume = false;
            }

            if (restoreVolume)
            {
                this.MasterVolume = oldVolume;
                restoreVolume = false;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Stops playback, sets AutoStop back to true and detaches the recorder timer set in
        /// OnRecord. If the take has data, the undo entry is pushed before the merge, so Undo can
        /// remove the take as a whole. The take's size is reserved in memory and the cursor goes to
        /// the take's length. The time bar leaves recording state even when nothing was captured.
        /// </summary>
        private void DoMerge()
        {
            PlaybackManager.AutoStop = true;
            PlaybackManager.Pause();
            PlaybackManager.SetTimer(null);

            if (Recorder.HasData)
            {
                undoManager.PushUndo(Recorder.Song);


                workingCopy.Merge(Recorder.Song);
                if (Recorder.Song is SongSaveMic)
                {
                    MemoryManager.Reserve(((SongSaveMic)Recorder.Song).Size);
                }

                timeBar.SetTime(Recorder.Song.SongLength);

            }

            timeBar.StopRecording();

        }

        public void StopRecordingAndMerge()
        {
            Recorder.Stop();
            DoMerge();
        }

        /// <summary>
        /// Reached from the recorder's force stop event, so it merges without calling
        /// Recorder.Stop.
        /// </summary>
        private void OnForceStop()
        {
            DoMerge();
        }

        public static bool Undo()
        {
            return undoManager.Undo();
        }

        public static bool Redo()
        {
            return undoManager.Redo();
        }

        /// <summary>
        /// Pauses playback, clears the markers and leaves delete mode.
        /// </summary>
        public void ExitDeleteMode()
        {
            PlaybackManager.Pause();
            timeBar.ResetMarkers();
            deleteMode = false;
            Text.DisplayMessage("Exiting Delete Mode...");
        }

        /// <summary>
        /// B removes the last marker, or leaves delete mode and opens the edit menu when no marker
        /// is set. A sets a marker; once both are set, the selected range goes to a deletion menu
        /// (microphone songs) or to a confirmation box (drum songs).
        /// </summary>
        private void HandleInputDeleteMode(InputState input, PlayerIndex? ControllingPlayer)
        {
            PlayerIndex playerIndex;
            

            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
            {
                if (!timeBar.MarkerOneSet)
                {
                    ExitDeleteMode();
                    screenManager.AddScreen(new EditMenuScreen(JamStudioGame.DOUBLETS), ControllingPlayer);
                }
                else
                {
                    timeBar.UnsetMarker();
                }
            }

            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                timeBar.SetMarker();
                if (timeBar.MarkersSet)
                {
                    if (workingCopy is SongSaveMic)
                    {
                        List<int> ids;
                        List<AudioSegment> selected = ((SongSaveMic)workingCopy).Excerpt(timeBar.MarkerOne, timeBar.MarkerTwo, out ids);

                        // An empty selection shows a notice and removes the second marker, so the
                        // user can pick the range again.
                        if (selected.Count > 0)
                        {
                            PlaybackManager.Pause();
                            screenManager.AddScreen(new DeleteTrackMenuScreen(ids, selected), ControllingPlayer);
                        }
                        else
                        {
                            string notificationText = "Nothing in selected area!";
                            NotificationBoxScreen notificationScreen = new NotificationBoxScreen(notificationText);
                            screenManager.AddScreen(notificationScreen, ControllingPlayer);
                            timeBar.UnsetMarker();
                        }
                    }
                    else if (workingCopy is SongSaveDrum)
                    {
                        string message = "Delete the selected notes?";
                        MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);
                        // Accepting the box deletes through OnConfirmDelete; cancelling removes
                        // the second marker.
                        confirmExitMessageBox.Accepted += OnConfirmDelete;
                        confirmExitMessageBox.Cancelled += OnDeleteCancelled;
                        if (screenManager != null)
                        {
                            screenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accept handler for the "Exit Move Mode?" box.
        /// </summary>
        private void ExitMoveModeHandler(object sender, PlayerIndexEventArgs e)
        {
            ExitMoveMode();
        }

        /// <summary>
        /// B asks before leaving move mode. A moves every selected track by the cursor time minus
        /// the first track's time through the undo manager, so the move can be undone. For example,
        /// first track at 4.0 s and cursor at 10.5 s gives a delta of 6.5 s for all of them.
        /// Clearing the list afterwards ends move mode without the exit message.
        /// </summary>
        private void HandleInputMoveMode(InputState input, PlayerIndex? ControllingPlayer)
        {
            PlayerIndex playerIndex;

            if (input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex))
            {
                screenManager.AddMessageBox("Exit Move Mode?", ExitMoveModeHandler, ControllingPlayer);
            }

            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                int firstMoveTrackId = TracksToMove[0];
                AudioSegment moveTrack = CalypsoHelper.Functions.Find<AudioSegment>(((SongSaveMic)workingCopy).songSegmentList, (segment) => segment.id == firstMoveTrackId);
                double timeDelta = timeBar.CurrentTime - moveTrack.time;

                undoManager.Move(TracksToMove, timeDelta, workingCopy, timeBar);
                tracksToMove = null;
            }
        }

        public override void HandleInput(InputState input, PlayerIndex? ControllingPlayer)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            GamePadState[] gamePadStates = input.CurrentGamePadStates;

            bool gamePadDisconnected = false;
            // Checks the four gamepads and stops at the first one that was connected and is not
            // now. Its flag is cleared so that one disconnection is handled only once.
            for (int i = 0; i < 4; i++)
            {
                gamePadDisconnected = !gamePadStates[i].IsConnected &&
                                 input.GamePadWasConnected[i];
                if (gamePadDisconnected)
                {
                    input.GamePadWasConnected[i] = false;
                    break;
                }
            }

            // Pausing or losing a pad merges any take in progress, pauses playback and skips all
            // other input for this frame.
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                if (CalypsoEngine.Recorder.IsRecording)
                {
                    StopRecordingAndMerge();
                }
                PlaybackManager.Pause();

                return;
            }

            // Playback controls get NormalMode, so the base editor can limit them while delete or
            // move mode is on.
            base.HandleInput(input, NormalMode, ControllingPlayer);

            if (input.IsNewButtonPress(ButtonManager.Record))
            {
              OnRecord();
            }
            if (input.IsNewButtonPress(ButtonManager.Edit) && NormalMode)
            {
                if (CalypsoEngine.Recorder.IsRecording)
                {
                    StopRecordingAndMerge();
                }
                PlaybackManager.Pause();
                screenManager.AddScreen(new EditMenuScreen(JamStudioGame.DOUBLETS), ControllingPlayer);
            }
            // Delete mode is checked first; entering delete mode also ends move mode.
            if (deleteMode)
            {
                HandleInputDeleteMode(input, ControllingPlayer);
            }
            else if (MoveMode)
            {
                HandleInputMoveMode(input, ControllingPlayer);
            }
        }

        /// <summary>
        /// Toggles recording. Starting requires delete mode to be off, a connected microphone and
        /// memory that is not critical. If playback is already running, microphones are unmuted,
        /// and in Kinect mode Update is asked to lower the volume. AutoStop is turned off so
        /// playback runs past the song's end. The recorder starts at the cursor and its timer
        /// drives playback until DoMerge detaches it.
        /// </summary>
        protected virtual void OnRecord()
        {
            if (deleteMode)
            {
                ScreenManager.AddNotificationBoxS("Please exit Delete Mode to record.");
                return;
            }

            if (!CalypsoEngine.Recorder.IsRecording)
            {
                if (!MicrophoneManager.HasConnectedMicrophones)
                {
                    ScreenManager.AddNotificationBoxS("No active microphones.\n\nPlease add microphones on the Microphone Select screen.");
                    return;
                }

                if (MemoryManager.IsCritical)
                {
                    FunctionsJ.DisplayOutOfMemory();
                    return;
                }


                if (PlaybackManager.IsPlaying)
                {
                    MicrophoneManager.UnMute();

                    if (JamStudio.GameConstants.Instance().kinectMode)
                    {
                        lowerVolume = true;
                    }
                }
                PlaybackManager.AutoStop = false;
                Recorder.Reset();
                CalypsoEngine.Recorder.SetTime(timeBar.CurrentTime);
                timeBar.StartRecording();
                PlaybackManager.SetTimer(CalypsoEngine.Recorder.RecorderTimer);
                PlaybackManager.UnPause();  
                Recorder.UnPause();
            }
            else
            {
                StopRecordingAndMerge();
            }


        }

        /// <summary>
        /// Chooses the hint by mode and by whether any microphone is active.
        /// </summary>
        protected override void OnNothingToPlayback()
        {
            if (deleteMode)
            {
                Text.DisplayMessage("Nothing to playback!");
            }
            else if (MicrophoneManager.HasActiveMicrophones)
            {
                Text.DisplayMessage("Nothing to playback.  Press X to begin recording.");
            }
            else
            {
                Text.DisplayMessage("Nothing to playback.  Activate microphones or load a recording in the menu.");
            }
        }

        /// <summary>
        /// Puts the markers in order, so markers at 12.0 and 3.5 give the range 3.5 to 12.0.
        /// Deletion goes through the undo manager with the current TracksToDelete. When Update
        /// calls this there is no event, so the player index is null.
        /// </summary>
        void OnConfirmDelete(object sender, PlayerIndexEventArgs e)
        {
            double lowerBound, upperBound;
            if (timeBar.MarkerOne < timeBar.MarkerTwo)
            {
                lowerBound = timeBar.MarkerOne;
                upperBound = timeBar.MarkerTwo;
            }
            else
            {
                lowerBound = timeBar.MarkerTwo;
                upperBound = timeBar.MarkerOne;
            }
            undoManager.Delete(lowerBound, upperBound, workingCopy, TracksToDelete, timeBar, screenManager, e != null ? e.PlayerIndex : (PlayerIndex?)null);
        }

        void OnDeleteCancelled(object sender, PlayerIndexEventArgs e)
        {
            timeBar.UnsetMarker();
        }

        /// <summary>
        /// Refuses when the copies would raise the track count above 250: 248 tracks plus 3 copies
        /// is 251 and is refused, while 247 plus 3 is allowed. Each selected track is copied and
        /// given a new id from the working copy. Any exception while copying is reported as
        /// insufficient memory, and nothing is merged. The copies are then merged as one undo step,
        /// and move mode starts with their ids so the user can place them.
        /// </summary>
        private void ExecuteCopy()
        {
            int totalTracks = TracksToCopy.Count + ((SongSaveMic)workingCopy).songSegmentList.Count;
            if (totalTracks > 250)
            {
                screenManager.AddNotificationBox(String.Format("You have reached the maximum number\nof tracks ({0}).  Unable to copy.", 250));
                return;
            }

            SongSaveMic copiedTracks = new SongSaveMic();
            AudioSegment audioSegment, copyClip;
            try
            {
                foreach (int id in TracksToCopy)
                {
                    audioSegment = CalypsoHelper.Functions.Find<AudioSegment>(((SongSaveMic)workingCopy).songSegmentList, (x) => x.id == id);
                    copyClip = audioSegment.Copy();
                    copyClip.id = ((SongSaveMic)workingCopy).GetNextId(); 
                    copiedTracks.Add(copyClip);
                }
            }
            catch
            {
                ScreenManager.AddNotificationBoxS("Insufficient memory to copy.");
                return;
            }

            undoManager.PushUndo(copiedTracks);
            workingCopy.Merge(copiedTracks);
            MemoryManager.Reserve(copiedTracks.Size);

            tracksToMove = new List<int>();
            for (int i = 0; i < copiedTracks.songSegmentList.Count; i++)
            {
                tracksToMove.Add(copiedTracks.songSegmentList[i].id);
            }
            setMoveMode = true;
            screenManager.AddNotificationBox(String.Format("Track{0} copied.  Please move track{0} to desired location.", CalypsoHelper.Functions.Pluralizer(copiedTracks.songSegmentList)));
        }
    }
}
