using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace CalypsoEngine
{
    /// <summary>
    /// Holds every player in a static list, so all code and the singleton instance share one list.
    /// </summary>
    public class PlayerManager
    {
        //a singleton instance of PlayerManager's important variables that should only be set once
        private static PlayerManager instance;

        //a list of all players in the game and their associated PlayerIndex
        public static List<Player> player = new List<Player>();

        //contructs a singleton model
        protected PlayerManager()
        {
        }

        //delivers the singleton instance
        public static PlayerManager Instance()
        {
            if (instance == null)
                instance = new PlayerManager();

            return instance;
        }

        //add players to the game
        public static void AddPlayer(Player newPlayer)
        {
            player.Add(newPlayer);
        }

        //called to clear all the players from the game
        public static void Reset()
        {
            // Clearing also drops each player's InputSource, so indexes passed to Assign are
            // invalid until players are added again.
            player.Clear();
        }

        //used to help assign player to an input device
        public static void Assign(int playerNum, InputSource.InputSourceType type, int inputNum, Input input, Input oldInput)
        {
            // playerNum indexes the list directly, so it must be below the number of players added
            // so far.
            player[playerNum].inputSource.Init(type, inputNum, input, oldInput);
        }

        //a Player class which the player list will actually use
        public class Player
        {
            public PlayerIndex playerIndex;
            public InputSource inputSource = new InputSource();
        }
    }
}
