/*
 * Draws the song's time bar and keeps the play-head and selection state behind it. The caller
 * moves the play head with SetTime and AddTime, drops and lifts up to two markers, and keeps the
 * cached note times in step with the song through AddNote and RemoveNotes. Draw maps every time
 * onto the bar as a fraction of maxTime. It also draws either a recording banner or the
 * delete-mode instructions with the marked section, depending on the static Recorder and
 * RecordingEditor flags. LoadContent must run before Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoEngine;
using CalypsoHelper;
using GameStateManagement;
using SaveLoad;

namespace JamStudio
{
    /// <summary>
    /// This class will have the icon and skulls and "RECORDING"
    /// </summary>
    public class TimeBar
    {
        Texture2D timeBarTexture;
        AnimatedTexture skullsTexture = new AnimatedTexture(false);
        
        Texture2D currentMarker;
        int y = 800;
        
        Texture2D AbuttonTexture;
        Texture2D BbuttonTexture;
        
        ButtonCalloutDisplay buttonCallouts;
        
        SongSave songSave;
        double currentTime = 0;
        /// <summary>
        /// The length in seconds that the full bar width stands for. SetSong starts it at the song
        /// length or 5, whichever is larger, and AddTime and Draw grow it when the play head passes
        /// it.
        /// </summary>
        double maxTime = 0;

        /// <summary>
        /// Times drawn as ticks. This is a separate cache kept in step by PopulateNoteTimesList,
        /// AddNote and RemoveNotes; it is not read from songSave on each draw.
        /// </summary>
        List<double> noteTimesList = new List<double>();

        /// <summary>
        /// -1 means unset. marker1 is dropped first and marker2 second, and together they bound the
        /// section shown for deletion.
        /// </summary>
        double marker1 = -1;
        double marker2 = -1;

        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        public double CurrentTime
        {
            get { return currentTime; }
        }

        public double MarkerOne
        {
            get { return marker1; }
        }

        public double MarkerTwo
        {
            get { return marker2; }
        }

        public bool MarkerOneSet
        {
            get
            {
                return marker1 != -1;
            }
        }

        public bool MarkerTwoSet
        {
            get
            {
                return marker2 != -1;
            }
        }

        public bool MarkersSet
        {
            get
            {
                return marker1 != -1 && marker2 != -1;
            }
        }

        public void SetTime(double timeInSeconds)
        {
            currentTime = timeInSeconds;
        }

        /// <summary>
        /// Moves the play head by a signed step and clamps it at 0. Passing the span stretches the
        /// span to the play head; stepping back shrinks the span by three quarters of the step.
        /// </summary>
        public void AddTime(double timeInSeconds)
        {
            currentTime += timeInSeconds;
            if (currentTime < 0) currentTime = 0;
            if (currentTime > maxTime) maxTime = currentTime;
            else
            {
                // Walking back time. Take away too.
                if (timeInSeconds < 0 && currentTime < maxTime && maxTime > Math.Max(songSave.SongLength, 5))
                {
                    // Example: with song length 8 and maxTime 20, a step of -2 gives maxTime 18.5.
                    // It never drops below the larger of the song length and 5.
                    maxTime += timeInSeconds * 0.75;
                    maxTime = Math.Max(maxTime, Math.Max(songSave.SongLength, 5));
                }
            }
        }

        /// <summary>
        /// Once marker1 is set, each later call moves marker2 to the current time.
        /// </summary>
        public void SetMarker()
        {
            if (marker1 == -1)
            {
                marker1 = currentTime;
                Text.DisplayMessage("Marker 1 SET.");
            }
            else
            {
                marker2 = currentTime;
                Text.DisplayMessage("Marker 2 SET.");
            }
        }

        public void ResetMarkers()
        {
            marker1 = -1;
            marker2 = -1;
        }

        /// <summary>
        /// Lifts markers newest first. Returns false when neither marker is set, which is the state
        /// in which the delete-mode text offers B to exit.
        /// </summary>
        public bool UnsetMarker()
        {
            if (marker2 != -1)
            {
                marker2 = -1;
                Text.DisplayMessage("Marker 2 LIFTED.");
                return true;
            }
            if (marker1 != -1)
            {
                marker1 = -1;
                Text.DisplayMessage("Marker 1 LIFTED.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// SetSong runs first, so the span and note times are ready. LoadContent must still run
        /// before any Draw, because the textures start null.
        /// </summary>
        public TimeBar(SongSave songSave, PlaybackManager playbackManager, bool alternateCallouts, bool alternateText)
        {
            SetSong(songSave);
            buttonCallouts = new ButtonCalloutDisplay(playbackManager, alternateCallouts, alternateText);
        }

        public void LoadContent(ContentManager content)
        {
            timeBarTexture = content.Load<Texture2D>("gradient");
            skullsTexture.Load(content, "Textures/skulls", 2);
            currentMarker = content.Load<Texture2D>("Textures/triangle");

            AbuttonTexture = content.Load<Texture2D>("Textures/Buttons/AButton");
            BbuttonTexture = content.Load<Texture2D>("Textures/Buttons/BButton");

            buttonCallouts.LoadContent(content);
        }

        public void CalculateButtonCalloutPositions()
        {
            buttonCallouts.CalculatePositions();
        }

        /// <summary>
        /// Rewinds to 0 and rebuilds the tick cache. The 5-second floor keeps a short or empty song
        /// from crushing the bar's scale.
        /// </summary>
        public void SetSong(SongSave songSave)
        {
            this.songSave = songSave;
            
            maxTime = Math.Max(songSave.SongLength, 5);
            currentTime = 0;

            PopulateNoteTimesList();
        }

        public void PopulateNoteTimesList()
        {
            noteTimesList.Clear();
            foreach (SongSave.NoteEntry entry in songSave.NotesList)
            {
                noteTimesList.Add(entry.time);
            }
        }

        public void AddNote(double time)
        {
            noteTimesList.Add(time);
        }

        /// <summary>
        /// Removes one cached time per entry, by value. If two notes share a time, only as many
        /// ticks vanish as entries are passed in.
        /// </summary>
        internal void RemoveNotes(SongSave undoMe)
        {
            double time;
            foreach (SongSave.NoteEntry entry in undoMe.NotesList)
            {
                time = entry.time;
                noteTimesList.Remove(time);
            }
        }

        /// <summary>
        /// Truncates to tenths: 75.36 gives "1:15.3".
        /// </summary>
        string DisplayAsTimeDecimal(double totalSeconds)
        {
            string timeString = DisplayAsTime((int)totalSeconds);
            timeString += "." + ((int)((totalSeconds % 1) * 10)).ToString();
            return timeString;
        }

        string DisplayAsTime(double totalSeconds)
        {
            return DisplayAsTime((int)totalSeconds);
        }

        /// <summary>
        /// Minutes are neither padded nor wrapped into hours: 75 gives "1:15", 5 gives "0:05" and
        /// 3700 gives "61:40".
        /// </summary>
        string DisplayAsTime(int totalSeconds)
        {
            int minutes = totalSeconds / 60;
            int seconds = totalSeconds % 60;

            string timeString = minutes.ToString() + ":";
            if (seconds < 10)
            {
                timeString += "0" + seconds.ToString();
            }
            else
            {
                timeString += seconds.ToString();
            }
            return timeString;
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Draw(spriteBatch, gameTime, true, null, null);
        }

        /// <summary>
        /// Draws in layers, with later calls on top: title, backing panel, end skulls, name, button
        /// callouts, the bar with its end labels and ticks, the recording or delete-mode overlay,
        /// and last the play head. An inactive bar is drawn at half alpha and skips the callouts.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime,
            bool active,
            string title, string name)
        {
            Color color = Color.White;
            if (!active)
            {
                color.A = 128;
            }
            if (title != null)
            {
                SpriteFont titleFont = Fonts.ButtonNamesFont;
                int titleOffset = Functions.PercentOfHeight(0.075);
                Color bkgColor = new Color(0, 64, 128, (byte)(0.5*color.A));
                Vector2 titlePosition = new Vector2(Functions.PercentOfActualWidth(0.2), Y - titleOffset);
                Rectangle titleClickBox = new Rectangle((int)titlePosition.X - 30, (int)(titlePosition.Y - 0.1 * titleFont.LineSpacing),
                    Functions.PercentOfWidth(0.15), (int)(titleFont.LineSpacing * 1.2));

                DrawFunctions.Draw(spriteBatch, timeBarTexture, titleClickBox, bkgColor);
                DrawFunctions.DrawString(spriteBatch, titleFont, title, titlePosition, color);
            }

            int minSkullsSize = 0;
            // The bar spans 72% of the screen width and is centred. minSkullsSize is 0, so it adds
            // nothing to the start or the panel width.
            int timeBarWidth = (int)(GameConstants.Instance().ActualScreenWidth * 0.72);
            int timeBarStart = (int)(Functions.CenterX  - timeBarWidth/2 - 0.5*minSkullsSize);
            int timeBarHeight = 10;

            Color clickTimeBarColor = new Color(0, 64, 128, (byte)(0.75*color.A));
            Rectangle clickTimeBarRectangle = new Rectangle(timeBarStart - 30, Y - 40,
                timeBarWidth + minSkullsSize + 60, timeBarHeight + 160);
            DrawFunctions.Draw(spriteBatch, timeBarTexture, clickTimeBarRectangle, clickTimeBarColor);

            //Skull bones at the end
            int skullsX = timeBarStart - Functions.PercentOfWidth(0.085);
            int skullsY = Y - skullsTexture.FrameHeight / 2 + 32;

            skullsTexture.DrawFrame(spriteBatch, 0, new Vector2(skullsX, skullsY), color);
            // The second skull goes at the mirror position of the first, measured from the right
            // edge.
            skullsTexture.DrawFrame(spriteBatch, 1, new Vector2(GameConstants.Instance().ActualScreenWidth - skullsX - skullsTexture.FrameWidth, skullsY), color);

            if (name != null)
            {
                SpriteFont nameFont = Fonts.ButtonNamesFont;
                Vector2 namePosition = new Vector2(Functions.PercentOfActualWidth(0.85) - nameFont.MeasureString(name).X, Y - Functions.PercentOfHeight(0.075));
                Color bkgColor = new Color(0, 64, 128, (byte)(0.5*color.A));
                Rectangle nameClickBox = new Rectangle((int)namePosition.X - 30, (int)(namePosition.Y - 0.1 * nameFont.LineSpacing),
                    (int)(nameFont.MeasureString(name).X + 60), (int)(nameFont.LineSpacing * 1.2));

                DrawFunctions.Draw(spriteBatch, timeBarTexture, nameClickBox, bkgColor);
                DrawFunctions.DrawString(spriteBatch, nameFont, name, namePosition, color);
            }

            if (active)
            {
                // ButtonsCalloutDisplay class (to draw buttons in time bar)
                buttonCallouts.Draw(timeBarStart, Y, spriteBatch);
            }

            Rectangle timeBarRectangle = new Rectangle(timeBarStart, Y, timeBarWidth, timeBarHeight);
            DrawFunctions.Draw(spriteBatch, timeBarTexture, timeBarRectangle, color);

            DrawFunctions.DrawString(spriteBatch, Fonts.CaptionFont, "0:00",
                new Vector2(timeBarStart, Y + 10),
                color);

            // Draw also widens the span when the play head has run past it, so the end label and
            // the tick positions stay on the bar.
            if (currentTime > maxTime)
            {
                maxTime = currentTime;
            }
            string maxTimeString = DisplayAsTime(maxTime);

            DrawFunctions.DrawString(spriteBatch, Fonts.CaptionFont, maxTimeString,
                new Vector2(timeBarStart + timeBarWidth, Y + 10),
                color);

            // Each tick is a sixth of a second wide on the bar's scale and at least 1 pixel. For
            // example, a 1382-pixel bar with maxTime 10 gives 1382 / 60 = 23 pixels.
            int noteCalloutHeight = Math.Max((int)((1 / (6 * maxTime)) * timeBarWidth), 1);
            Rectangle noteCalloutRectangle = new Rectangle(0, Y, noteCalloutHeight, timeBarHeight);
            foreach (double time in noteTimesList)
            {
                double noteTime = (double)time;
                // Ticks are placed in proportion: with maxTime 10, a note at 2.5 s sits a quarter
                // of the way along.
                noteCalloutRectangle.X = (int)(timeBarStart + (noteTime / maxTime) * timeBarWidth);
                DrawFunctions.Draw(spriteBatch, timeBarTexture, noteCalloutRectangle, Color.Turquoise, true);
            }

            int currentTimeX;
            // Falls back to the bar start when the span isn't positive, which avoids dividing by
            // zero.
            if (maxTime > 0)
            {
                currentTimeX = (timeBarStart + (int)(timeBarWidth * (currentTime / maxTime)));
            }
            else
            {
                currentTimeX = timeBarStart;
            }
            // Recording takes precedence; the delete-mode panel is drawn only when not recording.
            if (Recorder.IsRecording)
            {
                int recordY = Functions.PercentOfHeight(0.15);
                Rectangle recordingRectangle = new Rectangle(timeBarStart - 20, recordY - 10,
                    (int)ScreenManager.Font.MeasureString("RECORDING").X + 40,
                    ScreenManager.Font.LineSpacing + 20);
                DrawFunctions.Draw(spriteBatch, timeBarTexture, recordingRectangle, new Color(32, 32, 128, 160));

                Color recordColor = Functions.Shimmer(gameTime);
                recordColor.R = 255;
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "RECORDING",
                    new Vector2(timeBarStart, recordY),
                    recordColor);
            }
            else if (RecordingEditor.DeleteMode)
            {
                int x = timeBarStart, lineSpacing = (int)(ScreenManager.Font.LineSpacing*1.3);
                // The panel is as wide as the longest instruction line plus 30 pixels on each
                // side, and tall enough for three lines.
                Rectangle deleteRect = new Rectangle(x - 30, 190,
                    (int)ScreenManager.Font.MeasureString("Press  B   to lift first marker.").X + 60,
                    lineSpacing * 3 + 20);
                DrawFunctions.Draw(spriteBatch, timeBarTexture, deleteRect, new Color(Color.CadetBlue, 196));
                
                string deleteString = "Delete Mode";
                Color deleteColor = Functions.Shimmer(gameTime);
                deleteColor.R = 255;
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, deleteString, 
                    new Vector2(x, 200),
                    deleteColor);
                deleteString = "Press  A  to drop a marker.";
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, deleteString,
                    new Vector2(x, 200 + lineSpacing));
                if (!MarkerOneSet)
                {
                    deleteString = "Press  B   to exit Delete Mode.";
                }
                else
                {
                    deleteString = "Press  B   to lift first marker.";
                }
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, deleteString,
                    new Vector2(x, 200 + 2 * lineSpacing));

                // The button icons are drawn at the width of "Press ", over the extra spaces left
                // in the instruction strings.
                DrawFunctions.Draw(spriteBatch, AbuttonTexture,
                    new Vector2(x + (int)ScreenManager.Font.MeasureString("Press ").X, 200 + lineSpacing));
                DrawFunctions.Draw(spriteBatch, BbuttonTexture,
                    new Vector2(x + (int)ScreenManager.Font.MeasureString("Press ").X, 200 + lineSpacing * 2));

                if (MarkerOneSet)
                {
                    int marker1X = (int)(timeBarStart + (marker1 / maxTime * timeBarWidth));
                    int marker2X;
                    // With only the first marker down, the selection runs live to the play head.
                    if (!MarkerTwoSet)
                    {
                        marker2X = currentTimeX;
                    }
                    else
                    {
                        marker2X = (int)(timeBarStart + (marker2 / maxTime * timeBarWidth));
                        // The second marker's label sits one line below the first's so the two
                        // labels don't overlap.
                        DrawFunctions.DrawString(spriteBatch, Fonts.CaptionFont, DisplayAsTimeDecimal(marker2),
                            new Vector2(marker2X, Y + 10 + Fonts.CaptionFont.LineSpacing));
                    }

                    // The width is made positive whichever marker is earlier, so the red band
                    // always covers the span between the two.
                    int deleteLength = marker2X - marker1X;
                    Rectangle deleteRectangle;
                    if (deleteLength > 0)
                    {
                        deleteRectangle = new Rectangle(marker1X, Y, deleteLength, timeBarHeight);
                    }
                    else
                    {
                        deleteRectangle = new Rectangle(marker2X, Y, -deleteLength, timeBarHeight);
                    }
                    DrawFunctions.Draw(spriteBatch, timeBarTexture, deleteRectangle, new Color(Color.Red, 128));

                    DrawFunctions.DrawString(spriteBatch, Fonts.CaptionFont, DisplayAsTimeDecimal(marker1),
                        new Vector2(marker1X, Y + 10));
                }
            }

            //Current Time Indicator
            Rectangle currentTimeRectangle = new Rectangle(currentTimeX, Y - 10, 10, 20);
            // The play-head triangle and its time label are drawn last, so they sit above the
            // ticks and the selection band.
            DrawFunctions.Draw(spriteBatch, currentMarker, currentTimeRectangle, new Color(196, 0, 0));
            DrawFunctions.DrawString(spriteBatch, Fonts.CaptionFont, DisplayAsTimeDecimal(currentTime), 
                new Vector2(currentTimeX, Y - 32),
                color);
        }
    }
}
