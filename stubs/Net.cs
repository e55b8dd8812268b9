// Stand-in for the Xbox 360 Net (System Link sessions) that MonoGame lacks. PacketWriter and PacketReader are a
// BinaryWriter and a BinaryReader over memory. A session holds only this machine's signed-in gamers: nothing goes
// over the network, and data sent reaches the recipient's queue at once.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        SystemLink
    }

    public enum SendDataOptions
    {
        ReliableInOrder
    }

    /// <summary>Writes an outgoing packet (a BinaryWriter over memory); SendData empties it.</summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        /// <summary>The bytes written; the writer is then empty again.</summary>
        internal byte[] TakeData()
        {
            MemoryStream oStream = (MemoryStream)BaseStream;
            byte[] abData = oStream.ToArray();
            oStream.SetLength(0);
            return abData;
        }
    }

    /// <summary>Reads an incoming packet (a BinaryReader over memory), filled by LocalNetworkGamer.ReceiveData.</summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        internal void SetData(byte[] abData)
        {
            MemoryStream oStream = (MemoryStream)BaseStream;
            oStream.SetLength(0);
            oStream.Write(abData, 0, abData.Length);
            oStream.Position = 0;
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
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> m_oIncoming = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(SignedInGamer oSignedInGamer)
            : base(oSignedInGamer.Gamertag, oSignedInGamer.m_oGame)
        {
        }

        /// <summary>True while a packet sent to this gamer waits to be read.</summary>
        public bool IsDataAvailable
        {
            get { lock (m_oIncoming) { return m_oIncoming.Count > 0; } }
        }

        /// <summary>Sends the packet to a gamer of the session; the writer is emptied.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            KeyValuePair<NetworkGamer, byte[]> oPacket = new KeyValuePair<NetworkGamer, byte[]>(this, data.TakeData());
            LocalNetworkGamer oRecipient = recipient as LocalNetworkGamer;
            if (oRecipient != null)
            {
                lock (oRecipient.m_oIncoming) { oRecipient.m_oIncoming.Enqueue(oPacket); }
            }
        }

        /// <summary>Reads the next packet into the reader; returns its size, or 0 (and no sender) if there is none.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> oPacket;
            lock (m_oIncoming)
            {
                if (m_oIncoming.Count == 0)
                {
                    sender = null;
                    return 0;
                }
                oPacket = m_oIncoming.Dequeue();
            }
            data.SetData(oPacket.Value);
            sender = oPacket.Key;
            return oPacket.Value.Length;
        }
    }

    /// <summary>A session this machine hosts; it holds only the local signed-in gamers.</summary>
    public sealed class NetworkSession : IDisposable
    {
        private readonly GamerCollection<LocalNetworkGamer> m_oLocalGamers;
        private readonly GamerCollection<NetworkGamer> m_oAllGamers;

        private NetworkSession(int nMaxLocalGamers)
        {
            List<LocalNetworkGamer> oLocal = new List<LocalNetworkGamer>();
            foreach (SignedInGamer oSignedIn in Gamer.SignedInGamers)
            {
                if (oLocal.Count < nMaxLocalGamers)
                    oLocal.Add(new LocalNetworkGamer(oSignedIn));
            }
            m_oLocalGamers = new GamerCollection<LocalNetworkGamer>(oLocal);
            m_oAllGamers = new GamerCollection<NetworkGamer>(new List<NetworkGamer>(oLocal));
        }

        /// <summary>Hosts a new session holding the signed-in gamers.</summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            return new NetworkSession(maxLocalGamers);
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return m_oLocalGamers; }
        }

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return m_oAllGamers; }
        }

        /// <summary>Nothing to pump: packets reach their recipient when sent.</summary>
        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A session found on the network (none is found here).</summary>
    public sealed class AvailableNetworkSession
    {
        private AvailableNetworkSession()
        {
        }

        public string HostGamertag
        {
            get { return ""; }
        }
    }
}
