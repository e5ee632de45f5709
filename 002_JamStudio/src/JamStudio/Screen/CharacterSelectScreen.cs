#region Using Statements
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
#endregion


namespace JamStudio.Screen
{
    /// <summary>
    /// Presents the screen shown when the player chooses which character he/she would like to be
    /// </summary>
    class CharacterSelectScreen : ScrollingSelectScreen
    {
        /// <summary>
        /// Drummers
        /// </summary>
        private enum Drummers { Dave, Riley, Avatar }

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CharacterSelectScreen() : this(0)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hideTime">Amount of time (in ms) to wait before hiding the HUD</param>
        public CharacterSelectScreen(double hideTime)
            : base("Choose your drummer", hideTime)
        {
            // Hides the playback HUD while choosing; OnSelect turns it back on.
            Recording.PlaybackEditor.DrawHUD = false;
        }

        #endregion

        #region LoadContent

        /// <summary>
        /// Loads the content.
        /// </summary>
        public override void LoadContent()
        {
            // set up characters
            // character 1
            DrummerCharacter drummer1 = new DrummerCharacter2D("Dave", "Drummer1", 4, new Vector2(280,30), new Vector2(120,230), new Vector2(420,320));
            ((DrummerCharacter2D)drummer1).HeadInFront = false;

            // character 2
            DrummerCharacter drummer2 = new DrummerCharacter2D("Riley", "Drummer2", 4, new Vector2(300,20), new Vector2(120, 180), new Vector2(420,290));

            // character 3
            DrummerCharacter drummer3 = new DrummerCharacterAvatar("Drummer1", ScreenManager.Game.GraphicsDevice);

            // Insertion order must match the Drummers enum, since the avatar is looked up as
            // menuItemList[(int)Drummers.Avatar].
            menuItemList.Add(drummer1);
            menuItemList.Add(drummer2);
            menuItemList.Add(drummer3);

            drummer1.LoadContent(ScreenManager.Game.Content);
            drummer2.LoadContent(ScreenManager.Game.Content);

            // load sprite content for avatar drummer
            ((DrummerCharacterAvatar)drummer3).LoadSpriteContent(ScreenManager.Game.Content);

            // load avatar content on a separate thread
            Thread loadThread = new Thread(LoadContentAvatarThread);
            // Avatar loading runs in the background so the screen opens without waiting; the
            // avatar item is in the list before this thread starts.
            loadThread.Start();
        }

        /// <summary>
        /// Loads the content avatar thread.
        /// </summary>
        private void LoadContentAvatarThread()
        {
            ((DrummerCharacterAvatar)menuItemList[(int)Drummers.Avatar]).LoadAvatarContent(ScreenManager.Game.Content);
        }

        #endregion

        #region OnSelect

        /// <summary>
        /// What to do when you select the currently selected drummer
        /// </summary>
        protected override void OnSelect()
        {
            // Exit this screen
            ExitScreen();

            // Use the selected drum character
            DrawManager.drummer1 = (DrummerCharacter)menuItemList[selectedCharacter];
            // Positions are calculated for the chosen drummer before the HUD returns.
            DrawManager.drummer1.CalculatePositions();

            // Show the HUD
            Recording.PlaybackEditor.DrawHUD = true;
        }

        #endregion

        #region HandleInput

        /// <summary>
        /// Handles the input.
        /// </summary>
        /// <param name="input">The input.</param>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
            PlayerIndex index;
            if (transitionState == TransitionState.Idle)
            {
                // check for a press of the left shoulder button to switch between a random and the user's avatar
                if (input.IsNewButtonPress(Buttons.LeftShoulder, ControllingPlayer, out index))
                {
                    // LB switches between a random avatar and the player's own; IsRandomized tells
                    // which is showing.
                    if (!((DrummerCharacterAvatar)menuItemList[(int)Drummers.Avatar]).IsRandomized)
                    {
                        ((DrummerCharacterAvatar)menuItemList[(int)Drummers.Avatar]).LoadRandomAvatar();
                    }
                    else
                    {
                        ((DrummerCharacterAvatar)menuItemList[(int)Drummers.Avatar]).LoadUserAvatar();
                    }
                }
            }
        }

        #endregion

        #region Update
        /// <summary>
        /// Handles updating.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // The selected drummer is animated only while this screen is not covered.
            if (!coveredByOtherScreen)
            {
                ((DrummerCharacter)menuItemList[selectedCharacter]).Update(gameTime);
            }
        }
        #endregion

        #region Draw Methods

        /// <summary>
        /// Sets the position and draws the currently selected character
        /// </summary>
        /// <param name="spriteBatch">The sprite batch.</param>
        /// <param name="transitionOffset">The transition offset.</param>
        protected override void DrawSelectedCharacter(SpriteBatch spriteBatch, int transitionOffset)
        {
            float fontScale = 2f;

            // The avatar hint appears only when the avatar is selected, and says which avatar LB
            // will switch to.
            if (selectedCharacter == (int)Drummers.Avatar)
            {
                Vector2 randomMessagePosition = new Vector2(Functions.PercentOfActualWidth(.25), Functions.PercentOfHeight(0.85));
                string randomMessage;
                if (((DrummerCharacterAvatar)menuItemList[(int)Drummers.Avatar]).IsRandomized)
                {
                    randomMessage = "Press LB/foot pedal to use your Avatar.";
                }
                else
                {
                    randomMessage = "Press LB/foot pedal to use a random Avatar.";
                }
                DrawFunctions.DrawString(spriteBatch,ScreenManager.Font,randomMessage,randomMessagePosition,Color.White);
            }

            DrummerCharacter selectedDrummer = (DrummerCharacter)menuItemList[selectedCharacter];
            // The selected drummer slides with the screen transition from its default X.
            selectedDrummer.PositionX = DrummerCharacter.DefaultX - transitionOffset;

            // draw the name of the character
            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, selectedDrummer.Name,
                new Vector2(selectedDrummer.Position.X + Functions.PercentOfWidth(0.05), selectedDrummer.Position.Y + Functions.PercentOfHeight(0.1)),
                Color.White, 0, Vector2.Zero, fontScale, SpriteEffects.None, 0);

            selectedDrummer.Color = Color.White;
            selectedDrummer.Draw(spriteBatch);
        }

        /// <summary>
        /// Sets the position and draws all of the unselected characters
        /// </summary>
        /// <param name="spriteBatch">The sprite batch.</param>
        /// <param name="darkened">The darkened.</param>
        protected override void DrawNonSelectedCharacters(SpriteBatch spriteBatch, Color darkened)
        {
            for (int drummerNum = 0; drummerNum < menuItemList.Count; drummerNum++)
            {
                if (drummerNum != selectedCharacter)
                {
                    // Others are placed relative to the selected one, e.g. index 2 with 0 selected
                    // sits two spacings to the right.
                    int offset = drummerNum - selectedCharacter;
                    DrummerCharacter drummer = (DrummerCharacter)menuItemList[drummerNum];
                    drummer.PositionX = (int)((DrummerCharacter)menuItemList[selectedCharacter]).Position.X + offset * drummerSpacing;
                    drummer.Color = darkened;
                    drummer.Draw(spriteBatch);
                }
            }
        }
        #endregion
    }
}
