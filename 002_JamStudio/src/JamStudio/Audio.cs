/*
 * Wraps the XACT audio engine for the game. Initialize loads the engine, an effects wave/sound
 * bank pair and a music pair into static fields, and every other member reads those fields, so
 * Initialize must run before any cue is played or a Guitar is built. Update must be called
 * regularly to pump the engine. One-shot effects go through PlayCue, which keeps played cues in a
 * bounded queue and disposes them once they stop. Guitar holds one cue per Note, swaps in a fresh
 * cue from the sound bank whenever a note must be replayed, and tracks chord and pitch state
 * across calls.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace JamStudio
{
    class Audio
    {
        /// <summary>
        /// Upper bound on cues held in soundCueQueue; once it is reached, PlayCue stops and
        /// disposes the oldest cue even if that cue is still sounding.
        /// </summary>
        const int MAX_CUE_COUNT = 400;

        private static WaveBank waveBankMusic;
        private static SoundBank soundBankMusic;
        private static AudioEngine audioEngine;
        private static WaveBank waveBank;
        private static SoundBank soundBank;

        /// <summary>
        /// Played one-shot cues in play order, kept so they can be disposed after they stop; the
        /// capacity is preallocated to the bound.
        /// </summary>
        private static Queue<Cue> soundCueQueue = new Queue<Cue>(MAX_CUE_COUNT);

        public static void Initialize()
        {
            audioEngine = new AudioEngine("Content\\Audio\\MyGameAudio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");

            // Load the wave bank at global scope
            waveBankMusic = new WaveBank(audioEngine,
                @"Content/Audio/Wave Bank Music.xwb");

            soundBankMusic = new SoundBank(audioEngine, @"Content/Audio/Sound Bank Music.xsb");

            audioEngine.Update();
        }

        /// <summary>
        /// Plays a named cue from the effects bank with its "Volume" variable set, then trims the
        /// queue. Any exception, such as one from an unknown cue name, is swallowed, so a failed
        /// call plays nothing and reports nothing.
        /// </summary>
        public static void PlayCue(string cueName, float volume)
        {
            try
            {
                Cue cue = soundBank.GetCue(cueName);
                cue.SetVariable("Volume", volume);
                cue.Play();
                soundCueQueue.Enqueue(cue);

                // Peek cannot fail here, because the cue just enqueued keeps the count at one or
                // more.
                Cue peekCue = soundCueQueue.Peek();
                // Only stopped cues at the front are removed. With A stopped, B stopped, C playing
                // and D just added, A and B are dequeued and disposed and the loop stops at C,
                // even if D has already stopped.
                while (soundCueQueue.Count > 0 && peekCue.IsStopped)
                {
                    soundCueQueue.Dequeue();
                    peekCue.Dispose();
                    if (soundCueQueue.Count > 0)
                    {
                        peekCue = soundCueQueue.Peek();
                    }
                }

                // If the queue still holds 400 cues after trimming, its oldest cue is shed and
                // stopped first if it is sounding, so the queue never grows past the bound.
                if (soundCueQueue.Count >= MAX_CUE_COUNT)
                {
                    Cue c = soundCueQueue.Dequeue();
                    if (!c.IsStopped) c.Stop(AudioStopOptions.AsAuthored);
                    c.Dispose();
                }
            }
            catch
            {
            }
        }

        public static void PlayCue(string cueName)
        {
            PlayCue(cueName, 1.0f);
        }

        /// <summary>
        /// Returns a cue from the music bank, or null when the lookup throws, so callers must check
        /// for null.
        /// </summary>
        public static Cue GetMusicCue(string musicCueName)
        {
            try
            {
                return soundBankMusic.GetCue(musicCueName);
            }
            catch
            {
                return null;
            }
        }

        public static void Update()
        {
            audioEngine.Update();
        }

        /// <summary>
        /// Plays distorted guitar notes, with one cached cue per Note value indexed by the enum's
        /// integer value.
        /// </summary>
        public class Guitar
        {
            /// <summary>
            /// Set by PlayPowerChord so that the next StopNote stops every note instead of one.
            /// </summary>
            private bool powerChordPlaying = false;
            private bool isPlaying = false;
            private Cue[] cueList;
            /// <summary>
            /// Cleared during PlayPowerChord so that the two notes of a chord show no per-note text
            /// message.
            /// </summary>
            private bool textDisplay = true;
            /// <summary>
            /// Last pitch passed to SetPitch. Reset reapplies it to replacement cues, and it stays
            /// null until SetPitch is first called.
            /// </summary>
            private float? currentPitch = null;

            public Guitar()
            {
                // The array length is the count of public static fields of Note, which are its
                // enum values, so every value from E to Asharp2 gets a slot.
                cueList = new Cue[typeof(Note).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Length];
                Note allNotes;
                Cue cue;
                foreach (System.Reflection.FieldInfo note in typeof(Note).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                {
                    // The argument is ignored for a static field; the value read is the enum
                    // constant itself.
                    allNotes = (Note)note.GetValue(Note.E);
                    cue = SetCue(allNotes);
                    cueList[(int)allNotes] = cue;
                }
            }

            /// <summary>
            /// Maps each Note to its cue name in the effects bank. Any value not matched by an
            /// earlier branch, Asharp2 here, falls to the last branch.
            /// </summary>
            private Cue SetCue(Note note)
            {
                if (note == Note.E)
                {
                    return soundBank.GetCue("Rock Distort E");
                }
                else if (note == Note.F)
                {
                    return soundBank.GetCue("Rock Distort F");
                }
                else if (note == Note.Fsharp)
                {
                    return soundBank.GetCue("Rock Distort F# 2");
                }
                else if (note == Note.G)
                {
                    return soundBank.GetCue("Rock Distort G");
                }
                else if (note == Note.Gsharp)
                {
                    return soundBank.GetCue("Rock Distort G# 2");
                }
                else if (note == Note.A)
                {
                    return soundBank.GetCue("Rock Distort A");
                }
                else if (note == Note.B)
                {
                    return soundBank.GetCue("Rock Distort B");
                }
                else if (note == Note.C)
                {
                    return soundBank.GetCue("Rock Distort C");
                }
                else if (note == Note.Csharp)
                {
                    return soundBank.GetCue("Rock Distort C# 2");
                }
                else if (note == Note.Dsharp)
                {
                    return soundBank.GetCue("Rock Distort D# 2");
                }
                else if (note == Note.E2)
                {
                    return soundBank.GetCue("Rock Distort High E");
                }
                else if (note == Note.Fsharp2)
                {
                    return soundBank.GetCue("Rock Distort high F# 2");
                }
                else if (note == Note.Gsharp2)
                {
                    return soundBank.GetCue("Rock Distort high G# 2");
                }
                else
                {
                    return soundBank.GetCue("Rock Distort high A# 2");
                }
            }

            public bool IsPlaying()
            {
                return isPlaying;
            }

            /// <summary>
            /// Plays both notes with text messages suppressed, then marks a chord as playing so
            /// that the next StopNote call silences all notes.
            /// </summary>
            public void PlayPowerChord(Note note1, Note note2)
            {
                textDisplay = false;
                PlayNote(note1);
                PlayNote(note2);
                textDisplay = true;
                powerChordPlaying = true;
                isPlaying = true;
            }


            private Cue GetCue(Note note)
            {
                return cueList[(int)note];
            }


            /// <summary>
            /// Replaces the cached cue for a note with a new cue of the same name, then carries the
            /// current pitch over to it.
            /// </summary>
            private void Reset(Note note)
            {
                cueList[(int)note] = soundBank.GetCue(cueList[(int)note].Name);
                if (currentPitch.HasValue) cueList[(int)note].SetVariable("Pitch", currentPitch.Value);
            }

            /// <summary>
            /// Plays a prepared cue directly. A cue that is sounding is stopped first, and a
            /// stopped or stopping cue is used as is; either one is then replaced by Reset before
            /// the call recurses to play the fresh cue. A cue in any other state, such as one still
            /// preparing, is left alone and nothing plays.
            /// </summary>
            public void PlayNote(Note note)
            {
                Cue cue = GetCue(note);
                if (cue.IsPrepared)
                {
                    cue.Play();
                    isPlaying = true;
                    if (textDisplay) CalypsoHelper.Text.DisplayMessage(note.ToString());
                }
                else {
                    if (cue.IsPlaying)
                    {
                        StopNote(note);
                        Reset(note);
                        PlayNote(note);
                    }
                    else if (cue.IsStopped || cue.IsStopping)
                    {
                        Reset(note);
                        PlayNote(note);
                    }
                }
            }

            /// <summary>
            /// Returns true when something was stopped. During a chord the flag is cleared before
            /// StopAllNotes runs, which matters because StopAllNotes calls back into StopNote and
            /// would otherwise keep entering this branch.
            /// </summary>
            public bool StopNote(Note note)
            {
                if (powerChordPlaying)
                {
                    powerChordPlaying = false;
                    StopAllNotes();
                    return true;
                }
                Cue cue = GetCue(note);
                if (cue.IsPlaying)
                {
                    cue.Stop(AudioStopOptions.AsAuthored);
                    // isPlaying is cleared when any single note is stopped, even if other notes
                    // are still sounding.
                    isPlaying = false;
                    return true;
                }
                return false;
            }

            public void StopAllNotes()
            {
                Note allNotes;
                foreach (System.Reflection.FieldInfo note in typeof(Note).GetFields())
                {
                    allNotes = (Note)note.GetValue(Note.E);
                    StopNote(allNotes);
                }
            }
            
            /// <summary>
            /// Sets the "Pitch" variable on every cached cue and remembers the value for cues
            /// created later by Reset.
            /// </summary>
            public void SetPitch(float pitch)
            {
                currentPitch = pitch;
                foreach (Cue c in cueList)
                {
                    c.SetVariable("Pitch", pitch);
                }
            }

            public enum Note
            {
                E, F, Fsharp, G, Gsharp, A, B, C, Csharp, Dsharp,
                E2, Fsharp2, Gsharp2, Asharp2
            }
        }
    }
}
