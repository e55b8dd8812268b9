// Stand-in for the Xbox 360 Net (System Link sessions) that MonoGame lacks. PacketWriter and PacketReader are a
// BinaryWriter and a BinaryReader over memory. A session holds only this machine's signed-in gamer: nothing goes
// over the network, Find finds no session, and data sent reaches the session's own gamers at NetworkSession.Update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
    }

    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = 3,
    }

    /// <summary>Writes an outgoing packet (a BinaryWriter over memory); SendData empties it.</summary>
    public class PacketWriter : BinaryWriter
    {
        private readonly MemoryStream m_oStream;

        public PacketWriter()
            : this(new MemoryStream())
        {
        }

        private PacketWriter(MemoryStream oStream)
            : base(oStream)
        {
            m_oStream = oStream;
        }

        public int Length
        {
            get { return (int)m_oStream.Length; }
        }

        public int Position
        {
            get { return (int)m_oStream.Position; }
            set { m_oStream.Position = value; }
        }

        /// <summary>The bytes written; the writer is then empty again.</summary>
        internal byte[] TakeData()
        {
            Flush();
            byte[] abData = m_oStream.ToArray();
            m_oStream.SetLength(0);
            return abData;
        }
    }

    /// <summary>Reads an incoming packet (a BinaryReader over memory), filled by LocalNetworkGamer.ReceiveData.</summary>
    public class PacketReader : BinaryReader
    {
        private readonly MemoryStream m_oStream;

        public PacketReader()
            : this(new MemoryStream())
        {
        }

        private PacketReader(MemoryStream oStream)
            : base(oStream)
        {
            m_oStream = oStream;
        }

        public int Length
        {
            get { return (int)m_oStream.Length; }
        }

        public int Position
        {
            get { return (int)m_oStream.Position; }
            set { m_oStream.Position = value; }
        }

        internal void SetData(byte[] abData)
        {
            m_oStream.SetLength(0);
            m_oStream.Write(abData, 0, abData.Length);
            m_oStream.Position = 0;
        }
    }

    /// <summary>A gamer in a session.</summary>
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string szGamertag, Game oGame)
            : base(szGamertag, oGame)
        {
        }

        /// <summary>True for a gamer on this machine (here every gamer is).</summary>
        public bool IsLocal
        {
            get { return this is LocalNetworkGamer; }
        }
    }

    /// <summary>A gamer of this machine in a session: sends and receives packets.</summary>
    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly NetworkSession m_oSession;
        private readonly SignedInGamer m_oSignedInGamer;
        private readonly Queue<QueuedPacket> m_oIncoming = new Queue<QueuedPacket>();

        internal LocalNetworkGamer(NetworkSession oSession, SignedInGamer oSignedInGamer)
            : base(oSignedInGamer.Gamertag, oSignedInGamer.m_oGame)
        {
            m_oSession = oSession;
            m_oSignedInGamer = oSignedInGamer;
        }

        public SignedInGamer SignedInGamer
        {
            get { return m_oSignedInGamer; }
        }

        /// <summary>True while a packet sent to this gamer waits to be read.</summary>
        public bool IsDataAvailable
        {
            get
            {
                lock (m_oIncoming)
                {
                    return m_oIncoming.Count > 0;
                }
            }
        }

        /// <summary>Sends the packet to every gamer of the session (this one included); the writer is emptied.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            m_oSession.Send(this, data, null);
        }

        /// <summary>Sends the packet to one gamer of the session; the writer is emptied.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            if (recipient == null)
            {
                throw new ArgumentNullException("recipient");
            }
            m_oSession.Send(this, data, recipient);
        }

        /// <summary>Reads the next packet into the reader; returns its size, or 0 (and no sender) if there is none.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            QueuedPacket oPacket;
            lock (m_oIncoming)
            {
                if (m_oIncoming.Count == 0)
                {
                    sender = null;
                    return 0;
                }
                oPacket = m_oIncoming.Dequeue();
            }
            data.SetData(oPacket.m_abData);
            sender = oPacket.m_oSender;
            return oPacket.m_abData.Length;
        }

        internal void Deliver(QueuedPacket oPacket)
        {
            lock (m_oIncoming)
            {
                m_oIncoming.Enqueue(oPacket);
            }
        }
    }

    /// <summary>A session this machine hosts; it holds only the local signed-in gamer(s).</summary>
    public sealed class NetworkSession : IDisposable
    {
        private readonly NetworkSessionType m_eSessionType;
        private readonly GamerCollection<LocalNetworkGamer> m_oLocalGamers;
        private readonly GamerCollection<NetworkGamer> m_oAllGamers;
        private readonly List<QueuedPacket> m_oOutgoing = new List<QueuedPacket>();
        private bool m_bIsDisposed = false;

        private NetworkSession(NetworkSessionType eSessionType, int nMaxLocalGamers)
        {
            m_eSessionType = eSessionType;
            List<LocalNetworkGamer> oLocal = new List<LocalNetworkGamer>();
            List<NetworkGamer> oAll = new List<NetworkGamer>();
            foreach (SignedInGamer oSignedIn in Gamer.SignedInGamers)
            {
                if (oLocal.Count < nMaxLocalGamers)
                {
                    LocalNetworkGamer oGamer = new LocalNetworkGamer(this, oSignedIn);
                    oLocal.Add(oGamer);
                    oAll.Add(oGamer);
                }
            }
            m_oLocalGamers = new GamerCollection<LocalNetworkGamer>(oLocal);
            m_oAllGamers = new GamerCollection<NetworkGamer>(oAll);
        }

        /// <summary>Hosts a new session holding the signed-in gamer(s); throws if nobody is signed in.</summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            if (maxLocalGamers < 1 || maxLocalGamers > 4)
            {
                throw new ArgumentOutOfRangeException("maxLocalGamers");
            }
            if (maxGamers < 2 || maxGamers > 31)
            {
                throw new ArgumentOutOfRangeException("maxGamers");
            }
            if (Gamer.SignedInGamers.Count == 0)
            {
                throw new InvalidOperationException("No gamer is signed in.");
            }
            return new NetworkSession(sessionType, maxLocalGamers);
        }

        /// <summary>Looks for sessions of other machines: finds none.</summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            return new AvailableNetworkSessionCollection();
        }

        public NetworkSessionType SessionType
        {
            get { return m_eSessionType; }
        }

        /// <summary>True: this machine hosts every session it has.</summary>
        public bool IsHost
        {
            get { return true; }
        }

        public bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return m_oLocalGamers; }
        }

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return m_oAllGamers; }
        }

        /// <summary>Delivers the packets sent since the last Update.</summary>
        public void Update()
        {
            if (m_bIsDisposed)
            {
                throw new ObjectDisposedException("NetworkSession");
            }
            List<QueuedPacket> oPackets;
            lock (m_oOutgoing)
            {
                oPackets = new List<QueuedPacket>(m_oOutgoing);
                m_oOutgoing.Clear();
            }
            foreach (QueuedPacket oPacket in oPackets)
            {
                foreach (LocalNetworkGamer oGamer in m_oLocalGamers)
                {
                    if (oPacket.m_oRecipient == null || oPacket.m_oRecipient == oGamer)
                    {
                        oGamer.Deliver(oPacket);
                    }
                }
            }
        }

        public void Dispose()
        {
            m_bIsDisposed = true;
            lock (m_oOutgoing)
            {
                m_oOutgoing.Clear();
            }
        }

        internal void Send(LocalNetworkGamer oSender, PacketWriter oData, NetworkGamer oRecipient)
        {
            if (oData == null)
            {
                throw new ArgumentNullException("data");
            }
            if (m_bIsDisposed)
            {
                throw new ObjectDisposedException("NetworkSession");
            }
            if (oRecipient != null && !m_oAllGamers.Contains(oRecipient))
            {
                throw new ArgumentException("The recipient is not in this session.", "recipient");
            }
            QueuedPacket oPacket = new QueuedPacket(oData.TakeData(), oSender, oRecipient);
            lock (m_oOutgoing)
            {
                m_oOutgoing.Add(oPacket);
            }
        }
    }

    /// <summary>A packet on its way: its bytes, its sender and its recipient (null: every gamer).</summary>
    internal sealed class QueuedPacket
    {
        internal readonly byte[] m_abData;
        internal readonly NetworkGamer m_oSender;
        internal readonly NetworkGamer m_oRecipient;

        internal QueuedPacket(byte[] abData, NetworkGamer oSender, NetworkGamer oRecipient)
        {
            m_abData = abData;
            m_oSender = oSender;
            m_oRecipient = oRecipient;
        }
    }

    /// <summary>Search values for NetworkSession.Find (eight optional integers).</summary>
    public sealed class NetworkSessionProperties
    {
        private readonly int?[] m_anValues = new int?[8];

        public int? this[int index]
        {
            get { return m_anValues[index]; }
            set { m_anValues[index] = value; }
        }
    }

    /// <summary>A session found on the network (Find finds none here).</summary>
    public sealed class AvailableNetworkSession
    {
        private readonly string m_szHostGamertag;

        private AvailableNetworkSession(string szHostGamertag)
        {
            m_szHostGamertag = szHostGamertag;
        }

        public string HostGamertag
        {
            get { return m_szHostGamertag; }
        }
    }

    /// <summary>The sessions NetworkSession.Find found: always empty.</summary>
    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection()
            : base(new List<AvailableNetworkSession>())
        {
        }

        public void Dispose()
        {
        }
    }
}
