/*
 * Base class for input handlers. A derived class must supply Init, ResetButtonPresses and Copy. It
 * overrides only the stick, trigger and button callbacks it needs, because every virtual callback
 * here has an empty body. ButtonPressed maps an InputSource.Button value to the matching callback,
 * so a caller can forward a button event without knowing which handler method applies.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

using CalypsoEngineGraphics;
using CalypsoHelper;

namespace CalypsoEngine
    {
    public abstract class Input
        {
        #region Abstract Functions
        public abstract void Init();
        #endregion

        #region ThumbSticks
        /// <summary>
        /// Stick-axis callbacks receive a float for one axis. The base versions ignore it, so a
        /// handler that does not override them drops that axis.
        /// </summary>
        public virtual void ThumbStickLeftX(float val)
            {}
        public virtual void ThumbStickRightX(float val)
            {}
        public virtual void ThumbStickLeftY(float val)
            {}
        public virtual void ThumbStickRightY(float val)
            {}
        #endregion

        // Buttons

        #region D-Pad
        public virtual void DPadUpPressed()
            {}

        /// <summary>
        /// Only up and down D-pad callbacks exist, and ButtonPressed has a case for each of them.
        /// </summary>
        public virtual void DPadDownPressed()
            {
            }

        #endregion

        #region Start and Back
        public virtual void ButtonStartPressed()
            {}

        public virtual void ButtonBackPressed()
            {}

        #endregion

        #region A and B buttons
        public virtual void ButtonAPressed()
            {}

        public virtual void ButtonBPressed()
            {}
        #endregion

        #region X and Y
        public virtual void ButtonXPressed()
            {
            }

        public virtual void ButtonYPressed()
            {
            }
        #endregion

        #region LB and RB buttons
        public virtual void ButtonLeftShoulderPressed()
            {
            }

        public virtual void ButtonRightShoulderPressed()
            {
            }

        #endregion

        #region Thumb Sticks
        public virtual void ButtonLeftStickPressed()
            {
            }

        public virtual void ButtonRightStickPressed()
            {
            }

        #endregion

        #region Triggers
        /// <summary>
        /// Trigger callbacks take an analog float and are not reached through ButtonPressed; a
        /// subclass that wants trigger input overrides these directly.
        /// </summary>
        public virtual void TriggerRight(float val)
            {
            }

        public virtual void TriggerLeft(float val)
            {
            }
        #endregion

        #region State and Copy!
        /// <summary>
        /// Both are abstract, so every concrete handler must define how its press state is cleared
        /// and how state is taken over from another Input instance.
        /// </summary>
        public abstract void ResetButtonPresses();
        public abstract void Copy(Input input);
        #endregion

        /// <summary>
        /// Virtual, so a subclass can intercept a button before this mapping, or replace the
        /// mapping entirely.
        /// </summary>
        public virtual void ButtonPressed(InputSource.Button button)
            {
            // A Button value with no case here falls out of the switch without calling anything.
            switch (button)
                {
                case InputSource.Button.A:
                    {
                    ButtonAPressed();

                    break;
                    }

                case InputSource.Button.B:
                    {
                    ButtonBPressed();
                    break;
                    }

                case InputSource.Button.Back:
                    {
                    ButtonBackPressed();
                    break;
                    }

                case InputSource.Button.dPadDown:
                    {
                    DPadDownPressed();
                    break;
                    }

                case InputSource.Button.dPadUp:
                    {
                    DPadUpPressed();
                    break;
                    }

                // LB and RB go to the shoulder callbacks; LS and RS further down go to the
                // stick-click callbacks, not to the stick-axis methods.
                case InputSource.Button.LB:
                    {
                    ButtonLeftShoulderPressed();
                    break;
                    }

                case InputSource.Button.Start:
                    {
                    ButtonStartPressed();
                    break;
                    }

                case InputSource.Button.X:
                    {
                    ButtonXPressed();
                    break;
                    }

                case InputSource.Button.Y:
                    {
                    ButtonYPressed();
                    break;
                    }

                case InputSource.Button.RB:
                    {
                    ButtonRightShoulderPressed();
                    break;
                    }

                case InputSource.Button.RS:
                    {
                    ButtonRightStickPressed();
                    break;
                    }

                case InputSource.Button.LS:
                    {
                    ButtonLeftStickPressed();
                    break;
                    }
                }
            }
        }
    }
