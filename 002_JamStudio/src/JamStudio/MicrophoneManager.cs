/*
 * Keeps a static list of MicrophoneWrapper objects and passes recording, volume and mute calls on
 * to each of them. FlipState is the entry point: it toggles the wrapper already tied to the given
 * Microphone, or registers a new one and subscribes to its force-stop event. When a wrapper forces
 * a stop, the manager stops every wrapper still recording and raises its own MicrophoneForceStop
 * with all captured buffers. DeleteInactiveMicrophones disposes and drops wrappers that are not
 * active.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace JamStudio
{
    internal static class MicrophoneManager
    {
        /// <summary>
        /// One captured buffer together with the sample rate needed to interpret it.
        /// </summary>
        public struct AudioData
        {
            public byte[] Data;
            public int SampleRate;

            public AudioData(byte[] data, int sampleRate)
            {
                Data = data;
                SampleRate = sampleRate;
            }
        }

        public delegate void MicrophoneForceStopEventHandler(List<AudioData> audioDataList);
        public static event MicrophoneForceStopEventHandler MicrophoneForceStop;

        private static List<MicrophoneWrapper> microphoneList = new List<MicrophoneWrapper>();

        /// <summary>
        /// Returns the list field itself rather than a copy, so callers see and can change what the
        /// manager iterates.
        /// </summary>
        public static List<MicrophoneWrapper> MicrophoneList
        {
            get
            {
                return microphoneList;
            }
        }

        public static int NumMicrophones
        {
            get
            {
                return microphoneList.Count;
            }
        }

        /// <summary>
        /// For a known microphone, this returns the wrapper's own FlipState result. A new wrapper
        /// is added and reported as true without calling its FlipState. Under critical memory no
        /// wrapper is created, an out-of-memory notice is shown and false is returned.
        /// </summary>
        public static bool FlipState(Microphone microphone)
        {
            foreach (MicrophoneWrapper microphoneWrapper in microphoneList)
            {
                if (microphoneWrapper.Is(microphone))
                {
                    return microphoneWrapper.FlipState();
                }
            }


            if (!CalypsoEngine.MemoryManager.IsCritical)
            {
                MicrophoneWrapper newMicrophoneWrapper = new MicrophoneWrapper(microphone);
                newMicrophoneWrapper.MicrophoneForceStop += new MicrophoneWrapper.MicrophoneForceStopEventHandler(OnForceStop);
                microphoneList.Add(newMicrophoneWrapper);
                return true;
            }
            else
            {
                FunctionsJ.DisplayOutOfMemory();
                return false;
            }
        }

        /// <summary>
        /// Gathers buffers from every wrapper still reporting IsRecording, then appends the buffer
        /// handed over by the wrapper that forced the stop, so that one comes last. Nothing is
        /// raised if no handler is attached.
        /// </summary>
        private static void OnForceStop(byte[] audioData, int sampleRate)
        {
            List<AudioData> audioDataList = StopRecording();
            audioDataList.Add(new AudioData(audioData, sampleRate));
            if (MicrophoneForceStop != null)
                MicrophoneForceStop(audioDataList);
        }

        public static bool HasMicrophones
        {
            get
            {
                return microphoneList.Count > 0;
            }
        }

        public static bool HasActiveMicrophones
        {
            get
            {
                foreach (MicrophoneWrapper microphoneWrapper in microphoneList)
                {
                    if(microphoneWrapper.IsActive)
                        return true;
                }
                return false;
            }
        }

        public static bool HasConnectedMicrophones
        {
            get
            {
                foreach (MicrophoneWrapper microphoneWrapper in microphoneList)
                {
                    if(microphoneWrapper.IsConnected)
                        return true;
                }
                return false;
            }
        }

        public static void DeleteInactiveMicrophones()
        {
            // Walks backward so that RemoveAt does not shift items not yet visited. Detaching with
            // a new delegate instance works because delegate removal matches on target and method.
            for (int i = microphoneList.Count - 1; i >= 0; i--)
            {
                if (!microphoneList[i].IsActive)
                {
                    microphoneList[i].MicrophoneForceStop -= new MicrophoneWrapper.MicrophoneForceStopEventHandler(OnForceStop);
                    microphoneList[i].Dispose();
                    microphoneList.RemoveAt(i);
                }
            }
        }

        public static void StartRecording()
        {
            foreach (MicrophoneWrapper microphoneWrapper in microphoneList)
            {
                microphoneWrapper.StartRecording();
            }
        }

        /// <summary>
        /// Only wrappers that report IsRecording contribute; with none recording, an empty list is
        /// returned.
        /// </summary>
        public static List<AudioData> StopRecording()
        {
            List<AudioData> audioDataList = new List<AudioData>();
            foreach (MicrophoneWrapper microphoneWrapper in microphoneList)
            {
                if (microphoneWrapper.IsRecording)
                {
                    AudioData audioData;
                    audioData.Data = microphoneWrapper.StopRecording();
                    audioData.SampleRate = microphoneWrapper.SampleRate;
                    audioDataList.Add(audioData);
                }
            }

            return audioDataList;
        }

        public static void SetVolume(float volume)
        {
            foreach (MicrophoneWrapper microphoneWrapper in microphoneList)
            {
                microphoneWrapper.SetPlaybackVolume(volume);
            }
        }

        /// <summary>
        /// Mute calls Stop and UnMute calls Start on every wrapper, active or not.
        /// </summary>
        public static void Mute()
        {
            foreach (MicrophoneWrapper microphoneWrapper in microphoneList)
            {
                microphoneWrapper.Stop();
            }
        }

        public static void UnMute()
        {
            foreach (MicrophoneWrapper microphoneWrapper in microphoneList)
            {
                microphoneWrapper.Start();
            }
        }
    }
}
