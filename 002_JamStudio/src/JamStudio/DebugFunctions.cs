/*
 * Debug helpers that report player one's drum pad sound cues and switch the avatar and prop viewer
 * modes, each toggle flipping a flag in the shared game constants and announcing the new state on
 * screen.
 */
using CalypsoEngine;
using CalypsoHelper;

namespace JamStudio
{
    internal static class DebugFunctions
    {
        public static string DrumPadAssignments()
        {
            // The exact type check excludes subclasses of InputDrum; any other input yields the
            // literal text "null" rather than a null reference.
            if (PlayerManager.player[0].inputSource.input.GetType() != typeof(InputDrum))
                return "null";

            InputDrum.DrumPad[] pads = ((InputDrum)PlayerManager.player[0].inputSource.input).DrumPads;

            string str = "";

            // Each cue is followed by a space, so the result keeps a trailing space; for example
            // cues A and B give "A B ".
            for (int i = 0; i < pads.Length; i++)
            {
                str += pads[i].SoundCue + " ";
            }

            return str;

        }

        internal static void ToggleAvatarViewerMode()
        {
            GameConstants.Instance().AvatarViewerMode = !GameConstants.Instance().AvatarViewerMode;

            // Debug data is added only when the mode turns on and the drummer is a character
            // avatar; turning the mode off removes nothing.
            if (GameConstants.Instance().AvatarViewerMode)
            {
                if (DrawManager.drummer1 is DrummerCharacterAvatar)
                    ((DrummerCharacterAvatar)DrawManager.drummer1).AddAvatarDebug();

                Text.DisplayMessage("Avatar Viewer Mode ENABLED.");
            }
            else
                Text.DisplayMessage("Avatar Viewer Mode DISABLED.");
        }

        internal static void TogglePropViewerMode()
        {
            GameConstants.Instance().PropViewerMode = !GameConstants.Instance().PropViewerMode;

            if (GameConstants.Instance().PropViewerMode)
            {
                if (DrawManager.drummer1 is DrummerCharacterAvatar)
                    ((DrummerCharacterAvatar)DrawManager.drummer1).AddPropDebug();

                Text.DisplayMessage("Prop Viewer Mode ENABLED.");
            }
            else
                Text.DisplayMessage("Prop Viewer Mode DISABLED.");
        }
    }
}
