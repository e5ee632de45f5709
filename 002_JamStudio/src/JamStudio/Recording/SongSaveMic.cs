using System;
using System.Collections.Generic;
using System.Linq;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using CalypsoHelper;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace JamStudio.Recording
{
    /// <summary>
    /// The type name is kept fixed in XML so saved songs still deserialize.
    /// </summary>
    [XmlTypeAttribute(TypeName = "JamStudioRecording.SongSaveMic")]
    public class SongSaveMic : SaveGame, ISongSave
    {
        /// <summary>
        /// A collection of AudioSegments that make up the song
        /// </summary>
        public List<AudioSegment> songSegmentList = new List<AudioSegment>();

        /// <summary>
        /// Gets the length of the song in seconds.
        /// </summary>
        /// <value>The length of the song in seconds.</value>
        public double SongLength
        {
            // Length is the latest segment end, not the sum, since segments may overlap; empty
            // list gives 0.
            get
            {
                double totalSeconds = 0;
                foreach (AudioSegment audioSeg in songSegmentList)
                {
                    totalSeconds = Math.Max(totalSeconds, audioSeg.EndTime);
                }
                return totalSeconds;
            }
        }

        /// <summary>
        /// Total audio payload length over all segments, overlapping ones counted twice.
        /// </summary>
        public int Size
        {
            get
            {
                int size = 0;
                foreach (AudioSegment audioSeg in songSegmentList)
                {
                    size += audioSeg.audioData.Length;
                }
                return size;
            }
        }


        /// <summary>
        /// Returns a value indicating whether the song is devoid of any notes.
        /// </summary>
        public bool IsEmpty
        {
            get { return songSegmentList.Count == 0; }
        }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns>ISongSave.</returns>
        public ISongSave Copy()
        {
            SongSaveMic copy = new SongSaveMic();
            // Shallow copy: the new list shares the same AudioSegment objects, so editing a
            // segment's time or id changes both songs.
            copy.songSegmentList = new List<AudioSegment>(this.songSegmentList);
            return copy;
        }

        /// <summary>
        /// Merges the specified other song.
        /// </summary>
        /// <param name="otherSong">The other song.</param>
        public void Merge(ISongSave otherSong)
        {
            if (otherSong != null)
            {
                // Throws InvalidCastException if otherSong is not a SongSaveMic. Segments go
                // through Add, so they keep time order and get ids if they have none.
                foreach (AudioSegment audioSegment in ((SongSaveMic)otherSong).songSegmentList)
                {
                    this.Add(audioSegment);
                }
            }
        }

        /// <summary>
        /// The id counter
        /// </summary>
        private int idCounter = 0;
        /// <summary>
        /// The current segment
        /// </summary>
        private int currentSegment = 0;

        /// <summary>
        /// Determines whether the specified id is unique.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns><c>true</c> if the specified id is unique; otherwise, <c>false</c>.</returns>
        private bool IsUnique(int id)
        {
            foreach (AudioSegment audioSeg in songSegmentList)
            {
                if (audioSeg.id == id)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the next id.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetNextId()
        {
            // Always advances at least once, skipping ids already in the list, e.g. counter 2 with
            // ids {3,4} in use returns 5. Cost grows with list size for each step.
            do
            {
                idCounter++;
            } while (!IsUnique(idCounter));
            return idCounter;
        }

        /// <summary>
        /// Adjusts the times.
        /// </summary>
        /// <returns><c>true</c> if the times were shifted, <c>false</c> otherwise.</returns>
        public bool AdjustTimes()
        {
            // Requires a non-empty list, otherwise it throws. Relies on the list being sorted, so
            // the first segment holds the earliest time.
            double firstTime = songSegmentList[0].time;
            if (firstTime < 0)
            {
                // Shifts all segments by the same amount so the earliest starts at 0, keeping
                // their spacing, e.g. times -1.5 and 2 become 0 and 3.5.
                double timeAddOffest = -firstTime;
                foreach (AudioSegment audioSeg in songSegmentList)
                {
                    audioSeg.time += timeAddOffest;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the specified new song segment.
        /// </summary>
        /// <param name="newSongSegment">The new song segment.</param>
        /// <returns>System.Int32.</returns>
        public int Add(AudioSegment newSongSegment)
        {
            // -1 marks a segment without an id; any other id is kept as is, even if it duplicates
            // one already in the list.
            if (newSongSegment.id == -1)
            {
                newSongSegment.id = GetNextId();
            }
            int chordIndex = 0;
            // Inserts before the first segment with a later start, so the list stays sorted and
            // equal times keep insertion order.
            for (chordIndex = 0; chordIndex < songSegmentList.Count; chordIndex++)
            {
                if (newSongSegment.time < songSegmentList[chordIndex].time)
                {
                    break;
                }
            }
            songSegmentList.Insert(chordIndex, newSongSegment);

            return newSongSegment.id;
        }

        /// <summary>
        /// Removes the specified audio segments to remove.
        /// </summary>
        /// <param name="audioSegmentsToRemove">The audio segments to remove.</param>
        public void Remove(SongSaveMic audioSegmentsToRemove)
        {
            if (audioSegmentsToRemove != null)
            {
                foreach (AudioSegment audio in audioSegmentsToRemove.songSegmentList)
                {
                    this.Remove(audio);
                }
            }
        }

        /// <summary>
        /// Removes the specified song segment to delete.
        /// </summary>
        /// <param name="songSegmentToDelete">The song segment to delete.</param>
        public void Remove(AudioSegment songSegmentToDelete)
        {
            songSegmentList.Remove(songSegmentToDelete);
        }

        /// <summary>
        /// Removes the specified start time.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="trackIds">The track ids.</param>
        /// <param name="removedAudio">The removed audio.</param>
        /// <param name="addedAudio">The added audio.</param>
        /// <returns><c>true</c> if the section was removed, <c>false</c> otherwise.</returns>
        public bool Remove(double startTime, double endTime, List<int> trackIds, out SongSaveMic removedAudio, out SongSaveMic addedAudio)
        {
            //Determine the addition
            List<AudioSegment> removalList  = new List<AudioSegment>();
            List<AudioSegment> additionList = new List<AudioSegment>();                          

            for (int x = 0; x < songSegmentList.Count; x++)
            {
                // Only segments whose ids were selected are cut; others stay even if they overlap
                // the range.
                if (trackIds.Contains(songSegmentList[x].id))
                {
                    AudioSegment audioSegment   = songSegmentList[x];
                    // Touching the range exactly at an edge counts as outside, so nothing is cut.
                    if ((audioSegment.EndTime <= startTime) || (audioSegment.time >= endTime))
                    {
                        //do nothing
                    }
                    else if((audioSegment.time >= startTime) && (audioSegment.EndTime <= endTime))
                    {
                        //move to removal List
                        removalList.Add(audioSegment);
                    }
                    //Overlapping start of deleted section
                    else if((audioSegment.EndTime > startTime) && (audioSegment.EndTime <= endTime))
                    {
                        // Keeps the part before startTime; the original is removed and the trimmed
                        // copy added.
                        AudioSegment movedSegment   = audioSegment.TruncateEnd(startTime);
                        removalList.Add(audioSegment);
                        additionList.Add(movedSegment);
                    }                    
                    //Overlapping end of deleted section
                    else if ((audioSegment.time >= startTime) && (audioSegment.EndTime > endTime))
                    {
                        // Keeps the part after endTime.
                        AudioSegment movedSegment       = audioSegment.TruncateStart(endTime);                        
                        removalList.Add(audioSegment);
                        additionList.Add(movedSegment);
                    }
                    //Spanning the whole deleted section
                    else if ((audioSegment.time < startTime) && (audioSegment.EndTime > endTime))
                    {
                        // A segment spanning the range is split in two, adding one net segment,
                        // which is why the count check below exists.
                        AudioSegment movedSegment1    = audioSegment.TruncateEnd(startTime);
                        AudioSegment movedSegment2    = audioSegment.TruncateStart(endTime);

                        additionList.Add(movedSegment1);
                        additionList.Add(movedSegment2);
                        removalList.Add(audioSegment);
                    }
                }
            }

            // Count after the edit, e.g. 250 segments with one split gives 250 + 2 - 1 = 251.
            int deltaSegments   = songSegmentList.Count + additionList.Count - removalList.Count;
            // Refused only if the result is over 250 and larger than now; deletes that shrink or
            // keep the count pass even above the limit.
            if (deltaSegments > 250 && deltaSegments > songSegmentList.Count)
            {
                ScreenManager.AddNotificationBoxS(String.Format("You have reached the maximum number\nof tracks ({0}).  This delete\ncannot be performed as it will\nincrease the number of tracks.", 250));
                removedAudio = null;
                addedAudio = null;
                return false;
            }
            // All removals happen before additions so the new pieces are not matched against the
            // segments they came from.
            foreach (AudioSegment audio in removalList)
            {
                Remove(audio);
            }
            foreach (AudioSegment audio in additionList)
            {
                Add(audio);
            }
            // Returns the removed and added segments so the caller can reverse the edit.
            removedAudio            = new SongSaveMic();
            removedAudio.songSegmentList = removalList;

            addedAudio              = new SongSaveMic();            
            addedAudio.songSegmentList = additionList;

            return true;
        }

        /// <summary>
        /// Excerpts the specified start time.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="trackIds">The track ids.</param>
        /// <returns>List&lt;AudioSegment&gt;.</returns>
        public List<AudioSegment> Excerpt(double startTime, double endTime, out List<int> trackIds)
        {
            // Accepts the range in either order.
            if (endTime < startTime)
            {
                double temp = startTime;
                startTime = endTime;
                endTime = temp;
            }
            List<AudioSegment> excludedSongSegmentList = new List<AudioSegment>();
            trackIds = new List<int>();

            for (int x = 0; x < songSegmentList.Count; x++)
            {
                AudioSegment audioSegment = songSegmentList[x];
                if ((audioSegment.EndTime <= startTime) || (audioSegment.time >= endTime))
                {
                    //do nothing
                }
                else if ((audioSegment.time >= startTime) && (audioSegment.EndTime <= endTime))
                {
                    //Entire note within selection, copy it
                    excludedSongSegmentList.Add(audioSegment);
                    // Records the id of each source segment so a later Remove can target the same
                    // tracks.
                    trackIds.Add(songSegmentList[x].id);
                }
                else if ((audioSegment.EndTime > startTime) && (audioSegment.EndTime <= endTime))
                {
                    // Note overlaps the beginning of the selection, adjust start of note
                    AudioSegment movedSegment = audioSegment.TruncateStart(startTime);
                    excludedSongSegmentList.Add(movedSegment);
                    trackIds.Add(songSegmentList[x].id);
                }
                else if ((audioSegment.time >= startTime) && (audioSegment.EndTime > endTime))
                {
                    //Note overlaps the end of the selection, adjust end time accordingly
                    AudioSegment movedSegment = audioSegment.TruncateEnd(endTime);
                    excludedSongSegmentList.Add(movedSegment);
                    trackIds.Add(songSegmentList[x].id);
                }
                else if ((audioSegment.time < startTime) && (audioSegment.EndTime > endTime))
                {
                    //Note spans the whole selection, trim both ends
                    AudioSegment movedSegment = audioSegment.TruncateStart(startTime);
                    // Trimming twice gives just the selected slice of a segment that spans the
                    // range.
                    movedSegment = movedSegment.TruncateEnd(endTime);

                    excludedSongSegmentList.Add(movedSegment);
                    trackIds.Add(songSegmentList[x].id);
                }
            }
            return excludedSongSegmentList;
        }

        /// <summary>
        /// Resets the current position.
        /// </summary>
        public void ResetCurrentPosition()
        {
            currentSegment = 0;
        }

        /// <summary>
        /// Gets the next audio segment.
        /// </summary>
        /// <returns>AudioSegment.</returns>
        public AudioSegment GetNextAudioSegment()
        {
            AudioSegment audioSegment = null;
            // Returns null once every segment has been handed out; ResetCurrentPosition starts
            // over.
            if (songSegmentList.Count > currentSegment)
            {
                audioSegment = songSegmentList[currentSegment];
                currentSegment++;
            }
            return audioSegment;
        }

        /// <summary>
        /// Checks to see if the time provided is within the song's length.
        /// </summary>
        /// <param name="timeInSeconds">The time in seconds.</param>
        /// <returns><c>true</c> if the specified time in seconds is within song; otherwise, <c>false</c>.</returns>
        public bool WithinSong(double timeInSeconds)
        {
            // Times at or past the last segment end count as outside; an empty song has length 0,
            // so nothing is inside.
            return timeInSeconds < SongLength;
        }

        /// <summary>
        /// Compares the time.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns>System.Int32.</returns>
        private static int CompareTime(AudioSegment x, AudioSegment y)
        {
            return x.time.CompareTo(y.time);
        }

        /// <summary>
        /// Reorders this instance.
        /// </summary>
        public void Reorder()
        {
            // List.Sort is not stable, so segments with equal times may change order; Add keeps
            // insertion order instead.
            songSegmentList.Sort(CompareTime);
        }




        /// <summary>
        /// Assigns the ids.
        /// </summary>
        public void AssignIds()
        {
            // Only segments still marked -1 get an id; ids already set are left unchanged.
            foreach(AudioSegment audioSegment in songSegmentList)
            {
                if(audioSegment.id == -1)
                {
                    audioSegment.id = GetNextId();
                }
            }
        }
    }
}
