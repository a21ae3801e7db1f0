using System;
using UnityEngine;

/// <summary>
/// Manages presentation canvas shown in OnlineSelect state of game
/// </summary>
public class PresentationManager : MonoBehaviour
{
	private static PresentationManager instance;
	public PresentationPanel[] presentationPanel;
	public GameObject[] presentationObjs;
	public GameObject[] heroPanels;
	private SteamNetwork steamNetwork;

	/// <summary>
	/// Gets the instance
	/// </summary>
	/// <value>The instance.</value>
	public static PresentationManager Instance
	{
		get
		{
			// Looked up in the scene on first use and cached. Throws when the scene has no
			// PresentationManager.
			if (PresentationManager.instance == null)
			{
				PresentationManager.instance = (UnityEngine.Object.FindObjectOfType(typeof(PresentationManager)) as PresentationManager);
				if (PresentationManager.instance == null)
				{
					throw new UnityException("PresentationManager not found");
				}
			}
			return PresentationManager.instance;
		}
	}

	/// <summary>
	/// Initially hide all presentation objects
	/// </summary>
	public void Initialize()
	{
		// Must run before any method that uses steamNetwork.
		steamNetwork = (Platform.Current as SteamPlatform).Network;
		for (int i = 0; i < presentationPanel.Length; i++)
		{
			SetPresentationActiveState(i, false);
		}
	}

	/// <summary>
	/// Activates or disables the presentation objects and inactivates player info.
	/// </summary>
	/// <param name="id">Identifier of the presentation object.</param>
	/// <param name="state">If set to <c>true</c> state.</param>
	public void SetPresentationActiveState(int id, bool state)
	{
		// id is a 0-based panel index. The presentation object and the hero panel are always set
		// to opposite states.
		presentationObjs[id].SetActive(state);
		heroPanels[id].SetActive(!state);
	}
	
	/// <summary>
	/// playerId here is the 0-based panel index, not the lobby playerId.
	/// </summary>
	public void UpdateInfo(int playerId, int rank, int wins, int best){
		presentationPanel[playerId].UpdateInfo(rank, wins, best);
	}

	/// <summary>
	/// Waits for all opponents data receive and should call their resective presentations
	/// </summary>
	public void WaitForAllOpponentsData()
	{
		LobbyMembersManager.RefreshLobbyMembers();
		foreach (LobbyMember current in LobbyMembersManager.LobbyMembers.Values)
		{
			// Only opponents get a panel.
			if (current.steamID.m_SteamID == steamNetwork.GetSteamID())
			{
				continue;
			}
			WaitForOpponentData(current.steamID.m_SteamID);
		}
	}

	/// <summary>
	/// Waits for opponent data.
	/// </summary>
	/// <param name="steamId">Steam identifier of opponent</param>
	public void WaitForOpponentData(ulong steamId)
	{
		LobbyMembersManager.RefreshLobbyMembers();
		LobbyMember lobbyMember = LobbyMembersManager.GetLobbyMember(steamId);
		if (lobbyMember != null)
		{
			MultiplayerClientState.ClientState = ClientState.Presentation;
			// The lobby playerId is 1-based and the panel index is playerId - 1, so player 2 uses
			// panel 1.
			int playerId = lobbyMember.playerId;
			presentationPanel[playerId - 1].WaitForOpponentData(steamId);
		}
		else
		{
			// An unknown member skips the presentation entirely.
			MultiplayerClientState.ClientState = ClientState.WaitingForReady;
		}
	}

	/// <summary>
	/// Calls back on opponent data receive.
	/// </summary>
	/// <param name="steamId">Steam identifier of opponent.</param>
	public void OnOpponentDataReceived(ulong steamId)
	{
		// Does nothing unless the lobby is valid and has another member. This client's own ID is
		// never handled.
		if (steamNetwork.IsLobbyValid() && steamNetwork.GetNumLobbyMembers() > 1)
		{
			LobbyMember lobbyMember = LobbyMembersManager.GetLobbyMember(steamId);
			if (lobbyMember != null && lobbyMember.steamID.m_SteamID != steamNetwork.GetSteamID())
			{
				int playerId = lobbyMember.playerId;
				// A charId of 0 or less keeps the current character.
				if (lobbyMember.charId > 0)
				{
					MultiplayerManager.Instance.ReplaceCharacter(playerId, lobbyMember.charId);
				}
				MultiplayerManager.Instance.ChangePlayerReadyState(playerId, lobbyMember.ready);
				AvatarsManager.Instance.UpdateAvatarTexture(playerId, steamNetwork.GetLobbyMemberAvatar(lobbyMember));
				AvatarsManager.Instance.ShowAvatar(playerId);
				OnlineSelectScreen.Instance.UpdateLookingForState(playerId, false, true);

				//refresh once more the member info since we just got an valid id from opponent
				LobbyMembersManager.RefreshMemberInfo(lobbyMember);

				UpdateInfo(playerId - 1, lobbyMember.rank, lobbyMember.wins, lobbyMember.best);

				this.StartPresentation(steamId);
			}
		}
	}

	/// <summary>
	/// Starts the presentation of the opponent.
	/// </summary>
	/// <param name="opponentId">Opponent steam identifier.</param>
	public void StartPresentation(ulong opponentId)
	{
		LobbyMember lobbyMember = LobbyMembersManager.GetLobbyMember(opponentId);
		if (lobbyMember != null)
		{
			int panelIndex = lobbyMember.playerId - 1;
			SetPresentationActiveState(panelIndex, true);
			presentationPanel[panelIndex].StartPresentation(opponentId);
		}
	}

	/// <summary>
	/// Stops the opponent presentation when opponent disconnected.
	/// </summary>
	/// <param name="opponentId">Opponent steam identifier.</param>
	public void StopOpponentPresentation(ulong opponentId)
	{
		LobbyMember lobbyMember = LobbyMembersManager.GetLobbyMember(opponentId);
		if (lobbyMember != null)
		{
			presentationPanel[lobbyMember.playerId - 1].StopWaitingForOpponentData();
			SetPresentationActiveState(lobbyMember.playerId - 1, false);
		}
	}

	/// <summary>
	/// Stops all presentation coroutines.
	/// </summary>
	public void StopAllPresentationCoroutines()
	{
		// Expects presentationPanel, presentationObjs and heroPanels to have at least three
		// entries each.
		for (int i = 0; i < 3; i++)
		{
			presentationPanel[i].StopWaitingForOpponentData();
			SetPresentationActiveState(i, false);
		}
	}

	/// <summary>
	/// Calls when presentation ended.
	/// </summary>
	/// <param name="opponentId">Opponent steam identifier.</param>
	public void OnPresentationEnded(ulong opponentId)
	{
		LobbyMember lobbyMember = LobbyMembersManager.GetLobbyMember(opponentId);
		LobbyMembersManager.RefreshLobbyMembers();
		if (lobbyMember != null)
		{
			//they player left without selecting a character and we early disconnected
			//we should display that we are looking for new players
			int playerId = lobbyMember.playerId;
			SetPresentationActiveState(playerId - 1, false);
			// A charId of -1 marks a member with no character selected.
			if (lobbyMember.charId == -1)
			{
				OnlineSelectScreen.Instance.UpdateLookingForState(playerId, true, true);
			}

			//move to waitForOpponent state
			if (steamNetwork.IsLobbyFull())
			{
				MultiplayerClientState.ClientState = ClientState.WaitingForReady;

				// The kick timer and ready check start only in play-now mode or with four members.
				if (MultiplayerManager.Instance.IsPlayNow || MultiplayerManager.Instance.GetNumLobbyMembers() == 4)
				{
					MultiplayerManager.Instance.CheckKickTimerStart();
					MultiplayerManager.Instance.CheckAllPlayersReady();
				}

			}
			else
			{
				MultiplayerClientState.ClientState = ClientState.WaitingForOpponent;
			}
		}
	}
}
