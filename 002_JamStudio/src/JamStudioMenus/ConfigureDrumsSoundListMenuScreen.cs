/*
 * Lists the sounds of one DrumDatabase category so that a chosen sound can be assigned to a drum
 * pad. Each entry's text is the cue name, and a parallel animation list holds each sound's
 * animation at the same index. Moving the highlight plays the newly highlighted cue, and selecting
 * writes the cue and animation into the pad, then leaves through ExitScreenAndParent. In trial
 * mode, categories other than "Defaults" lock every entry after the first three and send their
 * selection to a sell screen; RefreshEntries unlocks them once a purchase is detected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using JamStudio;
using GameStateManagement;
using Microsoft.Xna.Framework.GamerServices;
using CalypsoHelper;

namespace JamStudioMenus
{
    internal class ConfigureDrumsSoundListMenuScreen : MenuScreen
    {
        InputDrum.DrumPad drumPadToChange;
        /// <summary>
        /// Kept in step with MenuEntries, so index i holds the animation of the sound in entry i.
        /// </summary>
        List<int> animation = new List<int>();

        public ConfigureDrumsSoundListMenuScreen(InputDrum.DrumPad drumPad, DrumDatabase.Category category) : base(category.Name)
        {
            drumPadToChange = drumPad;

            foreach (DrumDatabase.Sound sound in category.Sounds)
            {
                MenuEntry soundListMenuEntry = new MenuEntry(sound.Name);
                soundListMenuEntry.Selected += new System.EventHandler<PlayerIndexEventArgs>(SoundListEntrySelected);
                // The count is checked before the entry is added, so positions 0 to 2 stay
                // unlocked. Example: in a five-sound category under trial, entries 3 and 4 are
                // locked.
                if (category.Name != "Defaults" && Guide.IsTrialMode && MenuEntries.Count >= 3)   // Three is min number of unlocked entries on drum pad sound list
                {
                    soundListMenuEntry.IsActive = false;
                    soundListMenuEntry.SecondaryText = "Only available in the full version.";
                    soundListMenuEntry.SecondaryTextOffset = Functions.PercentOfWidth(0.18);
                    soundListMenuEntry.UnavailableText = "Sign in to an Xbox LIVE profile to purchase the full version.";
                }
                MenuEntries.Add(soundListMenuEntry);
                animation.Add(sound.Animation);
            }

            // Preview the selected sound.
            Audio.PlayCue(MenuEntries[SelectedEntry].Text);
        }

        public override void HandleInput(InputState input)
        {
            // As we move through available cues, automatically preview them.
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Like the drum menu, moving the highlight wraps around at both ends, but here the
                // entry's own text is played as the cue.
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = MenuEntries.Count - 1;

                // Preview the selected cue.
                Audio.PlayCue(MenuEntries[SelectedEntry].Text);
            }

            // As we move through available cues, automatically preview them.
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                if (selectedEntry >= MenuEntries.Count)
                    selectedEntry = 0;

                // Preview the selected cue.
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
            // Runs once: when the game is no longer in trial mode and no purchase has been
            // recorded yet, it unlocks the entries, thanks the player and sets the flag so this
            // block is skipped afterwards.
            if (!JamStudio.GameConstants.Instance().PurchaseDetected && !Guide.IsTrialMode)
            {
                RemoveRestrictions();
                ThankYouForPurchase();
                JamStudio.GameConstants.Instance().PurchaseDetected = true;
            }
        }

        private void SoundListEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            drumPadToChange.SoundCue = MenuEntries[SelectedEntry].Text;
            // The animation is taken from the parallel list at the same position as the selected
            // entry text.
            drumPadToChange.Animation = (DrummerCharacter.Drum)animation[SelectedEntry];
            ExitScreenAndParent();
        }

        private void RemoveRestrictions()
        {
            foreach (MenuEntry menuEntry in MenuEntries)
            {
                // Only the locked entries are changed: they become active and lose the trial
                // notice in their secondary text.
                if (!menuEntry.IsActive)
                {
                    menuEntry.IsActive = true;
                    menuEntry.SecondaryText = null;
                }
            }
        }

        /// <summary>
        /// Event handler for whtn the user selects an entry on a menu screen.  Overridden to pop up a ad to prompt that purchase will get more sounds.
        /// </summary>
        protected override void OnInactiveMenuEntrySelected(PlayerIndex playerIndex)
        {
            // A locked entry chosen during trial opens the sell screen; otherwise the base
            // handling applies.
            if (Guide.IsTrialMode)
            {
                ScreenManager.AddScreen(new SellScreen(JamStudio.GameConstants.Instance().SellScreen), playerIndex);
            }
            else
            {
                base.OnInactiveMenuEntrySelected(playerIndex);
            }
        }
    }
}
