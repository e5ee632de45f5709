/*
 * Plays a microphone recording, a list of 16-bit mono PCM segments placed on a timeline, against
 * the base class's timer. Update, called every frame, moves a cursor (nextSegment) through the
 * song and starts a DynamicSoundEffectInstance for each segment whose start time has passed, then
 * disposes instances whose buffer has finished. Start and UnPause also pick up segments already
 * under way by starting them at a byte offset, and SetTime moves the cursor past those segments so
 * Update does not start them again. GetWaveformData reads the last tenth of a second of each
 * sounding segment for display.
 */
using System;
using System.Collections.Generic;
using CalypsoHelper;
using Microsoft.Xna.Framework.Audio;

namespace JamStudio.Recording
{
    class PlaybackManagerMic : PlaybackManager
    {
        /// <summary>
        /// The sounds that are currently playing psudo-simultaneously.
        /// </summary>
        private List<DynamicSoundEffectInstance> playbackList = new List<DynamicSoundEffectInstance>();

        /// <summary>
        /// The volume between 0 - 1 the clips are played back at.
        /// </summary>
        private float defaultVolume = 1f;

        /// <summary>
        /// This is how many clips will be sent to the display at once.  Default so only 20 sound effect instances are allowed to play.
        /// </summary>
        private const int MaxSimultaneousWaveforms = 20;
        /// <summary>
        /// Cap on live instances in PlaySegment; a segment over it is skipped with a message, not
        /// queued.
        /// </summary>
        private const int MaxSimultaneousSounds = 20;

        /// <summary>
        /// Recording being played; GetNextAudioSegment and ResetCurrentPosition move its internal
        /// read position, which nextSegment follows.
        /// </summary>
        private SongSaveMic songSave;

        /// <summary>
        /// The audio segment that is coming up to play in the future.
        /// </summary>
        private AudioSegment nextSegment;

        public override ISongSave Song { get { return songSave; } }

        /// <summary>
        /// With resetPosition false, the timer and cursor are kept, so a song can be replaced
        /// without moving playback; true rewinds the song's read position and drops the timer and
        /// cursor.
        /// </summary>
        public override void SetSong(ISongSave songSaveP, bool resetPosition)
        {
            songSave = (SongSaveMic)songSaveP;
            if (resetPosition)
            {
                songSave.ResetCurrentPosition();
                time = null;
                nextSegment = null;
            }
        }

        /// <summary>
        /// Rewinds the song and advances nextSegment past every segment that started strictly
        /// before the timer's time, since PlayMidClips handles those; a segment starting exactly
        /// now stays next and is played by Update.
        /// </summary>
        protected override void JumpCurrentNote()
        {
            if (songSave == null)
                songSave = new SongSaveMic();
            else
                songSave.ResetCurrentPosition();

            nextSegment = songSave.GetNextAudioSegment();

            if (nextSegment != null)
                while (nextSegment != null && time.GetTime().TotalSeconds > nextSegment.time)
                    nextSegment = songSave.GetNextAudioSegment();
        }

        public override void SetTime(double timeToSet)
        {
            if (time == null)
                time = new Timer();

            time.Pause();
            // Splits the value into whole seconds and truncated milliseconds, e.g. 12.345 gives 12
            // s and about 345 ms.
            time.Set(new TimeSpan(0, 0, 0, (int)timeToSet, (int)(timeToSet % 1f * 1000f)));
            if (songSave == null)
                songSave = new SongSaveMic();
            JumpCurrentNote();
        }

        /// <summary>
        /// Gets the waveform data for other classes to process.
        /// </summary>
        /// <returns>A list of waveform data for things playing now.</returns>
        public List<byte[]> GetWaveformData()
        {
            List<byte[]> waveformData = new List<byte[]>();

            foreach (AudioSegment currentAudio in songSave.songSegmentList)
            {
                double currentTime = time.GetTime().TotalSeconds;

                // Stops at the first segment starting at or after now, so the scan relies on
                // segments being ordered by start time.
                if (currentAudio.time >= currentTime)
                    break;

                if (currentAudio.EndTime > currentTime && !currentAudio.IsSkipped)
                {
                    // The window is the 0.1 s of audio just before the current position, e.g. at
                    // 44100 Hz it is 2 × 44100 × 0.1 = 8820 bytes.
                    double timePosition = currentTime - currentAudio.time - 0.1;

                    if (timePosition > 0)
                    {
                        // Two bytes per 16-bit mono sample, so a time becomes a byte index as 2 ×
                        // sampleRate × seconds; an odd result is raised by one to land on a sample
                        // boundary.
                        int index = (int)(2 * currentAudio.sampleRate * timePosition);

                        //Magically makes it work.
                        if (index % 2 == 1)
                            index++;

                        byte[] actualSample = new byte[(int)(2 * currentAudio.sampleRate * 0.1)];
                        // Windows that would run past either end of the data are left out.
                        if (index < 0 || index + actualSample.Length > currentAudio.audioData.Length)
                            continue;

                        for (int i = 0; i < actualSample.Length; i++)
                        {
                            actualSample[i] = currentAudio.audioData[index + i];
                        }

                        waveformData.Add(actualSample);

                        if (waveformData.Count > PlaybackManagerMic.MaxSimultaneousWaveforms)
                            break;
                    }
                }
            }

            return waveformData;
        }

        /// <summary>
        /// Plays the audio segment at the given position.
        /// </summary>
        /// <param name="audioSegment">The audio segment you'd like to play.</param>
        /// <param name="offset">The offset in the audio data (for the beginning of playback).</param>
        private void PlaySegment(AudioSegment audioSegment, int offset)
        {
            // Over the cap the segment is not started at all, and Update does not retry it because
            // its cursor has already moved on.
            if (playbackList.Count >= MaxSimultaneousSounds)
            {
                Text.DisplayMessage(string.Format("Maximum simultaneous playback exceeded ({0} sounds).  Track {1} skipped.", MaxSimultaneousSounds, audioSegment.id));
                return;
            }

            DynamicSoundEffectInstance instance = new DynamicSoundEffectInstance(audioSegment.sampleRate, AudioChannels.Mono);
            instance.Volume = this.defaultVolume;

            // The rest of the segment from the offset is submitted as one buffer, so
            // PendingBufferCount reaches 0 when it has played out, which Update uses to dispose
            // the instance.
            instance.SubmitBuffer(audioSegment.audioData, offset, audioSegment.audioData.Length - offset);
            instance.Play();

            playbackList.Add(instance);
        }

        /// <summary>
        /// Starts every unskipped segment that began before now and still has more than 0.1 s to
        /// run, at the byte offset matching how far into it the timer is; e.g. a 22050 Hz segment
        /// that began 1.5 s ago starts at byte 2 × 22050 × 1.5 = 66150.
        /// </summary>
        private void PlayMidClips()
        {
            foreach (AudioSegment audioSegment in songSave.songSegmentList)
            {
                double currentTime = time.GetTime().TotalSeconds;

                if (audioSegment.time >= currentTime)
                    break;

                if (audioSegment.EndTime > currentTime + 0.1 && !audioSegment.IsSkipped)
                {
                    double timeOffset = currentTime - audioSegment.time;
                    int indexOffset = (int)(2 * audioSegment.sampleRate * timeOffset);

                    //Magically makes it work.
                    if (indexOffset % 2 == 1)
                        indexOffset++;

                    PlaySegment(audioSegment, indexOffset);
                }
            }
        }

        public override void Start()
        {
            base.Start();
            PlayMidClips();
        }

        /// <summary>
        /// Stops and disposes every instance; UnPause recreates the sounds from the current time
        /// through PlayMidClips.
        /// </summary>
        public override void Pause()
        {
            base.Pause();
            foreach (DynamicSoundEffectInstance instance in playbackList)
            {
                instance.Stop();
                instance.Dispose();
            }

            playbackList.Clear();
        }

        public override void UnPause()
        {
            base.UnPause();
            if (time != null)
                PlayMidClips();
        }

        public override void Clear()
        {
            songSave = null;
            time = null;
            nextSegment = null;
        }

        /// <summary>
        /// Also applies to instances already playing; later PlaySegment calls use the stored value.
        /// </summary>
        public void SetVolume(float volume)
        {
            defaultVolume = volume;
            foreach (DynamicSoundEffectInstance instance in playbackList)
            {
                instance.Volume = volume;
            }
        }

        /// <summary>
        /// While the timer runs, starts every segment that is due, passing over skipped and
        /// zero-length ones. Once the cursor is exhausted and the timer passes SongLength with
        /// autoStop on, playback either restarts or pauses and unmutes the microphone. Finished
        /// instances are reaped on every call, paused or not.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (time != null && !time.Paused)
            {
                if (nextSegment == null)
                    nextSegment = songSave.GetNextAudioSegment();

                if (nextSegment != null)
                {
                    while (nextSegment != null && nextSegment.IsSkipped)
                    {
                        nextSegment = songSave.GetNextAudioSegment();
                        if (nextSegment == null)
                            break;
                    }

                    // A loop rather than a single check, so several segments due in the same frame
                    // all start.
                    while (nextSegment != null && time.GetTime().TotalSeconds >= nextSegment.time)
                    {
                        if (nextSegment.audioData.Length != 0)
                            PlaySegment(nextSegment, 0);
                        nextSegment = songSave.GetNextAudioSegment();
                    }
                }
                else if (time.GetTime().TotalSeconds >= songSave.SongLength && autoStop)
                {
                    if (SettingsJ.Instance.repeatAtEndOfPlayback)
                    {
                        Start();
                    }
                    else
                    {
                        time.Pause();
                        if (GameConstants.Instance().kinectMode == true)
                        {
                            RecordingEditor.lowerVolume = true;
                        }
                        MicrophoneManager.UnMute();
                    }
                }
            }

            // Backwards loop to safely remove stuff.
            for (int i = playbackList.Count - 1; i >= 0; i--)
            {
                // No pending buffers left means the single submitted buffer has finished playing.
                if (playbackList[i].PendingBufferCount == 0)
                {
                    playbackList[i].Dispose();
                    playbackList.RemoveAt(i);
                }
            }
        }
    }
}
