// Stand-in for XNA's Microsoft.Xna.Framework.Net (Xbox LIVE and System Link sessions): the
// game's network service is not rebuilt. A session lives in this process only. Each
// NetworkSession object is one machine's view of it, holding its own NetworkGamer objects;
// the machine that creates a session hosts it, with the local signed-in profiles it is given
// as its gamers (the first one is the host). A search lists the open sessions of this process,
// so the game, which searches only while it is in no session, never finds one. Packets are
// delivered, in order, to the gamers they are addressed to, on whichever view holds them.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }
    public enum NetworkSessionState { Lobby, Playing, Ended }
    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

    public class NetworkSessionProperties
    {
    }

    public sealed class NetworkSession : IDisposable
    {
        /// <summary>The state the views of one session share.</summary>
        internal sealed class Shared
        {
            public NetworkSessionType Type;
            public int MaxGamers;
            public int PrivateGamerSlots;
            public NetworkSessionState State = NetworkSessionState.Lobby;
            public int NextGamerId;
            public readonly List<NetworkSession> Views = new List<NetworkSession>();
        }

        static readonly List<Shared> openSessions = new List<Shared>();

        readonly Shared shared;
        readonly NetworkMachine machine;
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly Queue<EventArgs> pendingEvents = new Queue<EventArgs>();
        bool disposed;

        NetworkSession(Shared shared)
        {
            this.shared = shared;
            machine = new NetworkMachine(this);
        }

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return new GamerCollection<NetworkGamer>(allGamers.ToList()); }
        }

        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get { return new GamerCollection<NetworkGamer>(allGamers.Where(g => !g.IsLocal).ToList()); }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return new GamerCollection<LocalNetworkGamer>(allGamers.OfType<LocalNetworkGamer>().ToList()); }
        }

        public bool AllowHostMigration { get; set; }

        public bool IsHost { get { return allGamers.Any(g => g.IsLocal && g.IsHost); } }

        public int MaxGamers { get { return shared.MaxGamers; } }

        /// <summary>A view that has left, or was removed from, the session sees it ended.</summary>
        public NetworkSessionState SessionState
        {
            get { return disposed || !shared.Views.Contains(this) ? NetworkSessionState.Ended : shared.State; }
        }

        public NetworkSessionType SessionType { get { return shared.Type; } }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties,
            AsyncCallback callback, object asyncState)
        {
            NetworkSession session = null;
            Exception error = null;
            try
            {
                Shared shared = new Shared { Type = sessionType, MaxGamers = maxGamers, PrivateGamerSlots = privateGamerSlots };
                session = new NetworkSession(shared);
                session.AddLocalGamers(localGamers, true);
                lock (openSessions)
                    openSessions.Add(shared);
            }
            catch (Exception exception)
            {
                error = exception;
            }
            return CompletedAsyncResult.Complete(error ?? (object)session, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return EndOperation<NetworkSession>(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            lock (openSessions)
                foreach (Shared shared in openSessions)
                {
                    AvailableNetworkSession available = new AvailableNetworkSession(shared) { LocalGamers = localGamers };
                    if (shared.Type == sessionType && shared.State != NetworkSessionState.Ended && available.OpenPublicGamerSlots > 0)
                        found.Add(available);
                }
            return CompletedAsyncResult.Complete(new AvailableNetworkSessionCollection(found), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return EndOperation<AvailableNetworkSessionCollection>(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            Shared shared = availableSession.Session;
            object result;
            if (shared.State == NetworkSessionState.Ended || shared.Views.Count == 0)
                result = new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound);
            else if (shared.Views[0].allGamers.Count >= shared.MaxGamers)
                result = new NetworkSessionJoinException(NetworkSessionJoinError.SessionFull);
            else
            {
                NetworkSession session = new NetworkSession(shared);
                session.AddLocalGamers(availableSession.LocalGamers, false);
                result = session;
            }
            return CompletedAsyncResult.Complete(result, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return EndOperation<NetworkSession>(result);
        }

        /// <summary>No invitation ever reaches this machine, so there is no session to join.</summary>
        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers, AsyncCallback callback, object asyncState)
        {
            return CompletedAsyncResult.Complete(
                new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound), callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result)
        {
            return EndOperation<NetworkSession>(result);
        }

        static T EndOperation<T>(IAsyncResult result)
        {
            object value = CompletedAsyncResult.ResultOf<object>(result);
            Exception error = value as Exception;
            if (error != null)
                throw error;
            return (T)value;
        }

        /// <summary>Adds this machine's gamers: every other view learns of them as remote gamers.</summary>
        void AddLocalGamers(IEnumerable<SignedInGamer> localGamers, bool hosting)
        {
            List<SignedInGamer> gamers = localGamers == null ? new List<SignedInGamer>() : localGamers.ToList();
            if (gamers.Count == 0)
                throw new ArgumentException("A session needs at least one local gamer.", "localGamers");

            foreach (NetworkSession view in shared.Views)
                foreach (NetworkGamer gamer in view.allGamers.Where(g => g.IsLocal))
                    Add(new NetworkGamer(gamer.Id, gamer.Gamertag, gamer.IsHost, false, this, view.machine));

            List<NetworkGamer> joined = new List<NetworkGamer>();
            for (int i = 0; i < gamers.Count; i++)
            {
                LocalNetworkGamer gamer = new LocalNetworkGamer(shared.NextGamerId++, gamers[i], hosting && i == 0, this, machine);
                Add(gamer);
                joined.Add(gamer);
            }
            foreach (NetworkSession view in shared.Views)
                foreach (NetworkGamer gamer in joined)
                    view.Add(new NetworkGamer(gamer.Id, gamer.Gamertag, gamer.IsHost, false, view, machine));
            shared.Views.Add(this);
        }

        void Add(NetworkGamer gamer)
        {
            allGamers.Add(gamer);
            pendingEvents.Enqueue(new GamerJoinedEventArgs(gamer));
        }

        internal NetworkGamer GamerWithId(int id)
        {
            return allGamers.FirstOrDefault(g => g.Id == id);
        }

        /// <summary>Hands a packet to the local gamers, on any view, that it is addressed to.</summary>
        internal void Deliver(byte[] data, NetworkGamer sender, NetworkGamer recipient)
        {
            foreach (NetworkSession view in shared.Views)
                foreach (LocalNetworkGamer gamer in view.allGamers.OfType<LocalNetworkGamer>())
                    if (recipient == null || gamer.Id == recipient.Id)
                        gamer.Enqueue(data, sender.Id);
        }

        /// <summary>Removes a machine and its gamers from every view.</summary>
        internal void RemoveMachine(NetworkMachine removed, NetworkSessionEndReason reason)
        {
            NetworkSession leaving = removed.Session;
            if (leaving.allGamers.Any(g => g.IsLocal && g.IsHost))
            {
                EndForAll(NetworkSessionEndReason.HostEndedSession, leaving);
                return;
            }
            shared.Views.Remove(leaving);
            leaving.End(reason);
            HashSet<int> ids = new HashSet<int>(leaving.allGamers.Where(g => g.IsLocal).Select(g => g.Id));
            foreach (NetworkSession view in shared.Views)
                foreach (NetworkGamer gamer in view.allGamers.Where(g => ids.Contains(g.Id)).ToList())
                {
                    view.allGamers.Remove(gamer);
                    view.pendingEvents.Enqueue(new GamerLeftEventArgs(gamer));
                }
        }

        void EndForAll(NetworkSessionEndReason reason, NetworkSession except)
        {
            shared.State = NetworkSessionState.Ended;
            lock (openSessions)
                openSessions.Remove(shared);
            foreach (NetworkSession view in shared.Views.ToList())
                if (view != except)
                    view.End(reason);
            shared.Views.Clear();
        }

        void End(NetworkSessionEndReason reason)
        {
            pendingEvents.Enqueue(new NetworkSessionEndedEventArgs(reason));
        }

        public void StartGame()
        {
            shared.State = NetworkSessionState.Playing;
        }

        /// <summary>Raises the events that came about since the last update.</summary>
        public void Update()
        {
            if (disposed)
                throw new ObjectDisposedException("NetworkSession");
            while (pendingEvents.Count > 0)
            {
                EventArgs e = pendingEvents.Dequeue();
                if (e is GamerJoinedEventArgs && GamerJoined != null)
                    GamerJoined(this, (GamerJoinedEventArgs)e);
                else if (e is GamerLeftEventArgs && GamerLeft != null)
                    GamerLeft(this, (GamerLeftEventArgs)e);
                else if (e is NetworkSessionEndedEventArgs)
                {
                    if (shared.Views.Contains(this))
                        shared.Views.Remove(this);
                    if (SessionEnded != null)
                        SessionEnded(this, (NetworkSessionEndedEventArgs)e);
                }
            }
        }

        /// <summary>Leaves the session; when the host leaves, the session ends for everyone.</summary>
        public void Dispose()
        {
            if (disposed)
                return;
            if (shared.Views.Contains(this))
                RemoveMachine(machine, NetworkSessionEndReason.Disconnected);
            disposed = true;
        }
    }

    public sealed class NetworkMachine
    {
        internal NetworkMachine(NetworkSession session)
        {
            Session = session;
        }

        internal NetworkSession Session { get; }

        /// <summary>Kicks this machine out of the session.</summary>
        public void RemoveFromSession()
        {
            Session.RemoveMachine(this, NetworkSessionEndReason.RemovedByHost);
        }
    }

    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession(NetworkSession.Shared session)
        {
            Session = session;
        }

        internal NetworkSession.Shared Session { get; }

        internal IEnumerable<SignedInGamer> LocalGamers { get; set; }

        NetworkSession Host { get { return Session.Views.Count > 0 ? Session.Views[0] : null; } }

        public string HostGamertag
        {
            get { return Host == null ? "" : Host.AllGamers.First(g => g.IsHost).Gamertag; }
        }

        public int CurrentGamerCount { get { return Host == null ? 0 : Host.AllGamers.Count; } }

        public int OpenPublicGamerSlots
        {
            get { return Math.Max(0, Session.MaxGamers - Session.PrivateGamerSlots - CurrentGamerCount); }
        }
    }

    public sealed class AvailableNetworkSessionCollection : System.Collections.ObjectModel.ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }

        public void Dispose()
        {
        }
    }
}
