/*
 * Extends the engine's debug menu with test actions: opening the sell screen, toggling a forced
 * 4:3 display and rebuilding graphics, playing the kick drum cue, and saving the shared settings.
 * The new entries are inserted into the middle of the base menu's entry list rather than appended.
 */
using Microsoft.Xna.Framework;
using GameStateManagement;
using JamStudio;

namespace JamStudioScreen
{
    class DebugMenuScreenJ : CalypsoEngine.DebugMenuScreen
    {
        public DebugMenuScreenJ()
            : base()
        {
            AddMenuEntry("Open Sell Screen", new System.EventHandler<PlayerIndexEventArgs>(OnSellScreen));

            MenuEntry kickDrumEntry = new MenuEntry("Kick the kick drum");
            MenuEntry saveSongEntry = new MenuEntry("Save song");
            MenuEntry doStuffEntry = new MenuEntry("Do Stuff");
            
            kickDrumEntry.Selected += KickDrumEntrySelected;
            saveSongEntry.Selected += SaveSongEntrySelected;
            doStuffEntry.Selected += DoStuffEntrySelected;

            MenuEntry changeAspectRatio = new MenuEntry("Change aspect ratio");
            changeAspectRatio.Selected += ChangeAspectRatio;

            // Inserting at 2, 2, 3, 4 gives this order from index 2: kick drum, save song, do
            // stuff, change aspect ratio. After them come the base entries that were at index 2
            // and beyond.
            MenuEntries.Insert(2, changeAspectRatio);
            MenuEntries.Insert(2, kickDrumEntry);
            MenuEntries.Insert(3, saveSongEntry);
            MenuEntries.Insert(4, doStuffEntry);
        }

        void OnSellScreen(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SellScreen(GameConstants.Instance().SellScreen), e.PlayerIndex);
        }

        protected void ChangeAspectRatio(object sender, PlayerIndexEventArgs e)
        {
            // Flips the forced 4:3 flag, re-initialises and applies the graphics settings, then
            // recalculates the drummer's positions for the new screen shape.
            GameConstants.Instance().ScreenForceFourByThree = !GameConstants.Instance().ScreenForceFourByThree;
            CalypsoEngine.DrawManager.InitGraphics(JamStudioGame.graphics);
            JamStudioGame.graphics.ApplyChanges();

            DrawManager.drummer1.CalculatePositions();
        }

        protected void KickDrumEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Audio.PlayCue("KickDrum");
        }

        protected void SaveSongEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }

        protected void DoStuffEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Despite its label, this entry saves the shared settings.
            CalypsoHelper.Settings.Instance.Save();
        }
    }
}
