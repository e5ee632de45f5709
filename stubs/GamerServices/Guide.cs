// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide, the Xbox system overlay
// (sign-in, keyboard, marketplace, friends, messages). It is never visible. The game runs as a
// trial (unpaid) unless a test sets SimulateTrialMode to false; the marketplace never completes
// a purchase. The keyboard completes at once with the default text it was given, or, when a
// test sets SimulateKeyboardCancel (internal: only the tests can reach it), as cancelled (null).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool simulateTrialMode = true;

        /// <summary>True (trial, unpaid) unless a test sets it to false.</summary>
        public static bool SimulateTrialMode
        {
            get { return simulateTrialMode; }
            set { simulateTrialMode = value; }
        }

        public static bool IsTrialMode { get { return simulateTrialMode; } }

        /// <summary>False unless a test sets it: the keyboard is then cancelled.</summary>
        internal static bool SimulateKeyboardCancel;

        public static bool IsVisible { get { return false; } }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title,
            string description, string defaultText, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(SimulateKeyboardCancel ? null : defaultText, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return CompletedAsyncResult.ResultOf<string>(result);
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>Nothing can be bought here: the trial stays in force.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowFriends(PlayerIndex player)
        {
        }

        public static void ShowGamerCard(PlayerIndex player, Gamer gamer)
        {
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }
    }
}
