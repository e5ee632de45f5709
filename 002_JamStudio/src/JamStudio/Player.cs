/*
 * Tracks which instrument a player is set up for and swaps that player's input handling to match.
 * Choosing guitar creates fresh guitar audio, and choosing drums drops it. ChangeInstrument flips
 * between the two.
 */
namespace JamStudio
{
    class Player : CalypsoEngine.PlayerManager.Player
    {
        public enum Instrument
        {
            Guitar,
            Drums
        }
        /// <summary>
        /// Starts at Guitar, the enum's default value, even before SetToGuitar runs, so guitarAudio
        /// can still be null while this reads Guitar.
        /// </summary>
        Instrument instrument;

        public Audio.Guitar guitarAudio;

        public Instrument InstrumentType
        {
            get { return instrument; }
        }

        public void SetToGuitar()
        {
            InputGuitar inputToUse = new InputGuitar();
            InputGuitar inputPrev = new InputGuitar();
            inputToUse.swap = true;
            // A new pair of guitar input objects replaces the current input source, with swap set
            // only on the active one.
            inputSource.ChangeInput(inputToUse, inputPrev);
            guitarAudio = new Audio.Guitar();

            instrument = Instrument.Guitar;
        }

        public void SetToDrums()
        {
            InputDrum inputToUse = new InputDrum();
            InputDrum inputPrev = new InputDrum();
            inputSource.ChangeInput(inputToUse, inputPrev);

            // Cleared so that guitar audio exists only while the player is on guitar.
            guitarAudio = null;
            instrument = Instrument.Drums;
        }

        public void ChangeInstrument()
        {
            // Any value other than Guitar, which here means Drums, switches back to guitar.
            if (instrument == Instrument.Guitar)
                SetToDrums();
            else
                SetToGuitar();
        }
    }
}
