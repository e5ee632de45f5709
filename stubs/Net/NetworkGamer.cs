// Stand-in for XNA's network gamers and packets (Microsoft.Xna.Framework.Net), part of the
// session stand-in in NetworkSession.cs: PacketWriter and PacketReader are binary writer and
// reader over memory; SendData hands a copy of the written packet to the session, which carries
// it to the machines of its recipients, and empties the writer; ReceiveData loads the next
// packet that reached this gamer into the reader.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(int id, string gamertag, bool isHost, bool isLocal, NetworkSession session, NetworkMachine machine)
            : base(gamertag)
        {
            Id = id;
            IsHost = isHost;
            IsLocal = isLocal;
            Session = session;
            Machine = machine;
        }

        internal int Id { get; }
        internal NetworkSession Session { get; }

        public bool IsHost { get; }
        public bool IsLocal { get; }
        public NetworkMachine Machine { get; }
        /// <summary>
        /// Always true in this stub. In XNA, readiness is whatever each gamer last set through
        /// LocalNetworkGamer.IsReady.
        /// </summary>
        public bool IsReady { get { return true; } }
        /// <summary>
        /// No voice chat in this stub: HasVoice, IsTalking and IsMutedByLocalUser are always false.
        /// XNA reports each gamer's headset and chat state.
        /// </summary>
        public bool HasVoice { get { return false; } }
        public bool IsTalking { get { return false; } }
        public bool IsMutedByLocalUser { get { return false; } }
        public bool HasLeftSession { get; internal set; }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        struct Packet
        {
            public byte[] Data;
            public int SenderId;
        }

        readonly Queue<Packet> inbox = new Queue<Packet>();

        internal LocalNetworkGamer(int id, SignedInGamer signedInGamer, bool isHost, NetworkSession session, NetworkMachine machine)
            : base(id, signedInGamer.Gamertag, isHost, true, session, machine)
        {
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; }

        /// <summary>Reads what has arrived for the session, then tells whether a packet waits for this gamer.</summary>
        public bool IsDataAvailable
        {
            get
            {
                Session.Pump();
                lock (inbox) return inbox.Count > 0;
            }
        }

        internal void Enqueue(byte[] data, int senderId)
        {
            lock (inbox)
                inbox.Enqueue(new Packet { Data = data, SenderId = senderId });
        }

        /// <summary>Sends the packet to every gamer in the session.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            // The options are ignored, and every packet is queued in order as if ReliableInOrder
            // were given. In XNA, a send without Reliable may be lost and one without InOrder may
            // arrive out of order.
            Session.Deliver(data.TakePacket(), this, null);
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            if (recipient == null)
                throw new ArgumentNullException("recipient");
            Session.Deliver(data.TakePacket(), this, recipient);
        }

        /// <summary>Reads the next packet into the reader; returns its length in bytes.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            Packet packet;
            lock (inbox)
            {
                if (inbox.Count == 0)
                    throw new InvalidOperationException("No data is available.");
                packet = inbox.Dequeue();
            }
            sender = Session.GamerWithId(packet.SenderId);
            data.Load(packet.Data);
            return packet.Data.Length;
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        internal byte[] TakePacket()
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            Flush();
            byte[] packet = stream.ToArray();
            stream.SetLength(0);
            return packet;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position { get { return (int)BaseStream.Position; } }

        internal void Load(byte[] packet)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(packet, 0, packet.Length);
            stream.Position = 0;
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        internal NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { EndReason = endReason; }
        public NetworkSessionEndReason EndReason { get; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        internal InviteAcceptedEventArgs(SignedInGamer gamer) { Gamer = gamer; }
        public SignedInGamer Gamer { get; }
    }

    public enum NetworkSessionJoinError { SessionNotFound, SessionNotJoinable, SessionFull }

    public class NetworkException : Exception
    {
        public NetworkException() { }
        public NetworkException(string message) : base(message) { }
    }

    public class NetworkNotAvailableException : NetworkException
    {
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(NetworkSessionJoinError joinError)
            : base("The session could not be joined: " + joinError)
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinError JoinError { get; }
    }
}
