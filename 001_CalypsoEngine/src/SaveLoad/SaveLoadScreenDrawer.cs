/*
 * Renders the save or load menu: background, title plank, Back/Select/Delete callouts, a scrolling
 * window of save-slot rows read from SaveLoadManager.SaveGameDescriptions, and a scrollbar when
 * not all rows fit. LoadContent must run once before Draw, since it loads every texture and fixes
 * the button and title positions from their sizes. Draw is called each frame with the caller's
 * current slot index. It shifts firstDrawnSlot just enough to keep that slot visible, so the
 * scroll position carries over between frames. In Save mode, index -1 is the blank new-save row
 * drawn above the real descriptions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

using CalypsoHelper;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;

namespace SaveLoad
{
    /// <summary>
    /// Overview:
    /// Each slot is drawn.  [SS] Select indicated the entire current one.
    /// [EE] EE is the extra entry.  In SAVE menu it is the extra slot for a new save, when that's possible,
    /// otherwise it goes away.  In LOAD menu it is empty.  If a slot it highlighted (current) then
    /// the extra slot is closest to being highlighted.  Must correspond to SaveLoadScreen.
    /// [>S] The arrow image is attached to the current slot.
    /// [DD] Delete is only exposed for a highlighted valid entry and indicates the button code to delete it.
    /// If scrolling is needed, then a scrollbar appears.  Its length corresponds to what fraction of the
    /// stuff is displayed.
    /// </summary>
    class SaveLoadScreenDrawer
    {


        /// <summary>
        /// This is the description index shown in the top row. Draw only changes it when the
        /// current slot falls outside the window, so it stays put while the selection moves inside
        /// the visible rows.
        /// </summary>
        int firstDrawnSlot; //-1 is possible, indicating to include available new save slot
        bool wide = true;
        /// <summary>
        /// This is the height of the visible window in rows. It is also the scrollbar thumb length
        /// relative to the total row count.
        /// </summary>
        int numSlotsToDisplay = 6;
        // Remember the SaveLoadScreen type constructing this.
        private SaveLoadScreen.SaveLoadScreenMode mode;
        /// <summary>
        /// This text is appended to "Load" or "Save" to build the title in Draw.
        /// </summary>
        private string saveTypeName;



        /// <summary>
        /// firstDrawnSlot otherwise defaults to 0. It starts at -1 in Save mode so that the
        /// new-save row is visible from the first frame.
        /// </summary>
        public SaveLoadScreenDrawer(SaveLoadScreen.SaveLoadScreenMode mode, string saveTypeName)
        {
            this.mode = mode;
            this.saveTypeName = saveTypeName;
            // Expected 0 index slot, so if it's available, start there.
            if (mode == SaveLoadScreen.SaveLoadScreenMode.Save && IsNewSaveAvailable)
                firstDrawnSlot = -1;
        }

        /// <summary>
        /// This always returns true as written. As a result, Save mode always reserves the extra
        /// row in the constructor and counts it in the scrollbar total.
        /// </summary>
        private bool IsNewSaveAvailable
        {
            get { return true; }
        }

        Texture2D scrollBarTexture;

        public void LoadContent(ScreenManager screenManager)
        {
            // An existing game window calls LoadContent before GameConstants has been initialized, so
            // we use the Game's ContentManager, not the singleton's ContentManager.
            ContentManager contentManager = screenManager.Game.Content;

            // Every texture used by Draw is loaded here. Calling Draw before this would hand null
            // textures to the draw calls.
            scrollBarTexture = contentManager.Load<Texture2D>("gradient");
            backgroundTexture = contentManager.Load<Texture2D>("Textures\\MainMenu\\MainMenu");
            plankTexture = contentManager.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            backTexture = contentManager.Load<Texture2D>("Textures\\Buttons\\BButton");
            selectTexture = contentManager.Load<Texture2D>("Textures\\Buttons\\AButton");
            deleteTexture = contentManager.Load<Texture2D>("Textures\\button_back");
            highlightTexture = contentManager.Load<Texture2D>("Textures\\GameScreens\\HighlightLarge");
            arrowTexture = contentManager.Load<Texture2D>("Textures\\GameScreens\\SelectionArrow");

            // Now, since highlight is loaded, position the delete locations to be below it.
            deletePosition = new Vector2(Functions.CenterX - 240, Functions.CenterY + 245);
            deleteTextPosition = new Vector2(Functions.CenterX - 230, Functions.CenterY + 255);

            // This centres the background on the actual screen. The plank, Back and Select
            // positions below are offsets from its top-left, so they move with it.
            backgroundPosition = new Vector2(
                (CalypsoHelper.GameConstants.Instance().ActualScreenWidth-backgroundTexture.Width)/2,
                (CalypsoHelper.GameConstants.Instance().ActualScreenHeight-backgroundTexture.Height)/2
            );
            plankPosition = backgroundPosition + new Vector2(backgroundTexture.Width / 2 - plankTexture.Width / 2, 60);
            backPosition = backgroundPosition + new Vector2(225, 610);
            selectPosition = backgroundPosition + new Vector2(1120, 610);

            titleTextPosition = new Vector2(
                plankPosition.X + (plankTexture.Width - Fonts.HeaderFont.MeasureString("Load").X) / 2,
                plankPosition.Y + (plankTexture.Height - Fonts.HeaderFont.MeasureString("Load").Y) / 2);
            backTextPosition = new Vector2(backPosition.X + 55, backPosition.Y + 5);
            // The delete label is pushed past the delete icon's width, on top of the 10 px offset
            // set above.
            deleteTextPosition.X += deleteTexture.Width;
            selectTextPosition = new Vector2(selectPosition.X - Fonts.ButtonNamesFont.MeasureString("Select").X - 5,
                selectPosition.Y + 5);
        }

        /// <summary>
        /// In wide layout the left edge is CenterX (from the actual width) minus 30% of
        /// ScreenWidth, plus 100. The narrow layout uses a fixed 345 px inset. Rows are stacked
        /// downward from this point.
        /// </summary>
        Vector2 firstSlotPosition
        {
            get
            {
                if (wide)
                    return new Vector2(Functions.CenterX - Functions.PercentOfWidth(0.30) + 100, Functions.CenterY - 160);
                else
                    return new Vector2(Functions.CenterX - 345, Functions.CenterY - 160);
            }
        }


        //Draw it!
        Texture2D backgroundTexture;
        private Vector2 backgroundPosition;

        Texture2D plankTexture;
        private Vector2 plankPosition;

        Texture2D backTexture;
        private Vector2 backPosition;

        Texture2D deleteTexture;
        private Vector2 deletePosition, deleteTextPosition;

        Texture2D selectTexture;
        private Vector2 selectPosition;

        /// <summary>
        /// This one colour is shared by the Back, Select and Delete labels.
        /// </summary>
        private Color buttonCalloutsColor = Color.Black;

        Texture2D highlightTexture;
        Texture2D arrowTexture;

        private Vector2 titleTextPosition;
        private Vector2 backTextPosition, selectTextPosition;


        /// <summary>
        /// currentSlot is the caller's selection. It may equal the description count, and is then
        /// remapped below. The method may also move firstDrawnSlot, which is remembered for the
        /// next frame.
        /// </summary>
        public void Draw(int currentSlot, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            //Draw Plank, info:
            DrawFunctions.Draw(spriteBatch, backgroundTexture, backgroundPosition, Color.White);
            DrawFunctions.Draw(spriteBatch, plankTexture, plankPosition, Color.White);
            DrawFunctions.Draw(spriteBatch, backTexture, backPosition, Color.White);
            DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Back", backTextPosition, buttonCalloutsColor);
            String title = ((this.mode == SaveLoadScreen.SaveLoadScreenMode.Load) ? "Load"
                : "Save") + " " + saveTypeName;
            // The title is centred horizontally on the screen each frame, because its length
            // depends on mode and saveTypeName.
            titleTextPosition.X = Functions.CenterX - Fonts.HeaderFont.MeasureString(title).X / 2;
            DrawFunctions.DrawString(spriteBatch, Fonts.HeaderFont, title, titleTextPosition, Fonts.TitleColor);

            // Player profile, and storage device.
            if (!SaveLoadManager.UsingTitleLocation)
            {
                SpriteFont font = Fonts.CaptionFont;
                string profile = Functions.GetGamertag(GameConstants.leadController) + "'s";
                string device = FileManager.DeviceTypeString;
                // The measured widths are used as draw origins, so each string's right edge lands
                // at CenterX + 540 rather than its left edge.
                Vector2 profileOffset = new Vector2(font.MeasureString(profile).X, 0);
                Vector2 deviceOffset = new Vector2(font.MeasureString(device).X, 0);
                Vector2 profilePosition = new Vector2(Functions.CenterX + 540, titleTextPosition.Y);
                // The device line sits one line spacing below the gamertag line.
                Vector2 devicePosition = new Vector2(profilePosition.X, profilePosition.Y + font.LineSpacing);
                DrawFunctions.DrawString(spriteBatch, font, profile, profilePosition,
                    Color.Black, 0, profileOffset, 1, SpriteEffects.None, 0);
                DrawFunctions.DrawString(spriteBatch, font, device, devicePosition,
                    Color.Black, 0, deviceOffset, 1, SpriteEffects.None, 0);
            }

            //DrawHighlight:
            if (SaveLoadManager.SaveGameDescriptions != null && !SaveLoadManager.WaitForActivity)
            {
                // This becomes 1 when the new-save row occupies the first drawn row. The slot loop
                // then starts one row lower.
                int slotAdjust = 0;
                // An index one past the last description is remapped. Save mode wraps it to -1,
                // the new-save row. Load mode clamps it to the last description.
                if (currentSlot == SaveLoadManager.SaveGameDescriptions.Count)
                {
                    if (mode == SaveLoadScreen.SaveLoadScreenMode.Save)
                        //if saving and no new slot is available, go to 0
                        currentSlot = -1;
                    else
                        currentSlot = currentSlot - 1;
                }
                // The selection is below the window, so it scrolls so the selection is the bottom
                // row. For example, with 6 rows, firstDrawnSlot 0 and currentSlot 7,
                // firstDrawnSlot becomes 2, showing slots 2 through 7.
                if (currentSlot >= firstDrawnSlot + numSlotsToDisplay)
                {
                    firstDrawnSlot = currentSlot - numSlotsToDisplay + 1;
                }
                else if (currentSlot < firstDrawnSlot)
                {
                    // The selection is above the window, so it scrolls up to make it the top row.
                    // This includes -1 for the new-save row.
                    firstDrawnSlot = currentSlot;
                }
                Vector2 position;
                Color saveSlotColor;

                // Extra slot is being considered if saving at all.
                if (mode == SaveLoadScreen.SaveLoadScreenMode.Save && firstDrawnSlot == -1)
                {
                    // The new-save row always uses row 0 at firstSlotPosition.
                    position = firstSlotPosition;
                    saveSlotColor = Color.Black;
                    if (-1 == currentSlot)
                    {
                        saveSlotColor = Fonts.HighlightColor;
                        DrawFunctions.Draw(spriteBatch, highlightTexture, position + new Vector2(-100, -23), Color.White);
                        DrawFunctions.Draw(spriteBatch, arrowTexture, position + new Vector2(-75, -15), Color.White);
                        DrawFunctions.Draw(spriteBatch, selectTexture, selectPosition, Color.White);
                        DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Select", selectTextPosition, buttonCalloutsColor);
                    }
                    DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont,
                        "-------empty------",
                        position, saveSlotColor);
                    position.X = Functions.CenterX - 70;
                    DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont, "-----",
                        position, saveSlotColor);
                    // This row is now taken, so the loop below starts at row 1.
                    ++slotAdjust;
                }
                // Draw each of the displayed slots, including the extra slot at the start as needed.
                int last = Math.Min(this.numSlotsToDisplay, Math.Min(SaveLoadManager.SaveGameDescriptions.Count + slotAdjust,
                    SaveLoadManager.SaveGameDescriptions.Count - firstDrawnSlot));
                // Loop bounds: the upper bound comes from last, which is the smaller of the row
                // count, count + slotAdjust, and count - firstDrawnSlot. Row i shows description i
                // + firstDrawnSlot. For example, with 3 saves and firstDrawnSlot -1, last is 4 and
                // rows 1 to 3 show descriptions 0 to 2.
                for (int i = slotAdjust;
                    i < last;
                    ++i)
                {
                    position = new Vector2(firstSlotPosition.X, firstSlotPosition.Y);
                    // Each row is one GearInfoFont line plus 40 px below the previous row.
                    position.Y += i * (Fonts.GearInfoFont.LineSpacing + 40);
                    saveSlotColor = Color.Black;
                    // The row index is relative to the window. Subtracting firstDrawnSlot maps the
                    // absolute selection onto it, and the difference is 1 for description 0 when
                    // the new-save row is shown.
                    if (i == (currentSlot - firstDrawnSlot))
                    {
                        saveSlotColor = Fonts.HighlightColor;
                        if (wide)
                        {
                            // In the wide layout the highlight is stretched to 60% of ScreenWidth.
                            // The narrow layout draws it at its natural size.
                            Rectangle aRectangle = new Rectangle((int)(position.X - 100), (int)(position.Y - 23),
                                Functions.PercentOfWidth(0.6), highlightTexture.Height);
                            DrawFunctions.Draw(spriteBatch, highlightTexture, aRectangle, Color.White);
                        }
                        else
                            DrawFunctions.Draw(spriteBatch, highlightTexture,
                                position + new Vector2(-100, -23), Color.White);
                        DrawFunctions.Draw(spriteBatch, arrowTexture,
                            position + new Vector2(-75, -15), Color.White);
                        // Not for Title Location.
                        if (!SaveLoadManager.UsingTitleLocation)
                        {
                            // The Delete callout is only drawn for a highlighted existing save,
                            // never for the new-save row.
                            DrawFunctions.Draw(spriteBatch, deleteTexture, deletePosition, Color.White);
                            DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Delete",
                                deleteTextPosition, buttonCalloutsColor);
                        }

                        DrawFunctions.Draw(spriteBatch, selectTexture, selectPosition, Color.White);
                        DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Select",
                            selectTextPosition, buttonCalloutsColor);
                    }

                    // The chapter name is nudged up by 0.75% of ScreenHeight relative to the other
                    // columns.
                    int yAdjust = -Functions.PercentOfHeight(0.0075);

                    DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont,
                        SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].ChapterName,
                        new Vector2(position.X, position.Y + yAdjust), saveSlotColor);

                    // The description column starts at CenterX + 8% of ScreenWidth in wide mode.
                    // In narrow mode it starts at CenterX - 4%.
                    if (wide)
                        position.X = Functions.CenterX + Functions.PercentOfWidth(0.08);
                    else
                        position.X = Functions.CenterX - Functions.PercentOfWidth(0.040f);
                    bool displayFileSize = GameConstants.Instance().DisplayFileSize;
                    // When file sizes are shown, the description moves 3% left. The size is then
                    // right-justified at 7% of width past the description's start.
                    if (displayFileSize) position.X = position.X - Functions.PercentOfWidth(0.03);
                    if (SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].Description != null)
                    {
                        DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont,
                            SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].Description,
                            position, saveSlotColor);
                    }
                    if (displayFileSize &&
                        SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].FileSize != null)
                    {
                        DrawFunctions.DrawStringRightJustified(spriteBatch, Fonts.GearInfoFont,
                            SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].FileSize,
                            new Vector2(position.X + Functions.PercentOfWidth(0.07), position.Y), saveSlotColor);
                    }

                    // In wide mode the timestamp is right-aligned so that it ends at CenterX + 26%
                    // of ScreenWidth. Narrow mode left-aligns it at CenterX + 4%.
                    if (wide)
                        position.X = Functions.CenterX + Functions.PercentOfWidth(0.26) 
                            - Fonts.GearInfoFont.MeasureString(
                            SaveLoadManager.SaveGameDescriptions[i+firstDrawnSlot].Timestamp.ToString()).X;
                    else
                        position.X = Functions.CenterX + Functions.PercentOfWidth(0.040f);

                    DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont,
                        SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].Timestamp.ToString(),
                        position, saveSlotColor);
                }

                // Display Scrollbar on thin white background, of whatever width.
                int firstSelectedSourceBar = firstDrawnSlot;
                int totalSourceBar = SaveLoadManager.SaveGameDescriptions.Count;
                // The new-save row counts as one more entry and shifts the window start by one, so
                // the thumb math covers index -1. With 10 saves and firstDrawnSlot 2, the values
                // become 3 and 11.
                if (mode == SaveLoadScreen.SaveLoadScreenMode.Save && IsNewSaveAvailable)
                {
                    ++firstSelectedSourceBar;
                    ++totalSourceBar;
                }
                // The scrollbar is only drawn when there are more entries than visible rows.
                if (this.numSlotsToDisplay < totalSourceBar)
                {
                    int barLeft = Functions.CenterX + 540;
                    int barTop = Functions.CenterY - 200;
                    int barLength = 400;
                    DrawFunctions.Draw(spriteBatch, scrollBarTexture,
                        new Rectangle(barLeft, barTop, 20, barLength), Color.White);
                    // The thumb top is the window start's share of the bar. For 3 of 11 entries
                    // over 400 px, that is about 109 px below barTop.
                    float fractionDown = ((float)firstSelectedSourceBar / (float)totalSourceBar) * barLength + barTop;
                    // The thumb length is the visible share. For 6 of 11 entries over 400 px, that
                    // is about 218 px.
                    float fractionLength = ((float)this.numSlotsToDisplay / (float)totalSourceBar) * barLength;
                    int barPadup = 4;
                    // The gray thumb is inset 4 px on every side within the 20 px track.
                    DrawFunctions.Draw(spriteBatch, scrollBarTexture,
                        new Rectangle(barLeft + barPadup, (int)fractionDown + barPadup,
                         20 - 2 * barPadup, (int)fractionLength - 2 * barPadup), Color.Gray);
                }

            }

            // This progress message is drawn over the rest of the menu whenever a file operation
            // is pending, in either mode.
            if (SaveLoadManager.waitForFileOperation)
            {
                DrawFunctions.DrawStringCentered(spriteBatch, Fonts.GearInfoFont, "Save in Progress...",
                    new Vector2(Functions.CenterX, Functions.CenterY), Color.Black, 1.5f);

            }
            // A null description list is treated as having no storage device. An empty list in
            // Load mode shows a separate message, but only once no file operation is pending.
            if (SaveLoadManager.SaveGameDescriptions == null)
            {
                DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont,
                    "No Storage Device Available",
                    firstSlotPosition, Color.Black);
            }
            else if (!SaveLoadManager.waitForFileOperation && mode == SaveLoadScreen.SaveLoadScreenMode.Load 
                && SaveLoadManager.SaveGameDescriptions.Count <= 0)
            {
                DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont,
                    "No Save Games Available",
                    firstSlotPosition, Color.Black);
            }

            // This closes the single Begin at the top, so every draw in this method belongs to one
            // batch.
            spriteBatch.End();
        }
    }
}
