using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using System.Linq;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace JamStudio
{
    /// <summary>
    /// A wrapper class for Xna.Microphone, adding live playback capabilities and an interface simplified for this game.
    /// </summary>
    class MicrophoneWrapper
    {
        /// <summary>
        /// Invoked when the microphone is stopped due to an unforeseen exception, or due to reaching a maximum record threshold.
        /// </summary>
        /// <param name="audioData"></param>
        /// <param name="sampleRate"></param>
        public delegate void MicrophoneForceStopEventHandler(byte[] audioData, int sampleRate);
        /// <summary>
        /// Raised from ProcessBuffer after StopRecording has already run, so subscribers get the
        /// finished audio and recording is already false.
        /// </summary>
        public event MicrophoneForceStopEventHandler MicrophoneForceStop;

        // the max value of audioFeed.Count * audioFeedLength.  
        // the processing time of stitching together the buffers is linear-time so a longer time limit will freeze the game for longer

        private const int audioFeedMax = 128000000; // maximum length of audioFeed, in bytes

        private Microsoft.Xna.Framework.Audio.Microphone microphone;
        private byte[] micSamples;
        private int micSamplesFilled;
        private List<byte[]> audioFeed;
        private int audioFeedPosition;
        /// <summary>
        /// Size of one slice of audioFeed: five minutes of audio at the microphone's own sample
        /// rate, so the byte count differs between microphones.
        /// </summary>
        private int audioFeedLength
        {
            get
            {
                return microphone.GetSampleSizeInBytes(TimeSpan.FromMinutes(5));
            }
        }

        public byte[] MicSamples
        {
            get { return micSamples; }
        }

        private float audioBoost; // adds gain multiplier to some headsets

        private DynamicSoundEffectInstance dynamicSound;

        private bool recording = false; // whether microphone wrapper is recording mic input filtered out by the project
        public bool IsRecording
        {
            get { return recording; }
        }

        /// <summary>
        /// Discards any earlier recording and starts over with a single empty slice; the slice is
        /// allocated here, before the next BufferReady can write to it.
        /// </summary>
        public void StartRecording()
        {
            microphone.Start();
            audioFeed.Clear();
            audioFeed.Add(new byte[audioFeedLength]);
            audioFeedPosition = 0;
            recording = true;
        }

        /// <summary>
        /// Stitches together the microphone buffers in audioFeed and return it as one byte array.
        /// </summary>
        private byte[] ProcessRecording()
        {
            // Joins every slice and then cuts the last one back to the bytes actually written, so
            // the result is never longer than what was recorded.
            List<byte> musicFile = audioFeed[0].ToList();

            for (int i = 1; i < audioFeed.Count; i++)
            {
                musicFile = musicFile.Concat(audioFeed[i].ToList()).ToList();
            }

            // Bytes written in all: every full slice plus the position in the last one. Example:
            // with 3 slices of L bytes and position 500, the length is 2 * L + 500.
            int barePosition = (audioFeed.Count - 1) * (audioFeedLength) + audioFeedPosition;

            musicFile.RemoveRange(barePosition, musicFile.Count - barePosition);

            // A message is shown only when more than one slice was joined.
            if (audioFeed.Count > 1)
            {
                Text.DisplayMessage("PROCESSING COMPLETE");
            }

            return musicFile.ToArray();
        }

        /// <summary>
        /// Stop recording, as well as stopping microphone input, and return recorded audio.
        /// </summary>
        /// <returns></returns>
        public byte[] StopRecording()
        {
            // Stopping a microphone that is no longer connected throws; the audio gathered so far
            // is still processed and returned.
            try
            {
                microphone.Stop();
            }
            catch (NoMicrophoneConnectedException)
            {
                Text.DisplayMessage("Microphone was disconnected during record.");
            }

            // Cleared before processing so that a BufferReady arriving afterwards no longer writes
            // into audioFeed.
            recording = false;

            // done saving the record

            byte[] retVal = ProcessRecording();

            // resume live playback of mic source

            try
            {
                // Started again so live monitoring keeps running after the recording ends.
                microphone.Start();
            }
            catch (NoMicrophoneConnectedException)
            {
                Text.DisplayMessage("Microphone not connected.");
            }

            return retVal;
        }

        public int SampleRate
        {
            get { return microphone.SampleRate; }
        }

        /// <summary>
        /// The microphone's activity state: true if it's active, false if it's not or disconnected, used for menu options
        /// that toggle the mic on/off.
        /// </summary>
        public bool IsActive
        {
            get
            {
                try
                {
                    return microphone.State == MicrophoneState.Started;
                }
                catch (NoMicrophoneConnectedException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns false when headset is not plugged in.  Use to check activity state of instrument.
        /// If Microphone is not active but it checks out as connected, it's a quiet instrument (flute, sax) and should probably work fine.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    // Only reading State matters here: the read throws when no microphone is
                    // connected.
                    MicrophoneState state = microphone.State;
                    return true;
                }
                catch (NoMicrophoneConnectedException)
                {
                    return false;
                }
            }
        }

        public MicrophoneWrapper(Microsoft.Xna.Framework.Audio.Microphone microphone)
        {
            this.microphone = microphone;

            // audioBoost stays 0 unless both conditions hold, and ProcessBuffer then skips the
            // gain loop.
            if (microphone.IsHeadset && SettingsJ.Instance.audioBoostEnabled)
            {
                audioBoost = 1;
            }

            try
            {
                // Buffers of 100 ms; micSamples is sized to one buffer, and every BufferReady
                // fills exactly that many bytes.
                microphone.BufferDuration = TimeSpan.FromMilliseconds(100);
                microphone.BufferReady += new EventHandler<EventArgs>(BufferReady);
                micSamples = new byte[microphone.GetSampleSizeInBytes(microphone.BufferDuration)];

                // will play back as user records

                audioFeed = new List<byte[]>();
                audioFeed.Add(new byte[audioFeedLength]);
                // Mono at the microphone's rate, so submitted buffers play back unchanged as the
                // user records.
                dynamicSound = new DynamicSoundEffectInstance(microphone.SampleRate, Microsoft.Xna.Framework.Audio.AudioChannels.Mono);

                dynamicSound.Play();              
                microphone.Start();
            }
            catch (NoMicrophoneConnectedException)
            {
                Text.DisplayMessage("ERROR: Microphone disconnected during initialization.");
            }
        }

        public void Dispose()
        {
            // Detaches the handler; the instance stays registered and receives buffers until this
            // is called.
            microphone.BufferReady -= new EventHandler<EventArgs>(BufferReady);
        }

        /// <summary>
        /// Starts the Microphone.  Returns true if successful start, false if microphone is empty or unconnected.
        /// </summary>
        public bool Start()
        {
            try
            {
                microphone.Start();
            }
            catch (NoMicrophoneConnectedException)
            {
                // Any other failure also returns false, but with a notification that the title
                // must be restarted.
                return false;
            }
            catch (Exception)
            {
                // failing at this point indicates that something with the XNA framework is broken
                // this happens sometimes when the headset is disconnected at the wrong time ... it's a sneaky bug

                ScreenManager.AddNotificationBoxS("ERROR:\n\nThe microphone failed to initialize.\nThis is possibly due to it being disconnected\nwhile active.\n\nThe title must be restarted to use this\nmicrophone again.  Thank you.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops the microphone.  Returns false if the Microphone is not there... (Does not touch this.recording member).
        /// </summary>
        public bool Stop()
        {
            try
            {
                microphone.Stop();
            }
            catch (NoMicrophoneConnectedException)
            {
                return false;
            }

            return true;
        }

        public bool Is(Microsoft.Xna.Framework.Audio.Microphone microphone)
        {
            return this.microphone == microphone;
        }

        /// <summary>
        /// Sets volume in range [0.0, 1.0] for monitoring microphone.  Does not change recording.
        /// </summary>
        public void SetPlaybackVolume(float volume)
        {
            dynamicSound.Volume = volume; // for monitoring input
        }

        /// <summary>
        /// Start or stop the microphone depending on current state.
        /// </summary>
        /// <returns>New active state (active = true, not active = false).</returns>
        public bool FlipState()
        {
            if (IsActive)
            {
                // Stop returns true on success; the result reports the state after stopping.
                Stop();
                return IsActive;
            }
            
            return Start(); // true = active
        }

        /// <summary>
        /// Reads the raw microphone data.  Adds samples to recording and submits
        /// buffer for live playback.
        /// </summary>
        private void BufferReady(object sender, EventArgs e)
        {
            try
            {
                // MonoGame raises BufferReady before a whole buffer is captured, so the data is
                // gathered until micSamples is full; ProcessBuffer relies on the whole array
                // holding fresh data.
                micSamplesFilled += microphone.GetData(micSamples, micSamplesFilled, micSamples.Length - micSamplesFilled);
                if (micSamplesFilled < micSamples.Length)
                    return;
                micSamplesFilled = 0;
                ProcessBuffer();
            }
            catch (NoMicrophoneConnectedException)
            {
                // this occurs if the microphone is disconnected

                Text.DisplayMessage("ERROR: Microphone disconnected.");
            }
        }

        private void ProcessBuffer()
        {
            // gains

            if (audioBoost != 0 && !GameConstants.Instance().kinectMode &&
                SettingsJ.Instance.audioBoostEnabled && microphone.IsHeadset)
            {
                for (int i = 0; i + 1 < micSamples.Length; i += 2)
                {
                    // Samples are 16-bit little-endian; the gain is applied per sample and clamped
                    // to the 16-bit range.
                    int sample = (short)(micSamples[i] | (micSamples[i + 1] << 8));
                    sample += (int)(sample * audioBoost);
                    sample = Math.Max(short.MinValue, Math.Min(short.MaxValue, sample));
                    micSamples[i] = (byte)sample;
                    micSamples[i + 1] = (byte)(sample >> 8);
                }
            }

            // record ...

            if (recording)
            {
                for (int i = 0; i < micSamples.Length; i++)
                {
                    // Never overflows within a slice as long as the slice length is a whole
                    // multiple of the buffer size, since the position is only checked after a full
                    // buffer is copied.
                    audioFeed[audioFeed.Count - 1][audioFeedPosition] = micSamples[i];
                    audioFeedPosition++;
                }

                // A full slice is followed by a new one only when both the memory check and the
                // byte cap allow it; otherwise recording is stopped and the audio is handed to
                // MicrophoneForceStop.
                if (audioFeedPosition >= audioFeedLength)
                {
                    // reached the next buffer slice

                    if (!MemoryManager.WillBeCritical((audioFeed.Count + 1) * audioFeedLength))
                    {
                        if ((audioFeed.Count + 1) * audioFeedLength < audioFeedMax)
                        {
                            audioFeed.Add(new byte[audioFeedLength]);
                            audioFeedPosition = 0;
                        }
                        else
                        {
                            // to prevent the project file from becoming too big

                            byte[] saveSample = StopRecording();

                            if (MicrophoneForceStop != null)
                                MicrophoneForceStop(saveSample, this.SampleRate);

                            // One byte is counted per sample. Example: 128000000 / 16000 / 60
                            // gives 133 minutes.
                            int maxMinutes = (int)((double)audioFeedMax / SampleRate / 60);

                            ScreenManager.AddNotificationBoxS("Maximum recording length reached.\nYou can only record up to " + maxMinutes.ToString() + " minutes with this microphone.");
                        }
                    }
                    else
                    {
                        // not enough memory

                        byte[] saveSample = StopRecording();

                        if (MicrophoneForceStop != null)
                            MicrophoneForceStop(saveSample, this.SampleRate);

                        // Displayed after MicrophoneForceStop has run, so notifications raised by
                        // handlers appear first.
                        FunctionsJ.DisplayOutOfMemory();                       
                    }
                }

            }

            // monitoring just submits buffers

            if (!Recorder.IsRecording || SettingsJ.Instance.micPlaybackDuringRecording)
                this.dynamicSound.SubmitBuffer(micSamples);
        }        
    }
}
