/*
 * Draws the save/load slot screen: background, title plank, button callouts, the profile and
 * storage device captions, a scrolling window of save-game rows read from SaveLoadManager, and a
 * scroll bar. LoadContent must run before Draw, because it loads every texture Draw uses and
 * computes the fixed positions Draw reads. Draw is then called each frame with the selected slot
 * index. The firstDrawnSlot field persists across those calls and holds the top of the visible
 * window, which Draw slides so the selection stays on screen. In save mode, slot -1 denotes an
 * extra empty row at the top for making a new save.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace SaveLoad
{
    class SaveLoadScreenDrawer
    {
        #region Member Variables

        // This is the textures that the screen needs to draw

        private Texture2D backgroundTexture;
        private Vector2 backgroundPosition;
        private Texture2D plankTexture;
        private Vector2 plankPosition;
        private Texture2D backTexture;
        private Vector2 backPosition;
        private Texture2D deleteTexture;
        private Vector2 deletePosition;
        private Vector2 deleteTextPosition;
        private Texture2D selectTexture;
        private Vector2 selectPosition;
        private Texture2D highlightTexture;
        private Texture2D arrowTexture;

        private Vector2 titleTextPosition;
        private Vector2 backTextPosition;
        Vector2 selectTextPosition;
        /// <summary>
        /// Index of the save description shown in the top row, kept between Draw calls so the
        /// window scrolls only when the selection leaves it; -1 means the new-save row is on top.
        /// </summary>
        int firstDrawnSlot;


        Texture2D scrollBarTexture;

        bool wide = true;
        /// <summary>
        /// Number of visible rows; it also sets the scroll bar thumb's share of the track.
        /// </summary>
        int numSlotsToDisplay = 6;

        SaveLoadScreen.SaveLoadScreenMode mode;
        string saveTypeName;

        Color buttonCalloutsColor = Color.Black;

        #endregion

        public SaveLoadScreenDrawer(SaveLoadScreen.SaveLoadScreenMode mode, string saveTypeName)
        {
            this.mode = mode;
            this.saveTypeName = saveTypeName;

            // if it's a save game, and a new save is available, it's a little bit messy to do the calculation,
            // so we set the first slot to -1, then drawing will automatically work as expected
            if (mode == SaveLoadScreen.SaveLoadScreenMode.Save && IsNewSaveAvailable)
                firstDrawnSlot = -1;
        }

        /// <summary>
        /// Returns true, so in save mode the constructor starts the window at -1 and Draw counts
        /// one extra slot for the scroll bar.
        /// </summary>
        bool IsNewSaveAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Must run before Draw: it loads the textures and derives positions from screen size,
        /// texture sizes and measured text in Fonts.HeaderFont and Fonts.ButtonNamesFont.
        /// </summary>
        public void LoadContent(GameStateManagement.ScreenManager screenManager)
        {
            ContentManager content = screenManager.Game.Content;

            scrollBarTexture = content.Load<Texture2D>("gradient");

            backgroundTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenu");
            plankTexture = content.Load<Texture2D>("Textures\\MainMenu\\MainMenuPlank03");
            backTexture = content.Load<Texture2D>("Textures\\Buttons\\BButton");
            selectTexture = content.Load<Texture2D>("Textures\\Buttons\\AButton");
            deleteTexture = content.Load<Texture2D>(@"Textures\button_back");
            highlightTexture = content.Load<Texture2D>("Textures\\GameScreens\\HighlightLarge");
            arrowTexture = content.Load<Texture2D>("Textures\\GameScreens\\SelectionArrow");

            deletePosition = new Vector2((CalypsoHelper.Functions.CenterX - 240), (CalypsoHelper.Functions.CenterY + 245));
            deleteTextPosition = new Vector2((CalypsoHelper.Functions.CenterX - 230), (CalypsoHelper.Functions.CenterY + 255));
            // Centers the background on the actual screen size; the plank, back and select buttons
            // are then placed at fixed offsets from its top-left corner.
            backgroundPosition = new Vector2((CalypsoHelper.GameConstants.Instance().ActualScreenWidth - backgroundTexture.Width) / 2,
                (CalypsoHelper.GameConstants.Instance().ActualScreenHeight - backgroundTexture.Height) / 2);
            plankPosition = backgroundPosition + new Vector2(backgroundTexture.Width / 2 - plankTexture.Width / 2, 60);
            backPosition = backgroundPosition + new Vector2(225, 610);
            selectPosition = backgroundPosition + new Vector2(1120, 610);

            // Centers the title inside the plank using the size of "Load"; Draw later recomputes
            // only X for the real title, so this Y is kept.
            titleTextPosition = new
                Vector2(plankPosition.X + (plankTexture.Width - Fonts.HeaderFont.MeasureString("Load").X) / 2,
                    plankPosition.Y + (plankTexture.Height - Fonts.HeaderFont.MeasureString("Load").Y) / 2);
            backTextPosition = new Vector2(backPosition.X + 55, backPosition.Y + 5);
            // Moves the delete caption right by the button texture's width so the text sits beside
            // the button.
            deleteTextPosition.X += deleteTexture.Width;
            // Right-aligns "Select" so it ends 5 pixels left of the select button.
            selectTextPosition = new Vector2(selectPosition.X - Fonts.ButtonNamesFont.MeasureString("Select").X - 5, selectPosition.Y + 5);

        }
        /// <summary>
        /// Top-left of the first row; each later row is offset down from it by the font's line
        /// spacing plus 40 pixels.
        /// </summary>
        Vector2 firstSlotPosition
        {
            get
            {
                if (wide)
                    return new Vector2(CalypsoHelper.Functions.CenterX - Functions.PercentOfWidth(.3) + 100,
                        CalypsoHelper.Functions.CenterY - 160);
                else
                    return new Vector2(CalypsoHelper.Functions.CenterX - 345, CalypsoHelper.Functions.CenterY - 160);
            }
        }

        /// <summary>
        /// Draws the screen.  Most of this works exactly as before
        /// </summary>
        public void Draw(int currentSlot, SpriteBatch spriteBatch)
        {
            // A single sprite batch covers the whole screen and is ended only at the bottom of
            // this method.
            spriteBatch.Begin();

            DrawFunctions.Draw(spriteBatch, this.backgroundTexture, this.backgroundPosition, Color.White);
            DrawFunctions.Draw(spriteBatch, this.plankTexture, this.plankPosition, Color.White);
            DrawFunctions.Draw(spriteBatch, this.backTexture, this.backPosition, Color.White);

            DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Back", this.backTextPosition, this.buttonCalloutsColor);

            string title = mode == SaveLoadScreen.SaveLoadScreenMode.Load ? "Load " : "Save ";
            title += this.saveTypeName;

            // Centers the full title ("Load " or "Save " plus the save type name) horizontally,
            // keeping the Y from LoadContent.
            titleTextPosition.X = Functions.CenterX - Fonts.HeaderFont.MeasureString(title).X / 2;
            DrawFunctions.DrawString(spriteBatch, Fonts.HeaderFont, title, titleTextPosition, Fonts.TitleColor);

            if (!SaveLoadManager.UsingTitleLocation)
            {
                SpriteFont font = Fonts.CaptionFont;

                string gamerTag = Functions.GetGamertag(CalypsoHelper.GameConstants.leadController) + "'s";
                string storageDevice = FileManager.DeviceTypeString;

                // Using each string's width as its origin right-aligns both captions at CenterX +
                // 540, with the storage device line one line spacing below the gamertag.
                Vector2 gamerTagAlign = new Vector2(font.MeasureString(gamerTag).X, 0);
                Vector2 storageDeviceAlign = new Vector2(font.MeasureString(storageDevice).X, 0);
                Vector2 gamerTagPosition = new Vector2(Functions.CenterX + 540, titleTextPosition.Y);
                Vector2 storageDevicePosition = new Vector2(gamerTagPosition.X, gamerTagPosition.Y + font.LineSpacing);

                DrawFunctions.DrawString(spriteBatch, font, gamerTag, gamerTagPosition,
                    Color.Black, 0, gamerTagAlign, 1, SpriteEffects.None, 0);
                DrawFunctions.DrawString(spriteBatch, font, storageDevice, storageDevicePosition,
                    Color.Black, 0, storageDeviceAlign, 1, SpriteEffects.None, 0);
            }


            // Draw the actual save games, if applicable
            if (SaveLoadManager.SaveGameDescriptions != null && SaveLoadManager.WaitForRefresh == false)
            {
                // Counts the new-save row drawn above the saved games (0 or 1), so the loop starts
                // at the first row index left for descriptions.
                int additionalDrawnSlot = 0;
                // An index one past the last description selects the new-save row, which the rest
                // of this method treats as slot -1; only the local copy changes.
                if (currentSlot == SaveLoadManager.SaveGameDescriptions.Count)
                    currentSlot = -1;

                // Slides the window so currentSlot stays visible. With 6 rows, a top of 0 and a
                // selection of 6 give a top of 1, showing rows 1-6. Selecting -1 resets the top to
                // -1, bringing the new-save row back.
                if (currentSlot >= firstDrawnSlot + numSlotsToDisplay)
                    firstDrawnSlot = currentSlot - numSlotsToDisplay + 1;
                else if (currentSlot < firstDrawnSlot)
                    firstDrawnSlot = currentSlot;

                Vector2 firstSlotPositionInternal;
                Color color;
                // The new-save row is drawn only while the window is scrolled fully up in save
                // mode.
                if (mode == SaveLoadScreen.SaveLoadScreenMode.Save && firstDrawnSlot == -1)
                {
                    // draw the new save game in the first slot
                    firstSlotPositionInternal = this.firstSlotPosition;
                    color = Color.Black;
                    if (-1 == currentSlot)
                    {
                        color = Fonts.HighlightColor;
                        DrawFunctions.Draw(spriteBatch, this.highlightTexture, firstSlotPositionInternal + new Vector2(-100, -23), Color.White);
                        DrawFunctions.Draw(spriteBatch, this.arrowTexture, firstSlotPositionInternal + new Vector2(-75, -15), Color.White);

                        DrawFunctions.Draw(spriteBatch, this.selectTexture, this.selectPosition, Color.White);

                        DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Select", this.selectTextPosition, this.buttonCalloutsColor);
                    }
                    // Empty-slot placeholders: one in the name column, then a second at CenterX -
                    // 70.
                    DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont, "-------empty------",
                        firstSlotPositionInternal, color);

                    firstSlotPositionInternal.X = CalypsoHelper.Functions.CenterX - 70;
                    DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont, "-----",
                        firstSlotPositionInternal, color);

                    additionalDrawnSlot++;
                }
                // The row count is capped by the window size and by how many descriptions remain
                // from firstDrawnSlot. Example: in save mode with 3 saves and a top of -1, iMax =
                // min(6, 4, 4) = 4, so i runs 1 to 3 and row i shows description i - 1.
                for (int i = additionalDrawnSlot, iMax = Math.Min(numSlotsToDisplay,
                    Math.Min(SaveLoadManager.SaveGameDescriptions.Count + additionalDrawnSlot,
                        SaveLoadManager.SaveGameDescriptions.Count - firstDrawnSlot));
                    i < iMax; i++)
                {
                    firstSlotPositionInternal = new Vector2(firstSlotPosition.X, firstSlotPosition.Y);
                    firstSlotPositionInternal.Y += i * (Fonts.GearInfoFont.LineSpacing + 40);

                    color = Color.Black;
                    // Row i holds description i + firstDrawnSlot, so this matches the selected
                    // slot. The delete and select callouts are drawn only when a saved game is
                    // selected.
                    if (i == currentSlot - firstDrawnSlot)
                    {
                        color = Fonts.HighlightColor;
                        if (wide)
                        {
                            // In the wide layout the highlight is stretched to 60% of the screen
                            // width, at the texture's own height.
                            Rectangle highlightRectangle = new Rectangle(
                                (int)(firstSlotPositionInternal.X - 100),
                                (int)(firstSlotPositionInternal.Y - 23),
                                CalypsoHelper.Functions.PercentOfWidth(.6),
                                highlightTexture.Height);
                            DrawFunctions.Draw(spriteBatch, this.highlightTexture, highlightRectangle, Color.White);
                        }
                        else
                        {
                            DrawFunctions.Draw(spriteBatch, this.highlightTexture, firstSlotPositionInternal + new Vector2(-100, -23), Color.White);
                        }
                        DrawFunctions.Draw(spriteBatch, this.arrowTexture, firstSlotPositionInternal + new Vector2(-75, -15), Color.White);
                        if (!SaveLoadManager.UsingTitleLocation)
                        {
                            DrawFunctions.Draw(spriteBatch, this.deleteTexture, this.deletePosition, Color.White);
                            DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Delete", this.deleteTextPosition, this.buttonCalloutsColor);
                        }
                        DrawFunctions.Draw(spriteBatch, this.selectTexture, this.selectPosition, Color.White);
                        DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont, "Select", this.selectTextPosition, this.buttonCalloutsColor);
                    }
                    // calculate this arbitrary position before drawing the name
                    int fieldSpacing = -CalypsoHelper.Functions.PercentOfHeight(.0075);
                    // The negative fieldSpacing lifts the chapter name above the row position used
                    // by the description and timestamp columns.
                    DrawFunctions.DrawString(spriteBatch, Fonts.ButtonNamesFont,
                        SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].ChapterName,
                        new Vector2(firstSlotPositionInternal.X, firstSlotPositionInternal.Y + fieldSpacing), color);

                    if (wide)
                        firstSlotPositionInternal.X = CalypsoHelper.Functions.CenterX + Functions.PercentOfWidth(.08);
                    else
                        firstSlotPositionInternal.X = CalypsoHelper.Functions.CenterX - Functions.PercentOfWidth(.04f);

                    // The description is optional; when it is null that column stays blank while
                    // the timestamp still draws.
                    if (SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].Description != null)
                        DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont, SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].Description,
                            firstSlotPositionInternal, color);

                    // The wide layout right-aligns the timestamp by subtracting its measured
                    // width, so its end sits at CenterX plus 26% of the width.
                    if (wide)
                        firstSlotPositionInternal.X = CalypsoHelper.Functions.CenterX + Functions.PercentOfWidth(.26) -
                            Fonts.GearInfoFont.MeasureString(SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].Timestamp.ToString()).X;
                    else
                        firstSlotPositionInternal.X = CalypsoHelper.Functions.CenterX + Functions.PercentOfWidth(.04f);
                    DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont, SaveLoadManager.SaveGameDescriptions[i + firstDrawnSlot].Timestamp.ToString(),
                        firstSlotPositionInternal, color);
                }

                // In save mode the scroll bar also counts the new-save row, so both the top index
                // and the slot total are shifted up by one.
                int drawnSlots = firstDrawnSlot;
                int slots = SaveLoadManager.SaveGameDescriptions.Count;
                if (mode == SaveLoadScreen.SaveLoadScreenMode.Save && IsNewSaveAvailable)
                {
                    drawnSlots++;
                    slots++;
                }

                if (numSlotsToDisplay < slots)
                {
                    //  scroll bar stuff
                    int scrollBarX = CalypsoHelper.Functions.CenterX + 540;
                    int scrollBarY = CalypsoHelper.Functions.CenterY - 200;
                    int scrollBarLength = 400;
                    DrawFunctions.Draw(spriteBatch, this.scrollBarTexture,
                        new Rectangle(scrollBarX, scrollBarY, 20, scrollBarLength), Color.White);
                    // Example: with 10 slots and a top of 4, the thumb starts 160 pixels down the
                    // 400-pixel track and is 240 high. It is then inset by 4 pixels per side to 12
                    // by 232.
                    float scrollBarPosition = (float)drawnSlots / (float)slots * scrollBarLength + scrollBarY;
                    float scrollBarHeight = (float)numSlotsToDisplay / (float)slots * scrollBarLength;

                    int scrollBarLengthOfBorder = 4;
                    DrawFunctions.Draw(spriteBatch, this.scrollBarTexture,
                        new Rectangle(scrollBarX + scrollBarLengthOfBorder, (int)scrollBarPosition + scrollBarLengthOfBorder, 20 - 2 * scrollBarLengthOfBorder,
                            (int)scrollBarHeight - 2 * scrollBarLengthOfBorder), Color.Gray);
                }
            }

            // Or if we don't have a device, draw that
            if (SaveLoadManager.SaveGameDescriptions == null)
            {
                // With null descriptions the list section above is skipped, and this message takes
                // the first row's position.
                DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont, "No Storage Device Available", firstSlotPosition, Color.Black);
            }
            else if (mode == SaveLoadScreen.SaveLoadScreenMode.Load && SaveLoadManager.SaveGameDescriptions.Count <= 0)
            {
                // An empty list gets a message only in load mode; save mode still shows its
                // new-save row.
                DrawFunctions.DrawString(spriteBatch, Fonts.GearInfoFont, "No Save Games Available", firstSlotPosition, Color.Black);
            }
            spriteBatch.End();

        }
    }
}
