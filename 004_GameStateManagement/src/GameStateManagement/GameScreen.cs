#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which
    /// can be combined with other layers to build up a complex menu system.
    /// For instance the main menu, the options menu, the "are you sure you
    /// want to quit" message box, and the main game itself are all implemented
    /// as screens.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

        /// <summary>
        /// Normally when one screen is brought up over the top of another,
        /// the first screen will transition off to make room for the new
        /// one. This property indicates whether the screen is only a small
        /// popup, in which case screens underneath it do not need to bother
        /// transitioning off.
        /// </summary>
        public bool IsPopup
        {
            // Popup screens leave the screens beneath them in place instead of making them
            // transition off.
            get { return isPopup; }
            protected set { isPopup = value; }
        }
        bool isPopup = false;

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition on when it is activated.
        /// </summary>
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        protected TimeSpan transitionOnTime = TimeSpan.Zero;

        /// <summary>
        /// Indicates how long the screen takes to
        /// transition off when it is deactivated.
        /// </summary>
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        protected TimeSpan transitionOffTime = TimeSpan.Zero;

        /// <summary>
        /// Gets the current position of the screen transition, ranging
        /// from zero (fully active, no transition) to one (transitioned
        /// fully off to nothing).
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }
        /// <summary>
        /// Starts at 1 (fully off), so a new screen fades in from nothing on its first updates.
        /// </summary>
        float transitionPosition = 1;


        /// <summary>
        /// Gets the current alpha of the screen transition, ranging
        /// from 255 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing).
        /// </summary>
        public byte TransitionAlpha
        {
            // Position is kept within 0..1 by the clamp in UpdateTransition, so the byte cast
            // stays in range. Example: position 0.5 gives 255 - 127.5 = 127.5, truncated to 127.
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        /// <summary>
        /// Gets the current position of the dimmer transition, ranging
        /// from zero (fully active, no dimmer) to one (fully dimmer).
        /// 
        /// Dimmer is often tied to TransitionPosition except when the
        /// transition goes through a long pause, which must be reflected here.
        /// </summary>
        public float DimmerPosition
        {
            get { return dimmerPosition; }
            protected set { dimmerPosition = value; }
        }
        /// <summary>
        /// Starts at 1, above the 0.67 cap used while covered, so the first uncovered update moves
        /// it down toward 0.
        /// </summary>
        float dimmerPosition = 1;

        /// <summary>
        /// Gets the current alpha of the dimmer, ranging
        /// from 255 (fully active, no transition) to 0 (transitioned
        /// fully off to nothing).
        /// </summary>
        public byte DimmerAlpha
        {
            // Once a covered screen's dimmer settles at 0.67, this gives 255 - 170.85 = 84.15,
            // truncated to 84.
            get { return (byte)(255 - DimmerPosition * 255); }
        }


        /// <summary>
        /// Gets the current screen transition state.
        /// </summary>
        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }
        protected ScreenState screenState = ScreenState.TransitionOn;


        /// <summary>
        /// There are two possible reasons why a screen might be transitioning
        /// off. It could be temporarily going away to make room for another
        /// screen that is on top of it, or it could be going away for good.
        /// This property indicates whether the screen is exiting for real:
        /// if set, the screen will automatically remove itself as soon as the
        /// transition finishes.
        /// </summary>
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }
        bool isExiting = false;
        bool exitWithChildren = false;

        /// <summary>
        /// Checks whether this screen is active and can respond to user input.
        /// </summary>
        public bool IsActive
        {
            // Also true while the screen is still transitioning on, so it accepts input during its
            // fade-in.
            get { return !otherScreenHasFocus && ((screenState == ScreenState.TransitionOn) || (screenState == ScreenState.Active)); }
        }

        /// <summary>
        /// Both fields are static, so the toggle and the progress through the key sequence are
        /// shared by every screen and survive screen changes.
        /// </summary>
        public static bool cheatMode = false;
        private static int cheatCodeCount = 0;

        protected bool otherScreenHasFocus;

        /// <summary>
        /// Gets the manager that this screen belongs to.
        /// </summary>
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }
        ScreenManager screenManager;


        /// <summary>
        /// Gets the index of the player who is currently controlling this screen,
        /// or null if it is accepting input from any player. This is used to lock
        /// the game to a specific player profile. The main menu responds to input
        /// from any connected gamepad, but whichever player makes a selection from
        /// this menu is given control over all subsequent screens, so other gamepads
        /// are inactive until the controlling player returns to the main menu.
        /// </summary>
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }
        PlayerIndex? controllingPlayer;


        #endregion

        #region Initialization


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public virtual void LoadContent() 
        { }


        /// <summary>
        /// Unload content for the screen.
        /// </summary>
        public virtual void UnloadContent() 
        { }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is only called when the screen is active,
        /// and not when some other screen has taken the focus.
        /// </summary>
        public virtual void UpdateHalf(GameTime gameTime, bool otherScreenHasFocus,
                                           bool coveredByOtherScreen)
        {
            // Stored so that IsActive reflects the focus passed in the latest update.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // If the screen is going away to die, it should transition off.
                ScreenState = ScreenState.TransitionOff;

                // UpdateTransition returns false once the position has reached 1.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    if (exitWithChildren)
                        ScreenManager.RemoveScreenAndChildren(this);
                    else
                        ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should dim.
                if (UpdateDimmer(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    ScreenState = ScreenState.TransitionOff;
                }
                // While covered, this variant never sets Hidden. The transition keeps moving
                // toward fully on, and only the dimmer darkens. Once both have finished,
                // ScreenState keeps the value it last held.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    ScreenState = ScreenState.TransitionOn;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateDimmer(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    ScreenState = ScreenState.TransitionOn;
                }
                else if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    ScreenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Reached only after the dimmer has cleared to 0 and the transition has
                    // finished. Because of the else-if, the transition does not advance while the
                    // dimmer is still fading.
                    ScreenState = ScreenState.Active;
                }
            }
        }
        
        /// <summary>
        /// Allows the screen to run logic, such as updating the transition position.
        /// Unlike HandleInput, this method is only called when the screen is active,
        /// and not when some other screen has taken the focus.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                           bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // If the screen is going away to die, it should transition off.
                ScreenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    if (exitWithChildren)
                        ScreenManager.RemoveScreenAndChildren(this);
                    else
                        ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    ScreenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    ScreenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    ScreenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    ScreenState = ScreenState.Active;
                }
            }
        }


        /// <summary>
        /// Helper for updating the dimmer logic.
        /// </summary>
        protected bool UpdateDimmer(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            // A zero duration makes one update cover the whole range, so the change is immediate.
            // Otherwise, a 16.7 ms frame with a 250 ms duration gives a step of about 0.067, which
            // takes about 15 frames.
            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);
            }

            // Update the transition position.
            dimmerPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if ((direction < 0 && dimmerPosition <= 0) ||
                (direction > 0 && dimmerPosition >= .67f))
            {
                // The dimmer stops at 0.67 rather than 1. Example: 0.6668 is still below the cap
                // and still busy, and the next step to 0.7336 is clamped back to 0.67.
                dimmerPosition = MathHelper.Clamp(dimmerPosition, 0, .67f);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }


        /// <summary>
        /// Helper for updating the screen transition position.
        /// </summary>
        protected bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);
            }

            // Update the transition position.
            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                // The clamp keeps TransitionAlpha within 0..255 when the last step overshoots.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            // Otherwise we are still busy transitioning.
            return true;
        }
        

        /// <summary>
        /// Check for the correct order of key presses for the Cheat Code.
        /// </summary>
        private void CheckCheatCodeKey(Keys key, InputState input)
        {
            // Only a new press counts, so holding the expected key does not advance the sequence.
            if (input.IsNewKeyPress(key))
            {
                cheatCodeCount++;
            }
            // Any other key newly pressed on player one's keyboard restarts the sequence. This
            // runs after the increment, so the reset wins when another key is pressed in the same
            // frame.
            Keys[] pressedKeys = input.CurrentKeyboardStates[(int)PlayerIndex.One].GetPressedKeys();
            foreach (Keys testKey in pressedKeys)
            {
                if (testKey != key && input.IsNewKeyPress(testKey))
                {
                    cheatCodeCount = 0;
                }
            }
        }


        /// <summary>
        /// Check for the Cheat Code.
        /// </summary>
        private bool CheckCheatCode(InputState input)
        {
            // Each frame looks only for the next expected key of the seven below. The count
            // advances by at most one per frame.
            if (cheatCodeCount == 0)
                CheckCheatCodeKey(Keys.C, input);
            else if (cheatCodeCount == 1)
                CheckCheatCodeKey(Keys.A, input);
            else if (cheatCodeCount == 2)
                CheckCheatCodeKey(Keys.L, input);
            else if (cheatCodeCount == 3)
                CheckCheatCodeKey(Keys.Y, input);
            else if (cheatCodeCount == 4)
                CheckCheatCodeKey(Keys.P, input);
            else if (cheatCodeCount == 5)
                CheckCheatCodeKey(Keys.S, input);
            else if (cheatCodeCount == 6)
            {
                CheckCheatCodeKey(Keys.O, input);

                // The count reaches 7 only here. It is reset so that the same sequence can be
                // entered again to toggle the mode back.
                if (cheatCodeCount == 7)
                {
                    cheatCodeCount = 0;
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Lets the screen handle user input. Unlike Update, this method
        /// is only called when the screen is active, and not when some other
        /// screen has taken the focus. For instance if the user selects
        /// Options from the main menu, both will call HandleInput, but only
        /// the Options screen will also receive an Update call.
        /// </summary>
        public virtual void HandleInput(InputState input)
        {
            // Only screens whose HandleInput reaches this base method can detect the sequence.
            if (CheckCheatCode(input))
            {
                cheatMode = !cheatMode;
                if (cheatMode)
                {
                    GameConstants.displayDebugText = true;
                    Text.AddDebugText("SignedInGamers: ", Functions.SignedInGamerList);
                    Text.AddDebugText("Last Sign out: ", Functions.LastSignOut);
                    Text.AddDebugText("Last Sign in: ", Functions.LastSignIn);
                    Text.DisplayMessage("Cheat Mode enabled");
                }
                else
                {
                    GameConstants.displayDebugText = false;
                    Text.DisplayMessage("Cheat Mode disabled");
                }
            }
        }



        /// <summary>
        /// This is called when the screen should draw itself.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            // The shared Text overlay, which shows messages and debug text, is drawn only by
            // screens that call this base method.
            Text.Draw(ScreenManager.SpriteBatch, gameTime);
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Tells the screen to go away. Unlike ScreenManager.RemoveScreen, which
        /// instantly kills the screen, this method respects the transition timings
        /// and will give the screen a chance to gradually transition off.
        /// </summary>
        public virtual void ExitScreen()
        {
            // With a zero off time the screen is removed at once. Otherwise Update removes it when
            // its transition reaches 1.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                isExiting = true;
            }
        }

        public void ExitScreenAndChildren()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreenAndChildren(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                exitWithChildren = true;
                isExiting = true;
            }
        }

        public void ExitScreenAndParent()
        {
            // Removal is immediate, without honouring TransitionOffTime.
            ScreenManager.RemoveScreenAndParent(this);
        }

        public void ExitScreenAndParents(int numTotalScreensToRemove)
        {
            ScreenManager.RemoveScreens(this, numTotalScreensToRemove);
        }


        #endregion
    }
}
