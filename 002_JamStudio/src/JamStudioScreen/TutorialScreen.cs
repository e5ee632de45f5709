#region File Description
//-----------------------------------------------------------------------------
// TutorialScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using JamStudio;
#endregion

namespace JamStudioScreen
{
    /// <summary>
    /// A slideshow of the tutorial slides in which drum buttons play sounds, so the player can
    /// practise while reading.
    /// </summary>
    class TutorialScreen : GameStateManagement.SlideshowScreen
    {
        /// <summary>
        /// The starting slide is not range-checked, so callers must pass an index within the
        /// tutorial list.
        /// </summary>
        public TutorialScreen(int startingScreen)
            : base(GameConstants.Instance().TutorialScreensList)
        {
            // This is set after the base constructor has loaded the list, so it overrides the
            // slideshow's own starting slide.
            currentScreen = startingScreen;
        }

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing slides.
        /// </summary>
        public override void HandleInput(GameStateManagement.InputState input)
        {
            // The button sounds match the gamepad drum layout used in the drum setup menu, where Y
            // is yellow, B is red and the left bumper is the kick. These checks take presses from
            // any player.
            if (input.IsNewButtonPress(Buttons.Y))
            {
                Audio.PlayCue("Hi Hat Closed Dry");
            }
            if (input.IsNewButtonPress(Buttons.B))
            {
                Audio.PlayCue("Snare Drum Dry");
            }
            if (input.IsNewButtonPress(Buttons.LeftShoulder))
            {
                Audio.PlayCue("Kick Drum Dry");
            }
            
            // Paging back stops at the first slide instead of wrapping around.
            if (input.IsNewButtonPress(Buttons.DPadLeft))
            {
                if (currentScreen > 0)
                    currentScreen--;
            }

            PlayerIndex playerIndex;

            // Paging forward accepts only the controlling player, and it exits on the last slide.
            // For example, with 5 slides, a press on slide index 4 closes the tutorial.
            if (input.IsNewButtonPress(Buttons.DPadRight, ControllingPlayer, out playerIndex))
            {
                // If there are no more screens, Tutorial exit.
                if (currentScreen >= screenTexturesList.Count -1)
                    ExitScreen();
                else
                    currentScreen ++;
            }

            // "Start" button
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex))
            {
                // If "Start" button press.  Tutorial exit.
                ExitScreen();
                return;
            }
        }
        #endregion
    }
}
