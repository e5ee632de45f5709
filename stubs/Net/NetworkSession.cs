// Stand-in for XNA's Microsoft.Xna.Framework.Net (Xbox LIVE and System Link sessions): the
// game's network service is not rebuilt; sessions are carried between processes on this machine
// over the loopback interface (SystemLink.cs), as System Link carried them between consoles.
// Each NetworkSession object is one machine's view, holding its own NetworkGamer objects. The
// machine that creates a session hosts it, with the local signed-in profiles it is given as its
// gamers (the first one is the host): it listens for other machines, lists the session for
// BeginFind, admits joining machines and relays packets between them. Packets are delivered, in
// order, to the gamers they are addressed to. The host leaving ends the session for everyone,
// its process ending disconnects them; a machine's connection closing is its gamers leaving.
// Every view reads its connections on the game's thread, in Update and IsDataAvailable, and
// raises its events in Update.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }
    public enum NetworkSessionState { Lobby, Playing, Ended }
    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

    /// <summary>
    /// Holds no values in this stub, so properties passed to BeginCreate or BeginFind change
    /// nothing. XNA's class stores integer values by index.
    /// </summary>
    public class NetworkSessionProperties
    {
    }

    public sealed class NetworkSession : IDisposable
    {
        /// <summary>A machine that joined the host's session, as the host sees it.</summary>
        sealed class Client
        {
            public Link Link;
            public NetworkMachine Machine;
            public readonly List<int> GamerIds = new List<int>();
        }

        readonly NetworkSessionType type;
        readonly int maxGamers;
        readonly int privateGamerSlots;
        readonly object sync = new object();
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly Queue<EventArgs> pendingEvents = new Queue<EventArgs>();
        readonly Dictionary<int, NetworkMachine> machines = new Dictionary<int, NetworkMachine>();
        NetworkMachine machine;
        NetworkSessionState state = NetworkSessionState.Lobby;
        bool ended;
        bool disposed;

        // The host's view: its listener, its listing file and the machines that joined.
        TcpListener listener;
        string listingFile;
        readonly List<Client> clients = new List<Client>();
        int nextGamerId;
        int nextMachineId = 1;

        // A joined machine's view: its connection to the host.
        Link host;

        NetworkSession(NetworkSessionType type, int maxGamers, int privateGamerSlots)
        {
            this.type = type;
            this.maxGamers = maxGamers;
            this.privateGamerSlots = privateGamerSlots;
        }

        /// <summary>
        /// Nothing here ever raises this event. XNA raises it when a signed-in gamer accepts a game
        /// invite.
        /// </summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { lock (sync) return new GamerCollection<NetworkGamer>(allGamers.ToList()); }
        }

        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get { lock (sync) return new GamerCollection<NetworkGamer>(allGamers.Where(g => !g.IsLocal).ToList()); }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { lock (sync) return new GamerCollection<LocalNetworkGamer>(allGamers.OfType<LocalNetworkGamer>().ToList()); }
        }

        /// <summary>
        /// Stored but never read: no host migration happens in this stub. In XNA, setting it lets
        /// another machine take over when the host leaves.
        /// </summary>
        public bool AllowHostMigration { get; set; }

        public bool IsHost { get { return listener != null; } }

        public int MaxGamers { get { return maxGamers; } }

        /// <summary>A view that has left, or was removed from, the session sees it ended.</summary>
        public NetworkSessionState SessionState
        {
            get { return disposed || ended ? NetworkSessionState.Ended : state; }
        }

        public NetworkSessionType SessionType { get { return type; } }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties,
            AsyncCallback callback, object asyncState)
        {
            NetworkSession session = null;
            Exception error = null;
            try
            {
                List<SignedInGamer> gamers = LocalGamerList(localGamers);
                session = new NetworkSession(sessionType, maxGamers, privateGamerSlots);
                session.machine = new NetworkMachine(session, 0);
                for (int i = 0; i < gamers.Count; i++)
                    session.Add(new LocalNetworkGamer(session.nextGamerId++, gamers[i], i == 0, session, session.machine));
                session.Listen();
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

        /// <summary>Asks the host of every session listed on this machine for its state.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            string folder = Link.ListingFolder;
            string[] listed = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.session") : new string[0];
            foreach (string file in listed)
            {
                AvailableNetworkSession available = Query(file);
                if (available == null)
                {
                    // Nobody answers there any more: the session is gone.
                    try { File.Delete(file); } catch (IOException) { }
                    continue;
                }
                available.LocalGamers = localGamers;
                // Only the session type and the free public slots filter the list here. The search
                // properties are ignored, whereas XNA matches sessions on them.
                if (available.Type == sessionType && available.OpenPublicGamerSlots > 0)
                    found.Add(available);
            }
            return CompletedAsyncResult.Complete(new AvailableNetworkSessionCollection(found), callback, asyncState);
        }

        static AvailableNetworkSession Query(string file)
        {
            int port;
            try
            {
                if (!int.TryParse(File.ReadAllText(file).Trim(), out port))
                    return null;
            }
            catch (IOException)
            {
                return null;
            }
            Link link = Link.Connect(port);
            if (link == null)
                return null;
            using (link)
            {
                link.Send(Message.Query, null);
                BinaryReader info = link.ReceiveWaiting();
                if (info == null || (Message)info.ReadByte() != Message.Info || info.ReadBoolean())
                    return null;
                return new AvailableNetworkSession
                {
                    Port = port,
                    Type = (NetworkSessionType)info.ReadInt32(),
                    HostGamertag = info.ReadString(),
                    CurrentGamerCount = info.ReadInt32(),
                    MaxGamers = info.ReadInt32(),
                    PrivateGamerSlots = info.ReadInt32(),
                };
            }
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return EndOperation<AvailableNetworkSessionCollection>(result);
        }

        /// <summary>Connects to the host, which admits this machine's gamers or says why not.</summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            object result;
            try
            {
                result = Join(availableSession.Port, LocalGamerList(availableSession.LocalGamers));
            }
            catch (Exception exception)
            {
                result = exception;
            }
            return CompletedAsyncResult.Complete(result, callback, asyncState);
        }

        static NetworkSession Join(int port, List<SignedInGamer> gamers)
        {
            Link link = Link.Connect(port);
            BinaryReader answer = null;
            if (link != null)
            {
                link.Send(Message.Join, w =>
                {
                    w.Write(gamers.Count);
                    foreach (SignedInGamer gamer in gamers)
                        w.Write(gamer.Gamertag);
                });
                answer = link.ReceiveWaiting();
            }
            Message kind = answer == null ? Message.Refused : (Message)answer.ReadByte();
            if (kind != Message.Welcome)
            {
                if (link != null)
                    link.Dispose();
                throw new NetworkSessionJoinException(answer == null
                    ? NetworkSessionJoinError.SessionNotFound : (NetworkSessionJoinError)answer.ReadInt32());
            }

            NetworkSession session = new NetworkSession((NetworkSessionType)answer.ReadInt32(), answer.ReadInt32(), answer.ReadInt32());
            session.host = link;
            session.state = (NetworkSessionState)answer.ReadInt32();
            session.machine = new NetworkMachine(session, answer.ReadInt32());
            session.machines[session.machine.Id] = session.machine;
            for (int i = answer.ReadInt32(); i > 0; i--)
                session.AddRemote(answer);
            for (int i = 0; i < gamers.Count; i++)
                session.Add(new LocalNetworkGamer(answer.ReadInt32(), gamers[i], false, session, session.machine));
            return session;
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

        static List<SignedInGamer> LocalGamerList(IEnumerable<SignedInGamer> localGamers)
        {
            List<SignedInGamer> gamers = localGamers == null ? new List<SignedInGamer>() : localGamers.ToList();
            if (gamers.Count == 0)
                throw new ArgumentException("A session needs at least one local gamer.", "localGamers");
            return gamers;
        }

        void Add(NetworkGamer gamer)
        {
            allGamers.Add(gamer);
            pendingEvents.Enqueue(new GamerJoinedEventArgs(gamer));
        }

        /// <summary>Adds a gamer of another machine, as the host describes it.</summary>
        void AddRemote(BinaryReader gamer)
        {
            int id = gamer.ReadInt32();
            string gamertag = gamer.ReadString();
            bool isHost = gamer.ReadBoolean();
            int machineId = gamer.ReadInt32();
            NetworkMachine owner;
            if (!machines.TryGetValue(machineId, out owner))
                machines[machineId] = owner = new NetworkMachine(this, machineId);
            Add(new NetworkGamer(id, gamertag, isHost, false, this, owner));
        }

        static void WriteGamer(BinaryWriter w, NetworkGamer gamer)
        {
            w.Write(gamer.Id);
            w.Write(gamer.Gamertag);
            w.Write(gamer.IsHost);
            w.Write(gamer.Machine.Id);
        }

        void RemoveGamers(IEnumerable<int> ids)
        {
            foreach (NetworkGamer gamer in allGamers.Where(g => ids.Contains(g.Id)).ToList())
            {
                allGamers.Remove(gamer);
                gamer.HasLeftSession = true;
                pendingEvents.Enqueue(new GamerLeftEventArgs(gamer));
            }
        }

        internal NetworkGamer GamerWithId(int id)
        {
            lock (sync)
                return allGamers.FirstOrDefault(g => g.Id == id);
        }

        /// <summary>Opens the session to other machines: a listener and the file that lists it.</summary>
        void Listen()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Directory.CreateDirectory(Link.ListingFolder);
            listingFile = Path.Combine(Link.ListingFolder, Environment.ProcessId + "-" + port + ".session");
            File.WriteAllText(listingFile, port.ToString());
            Thread accepting = new Thread(Accept);
            accepting.IsBackground = true;
            accepting.Start();
        }

        /// <summary>The host's thread: answers searches and admits joining machines.</summary>
        void Accept()
        {
            while (true)
            {
                Link link;
                try
                {
                    link = new Link(listener.AcceptSocket());
                }
                catch (Exception exception) when (exception is SocketException || exception is ObjectDisposedException || exception is InvalidOperationException)
                {
                    return;
                }
                BinaryReader request = link.ReceiveWaiting();
                if (request != null && (Message)request.ReadByte() == Message.Join)
                {
                    Admit(link, request);
                    continue;
                }
                if (request != null)
                    lock (sync)
                        link.Send(Message.Info, w =>
                        {
                            w.Write(ended);
                            w.Write((int)type);
                            w.Write(allGamers.First(g => g.IsHost).Gamertag);
                            w.Write(allGamers.Count);
                            w.Write(maxGamers);
                            w.Write(privateGamerSlots);
                        });
                link.Dispose();
            }
        }

        void Admit(Link link, BinaryReader request)
        {
            List<string> gamertags = new List<string>();
            for (int i = request.ReadInt32(); i > 0; i--)
                gamertags.Add(request.ReadString());
            lock (sync)
            {
                // A join is refused only when the session has ended, this view is disposed or the
                // gamer count has reached maxGamers. Unlike XNA, the private slots are not held
                // back for invited gamers.
                NetworkSessionJoinError? refusal = null;
                if (ended || disposed)
                    refusal = NetworkSessionJoinError.SessionNotFound;
                else if (allGamers.Count >= maxGamers)
                    refusal = NetworkSessionJoinError.SessionFull;
                if (refusal.HasValue)
                {
                    link.Send(Message.Refused, w => w.Write((int)refusal.Value));
                    link.Dispose();
                    return;
                }

                Client client = new Client { Link = link, Machine = new NetworkMachine(this, nextMachineId++) };
                List<NetworkGamer> present = allGamers.ToList();
                List<NetworkGamer> joined = new List<NetworkGamer>();
                foreach (string gamertag in gamertags)
                {
                    NetworkGamer gamer = new NetworkGamer(nextGamerId++, gamertag, false, false, this, client.Machine);
                    Add(gamer);
                    joined.Add(gamer);
                    client.GamerIds.Add(gamer.Id);
                }
                link.Send(Message.Welcome, w =>
                {
                    w.Write((int)type);
                    w.Write(maxGamers);
                    w.Write(privateGamerSlots);
                    w.Write((int)state);
                    w.Write(client.Machine.Id);
                    w.Write(present.Count);
                    foreach (NetworkGamer gamer in present)
                        WriteGamer(w, gamer);
                    foreach (NetworkGamer gamer in joined)
                        w.Write(gamer.Id);
                });
                foreach (Client other in clients)
                    foreach (NetworkGamer gamer in joined)
                        other.Link.Send(Message.GamerJoined, w => WriteGamer(w, gamer));
                clients.Add(client);
            }
        }

        /// <summary>Hands a packet to the gamers it is addressed to: on this machine, and through the host to the others.</summary>
        internal void Deliver(byte[] data, NetworkGamer sender, NetworkGamer recipient)
        {
            int recipientId = recipient == null ? -1 : recipient.Id;
            lock (sync)
            {
                DeliverHere(data, sender.Id, recipientId);
                byte[] message = DataMessage(data, sender.Id, recipientId);
                if (IsHost)
                    Relay(message, null, recipientId);
                else if (recipient == null || !recipient.IsLocal)
                    host.Send(message);
            }
        }

        static byte[] DataMessage(byte[] data, int senderId, int recipientId)
        {
            return Link.Write(Message.Data, w =>
            {
                w.Write(senderId);
                w.Write(recipientId);
                w.Write(data.Length);
                w.Write(data);
            });
        }

        void DeliverHere(byte[] data, int senderId, int recipientId)
        {
            foreach (LocalNetworkGamer gamer in allGamers.OfType<LocalNetworkGamer>())
                if (recipientId == -1 || gamer.Id == recipientId)
                    gamer.Enqueue(data, senderId);
        }

        /// <summary>The host sends a packet on to the other machines that hold its recipients.</summary>
        void Relay(byte[] message, Client from, int recipientId)
        {
            foreach (Client client in clients)
                if (client != from && (recipientId == -1 || client.GamerIds.Contains(recipientId)))
                    client.Link.Send(message);
        }

        /// <summary>Reads what has arrived from the other machines, on the game's thread.</summary>
        internal void Pump()
        {
            lock (sync)
            {
                if (disposed || ended)
                    return;
                if (IsHost)
                {
                    foreach (Client client in clients.ToList())
                    {
                        for (BinaryReader message; (message = client.Link.Receive()) != null; )
                            if ((Message)message.ReadByte() == Message.Data)
                            {
                                int senderId = message.ReadInt32(), recipientId = message.ReadInt32();
                                byte[] data = message.ReadBytes(message.ReadInt32());
                                DeliverHere(data, senderId, recipientId);
                                Relay(DataMessage(data, senderId, recipientId), client, recipientId);
                            }
                        if (client.Link.Closed)
                            RemoveClient(client, null);
                    }
                    return;
                }
                for (BinaryReader message; !ended && (message = host.Receive()) != null; )
                    switch ((Message)message.ReadByte())
                    {
                        case Message.GamerJoined:
                            AddRemote(message);
                            break;
                        case Message.GamerLeft:
                            RemoveGamers(new[] { message.ReadInt32() });
                            break;
                        case Message.Data:
                            int senderId = message.ReadInt32(), recipientId = message.ReadInt32();
                            DeliverHere(message.ReadBytes(message.ReadInt32()), senderId, recipientId);
                            break;
                        case Message.State:
                            state = (NetworkSessionState)message.ReadInt32();
                            break;
                        case Message.Ended:
                            End((NetworkSessionEndReason)message.ReadInt32());
                            break;
                    }
                if (!ended && host.Closed)
                    End(NetworkSessionEndReason.Disconnected);
            }
        }

        /// <summary>The host drops a machine: its gamers leave every view; a kicked machine is told why.</summary>
        void RemoveClient(Client client, NetworkSessionEndReason? reason)
        {
            if (reason.HasValue)
                client.Link.Send(Message.Ended, w => w.Write((int)reason.Value));
            client.Link.Dispose();
            clients.Remove(client);
            RemoveGamers(client.GamerIds);
            foreach (Client other in clients)
                foreach (int id in client.GamerIds)
                    other.Link.Send(Message.GamerLeft, w => w.Write(id));
        }

        /// <summary>Removes a machine from the session; the host removing itself ends it for everyone.</summary>
        internal void RemoveMachine(NetworkMachine removed, NetworkSessionEndReason reason)
        {
            if (removed == machine)
            {
                Dispose();
                return;
            }
            lock (sync)
            {
                if (!IsHost)
                    throw new InvalidOperationException("Only the host can remove a machine from the session.");
                Client client = clients.FirstOrDefault(c => c.Machine == removed);
                if (client != null)
                    RemoveClient(client, reason);
            }
        }

        void End(NetworkSessionEndReason reason)
        {
            ended = true;
            if (host != null)
                host.Dispose();
            pendingEvents.Enqueue(new NetworkSessionEndedEventArgs(reason));
        }

        /// <summary>
        /// No host check here, unlike XNA, which lets only the host start the game. On a joined
        /// view this changes only that view's own state, since it has no clients. No GameStarted
        /// event is raised.
        /// </summary>
        public void StartGame()
        {
            lock (sync)
            {
                state = NetworkSessionState.Playing;
                foreach (Client client in clients)
                    client.Link.Send(Message.State, w => w.Write((int)state));
            }
        }

        /// <summary>Reads what has arrived and raises the events that came about since the last update.</summary>
        public void Update()
        {
            if (disposed)
                throw new ObjectDisposedException("NetworkSession");
            Pump();
            while (true)
            {
                EventArgs e;
                lock (sync)
                {
                    if (pendingEvents.Count == 0)
                        return;
                    e = pendingEvents.Dequeue();
                }
                if (e is GamerJoinedEventArgs && GamerJoined != null)
                    GamerJoined(this, (GamerJoinedEventArgs)e);
                else if (e is GamerLeftEventArgs && GamerLeft != null)
                    GamerLeft(this, (GamerLeftEventArgs)e);
                else if (e is NetworkSessionEndedEventArgs && SessionEnded != null)
                    SessionEnded(this, (NetworkSessionEndedEventArgs)e);
            }
        }

        /// <summary>Leaves the session; when the host leaves, the session ends for everyone.</summary>
        public void Dispose()
        {
            lock (sync)
            {
                if (disposed)
                    return;
                disposed = true;
                if (host != null)
                    host.Dispose();
                if (!IsHost)
                    return;
                listener.Stop();
                try { File.Delete(listingFile); } catch (IOException) { }
                foreach (Client client in clients.ToList())
                {
                    client.Link.Send(Message.Ended, w => w.Write((int)NetworkSessionEndReason.HostEndedSession));
                    client.Link.Dispose();
                }
                clients.Clear();
            }
        }
    }

    public sealed class NetworkMachine
    {
        internal NetworkMachine(NetworkSession session, int id)
        {
            Session = session;
            Id = id;
        }

        internal NetworkSession Session { get; }
        internal int Id { get; }

        /// <summary>Kicks this machine out of the session.</summary>
        public void RemoveFromSession()
        {
            Session.RemoveMachine(this, NetworkSessionEndReason.RemovedByHost);
        }
    }

    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession()
        {
        }

        internal int Port { get; set; }
        internal NetworkSessionType Type { get; set; }
        internal int MaxGamers { get; set; }
        internal int PrivateGamerSlots { get; set; }
        internal IEnumerable<SignedInGamer> LocalGamers { get; set; }

        public string HostGamertag { get; internal set; }

        public int CurrentGamerCount { get; internal set; }

        public int OpenPublicGamerSlots
        {
            get { return Math.Max(0, MaxGamers - PrivateGamerSlots - CurrentGamerCount); }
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
