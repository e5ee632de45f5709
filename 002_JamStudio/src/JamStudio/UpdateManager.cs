/*
 * Turns player input into drum and guitar actions each update, skipping all of it in delete mode.
 * A drum pad acts only on the frame it goes from released to pressed, and each hit plays its cue,
 * is passed to the recorder, to the one registered callback and to the drummer animation, and
 * marks the time bar while the engine recorder runs. Guitar input is handed on to a separate
 * updater together with the player's guitar audio.
 */
using System.Reflection;
using CalypsoEngine;
using CalypsoHelper;
using JamStudio.Recording;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace JamStudio
{
    internal class UpdateManager : InputManager
    {
        public delegate void Method(string cue, int anim, float vol);
        private static UpdateManager.Method onDrumHit = null;

        public static void Initialize()
        {
        }

        /// <summary>
        /// Only one callback is kept; a later call replaces the earlier one, and passing null turns
        /// hit reporting off.
        /// </summary>
        public static void AddActionOnDrumHit(UpdateManager.Method onDrumHit)
        {
            UpdateManager.onDrumHit = onDrumHit;
        }

        protected override void ExecutePlayerInput(Input input, PlayerManager.Player player, GameTime gameTime)
        {
            if (RecordingEditor.DeleteMode) // delete mode
                return;

            // Exact type comparison, so a subclass of InputDrum or InputGuitar is ignored; the old
            // input is cast to the same type, which assumes the input type does not change between
            // frames.
            if (input.GetType() == typeof(InputDrum))
            {
                UpdateInputDrum((InputDrum)input, (InputDrum)player.inputSource.oldInput, gameTime);
            }
            else if (input.GetType() == typeof(InputGuitar))
            {
                JamStudio.UpdateGuitar.Update((InputGuitar)input, (InputGuitar)player.inputSource.oldInput, ((Player)player).guitarAudio, gameTime);
            }
        }

        protected override void ExecuteGlobalInput(KeyboardState newKBstate, GameTime gameTime)
        {
            base.ExecuteGlobalInput(newKBstate, gameTime);
        }
        
        /// <summary>
        /// Pads without a stored volume on the detected kit, and kits that are neither type, fall
        /// back to full volume 1.
        /// </summary>
        private static float GetVolume(InputDrum.DrumPadColor drumPadColor, InputDrum input)
        {
            if (input.RockBand2Drumkit)
            {
                if(drumPadColor == InputDrum.DrumPadColor.Red)
                    return input.redPadVolume;
                if (drumPadColor == InputDrum.DrumPadColor.Yellow)
                    return input.yellowPadVolume;
                if (drumPadColor == InputDrum.DrumPadColor.Blue)
                    return input.bluePadVolume;
                if (drumPadColor == InputDrum.DrumPadColor.Green)
                    return input.greenPadVolume;
                return 1f;
            }
            else if (input.GuitarHeroDrumkit)
            {
                if (drumPadColor == InputDrum.DrumPadColor.Red)
                    return input.GHredPadVolume;
                if (drumPadColor == InputDrum.DrumPadColor.Blue)
                    return input.GHbluePadVolume;
                if (drumPadColor == InputDrum.DrumPadColor.KickPedal)
                    return input.GHkickPedalVolume;
                return 1f;
            }
            return 1f;
        }

        private static void UpdateInputDrum(InputDrum input, InputDrum oldInput, GameTime gameTime)
        {
            // Reflection lists every value of the pad colour enum, so each enum value's integer
            // must be a valid index into DrumPads.
            FieldInfo[] drumPadColors = typeof(InputDrum.DrumPadColor).GetFields(BindingFlags.Static | BindingFlags.Public);

            for (int i = 0; i < drumPadColors.Length; i++)
            {
                // For static fields the argument to GetValue is ignored; the enum value becomes
                // the pad index.
                int drumPad = (int)(InputDrum.DrumPadColor)drumPadColors[i].GetValue(InputDrum.DrumPadColor.Red);
                // Edge detection: holding a pad down across frames triggers only once.
                if (input.DrumPads[drumPad].Pressed == true && oldInput.DrumPads[drumPad].Pressed == false)
                {
                    float velocity = 1f;
                    // Velocity differs from 1 only when velocity sensitivity is on and a supported
                    // kit is detected.
                    if (SettingsJ.Instance.velocitySensitive)
                        if (input.RockBand2Drumkit || input.GuitarHeroDrumkit)
                            velocity = GetVolume((InputDrum.DrumPadColor)drumPad, input);
                     
                    Audio.PlayCue(input.DrumPads[drumPad].SoundCue, velocity);

                    JamStudio.Recording.Recorder.RecordDrumNote(input.DrumPads[drumPad].SoundCue, (int)input.DrumPads[drumPad].Animation, velocity);

                    if (onDrumHit != null)
                        onDrumHit(input.DrumPads[drumPad].SoundCue, (int)input.DrumPads[drumPad].Animation, velocity);

                    if (SettingsJ.Instance.drumHitNotification)
                    {
                        string cue = input.DrumPads[drumPad].SoundCue;
                        if (SettingsJ.Instance.velocitySensitive)
                            if (input.RockBand2Drumkit || input.GuitarHeroDrumkit)
                                cue += ". Volume: " + (int)(MathHelper.Min(velocity, 1f) * 100) + "%";
                        Text.DisplayMessage(cue);
                    }

                    if (DrawManager.drummer1 != null)
                        DrawManager.drummer1.HitDrumPad(input.DrumPads[drumPad].Animation, gameTime);

                    // This checks the engine recorder, while the note itself was handed to the
                    // recording namespace's recorder above.
                    if (CalypsoEngine.Recorder.IsRecording)
                    {
                        RecordingEditor.TimeBarAddNote(CalypsoEngine.Recorder.RecorderTimer.GetTime().TotalSeconds);
                    }
                }
            }
        }        
    }
}
