/*
 * Maps gamepad input onto guitar-controller state: five fret flags (plus an Open slot in the
 * enum), a strum flag, swap/exit settings flags and a pitch-shift value taken from the right
 * thumbstick. The button overrides only ever set flags to true, so the flags stay latched until
 * ResetButtonPresses clears them. Copy takes over another InputGuitar's full button state, and
 * Init must run before any fret access because it creates the fret array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CalypsoEngine;

namespace JamStudio
{
    class InputGuitar : Input
    {
        public enum Fret
        {
            Green = 0,
            Red = 1,
            Yellow = 2,
            Blue = 3,
            Orange = 4,
            Open = 5
        };

        public bool strum;
        
        // Settings buttons
        public bool swap;
        public bool exit;

        private bool[] fretList;
        private float pitchShift; // Controler input
        public float PitchShift
        {
            get { return pitchShift; }
        }
        public bool fretGreen { get { return fretList[(int)Fret.Green]; } }
        public bool fretRed { get { return fretList[(int)Fret.Red]; } }
        public bool fretYellow { get { return fretList[(int)Fret.Yellow]; } }
        public bool fretBlue { get { return fretList[(int)Fret.Blue]; } }
        public bool fretOrange { get { return fretList[(int)Fret.Orange]; } }

        public InputGuitar()
        {            
            Init();
        }

        public override void ResetButtonPresses()
        {
            for (int i = 0; i < fretList.Length; i++)
            {
                fretList[i] = false;
            }
            strum = false;

            swap = false;
            exit = false;
        }

        public override void Init()
        {
            // The array size comes from the reflected field count of Fret rather than a fixed
            // number, so adding an enum member grows the array without editing this line.
            int numButtons = typeof(Fret).GetFields().Length;
            fretList = new bool[numButtons];
            ResetButtonPresses();
        }

        public bool IsFretPressed(Fret fret)
        {
            return fretList[(int)fret];
        }

        public override void Copy(Input inputBasic)
        {
            // The cast means Copy only accepts another InputGuitar; any other Input subtype throws
            // InvalidCastException here.
            InputGuitar input = (InputGuitar)inputBasic;
            for (int i = 0; i < fretList.Length; i++)
            {
                // Each slot index is cast back to Fret, so slot order must match the enum's
                // numeric values.
                fretList[i] = input.IsFretPressed((Fret)i);
            }
            strum = input.strum;

            swap = input.swap;
            exit = input.exit;
        }

        public override void ButtonAPressed()
        {
            fretList[(int)Fret.Green] = true;
        }
        public override void ButtonBPressed()
        {
            fretList[(int)Fret.Red] = true;
        }
        public override void ButtonXPressed()
        {
            // X maps to Blue and Y to Yellow, so the face buttons don't follow the fret order.
            fretList[(int)Fret.Blue] = true;
        }
        public override void ButtonYPressed()
        {
            fretList[(int)Fret.Yellow] = true;
        }
        public override void ButtonLeftShoulderPressed()
        {
            fretList[(int)Fret.Orange] = true;
        }
        public override void DPadUpPressed()
        {
            strum = true;
        }
        /// <summary>
        /// Both D-pad directions set the same flag, so up and down strums can't be told apart.
        /// </summary>
        public override void DPadDownPressed()
        {
            strum = true;
        }
        public override void ThumbStickRightX(float val)
        {
            // Maps stick X from -1..1 onto 0..-1: -1 gives 0, 0 gives -0.5 and 1 gives -1. Unlike
            // the button flags, this value is never cleared by ResetButtonPresses.
            pitchShift = -(val + 1) / 2;
        }
        public override void ButtonStartPressed()
        {
            // Do nothing
        }
        public override void ButtonBackPressed()
        {
            exit = true;
        }
    };
}
