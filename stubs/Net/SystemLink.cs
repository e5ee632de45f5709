// Stand-in support for the network session stand-in (NetworkSession.cs): the transport that
// carries a session between processes on this machine, as System Link carried it between
// consoles on one network. A host listens on the loopback interface, on a port the system picks,
// and lists its open session as one small file, holding that port, in the folder named by
// XNA_SESSIONS_ROOT (by default XnaSessions under the system temp folder). A Link is one TCP
// connection that carries messages: a 4-byte length, then a type byte and its fields.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Microsoft.Xna.Framework.Net
{
    internal enum Message : byte { Query, Info, Join, Refused, Welcome, GamerJoined, GamerLeft, Data, Ended, State }

    internal sealed class Link : IDisposable
    {
        readonly Socket socket;
        readonly object writeLock = new object();
        byte[] buffer = new byte[65536];
        int count;

        public Link(Socket socket)
        {
            this.socket = socket;
            socket.NoDelay = true;
            socket.ReceiveTimeout = 5000;
        }

        /// <summary>Connects to a host's port on this machine; null when nothing listens there.</summary>
        public static Link Connect(int port)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(IPAddress.Loopback, port);
                return new Link(socket);
            }
            catch (SocketException)
            {
                socket.Dispose();
                return null;
            }
        }

        /// <summary>True once the other end has closed the connection or it failed.</summary>
        public bool Closed { get; private set; }

        public static byte[] Write(Message type, Action<BinaryWriter> fields)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(0);
                writer.Write((byte)type);
                if (fields != null)
                    fields(writer);
                writer.Flush();
                byte[] message = stream.ToArray();
                BitConverter.GetBytes(message.Length - 4).CopyTo(message, 0);
                return message;
            }
        }

        public void Send(Message type, Action<BinaryWriter> fields)
        {
            Send(Write(type, fields));
        }

        public void Send(byte[] message)
        {
            lock (writeLock)
            {
                if (Closed)
                    return;
                try
                {
                    socket.Send(message);
                }
                catch (Exception exception) when (exception is SocketException || exception is ObjectDisposedException)
                {
                    Closed = true;
                }
            }
        }

        /// <summary>Waits, up to the receive timeout, for the next message; null if none comes.</summary>
        public BinaryReader ReceiveWaiting()
        {
            BinaryReader message;
            while ((message = Take()) == null && !Closed)
                Fill(true);
            return message;
        }

        /// <summary>Takes the next message that has already arrived, without waiting; null if none has.</summary>
        public BinaryReader Receive()
        {
            BinaryReader message = Take();
            if (message == null && !Closed)
            {
                Fill(false);
                message = Take();
            }
            return message;
        }

        void Fill(bool wait)
        {
            try
            {
                do
                {
                    if (!wait && socket.Available == 0)
                    {
                        // Readable with nothing to read: the other end has closed.
                        if (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0)
                            Closed = true;
                        return;
                    }
                    if (buffer.Length - count < 65536)
                        Array.Resize(ref buffer, buffer.Length * 2);
                    int received = socket.Receive(buffer, count, buffer.Length - count, SocketFlags.None);
                    if (received == 0)
                        Closed = true;
                    count += received;
                    wait = false;
                }
                while (!Closed);
            }
            catch (Exception exception) when (exception is SocketException || exception is ObjectDisposedException)
            {
                Closed = true;
            }
        }

        BinaryReader Take()
        {
            if (count < 4)
                return null;
            int length = BitConverter.ToInt32(buffer, 0);
            if (count < 4 + length)
                return null;
            byte[] message = new byte[length];
            Buffer.BlockCopy(buffer, 4, message, 0, length);
            count -= 4 + length;
            Buffer.BlockCopy(buffer, 4 + length, buffer, 0, count);
            return new BinaryReader(new MemoryStream(message));
        }

        public void Dispose()
        {
            lock (writeLock)
                Closed = true;
            socket.Dispose();
        }

        /// <summary>The folder where the open sessions of this machine are listed.</summary>
        public static string ListingFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("XNA_SESSIONS_ROOT");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "XnaSessions") : folder;
            }
        }
    }
}
