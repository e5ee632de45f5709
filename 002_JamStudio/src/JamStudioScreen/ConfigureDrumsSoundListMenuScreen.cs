/*
 * Lists the sounds of one drum category, plays each sound as the cursor reaches it, and assigns
 * the chosen sound and its animation to the drum pad. An entry's text doubles as the audio cue
 * name, and a parallel list keeps each sound's animation at the same index as its menu entry. In
 * trial mode, sounds after the first three are locked outside the Defaults category.
 * RefreshEntries unlocks them once a purchase is seen. Choosing a sound closes this screen
 * together with the screen that opened it.
 */
using Microsoft.Xna.Framework.GamerServices;
using GameStateManagement;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JamStudio;
using CalypsoHelper;

namespace JamStudioScreen
{
    class ConfigureDrumsSoundListMenuScreen : MenuScreen
    {
        JamStudio.InputDrum.DrumPad drumPadToChange;
        /// <summary>
        /// Parallel to MenuEntries: index i holds the animation of the sound shown by entry i.
        /// Entries and animations must be added together or SoundListEntrySelected picks the wrong
        /// animation.
        /// </summary>
        List<int> animation = new List<int>();

        public ConfigureDrumsSoundListMenuScreen(JamStudio.InputDrum.DrumPad drumPad, DrumDatabase.Category category)
            : base(category.Name)
        {
            drumPadToChange = drumPad;

            foreach (DrumDatabase.Sound sound in category.Sounds)
            {
                MenuEntry menuEntry = new MenuEntry(sound.Name);
                menuEntry.Selected += SoundListEntrySelected;
                // Count is checked before the entry is added, so it is 0, 1 and 2 for the first
                // three sounds. From the fourth sound on it is at least 3, and those entries are
                // locked while in trial mode.
                if (category.Name != "Defaults" && Guide.IsTrialMode && MenuEntries.Count >= 3)
                {
                    menuEntry.IsActive = false;
                    menuEntry.SecondaryText = "Only available in the full version.";
                    menuEntry.SecondaryTextOffset = (float)Functions.PercentOfWidth(0.18);
                    menuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
                }

                MenuEntries.Add(menuEntry);
                animation.Add(sound.Animation);
            }

            // Previews the initially selected sound, using the entry text as the cue name.
            Audio.PlayCue(MenuEntries[SelectedEntry].Text);
        }

        /// <summary>
        /// Replaces the base menu input handling so that each cursor move also previews the newly
        /// selected sound.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Moving up from entry 0 wraps to the last entry. With 5 entries, 0 becomes -1 and
                // then 4.
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = MenuEntries.Count - 1;
                Audio.PlayCue(MenuEntries[SelectedEntry].Text);
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                // Moving down past the last entry wraps to 0. With 5 entries, 4 becomes 5 and then
                // 0.
                selectedEntry++;
                if (selectedEntry >= MenuEntries.Count)
                    selectedEntry = 0;
                Audio.PlayCue(MenuEntries[SelectedEntry].Text);
            }

            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected override void RefreshEntries()
        {
            // Runs once per purchase. When trial mode has ended and the shared PurchaseDetected
            // flag is still false, locked entries are unlocked and the player is thanked. Setting
            // the flag keeps other screens from repeating this.
            if (!JamStudio.GameConstants.Instance().PurchaseDetected && !Guide.IsTrialMode)
            {
                RemoveRestrictions();
                ThankYouForPurchase();
                JamStudio.GameConstants.Instance().PurchaseDetected = true;
            }
        }

        void SoundListEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The pad's cue is the entry text, and the animation comes from the parallel list at
            // the same index, cast to the drummer's drum type.
            drumPadToChange.SoundCue = MenuEntries[SelectedEntry].Text;
            drumPadToChange.Animation = (DrummerCharacter.Drum)animation[SelectedEntry];

            ExitScreenAndParent();
        }

        /// <summary>
        /// Unlocks only entries that were inactive and clears their trial notice.
        /// </summary>
        void RemoveRestrictions()
        {
            foreach(MenuEntry menuEntry in MenuEntries)
                if (!menuEntry.IsActive)
                {
                    menuEntry.IsActive = true;
                    menuEntry.SecondaryText = null;
                }
        }

        protected override void OnInactiveMenuEntrySelected(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // In trial mode, picking a locked sound opens the sell screen; otherwise the base menu
            // behaviour applies.
            if (Guide.IsTrialMode)
                ScreenManager.AddScreen(new SellScreen(JamStudio.GameConstants.Instance().SellScreen), (PlayerIndex?)playerIndex);
            else
                base.OnInactiveMenuEntrySelected(playerIndex);
        }
    }
}
