/*
 * Keeps a list of timed bars, one per audio segment, and draws them as a horizontal timeline split
 * into stacked lanes. PopulateNoteTimesList rebuilds the list from a saved song, while
 * StartRecording and StopRecording bracket a live take and append one bar per reserved track when
 * it ends. Draw scales each bar's start and length by length/maxTime, shifts bars being moved so
 * they follow the cursor, and colours them from the static Highlight and HighlightList, which all
 * instances share. Between StartRecording and StopRecording it also draws a growing bar that ends
 * at currentX.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

using JamStudio.Screen;

namespace JamStudio.Recording
{
    class TimeBarMic
    {
        /// <summary>
        /// An item whose id equals this value is drawn in the strongest pink; -1 is the starting
        /// value.
        /// </summary>
        public static int Highlight = -1;
        /// <summary>
        /// Ids drawn in half-strength pink, unless the same id is also Highlight.
        /// </summary>
        public static List<int> HighlightList = new List<int>();

        struct TimeItem
        {
            public int Id;
            public double Start;
            public double Length;

            public TimeItem(int id, double start, double length)
            {
                Id = id;
                Start = start;
                Length = length;
            }
        }

        /// <summary>
        /// -1 means no take is in progress; Draw only draws the live bar when this differs from -1.
        /// </summary>
        double recordingStartTime = -1;

        List<TimeItem> timeItemsList = new List<TimeItem>();

        public void PopulateNoteTimesList(ISongSave songSave)
        {
            // Cleared first so repeated calls rebuild the list instead of appending duplicates;
            // the cast requires the save to be a SongSaveMic.
            timeItemsList.Clear();

            TimeItem tempTimeItem;

            foreach (AudioSegment item in ((SongSaveMic)songSave).songSegmentList)
            {
                tempTimeItem = new TimeItem(item.id, item.time, item.LengthSeconds);
                timeItemsList.Add(tempTimeItem);
            }
        }

        public void StartRecording(double time)
        {
            recordingStartTime = time;
        }

        public void StopRecording(double time)
        {
            TimeItem tempTimeItem;

            // Every reserved track gets its own bar with the same start and length, e.g. start 2.0
            // and stop 5.5 give each one a length of 3.5.
            foreach (var trackId in Recorder.ReservedTrackIds)
            {
                tempTimeItem = new TimeItem(trackId, recordingStartTime, time - recordingStartTime);
                timeItemsList.Add(tempTimeItem);
            }

            // Resetting to -1 stops Draw from drawing the live bar.
            recordingStartTime = -1;
        }

        void DrawTimeItem(SpriteBatch spriteBatch, Texture2D timeBarTexture, Rectangle timeRect, Color color)
        {
            DrawFunctions.Draw(spriteBatch, timeBarTexture, timeRect, color, true);
        }

        int CalculateY(int trackId, int baseY)
        {
            // Lanes repeat every four ids and rise 10 pixels each: id 3 gives (2 % 4) * 10 = 20,
            // so baseY - 20, and id 5 wraps back to offset 0.
            int yOffset = ((trackId - 1) % 4) * 10;

            return baseY - yOffset;
        }

        public double FirstMoveItemTime()
        {
            // Assumes at least one track is being moved.
            int firstMoveTrackIndex = RecordingEditor.TracksToMove[0];
            
            TimeItem firstMoveItem = Functions.Find(timeItemsList, item => item.Id == firstMoveTrackIndex);
            
            return firstMoveItem.Start;
        }
        public void Draw(SpriteBatch spriteBatch, double maxTime, int length, Texture2D timeBarTexture,
                         int x, int y, int currentX)
        {
            int height = 10;

            Rectangle timeRect = new Rectangle(0, y, 0, height);

            for (int i = 0; i < timeItemsList.Count; i++)
            {
                TimeItem timeItem = timeItemsList[i];

                if (RecordingEditor.MoveMode && RecordingEditor.TracksToMove.Contains(timeItem.Id))
                {
                    // Moved bars keep their distance from the first moved bar, which sits at
                    // currentX: with maxTime 60 and length 600, a start of 12 against a first
                    // start of 10 gives diff 20, so currentX + 20.
                    int diff = (int)(((timeItem.Start - FirstMoveItemTime()) / maxTime) * length);
                    
                    timeRect.X = currentX + diff;
                }
                else
                {
                    // Plain scaling: a start of 30 with maxTime 60 and length 600 lands at x +
                    // 300.
                    timeRect.X = (int)(x + ((timeItem.Start / maxTime) * length));
                }

                timeRect.Width = (int)((timeItem.Length / maxTime) * length);
                timeRect.Y = CalculateY(timeItem.Id, y);

                Color color;
                // Highlight wins over HighlightList, which wins over the default turquoise.
                if (timeItem.Id == Highlight)
                {
                    color = Functions.Color(Color.Pink, 0.75f);
                }
                else if (HighlightList.Contains(timeItem.Id))
                {
                    color = Functions.Color(Color.Pink, 0.5f);
                }
                else
                {
                    color = Functions.Color(Color.Turquoise, 0.25f);
                }

                DrawTimeItem(spriteBatch, timeBarTexture, timeRect, color);
            }

            // The live bar runs from the take's scaled start to the cursor and is drawn once on
            // each reserved track's lane.
            if (recordingStartTime != -1)
            {
                timeRect.X = (int)(x + ((recordingStartTime / maxTime) * length));
                timeRect.Width = currentX - timeRect.X;

                foreach (var trackId in Recorder.ReservedTrackIds)
                {
                    timeRect.Y = CalculateY(trackId, y);

                    DrawTimeItem(spriteBatch, timeBarTexture, timeRect, Functions.Color(Color.Turquoise, 0.5f));
                }
            }
        }
    }
}
