/*
 * Extends the engine's debug menu with entries to byte-swap the samples of the loaded mic
 * recording, open the sell screen, play a kick-drum cue, save settings and toggle a forced 4:3
 * aspect ratio. Two entries are added with AddMenuEntry and the rest are placed by index into
 * MenuEntries, so their final order depends on the insertion order. Each entry's handler works
 * directly on global game state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoEngineGraphics;
using CalypsoHelper;
using JamStudio.Recording;

namespace JamStudio.Screen
{
    class DebugMenuScreenJ : CalypsoEngine.DebugMenuScreen
    {
        public DebugMenuScreenJ()
        {
            AddMenuEntry("Swap bits in recording", OnSwapBits);
            AddMenuEntry("Open Sell Screen", OnSellScreen);

            MenuEntry kickDrumEntry = new MenuEntry("Kick the kick drum");
            MenuEntry saveSongEntry = new MenuEntry("Save song");
            MenuEntry doStuffEntry = new MenuEntry("Do Stuff");
            kickDrumEntry.Selected += KickDrumEntrySelected;
            saveSongEntry.Selected += SaveSongEntrySelected;
            doStuffEntry.Selected += DoStuffEntrySelected;
            MenuEntry changeAspectRatioEntry = new MenuEntry("Change aspect ratio");
            changeAspectRatioEntry.Selected += ChangeAspectRatio;

            // Order matters because each Insert shifts later entries. From index 2 the result
            // reads kick drum, save song, do stuff, then change aspect ratio.
            MenuEntries.Insert(2, changeAspectRatioEntry);
            MenuEntries.Insert(2, kickDrumEntry);
            MenuEntries.Insert(3, saveSongEntry);
            MenuEntries.Insert(4, doStuffEntry);
        }

        private void OnSwapBits(object sender, PlayerIndexEventArgs e)
        {
            // The cast requires a mic song to be loaded; a drum song throws InvalidCastException.
            SongSaveMic song = (SongSaveMic)RecordingEditor.Song;
            foreach (AudioSegment seg in song.songSegmentList)
            {
                for (int i = 0; i < seg.audioData.Length; i += 2)
                {
                    // Reading a pair high byte first and writing it back low byte first swaps the
                    // two bytes in place. Example: 0x12, 0x34 is read as 0x1234 and written back
                    // as 0x34, 0x12.
                    short sample = ReadSample(seg.audioData, i);
                    WriteSample(seg.audioData, i, sample);
                    Text.DisplayMessage("Bits swapped: " + i.ToString());
                }
            }
            Text.DisplayMessage("Bits swapped.");
        }

        private short ReadSample(byte[] buffer, int index)
        {
            if (index % 2 != 0)
            {
                throw new ArgumentException("index");
            }

            if (index >= buffer.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            short sample = 0;
            // buffer[index] is taken as the high byte and buffer[index + 1] as the low byte.
            sample = (short)((buffer[index] << 8) | (buffer[index + 1] & 0xff));
            return sample;
        }

        private void WriteSample(byte[] buffer, int index, short sample)
        {
            if (index % 2 != 0)
            {
                throw new ArgumentException("index");
            }

            if (index >= buffer.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // Writes the low byte first, the opposite of ReadSample's order.
            buffer[index] = (byte)sample;
            buffer[index + 1] = (byte)(sample >> 8);
        }

        private void OnSellScreen(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SellScreen(GameConstants.Instance().SellScreen), e.PlayerIndex);
        }

        protected void ChangeAspectRatio(object sender, PlayerIndexEventArgs e)
        {
            // Flips the 4:3 flag, then reinitialises graphics and applies it. Drummer positions
            // are recalculated afterward so they use the new screen settings.
            GameConstants.Instance().ScreenForceFourByThree = !GameConstants.Instance().ScreenForceFourByThree;
            CalypsoEngineGraphics.DrawManager.InitGraphics(JamStudioGame.graphics, false);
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
            // The "Do Stuff" entry persists the current settings.
            Settings.Instance.Save();
        }
    }
}
