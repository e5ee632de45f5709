// Stand-in for XNA's gamer profiles (Microsoft.Xna.Framework.GamerServices): one local profile,
// whose gamertag is the setting XNA_GAMERTAG (by default the user of this machine), is signed in
// on PlayerIndex.One. It is no guest, is signed in to LIVE and may buy content and, unless the
// game is a trial, play online, so that the game's own checks run their course. Nobody signs in
// or out while the program runs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(
            new List<SignedInGamer> { new SignedInGamer(GamertagSetting(), PlayerIndex.One) });

        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; }

        static string GamertagSetting()
        {
            string gamertag = Environment.GetEnvironmentVariable("XNA_GAMERTAG");
            return string.IsNullOrEmpty(gamertag) ? Environment.UserName : gamertag;
        }

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }

        public override string ToString()
        {
            return Gamertag;
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; }
        public bool IsGuest { get { return false; } }
        public bool IsSignedInToLive { get { return true; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }

    public sealed class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>The gamer signed in on that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }

    /// <summary>A trial may not play online, as on the console.</summary>
    public sealed class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return !Guide.IsTrialMode; } }
        public bool AllowPurchaseContent { get { return true; } }
    }

    public enum GamerPresenceMode { None, AtMenu }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; }
    }

    public class GamerPrivilegeException : Exception
    {
    }

    /// <summary>Pumps the Guide: a finished keyboard request's callback runs here, on the game's thread.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Guide.Update();
            base.Update(gameTime);
        }
    }
}
