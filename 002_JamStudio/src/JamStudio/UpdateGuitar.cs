/*
 * Turns each frame's guitar-controller state into guitar audio by comparing the current input with
 * the previous frame's input. Update runs the steps in a fixed order: it applies the whammy pitch,
 * then handles fret releases, then either handles a new strum (a power chord if one matches,
 * otherwise a single note) or handles hammer-ons. Hammer-ons only run while audio is still
 * sounding or within HammerOnActionWindow milliseconds of the last stopped note. The static
 * timeOfLastNote is the one piece of state shared between frames. It starts at minus twice the
 * window, so at game time 0 the gap is 2×window, which exceeds the window, and no hammer-on can
 * fire before any note has stopped.
 */
using Microsoft.Xna.Framework;
using CalypsoHelper;

namespace JamStudio
{
    /// <summary>
    /// Class UpdateGuitar.
    /// </summary>
    class UpdateGuitar
    {
        /// <summary>
        /// Notes the associated with fret.
        /// </summary>
        /// <param name="fret">The fret.</param>
        /// <returns>Audio.Guitar.Note.</returns>
        private static Audio.Guitar.Note AssociatedNote(InputGuitar.Fret fret)
        {
            // Maps a single fret to the note it sounds; Open is not listed, so it falls to the
            // default and sounds E.
            switch (fret)
            {
                // Each fret maps to one fixed note. Several other methods call this mapping, so
                // changing a case here changes single notes, pull-offs and hammer-ons together.
                case InputGuitar.Fret.Green:
                    return Audio.Guitar.Note.F;

                case InputGuitar.Fret.Red:
                    return Audio.Guitar.Note.G;

                case InputGuitar.Fret.Yellow:
                    return Audio.Guitar.Note.A;

                case InputGuitar.Fret.Blue:
                    return Audio.Guitar.Note.B;

                case InputGuitar.Fret.Orange:
                    return Audio.Guitar.Note.C;

                default:
                    return Audio.Guitar.Note.E;
            }
        }
        /// <summary>
        /// The time of last note
        /// </summary>
        private static double timeOfLastNote = -GameConstants.Instance().HammerOnActionWindow * 2;

        /// <summary>
        /// Ares the frets held down.
        /// </summary>
        /// <param name="fret1">The fret1.</param>
        /// <param name="fret2">The fret2.</param>
        /// <param name="input">The input.</param>
        /// <returns><c>true</c> if exactly the two given frets are held down, <c>false</c> otherwise.</returns>
        private static bool AreFretsHeldDown(InputGuitar.Fret fret1, InputGuitar.Fret fret2, InputGuitar input)
        {
            // Walks the Fret enum by reflection. The method returns false at the first fret whose
            // pressed state does not match membership in the pair, so it is true only when the
            // held frets are exactly the two given ones.
            foreach (var field in typeof(InputGuitar.Fret).GetFields())
            {
                // The argument passed to GetValue is not used for static enum fields. Each enum
                // member's own value is read.
                InputGuitar.Fret value = (InputGuitar.Fret)field.GetValue(InputGuitar.Fret.Green);

                if (input.IsFretPressed(value))
                {
                    // Any extra held fret outside the pair rules out this chord.
                    if (value != fret1 && value != fret2)
                    {
                        return false;
                    }
                }
                else
                {
                    // A fret in the pair that is not held also rules out this chord.
                    if (value == fret1 || value == fret2)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the power chords.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="guitarAudio">The guitar audio.</param>
        /// <returns><c>true</c> if a power chord was played, <c>false</c> otherwise.</returns>
        private static bool CheckPowerChords(InputGuitar input, Audio.Guitar guitarAudio)
        {
            // The checks run in order and the first match wins. Each chord needs exactly its two
            // frets held, so at most one branch can apply. For example, Green and Red held plays
            // E/B.
            if (AreFretsHeldDown(InputGuitar.Fret.Green, InputGuitar.Fret.Red, input))
            {
                guitarAudio.PlayPowerChord(Audio.Guitar.Note.E, Audio.Guitar.Note.B);
                Text.DisplayMessage("Power Chord (E/B)!!!");
                return true;
            }
            // This uses the frets' bool fields instead of AreFretsHeldDown, but it tests the same
            // exact-pair condition: Green and Yellow held, and the others up.
            if (input.fretGreen && !input.fretRed && input.fretYellow && !input.fretBlue && !input.fretOrange)
            {
                guitarAudio.PlayPowerChord(Audio.Guitar.Note.Fsharp, Audio.Guitar.Note.Csharp);
                Text.DisplayMessage("Power Chord (F#/C#)!!!");
                return true;
            }
            if (!input.fretGreen && input.fretRed && input.fretYellow && !input.fretBlue && !input.fretOrange)
            {
                guitarAudio.PlayPowerChord(Audio.Guitar.Note.Gsharp, Audio.Guitar.Note.Dsharp);
                Text.DisplayMessage("Power Chord (G#/D#)!!!");
                return true;
            }
            if (!input.fretGreen && input.fretRed && !input.fretYellow && input.fretBlue && !input.fretOrange)
            {
                guitarAudio.PlayPowerChord(Audio.Guitar.Note.A, Audio.Guitar.Note.E2);
                Text.DisplayMessage("Power Chord (A/E2)!!!");
                return true;
            }
            if (AreFretsHeldDown(InputGuitar.Fret.Yellow, InputGuitar.Fret.Blue, input))
            {
                guitarAudio.PlayPowerChord(Audio.Guitar.Note.B, Audio.Guitar.Note.Fsharp2);
                Text.DisplayMessage("Power Chord (B/F#2)!!!");
                return true;
            }
            if (AreFretsHeldDown(InputGuitar.Fret.Yellow, InputGuitar.Fret.Orange, input))
            {
                guitarAudio.PlayPowerChord(Audio.Guitar.Note.Csharp, Audio.Guitar.Note.Gsharp2);
                Text.DisplayMessage("Power Chord (C#/G#2)!!!");
                return true;
            }
            if (AreFretsHeldDown(InputGuitar.Fret.Blue, InputGuitar.Fret.Orange, input))
            {
                guitarAudio.PlayPowerChord(Audio.Guitar.Note.Dsharp, Audio.Guitar.Note.Asharp2);
                Text.DisplayMessage("Power Chord (D#/A#2)!!!");
                return true;
            }
            // With no exact two-fret match, Update falls back to CheckSingleNotes.
            return false;
        }

        /// <summary>
        /// Checks for a single note.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="Audio">The audio.</param>
        private static void CheckSingleNotes(InputGuitar input, Audio.Guitar Audio)
        {
            // The highest held fret takes priority, checked from Orange down to Green. For
            // example, Red and Blue held together play Blue's note, B.
            if (input.fretOrange)
            {
                Audio.PlayNote(AssociatedNote(InputGuitar.Fret.Orange));
            }
            else if (input.fretBlue)
            {
                Audio.PlayNote(AssociatedNote(InputGuitar.Fret.Blue));
            }
            else if (input.fretYellow)
            {
                Audio.PlayNote(AssociatedNote(InputGuitar.Fret.Yellow));
            }
            else if (input.fretRed)
            {
                Audio.PlayNote(AssociatedNote(InputGuitar.Fret.Red));
            }
            else if (input.fretGreen)
            {
                Audio.PlayNote(AssociatedNote(InputGuitar.Fret.Green));
            }
            else
            {
                // With no fret held, the open string (E) is played.
                Audio.PlayNote(AssociatedNote(InputGuitar.Fret.Open));
            }
        }

        /// <summary>
        /// Checks the fret releases.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="oldInput">The old input.</param>
        /// <param name="guitarAudio">The guitar audio.</param>
        /// <returns><c>true</c> if a sounding note was stopped, <c>false</c> otherwise.</returns>
        private static bool CheckFretReleases(InputGuitar input, InputGuitar oldInput, Audio.Guitar guitarAudio)
        {
            // stopped records whether any released fret actually silenced a sounding note.
            // stoppedHigher holds the result of the release being processed now.
            bool stopped = false;
            bool stoppedHigher = false;

            // A release is a fret held in oldInput but not in input. Green is the lowest fret, so
            // releasing it has no lower fret to fall back to.
            if (!input.fretGreen && oldInput.fretGreen)
            {
                stopped = guitarAudio.StopNote(AssociatedNote(InputGuitar.Fret.Green));
            }
            if (!input.fretRed && oldInput.fretRed)
            {
                stoppedHigher = guitarAudio.StopNote(AssociatedNote(InputGuitar.Fret.Red));
                // A pull-off: if Red's note was sounding and Green is still held, Green's note
                // takes over.
                if (stoppedHigher && input.fretGreen)
                {
                    guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Green));
                }
                if (stopped || stoppedHigher)
                {
                    stopped = true;
                }
            }
            // Each higher fret's release falls back to the highest fret still held below it.
            // Yellow tries Red, then Green.
            if (!input.fretYellow && oldInput.fretYellow)
            {
                stoppedHigher = guitarAudio.StopNote(AssociatedNote(InputGuitar.Fret.Yellow));
                if (stoppedHigher)
                {
                    if (input.fretRed)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Red));
                    }
                    else if (input.fretGreen)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Green));
                    }
                    stopped = true;
                }
            }
            if (!input.fretBlue && oldInput.fretBlue)
            {
                stoppedHigher = guitarAudio.StopNote(AssociatedNote(InputGuitar.Fret.Blue));
                if (stoppedHigher)
                {
                    if (input.fretYellow)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Yellow));
                    }
                    else if (input.fretRed)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Red));
                    }
                    else if (input.fretGreen)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Green));
                    }
                    stopped = true;
                }
            }
            // Releasing Orange falls back through Blue, Yellow, Red and Green, in that order, and
            // plays the first one still held.
            if (!input.fretOrange && oldInput.fretOrange)
            {
                stoppedHigher = guitarAudio.StopNote(AssociatedNote(InputGuitar.Fret.Orange));
                if (stoppedHigher)
                {
                    if (input.fretBlue)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Blue));
                    }
                    else if (input.fretYellow)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Yellow));
                    }
                    else if (input.fretRed)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Red));
                    }
                    else if (input.fretGreen)
                    {
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Green));
                    }
                    stopped = true;
                }
            }

            // Update uses this value to restart the hammer-on window.
            return stopped;
        }

        /// <summary>
        /// Checks the hammer ons.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="oldInput">The old input.</param>
        /// <param name="guitarAudio">The guitar audio.</param>
        private static void CheckHammerOns(InputGuitar input, InputGuitar oldInput, Audio.Guitar guitarAudio)
        {
            // Only a newly pressed fret that is also the highest fret held triggers a hammer-on.
            // Each else-if steps down one fret only when the higher fret is not held. For example,
            // if Blue is held and Yellow is newly pressed, nothing plays.
            if (input.fretOrange && !oldInput.fretOrange)
            {
                // Stopping everything first leaves only the hammered note sounding.
                guitarAudio.StopAllNotes();
                guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Orange));
            }
            else if (!input.fretOrange)
            {
                if (input.fretBlue && !oldInput.fretBlue)
                {
                    guitarAudio.StopAllNotes();
                    guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Blue));
                }
                else if (!input.fretBlue)
                {
                    if (input.fretYellow && !oldInput.fretYellow)
                    {
                        guitarAudio.StopAllNotes();
                        guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Yellow));
                    }
                    else if (!input.fretYellow)
                    {
                        if (input.fretRed && !oldInput.fretRed)
                        {
                            guitarAudio.StopAllNotes();
                            guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Red));
                        }
                        else if (!input.fretRed)
                        {
                            if (input.fretGreen && !oldInput.fretGreen)
                            {
                                guitarAudio.StopAllNotes();
                                guitarAudio.PlayNote(AssociatedNote(InputGuitar.Fret.Green));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="oldInput">The old input.</param>
        /// <param name="guitarAudio">The guitar audio.</param>
        /// <param name="gameTime">The game time.</param>
        public static void Update(InputGuitar input, InputGuitar oldInput, Audio.Guitar guitarAudio, GameTime gameTime)
        {
            // The pitch is set every frame, whether or not a note is playing.
            CheckWhammyBar(input, guitarAudio);

            // Releases are handled before strums and hammer-ons, so pull-off fallbacks and the
            // window timestamp are settled first.
            bool stopped = CheckFretReleases(input, oldInput, guitarAudio);
            if (stopped)
            {
                // The time is stored in milliseconds, the same unit ActionWindowGood compares
                // against.
                timeOfLastNote = gameTime.TotalGameTime.TotalMilliseconds;
            }

            // A strum counts only on its rising edge. Holding the strum bar does not replay notes
            // each frame.
            if (input.strum && !oldInput.strum)
            {
                // Every note is silenced first, so a strum always replaces whatever was sounding.
                guitarAudio.StopAllNotes();
                bool playedPowerChord = CheckPowerChords(input, guitarAudio);
                if (!playedPowerChord)
                {
                    CheckSingleNotes(input, guitarAudio);
                }
            }
            else if (guitarAudio.IsPlaying() || ActionWindowGood(gameTime))
            {
                // With no new strum, frets can still change the note while audio sounds or shortly
                // after it stopped.
                CheckHammerOns(input, oldInput, guitarAudio);
            }
        }

        /// <summary>
        /// Checks the whammy bar.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="guitarAudio">The guitar audio.</param>
        private static void CheckWhammyBar(InputGuitar input, Audio.Guitar guitarAudio)
        {
            guitarAudio.SetPitch(input.PitchShift);
        }

        /// <summary>
        /// Actions the window good.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <returns><c>true</c> if still within the hammer-on window, <c>false</c> otherwise.</returns>
        private static bool ActionWindowGood(GameTime gameTime)
        {
            // The result is true while the time since the last stopped note is at most the window.
            // For example, with a 100 ms window, a note stopped at 5000 ms and a current time of
            // 5080 ms gives 80 ≤ 100, so the result is true. At 5101 ms the result is false.
            if (gameTime.TotalGameTime.TotalMilliseconds - UpdateGuitar.timeOfLastNote > GameConstants.Instance().HammerOnActionWindow)
            {
                return false;
            }
            return true;
        }
    }
}
