/*
 * Shows the tutorial slides from a given index and lets the player tap drum sounds while reading.
 * X, A and B play hi-hat, snare and kick cues; left steps back but not below the first slide,
 * right advances and exits after the last slide, and down exits at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using CalypsoEngine.GameStateManagement;
using JamStudio.Recording;

namespace JamStudio.Screen
{
    class TutorialScreen : SlideshowScreen
    {
        public TutorialScreen(int startingScreen)
            : base(GameConstants.Instance().TutorialScreensList)
        {
            // startingScreen is not range-checked here.
            currentScreen = startingScreen;
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsNewButtonPress(Buttons.X))
            {
                Audio.PlayCue("Hi Hat Closed Dry");
            }
            if (input.IsNewButtonPress(Buttons.A))
            {
                Audio.PlayCue("Snare Drum Dry");
            }

            if (input.IsNewButtonPress(Buttons.B))
            {
                Audio.PlayCue("Kick Drum Dry");
            }


            if (input.IsNewButtonPress(Buttons.DPadLeft))
            {
                if (currentScreen > 0)
                {
                    currentScreen--;
                }
            }
            PlayerIndex playerIndex;
            // Right and down pass the controlling player to the input check, unlike the left and
            // drum checks.
            if (input.IsNewButtonPress(Buttons.DPadRight, base.ControllingPlayer, out playerIndex))
            {
                if (currentScreen >= screenTexturesList.Count - 1)
                    ExitScreen();
                else
                    currentScreen++;
            }

            if (input.IsNewButtonPress(Buttons.DPadDown, base.ControllingPlayer, out playerIndex))
            {
                ExitScreen();
            }
        }
    }
}
