using UnityEngine;
using Steamworks;

/// <summary>
/// The client's link to its Steam lobby and its peers. It keeps the current lobby, makes the
/// matchmaking and P2P calls for the game, and hands Steam's lobby and P2P callbacks to the
/// receiver set with SetReceiver.
/// </summary>
public class SteamNetwork
{
	private INetworkReceiver receiver;
	private CSteamID lobby;

	private CallResult<LobbyMatchList_t> lobbyMatchList;
	private CallResult<LobbyCreated_t> lobbyCreated;

	/// <summary>
	/// Registers the callbacks, so it must be made after SteamAPI.Init.
	/// </summary>
	public SteamNetwork()
	{
		Callback<FavoritesListChanged_t>.Create(p => receiver.OnFavoritesListChanged(p));
		Callback<LobbyInvite_t>.Create(p => receiver.OnLobbyInvite(p));
		Callback<LobbyEnter_t>.Create(OnLobbyEnter);
		Callback<LobbyDataUpdate_t>.Create(p => receiver.OnLobbyDataUpdate(p));
		Callback<LobbyChatUpdate_t>.Create(p => receiver.OnLobbyChatUpdate(p));
		Callback<LobbyChatMsg_t>.Create(p => receiver.OnLobbyChatMsg(p));
		Callback<LobbyGameCreated_t>.Create(p => receiver.OnLobbyGameCreated(p));
		Callback<LobbyKicked_t>.Create(p => receiver.OnLobbyKicked(p));
		Callback<FavoritesListAccountsUpdated_t>.Create(p => receiver.OnFavoritesListAccountsUpdated(p));
		Callback<GameLobbyJoinRequested_t>.Create(p => receiver.OnGameLobbyJoinRequested(p));
		Callback<P2PSessionRequest_t>.Create(p => receiver.OnP2PSessionRequest(p));
		Callback<P2PSessionConnectFail_t>.Create(p => receiver.OnP2PSessionConnectFail(p));
		lobbyMatchList = CallResult<LobbyMatchList_t>.Create((p, bIOFailure) => receiver.OnLobbyMatchList(p, bIOFailure));
		lobbyCreated = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
	}

	/// <summary>
	/// The lobby being joined or held; it is set by CreateLobby's result, JoinLobby and
	/// UpdateLobbySteamID, and cleared by LeaveLobby and a failed enter.
	/// </summary>
	public CSteamID Lobby
	{
		get
		{
			return lobby;
		}
	}

	public bool IamLobbyOwner
	{
		get
		{
			return IsLobbyValid() && GetLobbyOwner().m_SteamID == GetSteamID();
		}
	}

	public void SetReceiver(INetworkReceiver receiver)
	{
		this.receiver = receiver;
	}

	public bool IsLobbyValid()
	{
		return lobby.IsValid();
	}

	/// <summary>
	/// Full once the members reach the lobby's limit, which the owner sets with
	/// SetLobbyMemmberMaxCount; every member reads the same limit.
	/// </summary>
	public bool IsLobbyFull()
	{
		if (!IsLobbyValid())
		{
			return false;
		}
		int limit = SteamMatchmaking.GetLobbyMemberLimit(lobby);
		return limit > 0 && GetNumLobbyMembers() >= limit;
	}

	public ulong GetSteamID()
	{
		return SteamUser.GetSteamID().m_SteamID;
	}

	public CSteamID GetLobbyOwner()
	{
		return GetLobbyOwner(lobby);
	}

	public CSteamID GetLobbyOwner(CSteamID lobby)
	{
		return SteamMatchmaking.GetLobbyOwner(lobby);
	}

	public void UpdateLobbySteamID(CSteamID lobby)
	{
		this.lobby = lobby;
	}

	/// <summary>
	/// Only the owner's lobby data is taken; every member gets OnLobbyDataUpdate.
	/// </summary>
	public void SetLobbyData(string key, string value)
	{
		if (IsLobbyValid())
		{
			SteamMatchmaking.SetLobbyData(lobby, key, value);
		}
	}

	public string GetLobbyData(string key)
	{
		return GetLobbyData(lobby, key);
	}

	public string GetLobbyData(CSteamID lobby, string key)
	{
		return SteamMatchmaking.GetLobbyData(lobby, key);
	}

	/// <summary>
	/// Sets this client's own data in the lobby; every member gets OnLobbyDataUpdate.
	/// </summary>
	public void SetLobbyMemberData(string key, string value)
	{
		if (IsLobbyValid())
		{
			SteamMatchmaking.SetLobbyMemberData(lobby, key, value);
		}
	}

	public string GetLobbyMemberData(CSteamID member, string key)
	{
		return SteamMatchmaking.GetLobbyMemberData(lobby, member, key);
	}

	public int GetNumLobbyMembers()
	{
		return GetNumLobbyMembers(lobby);
	}

	public int GetNumLobbyMembers(CSteamID lobby)
	{
		return SteamMatchmaking.GetNumLobbyMembers(lobby);
	}

	/// <summary>
	/// A lobby of the last list, after OnLobbyMatchList.
	/// </summary>
	public CSteamID GetLobbyByIndex(int index)
	{
		return SteamMatchmaking.GetLobbyByIndex(index);
	}

	/// <summary>
	/// Uses the filters added before; the count arrives in OnLobbyMatchList.
	/// </summary>
	public void RequestLobbyList()
	{
		lobbyMatchList.Set(SteamMatchmaking.RequestLobbyList());
	}

	/// <summary>
	/// OnLobbyCreated comes first and makes the new lobby current, then OnLobbyEnter.
	/// </summary>
	public void CreateLobby(ELobbyType lobbyType, int maxMembers)
	{
		lobbyCreated.Set(SteamMatchmaking.CreateLobby(lobbyType, maxMembers));
	}

	/// <summary>
	/// The lobby becomes current at once; OnLobbyEnter tells whether it was entered.
	/// </summary>
	public void JoinLobby(CSteamID lobby)
	{
		this.lobby = lobby;
		SteamMatchmaking.JoinLobby(lobby);
	}

	public void LeaveLobby()
	{
		if (IsLobbyValid())
		{
			SteamMatchmaking.LeaveLobby(lobby);
			lobby = CSteamID.Nil;
		}
	}

	/// <summary>
	/// Opens the overlay's invite dialog for the current lobby.
	/// </summary>
	public void InviteFriendToLobby()
	{
		if (IsLobbyValid())
		{
			SteamFriends.ActivateGameOverlayInviteDialog(lobby);
		}
	}

	/// <summary>
	/// Sets the lobby's member limit; only the owner's call is taken.
	/// </summary>
	public void SetLobbyMemmberMaxCount(int count)
	{
		if (IsLobbyValid())
		{
			SteamMatchmaking.SetLobbyMemberLimit(lobby, count);
		}
	}

	/// <summary>
	/// Null for an empty seat.
	/// </summary>
	public Texture2D GetLobbyMemberAvatar(LobbyMember member)
	{
		if (member == null)
		{
			return null;
		}
		return GetUserAvatar(member.steamID);
	}

	/// <summary>
	/// The user's medium avatar as an RGBA32 texture, or null when Steam has no image for it.
	/// </summary>
	public Texture2D GetUserAvatar(CSteamID user)
	{
		int image = SteamFriends.GetMediumFriendAvatar(user);
		uint width, height;
		if (image <= 0 || !SteamUtils.GetImageSize(image, out width, out height))
		{
			return null;
		}
		byte[] pixels = new byte[4 * width * height];
		if (!SteamUtils.GetImageRGBA(image, pixels, pixels.Length))
		{
			return null;
		}
		Texture2D texture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false);
		texture.LoadRawTextureData(pixels);
		texture.Apply();
		return texture;
	}

	public bool AcceptP2PSessionWithUser(CSteamID remote)
	{
		return SteamNetworking.AcceptP2PSessionWithUser(remote);
	}

	public void CloseP2PSessionWithUser(CSteamID remote)
	{
		SteamNetworking.CloseP2PSessionWithUser(remote);
	}

	#region -- Steam callbacks --
	/// <summary>
	/// A failed enter of the current lobby clears it, so the game is not left holding a lobby it
	/// is not in. A successful one is passed on as it is: the receiver compares it with Lobby.
	/// </summary>
	private void OnLobbyEnter(LobbyEnter_t pCallback)
	{
		EChatRoomEnterResponse response = (EChatRoomEnterResponse)pCallback.m_EChatRoomEnterResponse;
		if (response != EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess && lobby.m_SteamID == pCallback.m_ulSteamIDLobby)
		{
			lobby = CSteamID.Nil;
		}
		receiver.OnLobbyEnter(pCallback, response);
	}

	/// <summary>
	/// A created lobby becomes current before its OnLobbyEnter arrives.
	/// </summary>
	private void OnLobbyCreated(LobbyCreated_t pCallback, bool bIOFailure)
	{
		if (!bIOFailure && pCallback.m_eResult == EResult.k_EResultOK)
		{
			lobby = new CSteamID(pCallback.m_ulSteamIDLobby);
		}
		receiver.OnLobbyCreated(pCallback, bIOFailure);
	}

	#endregion
}
