// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide, the Xbox system overlay
// (sign-in, keyboard, marketplace, friends, messages). The game runs as a trial (unpaid) unless a
// test sets SimulateTrialMode to false; the marketplace never completes a purchase. The keyboard
// is the terminal the game was started from: the request prints a prompt there and reads one line
// on a background thread, the Guide being visible meanwhile; an empty line gives the default text
// and the end of input (Ctrl-D) cancels (null). The callback runs on the game's thread, from
// GamerServicesComponent.Update. When standard input is redirected, the keyboard completes at
// once with the default text, or, when a test sets SimulateKeyboardCancel (internal: only the
// tests can reach it), as cancelled (null).
using System;
using System.Collections.Generic;
using System.Threading;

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

        /// <summary>The keyboard request waiting for its line on the terminal, if any.</summary>
        static KeyboardRequest keyboard;

        public static bool IsVisible { get { return keyboard != null; } }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title,
            string description, string defaultText, AsyncCallback callback, object state)
        {
            if (Console.IsInputRedirected)
                return CompletedAsyncResult.Complete(SimulateKeyboardCancel ? null : defaultText, callback, state);
            if (keyboard != null)
                throw new InvalidOperationException("The keyboard is already showing.");

            KeyboardRequest request = new KeyboardRequest(callback, state);
            keyboard = request;
            string prompt = (title + " " + description).Trim();
            Thread reader = new Thread(() =>
            {
                Console.Write(prompt + " [" + defaultText + "] ");
                string line = Console.ReadLine();
                if (line == null)
                    Console.WriteLine();
                request.Finish(line == null ? null : line.Length == 0 ? defaultText : line);
            });
            reader.IsBackground = true;
            reader.Start();
            return request;
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            KeyboardRequest request = result as KeyboardRequest;
            if (request == null)
                return CompletedAsyncResult.ResultOf<string>(result);
            request.AsyncWaitHandle.WaitOne();
            return request.Text;
        }

        /// <summary>Runs, on the game's thread, the callback of a keyboard request whose line has come.</summary>
        internal static void Update()
        {
            KeyboardRequest request = keyboard;
            if (request == null || !request.IsCompleted)
                return;
            keyboard = null;
            if (request.Callback != null)
                request.Callback(request);
        }

        sealed class KeyboardRequest : IAsyncResult
        {
            readonly ManualResetEvent finished = new ManualResetEvent(false);

            public KeyboardRequest(AsyncCallback callback, object state)
            {
                Callback = callback;
                AsyncState = state;
            }

            public AsyncCallback Callback { get; }
            public string Text { get; private set; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get { return finished; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get { return finished.WaitOne(0); } }

            public void Finish(string text)
            {
                Text = text;
                finished.Set();
            }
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
