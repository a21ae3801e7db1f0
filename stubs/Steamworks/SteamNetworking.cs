// Stand-in for Steamworks.NET's SteamNetworking (Steam's peer-to-peer packets). A packet is a file in the
// receiver's inbox; the receiver reads it once it has accepted a session with the sender. IsP2PPacketAvailable
// and ReadP2PPacket take ref parameters, as the game passes them (Steamworks.NET has out).
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamNetworking
	{
		sealed class Packet
		{
			public CSteamID sender;
			public int channel;
			public byte[] data;
		}

		static List<Packet> packets;
		// Peers whose packets are delivered: accepted, or sent to by this session.
		static HashSet<ulong> sessions;
		// Peers whose session request is raised and not yet answered.
		static HashSet<ulong> requested;

		internal static void Reset()
		{
			packets = new List<Packet>();
			sessions = new HashSet<ulong>();
			requested = new HashSet<ulong>();
		}

		/// <summary>A packet from the inbox: the first one of a peer without a session raises P2PSessionRequest_t.</summary>
		internal static void Receive(CSteamID sender, int channel, byte[] data)
		{
			packets.Add(new Packet { sender = sender, channel = channel, data = data });
			if (!sessions.Contains(sender.m_SteamID) && requested.Add(sender.m_SteamID))
				SteamAPI.Post(new P2PSessionRequest_t { m_steamIDRemote = sender });
		}

		/// <summary>Queues the bytes for the receiver, after those sent before; reliable or not, nothing is lost.
		/// Sending opens the session on this side.</summary>
		public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
		{
			if (!steamIDRemote.IsValid()) return false;
			byte[] data = new byte[cubData];
			Array.Copy(pubData, data, cubData);
			sessions.Add(steamIDRemote.m_SteamID);
			Server.Send(steamIDRemote, "p2p", nChannel, data);
			return true;
		}

		public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
		{
			requested.Remove(steamIDRemote.m_SteamID);
			sessions.Add(steamIDRemote.m_SteamID);
			return true;
		}

		/// <summary>Drops the session and the packets of the peer not read yet; its next packet asks again.</summary>
		public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
		{
			sessions.Remove(steamIDRemote.m_SteamID);
			requested.Remove(steamIDRemote.m_SteamID);
			packets.RemoveAll(packet => packet.sender == steamIDRemote);
			return true;
		}

		/// <summary>Whether a packet of a peer with a session waits on the channel, and its size.</summary>
		public static bool IsP2PPacketAvailable(ref uint pcubMsgSize, int nChannel = 0)
		{
			Packet packet = Next(nChannel);
			if (packet == null)
			{
				Server.Receive();
				packet = Next(nChannel);
			}
			pcubMsgSize = packet == null ? 0 : (uint)packet.data.Length;
			return packet != null;
		}

		/// <summary>Takes the next packet of the channel: its bytes (up to cubDest), size and sender.</summary>
		public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, ref uint pcubMsgSize, ref CSteamID psteamIDRemote, int nChannel = 0)
		{
			Packet packet = Next(nChannel);
			if (packet == null) return false;
			packets.Remove(packet);
			Array.Copy(packet.data, pubDest, Math.Min(packet.data.Length, (int)cubDest));
			pcubMsgSize = (uint)packet.data.Length;
			psteamIDRemote = packet.sender;
			return true;
		}

		static Packet Next(int channel)
		{
			return packets.Find(packet => packet.channel == channel && sessions.Contains(packet.sender.m_SteamID));
		}
	}
}
