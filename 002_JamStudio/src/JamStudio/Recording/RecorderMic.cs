/*
 * Records from the microphones into a SongSaveMic. Start notes the recorder time and reserves one
 * track id per microphone. Stop, or a forced stop raised by MicrophoneManager, turns each returned
 * audio buffer into an AudioSegment under the matching reserved id. Start must come before Stop,
 * since WriteData reads startTime and reservedTrackIds.
 */
using System.Collections.Generic;

namespace JamStudio.Recording
{
    class RecorderMic
    {
        public delegate void MicrophoneForceStopEventHandler();
        public event MicrophoneForceStopEventHandler MicrophoneForceStop;

        private SongSaveMic songSave = new SongSaveMic();

        /// <summary>
        /// Subscribes to the static MicrophoneManager force-stop event; OnForceStop writes the data
        /// and then forwards the event to the given handler.
        /// </summary>
        public RecorderMic(MicrophoneForceStopEventHandler microphoneForceStop)
        {
            MicrophoneManager.MicrophoneForceStop += OnForceStop;
            this.MicrophoneForceStop += microphoneForceStop;
        }

        /// <summary>
        /// Clear and Reset both replace the song with an empty one.
        /// </summary>
        public void Clear()
        {
            songSave = new SongSaveMic();
        }

        public void Reset()
        {
            songSave = new SongSaveMic();
        }

        public SongSaveMic Song
        {
            get
            {
                return songSave;
            }
        }

        double startTime;
        List<int> reservedTrackIds;
        public List<int> ReservedTrackIds { get { return reservedTrackIds; } }

        public void Start()
        {
            startTime = CalypsoEngine.Recorder.GetTime().TotalSeconds;
            startTime -= 0.2; // offset so that the source can be heard on the recording

            MicrophoneManager.StartRecording();

            reservedTrackIds = new List<int>();
            for (int i = 0; i < MicrophoneManager.NumMicrophones; i++)
            {
                // Ids are drawn from the editor's current song, not from songSave, and the cast
                // throws if that song is not a SongSaveMic.
                reservedTrackIds.Add(((SongSaveMic)RecordingEditor.Song).GetNextId());
            }
        }

        private void WriteData(List<MicrophoneManager.AudioData> audioDataList)
        {
            // Buffer i is paired with reservedTrackIds[i], so the list may hold no more buffers
            // than the microphone count taken at Start.
            for (int i = 0; i < audioDataList.Count; i++)
            {
                MicrophoneManager.AudioData audioData = audioDataList[i];
                AudioSegment newAudio = new AudioSegment(audioData.Data, audioData.SampleRate, startTime);
                // Because Start subtracts 0.2 s, a recording begun within the first 0.2 s gets a
                // negative start time; the part before zero is dropped and the segment starts at
                // 0.
                if (startTime < 0)
                {
                    newAudio = newAudio.TruncateStart(0);
                }
                newAudio.id = reservedTrackIds[i];
                songSave.Add(newAudio);
            }
        }

        public void Stop()
        {
            List<MicrophoneManager.AudioData> audioDataList = MicrophoneManager.StopRecording();
            WriteData(audioDataList);
        }

        private void OnForceStop(List<MicrophoneManager.AudioData> audioDataList)
        {
            WriteData(audioDataList);
            if (MicrophoneForceStop != null)
            {
                MicrophoneForceStop();
            }
        }

        public bool HasData
        {
            get
            {
                return !songSave.IsEmpty;
            }
        }
    }
}
