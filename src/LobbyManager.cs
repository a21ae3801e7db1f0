/*
 * Turns Steam lobby callbacks, handed over by the platform's SteamNetwork, into calls on
 * MultiplayerManager. A search result reaches OnLobbyMatchList. FindBestLobby ranks the found
 * lobbies into lobbyListQueue, and TryJoinLobby joins the first valid one and removes it.
 * OnLobbyEnter then accepts the lobby with its seed or, on failure or an unreadable seed, calls
 * TryJoinLobby again until the queue is empty and no game is reported. TryJoinLobby sets the
 * shared ClientState to EnteringLobby before joining, which is how OnLobbyEnter tells a failed
 * join from a failed creation. Data and chat updates keep seed, start flag, fullness, readiness
 * and characters in step.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
public class LobbyManager : INetworkReceiver
{
    /// <summary>
    /// Lobbies still to try, fullest first; it is filled by a lobby search and empty before any.
    /// </summary>
    private List<CSteamID> lobbyListQueue = new List<CSteamID>();
    /// <summary>
    /// Taken from the current platform once in the constructor; every lobby query and change goes
    /// through it.
    /// </summary>
    private SteamNetwork steamNetwork;

    /// <summary>
    /// Throws a NullReferenceException when Platform.Current is not a SteamPlatform, because the
    /// as-cast then yields null. After that, this instance is given to SteamNetwork as its
    /// receiver.
    /// </summary>
    public LobbyManager()
    {
        this.steamNetwork = (Platform.Current as SteamPlatform).Network;
        this.steamNetwork.SetReceiver(this);
    }

    /// <summary>
    /// Keys are stored under the enum member's name, so readers such as GetLobbyData and
    /// OnLobbyEnter find a value only while every side uses the same LobbyDataKey names.
    /// </summary>
    public void SetLobbyData(LobbyDataKey dataKey, string value)
    {
        steamNetwork.SetLobbyData(dataKey.ToString(), value);
    }

    public string GetLobbyData(LobbyDataKey dataKey)
    {
        return steamNetwork.GetLobbyData(dataKey.ToString());
    }

    /// <summary>
    /// Does not leave the lobby; it only switches it to Steam's private type. It does nothing when
    /// there is no valid lobby.
    /// </summary>
    public void CloseLobby()
    {
        if(steamNetwork.IsLobbyValid())
        {
            if (Debugger.Multiplayer)
                Debug.Log("LobbyManager: CloseLobby");
            SteamMatchmaking.SetLobbyType(steamNetwork.Lobby, ELobbyType.k_ELobbyTypePrivate);
        }
    }

    /// <summary>
    /// Here isPrivate selects friends-only rather than Steam's private type. Each opening also
    /// resets the member limit to 4, and nothing changes without a valid lobby.
    /// </summary>
    public void OpenLobby(bool isPrivate)
    {
        if(steamNetwork.IsLobbyValid())
        {
            if (Debugger.Multiplayer)
                Debug.Log("LobbyManager: OpenLobby");
            if(isPrivate)
            {
                SteamMatchmaking.SetLobbyType(steamNetwork.Lobby, ELobbyType.k_ELobbyTypeFriendsOnly);
            }
            else
            {
                SteamMatchmaking.SetLobbyType(steamNetwork.Lobby, ELobbyType.k_ELobbyTypePublic);
            }
            MultiplayerManager.Instance.SetLobbyMemberLimit(4, false);
        }
    }

    #region -- Receivers --
    public void OnFavoritesListChanged (FavoritesListChanged_t pCallback)
    {

    }

    /// <summary>
    /// MultiplayerManager is told first, then any current lobby is left.
    /// </summary>
    public void OnLobbyInvite (LobbyInvite_t pCallback)
    {
        MultiplayerManager.Instance.OnLobbyInvite();
        if(steamNetwork.IsLobbyValid())
        {
            steamNetwork.LeaveLobby();
        }
    }

    /// <summary>
    /// On success the seed stays -1 for the lobby owner, because the owner check short-circuits
    /// before TryParse runs; a non-owner gets the parsed Seed value. Example: a non-owner entering
    /// a lobby whose Seed is not a number moves on to the next queued lobby, or leaves and reports
    /// no game when the queue is empty.
    /// </summary>
    public void OnLobbyEnter(LobbyEnter_t pCallback, EChatRoomEnterResponse enterStatus)
	{
        if (enterStatus == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
        {
            int seed = -1;
            CSteamID currentSteamID = (CSteamID)pCallback.m_ulSteamIDLobby;
            if (steamNetwork.GetLobbyOwner(currentSteamID).m_SteamID != steamNetwork.GetSteamID() &&
                !int.TryParse(steamNetwork.GetLobbyData(currentSteamID, LobbyDataKey.Seed.ToString()), out seed))
            {
                Debug.Log("LobbyManager: Failed on parse Lobby Seed!");
                if (lobbyListQueue.Count > 0)
                {
                    TryJoinLobby();
                }
                else
                {
                    steamNetwork.LeaveLobby();
                    MultiplayerManager.Instance.OnGameNotFound();
                }
                return;
            }
            // An entry that arrives after the client has left the lobby states is undone by
            // leaving at once.
            if (!MultiplayerClientState.IsLobbyState)
            {
                steamNetwork.LeaveLobby();
                return;
            }
            //Solve bug when you get an old lobby
            if (steamNetwork.Lobby.m_SteamID != currentSteamID.m_SteamID)
            {
                steamNetwork.LeaveLobby();
                steamNetwork.UpdateLobbySteamID(currentSteamID);
            }
            if (Debugger.Multiplayer)
                Debug.Log("LobbyManager: OnEnterLobby: " + pCallback.m_ulSteamIDLobby);
            MultiplayerManager.Instance.OnLobbyEnter(seed, true);
        }
        else {
            if (MultiplayerClientState.ClientState == ClientState.CreatingLobby)
            {
                MultiplayerManager.Instance.ShowErrorMessage("LobbyManager: Failed to created lobby!");
            }
            else if (MultiplayerClientState.ClientState == ClientState.EnteringLobby)
            {
                if (lobbyListQueue.Count > 0)
                {
                    TryJoinLobby();
                }
                else
                {
                    if (Debugger.Multiplayer)
                        Debug.Log("LobbyManager: Failed to join Lobby!");
                    MultiplayerManager.Instance.OnGameNotFound();
                }
            }
        }
	}

    /// <summary>
    /// Steam sets m_ulSteamIDMember to the lobby's own id when lobby-wide data changed and to a
    /// member's id when that member's data changed. Updates about the local user and failed updates
    /// are ignored.
    /// </summary>
    public void OnLobbyDataUpdate(LobbyDataUpdate_t pCallback)
    {
        if(pCallback.m_bSuccess == 0)
            return;

        if(steamNetwork.Lobby.m_SteamID == pCallback.m_ulSteamIDMember)
        {
            // Lobby-wide values are applied only on clients that do not own the lobby.
            if (!steamNetwork.IamLobbyOwner)
            {
                int seed = -1;
                if (int.TryParse(GetLobbyData(LobbyDataKey.Seed), out seed) && seed != MultiplayerManager.Instance.CurrentSeed)
                {
                    if (Debugger.Multiplayer)
                        Debug.LogWarning("OnLobbyDataUpdate: New seed = " + seed);
                    MultiplayerManager.Instance.UpdateSeed(seed);
                }
                // A missing or unparseable PlayNow value counts as false.
                bool playNow = false;
                if (bool.TryParse(GetLobbyData(LobbyDataKey.PlayNow), out playNow))
                {
                    MultiplayerManager.Instance.OnLobbyPlayNow(playNow);
                }
                else
                {
                    MultiplayerManager.Instance.OnLobbyPlayNow(false);
                }
                // The full notice goes out only while waiting for an opponent, but the not-full
                // notice goes out in every state.
                if(steamNetwork.IsLobbyFull())
                {
                    if (MultiplayerClientState.ClientState == ClientState.WaitingForOpponent)
                    {
                        MultiplayerManager.Instance.OnLobbyFull();
                    }
                }
                else
                {
                    MultiplayerManager.Instance.OnLobbyNotLongerFull();
                }
                
            }
        }
        else if (pCallback.m_ulSteamIDMember != steamNetwork.GetSteamID())
        {
            // A member seen for the first time is looked up again after a refresh, and its
            // oldCharId is the refreshed value. So ReplaceCharacter fires only for a known member
            // whose character changed. Example: a known member at charId 2 that refreshes to 5
            // triggers ReplaceCharacter(playerId, 5). A charId of -1 means no character and never
            // triggers it.
            LobbyMember lm = LobbyMembersManager.GetLobbyMember(pCallback.m_ulSteamIDMember);
            int oldCharId = -1;
            if (lm == null)
            {
                LobbyMembersManager.RefreshLobbyMembers();
                lm = LobbyMembersManager.GetLobbyMember(pCallback.m_ulSteamIDMember);
                oldCharId = lm.charId;
            }
            else
            {
                oldCharId = lm.charId;
                lm = LobbyMembersManager.RefreshAndSetLobbyMember(lm.steamID);
            }
            if (lm.ready)
            {
                MultiplayerManager.Instance.LobbyMemberIsReady(lm.playerId);
            }
            if (lm.charId >= 0 && lm.charId != oldCharId)
            {
                MultiplayerManager.Instance.ReplaceCharacter(lm.playerId, lm.charId);
            }
            MultiplayerManager.Instance.CheckAllPlayersReady();
        }
    }

    public void OnLobbyChatUpdate(LobbyChatUpdate_t pCallback)
    {
        // The flags field is cast straight to one state, so only a value equal to a single listed
        // state is handled; any other value does nothing.
        switch ((EChatMemberStateChange)pCallback.m_rgfChatMemberStateChange)
        {
            case EChatMemberStateChange.k_EChatMemberStateChangeLeft:
            case EChatMemberStateChange.k_EChatMemberStateChangeDisconnected:
            case EChatMemberStateChange.k_EChatMemberStateChangeKicked:
                MultiplayerManager.Instance.MemberLeft(pCallback.m_ulSteamIDUserChanged);
                break;
            case EChatMemberStateChange.k_EChatMemberStateChangeEntered:
                MultiplayerManager.Instance.MemberEntered(pCallback.m_ulSteamIDUserChanged);
                break;
        }
    }

    public void OnLobbyChatMsg(LobbyChatMsg_t pCallback)
    {

    }

    public void OnLobbyGameCreated (LobbyGameCreated_t pCallback)
    {
        
    }

    /// <summary>
    /// Results are used only while the client is still SearchingLobby. During a search, an IO
    /// failure or zero matches report no game.
    /// </summary>
    public void OnLobbyMatchList (LobbyMatchList_t pCallback, bool bIOFailure)
    {
        if(!bIOFailure && pCallback.m_nLobbiesMatching > 0)
        {
            uint matchingLobbies = pCallback.m_nLobbiesMatching;
            if (matchingLobbies > 0 && MultiplayerClientState.ClientState == ClientState.SearchingLobby)
            {
                lobbyListQueue = FindBestLobby(matchingLobbies);
                if (lobbyListQueue.Count > 0)
                {
                    TryJoinLobby();
                }
                else
                {
                    MultiplayerManager.Instance.OnGameNotFound();
                }
            }
        }
        else if(MultiplayerClientState.ClientState == ClientState.SearchingLobby)
        {
            MultiplayerManager.Instance.OnGameNotFound();
        }
    }

    /// <summary>
    /// Builds the join queue by insertion, fullest lobby first, skipping invalid ids and the
    /// current lobby. Indices are visited from last to first, and a newcomer goes before entries
    /// with an equal member count, so ties end in ascending index order. Example: indices 0, 1, 2
    /// with 1, 3, 1 members give [1, 0, 2]. Member counts are queried again for each comparison.
    /// </summary>
    private List<CSteamID> FindBestLobby(uint count)
    {
        List<CSteamID> queue = new List<CSteamID>();

        for (int iLobby = ((int)count) - 1; iLobby >= 0; --iLobby)
        {
            CSteamID lobbyId = steamNetwork.GetLobbyByIndex(iLobby);

            if (!lobbyId.IsValid())
            {
                continue;
            }

            if (lobbyId.m_SteamID == steamNetwork.Lobby.m_SteamID)
            {
                continue;
            }

            if (queue.Count == 0)
            {
                queue.Add(lobbyId);
            }
            else
            {
                bool added = false;
                for (int i = 0; i < queue.Count; i++)
                {
                    if (steamNetwork.GetNumLobbyMembers(lobbyId) >= steamNetwork.GetNumLobbyMembers(queue[i]))
                    {
                        added = true;
                        queue.Insert(i, lobbyId);
                        break;
                    }
                }
                if (!added)
                {
                    queue.Add(lobbyId);
                }

            }
        }

        return queue;
    }

    private void TryJoinLobby()
    {
        // Set first so that, when no valid entry remains, the check after the loop reports no
        // game.
        MultiplayerClientState.ClientState = ClientState.SearchingLobby;
        // i is never advanced. Each pass either joins and removes the head or removes an invalid
        // head, so every call shortens the queue and the retries from OnLobbyEnter end once it is
        // empty.
        for (int i = 0; i < lobbyListQueue.Count; )
        {
            if (lobbyListQueue[i].IsValid())
            {
                PresentationManager.Instance.StopAllPresentationCoroutines();
                if (steamNetwork.IsLobbyValid())
                {
                    steamNetwork.LeaveLobby();
                }
                // Must be set before JoinLobby so that a failed entry in OnLobbyEnter takes the
                // retry path.
                MultiplayerClientState.ClientState = ClientState.EnteringLobby;
                steamNetwork.JoinLobby(lobbyListQueue[i]);
                lobbyListQueue.RemoveAt(i);
                return;
            }
            else
            {
                lobbyListQueue.RemoveAt(i);
            }
        }
        if(MultiplayerClientState.ClientState == ClientState.SearchingLobby)
        {
            MultiplayerManager.Instance.OnGameNotFound();
        }
    }

    public void OnLobbyKicked(LobbyKicked_t pCallback)
    {

    }

    /// <summary>
    /// Each listed failure result shows its message; any other result, success included, shows
    /// nothing.
    /// </summary>
    public void OnLobbyCreated(LobbyCreated_t pCallback, bool bIOFailure)
    {
        if (!bIOFailure || pCallback.m_eResult != EResult.k_EResultOK)
        {
            switch (pCallback.m_eResult)
            {
                case EResult.k_EResultNoConnection:
                    MultiplayerManager.Instance.ShowErrorMessage("Steam client doesn't have a connection!");
                    break;
                case EResult.k_EResultTimeout:
                    MultiplayerManager.Instance.ShowErrorMessage("Steam servers didn't respond!");
                    break;
                case EResult.k_EResultFail:
                    MultiplayerManager.Instance.ShowErrorMessage("Unknown internal error!");
                    break;
                case EResult.k_EResultAccessDenied:
                    MultiplayerManager.Instance.ShowErrorMessage("You don't have rights to create lobby!");
                    break;
                case EResult.k_EResultLimitExceeded:
                    MultiplayerManager.Instance.ShowErrorMessage("Your game client has created too many lobbies!");
                    break;
            }
        }
    }

    public void OnFavoritesListAccountsUpdated (FavoritesListAccountsUpdated_t pCallback)
    {
        
    }

    /// <summary>
    /// Any current lobby is left before MultiplayerManager joins the requested one.
    /// </summary>
    public void OnGameLobbyJoinRequested (GameLobbyJoinRequested_t pCallback)
    {
        if (steamNetwork.IsLobbyValid())
        {
            steamNetwork.LeaveLobby();
        }
        MultiplayerManager.Instance.JoinLobby(pCallback.m_steamIDLobby);
    }

    /// <summary>
    /// P2P session events are passed on to P2PManager unchanged.
    /// </summary>
    public void OnP2PSessionRequest(P2PSessionRequest_t pCallback)
    {
        P2PManager.OnP2PSessionRequest(pCallback);
    }

    public void OnP2PSessionConnectFail(P2PSessionConnectFail_t pCallback)
    {
        P2PManager.OnP2PSessionConnectFail(pCallback);
    }
    #endregion
}
