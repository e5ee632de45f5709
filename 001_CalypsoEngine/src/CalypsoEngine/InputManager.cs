/*
 * Each frame, Update gathers input from every player's input source, passes it to the subclass's
 * ExecutePlayerInput for players marked active in InputState, and then runs ExecuteGlobalInput
 * with the keyboard state. After that it flips each source and saves the keyboard state.
 * Subclasses supply the per-player handling and can override the global hook.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace CalypsoEngine
{
    public abstract class InputManager
    {
        /// <summary>
        /// Static, so all subclasses share one previous-frame keyboard snapshot.
        /// </summary>
        protected static KeyboardState oldKBstate;

        protected abstract void ExecutePlayerInput(Input input, PlayerManager.Player player, GameTime gameTime);

        /// <summary>
        /// True only on the first frame a key is down; holding it returns false afterwards.
        /// </summary>
        protected static bool KeyPressed(KeyboardState newState, KeyboardState oldState, Keys key)
        {
            return (newState.IsKeyDown(key) && oldState.IsKeyUp(key));
        }

        protected virtual void ExecuteGlobalInput(KeyboardState newKBstate, GameTime gameTime)
        {

        }
        
        public void Update(GameTime gameTime)
        {
            KeyboardState newKBstate = Keyboard.GetState();
            // Read the state of each input source. This is where all the background processing happens.
            Input[] allinput = new Input[CalypsoEngine.PlayerManager.player.Count];
            for (int pl = 0; pl < CalypsoEngine.PlayerManager.player.Count; pl++)
            {
                allinput[pl] = CalypsoEngine.PlayerManager.player[pl].inputSource.GetInput();
            }

            // Inactive players still had GetInput called above; only their handling is skipped.
            for (int pl = 0; pl < CalypsoEngine.PlayerManager.player.Count; pl++)
            {
                if (GameStateManagement.InputState.IsActive[pl] == true)
                {
                    ExecutePlayerInput(allinput[pl], CalypsoEngine.PlayerManager.player[pl], gameTime);
                }
            }

            ExecuteGlobalInput(newKBstate, gameTime);
            
            for (int pl = 0; pl < CalypsoEngine.PlayerManager.player.Count; pl++)
            {
                PlayerManager.player[pl].inputSource.Flip();
            }

            // Must stay last: saving earlier would make KeyPressed against oldKBstate in
            // ExecuteGlobalInput always false.
            oldKBstate = newKBstate;
        }
    }
}
