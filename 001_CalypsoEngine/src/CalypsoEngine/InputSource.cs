/*
 * Turns either a gamepad or the keyboard into calls on a shared Input object, so one component can
 * read players from mixed devices. Init records the source and the Input pair, which belong to the
 * caller. Each GetInput clears the previous presses and refills that same Input from the device,
 * and Flip copies it into oldInput so the next frame can compare the two. Keyboard mode builds a
 * key list indexed by Button value, defaults five buttons, and lets ConfigureKeyboard remap any of
 * them; switching to gamepad drops that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Reflection;

namespace CalypsoEngine
{
    /// <summary>
    /// We want the Game Component object in charge of getting input from
    /// the gamepad (and treating it like a digital pad) to be an object that
    /// can mix and match how it gets it's input, which is handy for local
    /// multiplayer where there weren't enough gamepads plugged in.  Prime example:
    /// Multiple keyboards.
    /// </summary>
    public class InputSource
    {
        /// <summary>
        /// GetInput reads any value other than GamePad from the keyboard.
        /// </summary>
        public enum InputSourceType { Keyboard, GamePad };
        InputSourceType inputSourceType;
        /// <summary>
        /// For a gamepad this is cast to PlayerIndex, so it must be 0 to 3; keyboard reading
        /// ignores it.
        /// </summary>
        int inputNum;
        public Input input;
        public Input oldInput;

        /// <summary>
        /// Values double as indexes into keyMapping, so their order fixes the list layout.
        /// </summary>
        public enum Button { 
            dPadUp,			///< The 'd' pad up.
            dPadDown,		///< The 'd' pad down.
            A,				///< A button.
            B,				///< The b.
            X,				///< The x.
            Y,				///< The y.
            LB,				///< The lb.
            RB,
            Start,			///< The start.
            Back,           ///< The back.
            LS,				///< The ls.
            RS				///< The rs.
    
        }; 
        /// <summary>
        /// The only initializer that sets oldInput, which Flip requires.
        /// </summary>
        public void Init(InputSourceType type, int inputNumber, Input input, Input oldInput)
        {
            this.oldInput = oldInput;
            Init(type, inputNumber, input);
        }

        private void Init(InputSourceType type, int inputNumber, Input input)
        {
            this.input = input;
            SetSource(type, inputNumber);
        }

        public void SetSource(InputSourceType type, int inputNumber)
        {
            inputNum = inputNumber;
            ChangeType(type);
        }

        /// <summary>
        /// Keyboard resets the defaults on an existing list, while GamePad discards it, so custom
        /// keys do not survive a trip through gamepad mode.
        /// </summary>
        public void ChangeType(InputSourceType type)
        {
            inputSourceType = type;
            if (type == InputSourceType.Keyboard)
            {
                SetKeyboardToDefault();
            }
            else if (type == InputSourceType.GamePad)
            {
                keyMapping = null;
            }
        }

        public void ChangeInput(Input newInput, Input newOldInput)
        {
            input = newInput;
            oldInput = newOldInput;
        }

        public void Flip()
        {
            if (oldInput == null)
            {
                throw new Exception("oldInput still null!  Use the other initializer!");
            }
            // Copies rather than swaps, so input and oldInput stay the same two objects the caller
            // passed in.
            oldInput.Copy(input);
        }

        Input GetGamePadInput()
        {
            GamePadState gpState = GamePad.GetState((PlayerIndex)inputNum);
            // Presses are cleared before reading so a button released since the last poll no
            // longer counts; with the pad disconnected this reset is all that happens.
            input.ResetButtonPresses();

            if (gpState.IsConnected)
            {
                input.ThumbStickLeftX(gpState.ThumbSticks.Left.X);
                input.ThumbStickRightX(gpState.ThumbSticks.Right.X);
                input.ThumbStickLeftY(gpState.ThumbSticks.Left.Y);
                input.ThumbStickRightY(gpState.ThumbSticks.Right.Y);

                if (gpState.DPad.Up == ButtonState.Pressed)
                {
                    input.DPadUpPressed();
                }
                if (gpState.DPad.Down == ButtonState.Pressed)
                {
                    input.DPadDownPressed();
                }
                if (gpState.Buttons.A == ButtonState.Pressed)
                {
                    input.ButtonAPressed();
                }
                if (gpState.Buttons.B == ButtonState.Pressed)
                {
                    input.ButtonBPressed();
                }
                if (gpState.Buttons.X == ButtonState.Pressed)
                {
                    input.ButtonXPressed();
                }
                if (gpState.Buttons.Y == ButtonState.Pressed)
                {
                    input.ButtonYPressed();
                }
                if (gpState.Buttons.Start == ButtonState.Pressed)
                {
                    input.ButtonStartPressed();
                }
                if (gpState.Buttons.Back == ButtonState.Pressed)
                {
                    input.ButtonBackPressed();
                }
                if (gpState.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    input.ButtonLeftShoulderPressed();
                }
                if (gpState.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    input.ButtonRightShoulderPressed();
                }
                if (gpState.Buttons.LeftStick == ButtonState.Pressed)
                {
                    input.ButtonLeftStickPressed();
                }
                if (gpState.Buttons.RightStick == ButtonState.Pressed)
                {
                    input.ButtonRightStickPressed();
                }

                input.TriggerRight(gpState.Triggers.Right);
                input.TriggerLeft(gpState.Triggers.Left);
            }

            // Returns the same shared Input object every call, not a snapshot.
            return input;
        }



        // allows us to redo the key mappings for any button
        // to something completely new
        public void ConfigureKeyboard(Button button, Keys key)
        {
            // Needs a keyboard source, since gamepad mode sets keyMapping to null.
            keyMapping[(int)button] = key;
        }

        private void SetKeyboardToDefault()
        {
            // Built once; on later calls only the five defaults below are reassigned, so custom
            // keys for other buttons remain.
            if (keyMapping == null)
            {
                keyMapping = new List<Keys>();
                // One Keys.None slot per reflected field of Button, giving every Button value an
                // index.
                FieldInfo[] fields = typeof(Button).GetFields();
                foreach (FieldInfo field in fields)
                {
                    keyMapping.Add(Keys.None);
                }
            }

            // this is the default, most common key layout
            keyMapping[(int)Button.dPadUp] = Keys.Up;
            keyMapping[(int)Button.dPadDown] = Keys.Down;
            keyMapping[(int)Button.A] = Keys.LeftControl;
            keyMapping[(int)Button.Start] = Keys.Space;
            keyMapping[(int)Button.Back] = Keys.Escape;
        }

        List<Keys> keyMapping;
        private Input GetKeyboardInput()
        {
            KeyboardState kbState = Keyboard.GetState();
            input.ResetButtonPresses();

            // Arrow keys are hardwired on top of the mapping: with defaults, holding Up both sets
            // the right trigger to 1 and presses dPadUp through the loop below.
            if (kbState.IsKeyDown(Keys.Up))
            {
                input.TriggerRight(1);
            }
            if (kbState.IsKeyDown(Keys.Down))
            {
                input.TriggerLeft(1);
            }
            if (kbState.IsKeyDown(Keys.Right))
            {
                input.ThumbStickLeftX(1);
            }
            // Tested after Right, so with both held the last left-stick X call made is -1.
            if (kbState.IsKeyDown(Keys.Left))
            {
                input.ThumbStickLeftX(-1);
            }

            // designing a parallel between keyMappings and PressButton calls
            // we can track the ButtonPressed and Released functionality from
            // XNA itself using a mapping key list
            FieldInfo[] fields = typeof(Button).GetFields();
            Button button;
            foreach (FieldInfo field in fields)
            {
                // The argument is ignored when the field is static, as enum constants are.
                button = (Button)field.GetValue(Button.dPadUp);
                // A button counts as pressed when its mapped key is down.
                if (kbState.IsKeyDown(keyMapping[(int)button]))
                {
                    input.ButtonPressed(button);
                }
            }

            return input;
        }

        public Input GetInput()
        {
            // Dispatches on the type last set through ChangeType.
            if (inputSourceType == InputSourceType.GamePad)
            {
                return GetGamePadInput();
            }
            else
            {
                return GetKeyboardInput();
            }
        }
    }
}
