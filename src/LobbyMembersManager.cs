/*
 * Keeps the lobby roster for a four-seat match in static state: the current members read from
 * Steam lobby member data, members who dropped out mid-game, members with a P2P session, and
 * members who have lost. Initialize must run before any other call, since every collection is
 * created there. Seats 0 to 3 map to Steam IDs, with 0 marking an empty seat. RefreshLobbyMembers
 * rebuilds the roster from the Steam lobby, assigns seats through UpdateLobbyMemberId and pushes
 * each valid member to the avatar UI, while left members are folded back in so they keep their
 * seat.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public static class LobbyMembersManager
{
	private static SteamNetwork steamNetWork;
	//The map used to store the association of the lobby members with the in-game playerIds
	private static Dictionary<int, ulong> lobbyMemberByIds;
	//Lobby Members stored on steamId
	private static Dictionary<ulong, LobbyMember> lobbyMembers;
	//Keeps track of the members that left the lobby
	private static Dictionary<ulong, LobbyMember> leftMembers;
	//Keeps track of the members that have an established P2P session
	private static List<ulong> connectedMembers;
	//Keeps track of the members that have lost the game
	private static List<ulong> deadMembers;
	//Keeps track of the total number of players
	private static int currentPlayerMaxCount;

	/// <summary>
	/// These getters hand out the live collections, so a caller's changes affect the manager
	/// directly; ClearLobbyMembers and RefreshLobbyMembers replace lobbyMembers, so a reference
	/// held across those calls keeps the old contents.
	/// </summary>
	public static Dictionary<ulong, LobbyMember> LobbyMembers { get { return lobbyMembers; } }
	public static Dictionary<ulong, LobbyMember> LeftMembers { get { return leftMembers; } }
	public static List<ulong> ConnectedMembers { get { return connectedMembers; } }
	public static List<ulong> DeadMembers { get { return deadMembers; } }

	public static void Initialize()
	{
		steamNetWork = (Platform.Current as SteamPlatform).Network;
		lobbyMemberByIds = new Dictionary<int, ulong>();
		// Seats are fixed at four keys, 0 to 3, each starting at 0 for empty; later lookups index
		// these keys directly, so reading an id outside that range throws KeyNotFoundException.
		for (int i = 0; i < 4; i++)
		{
			lobbyMemberByIds.Add(i, 0);
		}

		lobbyMembers = new Dictionary<ulong, LobbyMember>();
		leftMembers = new Dictionary<ulong, LobbyMember>();
		connectedMembers = new List<ulong>();
		deadMembers = new List<ulong>();
	}

	public static void SetPlayersCount(int count)
	{
		currentPlayerMaxCount = count;
	}

	public static void SetLobbyMemberData(MemberDataKey dataKey, string value)
	{
		steamNetWork.SetLobbyMemberData(dataKey.ToString(), value);
	}

	public static string GetLobbyMemberData(MemberDataKey dataKey, CSteamID steamId)
	{
		return steamNetWork.GetLobbyMemberData(steamId, dataKey.ToString());
	}

	public static int GetMembersCount()
	{
		return lobbyMembers.Count;
	}

	public static LobbyMember GetLobbyMember(ulong streamId)
	{
		// Falls back to leftMembers so a player who dropped mid-game still resolves; returns null
		// when neither map holds the ID, which is what an empty seat (ID 0) normally gives.
		if (lobbyMembers.ContainsKey(streamId))
		{
			return lobbyMembers[streamId];
		}
		else if (leftMembers.ContainsKey(streamId))
		{
			return leftMembers[streamId];
		}

		return null;
	}

	public static LobbyMember GetLobbyMemberById(int playerId)
	{
		return GetLobbyMember(lobbyMemberByIds[playerId]);
	}

	public static LobbyMember LocalMember()
	{
		// Seat 0 is the one UpdateLobbyMemberId reserves for the local Steam user.
		return GetLobbyMember(lobbyMemberByIds[0]);
	}

	public static CSteamID GetLobbyByIndex(int id)
	{
		return steamNetWork.GetLobbyByIndex(id);
	}

	public static void ClearLobbyMember(int playerId)
	{
		// Only frees the seat; the member stays in lobbyMembers until the roster is rebuilt.
		lobbyMemberByIds[playerId] = 0;
	}

	public static void ClearLobbyMembers()
	{
		lobbyMembers = new Dictionary<ulong, LobbyMember>();
		lobbyMembers.Clear();
		for (int i = 0; i < 4; i++)
		{
			if (lobbyMemberByIds.ContainsKey(i))
			{
				lobbyMemberByIds[i] = 0;
			}
		}
	}

	public static void ClearAll()
	{
		ClearLobbyMembers();
		deadMembers.Clear();
		leftMembers.Clear();
		connectedMembers.Clear();
	}

	public static void ClearConnectedMembers()
	{
		connectedMembers.Clear();
	}

	public static void AddConnectedMember(ulong steamID)
	{
		if (!connectedMembers.Contains(steamID))
		{
			connectedMembers.Add(steamID);
		}
	}

	public static void RemoveConnectedMember(ulong steamID)
	{
		if (connectedMembers.Contains(steamID))
		{
			connectedMembers.Remove(steamID);
		}
	}

	public static bool IsValidMember(ulong steamID)
	{
		// A member counts as valid while it is in neither the dead list nor the left map.
		return !deadMembers.Contains(steamID) && !leftMembers.ContainsKey(steamID);
	}

	public static void LobbyMemberDied(ulong steamID)
	{
		if (!deadMembers.Contains(steamID))
		{
			deadMembers.Add(steamID);
		}
	}

	public static bool IsLobbyMemberDead(int id)
	{
		LobbyMember member = LobbyMembersManager.GetLobbyMemberById(id);

		// An empty or unresolved seat reports dead, so it is never counted as an alive opponent.
		if (member != null)
		{
			return deadMembers.Contains(member.steamID.m_SteamID);
		}

		return true;
	}

	public static void ClearDeadMembers()
	{
		deadMembers.Clear();
	}

	public static void ClearDeadMember(ulong steamID)
	{
		if (deadMembers.Contains(steamID))
		{
			deadMembers.Remove(steamID);
		}
	}

	public static bool IsGameOver()
	{
		bool gameOver = false;

		//Check if only 1 player is alive
		gameOver = deadMembers.Count >= (currentPlayerMaxCount - 1);

		return gameOver;
	}

	public static void ClearLeftMembers()
	{
		leftMembers.Clear();
	}

	//Tries to update the Ids so no empty Ids are left
	public static void UpdateEmptyLobbyMemberIds()
	{
		// With four seats the outer loop visits seats 1 and 2 only: seat 0 belongs to the local
		// player and seat 3 has no later seat to pull from.
		for (int i = 1; i < (lobbyMemberByIds.Count - 1); i++)
		{
			//Fills an empty slot from the next seats until one of them holds a member
			for (int j = i + 1; lobbyMemberByIds[i] <= 0 && j < lobbyMemberByIds.Count; j++)
			{
				// Each pass moves seat j into seat i and empties j, stopping once seat i holds a
				// member. Example: [L, 0, 0, C] becomes [L, C, 0, 0], since j = 2 copies an empty
				// seat and j = 3 moves C.
				lobbyMemberByIds[i] = lobbyMemberByIds[j];
				lobbyMemberByIds[j] = 0;
			}
		}

		//Ensure the members have the correct id
		for (int i = 1; i < lobbyMemberByIds.Count; i++)
		{

			// Empty seats resolve to null and are skipped; the member object itself, whether held
			// in lobbyMembers or leftMembers, takes the new seat number.
			LobbyMember member = LobbyMembersManager.GetLobbyMemberById(i);
			if (member != null)
			{
				if (member.playerId != i)
				{
					if (Debugger.Multiplayer)
					{
						Debug.Log("UpdateEmptyLobbyMemberIds-> Member: " + member.playerId + " has new ID: " + i);
					}

					member.playerId = i;
				}
			}
		}
	}

	public static void UpdateLobbyMemberId(LobbyMember member)
	{
		int index = -1;

		//If the lobby members don't contain the steamId perform an insertion
		if (!(lobbyMemberByIds.ContainsValue(member.steamID.m_SteamID)))
		{
			// Takes the first empty seat the scan reaches, skipping seat 0 unless the member is
			// the local Steam user, so remote players only fill seats 1 to 3.
			foreach (var entry in lobbyMemberByIds)
			{
				if (entry.Value == 0)
				{
					//Slot 0 is reserved for the local player
					if ((entry.Key == 0) && steamNetWork.GetSteamID() != member.steamID.m_SteamID)
					{
						continue;
					}

					index = entry.Key;
					break;
				}
			}
		}
		else
		{ //Else just retrieve the correct id
			// An already seated member keeps the seat it holds, so repeated refreshes leave seats
			// stable.
			foreach (var entry in lobbyMemberByIds)
			{
				if (entry.Value == member.steamID.m_SteamID)
				{
					index = entry.Key;
					break;
				}
			}
		}

		// When no usable seat is free, index stays -1 and the member's playerId is left as it was.
		if (index >= 0)
		{
			member.playerId = index;
			lobbyMemberByIds[index] = member.steamID.m_SteamID;
		}

	}

	public static LobbyMember RefreshLobbyMember(CSteamID steamID)
	{
		LobbyMember member = new LobbyMember();
		member.steamID = steamID;
		member.name = GetLobbyMemberData(MemberDataKey.Name, steamID);

		// Each field that is missing or fails to parse clears isValid; the member is still
		// returned and stored so its seat can be assigned, but callers skip the avatar update for
		// it.
		if (string.IsNullOrEmpty(member.name))
		{
			member.isValid = false;
		}

		if (!int.TryParse(GetLobbyMemberData(MemberDataKey.CharId, steamID), out member.charId))
		{
			member.isValid = false;
		}
		if (!int.TryParse(GetLobbyMemberData(MemberDataKey.Skill, steamID), out member.skill))
		{
			member.isValid = false;
		}
		if (!int.TryParse(GetLobbyMemberData(MemberDataKey.Rank, steamID), out member.rank))
		{
			member.isValid = false;
		}
		if (!int.TryParse(GetLobbyMemberData(MemberDataKey.Level, steamID), out member.level))
		{
			member.isValid = false;
		}
		if (!int.TryParse(GetLobbyMemberData(MemberDataKey.Best, steamID), out member.best))
		{
			member.isValid = false;
		}
		if (!int.TryParse(GetLobbyMemberData(MemberDataKey.Wins, steamID), out member.wins))
		{
			member.isValid = false;
		}
		if (!bool.TryParse(GetLobbyMemberData(MemberDataKey.Ready, steamID), out member.ready))
		{
			member.isValid = false;
		}

		return member;
	}

	public static LobbyMember RefreshAndSetLobbyMember(CSteamID steamID)
	{
		LobbyMember member = LobbyMembersManager.RefreshLobbyMember(steamID);

		// The freshly read object replaces any stored one, so changes made to the old object, such
		// as its playerId, are dropped; UpdateLobbyMemberId then restores the seat from the seat
		// map.
		if (lobbyMembers.ContainsKey(steamID.m_SteamID))
		{
			lobbyMembers[steamID.m_SteamID] = member;
		}
		else
		{
			lobbyMembers.Add(steamID.m_SteamID, member);
		}

		//Refresh the id aswell
		LobbyMembersManager.UpdateLobbyMemberId(lobbyMembers[steamID.m_SteamID]);

		if (member.isValid)
		{
			LobbyMembersManager.RefreshMemberInfo(member);
		}

		return member;
	}

	public static bool RefreshAndValidateLobbyMember(CSteamID steamID)
	{
		// Same steps as RefreshAndSetLobbyMember, but reports whether every lobby data field
		// parsed.
		LobbyMember member = LobbyMembersManager.RefreshLobbyMember(steamID);

		if (lobbyMembers.ContainsKey(steamID.m_SteamID))
		{
			lobbyMembers[steamID.m_SteamID] = member;
		}
		else
		{
			lobbyMembers.Add(steamID.m_SteamID, member);
		}

		//Refresh the id aswell
		LobbyMembersManager.UpdateLobbyMemberId(lobbyMembers[steamID.m_SteamID]);

		if (member.isValid)
		{
			LobbyMembersManager.RefreshMemberInfo(member);
			return true;
		}
		else
		{
			return false;
		}
	}

	public static bool RefreshLobbyMembers()
	{
		// The roster is rebuilt from scratch; if the lobby is no longer valid it stays empty and
		// false is returned, while the seat map is left untouched.
		lobbyMembers = new Dictionary<ulong, LobbyMember>();

		if (!(steamNetWork.IsLobbyValid()))
		{
			return false;
		}

		//Add the members that have left the lobby to the current members
		foreach (var leftMember in leftMembers)
		{
			// Left members go in first with the seat they held, so a Steam lobby entry with the
			// same ID is skipped below and the left record wins.
			if (!lobbyMembers.ContainsKey(leftMember.Key))
			{
				lobbyMembers.Add(leftMember.Key, leftMember.Value);
				//Set the well known player id
				lobbyMemberByIds[leftMember.Value.playerId] = leftMember.Value.steamID.m_SteamID;
			}
		}

		bool areAllValid = true;

		for (int i = 0; i < steamNetWork.GetNumLobbyMembers(); i++)
		{
			CSteamID memberSteamID = SteamMatchmaking.GetLobbyMemberByIndex(steamNetWork.Lobby, i);

			LobbyMember member = LobbyMembersManager.RefreshLobbyMember(memberSteamID);

			// Validity is counted for every Steam lobby member, including ones whose left record
			// was kept instead.
			if (!(member.isValid))
			{
				areAllValid = false;
			}

			if (!lobbyMembers.ContainsKey(memberSteamID.m_SteamID))
			{
				lobbyMembers.Add(memberSteamID.m_SteamID, member);

				//Refresh the id aswell
				LobbyMembersManager.UpdateLobbyMemberId(lobbyMembers[memberSteamID.m_SteamID]);

				if (member.isValid)
				{
					LobbyMembersManager.RefreshMemberInfo(member);
				}
			}
		}

		// The ready check runs only once every member's data has parsed.
		if (areAllValid)
		{
			MultiplayerManager.Instance.CheckReadyState();
		}

		return areAllValid;
	}

	public static void RefreshMemberInfo(LobbyMember member)
	{
		int playerId = member.playerId;
		AvatarsManager.Instance.ShowAvatar(playerId);
		AvatarsManager.Instance.UpdateAvatarName(playerId, member.name);
		AvatarsManager.Instance.UpdateAvatarRank(playerId, member.rank);
		AvatarsManager.Instance.UpdateAvatarSkill(playerId, member.skill);
		AvatarsManager.Instance.UpdateAvatarLevel(playerId, member.level);
		// Only a change in ready state is forwarded, compared against what the select screen
		// already shows for that seat.
		if (member.ready != OnlineSelectScreen.Instance.IsPlayerReady(playerId))
		{
			MultiplayerManager.Instance.ChangePlayerReadyState(playerId, member.ready);
		}
	}

	public static void OnMemberLeft(LobbyMember member, ulong steamId)
	{
		PresentationManager.Instance.StopOpponentPresentation(steamId);
		P2PManager.CloseP2PSessionWithUser(steamId);

		// A null member frees no seat; the rebuild then refills the roster from Steam.
		if (member != null)
		{
			LobbyMembersManager.ClearLobbyMember(member.playerId);
		}

		RefreshLobbyMembers();
	}

	public static void OnMemberLeftInGame(LobbyMember member, ulong steamId)
	{
		PresentationManager.Instance.StopOpponentPresentation(steamId);
		P2PManager.CloseP2PSessionWithUser(steamId);

		//add it to the left members
		if (!leftMembers.ContainsKey(steamId))
		{
			// The copy is stored as ready and valid and its seat is not cleared, so
			// RefreshLobbyMembers puts it back in the same seat and it is reported ready.
			LobbyMember newMember = new LobbyMember(member);
			newMember.ready = true;
			newMember.isValid = true;
			leftMembers.Add(steamId, newMember);

			//Make sure to notify mutliplayerManager about this
			MultiplayerManager.Instance.LobbyMemberIsReady(newMember.playerId);
		}

		RefreshLobbyMembers();
	}

	public static bool CheckStartGame()
	{
		// Members still present must equal connected members plus one member that has no entry in
		// connectedMembers. Example: 4 roster entries with 1 left and 2 connected gives 3 == 3, so
		// this returns true.
		return (LobbyMembers.Count - LeftMembers.Count == (ConnectedMembers.Count + 1));
	}

	public static Texture2D GetPlayerAvatar(int playerId)
	{
		return (steamNetWork.GetLobbyMemberAvatar(GetLobbyMemberById(playerId)));
	}

	public static Texture2D GetUserAvatar(CSteamID steamID)
	{
		return (steamNetWork.GetUserAvatar(steamID));
	}

	public static int GetPlayerSkill(int playerId)
	{
		// Seat 0 is answered from locally saved values rather than lobby data; an empty seat
		// yields -1.
		if (playerId == 0)
		{
			return (SaveManager.GetIntValue(IntKeys.LastSkill, 0));
		}

		LobbyMember member = GetLobbyMemberById(playerId);

		if (member != null)
		{
			return (member.skill);
		}

		return (-1);
	}

	public static int GetPlayerRank(int playerId)
	{
		if (playerId == 0)
		{
			return (SaveManager.GetIntValue(IntKeys.LastRank, 0));
		}

		LobbyMember member = GetLobbyMemberById(playerId);

		if (member != null)
		{
			return (member.rank);
		}

		return (-1);
	}

	public static string GetPlayerName(int playerId)
	{
		// Seat 0 uses the local Steam persona name; an empty seat yields "?".
		if (playerId == 0)
		{
			return (SteamFriends.GetPersonaName());
		}

		LobbyMember member = GetLobbyMemberById(playerId);

		if (member != null)
		{
			return (member.name);
		}

		return ("?");
	}

	public static ulong GetPlayerSteamID(int playerId)
	{
		// Returns 0 for an empty seat.
		return (lobbyMemberByIds[playerId]);
	}

	public static bool IsPlayerReady(int playerId)
	{
		LobbyMember member = GetLobbyMemberById(playerId);

		if (member != null)
		{
			return (member.ready);
		}

		return (false);
	}

	public static bool IsMemberLeft(int playerId)
	{
		bool memberIsLeft = false;

		// Matches by seat number, so it relies on left members keeping the playerId they held when
		// they dropped.
		foreach (var member in leftMembers.Values)
		{
			if (member != null && member.playerId == playerId)
			{
				memberIsLeft = true;
				break;
			}
		}

		return (memberIsLeft);
	}
}
