using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CalypsoEngine
{
    public class Audio
    {
        private static AudioEngine audioEngine;
        private static WaveBank waveBank;
        private static SoundBank soundBank;
        private static WaveBank waveBankMusic;
        private static SoundBank soundBankMusic;

        private static Cue voiceCue = null;

        public static void Initialize()
        {
            audioEngine = new AudioEngine(@"Content\Audio\Audio.xgs");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");

            // Opened as a streaming wave bank (offset 0, packet size 4), so music is read while it
            // plays rather than loaded whole.
            waveBankMusic = new WaveBank(audioEngine, @"Content/Audio/Wave Bank Music.xwb", 0,  4);
            soundBankMusic = new SoundBank(audioEngine, @"Content/Audio/Sound Bank Music.xsb");

            // Necessary for XACT to work
            audioEngine.Update();
        }

        // Plays a voice; this is different than the other functions because the voice, 
        // if it is currently being spoken, cannot be interrupted.
        // Also, while another sound that's called will interrupt it if currently being spoken,
        // it will not ruin the flow of that sound itself in return.
        // XNA XACT sounds don't do that; any sound that's called via, say GetCue, will stop the
        // sound if it is currently being played.
        public static void PlayVoice(string cueName)
        {
            // The else-if statement is included in case the cue was previously being played, but now
            // it's currently stopped and was not stopped via the Stop() method.
            // This means it can only be restarted with its play method.
            if (voiceCue == null)
            {
                // A request that arrives while the current voice is playing or paused is dropped,
                // not queued.
                Cue cue = soundBank.GetCue(cueName);
                cue.Play();
                voiceCue = cue;
            }
            else if (voiceCue.IsStopped)
            {
                // A paused voice is neither null nor stopped, so it blocks every new voice until
                // it is resumed and finishes.
                Cue cue = soundBank.GetCue(cueName);
                cue.Play();
                voiceCue = cue;
            }
        }

        public static void PauseVoice()
        {
            if (voiceCue != null)
            {
                if (voiceCue.IsPlaying)
                {
                    voiceCue.Pause();
                }
            }
        }

        public static void ResumeVoice()
        {
            if (voiceCue != null)
            {
                if (voiceCue.IsPaused)
                {
                    voiceCue.Resume();
                }
            }
        }

        /// <summary>
        /// False when no voice has been played yet.
        /// </summary>
        public static bool IsVoicePaused
        {
            get
            {
                if (voiceCue == null) return false;

                return voiceCue.IsPaused;
            }
        }

        /// <summary>
        /// No reference to the cue is kept, so it cannot be paused or stopped. Any exception, such
        /// as one for an unknown cue name, is swallowed and nothing plays.
        /// </summary>
        public static void PlayCue(string cueName, float volume)
        {
            try
            {
                Cue cue = soundBank.GetCue(cueName);
                cue.Play();
            }
            catch
            {
                // Do nothing
            }
        }

        public static void PlayCue(string cueName)
        {
            PlayCue(cueName, 1.0f);
        }   
        
        /// <summary>
        /// Returns the cue unplayed. Returns null if the name is unknown or Initialize has not run,
        /// so callers must check for null.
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

        /// <summary>
        /// Call every frame. The null check lets it run before Initialize.
        /// </summary>
        public static void Update()
        {
            if (audioEngine != null)
            {
                audioEngine.Update();
            }
        }
    }
}
