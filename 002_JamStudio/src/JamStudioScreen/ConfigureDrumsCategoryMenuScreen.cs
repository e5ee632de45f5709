/*
 * Builds one menu entry per category in the shared drum database and, when an entry is chosen,
 * opens a sound-list screen for that category, passing on the drum pad being configured.
 */
using GameStateManagement;
using JamStudio;
using Microsoft.Xna.Framework;

namespace JamStudioScreen
{
    class ConfigureDrumsCategoryMenuScreen : MenuScreen
    {
        JamStudio.InputDrum.DrumPad drumPadToChange;
        DrumDatabase drumDatabase = DrumDatabase.Instance;

        public ConfigureDrumsCategoryMenuScreen(JamStudio.InputDrum.DrumPad drumPad)
            : base("Category")
        {
            drumPadToChange = drumPad;

            foreach (DrumDatabase.Category category in drumDatabase.SoundsList)
            {
                MenuEntry menuEntry = new MenuEntry(category.Name);
                menuEntry.Selected += CategoryEntrySelected;
                MenuEntries.Add(menuEntry);
            }
        }

        void CategoryEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // selectedEntry is used directly as an index into SoundsList; this holds because the
            // constructor adds one entry per category in list order.
            ScreenManager.AddScreen(new ConfigureDrumsSoundListMenuScreen(drumPadToChange, drumDatabase.SoundsList[selectedEntry]), e.PlayerIndex);
        }
    }
}
