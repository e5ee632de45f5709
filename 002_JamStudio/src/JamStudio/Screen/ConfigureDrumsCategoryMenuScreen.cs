#region File Description
//-----------------------------------------------------------------------------
// ConfigureDrumsCategoryMenuScreen.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;

// XNA 4.0 compatibility
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

using JamStudio.Recording;

#endregion

namespace JamStudio.Screen
{
    /// <summary>
    /// The constructor builds one menu entry per drum sound category; choosing an entry opens the
    /// sound list for that category and the pad given here.
    /// </summary>
    class ConfigureDrumsCategoryMenuScreen : MenuScreen
    {
        /// <summary>
        /// The pad being configured is not used on this screen; it is only passed on to the
        /// sound-list screen.
        /// </summary>
        private InputDrum.DrumPad drumPadToChange;
        private DrumDatabase drumDatabase = DrumDatabase.Instance;
        public ConfigureDrumsCategoryMenuScreen(InputDrum.DrumPad drumPad)
            : base("Category")
        {
            drumPadToChange = drumPad;
            // Entries are added in the same order as SoundsList, so an entry's position in
            // MenuEntries is the index of its category.
            foreach (DrumDatabase.Category category in drumDatabase.SoundsList)
            {
                MenuEntry categoryEntry = new MenuEntry(category.Name);
                categoryEntry.Selected += this.CategoryEntrySelected;
                MenuEntries.Add(categoryEntry);
            }
        }

        private void CategoryEntrySelected(Object sender, PlayerIndexEventArgs e)
        {
            // SelectedEntry indexes SoundsList directly, so any entry added before the categories
            // would open the wrong category.
            ScreenManager.AddScreen(new ConfigureDrumsSoundListMenuScreen(drumPadToChange, drumDatabase.SoundsList[SelectedEntry]), e.PlayerIndex);
        }
    }
}
