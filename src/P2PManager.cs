using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Device class to manage peer to peer sending and reciving messages, as well as creation of connection between clients
/// </summary>
public static class P2PManager
{
	/// <summary>
	/// Holds the peers that have an open session. A peer is added on an accepted request or a
	/// successful reliable send, never twice. Initialize must run before any other member uses this
	/// list.
	/// </summary>
	private static List<CSteamID> steamIDRemote;
	private static SteamNetwork steamNetwork;

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public static void Initialize()
	{
		steamNetwork = (Platform.Current as SteamPlatform).Network;
		steamIDRemote = new List<CSteamID>();
	}

	/// <summary>
	/// Clears the steam identifier remote.
	/// </summary>
	public static void ClearSteamIDRemote()
	{
		steamIDRemote.Clear();
	}

	/// <summary>
	/// Gets the number of steam id remotes.
	/// </summary>
	/// <value>The steam identifier remote count.</value>
	public static int SteamIDRemoteCount
	{
		get
		{
			return steamIDRemote.Count;
		}
	}

	/// <summary>
	/// Sends P2PPacket to all not including sender
	/// </summary>
	/// <returns><c>true</c>, if P2P packet was sent, <c>false</c> otherwise.</returns>
	/// <param name="message">Message.</param>
	/// <param name="notSendTo">Not send to (sender).</param>
	public static bool SendP2PPacket(BaseServerMessage message, CSteamID notSendTo)
	{
		// Skips members that left, this client and notSendTo. One failed send makes the result
		// false, but the remaining members are still tried.
		bool result = true;
		foreach (LobbyMember current in LobbyMembersManager.LobbyMembers.Values)
		{
			if (LobbyMembersManager.LeftMembers.ContainsKey(current.steamID.m_SteamID))
			{
				continue;
			}
			if (current.steamID.m_SteamID == steamNetwork.GetSteamID() || notSendTo.m_SteamID == current.steamID.m_SteamID)
			{
				continue;
			}
			if (!P2PManager.SendP2PPacket(current.steamID, message))
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Sends P2PPacket to everyone
	/// </summary>
	/// <returns><c>true</c>, if P2 packet was sent, <c>false</c> otherwise.</returns>
	/// <param name="message">Message.</param>
	public static bool SendP2PPacket(BaseServerMessage message)
	{
		bool result = true;
		foreach (LobbyMember current in LobbyMembersManager.LobbyMembers.Values)
		{
			if (LobbyMembersManager.LeftMembers.ContainsKey(current.steamID.m_SteamID))
			{
				continue;
			}
			if (current.steamID.m_SteamID == steamNetwork.GetSteamID())
			{
				continue;
			}
			if (!P2PManager.SendP2PPacket(current.steamID, message))
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Sends P2PPacket to specified user
	/// </summary>
	/// <returns><c>true</c>, if P2P packet was sent, <c>false</c> otherwise.</returns>
	/// <param name="steamIDRemote">user steam identifier.</param>
	/// <param name="message">Message.</param>
	public static bool SendP2PPacket(CSteamID _steamIDRemote, BaseServerMessage message)
	{
		bool result = P2PManager.SendP2PPacket(_steamIDRemote, message.ToBytes());
		// A successful send opens a session, so the peer is tracked here for later closing.
		if (result && !P2PManager.steamIDRemote.Contains(_steamIDRemote))
		{
			P2PManager.steamIDRemote.Add(_steamIDRemote);
		}
		return result;
	}

	/// <summary>
	/// Sends bytes as packet to specified user
	/// </summary>
	/// <returns><c>true</c>, if P2PPacket was sent, <c>false</c> otherwise.</returns>
	/// <param name="steamIDRemote">user steam identifier.</param>
	/// <param name="data">buffer with data.</param>
	public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] data)
	{
		// Reliable delivery on channel 0, the same channel CheckP2PPackets reads from.
		return SteamNetworking.SendP2PPacket(steamIDRemote, data, (uint)data.Length, EP2PSend.k_EP2PSendReliable, 0);
	}

	/// <summary>
	/// Sends P2PPacket to everyone unreliable
	/// </summary>
	/// <returns><c>true</c>, if P2P packet was sent, <c>false</c> otherwise.</returns>
	/// <param name="message">Message.</param>
	public static bool SendP2PPacketUnreliable(BaseServerMessage message)
	{
		bool result = true;
		foreach (LobbyMember current in LobbyMembersManager.LobbyMembers.Values)
		{
			if (LobbyMembersManager.LeftMembers.ContainsKey(current.steamID.m_SteamID))
			{
				continue;
			}
			if (current.steamID.m_SteamID == steamNetwork.GetSteamID())
			{
				continue;
			}
			if (!P2PManager.SendP2PPacketUnreliable(current.steamID, message))
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Sends P2PPacket to specified user unreliable
	/// </summary>
	/// <returns><c>true</c>, if P2P packet was sent, <c>false</c> otherwise.</returns>
	/// <param name="steamIDRemote">user steam identifier.</param>
	/// <param name="message">Message.</param>
	public static bool SendP2PPacketUnreliable(CSteamID steamIDRemote, BaseServerMessage message)
	{
		return P2PManager.SendP2PPacketUnreliable(steamIDRemote, message.ToBytes());
	}

	/// <summary>
	/// Sends bytes as packet to specified user
	/// </summary>
	/// <returns><c>true</c>, if P2PPacket was sent, <c>false</c> otherwise.</returns>
	/// <param name="steamIDRemote">user steam identifier.</param>
	/// <param name="data">buffer with data.</param>
	public static bool SendP2PPacketUnreliable(CSteamID steamIDRemote, byte[] data)
	{
		return SteamNetworking.SendP2PPacket(steamIDRemote, data, (uint)data.Length, EP2PSend.k_EP2PSendUnreliable, 0);
	}

	/// <summary>
	/// Closes the p2 p session with user in param.
	/// </summary>
	/// <param name="steamID">Steam identifier.</param>
	public static void CloseP2PSessionWithUser(ulong steamID)
	{
		// Closes the tracked session first. It then closes again by raw ID, so a peer that was
		// never tracked is also closed. The connected-member entry is removed either way.
		int trackedIndex = -1;
		for (int i = 0; i < steamIDRemote.Count; i++)
		{
			if (steamIDRemote[i].m_SteamID == steamID)
			{
				trackedIndex = i;
				steamNetwork.CloseP2PSessionWithUser(steamIDRemote[i]);
				break;
			}
		}
		if (trackedIndex >= 0)
		{
			steamIDRemote.RemoveAt(trackedIndex);
		}
		steamNetwork.CloseP2PSessionWithUser(new CSteamID(steamID));
		LobbyMembersManager.RemoveConnectedMember(steamID);
	}

	/// <summary>
	/// Closes the p2 p session with all users.
	/// </summary>
	public static void CloseP2PSessionWithAllUsers()
	{
		for (int i = 0; i < steamIDRemote.Count; i++)
		{
			steamNetwork.CloseP2PSessionWithUser(steamIDRemote[i]);
		}
		steamIDRemote.Clear();
		LobbyMembersManager.ClearConnectedMembers();
	}

	/// <summary>
	/// Recived a request for p2p connection
	/// </summary>
	/// <param name="pCallback">P callback.</param>
	public static void OnP2PSessionRequest(P2PSessionRequest_t pCallback)
	{
		// Every request is accepted, even from a peer already tracked. MultiplayerManager is told
		// only about new peers, along with the new count.
		if (steamNetwork.AcceptP2PSessionWithUser(pCallback.m_steamIDRemote) && !steamIDRemote.Contains(pCallback.m_steamIDRemote))
		{
			steamIDRemote.Add(pCallback.m_steamIDRemote);
			MultiplayerManager.Instance.OnP2PConnectionRequest(steamIDRemote.Count);
		}
	}

	/// <summary>
	/// Raised when connection with some lobby member fails.
	/// </summary>
	/// <param name="pCallback">P callback.</param>
	public static void OnP2PSessionConnectFail(P2PSessionConnectFail_t pCallback)
	{
		// Failures from untracked peers are ignored. A peer that already left gets its session
		// closed instead of raising a connection error.
		if (steamIDRemote.Contains(pCallback.m_steamIDRemote))
		{
			if (LobbyMembersManager.LeftMembers.ContainsKey(pCallback.m_steamIDRemote.m_SteamID))
			{
				Debug.Log("OnP2PSessionConnectFail with LEFT MEMBER");
				CloseP2PSessionWithUser(pCallback.m_steamIDRemote.m_SteamID);
				return;
			}

			//handle connection error, although SteamNetworking automaticly retry connection in case of failures
			MultiplayerManager.Instance.OnConnectionError(pCallback.m_steamIDRemote);
		}
	}

	/// <summary>
	/// Reads and handles the p2p packets in the loop.
	/// </summary>
	public static void CheckP2PPackets()
	{
		uint packetSize = 0u;
		CSteamID steamIdRemote = default(CSteamID);
		uint bytesRead = 0u;
		// IsP2PPacketAvailable writes the next packet's size into packetSize, and the buffer is sized
		// to match.
		while (SteamNetworking.IsP2PPacketAvailable(ref packetSize, 0))
		{
			byte[] packet = new byte[packetSize];
			bool read = SteamNetworking.ReadP2PPacket(packet, packetSize, ref bytesRead, ref steamIdRemote, 0);

			// Packets from non-members are still read, which takes them off the queue, and then
			// dropped.
			LobbyMember lobbyMember = LobbyMembersManager.GetLobbyMember(steamIdRemote.m_SteamID);
			if (lobbyMember == null)
			{
				continue;
			}

			// This check must stay before packet[0], because an empty packet gives a zero-length
			// buffer.
			if (packetSize < 1u || !read)
			{
				continue;
			}

			GameNetworkMessage gameNetworkMessage = (GameNetworkMessage)packet [0];
			// Ping and PlayerUpdate are left out of this log.
			if (gameNetworkMessage != GameNetworkMessage.Ping && gameNetworkMessage != GameNetworkMessage.PlayerUpdate && Debugger.MultiplayerMessages)
			{
				Debug.Log(string.Format("Network message {0}", gameNetworkMessage));
			}
			MultiplayerManager.Instance.OnP2PMessageReceived(gameNetworkMessage, packet, lobbyMember, steamIdRemote);
		}
	}
}
