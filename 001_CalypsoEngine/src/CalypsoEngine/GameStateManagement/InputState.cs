/*
 * Tracks per-player keyboard and gamepad snapshots and answers edge-triggered and held-input
 * questions about them for menus and gameplay. Update must run once per frame before any query: it
 * moves each current snapshot into the matching "last" slot and then polls fresh state, so every
 * "new press" test compares the two frames. Queries given a null player scan players One to Four
 * in order and report the first match through the out parameter. A static per-player active flag
 * array, shared by every instance, can gate gamepad buttons. A keyboard-to-button map lets mapped
 * keys count as pad buttons.
 */
using System.Collections.Generic;
using CalypsoHelper;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        #region Fields

        #region Gamepad Fields

        /// <summary>
        /// Number of player slots. Every per-player array has this length and is indexed by
        /// (int)PlayerIndex, so valid indices are 0 to 3.
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// Snapshots polled by the latest Update, one per player slot. The gamepad array beside it
        /// follows the same layout.
        /// </summary>
        public readonly Microsoft.Xna.Framework.Input.KeyboardState[] CurrentKeyboardStates;
        public readonly Microsoft.Xna.Framework.Input.GamePadState[] CurrentGamePadStates;

        /// <summary>
        /// Snapshots from the Update before the latest one. A press counts as new only when it is
        /// down in the current array and up here.
        /// </summary>
        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Set to true once a slot's pad is seen connected while that slot is active. Update never
        /// clears it, so it stays true after the pad is unplugged.
        /// </summary>
        public bool[] GamePadWasConnected;

        #endregion

        /// <summary>
        /// Static and shared by every instance. It is indexed by player, so any array put here must
        /// have at least MaxInputs entries. When it is false, that player's gamepad buttons are
        /// ignored by the queries that check it.
        /// </summary>
        public static bool[] IsActive;
        
        #region Button Fields

        /// <summary>
        /// Static and shared by every instance. It starts with only DPadUp, and AddMenuUpButton
        /// appends to it with no duplicate check.
        /// </summary>
        private static readonly List<Buttons> menuUpButtons =
            new List<Buttons>
            {
                Buttons.DPadUp
            };

        /// <summary>
        /// The down counterpart of menuUpButtons, extended by AddMenuDownButton.
        /// </summary>
        private static readonly List<Buttons> menuDownButtons =
            new List<Buttons>
            {
                Buttons.DPadDown
            };

        /// <summary>
        /// The keys that press a pad's buttons, so that the game can also be played from a
        /// keyboard: Enter is A, the letters B, X and Y their buttons, S is Start, Backspace is
        /// Back and the arrows are the D-pad.
        /// </summary>
        private static readonly Dictionary<Buttons, Keys> buttonKeys =
            new Dictionary<Buttons, Keys>
            {
                { Buttons.A, Keys.Enter }, { Buttons.B, Keys.B }, { Buttons.X, Keys.X }, { Buttons.Y, Keys.Y },
                { Buttons.Start, Keys.S }, { Buttons.Back, Keys.Back },
                { Buttons.DPadUp, Keys.Up }, { Buttons.DPadDown, Keys.Down },
                { Buttons.DPadLeft, Keys.Left }, { Buttons.DPadRight, Keys.Right }
            };

        #endregion

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            // Each snapshot starts as the struct default, so before the first Update nothing reads
            // as pressed.
            CurrentKeyboardStates = new Microsoft.Xna.Framework.Input.KeyboardState[MaxInputs];
            CurrentGamePadStates = new Microsoft.Xna.Framework.Input.GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];

            // Building any InputState replaces the shared static array with a new one where every
            // player is active. This discards anything set earlier through SetActiveControllers.
            IsActive = new bool[MaxInputs];

            // All players start active. Change this with SetActiveControllers after construction.
            for (int i = 0; i < MaxInputs; i++)
            {
                IsActive[i] = true;
            }
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            // For each slot, the copy into the Last arrays must come before polling; reversing the
            // order would make current and last equal and no press would ever read as new. Calling
            // Update twice in one frame has the same effect for presses made between the calls.
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                // Uses the per-player keyboard overload, so each player slot has its own keyboard
                // snapshot.
                CurrentKeyboardStates[i] = Microsoft.Xna.Framework.Input.Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = Microsoft.Xna.Framework.Input.GamePad.GetState((PlayerIndex)i);

                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected && IsActive[i])
                {
                    // A connected pad on an inactive slot is not recorded.
                    GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// Buttons with no entry in buttonKeys, such as thumbstick directions or shoulders, always
        /// read as not down from the keyboard.
        /// </summary>
        private static bool IsButtonKeyDown(Buttons button, KeyboardState keyboardState)
        {
            Keys key;
            return buttonKeys.TryGetValue(button, out key) && keyboardState.IsKeyDown(key);
        }

        /// <summary>
        /// Stores the caller's array reference, so later changes the caller makes to that array
        /// take effect without another call.
        /// </summary>
        public static void SetActiveControllers(bool[] isActive)
        {
            IsActive = isActive;
        }

        /// <summary>
        /// Checks all four players and discards which one matched.
        /// </summary>
        public bool IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys key)
        {
            // Retrieves the Player Index
            PlayerIndex playerIndex;

            return IsNewKeyPress(key, null, out playerIndex);
        }

        #region Key Press

        /// <summary>
        /// Checks for a "new" key press. A new-key press changes its position from existing state to another.
        /// position values to be new key press, it should be in pressed sate in current key state and in 
        /// released state in lastKeyboardSate
        /// </summary>
        /// <param name="key"></param>
        /// <param name="controllingPlayer"></param>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public bool IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys key, PlayerIndex? controllingPlayer,
                                  out PlayerIndex playerIndex)
        {
            //// Checks if there's a controlling player
            if (controllingPlayer != null)
            {
                // Converts the object type control player into values
                playerIndex = (PlayerIndex)controllingPlayer;

                // Converts the playerIndex into int
                var i = (int)playerIndex;

                // Keyboard checks never consult IsActive, so an inactive player's keys still
                // count.
                return (CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key));
            }

            // Short-circuits at the first player with a new press, leaving playerIndex set to that
            // player. If no player matches, the last call leaves playerIndex as Four and the
            // result is false.
            return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
        }

        #endregion

        #region Button Press

        /// <summary>
        /// Checks for a "new" button press. Meaning its pressed in current sate and its not in last gamestate
        /// </summary>
        /// <param name="button"></param>
        /// <param name="controllingPlayer"></param>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Passes overrideInactive = true, so this overload counts presses from inactive
            // players too.
            return IsNewButtonPress(button, controllingPlayer, out playerIndex, true);
        }

        /// <summary>
        /// Checks each button across all players, ignoring IsActive, and stops at the first new
        /// press. An empty argument list returns false.
        /// </summary>
        public bool IsNewButtonPress(params Buttons[] buttonArray)
        {
            PlayerIndex playerIndex;

            var isPressed = false;

            foreach (var button in buttonArray)
            {
                isPressed = IsNewButtonPress(button, null, out playerIndex);

                if (isPressed)
                {
                    break;
                }
            }

            return isPressed;
        }

        /// <summary>
        /// Same as the three-argument overload with the out value dropped; inactive players still
        /// count.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer)
        {
            // Retrieves the Player Index
            PlayerIndex playerIndex;

            return IsNewButtonPress(button, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// A press is new when either the pad button or its mapped key goes from up to down. For
        /// example, with Buttons.A and a null player, if player Two's Enter key is down now and up
        /// last frame and player One has nothing, the player One check fails, the player Two check
        /// succeeds, and playerIndex is Two. When overrideInactive is false, an inactive player
        /// returns false for both pad and key.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, bool overrideInactive)
        {
            // Checks if there's a controlling player
            if (controllingPlayer != null)
            {
                // Casting the nullable to int requires controllingPlayer to be 0 to 3, which
                // PlayerIndex values are.
                if (IsActive[(int)controllingPlayer] || overrideInactive)
                {
                    // Converts the object type control player into values
                    playerIndex = (PlayerIndex)controllingPlayer;

                    // Converts the playerIndex into int
                    var i = (int)playerIndex;

                    return (CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button)) ||
                           (IsButtonKeyDown(button, CurrentKeyboardStates[i]) && !IsButtonKeyDown(button, LastKeyboardStates[i]));
                }
                else
                {
                    // Converts the object type control player into values
                    playerIndex = (PlayerIndex)controllingPlayer;

                    // playerIndex is still set to the requested player, so it does not mean the
                    // input came from there.
                    return false;
                }

            }

            // With no player given, scans One to Four in order; as with keys, playerIndex ends as
            // the first match or as Four.
            return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex, overrideInactive) ||
                IsNewButtonPress(button, PlayerIndex.Two, out playerIndex, overrideInactive) ||
                IsNewButtonPress(button, PlayerIndex.Three, out playerIndex, overrideInactive) ||
                IsNewButtonPress(button, PlayerIndex.Four, out playerIndex, overrideInactive));
        }

        /// <summary>
        /// Returns true if any listed button is currently down for the given player, or for any
        /// active player when it is null. This is a level test, not an edge test, so it stays true
        /// every frame the button is held.
        /// </summary>
        public bool IsButtonHeldDown(PlayerIndex? controllingPlayer, params Buttons[] buttonList)
        {
            PlayerIndex playerIndex;

            var returnBool = false;

            foreach (Buttons button in buttonList)
            {
                if (IsButtonHeldDown(button, controllingPlayer, out playerIndex))
                {
                    returnBool = true;
                    break;
                }
            }

            return returnBool;
        }

        /// <summary>
        /// Unlike IsNewButtonPress, this always respects IsActive and has no override.
        /// </summary>
        public bool IsButtonHeldDown(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Checks if there's a controlling player
            if (controllingPlayer != null)
            {
                if (IsActive[(int)controllingPlayer])
                {
                    // Converts the object type control player into values
                    playerIndex = (PlayerIndex)controllingPlayer;

                    // Converts the playerIndex into int
                    var i = (int)playerIndex;

                    // Reads only the current snapshots. A mapped key held down counts as the
                    // button being held.
                    return (CurrentGamePadStates[i].IsButtonDown(button) || IsButtonKeyDown(button, CurrentKeyboardStates[i]));
                }
                else
                {
                    // Converts the object type control player into values
                    playerIndex = (PlayerIndex)controllingPlayer;

                    return false;
                }

            }

            // Same One-to-Four scan as the press checks: playerIndex ends as the first player
            // holding the button, or as Four.
            return (IsButtonHeldDown(button, PlayerIndex.One, out playerIndex) ||
                IsButtonHeldDown(button, PlayerIndex.Two, out playerIndex) ||
                IsButtonHeldDown(button, PlayerIndex.Three, out playerIndex) ||
                IsButtonHeldDown(button, PlayerIndex.Four, out playerIndex));
        }

        #endregion

        #region Directional

        /// <summary>
        /// Checks for a "left input"
        /// </summary>
        /// <param name="controllingPlayer"></param>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public bool IsNewButtonPressLeft(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // The chained ORs stop at the first source with a new press, so playerIndex comes from
            // that source. The Left key is checked without IsActive, but the pad checks use
            // IsNewButtonPress's three-argument overload, which also ignores it.
            return (IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys.Left, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Checks for a "right input"
        /// </summary>
        /// <param name="controllingPlayer"></param>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public bool IsNewButtonPressRight(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Mirrors the left check with the right key, D-pad and thumbstick direction.
            return (IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys.Right, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Mirrors the left check for up.
        /// </summary>
        public bool IsNewButtonPressUp(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys.Up, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Mirrors the left check for down.
        /// </summary>
        public bool IsNewButtonPressDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Microsoft.Xna.Framework.Input.Keys.Down, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Held test, not an edge test: it returns true every frame that up is held.
        /// </summary>
        public bool IsUpDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // The single-player branch runs only when a player is given and is active; otherwise
            // the code below scans all four slots.
            if (controllingPlayer != null && IsActive[(int)controllingPlayer])
            {
                playerIndex = (PlayerIndex)controllingPlayer;

                var dpad = CurrentGamePadStates[(int)controllingPlayer].DPad;
                var stick = CurrentGamePadStates[(int)controllingPlayer].ThumbSticks;

                // Any positive left-stick Y counts, so even a small deflection beyond the dead
                // zone applied by GamePad.GetState reads as up. Positive Y is up for XNA
                // thumbsticks.
                return dpad.Up == ButtonState.Pressed ||
                       stick.Left.Y > 0 ||
                       CurrentKeyboardStates[(int)controllingPlayer].IsKeyDown(Keys.Up);
            }

            var returnBool = false;

            // The literal 4 matches MaxInputs and the array lengths.
            for (int i = 0; i < 4; i++)
            {
                var dpad = CurrentGamePadStates[i].DPad;
                var stick = CurrentGamePadStates[i].ThumbSticks;

                returnBool = dpad.Up == ButtonState.Pressed ||
                             stick.Left.Y > 0 ||
                             CurrentKeyboardStates[i].IsKeyDown(Keys.Up);

                if (returnBool)
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            // With nothing held, playerIndex falls back to One, so callers must check the return
            // value before using it.
            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Same structure as IsUpDown, with negative stick Y and the Down key meaning down.
        /// </summary>
        public bool IsDownDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer != null && IsActive[(int)controllingPlayer])
            {
                playerIndex = (PlayerIndex)controllingPlayer;

                var dpad = CurrentGamePadStates[(int)controllingPlayer].DPad;
                var stick = CurrentGamePadStates[(int)controllingPlayer].ThumbSticks;

                return dpad.Down == ButtonState.Pressed ||
                       stick.Left.Y < 0 ||
                       CurrentKeyboardStates[(int)controllingPlayer].IsKeyDown(Keys.Down);
            }

            var returnBool = false;

            for (int i = 0; i < 4; i++)
            {
                var dpad = CurrentGamePadStates[i].DPad;
                var stick = CurrentGamePadStates[i].ThumbSticks;

                returnBool = dpad.Down == ButtonState.Pressed ||
                             stick.Left.Y < 0 ||
                             CurrentKeyboardStates[i].IsKeyDown(Keys.Down);

                if (returnBool)
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Same structure as IsUpDown, on the horizontal axis: a negative stick X or the Left key
        /// means left.
        /// </summary>
        public bool IsLeftDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer != null && IsActive[(int)controllingPlayer])
            {
                playerIndex = (PlayerIndex)controllingPlayer;

                var dpad = CurrentGamePadStates[(int)controllingPlayer].DPad;
                var stick = CurrentGamePadStates[(int)controllingPlayer].ThumbSticks;

                return dpad.Left == ButtonState.Pressed ||
                       stick.Left.X < 0 ||
                       CurrentKeyboardStates[(int)controllingPlayer].IsKeyDown(Keys.Left);
            }

            var returnBool = false;

            for (int i = 0; i < 4; i++)
            {
                var dpad = CurrentGamePadStates[i].DPad;
                var stick = CurrentGamePadStates[i].ThumbSticks;

                returnBool = dpad.Left == ButtonState.Pressed ||
                             stick.Left.X < 0 ||
                             CurrentKeyboardStates[i].IsKeyDown(Keys.Left);

                if (returnBool)
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Same structure as IsLeftDown: a positive stick X or the Right key means right.
        /// </summary>
        public bool IsRightDown(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer != null && IsActive[(int)controllingPlayer])
            {
                playerIndex = (PlayerIndex)controllingPlayer;

                var dpad = CurrentGamePadStates[(int)controllingPlayer].DPad;
                var stick = CurrentGamePadStates[(int)controllingPlayer].ThumbSticks;

                return dpad.Right == ButtonState.Pressed ||
                       stick.Left.X > 0 ||
                       CurrentKeyboardStates[(int)controllingPlayer].IsKeyDown(Keys.Right);
            }

            var returnBool = false;

            for (int i = 0; i < 4; i++)
            {
                var dpad = CurrentGamePadStates[i].DPad;
                var stick = CurrentGamePadStates[i].ThumbSticks;

                returnBool = dpad.Right == ButtonState.Pressed ||
                             stick.Left.X > 0 ||
                             CurrentKeyboardStates[i].IsKeyDown(Keys.Right);

                if (returnBool)
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            playerIndex = PlayerIndex.One;
            return false;
        }

        #endregion

        #region Menu

        /// <summary>
        /// Enter is tested directly and again through the A mapping. Space is only tested here as a
        /// key.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                    IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// The B key also fires through the B mapping inside IsNewButtonPress.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Static, so the added button affects menu-up checks on every instance for the rest of the
        /// run.
        /// </summary>
        public static void AddMenuUpButton(Buttons button)
        {
            menuUpButtons.Add(button);
        }

        /// <summary>
        /// Checks in order: the registered menu-up buttons, then the left thumbstick up for gamepad
        /// players, then a new Up key press. It returns at the first hit.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            foreach (Buttons button in menuUpButtons)
            {
                var isPressed = IsNewButtonPress(button, controllingPlayer, out playerIndex);

                if (isPressed)
                {
                    return true;
                }
            }

            if (controllingPlayer == null)
            {
                // Goes through every PlayerIndex value and checks the thumbstick only for players
                // that Functions.IsGamePad accepts.
                var playerIndexArray = Functions.GetEnumValues<PlayerIndex>();

                foreach (var controller in playerIndexArray)
                {
                    PlayerIndex playerIndex2;

                    if (Functions.IsGamePad(controller))
                    {
                        // Passes the specific controller, so each qualifying player is tested on
                        // its own.
                        if (IsNewButtonPress(Buttons.LeftThumbstickUp, controller, out playerIndex2))
                        {
                            return true;
                        }
                    }
                }
            }
            else if (Functions.IsGamePad((PlayerIndex)controllingPlayer))
            {
                PlayerIndex playerIndex2;

                if (IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex2))
                {
                    return true;
                }
            }

            // Fallback to the Up key, checked with IsNewKeyPress, which ignores IsActive.
            return (IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Edge test on the D-pad only: true on the frame either side is first pressed. Because of
        /// the key map, the Left and Right arrows also count.
        /// </summary>
        public bool CheckDPadLeftRight(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out playerIndex) ||
                    IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Level test across D-pad and thumbstick horizontals for players that pass IsActive; it
        /// stays true while held.
        /// </summary>
        public bool CheckLeftRight(PlayerIndex? controllingPlayer)
        {
            return IsButtonHeldDown(controllingPlayer, Buttons.DPadLeft, Buttons.DPadRight,
                Buttons.LeftThumbstickLeft, Buttons.LeftThumbstickRight);
        }

        /// <summary>
        /// Vertical counterpart of CheckLeftRight.
        /// </summary>
        public bool CheckUpDown(PlayerIndex? controllingPlayer)
        {
            return IsButtonHeldDown(controllingPlayer, Buttons.DPadUp, Buttons.DPadDown, Buttons.LeftThumbstickUp,
                Buttons.LeftThumbstickDown);
        }

        /// <summary>
        /// True on the frame the left stick first crosses into any of the four directions, tested
        /// in the order down, left, up, right.
        /// </summary>
        public bool CheckLeftThumbstick(PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer == null)
            {
                // In this branch controllingPlayer is null, so each IsNewButtonPress call below
                // checks all four players. The loop over controllers only controls whether those
                // checks run, once for each player that Functions.IsGamePad accepts.
                var playerIndexArray = Functions.GetEnumValues<PlayerIndex>();

                foreach (var controller in playerIndexArray)
                {
                    PlayerIndex playerIndex;

                    if (Functions.IsGamePad(controller))
                    {
                        if (IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex))
                        {
                            return true;
                        }
                        if (IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex))
                        {
                            return true;
                        }
                        if (IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex))
                        {
                            return true;
                        }
                        if (IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex))
                        {
                            return true;
                        }
                    }
                }
            }
            else if (Functions.IsGamePad((PlayerIndex)controllingPlayer))
            {
                PlayerIndex playerIndex;

                // Given a specific gamepad player, only that player's stick is tested.
                if (IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex))
                {
                    return true;
                }
                if (IsNewButtonPress(Buttons.LeftThumbstickLeft, controllingPlayer, out playerIndex))
                {
                    return true;
                }
                if (IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex))
                {
                    return true;
                }
                if (IsNewButtonPress(Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex))
                {
                    return true;
                }
            }
            // Also reached when the given player is not a gamepad by Functions.IsGamePad.
            return false;
        }

        /// <summary>
        /// Static like AddMenuUpButton; affects every instance.
        /// </summary>
        public static void AddMenuDownButton(Buttons button)
        {
            menuDownButtons.Add(button);
        }

        /// <summary>
        /// Mirrors IsMenuUp: registered menu-down buttons, then the thumbstick down for gamepad
        /// players, then a new Down key press.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            foreach (Buttons button in menuDownButtons)
            {
                var isPressed = IsNewButtonPress(button, controllingPlayer, out playerIndex);

                if (isPressed)
                {
                    return true;
                }
            }

            if (controllingPlayer == null)
            {
                var playerIndexArray = Functions.GetEnumValues<PlayerIndex>();

                foreach (var controller in playerIndexArray)
                {
                    PlayerIndex playerIndex2;

                    if (Functions.IsGamePad(controller))
                    {
                        if (IsNewButtonPress(Buttons.LeftThumbstickDown, controller, out playerIndex2))
                        {
                            return true;
                        }
                    }
                }
            }
            else if (Functions.IsGamePad((PlayerIndex)controllingPlayer))
            {
                PlayerIndex playerIndex2;

                if (IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex2))
                {
                    return true;
                }
            }

            // Fallback to the Down key via IsNewKeyPress, which ignores IsActive.
            return (IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex));
        }

        /// <summary>
        /// Escape pauses from any keyboard slot regardless of IsActive. Start, and its mapped S
        /// key, pass overrideInactive = false, so they only count for active players.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return (IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex, false));
        }

        /// <summary>
        /// Checks if any button has been pressed
        /// </summary>
        /// <param name="controllingPlayer"></param>
        /// <param name="playerIndex"></param>
        /// <param name="buttonList"></param>
        /// <returns></returns>
        public bool IsButtonPressed(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, params Buttons[] buttonList)
        {
            // Goes through the buttons in order and returns at the first new press, with
            // playerIndex taken from that match.
            var returnBool = false;
           
            foreach (var button in buttonList)
            {
                returnBool = IsNewButtonPress(button, controllingPlayer, out playerIndex);

                if (returnBool)
                {
                    return true;
                }
            }

            // Reached only when nothing matched, including for an empty list, so the method
            // returns false with playerIndex set to One.
            playerIndex = PlayerIndex.One;

            return returnBool;
        }

        public bool IsAnyButtonPressed(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Shoulder buttons have no key mapping, so they fire only from a pad. The other six
            // can also fire from their mapped keys.
            return IsButtonPressed(controllingPlayer, out playerIndex, Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.Start);
        }

        #endregion

        #endregion
    }
}
