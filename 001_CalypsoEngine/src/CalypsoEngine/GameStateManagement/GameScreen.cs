/*
 * Defines the base for screens held by ScreenManager: virtual LoadContent, Update or UpdateHalf,
 * HandleInput and Draw hooks, plus a ScreenState machine driven by two fade values.
 * transitionPosition fades between 0 and 1. dimmerPosition is a second fade that stops at 0.67
 * when moving up. Both are advanced each frame by elapsed time divided by TransitionOnTime or
 * TransitionOffTime, and both are exposed as byte alphas for drawing. Exiting is two-phase:
 * ExitScreen flags isExiting when an off-transition exists, and later updates push the transition
 * to 1 and then ask ScreenManager to remove the screen.
 */
using System;
using Microsoft.Xna.Framework;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// TransitionOn and TransitionOff mean a fade is still running. Active and Hidden are the
    /// resting states reached when a fade completes, uncovered or covered respectively.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
    

    public abstract class GameScreen
    {
        private bool isPopup;
        #region Properties

        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value;  }
        }

        protected TimeSpan transitionOnTime = TimeSpan.Zero;

        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        protected TimeSpan transitionOffTime = TimeSpan.Zero;

        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        /// <summary>
        /// Starts at 1, the value the exit path fades toward, so a new screen begins fully off and
        /// fades on from its first update.
        /// </summary>
        float transitionPosition = 1;

        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }



        /// <summary>
        /// Inverts the position into opacity: 0 gives 255, 1 gives 0, and 0.5 gives 255 - 127.5 =
        /// 127.5, truncated to 127.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        /// <summary>
        /// Starts at 1, above the 0.67 cap, so the first covered UpdateDimmer call clamps it
        /// straight to 0.67.
        /// </summary>
        float dimmerPosition = 1;

        public float DimmerPosition
        {
            get { return dimmerPosition; }
            protected set { dimmerPosition = value; }
        }



        public byte DimmerAlpha
        {
            get { return (byte)(255 - DimmerPosition * 255); }
        }



        protected ScreenState screenState = ScreenState.TransitionOn;

        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        bool isExiting = false;

        /// <summary>
        /// Decides whether the finished exit fade calls RemoveScreen or RemoveScreenAndChildren;
        /// only ExitScreenAndChildren sets it.
        /// </summary>
        bool exitWithChildren = false;

        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value;}
        }

        protected bool otherScreenHasFocus;

        public bool IsActive
        {
            // True only when no other screen holds focus and the state is TransitionOn or Active,
            // so a screen that is fading off or hidden is never active.
            get { return !otherScreenHasFocus && (screenState == ScreenState.TransitionOn || screenState == ScreenState.Active); }
        }

        ScreenManager screenManager;

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }

        PlayerIndex? controllingPlayer;

        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }

        #endregion


        #region Initialization
        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// An alternative to Update that also drives the dimmer, and it never sets Hidden. When
        /// uncovered, the dimmer must reach 0 before the transition advances at all, and Active is
        /// set only once both fades have finished.
        /// </summary>
        public virtual void UpdateHalf(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Stored for IsActive, which reads it until the next update overwrites it.
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                screenState = ScreenState.TransitionOff;

                // UpdateTransition returns false once the position reaches 1, so removal happens
                // on the first frame the fade-out is complete.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    if (exitWithChildren)
                        ScreenManager.RemoveScreenAndChildren(this);
                    else
                        ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // When covered, both calls run every frame, and each one that reports an ongoing
                // fade overwrites the state, with the second call winning. If neither reports a
                // fade, the state stays as it was.
                if (UpdateDimmer(gameTime, transitionOffTime, 1))
                    this.screenState = ScreenState.TransitionOff;
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                    this.screenState = ScreenState.TransitionOn;
            }
            else
            {
                if (UpdateDimmer(gameTime, transitionOnTime, -1))
                    this.screenState = ScreenState.TransitionOn;
                else if (UpdateTransition(gameTime, transitionOnTime, -1))
                    this.screenState = ScreenState.TransitionOn;
                else
                    this.screenState = ScreenState.Active;
            }
        }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                screenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    if (exitWithChildren)
                        ScreenManager.RemoveScreenAndChildren(this);
                    else
                        ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // When covered, the screen fades toward off and then rests in Hidden instead of
                // being removed, so it can fade back on once uncovered.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    screenState = ScreenState.Active;
                }
            }
        }

        protected bool UpdateDimmer(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            // A zero duration makes the step 1, which is enough to cross either end in a single
            // call.
            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // With TransitionOffTime at 0.5 s and a 16 ms frame, the step is 16 / 500 = 0.032, so
            // rising from 0 to the 0.67 cap takes about 21 frames.
            dimmerPosition += transitionDelta * direction;

            if (((direction < 0) && (dimmerPosition <= 0)) ||
                ((direction > 0) && (dimmerPosition >= .67)))
            {
                // Pulls any overshoot back into 0..0.67; returning false tells the caller the
                // dimmer has stopped.
                dimmerPosition = MathHelper.Clamp(dimmerPosition, 0, .67f);

                return false;
            }
            else
            {
                // Otherwise we are still fading.
                return true;
            }
        }

        protected bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time == TimeSpan.Zero)
                transitionDelta = 1;
            else
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            // For a 0.5 s fade at 16 ms per frame the step is 0.032, so a full 1-to-0 fade takes
            // about 32 frames. The last step can overshoot past 0 or 1 before the clamp below.
            transitionPosition += transitionDelta * direction;

            if (((direction < 0) && (transitionPosition <= 0)) ||
                ((direction > 0) && (transitionPosition >= 1)))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                // When the Transition ends, we return a false to mark that fact.
                return false;
            }
            else
            {
                // Otherwise we are still fading.
                return true;
            }
        }

        public virtual void HandleInput(InputState input)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
            // The base implementation draws CalypsoHelper.Text with the manager's SpriteBatch, and
            // overrides get this only by calling base.Draw, as MenuScreen does.
            CalypsoHelper.Text.Draw(ScreenManager.SpriteBatch, gameTime);
        }

        #endregion

        #region Public Methods

        public virtual void ExitScreen()
        {
            // With no off-transition there is nothing to fade, so the screen is removed
            // immediately. Otherwise Update or UpdateHalf removes it after the fade, and until
            // then it keeps updating and drawing.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that we are intentionally exiting the screen.
                isExiting = true;
                //Note that I'm not removing the screen yet, which will be done by Update
            }
        }

        public void ExitScreenAndChildren()
        {

            // Uses the same two-phase exit as ExitScreen, but removal goes through
            // RemoveScreenAndChildren, either immediately or, via exitWithChildren, after the
            // fade.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreenAndChildren(this);
            }
            else
            {
                // Otherwise flag thatIm intentionally exiting the screen
                exitWithChildren = true;
                isExiting = true;
                //Note that I'm not removing the screen yet, which will be done by Update
            }
        }

        public void ExitScreenAndParent()
        {
            //Remove the screen immediately - no fade
            ScreenManager.RemoveScreenAndParent(this);
        }

        /// <summary>
        /// The count is passed unchanged to ScreenManager.RemoveScreens together with this screen,
        /// so how it is interpreted is decided there.
        /// </summary>
        public void ExitScreenAndParents(int numTotalScreensToRemove)
        {
            //Remove the screen immediately - no fade
            ScreenManager.RemoveScreens(this, numTotalScreensToRemove);
        }



        #endregion
    }
}
