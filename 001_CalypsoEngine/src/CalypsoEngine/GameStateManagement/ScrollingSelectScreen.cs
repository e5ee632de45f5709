/*
 * Provides an abstract left-right selector whose subclasses supply the items and draw them. Input
 * moves selectedCharacter one step and sets a Left or Right transition. Update stamps the start
 * time on the next frame and returns to Idle after 250 ms, and Draw turns the elapsed fraction
 * into a sliding offset passed to DrawSelectedCharacter. While a transition runs, input is
 * ignored, so the index changes at most once per slide. An optional hide delay keeps the whole
 * screen blank for a set number of seconds after its first draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// This is an example of a fancy menu that can scroll left and right
    /// to select a specific member to use.
    /// </summary>
    public abstract class ScrollingSelectScreen : GameScreen
    {
        #region Constructor
        public ScrollingSelectScreen(string instruction)
            : this(instruction, 0)
        {
            
        }


        /// <summary>
        /// A hideTime of 0 disables hiding; any other value blanks the screen for that many
        /// seconds.
        /// </summary>
        public ScrollingSelectScreen(string instruction, double hideTime)
        {
            this.instruction = instruction;
            hideLength = hideTime;
            if(hideTime != 0)
            {
                hide = true;
            }
            
        }
        #endregion
        
        #region Fields
        /// <summary>
        /// Starts at index 1, so the second item is selected first; HandleInput only steps it
        /// within 0 to menuItemList.Count - 1.
        /// </summary>
        protected int selectedCharacter = 1;

        protected int drummerSpacing = Functions.PercentOfWidth(.45);
        protected string instruction = "Choose your drummer";
        
        /// <summary>
        /// When true, the pause/start input also triggers OnSelect.
        /// </summary>
        protected bool startIsSelect = true;

        protected List<object> menuItemList = new List<object>();
        #endregion

        #region State Management
        private bool hide;
        private double hideLength;
        private TimeSpan hideStart;
        #endregion

        #region Transition
        /// <summary>
        /// Idle is 0, so a new screen starts with no transition running.
        /// </summary>
        protected enum TransitionState
        {
            Idle = 0,
            Left,
            Right
        }
        protected TransitionState transitionState;
        private TimeSpan transitionDuration = new TimeSpan(0, 0, 0, 0, 250);
        /// <summary>
        /// TimeSpan.Zero marks that no transition has been timed yet; Update replaces it with the
        /// game time on the first frame after a move.
        /// </summary>
        private TimeSpan transitionStartTime = TimeSpan.Zero;
        #endregion

        #region Handle Input
        protected abstract void OnSelect();
        #endregion
        
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {

            if(transitionState == TransitionState.Idle)
            {
                // Move to the previous menu entry?
                PlayerIndex playerIndex;
                if (input.IsMenuUp(ControllingPlayer) ||
                    input.IsNewButtonPressLeft(ControllingPlayer, out playerIndex))
                {
                    if (selectedCharacter > 0)
                    {
                        selectedCharacter -= 1;
                        transitionState = TransitionState.Left;
                    }
                }
                else if (input.IsMenuDown(ControllingPlayer) ||
                         input.IsNewButtonPressRight(ControllingPlayer, out playerIndex))
                {
                    if (selectedCharacter < menuItemList.Count - 1)
                    {
                        selectedCharacter += 1;
                        transitionState = TransitionState.Right;
                    }
                }

                
                // Checked in the same pass as the move, so a move and a select in one frame both
                // take effect, with OnSelect seeing the new index.
                if ((input.IsMenuSelect(ControllingPlayer, out playerIndex)) ||
                    (startIsSelect && input.IsPauseGame(ControllingPlayer)))
                {
                    OnSelect();
                }
            }
        }

        /// <summary>
        /// Returns 0 until Update has stamped a start time, and the result is not clamped. Example:
        /// 100 ms into the 250 ms slide gives 0.4.
        /// </summary>
        private double PercentOfTransition(GameTime gameTime)
        {
            if(transitionStartTime != TimeSpan.Zero)
            {
                return(gameTime.TotalGameTime - transitionStartTime).TotalSeconds/transitionDuration.TotalSeconds;
            }
            else
            {
                return 0;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            if(transitionState != TransitionState.Idle)
            {
                if(transitionStartTime == TimeSpan.Zero)
                {
                    transitionStartTime = gameTime.TotalGameTime;
                }
                else    // Check if done
                {
                    // Ends the slide once the full 250 ms has passed, reopening input for the next
                    // move.
                    if(PercentOfTransition(gameTime) >= 1.0)
                    {
                        transitionState = TransitionState.Idle;
                        transitionStartTime = TimeSpan.Zero;
                    }
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #region Draw
        
        protected abstract void DrawSelectedCharacter(SpriteBatch spriteBatch, int transitionOffset);
        protected abstract void DrawNonSelectedCharacters(SpriteBatch spriteBatch, Color darkened);

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public sealed override void Draw(GameTime gameTime)
        {
            if(hide)
            {
                // The delay is measured from the first draw, not from construction.
                if(hideStart == TimeSpan.Zero)
                {
                    hideStart = gameTime.TotalGameTime;
                }
                double timePassed = gameTime.TotalGameTime.TotalSeconds - hideStart.TotalSeconds;
                // On the frame the delay runs out nothing is drawn either; normal drawing begins
                // on the next call.
                if(timePassed >= hideLength)
                {
                    hide = false;
                    return;
                }
                // Don't draw a thng
                return;
            }
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();

            Vector2 position = new Vector2(Functions.CenterX - Functions.PercentOfWidth(.28),
               Functions.PercentOfHeight(.12));

            
            DrawFunctions.DrawString(spriteBatch, ScreenManager.Font, instruction, position, Color.White);

            Color darkened = new Color(96, 96, 96, 255);
            int transitionOffset = 0;
            if (transitionState != TransitionState.Idle)
            {
                // The offset shrinks from the full spacing to 0 as the slide runs: at 0.4 progress
                // it is 0.6 × drummerSpacing, and it is negated for a move to the Right.
                transitionOffset = (int)((1.0 - PercentOfTransition(gameTime))*(double)drummerSpacing);
                if(transitionState == TransitionState.Right)
                {
                    transitionOffset = -transitionOffset;
                }
            }

            // Subclasses draw the selected item first, then the others with the darkened grey
            // tint.
            DrawSelectedCharacter(spriteBatch, transitionOffset);
            DrawNonSelectedCharacters(spriteBatch, darkened);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion
    }
}
