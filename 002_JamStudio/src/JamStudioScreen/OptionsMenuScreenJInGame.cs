/*
 * In-game options menu that puts an "Add/Remove Controllers" entry at the top. When the aspect
 * ratio changes, it refreshes the layout of drummer, back buffer, avatar, button callout and
 * online room elements before the base handling runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using CalypsoEngine;
using CalypsoHelper;
using JamStudio;
using JamStudioOnlineScreen;

namespace JamStudioScreen
{
    class OptionsMenuScreenJInGame : OptionsMenuScreenJ
    {
        public OptionsMenuScreenJInGame()
        {
            MenuEntry controllersMenuEntry = new MenuEntry("Add/Remove Controllers");
            controllersMenuEntry.Selected += ControllersEntrySelected;

            MenuEntries.Insert(0, controllersMenuEntry);
        }

        protected override void OnAspectRatioChange()
        {
            // drummer1 is only recalculated if a drummer has been assigned.
            if (JamStudio.DrawManager.drummer1 != null)
            {
                JamStudio.DrawManager.drummer1.CalculatePositions();
            }

            CalypsoEngine.DrawManager.ResetBackBufferCopy();

            // The avatar renderer and the online music room are only flagged here rather than
            // rebuilt directly.
            DrummerCharacterAvatar.setAvatarRenderer = true;

            RecordingEditor.CalculateButtonCalloutPositions();

            OnlineMusicRoom.recalculateFlag = true;

            base.OnAspectRatioChange();
        }

        void ControllersEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControllerSelectScreen(true), null);
        }
    }
}
