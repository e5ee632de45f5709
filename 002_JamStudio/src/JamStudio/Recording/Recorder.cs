using System.Collections.Generic;

namespace JamStudio.Recording
{
    /// <summary>
    /// records drum sounds
    /// </summary>
    class RecorderDrum
    {
        /// <summary>
        /// song to export
        /// </summary>
        public SongSaveDrum Song { get { return songSave; } }

        /// <summary>
        /// has recorded drum sounds
        /// </summary>
        public bool HasData
        {
            get
            {
                // Mic data is not counted here; Recorder.HasData combines both.
                return (songSave.NotesList.Count > 0);
            }
        }

        /// <summary>
        /// record a drum sound
        /// </summary>
        /// <param name="soundCue">drum sound cue to record</param>
        /// <param name="animation">drum animation to record</param>
        public bool RecordDrumNote(string soundCue, int animation)
        {
            return RecordDrumNote(soundCue, animation, 1.0f);
        }

        /// <summary>
        /// record a drum sound
        /// </summary>
        /// <param name="soundCue">drum sound cue to record</param>
        /// <param name="animation">drum animation to record</param>
        /// <param name="volume">drum sound volume level</param>
        /// <returns>false if not recording</returns>
        public bool RecordDrumNote(string soundCue, int animation, float volume)
        {
            // Notes are timestamped with the shared engine recording clock and dropped while not
            // recording.
            if (CalypsoEngine.Recorder.IsRecording)
            {
                songSave.WriteDrumNote(soundCue, animation, CalypsoEngine.Recorder.GetTime(), volume);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void Clear()
        {
            // clear drum list
            songSave = new SongSaveDrum();
        }

        public void Reset()
        {
            // clear drum list
            songSave = new SongSaveDrum();
        }

        /// <summary>
        /// load from a save
        /// </summary>
        /// <param name="song">song to load</param>
        public void Load(SongSaveDrum song)
        {
            // Stops any recording first so no new notes are written into the loaded song with an
            // unrelated clock.
            Recorder.Stop();
            songSave = song;
        }

        /// <summary>
        /// store drum notes
        /// </summary>
        SongSaveDrum songSave = new SongSaveDrum();
    }

    /// <summary>
    /// Static front for the drum and microphone recorders. Each sub-recorder is used only when its
    /// enabled flag is set; the flags are never changed in the code shown, so drums stay off and
    /// the mic stays on.
    /// </summary>
    class Recorder : CalypsoEngine.Recorder
    {
        public delegate void MicrophoneForceStopEventHandler();
        public static event MicrophoneForceStopEventHandler MicrophoneForceStop;

        static bool micIsEnabled = true;
        static bool drumIsEnabled = false;

        static private RecorderMic recorderMic;
        static private RecorderDrum recorderDrum;

        public static List<int> ReservedTrackIds
        {
            get
            {
                if (recorderMic != null)
                {
                    return recorderMic.ReservedTrackIds;
                }

                // Null until a mic recorder has been created by Clear or Reset.
                return null;
            }
        }

        /// <summary>
        /// returns the song being recorded
        /// </summary>
        public static ISongSave Song
        {
            get
            {
                // When both are enabled the drum song takes precedence.
                if (drumIsEnabled && recorderDrum != null)
                {
                    return recorderDrum.Song;
                }
                else if (micIsEnabled && recorderMic != null)
                {
                    return recorderMic.Song;
                }

                return null;
            }
        }

        /// <summary>
        /// has the recorder recorded any data
        /// </summary>
        public static bool HasData
        {
            get
            {
                bool hasData = false;

                if (drumIsEnabled && recorderDrum != null)
                {
                    hasData = recorderDrum.HasData;
                }

                if (micIsEnabled && recorderMic != null)
                {
                    hasData = hasData || recorderMic.HasData;
                }

                return hasData;
            }
        }
        
        /// <summary>
        /// clear data
        /// </summary>
        public static void Clear()
        {
            if (drumIsEnabled)
            {
                if (recorderDrum != null)
                {
                    recorderDrum.Clear();
                }
                else
                {
                    recorderDrum = new RecorderDrum();
                }
            }

            if (micIsEnabled)
            {
                if (recorderMic != null)
                {
                    recorderMic.Clear();
                }
                else
                {
                    recorderMic = new RecorderMic(OnForceStop);
                }
            }
        }

        /// <summary>
        /// resets to a cleared status
        /// </summary>
        public static void Reset()
        {
            // Recorder.Stop is called rather than the base Stop so the microphone is stopped too.
            if (!CalypsoEngine.Recorder.IsStopped)
            {
                // use method instead of directly for microphone reset logic
                Recorder.Stop();
            }

            if (drumIsEnabled)
            {
                if (recorderDrum != null)
                {
                    recorderDrum.Reset();
                }
                else
                {
                    recorderDrum = new RecorderDrum();
                }
            }

            if (micIsEnabled)
            {
                if (recorderMic != null)
                {
                    recorderMic.Reset();
                }
                else
                {
                    recorderMic = new RecorderMic(OnForceStop);
                }
            }
        }

        /// <summary>
        /// record a drum sound
        /// </summary>
        /// <param name="soundCue">drum sound cue to record</param>
        /// <param name="animation">drum animation to record</param>
        /// <param name="volume">drum volume level</param>
        public static bool RecordDrumNote(string soundCue, int animation, float volume)
        {
            if (drumIsEnabled && recorderDrum != null)
            {
                return recorderDrum.RecordDrumNote(soundCue, animation, volume);
            }

            CalypsoHelper.Text.DisplayMessage("Tried to record drum notes without recorderDrum initialized!");
            return false;
        }

        /// <summary>
        /// pause recording, so that no sound data is recorded or time elapsed
        /// </summary>
        public static bool Pause()
        {
            // check if recordTimer is active and not paused
            if (recordTimer != null && !recordTimer.Paused)
            {
                recordTimer.Pause();

                // recorderMic is dereferenced without a null check, so Clear or Reset must have
                // created it first.
                if (micIsEnabled)
                {
                    recorderMic.Stop();
                }

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// unpause if the recorder was paused
        /// </summary>
        public static bool UnPause()
        {
            // The microphone is restarted even when the timer was not paused, so the result only
            // reflects the timer.
            if (micIsEnabled)
            {
                recorderMic.Start();
            }

            // check if recordTimer is active and paused
            if (recordTimer != null && recordTimer.Paused)
            {
                recordTimer.UnPause();

                return true;
            }
            
            return false;
        }

        public static new void Stop()
        {
            if (micIsEnabled && recorderMic != null)
            {
                recorderMic.Stop();
            }

            // Dropping the timer is what marks the engine recorder as stopped.
            recordTimer = null;
        }

        /// <summary>
        /// Called by the mic recorder when it must stop on its own; it clears the timer before
        /// notifying listeners so they see a stopped recorder.
        /// </summary>
        static void OnForceStop()
        {
            recordTimer = null;

            if (MicrophoneForceStop != null)
            {
                MicrophoneForceStop();
            }
        }
    }
}
