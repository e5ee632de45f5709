/*
 * Extends the shared Settings with this game's toggles, a shown-popup list and drum pad layouts,
 * reached through a singleton kept in the base class's instance field. Load swaps that singleton
 * for the saved copy and then pushes any saved pad layouts onto the players' drum inputs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using CalypsoHelper;

namespace JamStudio
{
    public class SettingsJ : Settings
    {
        /// <summary>
        /// Hides the base Instance; the first access creates a SettingsJ, and later reads cast the
        /// shared field back to this type.
        /// </summary>
        public new static SettingsJ Instance
        {
            get
            {
                if (instance == null)
                    instance = new SettingsJ();

                return (SettingsJ)instance;
            }
        }

        public List<int> ShownPopups = new List<int>();

        public bool drumHitNotification = true;
        public bool velocitySensitive = true;
        public bool audioBoostEnabled = true;
        public bool repeatAtEndOfPlayback = false;
        public bool motionBlur = true;
        public bool micPlaybackDuringRecording = false;

        public InputDrum.DrumPad[] leadDrumProfile = null;
        public List<InputDrum.DrumPad[]> drumProfiles = null;

        /// <summary>
        /// Resets the six toggles before the base defaults; ShownPopups and the drum profiles keep
        /// their values.
        /// </summary>
        public override void RestoreDefaults()
        {
            drumHitNotification = true;
            velocitySensitive = true;
            audioBoostEnabled = true;
            repeatAtEndOfPlayback = false;
            motionBlur = true;
            micPlaybackDuringRecording = false;

            base.RestoreDefaults();
        }
        public override bool Load()
        {
            object loadedObj = FileManager.LoadFile(fileName, GetType());

            if (loadedObj != null)
            {
                instance = (SettingsJ)loadedObj;

                // Profiles are applied only when at least four exist, one for each PlayerIndex One
                // to Four at indices 0 to 3; a saved list of three is skipped entirely.
                if (Instance.drumProfiles != null && Instance.drumProfiles.Count > 3)
                {
                    for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
                        ((InputDrum)CalypsoEngine.PlayerManager.player[(int)p].inputSource.input).DrumPads = Instance.drumProfiles[(int)p];
                }

                // The lead profile is applied after the per-player ones, so it wins for the lead
                // controller's player.
                if (Instance.leadDrumProfile != null)
                {
                    InputDrum drum = (InputDrum)CalypsoEngine.PlayerManager.player[(int)CalypsoHelper.GameConstants.leadController].inputSource.input;
                    drum.DrumPads = Instance.leadDrumProfile;
                }

                return true;
            }

            // When FileManager.LoadFile returns null, the current instance stays in place.
            return false;
        }
    }
}
