/*
 * Adapts gamepad-style input to a drum controller. Face buttons and shoulder buttons each set the
 * Pressed flag of one pad, stick clicks set the two kit-type flags, and thumbstick axes become
 * per-pad volumes. Init sizes the pad array from DrumPadColor and fills each pad's sound cue and
 * animation from the Defaults category of DrumDatabase, in matching order, then clears all flags.
 * ResetButtonPresses clears the flags again, and Copy takes pressed state and cues from another
 * InputDrum.
 */
using System;
using System.Linq;

namespace JamStudio
{
    public class InputDrum : CalypsoEngine.Input
    {
        #region Public Enums
        /// <summary>
        /// Each value is an index into drumPads, so this order must match the order of the Defaults
        /// sounds in the database.
        /// </summary>
        public enum DrumPadColor : int
        {
            Red, Yellow, Blue, OrangeCymbal, Green, KickPedal
        };
        #endregion

        #region DrumPad class

        public class DrumPad
        {
            public bool Pressed;
            public string SoundCue;
            /// <summary>
            /// This is a DrummerCharacter.Drum value cast from the database number and used to pick
            /// which drum the drummer animates.
            /// </summary>
            public DrummerCharacter.Drum Animation;
        }

        DrumPad[] drumPads;
        bool rockBand2Drumkit;
        bool guitarHeroDrumkit;
        #endregion

        public bool RockBand2Drumkit
        {
            get { return rockBand2Drumkit; }
        }

        public bool GuitarHeroDrumkit
        {
            get { return guitarHeroDrumkit; }
        }

        public DrumPad[] DrumPads
        {
            get { return drumPads; }
            set { drumPads = value; }
        }

        #region Analog Mapped vars

        public float redPadVolume = 1.0F;
        public float yellowPadVolume = 1.0F;
        public float bluePadVolume = 1.0F;
        public float greenPadVolume = 1.0F;

        public float GHredPadVolume = 1.0F;
        public float GHbluePadVolume = 1.0F;
        public float GHkickPedalVolume = 1.0F;

        #endregion

        #region Constructor and Init

        public InputDrum()
        {
            Init();
        }

        public override void ResetButtonPresses()
        {
            for (int i = 0; i < drumPads.Length; i++)
            {
                drumPads[i].Pressed = false;
            }

            rockBand2Drumkit = false;
            guitarHeroDrumkit = false;
        }

        public override void Init() 
        {
            #region assert size of drum pads array matches what is in DrumDatabase.xml
            // The public static fields of an enum are its members, so this counts the six colours,
            // and the array length follows the enum.
            int numDefaultSounds = typeof(DrumPadColor).GetFields(System.Reflection.BindingFlags.Public | 
                System.Reflection.BindingFlags.Static).Length;
            drumPads = new DrumPad[numDefaultSounds];

            DrumDatabase db = DrumDatabase.Instance;
            // First throws if no category is named Defaults.
            DrumDatabase.Category category = db.SoundsList.First(c => c.Name == "Defaults");
            if (category.Name != "Defaults")
                throw new Exception("Defaults category not found in drumdatabase.xml");

            // If the database holds a different number of default sounds than DrumPadColor has
            // members, Init throws.
            if (category.Sounds.Count != numDefaultSounds)
                throw new Exception("Error: Number of default sounds in drumdatabase.xml is not equal to number specified in game.");
            #endregion

            #region assign drumdatabase info to the input.drumpads array
            for (int i = 0; i < numDefaultSounds; i++)
            {
                DrumPad pad = new DrumPad();
                pad.SoundCue = category.Sounds[i].Name;
                pad.Animation = (DrummerCharacter.Drum)category.Sounds[i].Animation;
                drumPads[i] = pad;
            }
            #endregion

            ResetButtonPresses();
        }

        public override void Copy(CalypsoEngine.Input inputBasic)
        {
            // The cast throws if another Input type is passed. The loop uses this object's array
            // length, so the source needs at least as many pads.
            InputDrum input = (InputDrum)inputBasic;

            for (int i = 0; i < drumPads.Length; i++)
            {
                drumPads[i].Pressed = input.drumPads[i].Pressed;
                drumPads[i].SoundCue = input.drumPads[i].SoundCue;
            }
        }

        #endregion

        #region Various ToPressed() functions

        public override void ButtonAPressed()
        {
            drumPads[(int)DrumPadColor.Green].Pressed = true;
        }

        public override void ButtonBPressed()
        {
            drumPads[(int)DrumPadColor.Red].Pressed = true;
        }

        public override void ButtonXPressed()
        {
            drumPads[(int)DrumPadColor.Blue].Pressed = true;
        }

        public override void ButtonYPressed()
        {
            drumPads[(int)DrumPadColor.Yellow].Pressed = true;
        }

        public override void ButtonLeftShoulderPressed()
        {
            drumPads[(int)DrumPadColor.KickPedal].Pressed = true;
        }

        public override void ButtonRightShoulderPressed()
        {
            drumPads[(int)DrumPadColor.OrangeCymbal].Pressed = true;
        }

        public override void ButtonStartPressed()
        {
        }

        public override void ButtonBackPressed()
        {
        }

        /// <summary>
        /// The flag stays set until ResetButtonPresses clears it; the right stick click does the
        /// same for RockBand2Drumkit.
        /// </summary>
        public override void ButtonLeftStickPressed()
        {
            guitarHeroDrumkit = true;            
        }

        public override void ButtonRightStickPressed()
        {
            rockBand2Drumkit = true;
        }
        #endregion

        #region Analog Input Functions

        /// <summary>
        /// This inverts the axis: val 0 gives 1.2, val 1 gives 0.2, and val −1 gives 2.2. Setting
        /// boost raises the offset to 1.5.
        /// </summary>
        private float CalcRB2Volume(float val, bool boost)
        {
            if (boost == false)
            {
                return (val * -1f) + 1.2f;
            }
            else
            {
                return (val * -1f) + 1.5f;
            }

        }
        /// <summary>
        /// The scaling is linear: val 0.5 gives 3.0, and a negative val gives a negative volume.
        /// </summary>
        private float CalcGHVolume(float val)
        {

            return (6.0F * val);

        }

        public override void ThumbStickLeftX(float val)
        {
            redPadVolume = CalcRB2Volume(val, false);
        }

        public override void ThumbStickRightX(float val)
        {
            bluePadVolume = CalcRB2Volume(val, false);
            GHbluePadVolume = CalcGHVolume(val);
        }

        /// <summary>
        /// The Y axis is negated before the conversion, so val 1 gives 2.2 for yellow.
        /// GHredPadVolume uses the raw val instead; the right Y axis does the same for green and
        /// the kick pedal.
        /// </summary>
        public override void ThumbStickLeftY(float val)
        {
            yellowPadVolume = CalcRB2Volume(val * -1, false);
            GHredPadVolume = CalcGHVolume(val);
        }

        public override void ThumbStickRightY(float val)
        {
            greenPadVolume = CalcRB2Volume(val * -1f, false);
            GHkickPedalVolume = CalcGHVolume(val);
        }
        #endregion

    }
}
