#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using CalypsoHelper;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// List order is both the up/down navigation order and the top-to-bottom draw order.
        /// selectedEntry indexes into this list.
        /// </summary>
        List<MenuEntry> menuEntries = new List<MenuEntry>();

        /// <summary>
        /// Up/down moves in HandleInput keep this within 0..Count-1. OnSelectEntry indexes the list
        /// with it, so the list must hold at least one entry before a select press arrives.
        /// </summary>
        protected int selectedEntry = 0;
        protected string menuTitle;
        private bool isDraw = true;
        #endregion

        #region Properties

        /// <summary>
        /// Write-only. Update sets it back to true on any frame where no other screen has focus, so
        /// a false value lasts only while another screen has focus.
        /// </summary>
        public bool IsDraw
        {
            set { isDraw = value; }
        }


        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        /// <summary>
        /// Gets the index of the currently selected menu entry.
        /// </summary>
        protected int SelectedEntry
        {
            get
            {
                return selectedEntry;
            }
        }

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            // Both transitions last half a second. Draw turns the resulting TransitionPosition
            // into the slide of the entries and the title.
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);
        }


        /// <summary>
        /// Add a menu entry
        /// </summary>
        /// <param name="text"></param>
        /// <param name="action"></param>
        protected void AddMenuEntry(string text,
            EventHandler<PlayerIndexEventArgs> action)
        {
            AddMenuEntry(text, action, false);
        }

        /// <summary>
        /// Add a menu entry and give it a spacer in the list
        /// </summary>
        /// <param name="text"></param>
        /// <param name="action"></param>
        /// <param name="spacer"></param>
        protected void AddMenuEntry(string text,
            EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
            AddMenuEntry(text, null, action, spacer);
        }

        /// <summary>
        /// Add a menu entry and give it secondary text, and give it a spacer
        /// </summary>
        /// <param name="text"></param>
        /// <param name="secondaryText"></param>
        /// <param name="action"></param>
        /// <param name="spacer"></param>
        protected void AddMenuEntry(string text, string secondaryText,
            EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
            // Uses the same GameConstants default that MenuEntry gives its offset field, so
            // entries added with or without this overload line up.
            AddMenuEntry(text, secondaryText, GameConstants.Instance().MenuSecondaryTextOffset, action, spacer);
        }

        /// <summary>
        /// Add a menu entry and give it secondary text, and give it a spacer
        /// </summary>
        /// <param name="text"></param>
        /// <param name="secondaryText"></param>
        /// <param name="action"></param>
        /// <param name="spacer"></param>
        protected void AddMenuEntry(string text, string secondaryText,
            float secondaryTextOffset, EventHandler<PlayerIndexEventArgs> action, bool spacer)
        {
            MenuEntry menuEntry = new MenuEntry(text);
            menuEntry.SecondaryText = secondaryText;
            menuEntry.SecondaryTextOffset = secondaryTextOffset;
            // A null action is accepted. The Selected event then has no subscribers, and
            // MenuEntry.OnSelectEntry skips raising it.
            menuEntry.Selected += action;
            menuEntry.Spacer = spacer;
            MenuEntries.Add(menuEntry);
        }

        /// <summary>
        /// Insert a new menu entry
        /// </summary>
        /// <param name="text"></param>
        /// <param name="action"></param>
        /// <param name="position"></param>
        protected void InsertMenuEntry(string text,
            EventHandler<PlayerIndexEventArgs> action, int position)
        {
            // An offset of 0 means "not given": the check in the overload below leaves the entry's
            // default in place. Inserted entries never get a spacer.
            InsertMenuEntry(text, null, 0, action, position);
        }

        /// <summary>
        /// Insert a new menu entry and give it secondary text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="action"></param>
        /// <param name="position"></param>
        protected void InsertMenuEntry(string text, string secondaryText,
            float secondaryTextOffset, EventHandler<PlayerIndexEventArgs> action, int position)
        {
            MenuEntry menuEntry = new MenuEntry(text);
            menuEntry.SecondaryText = secondaryText;
            // Zero is treated as "keep the default", so an explicit zero offset cannot be set
            // through this method.
            if (secondaryTextOffset != 0)
                menuEntry.SecondaryTextOffset = secondaryTextOffset;
            menuEntry.Selected += action;
            // position must be in 0..Count, or List.Insert throws ArgumentOutOfRangeException.
            // Inserting at or before selectedEntry leaves the index unchanged but moves the
            // highlight to a different entry.
            MenuEntries.Insert(position, menuEntry);
        }

        /// <summary>
        /// Add a back menu entry.
        /// </summary>
        protected void AddBackOption()
        {
            AddBackOption(false);
        }

        protected void AddBackOption(bool spacer)
        {
            MenuEntry backMenuEntry = new MenuEntry("Back");
            // Back raises the same OnCancel as the cancel button, so an override of
            // OnCancel(PlayerIndex) changes both.
            backMenuEntry.Selected += OnCancel;
            backMenuEntry.Spacer = spacer;
            MenuEntries.Add(backMenuEntry);
        }

        /// <summary>
        /// Throw a thank-you message on the screen after purchasing
        /// </summary>
        protected void ThankYouForPurchase()
        {
            string message = "Thank you for purchasing " + GameConstants.Instance().GameTitleName + ".  \nWe hope you enjoy it!";
            NotificationBoxScreen notification = new NotificationBoxScreen(message);
            ScreenManager.AddScreen(notification, ControllingPlayer);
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
                // Up from the first entry wraps to the last. If both up and down are pressed in
                // one frame, the two moves cancel out: 2 goes to 1 and back to 2.
                selectedEntry--;
                if (selectedEntry < 0)
                {
                    // With an empty list this leaves -1.
                    selectedEntry = menuEntries.Count - 1;
                }
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                // Down from the last entry wraps to the first. With an empty list this stays at 0.
                if (selectedEntry >= menuEntries.Count)
                {
                    selectedEntry = 0;
                }
            }

            PlayerIndex playerIndex;

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Because of the else, select wins over cancel when both are pressed in the same
                // frame.
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }

            // Runs after the menu has reacted, even when cancel has just called ExitScreen.
            base.HandleInput(input);
        }


        /// <summary>
        /// Handler for when the selected entry is inactive.
        /// Gives the user a description of why it's inactive.
        /// </summary>
        /// <param name="playerIndex"></param>
        protected virtual void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            // The notification is added for ControllingPlayer, not for the player who pressed
            // select.
            string message = menuEntries[selectedEntry].UnavailableText;
            NotificationBoxScreen notification = new NotificationBoxScreen(message);
            ScreenManager.AddScreen(notification, ControllingPlayer);
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Inactive entries never raise Selected. They show their UnavailableText instead.
            if (menuEntries[selectedEntry].IsActive)
            {
                menuEntries[selectedEntry].OnSelectEntry(playerIndex);
            }
            else
                OnInactiveMenuEntrySelected(playerIndex);
        }


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Matches EventHandler<PlayerIndexEventArgs>, so it can subscribe to
            // MenuEntry.Selected, as AddBackOption does.
            OnCancel(e.PlayerIndex);
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Refresh each entry, used for changing availability.
        /// </summary>
        protected virtual void RefreshEntries()
        {
        }

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Runs before the entries update, so IsActive or text changes made by a derived class
            // take effect in the same frame.
            this.RefreshEntries();

            if (!otherScreenHasFocus && !this.isDraw)
                this.isDraw = true;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Entries fade toward selected only while this screen is active. Otherwise every
                // entry fades back out.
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

            // Top-left anchor sits 40% of the width left of centre and 39% of the height above
            // centre. Entries start 70 px below it.
            int x = Functions.CenterX - Functions.PercentOfActualWidth(.4);
            int y = Functions.CenterY - Functions.PercentOfActualHeight(.39);

            Vector2 position = new Vector2(x, y + 70);

            // Squaring eases the slide. For example, a TransitionPosition of 0.5 gives 0.25, which
            // is a 64 px offset when coming on and 128 px when going off.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Coming on, entries slide in from up to 256 px to the left. Going off, they move up
            // to 512 px to the right.
            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            // Draw each menu entry in turn.
            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                // handle spacing between entries
                if (menuEntry.Spacer)
                    position.Y += menuEntry.GetHeight(this);

                menuEntry.Draw(this, position, isSelected, gameTime);

                // Each row advances by GetHeight, so an entry type that overrides GetHeight
                // changes the spacing of every row below it.
                position.Y += menuEntry.GetHeight(this);
            }

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            Vector2 titlePosition = new Vector2(x + 326, y);
            // An origin of half the measured size centres the title on titlePosition.
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            if (titlePosition.X - titleOrigin.X * 1.25 < x)
                titlePosition.X += (titleOrigin.X - x);
            Color titleColor = new Color(192, 192, 192, TransitionAlpha);
            float titleScale = 1.25f;

            // The title rises by up to 100 px during both transitions.
            titlePosition.Y -= transitionOffset * 100;

            DrawFunctions.DrawString(spriteBatch, font, menuTitle, titlePosition, titleColor,
                0, titleOrigin, titleScale, SpriteEffects.None, 0);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
