#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoHelper;
#endregion

namespace GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        // Maximum number of inputs
        public const int MaxInputs = 4;

        /// <summary>
        /// All four state arrays have MaxInputs slots and are indexed by (int)PlayerIndex, so slot
        /// 0 is PlayerIndex.One and slot 3 is PlayerIndex.Four.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        public bool[] GamePadWasConnected;
        /// <summary>
        /// Static, so every InputState shares it. Each constructor call replaces it with a new
        /// all-true array, which undoes any earlier SetActiveControllers call.
        /// </summary>
        public static bool[] IsActive;

        /// <summary>
        /// These lists are static and shared by all instances. AddMenuUpButton and
        /// AddMenuDownButton append to them and never check for duplicates.
        /// </summary>
        private static List<Buttons> menuUpButtons = new List<Buttons> { Buttons.DPadUp };
        private static List<Buttons> menuDownButtons = new List<Buttons> { Buttons.DPadDown };

        #region Constructor

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
            IsActive = new bool[MaxInputs];
            for (int i = 0; i < 4; i++)
            {
                IsActive[i] = true;
            }
        }

        /// <summary>
        /// Stores the caller's array itself, so later writes to it take effect here. It must have
        /// at least four entries because Update and the queries index 0 to 3.
        /// </summary>
        public static void SetActiveControllers(bool[] isActive)
        {
            IsActive = isActive;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < 4; i++)
            {
                // The copy into Last must happen before the new read. Otherwise Current and Last
                // hold the same state and no new press is ever seen. For the same reason, Update
                // must run exactly once per frame: calling it twice in one frame makes every new
                // press disappear.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
                
                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected && IsActive[i])
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// Helper for checking if a key was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a keypress
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key)
        {
            PlayerIndex playerIndex;
            return IsNewKeyPress(key, null, out playerIndex);
        }


        /// <summary>
        /// A new press means the key is down in this Update and was up in the previous one.
        /// Keyboard presses ignore IsActive.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                          out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }


        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                              out PlayerIndex playerIndex)
        {
            // Passes overrideInactive as true, so presses from inactive controllers still count
            // through this overload.
            return IsNewButtonPress(button, controllingPlayer, out playerIndex, true);
        }

        public bool IsNewButtonPress(Buttons button)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(button, null, out playerIndex);
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                                        out PlayerIndex playerIndex, bool overrideInactive)
        {
            if (controllingPlayer.HasValue)
            {
                // When the player is inactive and the override is off, the result is false but
                // playerIndex is still set to that player.
                if (IsActive[(int)controllingPlayer.Value] || overrideInactive)
                {
                    // Read input from the specified player.
                    playerIndex = controllingPlayer.Value;

                    int i = (int)playerIndex;

                    return(CurrentGamePadStates[i].IsButtonDown(button) &&
                           LastGamePadStates[i].IsButtonUp(button));
                }

                playerIndex = controllingPlayer.Value;

                return false;
            }

            // Checks players One to Four and stops at the first press. With no press, playerIndex
            // ends as Four.
            return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex, overrideInactive) ||
                    IsNewButtonPress(button, PlayerIndex.Two, out playerIndex, overrideInactive) ||
                    IsNewButtonPress(button, PlayerIndex.Three, out playerIndex, overrideInactive) ||
                    IsNewButtonPress(button, PlayerIndex.Four, out playerIndex, overrideInactive));
        }

        /// <summary>
        /// Helper for checking if a gamepad button is held down. 
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsButtonHeldDown(Buttons button, PlayerIndex? controllingPlayer,
                                              out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Unlike IsNewButtonPress, this method has no override, so an inactive controller
                // always reads as not held.
                if (IsActive[(int)controllingPlayer.Value])
                {
                    // Read input from the specified player.
                    playerIndex = controllingPlayer.Value;

                    int i = (int)playerIndex;

                    return (CurrentGamePadStates[i].IsButtonDown(button));
                }

                playerIndex = controllingPlayer.Value;

                return false;
            }

            return (IsButtonHeldDown(button, PlayerIndex.One, out playerIndex) ||
                    IsButtonHeldDown(button, PlayerIndex.Two, out playerIndex) ||
                    IsButtonHeldDown(button, PlayerIndex.Three, out playerIndex) ||
                    IsButtonHeldDown(button, PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// Checks for a "left" press from either the keyboard arrow keys or a gamepad DPad or left thumbstick button
        /// </summary>
        /// <param name="controllingPlayer">If set, only reads input from this player</param>
        /// <param name="playerIndex">This will be set by the method to contain the index of the player who pressed a key</param>
        public bool IsLeftNewPress(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Each failed call overwrites playerIndex, so with no press it holds whatever the last
            // IsNewButtonPress call set.
            return IsNewKeyPress(Keys.Left, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "right" press from either the keyboard arrow keys or a gamepad DPad or left thumbstick button
        /// </summary>
        /// <param name="controllingPlayer">If set, only reads input from this player</param>
        /// <param name="playerIndex">This will be set by the method to contain the index of the player who pressed a key</param>
        public bool IsRightNewPress(PlayerIndex? controllingPlayer,out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Right, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks whether "left" is held on either the keyboard arrow keys or a gamepad DPad or left thumbstick
        /// </summary>
        /// <param name="controllingPlayer">If set, only reads input from this player</param>
        /// <param name="playerIndex">This will be set by the method to contain the index of the player who pressed a key</param>
        public bool IsLeftDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // GetHashCode on this enum gives the same index as (int). When the given player is
            // inactive, control falls through to the scan of all four players.
            if (controllingPlayer.HasValue && IsActive[controllingPlayer.Value.GetHashCode()])
            {
                playerIndex = controllingPlayer.Value;

                // Any negative X counts as left, beyond the dead zone GamePad.GetState applies.
                // The keyboard is read only when the pad is not pushing left.
                if (!(CurrentGamePadStates[controllingPlayer.Value.GetHashCode()].DPad.Left == ButtonState.Pressed) &&
                    !(CurrentGamePadStates[controllingPlayer.Value.GetHashCode()].ThumbSticks.Left.X < 0))
                {
                    return CurrentKeyboardStates[controllingPlayer.Value.GetHashCode()].IsKeyDown(Keys.Left);
                }
                else
                {
                    return true;
                }
            }

            bool result = false;

            for (int x = 0; x < 4; x++)
            {
                // && binds tighter than ?:, so the keyboard decides only when neither the DPad nor
                // the stick is pushed left. This scan does not consult IsActive.
                result = !(CurrentGamePadStates[x].DPad.Left == ButtonState.Pressed) &&
                         !(CurrentGamePadStates[x].ThumbSticks.Left.X < 0) ? CurrentKeyboardStates[x].IsKeyDown(Keys.Left) : true;

                if (result) //this prevents overwriting playerIndex
                {
                    playerIndex = (PlayerIndex)x;
                    return true;
                }
            }

            // With nobody holding left, playerIndex defaults to One rather than being left unset.
            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Checks whether "right" is held on either the keyboard arrow keys or a gamepad DPad or left thumbstick
        /// </summary>
        /// <param name="controllingPlayer">If set, only reads input from this player</param>
        /// <param name="playerIndex">This will be set by the method to contain the index of the player who pressed a key</param>
        public bool IsRightDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue && IsActive[controllingPlayer.Value.GetHashCode()])
            {
                playerIndex = controllingPlayer.Value;

                if (!(CurrentGamePadStates[controllingPlayer.Value.GetHashCode()].DPad.Right == ButtonState.Pressed) &&
                    !(CurrentGamePadStates[controllingPlayer.Value.GetHashCode()].ThumbSticks.Left.X > 0))
                {
                    return CurrentKeyboardStates[controllingPlayer.Value.GetHashCode()].IsKeyDown(Keys.Right);
                }
                else
                {
                    return true;
                }
            }

            bool result = false;

            for (int x = 0; x < 4; x++)
            {
                // Same precedence as in IsLeftDown: a positive stick X or DPad right gives true
                // before the keyboard is read.
                result = !(CurrentGamePadStates[x].DPad.Right == ButtonState.Pressed) &&
                         !(CurrentGamePadStates[x].ThumbSticks.Left.X > 0) ? CurrentKeyboardStates[x].IsKeyDown(Keys.Right) : true;

                if (result) //this prevents overwriting playerIndex
                {
                    playerIndex = (PlayerIndex)x;
                    return true;
                }
            }

            playerIndex = PlayerIndex.One;
            return false;
        }



        /// <summary>
        /// Checks for a "menu select" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When the action
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                          out PlayerIndex playerIndex)
        {
            // The A button goes through the overload that overrides IsActive, so inactive
            // controllers can still select.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex);
        }


        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When the action
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                          out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Added buttons are checked before the thumbstick and the Up key, and they apply to every
        /// InputState.
        /// </summary>
        public static void AddMenuUpButton(Buttons button)
        {
            menuUpButtons.Add(button);
        }

        /// <summary>
        /// Checks for a "menu up" press from the keyboard up arrow key
        /// or a gamepad DPad or left thumbstick up directions
        /// </summary>
        /// <param name="controllingPlayer">If set, only reads input from this player</param>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // The first matching button returns immediately, so list order only affects which
            // press is found first.
            foreach (Buttons button in menuUpButtons)
            {
                if (IsNewButtonPress(button, controllingPlayer, out playerIndex))
                {
                    return true;
                }
            }

            if (!controllingPlayer.HasValue)
            {
                // Only player indices passing IsGamePad are checked for thumbstick up.
                PlayerIndex[] pi = Functions.GetEnumValues<PlayerIndex>();
                PlayerIndex pi2;

                foreach (PlayerIndex test in pi)
                {
                    if (test.IsGamePad() && IsNewButtonPress(Buttons.LeftThumbstickUp, test, out pi2))
                    {
                        return true;
                    }
                }
            }
            else if (controllingPlayer.Value.IsGamePad() && IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex))
            {
                return true;
            }

            // The keyboard is checked last. playerIndex here is only a discard for the out
            // parameter.
            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for ANY dpad left/right usage
        /// </summary>
        /// <param name="controllingPlayer">If set, only reads input from this player</param>
        public bool CheckDPadLeftRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return (IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Checks for ANY left thumbstick usage
        /// </summary>
        /// <param name="controllingPlayer">If set, only reads input from this player</param>
        public bool CheckLeftThumbstick(PlayerIndex? controllingPlayer)
        {
            // Only new presses of the four LeftThumbstick directions count; holding the stick
            // still does not.
            PlayerIndex playerIndex;
            if (!controllingPlayer.HasValue)
            {
                foreach (PlayerIndex pi in Functions.GetEnumValues<PlayerIndex>())
                {
                    if (pi.IsGamePad())
                    {
                        if (IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex))
                        {
                            return true;
                        }
                        else if (IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex))
                        {
                            return true;
                        }
                        else if (IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex))
                        {
                            return true;
                        }
                        else if (IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex))
                        {
                            return true;
                        }
                    }
                }
                
                return false;
            }
            else if (controllingPlayer.Value.IsGamePad())
            {
                if (IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex))
                {
                    return true;
                }
                else if (IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex))
                {
                    return true;
                }
                else if (IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex))
                {
                    return true;
                }
                else if (IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex))
                {
                    return true;
                }
            }

            return false;
        }

        public static void AddMenuDownButton(Buttons button)
        {
            menuDownButtons.Add(button);
        }

        /// <summary>
        /// Checks for a "menu down" press from the keyboard down arrow key
        /// or a gamepad DPad or left thumbstick down directions
        /// </summary>
        /// <param name="controllingPlayer">If set, only reads input from this player</param>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            // Mirrors IsMenuUp: added buttons first, then thumbstick down for gamepad players,
            // then the Down key.
            PlayerIndex playerIndex;

            foreach (Buttons button in menuDownButtons)
            {
                if (IsNewButtonPress(button, controllingPlayer, out playerIndex))
                {
                    return true;
                }
            }

            if (!controllingPlayer.HasValue)
            {
                PlayerIndex[] pi = Functions.GetEnumValues<PlayerIndex>();
                PlayerIndex pi2;

                foreach (PlayerIndex test in pi)
                {
                    if (test.IsGamePad() && IsNewButtonPress(Buttons.LeftThumbstickDown, test, out pi2))
                    {
                        return true;
                    }
                }
            }
            else if (controllingPlayer.Value.IsGamePad() && IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex))
            {
                   return true;
            }

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex);
        }
        /// <summary>
        /// Checks for a "pause the game" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Start passes overrideInactive false, so a deactivated controller cannot pause,
            // although it can still select in menus. Escape is accepted from any keyboard state
            // regardless of IsActive.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex, false);
        }

        /// <summary>
        /// Checks for a new button press from any participant passed in the
        /// list of buttons
        /// </summary>
        public bool IsButtonPressed(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, params Buttons[] buttonList)
        {
            bool buttonPress = false;

            // Buttons are tried in the order given, and the first new press wins. An empty list
            // returns false.
            foreach (Buttons button in buttonList)
            {
                buttonPress = IsNewButtonPress(button, controllingPlayer, out playerIndex);

                if (buttonPress)
                {
                    return true;
                }
            }

            // Reached only when nothing was pressed, so playerIndex is reset to One rather than
            // left at the last player tested.
            playerIndex = PlayerIndex.One;

            return false;
        }

        public bool IsAnyButtonPressed(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // The DPad, thumbsticks, triggers and Back are not in this set, so they never count as
            // "any button".
            return IsButtonPressed(controllingPlayer, out playerIndex, Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.Start);
        }

        #endregion
    }
}
