/*
 * Debug helpers that change shared engine state and report each change with an on-screen message.
 * One rebinds the first player's input to the keyboard, one reports the recorder's time or
 * "Stopped", and one flips the title-safe box flag that DrawManager stores.
 */
using Microsoft.Xna.Framework.Input;

using CalypsoHelper;
using CalypsoEngineGraphics;


namespace CalypsoEngine
    {
    public static class DebugFunctions
        {
        public static void SetKeyboardControl()
            {
            // Guards the player[0] index: with an empty player list, indexing would throw, so the
            // else branch only shows a message.
            if (PlayerManager.player.Count > 0)
                {
                PlayerManager.player[0].inputSource.ChangeType(InputSource.InputSourceType.Keyboard);

                // Only five buttons are bound here: B, Y, X, A and LB go to Z, X, C, V and B, in
                // that order.
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.B, Keys.Z);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.Y, Keys.X);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.X, Keys.C);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.A, Keys.V);
                PlayerManager.player[0].inputSource.ConfigureKeyboard(InputSource.Button.LB, Keys.B);

                CalypsoHelper.Text.DisplayMessage("Player 1 set to keyboard control.");
                }
            else
                {
                CalypsoHelper.Text.DisplayMessage("Enter gameplay first.");
                }
            }

        public static string RecorderTime()
            {
            // Checked first so that a stopped recorder reads "Stopped" rather than whatever
            // GetTime returns.
            if (Recorder.IsStopped)
                {
                return "Stopped";
                }

            return Recorder.GetTime().ToString();

            }

        public static void ToggleTitleSafe()
            {
            if (DrawManager.DrawTitleSafeBox)
                {
                DrawManager.DrawTitleSafeBox = false;
                CalypsoHelper.Text.DisplayMessage("Title Safe Box OFF");
                }
            else
                {
                DrawManager.DrawTitleSafeBox = true;
                CalypsoHelper.Text.DisplayMessage("Title Safe Box ON");
                }
            }
        }
    }
