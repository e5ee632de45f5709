#region File Description
//-----------------------------------------------------------------------------
// UndoManager
//-----------------------------------------------------------------------------
#endregion

#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

// XNA 4.0 compatibility
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CalypsoEngine.GameStateManagement;
using CalypsoEngine;
using CalypsoHelper;
#endregion

namespace JamStudio.Recording
{
    /// <summary>
    /// UndoManager handles supporting various Undo and Redo operations.
    /// </summary>
    internal partial class UndoManager
    {
        #region private variables
        /// <summary>
        /// The last action that was undone
        /// </summary>
        private IUndoData undoMe;
        /// <summary>
        /// the last action that was redone
        /// </summary>
        private IUndoData redoMe;
        /// <summary>
        /// Undo history, newest action on top. Undo moves the top entry to redoStack and Redo moves
        /// it back, so an action is always in exactly one of the two stacks until the redo list is
        /// cleared.
        /// </summary>
        public Stack<IUndoData> undoStack;
        public Stack<IUndoData> redoStack;
        #endregion

        #region public functions
        public UndoManager()
        {
            undoStack = new Stack<UndoManager.IUndoData>();
            redoStack = new Stack<UndoManager.IUndoData>();
        }

        /// <summary>
        /// Pushes an undo of the full song onto the stack, then clears the redo history.
        /// </summary>
        /// <param name="song"></param>
        public void PushUndo(ISongSave song)
        {
            // Any new action ends the redo history, so it is cleared before the snapshot is
            // pushed.
            ClearRedoList();
            // A drum snapshot is recorded as "notes added", so undoing it removes those notes. A
            // mic snapshot goes in as Added with nothing Removed.
            if (song is SongSaveDrum)
                undoStack.Push(new UndoManager.UndoDataDrum(true, (SongSaveDrum) song));
            else if (song is SongSaveMic)
                undoStack.Push(new UndoManager.UndoDataMic(null, (SongSaveMic)song));
            //PushUndo code handles ISongSave types.  If you add to it, make sure to add code here as well.
        }

        /// <summary>
        /// Pops the first item off of the undo stack.
        /// </summary>
        /// <returns>True if there was an item to undo</returns>
        public bool Undo()
        {
            if (undoStack.Count > 0)
            {
                // Undo only queues the entry here. The song and time bar are changed later, in
                // Update.
                undoMe = undoStack.Pop();
                redoStack.Push(undoMe);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Pops the first item off of the redo stack.
        /// </summary>
        /// <returns>True if there was an item to redo</returns>
        public bool Redo()
        {
            if (redoStack.Count > 0)
            {
                // Like Undo, this only queues the entry. Update applies it to the song on the next
                // call.
                redoMe = redoStack.Pop();
                
                undoStack.Push(redoMe);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Erases the redo history
        /// </summary>
        public void ClearRedoList()
        {
            // Entries discarded from the redo list give back the memory reserved for their added
            // mic audio. Drum and move entries hold no reservation.
            while (redoStack.Count > 0)
            {
                IUndoData data = redoStack.Pop();
                if (data is UndoManager.UndoDataMic)
                {
                    CalypsoEngine.MemoryManager.Free(((UndoManager.UndoDataMic)data).Added.Size);
                }
            }
        }

        /// <summary>
        /// Undoable delete request.
        /// </summary>
        /// <param name="startTime">the start time, in song seconds</param>
        /// <param name="endTime">the end time, in song seconds</param>
        /// <param name="workingCopy">the song to delete from</param>
        /// <param name="trackIds">the list of trackids - if this will not remove any tracks, send in an empty List<>.</param>
        /// <param name="timeBar">handle to the timebar object</param>
        public void Delete(double startTime, double endTime, ISongSave workingCopy, List<int> trackIds, TimeBar timeBar, ScreenManager screenManager, PlayerIndex? playerIndex)
        {
            // A drum delete takes every note whose time lies in [startTime, endTime], with both
            // ends included.
            if (workingCopy is SongSaveDrum)
            {
                SongSaveDrum deleted = ((SongSaveDrum)workingCopy).RemoveNotes(startTime, endTime);
                // An empty selection pushes nothing, so Undo never gets an entry that does
                // nothing.
                if (!deleted.IsEmpty)
                {
                    undoStack.Push(new UndoManager.UndoDataDrum(false, deleted));
                    timeBar.RemoveNotes(deleted);
                    timeBar.ResetMarkers();
                }
                else
                {
                    string message = "No notes selected!";
                    NotificationBoxScreen notificationBoxScreen =
                        new NotificationBoxScreen(message);
                    screenManager.AddScreen(notificationBoxScreen, playerIndex);
                    timeBar.UnsetMarker();
                }
            }
            else if (workingCopy is SongSaveMic)
            {
                SongSaveMic deleted, old;
                // When Remove returns false, the method returns at once without clearing the redo
                // list or showing any message.
                bool tracksDeleted = ((SongSaveMic)workingCopy).Remove(startTime, endTime, trackIds, out deleted, out old);
                if (!tracksDeleted)
                {
                    return;
                }
                else if (!deleted.IsEmpty)
                {
                    // For mic audio, the cut-out part goes in as Removed and the remaining old
                    // data as Added. The size of the old data is then reserved, and ClearRedoList
                    // later frees that same amount.
                    undoStack.Push(new UndoManager.UndoDataMic(deleted, old));
                    CalypsoEngine.MemoryManager.Reserve(old.Size);
                    timeBar.PopulateNoteTimesList();
                    timeBar.ResetMarkers();
                }
                else
                {
                    string message = "Nothing in selected area!";
                    NotificationBoxScreen notificationBoxScreen =
                        new NotificationBoxScreen(message);
                    screenManager.AddScreen(notificationBoxScreen, playerIndex);
                    timeBar.UnsetMarker();
                }
            }
            else
            {
                Text.DisplayMessage("OnConfirmDelete is not implemented for " + workingCopy.GetType().ToString());
            }
            // This runs even when nothing was deleted or the type is not handled, so an empty
            // selection still drops the redo history.
            ClearRedoList();
        }

        /// <summary>
        /// Undoable move track request.
        /// </summary>
        /// <param name="trackIds">the tracks to move</param>
        /// <param name="offset">how long to move them</param>
        /// <param name="workingCopy">the song to move in</param>
        /// <param name="timeBar">handle to the timebar</param>
        public void Move(List<int> trackIds, double offset, ISongSave workingCopy, TimeBar timeBar)
        {
            // The entry is pushed before the move is done, and only the track ids and the offset
            // are kept. Undo replays the move with the offset negated.
            UndoManager.UndoDataMove data = new UndoManager.UndoDataMove(trackIds, offset);
            undoStack.Push(data);
            ExecuteMove(workingCopy, timeBar, false, data);
            ClearRedoList();
        }

        /// <summary>
        /// Moving a mic recording is really complicated, so I made a function.
        /// </summary>
        /// <param name="isUndoAction">whether to treat the move as a normal move or in the direction of undo</param>
        /// <param name="undoData">the object containing the UndoDataMove</param>
        private void ExecuteMove(ISongSave workingCopy, TimeBar timeBar, bool isUndoAction, UndoManager.IUndoData undoData)
        {
            UndoManager.UndoDataMove undoDataMove = (UndoManager.UndoDataMove)undoData;
            double offset = undoDataMove.Offset;
            if (isUndoAction)
            {
                // Undo moves the tracks back by the same amount. For example, a move of +2.5 s is
                // undone as -2.5 s.
                offset = -offset;
            }
            // -1 means no marker has been found yet. The marker goes to the first matching track
            // in list order, and that check also treats a track that really lands at -1 as unset.
            double markerTime = -1;
            // The cast assumes a mic song. Moves are only ever replayed against a SongSaveMic.
            foreach (AudioSegment track in ((SongSaveMic)workingCopy).songSegmentList)
            {
                if (undoDataMove.TrackIds.Contains(track.id))
                {
                    track.time += offset;
                    if (markerTime == -1)
                    {
                        markerTime = track.time;
                    }
                }
            }
            ((SongSaveMic)workingCopy).Reorder();
            timeBar.PopulateNoteTimesList();
            timeBar.SetTime(markerTime);
            timeBar.CalculateMaxTime();
            // Math.Abs is used so an undo reports a positive distance, for example "moved 2.5
            // seconds".
            Text.DisplayMessage(String.Format("Track{0} moved {1} seconds.", CalypsoHelper.Functions.Pluralizer<int>(undoDataMove.TrackIds), Math.Abs(Math.Round(offset, 1))));
        }

        /// <summary>
        /// Helper function to Update()
        /// </summary>
        /// <param name="songSave">the track to report</param>
        /// <param name="added">did we add it?</param>
        /// <returns>the string to report</returns>
        private string GetReportText(SongSaveMic songSave, bool added)
        {
            return string.Format("{0} track{1} {2}.  ", songSave.songSegmentList.Count, CalypsoHelper.Functions.Pluralizer<AudioSegment>(songSave.songSegmentList), (added) ? "added" : "removed");
        }

        /// <summary>
        /// Helper function to Update()
        /// </summary>
        /// <param name="undoData">the data to report</param>
        /// <param name="isUndo">whether this was an undo or redo action</param>
        private void ReportUndo(UndoManager.IUndoData undoData, bool isUndo)
        {
            UndoManager.UndoDataMic recording = (UndoManager.UndoDataMic)undoData;
            string reportText = string.Empty;
            // Either part may be null or empty. Each non-empty part adds its own sentence to the
            // message.
            if (recording.Added != null && !recording.Added.IsEmpty)
            {
                // On undo, the added part is reported as removed, and the other way round on redo.
                reportText += GetReportText(recording.Added, !isUndo);
            }
            if (recording.Removed != null && !recording.Removed.IsEmpty)
            {
                reportText += GetReportText(recording.Removed, isUndo);
            }
            Text.DisplayMessage(reportText);
        }

        /// <summary>
        /// Determine what actions are required on the active stack and timebar to resolve the undo/redo requests.
        /// </summary>
        public void Update(ISongSave workingCopy, TimeBar timeBar)
        {
            // At most one undo and one redo are applied per call. Each queued entry is cleared
            // after it is applied, so it is never applied twice.
            if (undoMe != null)
            {
                if (workingCopy is SongSaveDrum)
                {
                    UndoManager.UndoDataDrum undoMeDrum = (UndoManager.UndoDataDrum)undoMe;
                    // For drums, undo does the opposite of what the entry records. Added notes are
                    // removed, and deleted notes are merged back in at their sorted times.
                    if (undoMeDrum.IsAddedNotes)
                    {
                        ((SongSaveDrum)workingCopy).RemoveNotes(undoMeDrum.Notes);
                        timeBar.RemoveNotes(undoMeDrum.Notes);
                    }
                    else
                    {
                        workingCopy.Merge(undoMeDrum.Notes);
                        foreach (SongSaveDrum.NoteEntry note in undoMeDrum.Notes.NotesList)
                        {
                            timeBar.AddNote(note.time);
                        }
                    }                    
                }
                else if (workingCopy is SongSaveMic)
                {
                    if (undoMe is UndoManager.UndoDataMic)
                    {
                        UndoManager.UndoDataMic undoMeMic = (UndoManager.UndoDataMic) undoMe;
                        ((SongSaveMic)workingCopy).Remove(undoMeMic.Added);
                        ((SongSaveMic)workingCopy).Merge(undoMeMic.Removed);
                        ReportUndo(undoMe, true);

                        timeBar.PopulateNoteTimesList();
                        // The marker goes to the start of the re-removed audio if there is any.
                        // Otherwise it goes to the end of the restored audio. This assumes that
                        // audio has at least one segment.
                        if (undoMeMic.Added != null && !undoMeMic.Added.IsEmpty)
                        {
                            timeBar.SetTime(undoMeMic.Added.songSegmentList[0].time);
                        }
                        else
                        {
                            timeBar.SetTime(undoMeMic.Removed.songSegmentList[0].EndTime);
                        }
                    }
                    else if (undoMe is UndoManager.UndoDataMove)
                    {
                        ExecuteMove(workingCopy, timeBar, true, undoMe);
                    }
                    else
                    {
                        // Only mic and move entries can apply to a mic song. Any other kind is
                        // treated as an error.
                        throw new Exception("Unhandled UndoData encountered: " + undoMe.GetType());
                    }
                }
                undoMe = null;
            }
            if (redoMe != null)
            {
                if (workingCopy is SongSaveDrum)
                {
                    UndoManager.UndoDataDrum redoMeDrum = (UndoManager.UndoDataDrum)redoMe;
                    if (redoMeDrum.IsAddedNotes)
                    {
                        // For drums, redo repeats the original action: added notes are merged
                        // again and deleted notes are removed again.
                        workingCopy.Merge(redoMeDrum.Notes);
                        foreach (SongSaveDrum.NoteEntry note in redoMeDrum.Notes.NotesList)
                        {
                            timeBar.AddNote(note.time);
                        }
                    }
                    else
                    {
                        ((SongSaveDrum)workingCopy).RemoveNotes(redoMeDrum.Notes);
                        timeBar.RemoveNotes(redoMeDrum.Notes);
                    }
                }
                else if (workingCopy is SongSaveMic)
                {
                    if (redoMe is UndoManager.UndoDataMic)
                    {
                        UndoManager.UndoDataMic redoMeMic = (UndoManager.UndoDataMic) redoMe;
                        ((SongSaveMic)workingCopy).Merge(redoMeMic.Added);
                        ((SongSaveMic)workingCopy).Remove(redoMeMic.Removed);
                        ReportUndo(redoMe, false);

                        timeBar.PopulateNoteTimesList();
                        // The mirror of the undo branch. The marker goes to the end of the
                        // re-added audio, or else to the start of the removed audio.
                        if (redoMeMic.Added != null && !redoMeMic.Added.IsEmpty)
                        {
                            timeBar.SetTime(redoMeMic.Added.songSegmentList[0].EndTime);
                        }
                        else
                        {
                            timeBar.SetTime(redoMeMic.Removed.songSegmentList[0].time);
                        }
                    }
                    else if (redoMe is UndoManager.UndoDataMove)
                    {
                        ExecuteMove(workingCopy, timeBar, false, redoMe);
                    }
                    else
                    {
                        throw new Exception("Unhandled UndoData encountered: " + undoMe.GetType());
                    }
                }
                redoMe = null;
            }
        }

        /// <summary>
        /// Reduces the undo history in order to free up at least numBytes bytes of memory.
        /// Works backwards, starting from the current point, in the stack.
        /// Any deleted notes are fair game to delete from memory, since deletion is never reverted.
        /// </summary>
        /// <param name="numBytes">the number of bytes to free</param>
        /// <returns>true if successful, false if not</returns>
        public bool FreeMem(int numBytes)
        {
            int i = 0;
            int counter = 0;
            int index = -1;
            // The newest entry is never freed. The loop stops one short of the end, and a stack
            // with one entry is skipped.
            if (undoStack.Count > 1)
            {
                List<UndoManager.IUndoData> undoList = undoStack.ToList();
                // Reversed so that index 0 is the oldest action. Trimming therefore drops history
                // from the oldest end.
                undoList.Reverse();
                i = 0;
                while (i < undoList.Count - 1)
                {
                    // Scanning stops as soon as enough bytes have been counted. Index points at
                    // the newest mic entry that holds removed audio.
                    if (counter >= numBytes)
                    {
                        break;
                    }
                    UndoManager.UndoDataMic temp = undoList[i] as UndoManager.UndoDataMic;
                    //What if one was recorded, then deleted?
                    //I decided that recording three seconds of audio, whether we ever use it again or not, should be deleted before it's from three seconds ago.
                    if (temp != null && temp.Removed != null)
                    {
                        counter += temp.Removed.Size;
                        index = i;
                    }
                    i++;
                }
                if (index != -1)
                {
                    // Keeps only the entries after index. For example, with 5 entries and index 1,
                    // entries 2 to 4 stay.
                    UndoManager.IUndoData[] finalTruncated = new UndoManager.IUndoData[undoList.Count - (index + 1)];
                    undoList.CopyTo(index + 1, finalTruncated, 0, undoStack.Count - (index + 1));
                    undoStack.Clear();
                    // finalTruncated runs from oldest to newest, so pushing in that order leaves
                    // the newest entry on top again.
                    foreach (UndoManager.IUndoData data in finalTruncated)
                    {
                        undoStack.Push(data);
                    }
                }
            }
            // The counted bytes are freed even when they fall short of numBytes. In that case the
            // method returns false.
            CalypsoEngine.MemoryManager.Free(counter);
            return counter >= numBytes;
        }
        #endregion

        #region action class definitions
        /// <summary>
        /// IsAddedNotes is true when the notes were added (the undo removes them) and false when
        /// they were deleted (the undo restores them).
        /// </summary>
        private class UndoDataDrum : UndoManager.IUndoData
        {
            public bool IsAddedNotes;
            public SongSaveDrum Notes;
            public UndoDataDrum(bool isAddedNotes, SongSaveDrum notes)
            {
                this.IsAddedNotes = isAddedNotes;
                this.Notes = notes;
            }
        }

        /// <summary>
        /// A mic edit: Removed is audio taken out of the song and Added is audio put into it.
        /// Either one may be null.
        /// </summary>
        private class UndoDataMic : UndoManager.IUndoData
        {
            public SongSaveMic Removed;
            public SongSaveMic Added;
            public UndoDataMic(SongSaveMic removed, SongSaveMic added)
            {
                this.Removed = removed;
                this.Added = added;
            }
        }

        /// <summary>
        /// Stores only track ids and a signed offset in seconds, so undo and redo work by moving
        /// tracks again rather than by storing copies.
        /// </summary>
        private class UndoDataMove : UndoManager.IUndoData
        {
            public List<int> TrackIds;
            public double Offset;
            public UndoDataMove(List<int> trackIds, double offset)
            {
                this.TrackIds = trackIds;
                this.Offset = offset;
            }
        }
        #endregion
    }
}
