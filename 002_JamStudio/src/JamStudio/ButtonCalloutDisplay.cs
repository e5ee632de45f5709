/*
 * Draws a row of controller-button icons, each with a text label, for the actions available at
 * that moment. Each label is chosen every frame from the recorder and playback state. The default
 * layout takes X offsets in order from a Positions list, which Draw rewinds at the start of each
 * call. The alternate layout, chosen by alternateCallouts, instead moves right by a
 * width-dependent stride from NextX and draws each callout through DrawButtonCallout. LoadContent
 * must run before Draw, and CalculatePositions must run again whenever the screen width changes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using SaveLoad;
using CalypsoEngine;

namespace JamStudio
{
    class ButtonCalloutDisplay
    {
        /// <summary>
        /// Holds the five X offsets, relative to the caller's x, for the default layout and hands
        /// them out in order. Draw takes at most five per Reset (hide, record, playback, scroll,
        /// menu), one for each entry.
        /// </summary>
        class Positions
        {
            List<int> posXList = new List<int>();
            /// <summary>
            /// Index of the next offset to hand out, which is also the number already taken since
            /// the last Reset.
            /// </summary>
            int currentPosX = 0;
            public int CurrentPos { get { return currentPosX; } }
            /// <summary>
            /// When true, every offset after the first is pushed right by 2% of the width; the
            /// constructor sets it from alternateText.
            /// </summary>
            bool shift;
            public Positions(bool shift)
            {
                this.shift = shift;
                CalculatePositions();
            }

            /// <summary>
            /// Rebuilds the offsets from the current width: 0, then 0.10, 0.23, 0.40 and 0.52 of
            /// it.
            /// </summary>
            public void CalculatePositions()
            {
                posXList.Clear();
                posXList.Add(0);
                posXList.Add(Functions.PercentOfActualWidth(0.1f));
                posXList.Add(Functions.PercentOfActualWidth(0.23f));
                posXList.Add(Functions.PercentOfActualWidth(0.40f));
                posXList.Add(Functions.PercentOfActualWidth(0.52f));

                if (shift)
                {
                    // Starting at 1 keeps the first callout flush with x.
                    for (int i = 1; i < posXList.Count; i++)
                    {
                        posXList[i] += Functions.PercentOfActualWidth(0.02f);
                    }
                }
            }

            /// <summary>
            /// Returns the offset at the cursor and advances it; there is no bounds check, so the
            /// five-per-Reset limit must hold.
            /// </summary>
            internal int GetNext()
            {
                int retval = posXList[currentPosX];
                currentPosX++;
                return retval;
            }

            internal void Reset()
            {
                currentPosX = 0;
            }
        }

        static class CalloutText
        {
            /// <summary>
            /// Labels shared by both layouts; Switch and Share etc. replace Hide and Menu when
            /// alternateText is set.
            /// </summary>
            public const string Hide="Hide";
            public const string Switch = "Switch";
            public const string Menu = "Menu";
            public const string Share = "Share etc.";
        }

        Positions positions;
        Texture2D hideButton, recordButton, playbackButton, scrollButton, menuButton;
        Texture2D bButton, xButton, yButton;
        PlaybackManager playbackManager;
        PlaybackManager PlaybackManager { get { return playbackManager; } }
        /// <summary>
        /// Set by DrawAlternate on each call so that DrawButtonCallout can use it; the default
        /// layout passes its batch directly instead.
        /// </summary>
        SpriteBatch spriteBatch;
        /// <summary>
        /// Selects the face-button layout drawn by DrawAlternate instead of the slot-based layout.
        /// </summary>
        bool alternateCallouts;
        /// <summary>
        /// In the default layout, swaps the Hide and Menu labels for Switch and Share etc. and
        /// shifts the slots right.
        /// </summary>
        bool alternateText;

        public ButtonCalloutDisplay(PlaybackManager playbackManager):this(playbackManager,false, false)
        { }

        /// <summary>
        /// Read once when the instance is built; only DrawButtonCallout uses it, while Draw reads
        /// Fonts.ButtonNamesFont on every call.
        /// </summary>
        SpriteFont font = Fonts.ButtonNamesFont;

    public ButtonCalloutDisplay(PlaybackManager playbackManager, bool alternateCallouts, bool alternateText)
    {
        this.alternateCallouts = alternateCallouts;
        this.alternateText = alternateText;
        this.playbackManager = playbackManager;

        // positions is created only for the default layout and stays null otherwise, so
        // CalculatePositions applies to that layout alone.
        if (!alternateCallouts)
        {
            if (alternateText)
            {
                positions = new Positions(true);
            }
            else
            {
                positions = new Positions(false);
            }
        }
    }

        /// <summary>
        /// Loads only the textures the chosen layout uses: the X, Y and B face buttons for the
        /// alternate layout, or the up d-pad for the default one.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            hideButton = content.Load<Texture2D>("Textures/button_back");
            playbackButton = content.Load<Texture2D>("Textures/dpad_down");
            scrollButton = content.Load<Texture2D>("Textures/dpad_left_right");
            menuButton = content.Load<Texture2D>("Textures/button_start");

            if (alternateCallouts)
            {
                xButton = content.Load<Texture2D>("Textures/facebutton_x");
                yButton = content.Load<Texture2D>("Textures/facebutton_y");
                bButton = content.Load<Texture2D>("Textures/facebutton_b");
            }
            else
            {
                recordButton = content.Load<Texture2D>("Textures/dpad_up");
            }
        }

        public void CalculatePositions()
        {
            positions.CalculatePositions();
        }

        /// <summary>
        /// Slot layout: each callout takes the next offset, with its icon at y plus 4% of the
        /// height and its label right of the icon, 1.5% lower.
        /// </summary>
        public void Draw(int x, int y, SpriteBatch spriteBatch)
        {
            if (alternateCallouts)
            {
                DrawAlternate(x, y, spriteBatch);
                return;
            }

            // Rewinds the slot cursor so that this frame's callouts start at the first offset
            // again.
            positions.Reset();

            //first number is left of and set back for longer page
            int yButtonAlignmentAdjust = y + Functions.PercentOfHeight(0.04f);

            //second number is just set back for longer page
            int textYAdjust = yButtonAlignmentAdjust + Functions.PercentOfHeight(0.015f);

            int currentX = x + positions.GetNext();
            Rectangle backPosition = new Rectangle(currentX, yButtonAlignmentAdjust, hideButton.Width, hideButton.Height);
            DrawFunctions.Draw(spriteBatch, hideButton, backPosition, Color.White);
            string hide;
            if (alternateText)
            {
                hide = CalloutText.Switch;
            }
            else
            {
                hide = CalloutText.Hide;
            }
            DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, hide, new Vector2(currentX + hideButton.Width, textYAdjust), Color.White);

            // The record slot is taken even in delete mode, where nothing is drawn in it, so the
            // callouts after it keep their places.
            currentX = x + positions.GetNext();
            string recordText;
            if (!RecordingEditor.DeleteMode)
            {
                DrawFunctions.Draw(spriteBatch, recordButton, new Vector2(currentX, yButtonAlignmentAdjust), Color.White);
                if (Recorder.IsRecording)
                {
                    recordText = "Stop Record";
                }
                else
                {
                    recordText = "Record";
                }
                DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, recordText, new Vector2(currentX + recordButton.Width, textYAdjust), Color.White);
            }
            // Set when there is no non-empty song, so the playback slot is skipped and the menu is
            // pulled back.
            bool shiftBecauseNoPlayback = false;
            // While recording, both the playback and scroll callouts are left out.
            if (!Recorder.IsRecording)
            {
                if (PlaybackManager.Song != null && !PlaybackManager.Song.IsEmpty)
                {
                    currentX = x + positions.GetNext();
                    DrawFunctions.Draw(spriteBatch, playbackButton, new Vector2(currentX, yButtonAlignmentAdjust), Color.White);

                    string playbackText;
                    if (PlaybackManager.IsPlaying)
                    {
                        playbackText = "Pause";
                    }
                    else
                    {
                        playbackText = "Playback";
                    }
                    DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, playbackText, new Vector2(currentX + playbackButton.Width, textYAdjust), Color.White);
                }
                else
                {
                    shiftBecauseNoPlayback = true;
                }

                // Scroll is offered only while playback is not running.
                if (!PlaybackManager.IsPlaying)
                {
                    currentX = x + positions.GetNext();
                    DrawFunctions.Draw(spriteBatch, scrollButton, new Vector2(currentX, yButtonAlignmentAdjust), Color.White);
                    DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Scroll", new Vector2(currentX + scrollButton.Width, textYAdjust), Color.White);
                }
            }

            currentX = x + positions.GetNext();

            // Three slots taken means neither playback nor scroll was drawn, so the menu sits at
            // the third offset (0.23) plus 0.05 of the width. If only playback was skipped, four
            // slots were taken and the menu sits at the fourth offset (0.40) minus 0.05.
            if (positions.CurrentPos == 3)//if hidden
            {
                currentX += Functions.PercentOfActualWidth(0.05f);
            }
            else if (shiftBecauseNoPlayback)
            {
                currentX -= Functions.PercentOfActualWidth(0.05f);
            }

            DrawFunctions.Draw(spriteBatch, menuButton, new Vector2(currentX, yButtonAlignmentAdjust), Color.White);
            string menu;
            if (alternateText)
            {
                menu = CalloutText.Share;
            }
            else
            {
                menu = CalloutText.Menu;
            }
            DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, menu, new Vector2(currentX + menuButton.Width, textYAdjust), Color.White);
        }

        /// <summary>
        /// Face-button layout: each callout sits at the previous X plus the NextX stride, and
        /// callouts whose action is unavailable take no space.
        /// </summary>
        private void DrawAlternate(int x, int y, SpriteBatch spriteBatch)
        {
            this.spriteBatch = spriteBatch;

            //first number is left of and set back for longer page
            int xButtonAlignmentAdjust;
            // With a non-empty song and widescreen off, the row starts at 10% of the width and
            // ignores x; otherwise it starts at x.
            if (PlaybackManager.Song != null && !PlaybackManager.Song.IsEmpty && !SettingsJ.Instance.widescreen.Value)
            {
                xButtonAlignmentAdjust = Functions.PercentOfActualWidth(0.1f);
            }
            else
            {
                xButtonAlignmentAdjust = x;
            }

            //second number is just set back for longer page
            int textYAdjust = y + Functions.PercentOfHeight(0.04f);

            DrawButtonCallout(hideButton, CalloutText.Switch, xButtonAlignmentAdjust, textYAdjust);

            xButtonAlignmentAdjust = NextX(xButtonAlignmentAdjust);

            if (PlaybackManager.Song != null && !PlaybackManager.Song.IsEmpty)
            {
                string playbackText;
                if (PlaybackManager.IsPlaying)
                {
                    playbackText = "Pause";
                }
                else
                {
                    playbackText = "Play";
                }
                DrawButtonCallout(playbackButton, playbackText, xButtonAlignmentAdjust, textYAdjust);
                xButtonAlignmentAdjust = NextX(xButtonAlignmentAdjust);
            }

            // Scroll is shown only while paused, and never in the case that moved the start to 10%
            // (non-empty song, widescreen off).
            if (PlaybackManager.IsPaused && !(PlaybackManager.Song != null && !PlaybackManager.Song.IsEmpty && !SettingsJ.Instance.widescreen.Value))
            {
                DrawButtonCallout(scrollButton, "Scroll", xButtonAlignmentAdjust, textYAdjust);

                xButtonAlignmentAdjust = NextX(xButtonAlignmentAdjust);
            }
            // Save and Copy need a non-empty song; Chat and Share are always drawn.
            if (PlaybackManager.Song != null && !PlaybackManager.Song.IsEmpty)
            {
                DrawButtonCallout(xButton, "Save", xButtonAlignmentAdjust, textYAdjust);
                xButtonAlignmentAdjust = NextX(xButtonAlignmentAdjust);

                DrawButtonCallout(bButton, "Copy", xButtonAlignmentAdjust, textYAdjust);
                xButtonAlignmentAdjust = NextX(xButtonAlignmentAdjust);
            }
            DrawButtonCallout(yButton, "Chat", xButtonAlignmentAdjust, textYAdjust);
            xButtonAlignmentAdjust = NextX(xButtonAlignmentAdjust);

            DrawButtonCallout(menuButton, CalloutText.Share, xButtonAlignmentAdjust, textYAdjust);
        }

        /// <summary>
        /// Stride between callouts: 10% of the width on widescreen, 13% otherwise. With a song
        /// loaded and widescreen off, six callouts start at 10%, so Share lands at 10% + 5 × 13% =
        /// 75%.
        /// </summary>
        private int NextX(int x)
        {
            if (SettingsJ.Instance.widescreen == true)
            {
                return x + Functions.PercentOfActualWidth(0.1f);
            }
            else
            {
                return x + Functions.PercentOfActualWidth(0.13f);
            }
        }

        /// <summary>
        /// Draws the icon at (x, y) and its label right of the icon, 1.5% of the height lower,
        /// using the batch stored by DrawAlternate.
        /// </summary>
        void DrawButtonCallout(Texture2D icon, string callout, int x, int y)
        {
            DrawFunctions.Draw(spriteBatch, icon, new Vector2(x, y));
            Vector2 place = new Vector2(x + icon.Width, y + Functions.PercentOfHeight(0.015f));

            DrawFunctions.DrawString(spriteBatch, font, callout, place);

        }
    }
}
