/*
 * Keeps a cursor time (currentTime) and a visible span (maxTime) and draws a horizontal timeline
 * scaled so maxTime spans the bar. Drawing of notes or audio segments goes to a drum or mic
 * helper, chosen in the constructor from the song's runtime type. AddTime moves the cursor and
 * grows maxTime to keep the cursor, and any segments being moved, on screen; when scrolling
 * backwards it shrinks the span again. Two markers with -1 as "unset" mark a delete range.
 * LoadContent must run before Draw, and Draw also grows maxTime whenever the cursor has passed it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace JamStudio.Recording
{
    // Object to keep track of a record time for various stuff
    public class TimeBar
    {
        /// <summary>
        /// Floor for maxTime, in seconds; a short or empty song still shows at least this span.
        /// </summary>
        private const int defaultTime = 5; // Minimum maxTime allowed
        public const int NumRows = 4;
        public const int Height = 10;

        /// <summary>
        /// Baseline of the bottom bar row; the other rows are stacked upward from here in steps of
        /// Height.
        /// </summary>
        private int y = 800;
        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        TimeBarDrum timeBarDrum;
        TimeBarMic timeBarMic;

        ISongSave songSave;
        double currentTime;
        public double CurrentTime
        {
            get { return currentTime; }
        }

        double maxTime;

        Texture2D timeBarBackTexture;
        Texture2D timeBarTexture;
        Texture2D timeBarTextureMic;
        Texture2D currentMarker;

        Texture2D AbuttonTexture;
        Texture2D YbuttonTexture;
        Texture2D BbuttonTexture;
        Texture2D scrollButton;


        /// <summary>
        /// -1 is the "unset" sentinel; the Marker*Set properties test against it, so a real marker
        /// can never sit at -1.
        /// </summary>
        private double marker1 = -1;
        public double MarkerOne
        {
            get { return marker1; }
        }

        private double marker2 = -1;
        public double MarkerTwo
        {
            get { return marker2; }
        }
        public bool MarkerOneSet
        {
            get { return marker1 != -1; }
        }
        public bool MarkerTwoSet
        {
            get { return marker2 != -1; }
        }
        public bool MarkersSet
        {
            get { return marker1 != -1 && marker2 != -1; }
        }
        struct ButtonCallout
        {
            public string Message;
            public Texture2D Texture;
            public ButtonCallout(string message, Texture2D texture)
            {
                Message = message;
                Texture = texture;
            }
        }

        ButtonCalloutDisplay buttonCallouts;

        /// <summary>
        /// Only the helper matching the song type is created, so the drum-only or mic-only calls
        /// below rely on the song type. SetSong runs after that so PopulateNoteTimesList finds its
        /// helper.
        /// </summary>
        public TimeBar(ISongSave songSave, PlaybackManager playbackManager, bool alternateCallouts, bool alternateText)
        {
            if (songSave is SongSaveDrum)
            {
                timeBarDrum = new TimeBarDrum();                
            }
            else if (songSave is SongSaveMic)
            {
                timeBarMic = new TimeBarMic();
            }
            SetSong(songSave, true);
            buttonCallouts = new ButtonCalloutDisplay(playbackManager, alternateCallouts, alternateText);
        }

        /// <summary>
        /// Sets the cursor without clamping or touching maxTime; Draw grows maxTime later if the
        /// cursor lies beyond it.
        /// </summary>
        public void SetTime(double timeInSeconds)
        {
            currentTime = timeInSeconds;
        }
        /// <summary>
        /// Moves the cursor by a signed step, clamped at 0, then works out the latest time that
        /// must stay visible and grows or shrinks maxTime to suit it.
        /// </summary>
        public void AddTime(double timeInSeconds)
        {
            currentTime += timeInSeconds;
            if (currentTime < 0)
            {
                currentTime = 0;
            }            

            double newTimeFromMoving;

            if (!RecordingEditor.MoveMode)
            {
                newTimeFromMoving = currentTime;
            }
            else
            {
                double biggestTrackLength = 0; // The length of the longest track being moved.
                // Move mode reads from the mic helper and casts the song to SongSaveMic, so it
                // only works while a mic song is loaded.
                double timeOfFirstTrack = timeBarMic.FirstMoveItemTime();

                foreach (AudioSegment aSeg in ((SongSaveMic)RecordingEditor.Song).songSegmentList)
                {
                    if (RecordingEditor.TracksToMove.Contains(aSeg.id))
                    {
                        // Offset from the first moved segment, so offset plus length is where that
                        // segment ends once the group is dropped. Example: first segment at 2s,
                        // another at 5s lasting 4s gives offset 3 and end 7; with the cursor at 10
                        // the visible end becomes 17.
                        double offset = aSeg.time - timeOfFirstTrack;
                        
                        if (aSeg.LengthSeconds + offset > biggestTrackLength)
                        {
                            biggestTrackLength = aSeg.LengthSeconds + offset; // LengthSeconds is the length of the current track time + the (relative) time, converted to seconds
                        }
                    }
                }

                newTimeFromMoving = currentTime + biggestTrackLength;               
            }

            // Growth follows the cursor (or the moved group's end) at once.
            if (newTimeFromMoving > maxTime)
            {
                maxTime = newTimeFromMoving;
            }
            else
            {
                // Scroll back to default once track has no audio!

                // Don't match Audio to keep max time on screen
                
                if (timeInSeconds < 0 && currentTime < maxTime && maxTime > Math.Max(songSave.SongLength, defaultTime)) // The last bit is so it doesn't go back before the start of the song data (songSave, NOT the audio)
                {
                    // Shrinks the span by 75% of the backward step, then floors it at the song
                    // length and defaultTime. Example: maxTime 30, song length 12, step -2 gives
                    // 28.5. This only runs when stepping back with the cursor inside the span and
                    // the span above that floor.
                    maxTime += (timeInSeconds * 0.75);
                    maxTime = Math.Max(Math.Max(maxTime, songSave.SongLength), defaultTime);                    
                }
            }
        }

        /// <summary>
        /// The first call sets marker1; each later call overwrites marker2, which may land before
        /// marker1. The delete-range drawing handles either order.
        /// </summary>
        public void SetMarker() // Handles markers for Delete mode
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
        /// Lifts markers in reverse order, marker2 first. A false result tells the caller there was
        /// no marker left to lift.
        /// </summary>
        public bool UnsetMarker()
        {
            if (marker2 != -1)
            {
                marker2 = -1;
                Text.DisplayMessage("Marker 2 LIFTED.");
                return true;
            }
            else if (marker1 != -1)
            {
                marker1 = -1;
                Text.DisplayMessage("Marker 1 LIFTED.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the span to the song length, or defaultTime if that is larger, which drops any
        /// growth from scrolling.
        /// </summary>
        public void CalculateMaxTime()
        {
            maxTime = Math.Max(songSave.SongLength, defaultTime);
        }
        /// <summary>
        /// Replacing the song recalculates the span and reloads the helper's note or segment times.
        /// The cursor is kept unless resetCurrentTime is set.
        /// </summary>
        public void SetSong(ISongSave songSave, bool resetCurrentTime)
        {
            this.songSave = songSave;
            CalculateMaxTime();
            if (resetCurrentTime)
            {
                currentTime = 0;
            }
            PopulateNoteTimesList();
        }

        /// <summary>
        /// Any song that isn't a SongSaveDrum goes to the mic helper.
        /// </summary>
        public void PopulateNoteTimesList()
        {
            if (songSave is SongSaveDrum)
            {
                timeBarDrum.PopulateNoteTimesList(songSave);
            }
            else
            {
                timeBarMic.PopulateNoteTimesList(songSave);
            }
        }

        public void AddNote(double time)
        {
            // Drum-only: timeBarDrum is null for mic songs.
            timeBarDrum.AddNote(time); // Just for play-along.
        }       

        internal void RemoveNotes(SongSaveDrum undoMe)
        {
            timeBarDrum.RemoveNotes(undoMe);
        }

        public void StartRecording()
        {
            // Recording spans are only tracked for mic songs; for drum songs this does nothing.
            if (timeBarMic != null)
                timeBarMic.StartRecording(currentTime);            
        }

        public void StopRecording()
        {
            if (timeBarMic != null)
                timeBarMic.StopRecording(currentTime);
        }

        /// <summary>
        /// The mic fill texture is loaded only for mic songs, matching the helper created in the
        /// constructor.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            timeBarBackTexture = content.Load<Texture2D>("Textures/roundCorners");
            timeBarTexture = content.Load<Texture2D>("gradient");
            if (songSave is SongSaveMic)
            {
                timeBarTextureMic = content.Load<Texture2D>("blank");
            }
            currentMarker = content.Load<Texture2D>("Textures/triangle");
            AbuttonTexture = content.Load<Texture2D>("Textures/Buttons/AButton");
            YbuttonTexture = content.Load<Texture2D>("Textures/facebutton_y");
            BbuttonTexture = content.Load<Texture2D>("Textures/Buttons/BButton");
            scrollButton = content.Load<Texture2D>("Textures/dpad_left_right");

            buttonCallouts.LoadContent(content);
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Default form: active styling with no space name or file name.
            Draw(spriteBatch, gameTime, true, null, null);
        }

        private void DrawButtonCallout(SpriteBatch spriteBatch, string message, Texture2D texture, int x, int y)
        {
            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, message, new Vector2(x, y));
            // The icon is centred 23 px past the width of "Press ", which puts it in the
            // double-space gap of messages like "Press  A  to..." and centres it vertically on the
            // text line.
            DrawFunctions.DrawCentered(spriteBatch, texture, new Vector2(x + (int)(ScreenManager.Font.MeasureString("Press ").X) + 23, y + ScreenManager.Font.LineSpacing / 2));
        }

        private void DrawSpecialModeButtonCallouts(int x, SpriteBatch spriteBatch, GameTime gameTime, 
            string title, List<ButtonCallout> buttonCalloutList)
        {
            int ySpacing = (int)(ScreenManager.Font.LineSpacing * 1.3);
            // Panel width comes from the longest move-mode message; height fits the title plus
            // each callout. Example: 3 callouts give 4 * ySpacing + 20.
            Rectangle rBorder = new Rectangle(x - 30, 190, (int)ScreenManager.Font.MeasureString("Press  A  to confirm location.").X + 60,
                (1 + buttonCalloutList.Count) * ySpacing + 20);
            DrawFunctions.Draw(spriteBatch, timeBarBackTexture, rBorder, Functions.Color(Color.CadetBlue, 196));
            int calloutY = 200;
            Color titleColor= Functions.Shimmer(gameTime);
            titleColor.R = 255;
            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, title, new Vector2(x, calloutY), titleColor);
            foreach (ButtonCallout callout in buttonCalloutList)
            {
                // The y value is pre-incremented, so the first callout sits one spacing below the
                // title.
                DrawButtonCallout(spriteBatch, callout.Message, callout.Texture, x, calloutY += ySpacing);
            }
        }

        private void DrawMoveMode(int x, SpriteBatch spriteBatch, GameTime gameTime)
        {
            List<ButtonCallout> calloutList = new List<ButtonCallout>();
            calloutList.Add(new ButtonCallout("  Use  <>   to move.", scrollButton));
            calloutList.Add(new ButtonCallout("Press  A  to confirm location.", AbuttonTexture));
            calloutList.Add(new ButtonCallout("Press  B   to cancel.", BbuttonTexture));
            calloutList.Add(new ButtonCallout("Press  Y   for playback.", YbuttonTexture));

            DrawSpecialModeButtonCallouts(x, spriteBatch, gameTime, "Move Mode", calloutList);
        }

        private void DrawDeleteMode(int x, SpriteBatch spriteBatch, GameTime gameTime, int length, int currentMarkerPositionX)
        {
            List<ButtonCallout> calloutList = new List<ButtonCallout>();
            calloutList.Add(new ButtonCallout("Press  A  to drop a marker.", AbuttonTexture));
            calloutList.Add(new ButtonCallout("Press  Y   for playback.", YbuttonTexture));
            string message;
            if (!MarkerOneSet)
            {
                message = "Press  B   to exit Delete Mode.";
            }
            else
            {
                message = "Press  B   to lift first marker.";
            }
            calloutList.Add(new ButtonCallout(message, BbuttonTexture));

            DrawSpecialModeButtonCallouts(x, spriteBatch, gameTime, "Delete Mode", calloutList);
            
            // Each marker maps to screen x by time / maxTime * length. Example: x 100, length 900,
            // maxTime 30 and marker1 at 6s give 100 + 180 = 280.
            if (MarkerOneSet)
            {
                int marker1X = (int)(x + marker1 / maxTime * length);
                int marker2X;
                if (!MarkerTwoSet)
                {
                    // While marker2 is unset, the selection stretches from marker1 to the moving
                    // cursor.
                    marker2X = currentMarkerPositionX;
                }
                else
                {
                    marker2X = (int)(x + marker2 / maxTime * length);
                    DrawFunctions.DrawString(spriteBatch, SaveLoad.Fonts.CaptionFont, DisplayAsTimeDecimal(marker2), new Vector2(marker2X, y + Height + SaveLoad.Fonts.CaptionFont.LineSpacing));
                }
                
                // Width goes negative when the second end is left of marker1; the rectangle then
                // starts at marker2X with the width flipped, so the highlight is drawn either way.
                int width = marker2X - marker1X;
                Rectangle deleteSelectRect;
                if (width > 0)
                {
                    deleteSelectRect = new Rectangle(marker1X, y - 30, width, 40);
                }
                else
                {
                    deleteSelectRect = new Rectangle(marker2X, y - 30, -width, 40);
                }
                DrawFunctions.Draw(spriteBatch, timeBarTexture, deleteSelectRect, Functions.Color(Color.Red, 128));

                DrawFunctions.DrawString(spriteBatch, SaveLoad.Fonts.CaptionFont, DisplayAsTimeDecimal(marker1), new Vector2(marker1X, y + Height));
            }
        }

        private void DrawSpaceName(SpriteBatch spriteBatch, string spaceName, Color opacity, int yOffset)
        {
            // A null name draws nothing; the border alpha is half the text opacity.
            if (spaceName != null)
            {
                SpriteFont nameFont = SaveLoad.Fonts.ButtonNamesFont;
                Color borderColor = new Color(0, 64, 128, (int)((byte)(0.5 * (opacity.A))));
                Vector2 spaceNameOrigin = new Vector2(Functions.PercentOfActualWidth(0.2), y - yOffset);
                Rectangle spaceNameBorder = new Rectangle((int)spaceNameOrigin.X - 30, (int)(spaceNameOrigin.Y - 0.1 * nameFont.LineSpacing),
                    Functions.PercentOfWidth(0.15), (int)(nameFont.LineSpacing * 1.2));
                DrawFunctions.Draw(spriteBatch, timeBarTexture, spaceNameBorder, borderColor);
                DrawFunctions.DrawString(spriteBatch, nameFont, spaceName, spaceNameOrigin, opacity);
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, bool active, string spaceName, string fileName)
        {
            Color opacity = Color.White;
            // Inactive bars are drawn at half alpha; active ones also get button callouts.
            if (!active)
            {
                opacity.A = 128;
            }
            int yOffset = Functions.PercentOfHeight(0.075) + 30;

            DrawSpaceName(spriteBatch, spaceName, opacity, yOffset);
                        
            int labelWidth = (int)SaveLoad.Fonts.CaptionFont.MeasureString("0:00.0").X;
            // The bar spans 75% of the screen width, and x is shifted left by half a time label so
            // the bar plus its end label are centred together.
            int length = (int)(GameConstants.Instance().ActualScreenWidth * 0.75);
            int x = (int)(Functions.CenterX - length / 2 - 0.5 * (labelWidth));

            Color borderColor = new Color(0, 64, 128, (int)((byte)(0.75 * (opacity.A))));
            int borderXCorrection = Functions.PercentOfWidth(0.03);
            Rectangle timeBarBackRect = new Rectangle(x - borderXCorrection, y - 70, length + labelWidth + 2 * borderXCorrection, 200);
            DrawFunctions.Draw(spriteBatch, timeBarBackTexture, timeBarBackRect, borderColor);
            if (fileName != null)
            {
                SpriteFont nameFont = SaveLoad.Fonts.ButtonNamesFont;
                // The file name is right-aligned so it ends at 85% of the screen width.
                Vector2 fileNameOrigin = new Vector2(Functions.PercentOfActualWidth(0.85) - nameFont.MeasureString(fileName).X, y - yOffset);
                Color fileNameBorderColor = new Color(0, 64, 128, (int)((byte)(0.5 * (opacity.A))));
                Rectangle fileNameBorder = new Rectangle((int)fileNameOrigin.X - 30, (int)(fileNameOrigin.Y - 0.1 * nameFont.LineSpacing),
                    (int)(nameFont.MeasureString(fileName).X + 60), (int)(nameFont.LineSpacing * 1.2));
                DrawFunctions.Draw(spriteBatch, timeBarTexture, fileNameBorder, fileNameBorderColor);
                DrawFunctions.DrawString(spriteBatch, nameFont, fileName, fileNameOrigin, opacity);
            }            

            if (active)
            {
                buttonCallouts.Draw(x, y, spriteBatch);
            }

            // Draw timeBar
            Rectangle timeBarRectangle = new Rectangle(x, y, length, Height);
            // Draws NumRows bands, each Height pixels tall, going upward from y.
            for (int i = 0; i < NumRows; i++)
            {
                timeBarRectangle.Y = y - i * Height;
                DrawFunctions.Draw(spriteBatch, timeBarTexture, timeBarRectangle, opacity);
            }
            DrawFunctions.DrawString(spriteBatch, SaveLoad.Fonts.CaptionFont, "0:00", new Vector2(x, y + Height), opacity);
            // Grows maxTime before the end label and cursor are worked out, so the cursor never
            // goes past the right end of the bar.
            if (currentTime > maxTime)
            {
                maxTime = currentTime;
            }
            string time = DisplayAsTime(maxTime);
            DrawFunctions.DrawString(spriteBatch, SaveLoad.Fonts.CaptionFont, time, new Vector2(x + length, y + Height), opacity);            

            int currentMarkerPositionX;
            // Guards the division; the cursor sits at the left edge when the span is zero.
            if (maxTime > 0)
            {
                currentMarkerPositionX = x + (int)(length * (currentTime / maxTime));
            }
            else
            {
                currentMarkerPositionX = x;
            }

            if (songSave is SongSaveDrum)
            {
                timeBarDrum.Draw(spriteBatch, maxTime, length, Height, timeBarTexture, x, y);
            }
            else if (songSave is SongSaveMic)
            {
                timeBarMic.Draw(spriteBatch, maxTime, length, timeBarTextureMic, x, y, currentMarkerPositionX);
            }

            // Only one mode panel shows at a time: recording first, then delete mode, then move
            // mode.
            if (Recorder.IsRecording)
            {
                int recordingNoticeYCoordinate = Functions.PercentOfHeight(0.15);
                Rectangle recordingNoticeRect = new Rectangle(x - 20, recordingNoticeYCoordinate - Height, (int)ScreenManager.Font.MeasureString("RECORDING").X + 40, ScreenManager.Font.LineSpacing + 20);
                DrawFunctions.Draw(spriteBatch, timeBarBackTexture, recordingNoticeRect, new Color(32, 32, 128, 160));
                Color borderColor2 = Functions.Shimmer(gameTime);
                borderColor2.R = 255;
                DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, "RECORDING", new Vector2(x, recordingNoticeYCoordinate), borderColor2);
            }
            else if (RecordingEditor.DeleteMode)
            {
                DrawDeleteMode(x, spriteBatch, gameTime, length, currentMarkerPositionX);
            }
            else if (RecordingEditor.MoveMode)
            {
                DrawMoveMode(x, spriteBatch, gameTime);
            }

            // The cursor marker and its time label are drawn last so they sit on top of the bands
            // and panels.
            Rectangle currentRect = new Rectangle(currentMarkerPositionX, y - 40, Height, 50);
            DrawFunctions.Draw(spriteBatch, currentMarker, currentRect, new Color(196, 0, 0));
            DrawFunctions.DrawString(spriteBatch, SaveLoad.Fonts.CaptionFont, DisplayAsTimeDecimal(currentTime), new Vector2(currentMarkerPositionX, y - 62), opacity);
        }

        /// <summary>
        /// Whole seconds go through DisplayAsTime, then the current culture's currency decimal
        /// separator and truncated tenths are added. Example: 75.37 gives "1:15" + "." + "3" in a
        /// culture that uses ".".
        /// </summary>
        private string DisplayAsTimeDecimal(double totalSeconds)
        {
            string display = DisplayAsTime((int)totalSeconds);
            display += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + ((int)((totalSeconds % 1) * 10)).ToString(); // 1/10 of a second
            return display;
        }

        private string DisplayAsTime(double totalSeconds)
        {
            // Truncates toward zero before formatting, so 59.9 shows as "0:59".
            return DisplayAsTime((int)totalSeconds);
        }
        private string DisplayAsTime(int totalSeconds)
        {
            int minutes = totalSeconds / 60;
            int seconds = totalSeconds % 60;
            string result = minutes.ToString() + ":";
            // Height is 10 here, so seconds below 10 get a leading zero. Example: 65 gives "1:05"
            // and 75 gives "1:15".
            if (seconds < Height)
            {
                result += "0" + seconds.ToString();
            }
            else
            {
                result += seconds.ToString();
            }
            return result;
        }
    }
}
