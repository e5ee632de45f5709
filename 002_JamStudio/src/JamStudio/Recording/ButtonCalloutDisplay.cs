/*
 * Builds and draws a row of controller button hints, each an icon with a label, for the recording
 * screen. The constructor fixes two mode flags that decide which textures LoadContent loads and
 * which callouts Draw builds, so LoadContent must run before Draw. Draw keeps the sprite batch,
 * builds a list from recorder, editor and playback state, and passes it to TrimList. TrimList
 * computes an even gap across 80% of the screen width and drops optional entries when the row is
 * crowded. DrawCallouts then lays the row out from 10% of the width, and share mode goes through
 * DrawShareSpace instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoEngine;

namespace JamStudio.Recording
{
    internal class ButtonCalloutDisplay
    {
        #region Private variables
        private Texture2D hideButton;
        private Texture2D recordButton;
        private Texture2D playbackButton;
        private Texture2D editButton;
        private Texture2D scrollButton;
        private Texture2D menuButton;
        private Texture2D volumeButton;
        private Texture2D bButton;
        private Texture2D xButton;
        private Texture2D yButton;

        private PlaybackManager playbackManager;
        private PlaybackManager PlaybackManager
        {
            get { return playbackManager; }
        }
        /// <summary>
        /// Taken from the shared fonts when the instance is created, and used both to measure and
        /// to draw labels, so widths and drawing stay consistent.
        /// </summary>
        private SpriteFont font = SaveLoad.Fonts.ButtonNamesFont;
        /// <summary>
        /// Assigned by Draw on each call; DrawCallouts and DrawButtonCallout read it, so they only
        /// work once Draw has set it.
        /// </summary>
        private SpriteBatch spriteBatch;
        private bool shareSpaceCallouts;
        private bool editingSpaceCallouts;
        #endregion
        #region Public constructors
        /// <summary>
        /// Passes a drum playback manager with both mode flags off, which gives the normal
        /// recording set of callouts.
        /// </summary>
        public ButtonCalloutDisplay(PlaybackManagerDrum playbackManager)
            : this(playbackManager, false, false) { }
        public ButtonCalloutDisplay(PlaybackManager playbackManager, bool shareSpaceCallouts, bool editingSpaceCallouts)
        {
            this.shareSpaceCallouts = shareSpaceCallouts;
            this.editingSpaceCallouts = editingSpaceCallouts;
            this.playbackManager = playbackManager;
        }
        #endregion
        #region Public methods
        public void LoadContent(ContentManager content)
        {
            hideButton = content.Load<Texture2D>("Textures/button_back");
            
            playbackButton = content.Load<Texture2D>("Textures/Buttons/AButton");
            editButton = content.Load<Texture2D>("Textures/facebutton_y");
            scrollButton = content.Load<Texture2D>("Textures/dpad_left_right");
            menuButton = content.Load<Texture2D>("Textures/button_start");
            volumeButton = content.Load<Texture2D>("Textures/dpad_up_down");
            // The B face texture is loaded only in share or editing mode, and Draw uses bButton
            // only under those same modes.
            if (shareSpaceCallouts || editingSpaceCallouts)
            {
                bButton = content.Load<Texture2D>("Textures/facebutton_b");
            }
            // Share mode loads the X and Y face textures into xButton and yButton and leaves
            // recordButton unset. Every other mode loads the X face texture as recordButton, which
            // editing mode labels "Load".
            if (shareSpaceCallouts) 
            {
                xButton = content.Load<Texture2D>("Textures/facebutton_x");
                yButton = content.Load<Texture2D>("Textures/facebutton_y");
            }
            else
            {
                recordButton = content.Load<Texture2D>("Textures/facebutton_x");
            }
        }
        
        /// <summary>
        /// Trims callouts depending on space available
        /// </summary>
        /// <param name="buttonCalloutList">List to trim</param>
        /// <param name="spacer">Returns the space left between callouts</param>
        /// <param name="spareCalloutArray">Array of callouts that could potentially be dropped</param>
        private List<ButtonCallout> TrimList(List<ButtonCallout> buttonCalloutList, out int spacer, params string[] spareCalloutArray)
        {
            int spaceTaken = CalculateSpaceTaken(buttonCalloutList);
            int spaceExpected = CalypsoHelper.Functions.PercentOfActualWidth(0.8);
            // The gap is the unused width shared among Count - 1 gaps. For example, a 1000-pixel
            // screen expects 800; callouts totalling 700 across 6 entries give (800 - 700) / 5 =
            // 20.
            spacer = (spaceExpected - spaceTaken) / (buttonCalloutList.Count - 1);
            int x = 0;
            // While the gap is 20 pixels or less and spare names remain, the entry matching the
            // next spare name is removed in the given order, and the gap is recomputed. A gap of
            // exactly 20, as in the example above, still triggers a drop.
            while (spacer <= 20 && x < spareCalloutArray.Length)
            {
                ButtonCallout b = new ButtonCallout();
                // If no entry has this label, only a fresh ButtonCallout is passed to Remove, and
                // the loop goes on to the next spare name.
                foreach (ButtonCallout item in buttonCalloutList)
                {
                    if (item.callout == spareCalloutArray[x])
                    {
                        b = item;
                        break;
                    }
                }
                x++;
                buttonCalloutList.Remove(b);
                spacer = (spaceExpected - CalculateSpaceTaken(buttonCalloutList)) / (buttonCalloutList.Count - 1);
            }
            // The caller's list is changed in place and returned.
            return buttonCalloutList;
        }
        
        private void DrawCallouts(List<ButtonCallout> buttonCalloutList, int spacer, int y)
        {
            // Starting at 10% of the width and spanning 80% places the row in the middle of the
            // screen.
            int x = CalypsoHelper.Functions.PercentOfActualWidth(0.1);
            int actualY = y + CalypsoHelper.Functions.PercentOfHeight(0.07f);
            foreach (ButtonCallout item in buttonCalloutList)
            {
                item.Draw(spriteBatch, font, x, actualY);
                // Each callout advances x by its own measured width plus the shared gap.
                x += item.CalculateSpaceTaken(font) + spacer;
            }
        }
        
        public void Draw(int x, int y, SpriteBatch spriteBatch)
        {
            this.spriteBatch = spriteBatch;
            if (shareSpaceCallouts)
            {
                DrawShareSpace(x, y);
                return;
            }
            List<ButtonCallout> buttonCalloutList = new List<ButtonCallout>();
            // The back button is always first and is labelled Switch in editing mode, otherwise
            // Hide.
            buttonCalloutList.Add(new ButtonCallout(hideButton, editingSpaceCallouts ? CalloutText.Switch : CalloutText.Hide));
            if (editingSpaceCallouts)
            {
                buttonCalloutList.Add(new ButtonCallout(recordButton, "Load"));
            }
            else if (RecordingEditor.NormalMode)
            {
                buttonCalloutList.Add(new ButtonCallout(recordButton, Recorder.IsRecording ? "Stop Record" : "Record"));
            }

            string playbackText;
            // Playback appears only in normal mode, when not recording, and with a non-empty song.
            // Its label toggles between Pause and Playback.
            if (RecordingEditor.NormalMode && !Recorder.IsRecording && PlaybackManager.Song!=null && !PlaybackManager.Song.IsEmpty)
            {
                playbackText = PlaybackManager.IsPlaying ? "Pause" : "Playback";
                buttonCalloutList.Add(new ButtonCallout(playbackButton, playbackText));
            }
            if (RecordingEditor.NormalMode)
            {
                buttonCalloutList.Add(new ButtonCallout(editButton, "Edit"));
            }
            // Scroll is offered only while neither recording nor playing.
            if (!Recorder.IsRecording && !PlaybackManager.IsPlaying)
            {
                buttonCalloutList.Add(new ButtonCallout(scrollButton, "Scroll"));
            }
            buttonCalloutList.Add(new ButtonCallout(volumeButton, "Volume"));
            if (editingSpaceCallouts)
            {
                buttonCalloutList.Add(new ButtonCallout(bButton, "Send"));
            }
            buttonCalloutList.Add(new ButtonCallout(menuButton, CalloutText.Menu));
            int spacer;
            
            // Under crowding, Volume is dropped before Scroll, and other entries are never
            // trimmed.
            buttonCalloutList = TrimList(buttonCalloutList, out spacer, "Volume", "Scroll");
            DrawCallouts(buttonCalloutList, spacer, y);
        }
        #endregion
        /// <summary>
        /// Sums only the callouts' own widths; the gaps between them are added by TrimList.
        /// </summary>
        private int CalculateSpaceTaken(List<ButtonCallout> buttonCalloutList)
        {
            int result = 0;
            foreach (ButtonCallout item in buttonCalloutList)
            {
                result += item.CalculateSpaceTaken(font);
            }
            return result;
        }
        /// <summary>
        /// Share mode shows Switch, Play or Pause for a non-empty song, Scroll only while paused,
        /// then Save, Copy, Chat and Share. Only Scroll may be trimmed.
        /// </summary>
        private void DrawShareSpace(int x, int y)
        {
            List<ButtonCallout> buttonCalloutList = new List<ButtonCallout>();
            buttonCalloutList.Add(new ButtonCallout(hideButton, CalloutText.Switch));
            if (PlaybackManager.Song != null && !PlaybackManager.Song.IsEmpty)
            {
                string pbText;
                pbText = PlaybackManager.IsPlaying ? "Pause" : "Play";
                buttonCalloutList.Add(new ButtonCallout(playbackButton, pbText));
            }
            if (PlaybackManager.IsPaused)
            {
                buttonCalloutList.Add(new ButtonCallout(scrollButton, "Scroll"));
            }
            buttonCalloutList.Add(new ButtonCallout(xButton, "Save"));
            buttonCalloutList.Add(new ButtonCallout(bButton, "Copy"));
            buttonCalloutList.Add(new ButtonCallout(yButton, "Chat"));
            buttonCalloutList.Add(new ButtonCallout(menuButton, CalloutText.Share));
            int spacer;
            buttonCalloutList = TrimList(buttonCalloutList, out spacer, "Scroll");
            DrawCallouts(buttonCalloutList, spacer, y);
        }
        private void DrawButtonCallout(Texture2D icon, string callout, int x, int y)
        {
            // The icon's origin is half its height, so it is vertically centred on y with its left
            // edge at x.
            CalypsoHelper.DrawFunctions.Draw(spriteBatch, icon, new Vector2(x, y), null, Color.White, 0f,
            new Vector2(0, icon.Height / 2f), 1f, SpriteEffects.None, 0f);
            // The label starts 1.1 icon widths to the right and is centred with half the font's
            // line spacing. A 40-pixel icon at x = 100 puts the text at 144.
            Vector2 vecB = new Vector2(x + 1.1f * icon.Width, y);
            CalypsoHelper.DrawFunctions.DrawString(spriteBatch, font, callout, vecB, Color.White, 0f,
                new Vector2(0, (float)font.LineSpacing / 2), 1f, SpriteEffects.None, 0f);
        }

        /// <summary>
        /// Labels shared by Draw and DrawShareSpace; TrimList matches spare entries against these
        /// exact strings.
        /// </summary>
        private static class CalloutText
        {
            public const string Hide = "Hide";
            public const string Switch = "Switch";
            public const string Menu = "Menu";
            public const string Share = "Share etc.";
        }
    }
}
