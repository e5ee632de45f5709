/*
 * Holds a block of raw audio bytes, at 2 bytes per sample, together with its sample rate and its
 * start time on the song timeline, and derives length and end time from them. The truncate methods
 * return new segments that keep only whole samples, and Copy duplicates the bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JamStudio.Recording
{
    public class AudioSegment
    {
        public byte[] audioData;
        public int sampleRate;
        public double time;
        /// <summary>
        /// Track id, -1 until an owner assigns one; IsSkipped compares it with the editor's list of
        /// tracks to move.
        /// </summary>
        public int id = -1;

        public double LengthSeconds
        {
            get
            {
                // For example, 32000 bytes at 16000 Hz give 1.0 second.
                return audioData.Length / (2.0 * sampleRate); // 2 = 2 bytes per sample
            }
        }

        public double EndTime
        {
            get
            {
                return time + LengthSeconds;
            }
        }

        public AudioSegment()
        {
        }

        public AudioSegment(byte[] audioData, int sampleRate, double time)
        {
            this.audioData = audioData;
            this.sampleRate = sampleRate;
            this.time = time;
        }

        /// <summary>
        /// Removes the audio after cutStartTime
        /// </summary>
        public AudioSegment TruncateEnd(double cutStartTime)
        {
            // Byte offset of the cut, rounded up to an even value so a sample is never split: a
            // cut 0.5 s in at 11025 Hz gives 11025, which becomes 11026. A cut before time or
            // after EndTime makes the array size negative or makes the copy run past audioData,
            // and either case throws.
            int truncatePoint = (int)((cutStartTime - time) * 2 * sampleRate);
            if (truncatePoint % 2 == 1)
                truncatePoint++;
            byte[] newAudioData = new byte[truncatePoint];
            for (int i = 0; i < newAudioData.Length; i++)
            {
                newAudioData[i] = audioData[i];
            }

            return new AudioSegment(newAudioData, sampleRate, time);
        }

        /// <summary>
        /// Removes the audio before cutEndTime
        /// </summary>
        public AudioSegment TruncateStart(double cutEndTime)
        {
            // Uses the same rounding as TruncateEnd. The kept bytes start at that offset and the
            // new segment is timed from cutEndTime, so with time -0.2 and 16000 Hz a cut at 0
            // drops 6400 bytes.
            int removeFirstNBytes = (int)((cutEndTime - time) * 2 * sampleRate);
            if (removeFirstNBytes % 2 == 1)
                removeFirstNBytes++;

            byte[] newAudioData = new byte[audioData.Length - removeFirstNBytes];
            for (int i = removeFirstNBytes; i < audioData.Length; i++)
            {
                newAudioData[i - removeFirstNBytes] = audioData[i];
            }

            return new AudioSegment(newAudioData, sampleRate, cutEndTime);
        }

        public bool IsSkipped
        {
            get
            {
                if (RecordingEditor.TracksToMove != null && RecordingEditor.TracksToMove.Contains(id))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// The id is not carried over, so the copy has -1.
        /// </summary>
        public AudioSegment Copy()
        {
            byte[] newAudioData = new byte[audioData.Length];
            audioData.CopyTo(newAudioData, 0);
            return new AudioSegment(newAudioData, sampleRate, time);
        }
    }
}
