/*
 * Contract for a recorded song: reports its length, size and emptiness, copies, merges, rewinds
 * and checks whether a time is within the song.
 */
using Microsoft.Xna.Framework;

namespace JamStudio.Recording
{
    public interface ISongSave
    {
        double SongLength { get; }
        int Size { get; }
        bool IsEmpty { get; }
        ISongSave Copy();
        void Merge(ISongSave otherSong);
        void ResetCurrentPosition();
        bool WithinSong(double timeInSeconds);
    }
}
