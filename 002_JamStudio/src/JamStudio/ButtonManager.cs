/*
 * Maps the studio's named actions to fixed gamepad buttons through read-only static properties, so
 * input checks can ask for an action rather than a button. StartPlayback and StopPlayback both
 * return A, and PlaybackAlt and Edit both return Y, so one press satisfies both properties of each
 * pair.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace JamStudio
{
    static class ButtonManager
    {
        public static Buttons Record
        {
            get { return Buttons.X; }
        }
        public static Buttons StartPlayback
        {
            get { return Buttons.A; }
        }
        public static Buttons StopPlayback
        {
            get { return Buttons.A; }
        }
        public static Buttons PlaybackAlt
        {
            get { return Buttons.Y; }
        }
        public static Buttons Edit
        {
            get { return Buttons.Y; }
        }
        public static Buttons VolumeUp
        {
            get { return Buttons.DPadUp; }
        }
        public static Buttons VolumeDown
        {
            get { return Buttons.DPadDown; }
        }
    }
}
