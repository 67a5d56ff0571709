// Stand-in for Steamworks.NET's SteamNetworking P2P calls (in-process queues keyed by the receiving user).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamNetworking
    {
        private class Packet
        {
            public byte[] data;
            public CSteamID sender;
            public int channel;
        }

        private static readonly Dictionary<ulong, List<Packet>> queues = new Dictionary<ulong, List<Packet>>();

        /// <summary>
        /// sendType is ignored: every packet is kept and delivered in order and the call always
        /// returns true, where Steam may drop unreliable packets and returns false for an invalid
        /// target or an oversized packet.
        /// </summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] data, uint length, EP2PSend sendType, int channel = 0)
        {
            byte[] copy = new byte[length];
            Array.Copy(data, copy, length);
            lock (queues)
            {
                List<Packet> queue;
                if (!queues.TryGetValue(steamIDRemote.m_SteamID, out queue))
                {
                    queue = new List<Packet>();
                    queues[steamIDRemote.m_SteamID] = queue;
                }
                queue.Add(new Packet { data = copy, sender = SteamUser.GetSteamID(), channel = channel });
            }
            return true;
        }

        public static bool IsP2PPacketAvailable(out uint msgSize, int channel = 0)
        {
            lock (queues)
            {
                Packet packet = Next(channel);
                msgSize = packet == null ? 0u : (uint)packet.data.Length;
                return packet != null;
            }
        }

        public static bool ReadP2PPacket(byte[] dest, uint destSize, out uint msgSize, out CSteamID remoteID, int channel = 0)
        {
            lock (queues)
            {
                Packet packet = Next(channel);
                if (packet == null)
                {
                    msgSize = 0;
                    remoteID = new CSteamID(0);
                    return false;
                }
                queues[SteamUser.SignedInUser].Remove(packet);
                msgSize = (uint)packet.data.Length;
                remoteID = packet.sender;
                Array.Copy(packet.data, dest, Math.Min(msgSize, destSize));
                return true;
            }
        }

        public static void ClearPackets()
        {
            lock (queues)
            {
                queues.Clear();
            }
        }

        private static Packet Next(int channel)
        {
            List<Packet> queue;
            if (!queues.TryGetValue(SteamUser.SignedInUser, out queue))
            {
                return null;
            }
            return queue.Find(p => p.channel == channel);
        }
    }
}
