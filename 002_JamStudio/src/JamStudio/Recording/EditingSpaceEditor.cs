/*
 * Recording editor used with a parent screen, with OnlinePauseMenuScreen passed to the base as its
 * pause menu type. The record action opens a load menu rather than recording and is refused during
 * delete mode. Outside delete mode, the B button hands the parent screen to
 * FunctionsJ.OnSendPlayer before the base editor processes the same input.
 */
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using JamStudioOnlineScreen;
using JamStudio.Screen;

namespace JamStudio.Recording
{
    class EditingSpaceEditor : RecordingEditor
    {
        private GameScreen parentScreen;

        public EditingSpaceEditor(GameScreen parentScreen)
            : base(typeof(OnlinePauseMenuScreen), true, GameConstants.Instance().SaveType)
        {
            this.parentScreen = parentScreen;
        }

        protected override void OnRecord()
        {
            if (deleteMode)
            {
                CalypsoHelper.Text.DisplayMessage("Exit Delete Mode to load.");
                return;
            }
            // Opens the load menu on top, with the two flags its constructor expects.
            screenManager.AddScreen(new LoadMenuScreen(false, true));
        }

        public override void HandleInput(InputState input, PlayerIndex? ControllingPlayer)
        {
            if (!deleteMode)
            {
                // Only a fresh press counts, so holding B does not repeat the send.
                if (input.IsNewButtonPress(Buttons.B))
                    FunctionsJ.OnSendPlayer(parentScreen, 0);
            }

            // The base editor still receives the same input after the B check, in both modes.
            base.HandleInput(input, ControllingPlayer);
        }
    }
}
