using System.Collections.Generic;
using JamStudio.Recording;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace JamStudio.Screen
{
    #region Sounds List Menu Screen

    /// <summary>
    /// Lists the sounds of one category and assigns the chosen one to a drum pad; each cue is
    /// previewed as it is highlighted.
    /// </summary>
    class ConfigureDrumsSoundListMenuScreen : MenuScreen
    {
        InputDrum.DrumPad drumPadToChange;
        /// <summary>
        /// Parallel to MenuEntries by index; entries must never be added or removed separately, or
        /// SoundListEntrySelected reads the wrong animation.
        /// </summary>
        List<int> animation = new List<int>();

        public ConfigureDrumsSoundListMenuScreen(InputDrum.DrumPad drumPad, DrumDatabase.Category category) : base(category.Name)
        {
            drumPadToChange = drumPad;

            foreach (DrumDatabase.Sound sound in category.Sounds)
            {
                MenuEntry drumMode = new MenuEntry(sound.Name);
                drumMode.Selected += SoundListEntrySelected;

                // In trial mode only the first three sounds of a non-default category stay usable;
                // MenuEntries.Count is the index of the sound being added.
                if (category.Name != "Defaults" && Guide.IsTrialMode && MenuEntries.Count >= 3)
                {
                    drumMode.IsActive = false;
                    drumMode.SecondaryText = "Only available in\nthe full version.";
                    drumMode.SecondaryTextOffset = Functions.PercentOfWidth(0.18);
                    drumMode.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
                }

                MenuEntries.Add(drumMode);
                this.animation.Add(sound.Animation);
            }

            // Previews the first entry at once. This throws if the category has no sounds, because
            // MenuEntries is then empty.
            Audio.PlayCue(MenuEntries[SelectedEntry].Text);
        }

        /// <summary>
        /// Replaces the base input handling so each move up or down plays the newly highlighted
        /// sound; selection wraps at both ends.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                if (selectedEntry < 0)
                {
                    selectedEntry = MenuEntries.Count - 1;
                }

                Audio.PlayCue(MenuEntries[SelectedEntry].Text);
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= MenuEntries.Count)
                {
                    selectedEntry = 0;
                }

                Audio.PlayCue(MenuEntries[SelectedEntry].Text);
            }

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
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
            // if not purchased yet, but no longer in trial mode then they must have just purchased
            if (!GameConstants.Instance().PurchaseDetected && !Guide.IsTrialMode)
            {
                // refresh menu entries so updated purchase information is displayed
                RemoveRestrictions();

                ThankYouForPurchase();

                GameConstants.Instance().PurchaseDetected = true;
            }
        }

        void SoundListEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The entry text doubles as the sound cue name, so sound names must match cue names.
            drumPadToChange.SoundCue = MenuEntries[SelectedEntry].Text;
            drumPadToChange.Animation = (DrummerCharacter.Drum)animation[SelectedEntry];
            // Closes this list and its parent so control returns past the category screen.
            ExitScreenAndParent();
        }

        #region Demo
        void RemoveRestrictions()
        {
            foreach (MenuEntry entry in MenuEntries)
            {
                if (!entry.IsActive)
                {
                    entry.IsActive = true;
                    entry.SecondaryText = null;
                }
            }
        }
        #endregion

        protected override void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            // if shareware, show the sell screen
            if (Guide.IsTrialMode)
            {
                ScreenManager.AddScreen(
                    new SellScreen(GameConstants.Instance().SellScreen),
                    playerIndex);
            }
            else
            {
                base.OnInactiveMenuEntrySelected(playerIndex);
            }
        }
    }

    #endregion
}
