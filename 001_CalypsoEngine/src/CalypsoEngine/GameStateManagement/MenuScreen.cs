using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Properties
        // Number of menu entries shown after the first visible one.
        private const int numVisible = 15;
        
        /// <summary>
        /// Zero means the menu uses the default top position computed in Draw.
        /// </summary>
        protected int StartY;

        public bool IsDraw
        {
            set { isDraw = value; }
        }

        /// <summary>
        /// Entries in this menu.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        bool isDraw = true;

        /// <summary>
        /// Gets the index of the selected menu entry.
        /// </summary>
        /// <value>The index of the selected entry.</value>
        protected int SelectedEntry
        {
            get { return selectedEntry; }
        }
        protected int selectedEntry = 0;
        int firstVisible = 0;
        /// <summary>
        /// lastVisible is an inclusive index, so the window shows numVisible + 1 entries (indexes 0
        /// to 15, which is 16).
        /// </summary>
        int lastVisible = numVisible;

        /// <summary>
        /// Gets the title of the menu.
        /// </summary>
        /// <value>The title.</value>
        protected string menuTitle;
        #endregion


        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Adds a menu entry to the screen.
        /// </summary>
        protected void AddMenuEntry(string text, EventHandler<PlayerIndexEventArgs> action)
        {
            AddMenuEntry(text, action, false);
        }



        protected void AddMenuEntry(string text, EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
            AddMenuEntry(text, null, action, spacer);
        }

        protected void AddMenuEntry(string text, string secondaryText, EventHandler<PlayerIndexEventArgs> action)
        {
            AddMenuEntry(text, secondaryText, action, false);
        }

        protected void AddMenuEntry(string text, string secondaryText, EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
            // Entries added without an explicit offset take the shared offset from GameConstants.
            AddMenuEntry(text, secondaryText, CalypsoHelper.GameConstants.Instance().MenuSecondaryTextOffset, action, spacer);
        }

        protected void AddMenuEntry(string text, string secondaryText, float secondaryTextOffset, EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
            MenuEntry menuEntry = new MenuEntry(text);
            menuEntry.SecondaryText = secondaryText;
            menuEntry.SecondaryTextOffset = secondaryTextOffset;
            menuEntry.Selected += action;
            menuEntry.Spacer = spacer;
            MenuEntries.Add(menuEntry);
        }

        protected void InsertMenuEntry(string text, EventHandler<PlayerIndexEventArgs> action, int position)
        {
            InsertMenuEntry(text, null, 0.0f, action, position, false);
        }

        protected void InsertMenuEntry(string text, EventHandler<PlayerIndexEventArgs> action, int position, bool spacer)
        {
            InsertMenuEntry(text, null, 0.0f, action, position, spacer);
        }

        protected void InsertMenuEntry(string text, string secondaryText, float secondaryTextOffset, EventHandler<PlayerIndexEventArgs> action, int position)
        {
            InsertMenuEntry(text, secondaryText, secondaryTextOffset, action, position, false);
        }

        protected void InsertMenuEntry(string text, string secondaryText, float secondaryTextOffset, EventHandler<PlayerIndexEventArgs> action, int position, bool spacer)
        {
            MenuEntry menuEntry = new MenuEntry(text);
            menuEntry.SecondaryText = secondaryText;
            // A zero offset leaves SecondaryTextOffset as MenuEntry sets it, unlike AddMenuEntry,
            // which always assigns one.
            if (secondaryTextOffset != 0.0f)
                menuEntry.SecondaryTextOffset = secondaryTextOffset;
            menuEntry.Selected += action;
            menuEntry.Spacer = spacer;
            // position must lie between 0 and the current entry count.
            MenuEntries.Insert(position, menuEntry);
        }

        protected void AddBackOption()
        {
            AddBackOption(false);
        }

        protected void AddBackOption(bool spacer)
        {
            MenuEntry menuEntry = new MenuEntry("Back");
            menuEntry.Selected += OnCancel;
            menuEntry.Spacer = spacer;
            MenuEntries.Add(menuEntry);
        }

        protected void ThankYouForPurchase()
        {
            string message = "Thank you for purchasing " + CalypsoHelper.GameConstants.Instance().GameTitleName + ".  " +
                "\nWe hope you enjoy it!";

            NotificationBoxScreen noticeScreen = new NotificationBoxScreen(message);
            ScreenManager.AddScreen(noticeScreen, ControllingPlayer);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Moving up from the first entry wraps to the last, and moving down from the last
                // wraps to the first.
                selectedEntry--;

                if (selectedEntry < 0)
                {
                    selectedEntry = menuEntries.Count - 1;
                }
                OnNavigate();
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
                OnNavigate();
            }

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            PlayerIndex playerIndex;

            // Select is tested before cancel, so an update that reports both only selects.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
            base.HandleInput(input);
        }

        protected virtual void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            // Shown when an entry that is not active is chosen.
            string message = menuEntries[selectedEntry].UnavailableText;

            NotificationBoxScreen noticeScreen = new NotificationBoxScreen(message);
            ScreenManager.AddScreen(noticeScreen, ControllingPlayer);
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            if (menuEntries[selectedEntry].IsActive)
                menuEntries[selectedEntry].OnSelectEntry(playerIndex);
            else
                OnInactiveMenuEntrySelected(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        protected virtual void RefreshEntries()
        {
        }

        protected virtual void OnNavigate()
        {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Runs on every update, even while the menu is covered, so entry states stay current.
            RefreshEntries(); // This will refresh the menu items if anything needs changing,
            // for instance the unlocking status of the levels.

            if (!otherScreenHasFocus && !isDraw)
            {
                isDraw = true;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only the selected entry is highlighted, and none is while another screen has
                // focus.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            int positionX = CalypsoHelper.Functions.CenterX - CalypsoHelper.Functions.PercentOfActualWidth(.4);
            int venturaVagrantOffset = CalypsoHelper.Functions.CenterY - CalypsoHelper.Functions.PercentOfActualHeight(.39);
            int positionY;

            if (StartY == 0)
                positionY = venturaVagrantOffset + 70;
            else
                positionY = StartY;

            Vector2 position = new Vector2(positionX, positionY);

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Calculate the last menu item that we would be able to see.
            if (selectedEntry < firstVisible)
            {
                // Scroll up
                firstVisible = selectedEntry;
                lastVisible = firstVisible + numVisible;
            }
            else if (selectedEntry > lastVisible)
            {
                // Scroll down
                lastVisible = selectedEntry;
                firstVisible = lastVisible - numVisible;
            }

            
            // Draw each menu entry in turn.
            //We don't use SpriteBatch.Begin() in the screen manager because we also indent
            //both menu titles and menu items, and this avoids trying to calculate the text indenting twice.
            spriteBatch.Begin();

            // "(MORE)" is drawn 1.4 entry heights above the first row when entries are hidden
            // above it.
            if (firstVisible > 0)
                CalypsoHelper.DrawFunctions.DrawString(CalypsoEngine.GameStateManagement.ScreenManager.SpriteBatch, CalypsoEngine.GameStateManagement.ScreenManager.Font, "(MORE)", new Vector2(position.X, position.Y - 1.4f * MenuEntry.GetHeight()));
            
            // Min stops the loop at the last entry when fewer entries exist than the window holds.
            for (int i = firstVisible; i < System.Math.Min(lastVisible + 1, menuEntries.Count); i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                // A spacer adds one blank row before its entry, so it takes two heights but counts
                // as one entry in the window.
                if (menuEntry.Spacer)
                    position.Y += MenuEntry.GetHeight();
                menuEntry.Draw(this, position, isSelected, gameTime);


                // Move down for next menu item.
                position.Y += MenuEntry.GetHeight();
            }

            // And the MORE tag at the end of the menu item if there are more
            if (lastVisible < (menuEntries.Count - 1))
                CalypsoHelper.DrawFunctions.DrawString(CalypsoEngine.GameStateManagement.ScreenManager.SpriteBatch, CalypsoEngine.GameStateManagement.ScreenManager.Font, "(MORE)", position);

            // Draw the menu title.
            Vector2 titlePosition = new Vector2(positionX + 326, venturaVagrantOffset);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;

            // Moves the title right when its scaled left edge would start left of the menu's x
            // position.
            if ((titlePosition.X - titleOrigin.X * 1.25) < positionX)
                titlePosition.X += (titleOrigin.X - positionX);
            
            // The title fades with the screen's transition.
            Color titleColor = new Color(192, 192, 192, (int)TransitionAlpha);
            
            // The title slides up by as much as 100 px as the transition moves toward off.
            titlePosition.Y -= transitionOffset * 100;

            CalypsoHelper.DrawFunctions.DrawString(spriteBatch, font, menuTitle, titlePosition, titleColor, 0, titleOrigin, 1.25f, SpriteEffects.None, 0);
            

            spriteBatch.End();

            // base.Draw is called after End, so shared text is drawn outside this menu's batch.
            base.Draw(gameTime);
        }

        #endregion
    }
}
