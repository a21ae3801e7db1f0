/*
 * Runs an online match over Steam lobbies and peer-to-peer packets: finding, creating or joining a
 * lobby, tracking ready states, handing the scene load to GameEngine, relaying jumps, deaths and
 * per-frame updates during play, and settling rounds, matches and skill ratings. All of it turns
 * on one ClientState value held in MultiplayerClientState; assigning it through the private
 * property also arms or clears a watchdog and updates the status bars and input. LateUpdate polls
 * each frame: it checks the watchdog, drains P2P packets into OnP2PMessageReceived, sends pings
 * and updates, re-checks ready states and ticks the two lobby timers, whose expiry lands in
 * OnLobbyTimer. The lobby owner drives starts and round ends, and the other members follow the
 * owner's messages. Initialize must run before timers or Steam calls are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class MultiplayerManager : MonoBehaviour, INetworkClient
{
    /// <summary>
    /// Set in Awake; Instance falls back to a scene search while it is still null.
    /// </summary>
    private static MultiplayerManager instance;
    public LobbyTimerText[] lobbyTimerText;           // LobbyTimer cooldowns
    public StatusBarPanel statusBarPanel;             // The Top Status Bar display info panel
    public MultiplayerStatusBar screenStatusBar;      // Lower right corner global status bar, keep busy with cool graphic
    private Dictionary<LobbyTimerType, LobbyTimer> lobbyTimers; // All lobby timers, used for start/end online games
    private bool gameInProgess;                                 // TRUE when match is active
    private LobbyManager lobbyManager;                // SteamLobby object, used for parsing Lobby messages
    private SteamNetwork steamNetwork;                // SteamNetwork object, contains Steam connection networking
    private bool isPrivateLobby;                      // TRUE if it's a private lobby (via invite links)
    private bool imLobbyOwner;                        // TRUE if I`m lobby owner
    private bool wasInvited;                          // TRUE is a player was invited to a lobby
    private float lastMessageReceiveTime;             // The time when the last message was received
    private float roundStartTime;                     // The time when match started
    private bool isErrorVisible;                      // TRUE if there was an error and is allready shown
    private string errorMsg = string.Empty;           // Current string of the displayed error msg
    private float nextPingTime;                       // The time of the next ping to the other player P2P
    private bool isPlayNow;                           // TRUE if a Play Now event is already done
    private int winnerId;                             // Id of the winner after each round
    private int currSeed;                             // THe current seed of the map use in every round
    private bool seedValid;                           // The seed is valid for this round
    private bool isWaitingForConnecting;              // TRUE when KickTimer expire and client is waiting for the game to start (due to latency and stunning warmup level)
    /// <summary>
    /// Watchdog deadline in unscaled seconds, or -1 when disarmed; changed only by the two public
    /// methods below, which the ClientState setter and OnLeaveLobby call.
    /// </summary>
    private float nextTimeOut = -1;
    /// <summary>
    /// Arms the watchdog timeout seconds from now; any negative value disarms it instead. Example:
    /// at unscaledTime 100 with timeout 20 the deadline is 120, and CheckWatchDog turns true on the
    /// first frame after 120. Unscaled time keeps the deadline independent of Time.timeScale.
    /// </summary>
    public void EnableWatchDog(float timeout)
    {
        if (timeout >= 0.0f)
        {
            nextTimeOut = Time.unscaledTime + timeout;
        }
        else
        {
            nextTimeOut = -1;
        }
    }

    public void DisableWatchDog()
    {
        nextTimeOut = -1;
    }

    /// <summary>
    /// Returns true on every call after the deadline until something disarms it, so LateUpdate
    /// keeps calling OnNetworkTimeOut. That stops once ShowErrorMessage leaves the lobby, because
    /// OnLeaveLobby disarms the watchdog and sets state None, after which LateUpdate returns early.
    /// </summary>
    private bool CheckWatchDog()
    {
        if (nextTimeOut < 0.0f)
            return false;

        if (Time.unscaledTime > nextTimeOut)
        {
            return true;
        }

        return false;
    }

    public AudioClip[] audioClips;
    // Singleton instance
    public static MultiplayerManager Instance
    {
        // Lazily resolves the instance: Awake normally sets it, otherwise the first
        // MultiplayerManager in the loaded scene is used, and a UnityException is thrown when
        // there is none.
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(MultiplayerManager)) as MultiplayerManager;

                if (instance == null)
                    throw new UnityException("MultiplayerManager not found");
            }
            return instance;
        }
    }

    // Getter for gameInPorgress flag
    public bool IsGameInProgress
    {
        get { return gameInProgess; }
    }
    // TRUE if the Status bar is visible
    public bool IsStatusBarVisible()
    {
        return statusBarPanel.IsVisible();
    }

    /// <summary>
    /// Gets the SteamNetwork instance
    /// </summary>
    public SteamNetwork SteamNetwork
    {
        get { return steamNetwork; }
    }

    /// <summary>
    /// Reads and writes the shared state in MultiplayerClientState, so other classes see the same
    /// value. The setter runs its side effects on every assignment, even when the new state equals
    /// the old one, so re-assigning a state re-arms its watchdog and redraws its status bar.
    /// </summary>
    private ClientState ClientState
    {
        get { return MultiplayerClientState.ClientState; }
        set
        {
            MultiplayerClientState.ClientState = value;
            switch (MultiplayerClientState.ClientState)
            {
                // Searching has no watchdog; the search timer and OnGameNotFound keep it going.
                // The SEARCHING GAME bar is only shown while not already inside a lobby, and input
                // stays enabled so the player can cancel.
                case ClientState.SearchingLobby:
                    DisableWatchDog();
                    if (!steamNetwork.IsLobbyValid())
                    {
                        statusBarPanel.Show("SEARCHING GAME", true, true);
                        UpdateProgressValue(1.0f);
                    }
                    GameEngine.Instance.EnableInput();
                    break;

                case ClientState.WaitingForOpponent:
                    DisableWatchDog();
                    break;

                // Connecting and RestartingConnection mark the match as in progress, which
                // OnApplicationQuit and ExitFromGame read to charge a loss; they freeze input,
                // stop both lobby timers and give the handshake 20 seconds before a network
                // timeout.
                case ClientState.Connecting:
                    gameInProgess = true;
                    EnableWatchDog(20.0f);
                    GameEngine.Instance.DisableInput();
                    StopAllTimers();
                    statusBarPanel.Show("CONNECTING", true, false);
                    UpdateStatusMessage("CONNECTING", true, 0.0f);
                    break;

                case ClientState.RestartingConnection:
                    gameInProgess = true;
                    EnableWatchDog(20.0f);
                    GameEngine.Instance.DisableInput();
                    StopAllTimers();
                    statusBarPanel.Show("RESTARTING", true, false);
                    UpdateProgressValue(0.0f);
                    break;

                // Connected arms a new 20 second watchdog from this moment while the environment
                // loads, with the progress bar full.
                case ClientState.Connected:
                    EnableWatchDog(20.0f);
                    statusBarPanel.Show("CONNECTING", true, false);
                    UpdateStatusMessage("CONNECTING", true, 1.0f);
                    break;

                case ClientState.EnteringLobby:
                    EnableWatchDog(20.0f);
                    GameEngine.Instance.DisableInput();
                    statusBarPanel.Show("JOINING GAME", true, false);
                    UpdateProgressValue(1.0f);
                    break;

                // Lobby creation gets a shorter 10 second window than joining or connecting.
                case ClientState.CreatingLobby:
                case ClientState.CreatingPrivateLobby:
                    EnableWatchDog(10.0f);
                    GameEngine.Instance.DisableInput();
                    statusBarPanel.Show("CREATING GAME", true, false);
                    UpdateProgressValue(0.0f);
                    break;

                // States not listed, such as Playing, WarmupLevel, RoundFinished and None, disarm
                // the watchdog through the default branch; during play the 20 second silence check
                // in LateUpdate applies instead.
                case ClientState.WaitingForReady:
                    DisableWatchDog();
                    UpdateStatusMessage("WAITING", true, 0.0f);
                    break;
                default:
                    DisableWatchDog();
                    break;
            }
        }
    }

    /// <summary>
    /// Method triggered when statusbar button is pressed
    /// </summary>
    public void OnStatusButton()
    {
        // Cancel handler for the status bar. Timers and any error text are cleared first; outside
        // a search the state drops to None, so the setter disarms the watchdog, then the lobby is
        // left with all coroutines stopped and the game returns from multiplayer.
        StopAllTimers();
        ResetErrorMessage();
        switch (this.ClientState)
        {
            case ClientState.SearchingLobby:
                StopSearchingGames();
                break;
            default:
                this.ClientState = ClientState.None;
                OnLeaveLobby(true);
                GameEngine.Instance.BackFromMultiplayerOnError();
                break;
        }
        statusBarPanel.Hide();
    }

    // TRUE if I'm the lobby owner
    public bool ImLobbyOwner
    {
        get { return imLobbyOwner; }
    }

    void Awake()
    {
        instance = this;
    }

    public void Initialize()
    {
        // Requires Platform.Current to be a SteamPlatform; with any other platform the as-cast
        // gives null and reading Network throws.
        steamNetwork = (Platform.Current as SteamPlatform).Network;
        lobbyManager = new LobbyManager();

        PresentationManager.Instance.Initialize();
        // init all lobby members
        LobbyMembersManager.Initialize();
        // init all P2P objects
        P2PManager.Initialize();
        // Init Lobby timers
        lobbyTimers = new Dictionary<LobbyTimerType, LobbyTimer>();
        // Two timers, both reporting to OnLobbyTimer: SearchGame, constructed with 4, re-runs the
        // lobby search when it expires; KickTimer, constructed with 10, forces the start once
        // someone is ready. lobbyTimers is created here, so StopAllTimers, StartTimer and
        // LateUpdate need Initialize to have run.
        lobbyTimers.Add(LobbyTimerType.SearchGame, new LobbyTimer(LobbyTimerType.SearchGame, 4, OnLobbyTimer));
        lobbyTimers.Add(LobbyTimerType.KickTimer, new LobbyTimer(LobbyTimerType.KickTimer, 10, OnLobbyTimer));
        // Check if I was invited to a lobby
        ulong invitedLobbyId = WasInvitedToLobby();
        if (invitedLobbyId > 0)
        {
            StartCoroutine(WasInvited(invitedLobbyId));
        }
    }

    /// <summary>
    /// Updates the screen & status bar message and the progress value
    /// </summary>
    /// <param name="msg">Message for screen status bar</param>
    /// <param name="progress">Progress value for screen progressbar</param>
    private void UpdateStatusMessage(string msg, bool showDots, float progress = -1)
    {
        // A negative progress, the default, updates only the text and leaves both progress bars as
        // they are.
        screenStatusBar.UpdateStatusMessage(msg, showDots);
        if (progress >= 0)
            UpdateProgressValue(progress);
    }

    /// <summary>
    /// Keeps the corner status bar and the top panel on the same value.
    /// </summary>
    private void UpdateProgressValue(float value)
    {
        screenStatusBar.UpdateProgressValue(value);
        statusBarPanel.UpdateProgressValue(value);
    }

    /// <summary>
    /// Updates the warning message and show a warning progressvalue
    /// </summary>
    /// <param name="value"></param>
    private void ChangeWarningStatusBar(string msg, bool showDots, float progress = -1)
    {
    }

    private void ChangeWarningProgressBar(float value)
    {
    }

    /// <summary>
    /// Reset the MultiplayerManager class state
    /// </summary>
    public void ResetState()
    {
        // Drops to None through the setter, which disarms the watchdog and makes LateUpdate return
        // early from then on.
        ClientState = ClientState.None;
    }

    /// <summary>
    /// Reset the Game state
    /// </summary>
    public void Reset()
    {
        // Clears per-match flags only; lobby membership, ownership and the client state stay as
        // they are.
        ClearErrorVisble();
        gameInProgess = false;
        isPlayNow = false;
        isWaitingForConnecting = false;
    }

    /// <summary>
    /// Start, stop and update are applied to every countdown text, so all of them show the same
    /// kick timer value.
    /// </summary>
    private void StartTextTimers(float value)
    {
        for (int iCount = 0; iCount < lobbyTimerText.Length; iCount++)
        {
            lobbyTimerText[iCount].StartTimer(value);
        }
    }

    private void StopTextTimers()
    {
        for (int iCount = 0; iCount < lobbyTimerText.Length; iCount++)
        {
            lobbyTimerText[iCount].StopTimer();
        }
    }

    private void UpdateTextTimers(float value)
    {
        for (int iCount = 0; iCount < lobbyTimerText.Length; iCount++)
        {
            lobbyTimerText[iCount].UpdateTimer(value);
        }
    }

    /// <summary>
    /// Rebuilds the lobby screen after it appears: members that left are cleared, the match flags
    /// reset and the member list reloaded. An owner reopens a public lobby to matchmaking, or opens
    /// the invite dialog again for a private one.
    /// </summary>
    public void OnOnlineSelectScreenShow()
    {
        statusBarPanel.Hide();
        LobbyMembersManager.ClearLeftMembers();
        Reset();
        LobbyMembersManager.RefreshLobbyMembers();
        if (imLobbyOwner)
        {
            if (!isPrivateLobby)
                lobbyManager.OpenLobby(false);
            else
                InviteFriend();

        }
        // The state follows lobby fullness and the setter disarms the watchdog either way. Ready
        // members get their chosen character placed, and every member gets a ready marker.
        wasInvited = false;
        // Change to connected to Wait For Oppontent state
        if (steamNetwork.IsLobbyFull())
            ClientState = ClientState.WaitingForReady;
        else
            ClientState = ClientState.WaitingForOpponent;

        bool allReady = true;
        foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
        {
            if (member != null)
            {
                int playerId = member.playerId;
                AvatarsManager.Instance.ShowAvatar(playerId);
                LobbyMembersManager.RefreshMemberInfo(member);
                if (member.ready)
                    ReplaceCharacter(member.playerId, member.charId);
                else
                    allReady = false;

                ChangePlayerReadyState(playerId, member.ready);
            }
        }
        // If a kick countdown is already running and someone is still not ready, the countdown
        // texts restart from the timer's CurrentTime, the same value LateUpdate feeds them each
        // frame.
        if (!allReady && lobbyTimers[LobbyTimerType.KickTimer].IsActive())
            StartTextTimers(lobbyTimers[LobbyTimerType.KickTimer].CurrentTime());
        CheckAllPlayersReady();
    }

    /// <summary>
    /// Hiding the select screen leaves the lobby unless the hide is part of the handshake into the
    /// match (Connecting or Connected).
    /// </summary>
    public void OnMultiplayerSelectHide()
    {
        if (ClientState != ClientState.Connecting && ClientState != ClientState.Connected)
            LeaveLobby(true);
    }



    // TRUE if only screens are loaded and need to send Ready status
    public void OnEnvironmentInitialized()
    {
        // Called once the match scene is ready. If the lobby vanished during the load, the player
        // goes back to the menu and local lobby state is cleared.
        if (!steamNetwork.IsLobbyValid())
        {
            GameEngine.Instance.BackToMenuFromOnlinePlay();
            LeaveLobby(true);
            return;
        }
        switch (ClientState)
        {
            // First start and restart end the same way: the owner broadcasts StartGame and warms
            // up after a short delay, while a non-owner tells the owner it has loaded by sending
            // Connect, which the owner counts in OnNewGamePlayerConnected.
            case ClientState.Connected:
                statusBarPanel.Hide();
                if (imLobbyOwner)
                    SendStartGame();
                else
                    P2PManager.SendP2PPacket(steamNetwork.GetLobbyOwner(), new BaseServerMessage(GameNetworkMessage.Connect));

                GameEngine.Instance.SetNetworkClient(this);
                break;

            case ClientState.RestartingScene:
                statusBarPanel.Hide();
                if (imLobbyOwner)
                    SendStartGame();
                else
                    P2PManager.SendP2PPacket(steamNetwork.GetLobbyOwner(), new BaseServerMessage(GameNetworkMessage.Connect));

                GameEngine.Instance.SetNetworkClient(this);
                break;

            // None here means the match was torn down during the load. With an error pending, the
            // warm-up panel is hidden, the environments are stopped, the stored message is passed
            // back to ShowErrorMessage and the lobby is left; without one, the game returns from
            // multiplayer.
            case ClientState.None:
                if (isErrorVisible)
                {
                    GameEngine.Instance.warmUpPanel.Hide();
                    GameEngine.Instance.StopEnvironments();
                    ShowErrorMessage(errorMsg);
                    LeaveLobby(true);
                }
                else
                {
                    GameEngine.Instance.BackFromMultiplayerOnError();
                }
                break;
        }
    }

    public bool WasInvitedToLobbyNow
    {
        get { return wasInvited; }
    }
    public void InviteFriend()
    {
        steamNetwork.InviteFriendToLobby();
    }

    /// <summary>
    /// Cleared again when the select screen shows and when a lobby is left.
    /// </summary>
    public void OnLobbyInvite()
    {
        wasInvited = true;
    }

    /// <summary>
    /// Runs the invite join after startup. Input is disabled, then disabled again after two frames
    /// and after 0.3 seconds, so anything that re-enables it in those first moments is overridden.
    /// The state becomes EnteringLobby with its 20 second watchdog, then the coroutine waits one
    /// frame at a time until SteamManager reports initialized; JoinLobby sets EnteringLobby again,
    /// which restarts that watchdog.
    /// </summary>
    private IEnumerator WasInvited(ulong lobbyId)
    {
        GameEngine.Instance.DisableInput();
        yield return null;
        yield return null;
        GameEngine.Instance.DisableInput();
        yield return new WaitForSeconds(0.3f);
        GameEngine.Instance.DisableInput();

        CSteamID lobby = new CSteamID(lobbyId);
        if (Debugger.Multiplayer)
        {
            Debug.Log("MultiplayerManager: WasInvited to lobby: " + lobby.m_SteamID);
        }
        GameEngine.Instance.GameMode = GameMode.MultiPlayer_Online;
        wasInvited = true;
        ClientState = ClientState.EnteringLobby;
        do
        {
            yield return null;
        } while (!SteamManager.Initialized);
        JoinLobby(lobby);
    }


    /// <summary>
    /// Looks for a +connect_lobby argument and returns the number after it. A missing value (the
    /// flag as the last argument) and a value that is not an unsigned number both throw and land in
    /// the catch, so every failure reads as 0, meaning not invited.
    /// </summary>
    private ulong WasInvitedToLobby()
    {
        try
        {
            String[] cmdLine = System.Environment.GetCommandLineArgs();
            for (int i = 0; i < cmdLine.Length; i++)
            {
                if (cmdLine[i] == "+connect_lobby")
                {
                    return Convert.ToUInt64(cmdLine[i + 1]);
                }
            }
            return 0; //not invited
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Gets the number of lobby members
    /// </summary>
    /// <returns></returns>
    public int GetNumLobbyMembers()
    {
        return steamNetwork.GetNumLobbyMembers();
    }

    /// <summary>
    /// Clears only the flag; ResetErrorMessage also clears the stored text.
    /// </summary>
    public void ClearErrorVisble()
    {
        isErrorVisible = false;
    }

    /// <summary>
    /// Reports a lost connection once: skipped while an error is already showing, and in state None
    /// there is no connection left to time out.
    /// </summary>
    private void OnNetworkTimeOut()
    {
        if (isErrorVisible)
            return;

        if (ClientState != ClientState.None)
        {
            if (Debugger.Multiplayer)
            {
                Debug.LogWarning("The connection closed unexpectedly");
            }
            ShowErrorMessage("Network timeout!");
        }
    }

    public float RoundStartTime
    {
        get { return roundStartTime; }
    }

    // Calculates the win progress value of every player
    public void OnUpdatePlayerWinProgressBar(float[] progress)
    {
        // Owner-only death detection from the win progress values, skipped once the round or game
        // is finished; progress needs at least PlayersCount entries. A value of 0.01 or less for a
        // living player kills them: the local player goes through GameEngine, a remote player is
        // killed here and a PlayerForceDead packet tells the others. Example: progress {0.4,
        // 0.005} kills player 1 and broadcasts their Steam id.
        if (steamNetwork.IsLobbyValid() && imLobbyOwner)
        {
            if (ClientState != ClientState.RoundFinished && ClientState != ClientState.GameFinished)
            {
                for (int i = 0; i < GameFactory.Instance.PlayersCount; i++)
                {
                    if (progress[i] <= 0.01f)
                    {
                        if (!GameFactory.Instance.IsPlayerDead((PlayerID)i))
                        {
                            if (i == (int)PlayerID.One)
                            {
                                GameEngine.Instance.OnOnlineFakePlayerDied(true);
                            }
                            else
                            {
                                OnPlayerDied(i, 0, 0, true, true);
                                SendForceDeathMessage(i);
                            }
                        }
                    }
                }
            }
        }
    }

    private void SendStartGame()
    {
        StartCoroutine(DelayStartGame());
    }

    /// <summary>
    /// Broadcasts StartGame, waits 0.05 seconds, then starts the warm-up locally, giving the packet
    /// a short head start before the owner moves on.
    /// </summary>
    IEnumerator DelayStartGame()
    {
        P2PManager.SendP2PPacket(new BaseServerMessage(GameNetworkMessage.StartGame));
        yield return new WaitForSeconds(0.05f);
        PrepareNewGame();
    }



    private void SendDeathMessage(float speed)
    {
        if (Debugger.MultiplayerMessages)
        {
            Debug.Log("SendDeathMessage!");
        }
        PlayerDiedMessage message = new PlayerDiedMessage(speed);
        P2PManager.SendP2PPacket(message);
    }

    /// <summary>
    /// The message carries the member's Steam id, which ForcePlayerDied on each receiver maps back
    /// to its own member entry; nothing is sent when no member holds that slot.
    /// </summary>
    private void SendForceDeathMessage(int playerId)
    {
        ulong steamID = 0;
        LobbyMember member = LobbyMembersManager.GetLobbyMemberById(playerId);
        if (member != null)
        {
            steamID = member.steamID.m_SteamID;
            PlayerIsDeadMessage message = new PlayerIsDeadMessage(steamID);
            P2PManager.SendP2PPacket(message);
        }
    }

    /// <summary>
    /// Sends the local player's quarter and point total, cast to short; receivers replay it through
    /// FakePlayerJump for that sender's slot.
    /// </summary>
    private void SendJumpMessage()
    {
        Player player = PlayerFactory.GetPlayer(PlayerID.One);

        if (player != null)
        {
            if (Debugger.MultiplayerMessages)
            {
                Debug.Log("SendJumpMessage!");
            }
            PlayerJumpMessage message = new PlayerJumpMessage(player.GetQuarter(), (short)GameFactory.Instance.GetPlayerPoints(PlayerID.One));
            P2PManager.SendP2PPacket(message);
        }
    }

    /// <summary>
    /// A negative playerId means no winner was found; points then stay 0 and the caller passes
    /// Steam id 0.
    /// </summary>
    private void SendRoundEndMessage(ulong steamId, int playerId)
    {
        if (Debugger.MultiplayerMessages)
        {
            Debug.Log("SendRoundEndMessage!");
        }
        short points = 0;
        if (playerId >= 0)
            points = (short)GameFactory.Instance.GetPlayerPoints((PlayerID)playerId);

        EndGameMessage message = new EndGameMessage(steamId, points);
        P2PManager.SendP2PPacket(message);
    }

    /// <summary>
    /// Sent every frame of Playing over the unreliable channel, so a dropped packet is simply
    /// superseded by the next frame's: a timestamp plus the angles of the first two entries of the
    /// local environment's wskazowki.
    /// </summary>
    private void SendUpdateMessage()
    {
        Environment env = EnvironmentFactory.GetEnvironment(PlayerID.One);
        if (env != null)
        {
            float speedRotationOne = env.wskazowki[0].GetAngle();
            float speedRotationTwo = env.wskazowki[1].GetAngle();
            PlayerUpdateMessage message = new PlayerUpdateMessage(Time.realtimeSinceStartup, speedRotationOne, speedRotationTwo);
            P2PManager.SendP2PPacketUnreliable(message);
        }
    }

    /// <summary>
    /// Check if my Ready status has changed
    /// </summary>
    private void CheckIsReadyValid()
    {
        // Publishes the local ready flag only when it differs from the member entry. The source
        // depends on the state: the select screen in the waiting and presentation states, the end
        // screen after a round; in any other state isReady stays false, so the player would be
        // published as not ready.
        LobbyMember myMember = LobbyMembersManager.LocalMember();
        if (myMember != null)
        {
            bool isReady = false;
            if (ClientState == ClientState.WaitingForOpponent || ClientState == ClientState.WaitingForReady || ClientState == ClientState.Presentation)
                isReady = OnlineSelectScreen.Instance.IsLocalPlayerReady();
            if (ClientState == ClientState.RoundFinished)
                isReady = OnlineEndScreen.Instance.IsLocalPlayerReady();

            if (myMember.ready != isReady)
            {
                UpdateLobbyMemberReadyData(isReady);
                myMember.ready = isReady;
            }
        }
    }

    /// <summary>
    /// Owner-only control of the play-now button, skipped once play now has started and while the
    /// owner is not ready. With two or more members it is shown and enabled only when at least two
    /// members are ready; alone, it is shown but disabled. Example: three members with two ready
    /// enables it.
    /// </summary>
    private void CheckPlayNow()
    {
        if (!imLobbyOwner)
            return;
        if (isPlayNow)
            return;

        LobbyMember myMember = LobbyMembersManager.LocalMember();
        if (myMember != null && myMember.ready)
        {
            int memberCount = steamNetwork.GetNumLobbyMembers();
            if (memberCount >= 2)
            {
                // at least two member in the Lobby
                int readyCount = 0;
                foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
                {
                    if (member.ready)
                        readyCount++;
                }
                if (readyCount >= 2)
                {
                    OnlineSelectScreen.Instance.SetPlayNowState(true);
                    OnlineSelectScreen.Instance.SetPlayNowEnabledState(true);
                }
                else
                {
                    OnlineSelectScreen.Instance.SetPlayNowState(false);
                    OnlineSelectScreen.Instance.SetPlayNowEnabledState(false);
                }
            }
            else
            {
                OnlineSelectScreen.Instance.SetPlayNowState(true);
                OnlineSelectScreen.Instance.SetPlayNowEnabledState(false);
            }
        }

    }

    /// <summary>
    /// Per-frame driver; nothing runs in state None, and a watchdog timeout ends the frame before
    /// any packet is read.
    /// </summary>
    void LateUpdate()
    {
        if (ClientState == ClientState.None)
            return;

        if (CheckWatchDog())
        {
            OnNetworkTimeOut();
            return;
        }

        if (P2PManager.SteamIDRemoteCount > 0)                          // Are we connected to at least one client via P2P
        {
            P2PManager.CheckP2PPackets();                               // Check for new packets and parse them...

            if (ClientState == ClientState.Playing)
                SendUpdateMessage();

            // Pings and the silence check are skipped in GameFinished, Presentation and the two
            // waiting states. Any received packet, pings included, refreshes
            // lastMessageReceiveTime. Example: last packet at 30.0, at 50.1 the check fires,
            // reports a timeout and resets the clock to 0.
            if (ClientState != ClientState.GameFinished &&
                ClientState != ClientState.Presentation &&
                ClientState != ClientState.WaitingForOpponent &&
                ClientState != ClientState.WaitingForReady) // Disable Message if in GameFinished, Presentation or Waiting for Ready mode
            {
                SendPing();
                if (lastMessageReceiveTime + 20.0f < Time.unscaledTime)
                {
                    OnNetworkTimeOut();
                    lastMessageReceiveTime = 0;
                    return;
                }
            }
        }
        else // Do not wait for the first message
        {
            // While no P2P peer exists the receive clock is kept at now, so the 20 second silence
            // check measures from the first frame that has a peer.
            lastMessageReceiveTime = Time.unscaledTime;
        }

        // In the two waiting states the ready flag is re-published if it changed, a full ready
        // lobby starts the handshake, the lobby seed is parsed until valid and the owner's
        // play-now button is refreshed; after a round only the ready checks run.
        switch (ClientState)
        {
            case ClientState.WaitingForReady:
                CheckIsReadyValid();
                CheckAllPlayersReady();
                if (!seedValid)
                    CheckCurrentSeed();
                if (imLobbyOwner)
                    CheckPlayNow();

                UpdateProgressValue(0.0f);
                break;

            case ClientState.WaitingForOpponent:
                CheckIsReadyValid();
                CheckAllPlayersReady();
                if (!seedValid)
                    CheckCurrentSeed();
                if (imLobbyOwner)
                    CheckPlayNow();

                UpdateProgressValue(0.0f);
                break;


            case ClientState.RoundFinished:
                CheckIsReadyValid();
                CheckAllPlayersReady();
                break;
        }



        // Display comes before Tick for each active timer: the search timer fills the progress
        // bar, the kick timer shows STARTING with its progress and feeds its CurrentTime to the
        // countdown texts.
        foreach (var timer in lobbyTimers.Values)
        {
            if (timer.IsActive())
            {
                switch (timer.type)
                {
                    case LobbyTimerType.SearchGame:
                        UpdateProgressValue(timer.NormalizedTime());
                        break;

                    case LobbyTimerType.KickTimer:
                        UpdateStatusMessage("STARTING", true, timer.NormalizedTime());
                        UpdateTextTimers(timer.CurrentTime());
                        break;
                }
            }
            timer.Tick();
        }
    }

    public void OnP2PConnectionRequest(int count)
    {
    }

    /// <summary>
    /// SteamNetworking callback when a P2P message arrived
    /// </summary>
    /// <param name="message"></param>
    /// <param name="bytes"></param>
    /// <param name="member"></param>
    /// <param name="SteamIdRemote"></param>
    public void OnP2PMessageReceived(GameNetworkMessage message, byte[] bytes, LobbyMember member, CSteamID SteamIdRemote)
    {
        // Any packet counts as a sign of life for LateUpdate's 20 second check. Packets are
        // dispatched by type, and several types act only in the right state or when sent by the
        // lobby owner.
        lastMessageReceiveTime = Time.unscaledTime;

        switch (message)
        {
            // The owner receives Connect when a client has loaded; a client receives it as the
            // owner's order to load. A client coming from RestartingConnection or RoundFinished
            // restarts the scene for the next round; otherwise it resets match data, pings the
            // owner and loads the match.
            case GameNetworkMessage.Connect:
                if (imLobbyOwner)
                {
                    OnNewGamePlayerConnected(SteamIdRemote.m_SteamID);
                }
                else
                {
                    if (ClientState == ClientState.RestartingConnection ||
                        ClientState == ClientState.RoundFinished)
                    {
                        ClientState = ClientState.RestartingScene;
                        OnNewRound();
                        RestartEnvironment();
                    }
                    else
                    {
                        ClientState = ClientState.Connected;
                        OnNewGame();
                        P2PManager.SendP2PPacket(new BaseServerMessage(GameNetworkMessage.Ping), SteamIdRemote);
                        LobbyMembersManager.RefreshLobbyMembers();
                        LoadEnvironment();
                    }
                }
                break;

            // StartGame, EndGame and PlayerForceDead are acted on only by non-owners and only when
            // the sender is the current owner; the same packets from any other peer are ignored.
            case GameNetworkMessage.StartGame:
                if (!imLobbyOwner && IsSentByLobbyOwner(SteamIdRemote))
                {
                    PrepareNewGame();
                }
                break;

            // Deaths, jumps and updates from a remote peer are applied to that peer's own slot,
            // member.playerId, and only while playing; updates for an already dead player are
            // dropped.
            case GameNetworkMessage.PlayerDead:
                if (MultiplayerClientState.IsPlaying)
                {
                    PlayerDiedMessage msg = BaseServerMessage.ReadMessage<PlayerDiedMessage>(bytes);
                    OnPlayerDied(member.playerId, member.steamID.m_SteamID, msg.speed, true, false);
                }
                break;

            case GameNetworkMessage.PlayerJumnp:
                if (MultiplayerClientState.IsPlaying)
                {
                    PlayerJumpMessage jumpMsg = BaseServerMessage.ReadMessage<PlayerJumpMessage>(bytes);
                    OnPlayerJump(member.playerId, jumpMsg);
                }
                break;

            case GameNetworkMessage.PlayerUpdate:
                if (MultiplayerClientState.IsPlaying && !GameFactory.Instance.IsPlayerDead((PlayerID)member.playerId))
                {
                    Environment env = EnvironmentFactory.GetEnvironment((PlayerID)member.playerId);
                    if (env != null)
                    {
                        PlayerUpdateMessage updateMessage = BaseServerMessage.ReadMessage<PlayerUpdateMessage>(bytes);
                        env.SetWskazowkiRotation(updateMessage);
                    }
                }
                break;

            case GameNetworkMessage.EndGame:
                if (MultiplayerClientState.IsPlaying && !imLobbyOwner && IsSentByLobbyOwner(SteamIdRemote))
                {
                    EndGameMessage endMsg = BaseServerMessage.ReadMessage<EndGameMessage>(bytes);
                    OnGameEnd(endMsg.winnerSteamID, endMsg.points);
                }
                break;

            case GameNetworkMessage.PlayerForceDead:
                if (MultiplayerClientState.IsPlaying && !imLobbyOwner && IsSentByLobbyOwner(SteamIdRemote))
                {
                    PlayerIsDeadMessage deadMsg = BaseServerMessage.ReadMessage<PlayerIsDeadMessage>(bytes);
                    ForcePlayerDied(deadMsg.deadPlayerID);
                }
                break;
        }
    }

    // TRUE if the given remote peer is the current lobby owner
    private bool IsSentByLobbyOwner(CSteamID steamIdRemote)
    {
        return (ulong)steamNetwork.GetLobbyOwner() == steamIdRemote.m_SteamID;
    }

    /// <summary>
    /// Throttles pings to at most one per second of unscaled time; StartGame pushes the first one a
    /// second out.
    /// </summary>
    protected void SendPing()
    {
        if (Time.unscaledTime > nextPingTime)
        {
            P2PManager.SendP2PPacketUnreliable(new BaseServerMessage(GameNetworkMessage.Ping));
            nextPingTime = Time.unscaledTime + 1.0f;
        }
    }

    /// <summary>
    /// Only while in a lobby: republishes the saved skill and rank as member data and refreshes the
    /// local member entry and the local avatar.
    /// </summary>
    public void UpdateRankAndSkill()
    {
        if (steamNetwork.IsLobbyValid())
        {
            int skill = SaveManager.GetIntValue(IntKeys.LastSkill, 0);
            int rank = SaveManager.GetIntValue(IntKeys.LastRank, 0);
            LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Skill, skill.ToString());
            LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Rank, rank.ToString());
            LobbyMember member = LobbyMembersManager.LocalMember();
            if (member != null)
            {
                member.skill = skill;
                member.rank = rank;
            }
            AvatarsManager.Instance.UpdateAvatarRank((int)PlayerID.One, rank);
            AvatarsManager.Instance.UpdateAvatarSkill((int)PlayerID.One, skill);
        }
    }

    /// <summary>
    /// Only lobbies whose Version data equals this build's value (DEV for developer builds) are
    /// listed, up to 50, at the default distance; UpdateLobbyData publishes the same value for
    /// lobbies this client owns. The state change shows the search bar.
    /// </summary>
    public void SearchGames()
    {
        ClientState = ClientState.SearchingLobby;
        SteamMatchmaking.AddRequestLobbyListStringFilter(LobbyDataKey.Version.ToString(), Debugger.IsDeveloper ? "DEV" : SaveManager.Version.ToString(), ELobbyComparison.k_ELobbyComparisonEqual);
        SteamMatchmaking.AddRequestLobbyListResultCountFilter(50);
        SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault);
        steamNetwork.RequestLobbyList();
    }

    /// <summary>
    /// Cancels only an active search; the setter's default branch then disarms the watchdog.
    /// </summary>
    public void StopSearchingGames()
    {
        if (ClientState == ClientState.SearchingLobby)
            ClientState = ClientState.None;
    }

    /// <summary>
    /// Both lobby kinds hold up to 4 members; the CreatingPrivateLobby state is what OnLobbyEnter
    /// later reads to set isPrivateLobby.
    /// </summary>
    public void CreateLobby()
    {
        PresentationManager.Instance.StopAllPresentationCoroutines();
        StopAllTimers();
        ClientState = ClientState.CreatingLobby;
        steamNetwork.CreateLobby(ELobbyType.k_ELobbyTypePublic, 4);
    }

    public void CreatePrivateLobby()
    {
        PresentationManager.Instance.StopAllPresentationCoroutines();
        StopAllTimers();
        ClientState = ClientState.CreatingPrivateLobby;
        steamNetwork.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, 4);
    }

    /// <summary>
    /// Presentations are stopped before joining, and the EnteringLobby state arms a 20 second
    /// watchdog for the join.
    /// </summary>
    public void JoinLobby(CSteamID lobby)
    {
        PresentationManager.Instance.StopAllPresentationCoroutines();
        ClientState = ClientState.EnteringLobby;
        steamNetwork.JoinLobby(lobby);
    }

    /// <summary>
    /// Leaves the lobby.
    /// </summary>
    private void OnLeaveLobby(bool stopAllCourtines)
    {
        // Clears all local lobby state without touching Steam membership; LeaveLobby adds the
        // Steam leave. Passing false keeps other avatars and coroutines alive, which a caller that
        // is itself a coroutine, such as WaitForGameEnd, needs so it is not stopped mid-run. The
        // final assignment to None also stops LateUpdate's polling.
        LobbyMembersManager.ClearAll();
        PresentationManager.Instance.StopAllPresentationCoroutines();

        if (stopAllCourtines)
            AvatarsManager.Instance.HideOtherAvatars();

        AvatarsManager.Instance.SetAvatarBorderColor((int)PlayerID.One, BorderColorType.Yellow);

        GameEngine.Instance.SetNetworkClient(null);
        StopAllTimers();
        if (stopAllCourtines)
        {
            StopAllCoroutines();
        }
        DisableWatchDog();
        seedValid = false;
        gameInProgess = false;
        imLobbyOwner = false;
        wasInvited = false;
        isPlayNow = false;
        isWaitingForConnecting = false;
        GameEngine.Instance.warmUpPanel.Hide();
        P2PManager.CloseP2PSessionWithAllUsers();
        ClientState = ClientState.None;
    }

    public void LeaveLobby(bool stopAllCourtines)
    {
        if (Debugger.Multiplayer)
        {
            Debug.Log("MultiplayerManager: LeaveLobby");
        }
        OnLeaveLobby(stopAllCourtines);
        steamNetwork.LeaveLobby();
    }

    /// <summary>
    /// Gets my own SteamID
    /// </summary>
    public CSteamID GetSteamID
    {
        get { return SteamUser.GetSteamID(); }
    }

    /// <summary>
    /// After a finished match with the end screen up, losing one peer just closes that session; at
    /// any other time every session is closed and the connection error is shown, which also leaves
    /// the lobby.
    /// </summary>
    public void OnConnectionError(CSteamID steamID)
    {
        if (GameFactory.Instance.IsMatchOver() && GUIController.Instance.onlineEndScreen.isVisible())
        {
            // Just close Connection here, there is no need to LeaveLobby
            P2PManager.CloseP2PSessionWithUser(steamID.m_SteamID);
        }
        else
        {
            P2PManager.CloseP2PSessionWithAllUsers();
            if (Debugger.MultiplayerMessages)
            {
                Debug.LogWarning("The connection closed unexpectedly: " + steamID.m_SteamID);
            }
            ShowErrorMessage("CONNECTION ERROR!");
            // cancel currently running game
        }
    }

    /// <summary>
    /// Shows at most one error: skipped after the match is over and while one is visible, and
    /// acting only while in a lobby or in a non-None state. The lobby is left first, then the flag
    /// and text are stored and input is re-enabled so the bar's button works.
    /// </summary>
    public void ShowErrorMessage(string msg)
    {
        if (ClientState == ClientState.GameFinished)
            return;
        if (isErrorVisible)
            return;

        if (steamNetwork.IsLobbyValid() || ClientState != ClientState.None)
        {
            LeaveLobby(true);
            isErrorVisible = true;
            errorMsg = msg;
            GameEngine.Instance.EnableInput();
            statusBarPanel.Show(msg, false, true);
            UpdateProgressValue(0.0f);
        }
    }

    public void ResetErrorMessage()
    {
        isErrorVisible = false;
        errorMsg = string.Empty;
    }

    public void ConnectionFailed()
    {
        LeaveLobby(true);
    }

    /// <summary>
    /// Quitting in the middle of a match, past the connecting handshake, is settled as a loss
    /// counted twice before the sessions and the lobby are closed. Player Two is set as winner so
    /// the loss branch finds a skill to compare with.
    /// </summary>
    void OnApplicationQuit()
    {
        if (steamNetwork.IsLobbyValid())
        {
            if (gameInProgess && ClientState != ClientState.Connecting && ClientState != ClientState.Connected)
            {
                winnerId = (int)PlayerID.Two;
                CalculateEloChange(false, 2);
            }
            P2PManager.CloseP2PSessionWithAllUsers();
            steamNetwork.LeaveLobby();
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The players count comes from the Steam lobby size at load time.
    /// </summary>
    public void LoadEnvironment()
    {
        LobbyMembersManager.SetPlayersCount(GetNumLobbyMembers());
        GameEngine.Instance.StartOnlineMultiPlayer();
    }
    public void RestartEnvironment()
    {
        GameEngine.Instance.OnRestartOnlineMultiPlayer(false);
    }

    // Reset the player data before loading
    public void BeforeEnvironmentLoad()
    {
        // Marks the local member not ready for the next ready round, and on round 0 lets
        // LobbyMembersManager fill empty member ids. Each of the 4 slots then either hides its
        // avatar or gets the member's Steam avatar with a yellow border.
        UpdateLobbyMemberReadyData(false);
        OnlineEndScreen.Instance.SetPlayerReady((int)PlayerID.One, false);
        if (GameFactory.Instance.CurrentRound() == 0)
            LobbyMembersManager.UpdateEmptyLobbyMemberIds();
        for (int iCount = 0; iCount < 4; iCount++)
        {
            LobbyMember member = LobbyMembersManager.GetLobbyMemberById(iCount);
            if (member == null)
                AvatarsManager.Instance.HideAvatar(iCount);
            else
            {
                LobbyMembersManager.RefreshMemberInfo(member);
                AvatarsManager.Instance.UpdateAvatarTexture(member.playerId, steamNetwork.GetLobbyMemberAvatar(member));
                AvatarsManager.Instance.SetAvatarBorderColor(member.playerId, BorderColorType.Yellow);
            }

        }
    }

    public bool IsPlayNow
    {
        get { return isPlayNow; }
    }

    /// <summary>
    /// Reacts to a play-now request: the kick timer starts only in the lobby and end states and
    /// only the first time; false just clears the flag.
    /// </summary>
    public void OnLobbyPlayNow(bool state)
    {
        if (state)
        {
            if (!isPlayNow)
            {
                if (ClientState == ClientState.WaitingForOpponent || ClientState == ClientState.WaitingForReady || ClientState == ClientState.Presentation || ClientState == ClientState.GameFinished)
                {
                    isPlayNow = true;
                    StartTimer(LobbyTimerType.KickTimer);
                }
            }
        }
        else
        {
            isPlayNow = false;
        }
    }

    /// <summary>
    /// Play-now press: the lobby is closed and its member limit shrunk to the current count, so the
    /// lobby now counts as full. If everyone is ready the handshake starts at once; otherwise the
    /// PlayNow lobby data is set and the kick timer gives the others time before they are forced
    /// ready.
    /// </summary>
    public void OnPlayNow()
    {
        lobbyManager.CloseLobby();
        SetLobbyMemberLimit(steamNetwork.GetNumLobbyMembers(), false);
        GameEngine.Instance.DisableInput();
        bool allPlayersReady = true;
        foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
        {
            if (!member.ready)
            {
                allPlayersReady = false;
                break;
            }
        }
        if (allPlayersReady)
        {
            OnNewGameConnecting();
        }
        else
        {
            isPlayNow = true;
            lobbyManager.SetLobbyData(LobbyDataKey.PlayNow, true.ToString());
            StartTimer(LobbyTimerType.KickTimer);
        }
    }

    public void OnNewGameConnecting()
    {
        if (imLobbyOwner)
        {
            lobbyManager.CloseLobby();
            SetLobbyMemberLimit(steamNetwork.GetNumLobbyMembers(), false);
            GameEngine.Instance.DisableInput();
            ConnectPlayers();
        }
    }

    /// <summary>
    /// OnConnecting moves to Connecting (20 second watchdog, timers stopped); the owner then resets
    /// match data and broadcasts Connect, which clients answer after loading.
    /// </summary>
    private void ConnectPlayers()
    {
        OnConnecting();
        if (imLobbyOwner)
        {
            OnNewGame();
            P2PManager.SendP2PPacket(new BaseServerMessage(GameNetworkMessage.Connect));
        }
    }

    /// <summary>
    /// The same handshake for the next round, through RestartingConnection; clients that receive
    /// this Connect restart their scene instead of loading a new match.
    /// </summary>
    private void ConnectPlayersAgain()
    {
        OnRestartConnecting();
        if (imLobbyOwner)
        {
            OnNewRound();
            P2PManager.SendP2PPacket(new BaseServerMessage(GameNetworkMessage.Connect));
        }
    }

    /// <summary>
    /// Per-round reset: dead members are cleared, the owner withdraws the PlayNow lobby data,
    /// timers stop, winnerId returns to -1 and the silence clock restarts so the load is not
    /// counted as silence.
    /// </summary>
    private void OnNewRound()
    {
        if (Debugger.Multiplayer)
        {
            Debug.Log("MultiplayerManager: OnNewRound");
        }
        LobbyMembersManager.ClearDeadMembers();
        if (imLobbyOwner)
        {
            lobbyManager.SetLobbyData(LobbyDataKey.PlayNow, false.ToString());
        }
        isPlayNow = false;
        isWaitingForConnecting = false;
        StopAllTimers();
        winnerId = -1;
        lastMessageReceiveTime = Time.unscaledTime;
    }

    /// <summary>
    /// Same steps as OnNewRound, used for the first round of a match.
    /// </summary>
    private void OnNewGame()
    {
        if (Debugger.Multiplayer)
        {
            Debug.Log("MultiplayerManager: OnNewGame");
        }
        LobbyMembersManager.ClearDeadMembers();
        if (imLobbyOwner)
        {
            lobbyManager.SetLobbyData(LobbyDataKey.PlayNow, false.ToString());
        }
        isPlayNow = false;
        isWaitingForConnecting = false;
        StopAllTimers();
        winnerId = -1;
        lastMessageReceiveTime = Time.unscaledTime;
    }

    /// <summary>
    /// Owner side of the handshake: each Connect adds its sender, and once LobbyMembersManager
    /// reports everyone connected the match loads or the scene restarts, depending on which
    /// handshake is running.
    /// </summary>
    private void OnNewGamePlayerConnected(ulong steamId)
    {
        LobbyMembersManager.AddConnectedMember(steamId);
        if (ClientState == ClientState.Connecting)
        {
            CheckStartGame();
        }
        else if (ClientState == ClientState.RestartingConnection)
        {
            CheckRestartGame();
        }
    }

    /// <summary>
    /// The member list is cleared and rebuilt from the lobby before the state moves to Connected
    /// and the environment loads.
    /// </summary>
    private void CheckStartGame()
    {
        if (LobbyMembersManager.CheckStartGame())
        {
            LobbyMembersManager.ClearLobbyMembers();
            LobbyMembersManager.RefreshLobbyMembers();
            ClientState = ClientState.Connected;
            LoadEnvironment();
        }
    }

    private void CheckRestartGame()
    {
        if (LobbyMembersManager.CheckStartGame())
        {
            LobbyMembersManager.ClearLobbyMembers();
            LobbyMembersManager.RefreshLobbyMembers();
            ClientState = ClientState.RestartingScene;
            RestartEnvironment();
        }
    }

    /// <summary>
    /// Common entry to the warm-up for owner and clients; timers are stopped first so no kick or
    /// search timer runs into the warm-up.
    /// </summary>
    private void PrepareNewGame()
    {
        StopAllTimers();
        ClientState = ClientState.WarmupLevel;
        GameEngine.Instance.PlayNextOnlineRound();
    }

    /// <summary>
    /// Entered when the round begins. Members that left during loading are handled as dead at once
    /// without a per-member game over check, then one check runs if LobbyMembersManager already
    /// sees the game as over. The private flag is cleared here.
    /// </summary>
    public void StartGame()
    {
        ClientState = ClientState.Playing;
        nextPingTime = Time.unscaledTime + 1.0f;
        roundStartTime = Time.unscaledTime;
        isPrivateLobby = false;
        GameEngine.Instance.EnableInput();
        GameEngine.Instance.OnOnlineGameStarted();
        // Check out already left members
        if (LobbyMembersManager.LeftMembers.Count > 0)
        {
            foreach (var left in LobbyMembersManager.LeftMembers.Values)
            {
                OnPlayerDied(left.playerId, left.steamID.m_SteamID, 0.0f, false, false);
            }
        }
        // Should game over be checked at first?
        if (LobbyMembersManager.IsGameOver())
            CheckGameOver();
    }

    /// <summary>
    /// Publishes the chosen character and ready flag, stops the search timer, shows the owner the
    /// play-now button outside the end states, then tries to start the kick timer and the
    /// handshake.
    /// </summary>
    public void OnLocalPlayerReady()
    {
        UpdateLobbyMemberOnReadyData();
        LobbyMembersManager.RefreshLobbyMembers();
        StopTimer(LobbyTimerType.SearchGame);
        if (ClientState != ClientState.RoundFinished && ClientState != ClientState.GameFinished)
        {
            if (ClientState == ClientState.WaitingForOpponent)
                UpdateStatusMessage("WAITING", true, 0.0f);
            if (imLobbyOwner)
            {
                OnlineSelectScreen.Instance.SetPlayNowState(true);
            }
        }
        CheckReadyState();
    }

    /// <summary>
    /// Reacts to a remote ready flag: in a full lobby the kick timer is started if not yet running.
    /// After a finished match this applies only with play now pending or all 4 slots filled.
    /// </summary>
    public void LobbyMemberIsReady(int playerId)
    {
        // Player ready state is updated
        ChangePlayerReadyState(playerId, true);
        if (ClientState == ClientState.WaitingForReady || ClientState == ClientState.RoundFinished
            || (ClientState == ClientState.GameFinished && (isPlayNow || GetNumLobbyMembers() == 4)))
        {
            if (steamNetwork.IsLobbyFull())
            {
                if (!lobbyTimers[LobbyTimerType.KickTimer].IsActive())
                {
                    CheckKickTimerStart();
                }
            }
        }
    }

    /// <summary>
    /// Changes the ready state of a player.
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="state"></param>
    public void ChangePlayerReadyState(int playerId, bool state)
    {
        // After a round or match the ready marks go to the end screen; otherwise to the select
        // screen, plus a green or red avatar border while that screen is shown.
        if (ClientState == ClientState.RoundFinished || ClientState == ClientState.GameFinished)
            OnlineEndScreen.Instance.SetPlayerReady(playerId, state);
        else
        {
            OnlineSelectScreen.Instance.SetReadyState((PlayerID)playerId, state);
            if (GUIController.Instance.getCurrentState() == ScreenType.ONLINE_SELECT)
                AvatarsManager.Instance.SetAvatarBorderColor(playerId, state ? BorderColorType.Green : BorderColorType.Red);
        }
    }

    /// <summary>
    /// Check if the game should start a game? 
    /// </summary>
    public void CheckReadyState()
    {
        // Starts the kick timer and the all-ready check when the lobby is full in WaitingForReady
        // or GameFinished, or after a round with at least one other member present.
        if (((ClientState == ClientState.WaitingForReady || ClientState == ClientState.GameFinished) && steamNetwork.IsLobbyFull()) ||	// if full lobby for wait for ready or game finished state
            (ClientState == ClientState.RoundFinished && GetNumLobbyMembers() > 1))									// or game round finished with at least two members
        {
            CheckKickTimerStart();
            CheckAllPlayersReady();
        }
    }

    public void CheckAllPlayersReady()
    {
        // Starts the handshake once every member is ready: in a full waiting lobby, or with play
        // now set (OnPlayNow has shrunk the limit, so the lobby is full), or after a round with
        // another member present. The owner closes the lobby and sends Connect; a non-owner only
        // switches to Connecting or RestartingConnection and waits for the owner's Connect.
        // Example: 3 of 3 ready in WaitingForReady makes the owner call ConnectPlayers.
        if (((ClientState == ClientState.WaitingForReady) && steamNetwork.IsLobbyFull()) ||
            ((ClientState == ClientState.WaitingForOpponent && isPlayNow) && steamNetwork.IsLobbyFull()) ||
            (ClientState == ClientState.RoundFinished && GetNumLobbyMembers() > 1))
        {
            bool startGame = true;
            foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
            {
                if (!member.ready)
                {
                    startGame = false;
                }
            }

            if (startGame)
            {
                GameEngine.Instance.DisableInput();
                if (imLobbyOwner)
                {
                    lobbyManager.CloseLobby();
                    if (ClientState == ClientState.WaitingForReady || (ClientState == ClientState.WaitingForOpponent && isPlayNow))
                    {
                        ConnectPlayers();
                    }
                    else if (ClientState == ClientState.RoundFinished)
                    {
                        ConnectPlayersAgain();
                    }
                }
                else
                {
                    if (ClientState == ClientState.WaitingForReady || (ClientState == ClientState.WaitingForOpponent && isPlayNow))
                        OnConnecting();
                    else if (ClientState == ClientState.RoundFinished)
                    {
                        OnRestartConnecting();
                    }
                }
            }
        }
    }


    private void OnConnecting()
    {
        StopAllTimers();
        ClientState = ClientState.Connecting;
    }

    /// <summary>
    /// The end screen is hidden before the restart handshake begins.
    /// </summary>
    private void OnRestartConnecting()
    {
        GUIController.Instance.hideEnd();
        StopAllTimers();
        ClientState = ClientState.RestartingConnection;
    }

    /// <summary>
    /// Publishes the local profile to the lobby. resetChar true publishes character -1 and not
    /// ready, as on entering a lobby; false publishes the current character and ready.
    /// </summary>
    private void UpdateLobbyMemberData(bool resetChar)
    {
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Name, SteamFriends.GetPersonaName());
        if (resetChar)
            LobbyMembersManager.SetLobbyMemberData(MemberDataKey.CharId, (-1).ToString());
        else
            LobbyMembersManager.SetLobbyMemberData(MemberDataKey.CharId, PlayerFactory.GetCurrentPlayerID(PlayerID.One).ToString());
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Skill, SaveManager.GetIntValue(IntKeys.LastSkill, 0).ToString());
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Rank, SaveManager.GetIntValue(IntKeys.LastRank, 0).ToString());
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Level, SaveManager.GetCurrentLevel().ToString());
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Best, SaveManager.GetIntValue(IntKeys.BestScore, 0).ToString());
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Wins, SaveManager.GetULongValue(ULongKeys.TotalWins, 0).ToString());
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Ready, (!resetChar).ToString());
    }

    /// <summary>
    /// Keeps the published ready flag and the local member entry on the same value.
    /// </summary>
    private void UpdateLobbyMemberReadyData(bool state)
    {
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Ready, state.ToString());
        LobbyMember member = LobbyMembersManager.LocalMember();
        if (member != null)
            member.ready = state;
    }

    private void UpdateLobbyMemberOnReadyData()
    {
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.CharId, PlayerFactory.GetCurrentPlayerID(PlayerID.One).ToString());
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.Ready, (true).ToString());
        LobbyMember member = LobbyMembersManager.LocalMember();
        if (member != null)
        {
            member.charId = PlayerFactory.GetCurrentPlayerID(PlayerID.One);
            member.ready = true;
        }
    }

    public void UpdateCharacterID(int charId)
    {
        LobbyMembersManager.SetLobbyMemberData(MemberDataKey.CharId, charId.ToString());
        LobbyMember member = LobbyMembersManager.LocalMember();
        if (member != null)
        {
            member.charId = charId;
        }
    }

    public void ReplaceCharacter(int playerId, int charId)
    {
        OnlineSelectScreen.Instance.UpdatePlayerCharID(playerId, charId);
    }
    /// <summary>
    /// Publishes the seed, PlayNow false and the version filter value. seedValid is cleared so
    /// LateUpdate parses the published seed again.
    /// </summary>
    private void UpdateLobbyData(bool randomNewSeed)
    {
        if (randomNewSeed)
            currSeed = RandomizeNewSeed();
        seedValid = false;
        lobbyManager.SetLobbyData(LobbyDataKey.Seed, currSeed.ToString());
        lobbyManager.SetLobbyData(LobbyDataKey.PlayNow, false.ToString());
        lobbyManager.SetLobbyData(LobbyDataKey.Version, Debugger.IsDeveloper ? "DEV" : SaveManager.Version.ToString());
    }

    /// <summary>
    /// Only while in a lobby; EndOfRound calls this for the owner.
    /// </summary>
    public void SetLobbyNewSeed()
    {
        if (steamNetwork.IsLobbyValid())
        {
            currSeed = RandomizeNewSeed();
            lobbyManager.SetLobbyData(LobbyDataKey.Seed, currSeed.ToString());
        }
    }

    public int CurrentSeed
    {
        get { return currSeed; }
    }

    /**
     * Get a random new seed
     */
    public static int RandomizeNewSeed()
    {
        // Clock ticks modulo int.MaxValue give a value from 0 to int.MaxValue minus 1, so the seed
        // is never negative; two calls within the same tick give the same seed.
        return (int)(System.DateTime.Now.Ticks % int.MaxValue);
    }

    /// <summary>
    /// Unlike SetLobbyNewSeed this writes through SteamNetwork directly and has no lobby check.
    /// </summary>
    public void RandomNewSeed()
    {
        int seed = RandomizeNewSeed();
        steamNetwork.SetLobbyData(LobbyDataKey.Seed.ToString(), seed.ToString());
        currSeed = seed;
    }

    public void UpdateSeed(int seed)
    {
        currSeed = seed;
    }

    /// <summary>
    /// Sets the Steam member limit and the local player count. With checkLobby true the waiting
    /// state follows fullness: filling moves WaitingForOpponent to WaitingForReady and runs the
    /// kick timer and all-ready checks; losing fullness moves back and stops the kick timer.
    /// </summary>
    public void SetLobbyMemberLimit(int count, bool checkLobby)
    {
        steamNetwork.SetLobbyMemmberMaxCount(count);
        LobbyMembersManager.SetPlayersCount(count);
        if (!checkLobby)
            return;
        if (steamNetwork.IsLobbyFull())
        {
            if (ClientState == ClientState.WaitingForOpponent)
            {
                ClientState = ClientState.WaitingForReady;
                CheckKickTimerStart();
                CheckAllPlayersReady();
            }
        }
        else
        {
            if (ClientState == ClientState.WaitingForReady)
            {
                ClientState = ClientState.WaitingForOpponent;
                StopTimer(LobbyTimerType.KickTimer);
            }

        }

    }

    /// <summary>
    /// Called when a member entered the game
    /// </summary>
    /// <param name="steamId"></param>
    public void MemberEntered(ulong steamId)
    {
        // Any arrival stops all timers, including the search timer, and shows WAITING; only other
        // members trigger the join sound and the loading of their presentation data.
        if (steamNetwork.IsLobbyValid())
        {
            StopAllTimers();
            UpdateStatusMessage("WAITING", true, 0.0f);

            if (steamId != steamNetwork.GetSteamID())
            {
                LobbyMember member = LobbyMembersManager.GetLobbyMember(steamId);
                PlaySFX((int)PlayerID.One, 0);

                PresentationManager.Instance.WaitForOpponentData(steamId);
            }
        }
    }

    /// <summary>
    /// Called when a member left the game
    /// </summary>
    /// <param name="steamId"></param>
    public void MemberLeft(ulong steamId)
    {
        // Ownership is re-read because the lobby owner can change when a member leaves;
        // oldLobbyOwner lets the branches below detect that this client has just become owner.
        // Handling splits on whether the select screen is showing.
        if (steamNetwork.IsLobbyValid())
        {
            bool oldLobbyOwner = imLobbyOwner;
            imLobbyOwner = steamNetwork.IamLobbyOwner;

            isWaitingForConnecting = false;
            LobbyMember member = LobbyMembersManager.GetLobbyMember(steamId);
            if (member != null)
            {
                PlaySFX((int)PlayerID.One, 1);
            }

            if (GUIController.Instance.getCurrentState() == ScreenType.ONLINE_SELECT)
            {
                switch (ClientState)
                {
                    case ClientState.Connected:
                        OnMemberLeftInGame(member, steamId);
                        break;

                    // member is null when it left before being registered; it has no avatar then.
                    default:
                        // On the lobby screen a leaver is removed from the view, all coroutines
                        // and timers are stopped through OnMemberLeft, and the lobby returns to
                        // waiting if others remain.
                        gameInProgess = false;
                        if (member != null)
                        {
                            AvatarsManager.Instance.HideAvatar(member.playerId);
                            OnlineSelectScreen.Instance.OnMemberLeft(member.playerId);
                        }
                        if (ClientState == ClientState.Presentation)
                            seedValid = false;
                        if (member != null)
                            AvatarsManager.Instance.HideAvatar(member.playerId);
                        OnMemberLeft(member, steamId);
                        StopTimer(LobbyTimerType.KickTimer);
                        if (GetNumLobbyMembers() > 1)
                        {
                            UpdateStatusMessage("WAITING", true, 0.0f);
                            ClientState = ClientState.WaitingForOpponent;
                        }
                        // An owner left alone and not ready resumes searching. A pending play now
                        // is cancelled: the limit goes back to 4, the lobby reopens and PlayNow is
                        // withdrawn.
                        if (imLobbyOwner)
                        {
                            if (GetNumLobbyMembers() == 1 && !LobbyMembersManager.LocalMember().ready)
                            {
                                StartTimer(LobbyTimerType.SearchGame);
                                UpdateStatusMessage("SEARCHING", true, 0.0f);
                            }

                            if (isPlayNow)
                            {
                                isPlayNow = false;
                                steamNetwork.SetLobbyMemmberMaxCount(4);
                                lobbyManager.OpenLobby(isPrivateLobby);
                                lobbyManager.SetLobbyData(LobbyDataKey.PlayNow, false.ToString());
                            }
                            CheckPlayNow();

                        }
                        else
                            isPlayNow = false;

                        if (imLobbyOwner)
                        {
                            lobbyManager.OpenLobby(isPrivateLobby);
                        }
                        statusBarPanel.Hide();
                        GameEngine.Instance.EnableInput();
                        break;
                }
            }
            else
            {
                // During play the leaver is treated as dead with speed 1.0, which also runs the
                // game over check.
                switch (ClientState)
                {
                    case ClientState.Playing:
                        OnMemberLeftInGame(member, steamId);
                        OnPlayerDied(member.playerId, member.steamID.m_SteamID, 1.0f, true, false);
                        break;

                    case ClientState.WarmupLevel:
                        OnMemberLeftInGame(member, steamId);
                        break;

                    // A member leaving the round results: if only this client remains, it wins the
                    // match outright with 3 wins and a rating gain.
                    case ClientState.RoundFinished:
                        StopTimer(LobbyTimerType.KickTimer);
                        OnMemberLeftInGame(member, steamId);

                        // If I'm alone in lobby, not search for another game
                        if (GetNumLobbyMembers() == 1)
                        {
                            // Make me as winner!
                            StopAllTimers();
                            ClientState = ClientState.GameFinished;
                            gameInProgess = false;
                            CalculateEloChange(true);
                            GameFactory.Instance.SetPlayerWins(PlayerID.One, 3);
                            OnlineEndScreen.Instance.OnForceWin();
                        }
                        break;

                    case ClientState.GameFinished:
                        break;


                    // If this client has just inherited ownership during the restart handshake, it
                    // sends Connect again so the remaining clients restart.
                    case ClientState.RestartingConnection:
                        OnMemberLeftInGame(member, steamId);
                        OnPlayerDied(member.playerId, member.steamID.m_SteamID, 1.0f, true, false);
                        if (!oldLobbyOwner && imLobbyOwner)
                            P2PManager.SendP2PPacket(new BaseServerMessage(GameNetworkMessage.Connect));
                        break;

                    // Left alone, the warm-up starts directly; a new owner re-broadcasts StartGame
                    // instead.
                    case ClientState.RestartingScene:
                        OnMemberLeftInGame(member, steamId);
                        OnPlayerDied(member.playerId, member.steamID.m_SteamID, 1.0f, true, false);
                        if (GetNumLobbyMembers() == 1)
                        {
                            PrepareNewGame();
                        }
                        else if (!oldLobbyOwner && imLobbyOwner)
                            SendStartGame();
                        break;

                    case ClientState.Connected:
                        OnMemberLeftInGame(member, steamId);
                        OnPlayerDied(member.playerId, member.steamID.m_SteamID, 1.0f, true, false);
                        if (GetNumLobbyMembers() == 1)
                        {
                            PrepareNewGame();
                        }
                        else if (!oldLobbyOwner && imLobbyOwner)
                            SendStartGame();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// stopTimers defaults to true, which also stops every coroutine of this object, including
    /// WaitForGameEnd and ReloadOnlineSelectScreen.
    /// </summary>
    private void OnMemberLeft(LobbyMember member, ulong steamId, bool stopTimers = true)
    {
        if (stopTimers)
        {
            StopAllCoroutines();
            StopAllTimers();
        }
        LobbyMembersManager.OnMemberLeft(member, steamId);
    }

    private void OnMemberLeftInGame(LobbyMember member, ulong steamId)
    {
        LobbyMembersManager.OnMemberLeftInGame(member, steamId);
    }

    /// <summary>
    /// Starts the kick countdown once any member still present is ready; entries in LeftMembers are
    /// skipped, and nothing starts while a forced connect is pending.
    /// </summary>
    public void CheckKickTimerStart()
    {
        if (isWaitingForConnecting)
            return;

        // If only one member is ready and the other not, start the kick timer
        foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
        {
            if (LobbyMembersManager.LeftMembers.ContainsKey(member.steamID.m_SteamID))
            {
                continue;
            }
            if (member.ready)
            {
                StartTimer(LobbyTimerType.KickTimer);
                break;
            }
        }
    }

    public void StopAllTimers()
    {
        StopTextTimers();
        foreach (var timer in lobbyTimers.Values)
        {
            timer.Stop();
        }
    }

    /// <summary>
    /// No-op while a forced connect is pending or when the timer is already running, so a running
    /// countdown is never restarted. A positive timeOut replaces the timer's configured value
    /// before start; the kick timer also starts the countdown texts from its timeOut and shows
    /// STARTING.
    /// </summary>
    public void StartTimer(LobbyTimerType timerType, int timeOut = -1)
    {
        if (isWaitingForConnecting)
            return;

        if (!lobbyTimers[timerType].IsActive())
        {
            if (timeOut > 0)
                lobbyTimers[timerType].SetTimeOut(timeOut);
            lobbyTimers[timerType].Start();
            if (timerType == LobbyTimerType.KickTimer)
            {
                StartTextTimers(lobbyTimers[timerType].timeOut);
                UpdateStatusMessage("STARTING", true, 0.0f);
            }
        }
    }

    public void StopTimer(LobbyTimerType timerType)
    {
        lobbyTimers[timerType].Stop();
        if (timerType == LobbyTimerType.KickTimer)
        {
            StopTextTimers();
        }
    }

    public void OnLobbyTimer(LobbyTimerType timerType)
    {
        if (Debugger.MultiplayerTimers)
        {
            Debug.Log("OnTimer: " + timerType);
        }
        switch (timerType)
        {
            case LobbyTimerType.SearchGame:
                OnSearchGameTimer();
                break;
            case LobbyTimerType.KickTimer:
                OnKickTimer();
                break;
        }
    }

    /// <summary>
    /// Search timer expiry re-runs the lobby search while searching or waiting for an opponent; in
    /// other states it does nothing.
    /// </summary>
    private void OnSearchGameTimer()
    {
        if (ClientState == ClientState.SearchingLobby || ClientState == ClientState.WaitingForOpponent)
        {
            UpdateProgressValue(1.0f);
            StopTimer(LobbyTimerType.SearchGame);
            SearchGames();
        }
    }

    /// <summary>
    /// Marks the seed valid once the lobby's Seed data parses as an int; on failure a fresh seed is
    /// published and seedValid stays false, so the next frame parses again. Only the flag is set
    /// here; currSeed is set through UpdateSeed, OnLobbyEnter and the seed setters.
    /// </summary>
    private void CheckCurrentSeed()
    {
        // Check Lobby seed
        int outValue = 0;
        if (!int.TryParse(steamNetwork.GetLobbyData(LobbyDataKey.Seed.ToString()), out outValue))
        {
            if (Debugger.Multiplayer)
            {
                Debug.Log("LobbyManager: Failed on parse Lobby Seed!");
            }
            UpdateLobbyData(true);
        }
        else
        {
            seedValid = true;
        }
    }

    // Either member is ready or not, rare race condition
    private void OnKickTimer()
    {
        // Kick timer expiry. A local player still not ready on the end screen after the match is
        // taken out of the lobby. In the lobby states, with play now or 4 members, they are forced
        // ready and isWaitingForConnecting blocks further timer starts until a new round, a reset
        // or a member leaving clears it; after a round the end screen's play action is triggered.
        StopTextTimers();
        if (steamNetwork.IsLobbyValid())
        {
            LobbyMember member = LobbyMembersManager.LocalMember();
            if (member != null)
            {
                if (!member.ready)
                {
                    if (GameFactory.Instance.IsMatchOver() && GUIController.Instance.onlineEndScreen.isVisible())
                    {
                        LeaveLobby(false); // Take him back to main menu
                        return;
                    }
                    switch (ClientState)
                    {
                        case ClientState.Presentation:
                        case ClientState.WaitingForOpponent:
                        case ClientState.WaitingForReady:
                            if (isPlayNow || GetNumLobbyMembers() == 4)
                            {
                                OnlineSelectScreen.Instance.playerPanel[(int)PlayerID.One].OnReady();
                                statusBarPanel.Show("CONNECTING", true, false);
                                UpdateStatusMessage("CONNECTING", true, 0.0f);
                                isWaitingForConnecting = true;
                            }
                            break;
                        case ClientState.RoundFinished: // Online endscreen			
                            OnlineEndScreen.Instance.OnPlay();
                            break;
                    }
                }
                else
                {
                    // A player who is already ready just shows STARTING at full progress and waits
                    // for the others.
                    if (isPlayNow || GetNumLobbyMembers() == 4)
                    {
                        UpdateStatusMessage("STARTING", true, 1.0f);
                        isWaitingForConnecting = true;
                    }
                }
            }
            else
            {
                // Without a local member entry the lobby is left.
                LeaveLobby(true);
            }
        }
    }

    /// <summary>
    /// The jump is sent before the local call; OnPlayerJump ignores slot 0, so its null message is
    /// never read.
    /// </summary>
    public void PlayerJump()
    {
        SendJumpMessage();
        OnPlayerJump((int)PlayerID.One, null);
    }

    private void OnPlayerJump(int playerId, PlayerJumpMessage msg)
    {
        // Local player initiate his jump itself
        if (playerId > 0)
        {
            GameEngine.Instance.FakePlayerJump((PlayerID)playerId, msg.position, msg.points);
        }
    }

    /// <summary>
    /// Local death: peers are told, the state becomes Died, and the death is recorded with a game
    /// over check, which only the owner acts on.
    /// </summary>
    public void PlayerDied(float speed)
    {
        SendDeathMessage(speed);
        ClientState = ClientState.Died;
        OnPlayerDied((int)PlayerID.One, steamNetwork.GetSteamID(), speed, true, false);
    }

    /// <summary>
    /// Owner-ordered death. If it names this client, the state becomes Died and the death statistic
    /// is counted; either way the member is recorded dead locally and their win progress zeroed.
    /// </summary>
    private void ForcePlayerDied(ulong steamId)
    {
        LobbyMember member = LobbyMembersManager.GetLobbyMember(steamId);
        if (member != null)
        {
            if (member.playerId == (int)PlayerID.One)
            {
                ClientState = ClientState.Died;
                SaveManager.UpdateStat(StatisticID.TotalDeaths, 1);
            }
            OnPlayerDied(member.playerId, steamId, 0.0f, true, true);
            GUIController.Instance.inGameScreen.UpdatePlayerWinProgress(member.playerId, 0f);
        }
    }

    private void OnPlayerDied(int playerId, ulong steamId, float speed, bool checkGameOver, bool isProgressDead)
    {
        // playerId>0 is for the remote player
        // isProgressDead is for server, if every other player died
        if (playerId > 0 || isProgressDead)
        {
            // Shared death bookkeeping. Remote slots, or any slot when isProgressDead, also get
            // the visual death unless a restart or warm-up is running. A steamId of 0 is resolved
            // from the slot; the member is then recorded dead, optionally followed by the game
            // over check, and the score bars refresh.
            if (ClientState != ClientState.RestartingConnection &&
                ClientState != ClientState.RestartingScene &&
                ClientState != ClientState.WarmupLevel)
            {
                if (playerId == (int)PlayerID.One)
                    GameEngine.Instance.OnOnlineFakePlayerDied(false);
                else
                    GameEngine.Instance.FakePlayerDied((PlayerID)playerId, speed);
            }
        }

        if (steamId == 0)
        {
            LobbyMember member = LobbyMembersManager.GetLobbyMemberById(playerId);
            if (member != null)
                steamId = member.steamID.m_SteamID;
        }

        LobbyMembersManager.LobbyMemberDied(steamId);

        if (checkGameOver)
            CheckGameOver();

        GameEngine.Instance.UpdatePlayerScoreProgressBars(false);
    }

    private void CheckGameOver()
    {
        // Owner-only and only while playing. When LobbyMembersManager reports the game over, the
        // first member not in DeadMembers becomes the winner and is announced with their points;
        // if winnerId stays negative no message is sent. The owner then ends the round locally and
        // runs WaitForGameEnd.
        if (imLobbyOwner)
        {
            if (MultiplayerClientState.IsPlaying)
            {
                // I'll check for my IsPlaying state
                if (LobbyMembersManager.IsGameOver())
                {
                    foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
                    {
                        if (!LobbyMembersManager.DeadMembers.Contains(member.steamID.m_SteamID))
                        {
                            winnerId = member.playerId;
                            break;
                        }
                    }
                    if (winnerId >= 0)
                    {
                        LobbyMember winnerMember = LobbyMembersManager.GetLobbyMemberById(winnerId);
                        if (winnerMember != null)
                        {
                            // Send a game end to the remote player
                            SendRoundEndMessage(winnerMember.steamID.m_SteamID, winnerMember.playerId);
                        }
                        else
                        {
                            // A winner slot without a member sends Steam id 0 and no points.
                            SendRoundEndMessage(0, -1);
                        }
                    }

                    GameEngine.Instance.OnOnlineEnd(); // Get the game ready for the next round
                    ClientState = ClientState.RoundFinished;
                    // Wait for Game Ended...
                    StartCoroutine(WaitForGameEnd());
                }
            }
        }
    }

    public int GetWinnerID
    {
        get { return winnerId; }
    }

    /// <summary>
    /// Message delegate which is called when a player has won a round
    /// </summary>
    /// <param name="playerId"></param>
    public void OnGameEnd(ulong winnerSteamId, short points)
    {
        // Client side of a round end. An unknown Steam id defaults the winner to the local slot.
        // The announced points are applied, every other living member is killed without further
        // game over checks, and the winner's death mark is cleared before WaitForGameEnd.
        winnerId = (int)PlayerID.One;
        if (LobbyMembersManager.LobbyMembers.ContainsKey(winnerSteamId))
        {
            winnerId = LobbyMembersManager.LobbyMembers[winnerSteamId].playerId;
        }
        GameFactory.Instance.SetPlayerPoints((PlayerID)winnerId, points);
        GUIController.Instance.updateScore((PlayerID)winnerId, points);
        // Update win data
        foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
        {
            if (member.playerId != winnerId)
            {
                if (!GameFactory.Instance.IsPlayerDead((PlayerID)member.playerId))
                {
                    // Force Death of other Remote members
                    OnPlayerDied(member.playerId, member.steamID.m_SteamID, 0.0f, false, true);
                }
                GUIController.Instance.inGameScreen.UpdatePlayerWinProgress(member.playerId, 0f);
            }
        }
        LobbyMembersManager.ClearDeadMember(winnerSteamId);
        GameFactory.Instance.ClearDeadPlayer(winnerId);
        GameEngine.Instance.OnOnlineEnd();
        StartCoroutine(WaitForGameEnd());
    }

    /// <summary>
    /// Settles a finished round on owner and clients alike. A lone member gets 3 wins, otherwise
    /// the winner's count rises; a finished match goes to EndOfMatch, which rates the local player,
    /// else EndOfRound, and the owner publishes a new seed. After 1 second each environment shows
    /// its place, then after 2 more the end screen appears. A lone player leaves the lobby without
    /// stopping this coroutine, then ready marks are restored and the ready check may start the
    /// next cycle.
    /// </summary>
    IEnumerator WaitForGameEnd()
    {

        if (GetNumLobbyMembers() == 1)
        {
            GameFactory.Instance.SetPlayerWins(PlayerID.One, 3);
        }
        else
        {
            GameFactory.Instance.IncreasePlayerWins((PlayerID)GetWinnerID);
        }
        LobbyMembersManager.RefreshLobbyMembers();
        if (GameFactory.Instance.IsMatchOver())
        {
            EndOfMatch(GetWinnerID == (int)PlayerID.One);
        }
        else
        {
            EndOfRound();
        }
        GameEngine.Instance.OnOnlineRoundEnd();
        if (steamNetwork.IsLobbyValid() && imLobbyOwner)
        {
            RandomNewSeed();
        }
        yield return new WaitForSeconds(1f);
        statusBarPanel.Hide();

        // Make successive player place animation
        List<int> placeList = GameFactory.Instance.GetPlayerPlaceList();

        for (int iCount = 0; iCount < GameFactory.Instance.PlayersCount; iCount++)
        {
            var env = EnvironmentFactory.GetEnvironment((PlayerID)iCount);
            // The place is the slot's index in the place list; IndexOf gives -1 for a slot missing
            // from it.
            env.ShowPlace(placeList.IndexOf(iCount));
        }

        GUIController.Instance.menuAvatar.DownloadLeaderboards();
        yield return new WaitForSeconds(2f);
        GameEngine.Instance.ShowOnlinePlayerEnd(GetWinnerID);

        if (GetNumLobbyMembers() == 1)
        {
            LeaveLobby(false);
        }
        SaveManager.Save();
        LobbyMembersManager.RefreshLobbyMembers();
        for (int iCount = 0; iCount < GameFactory.Instance.PlayersCount; iCount++)
        {
            LobbyMember member = LobbyMembersManager.GetLobbyMemberById(iCount);
            if (member != null && member.ready)
            {
                OnlineEndScreen.Instance.SetPlayerReady(iCount, true);
            }
        }
        CheckReadyState();
    }


    /// <summary>
    /// The owner publishes a new seed for the next round before the state moves to RoundFinished.
    /// </summary>
    public void EndOfRound()
    {
        if (imLobbyOwner)
        {
            SetLobbyNewSeed();
        }
        StopAllTimers();
        ClientState = ClientState.RoundFinished;
        gameInProgess = false;
    }

    /// <summary>
    /// The rating change is applied only when the whole match is over.
    /// </summary>
    public void EndOfMatch(bool iWin)
    {
        StopAllTimers();
        ClientState = ClientState.GameFinished;
        gameInProgess = false;
        CalculateEloChange(iWin);
    }

    public void ExitFromGame()
    {
        if (gameInProgess)
        {
            // As on quitting, Player Two is set as winner so the loss branch can look up a skill.
            winnerId = (int)PlayerID.Two;
            CalculateEloChange(false, 2); // Elo is decreased twice as much
        }
    }

    /// <summary>
    /// Rates one result with an expected score of 1 / (1 + 10^((remote - local) / 6000)) and a
    /// factor of 100. Each call adds one to the multiplayer games counter. Members are collected by
    /// slot; with fewer than two found, slots One and Two both get the local skill so the lookups
    /// below find a key.
    /// </summary>
    public void CalculateEloChange(bool win, int mult = 1)
    {
        int averageLocalSkill = SaveManager.GetIntValue(IntKeys.LastSkill, 0);
        int averageRemoteSkill = averageLocalSkill;
        ulong multiplayerGames = SaveManager.GetULongValue(ULongKeys.TotalMultiPlays, 0) + 1;
        SaveManager.SetULongValue(ULongKeys.TotalMultiPlays, multiplayerGames);
        if (win)
            SaveManager.UpdateStat(StatisticID.TotalWins, 1);

        int skillChange = 0;
        float mod = 1.0f;

        Dictionary<int, int> skillDictionary = new Dictionary<int, int>();

        for (int iCount = 0; iCount < GameFactory.Instance.PlayersCount; iCount++)
        {
            LobbyMember member = LobbyMembersManager.GetLobbyMemberById(iCount);
            if (member != null)
            {
                skillDictionary.Add(iCount, member.skill);
            }
        }
        if (skillDictionary.Count > 1)
        {
            // A win is split across the beaten opponents. Example: 3 members give mod 0.5.
            mod = 1.0f / (skillDictionary.Count - 1);
        }
        else
        {
            skillDictionary.Clear();
            skillDictionary.Add((int)PlayerID.One, averageLocalSkill);
            skillDictionary.Add((int)PlayerID.Two, averageLocalSkill);
        }

        // Calculate only for the winner player...
        if (!win)
        {
            // A loss compares only with the winner's skill. Example: equal skills give chance 0.5
            // and a change of -50; a winner 6000 points higher gives chance about 0.091 and -9;
            // mult 2 then doubles it to -18.
            averageRemoteSkill = skillDictionary[winnerId];
            float chance = 0.5f;
            chance = 1.0f / (1.0f + Mathf.Pow(10, (averageRemoteSkill - averageLocalSkill) / 6000.0f));
            int result = win ? 1 : 0;
            skillChange += Mathf.RoundToInt(100 * (result - chance));
        }
        else // Calculate for the other looser players
        {
            // Win branch, per opponent: equal skills with mod 0.5 give 25 each, 50 for two
            // opponents.
            foreach (KeyValuePair<int, int> pair in skillDictionary)
            {
                if (pair.Key == (int)PlayerID.One)
                    continue; // Skip Me		

                averageRemoteSkill = pair.Value;
                float chance = 0.5f;
                chance = 1.0f / (1.0f + Mathf.Pow(10, (averageRemoteSkill - averageLocalSkill) / 6000.0f));
                int result = win ? 1 : 0;
                skillChange += Mathf.RoundToInt(100 * mod * (result - chance));
            }
        }
        // Gains are clamped to 1..100 so a win gains at least 1; losses are not clamped. mult is
        // applied after the clamp.
        if (skillChange > 0)
        {
            skillChange = Mathf.Clamp(skillChange, 1, 100);
        }
        // The end screen gets the old rank before the save updates the skill; then the local
        // member's skill and wins are refreshed and republished with the character reset and not
        // ready.
        OnlineEndScreen.Instance.SetPreviousRankValue(SaveManager.GetIntValue(IntKeys.LastRank, 0));
        OnlineEndScreen.Instance.OnSkillChange(skillChange * mult);
        SaveManager.UpdatePlayerSkill(skillChange * mult, true);

        LobbyMember localMember = LobbyMembersManager.LocalMember();
        if (localMember != null)
        {
            localMember.skill = SaveManager.GetIntValue(IntKeys.LastSkill, 0);
            localMember.wins = (int)SaveManager.GetULongValue(ULongKeys.TotalWins, 0);
            UpdateLobbyMemberData(true);
        }

    }

    /// <summary>
    /// Rebuilds the member list for the end screen and stops the kick countdown if nobody is ready.
    /// </summary>
    public void OnMultiplayerEndScreenShow()
    {
        LobbyMembersManager.ClearLobbyMembers();
        LobbyMembersManager.RefreshLobbyMembers();
        bool readyContained = false;
        foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
        {
            if (member.ready)
            {
                readyContained = true;
                break;
            }
        }
        if (!readyContained)
        {
            // It's not my end
            StopTimer(LobbyTimerType.KickTimer);
        }
        if (lobbyTimers[LobbyTimerType.KickTimer].IsActive())
        {
            float value = lobbyTimers[LobbyTimerType.KickTimer].timeOut - lobbyTimers[LobbyTimerType.KickTimer].CurrentTime();
            value = Mathf.InverseLerp(0, lobbyTimers[LobbyTimerType.KickTimer].timeOut, value);
        }
    }

    /// <summary>
    /// If the game ended here
    /// </summary>
    public void GameEnded()
    {
        foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
        {
            if (member.isValid)
            {
            }
        }
    }

    /// <summary>
    /// Rematch: a live lobby hands the return to GameEngine unless an error is showing; without a
    /// lobby a new public lobby is created.
    /// </summary>
    public void OnRematch()
    {
        if (steamNetwork.IsLobbyValid())
        {
            if (!isErrorVisible)
                GameEngine.Instance.OnOnlineRematchReturnToLobby();
        }
        else // Lucky... 
        {
            CreateLobby();
        }
    }

    /// <summary>
    /// Same as OnRematch, but the select screen is reloaded at once through
    /// ReloadOnlineSelectScreenNow.
    /// </summary>
    public void OnRematchBlackOut()
    {
        if (steamNetwork.IsLobbyValid())
        {
            if (!isErrorVisible)
                ReloadOnlineSelectScreenNow();
        }
        else // Lucky... 
        {
            CreateLobby();
        }
    }



    /// <summary>
    /// When you enter to a lobby
    /// </summary>
    public void OnLobbyEnter(int seed, bool reloadScene = true)
    {
        // Entry into a lobby, own or joined: timers, members and P2P sessions are cleared and the
        // local profile is published as not ready with no character.
        StopAllTimers();
        LobbyMembersManager.ClearAll();
        P2PManager.CloseP2PSessionWithAllUsers();
        statusBarPanel.Hide();
        Reset();
        GameEngine.Instance.EnableInput();
        UpdateLobbyMemberData(true);
        LobbyMembersManager.RefreshLobbyMembers();
        if (steamNetwork.IamLobbyOwner)
        {
            imLobbyOwner = true;
            // isPrivateLobby is read from the creating state, so it has to be decided before
            // ClientState changes below.
            if (ClientState == ClientState.CreatingPrivateLobby)
            {
                isPrivateLobby = true;
            }
            else
            {
                isPrivateLobby = false;
            }
            // An owner alone waits and shows SEARCHING; with others already present it waits for
            // ready and loads their presentation data.
            if (steamNetwork.GetNumLobbyMembers() == 1)
            {
                ClientState = ClientState.WaitingForOpponent;
                UpdateStatusMessage("SEARCHING", true, 0.0f);
            }
            else
            {
                ClientState = ClientState.WaitingForReady;
                UpdateStatusMessage("WAITING", true, 0.0f);
                foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
                {
                    if (member.steamID.m_SteamID != steamNetwork.GetSteamID())
                    {
                        PresentationManager.Instance.WaitForOpponentData(member.steamID.m_SteamID);
                    }
                }
            }
        }
        else
        {
            // A joining member takes the lobby's seed and keeps its current ClientState;
            // OnOnlineSelectScreenShow later sets the waiting state.
            imLobbyOwner = false;
            currSeed = seed;
            PlaySFX((int)PlayerID.One, 0);
            UpdateSeed(currSeed);
            UpdateStatusMessage("WAITING", true, 0.0f);
            foreach (LobbyMember member in LobbyMembersManager.LobbyMembers.Values)
            {
                if (member.steamID.m_SteamID != steamNetwork.GetSteamID())
                {
                    PresentationManager.Instance.WaitForOpponentData(member.steamID.m_SteamID);
                }
            }
        }

        // Only this coroutine path fades; ReloadOnlineSelectScreenNow passes false and shows the
        // screen itself.
        if (reloadScene)
        {
            StartCoroutine(ReloadOnlineSelectScreen());
        }
    }

    public void ReloadOnlineSelectScreenNow()
    {
        OnLobbyEnter(currSeed, false);
        statusBarPanel.Hide();
        GUIController.Instance.HideBlack();
        GUIController.Instance.showState(ScreenType.ONLINE_SELECT, true);
    }

    /// <summary>
    /// Shows JOINING GAME and fades to black over 0.3 seconds, then opens the select screen if the
    /// lobby still exists; an owner also publishes fresh lobby data and starts the search timer.
    /// </summary>
    private IEnumerator ReloadOnlineSelectScreen()
    {
        statusBarPanel.Show("JOINING GAME", true, false);
        UpdateProgressValue(1.0f);
        GUIController.Instance.showBlack(0f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        if (steamNetwork.IsLobbyValid())
        {
            GameEngine.Instance.OnOnlineRematchCreateLobby();
            statusBarPanel.Hide();
            GUIController.Instance.logoPanel.DismissBack();
            GUIController.Instance.statsButtonsPanel.DismissBack();
            GUIController.Instance.showState(ScreenType.ONLINE_SELECT, true);
            if (imLobbyOwner)
            {
                UpdateLobbyData(true);
                StartTimer(LobbyTimerType.SearchGame);
                UpdateStatusMessage("SEARCHING", true, 0.0f);
            }
        }
    }

    /// <summary>
    /// No lobby found: an owner alone keeps waiting and retries on the search timer; outside a
    /// lobby the shared state is set directly, skipping the setter's side effects, and the timer
    /// retries the search.
    /// </summary>
    public void OnGameNotFound()
    {
        if (Debugger.MultiplayerLobby)
        {
            Debug.Log("MultiplayerManager: Lobby not found!");
        }
        if (steamNetwork.IsLobbyValid())
        {
            if (steamNetwork.GetNumLobbyMembers() == 1)
            {
                ClientState = ClientState.WaitingForOpponent;
                StartTimer(LobbyTimerType.SearchGame);
            }
        }
        else
        {
            MultiplayerClientState.ClientState = ClientState.SearchingLobby;
            StartTimer(LobbyTimerType.SearchGame);
        }
    }

    /// <summary>
    /// If lobby is full then we are waiting for ready state
    /// </summary>
    public void OnLobbyFull()
    {
        // A full lobby waits for ready, then both the connect count check and the all-ready check
        // run.
        ClientState = ClientState.WaitingForReady;
        CheckStartGame();
        CheckAllPlayersReady();
    }

    /// <summary>
    /// If lobby is not longer full try to join a game...
    /// </summary>
    public void OnLobbyNotLongerFull()
    {
        // Losing fullness cancels the kick countdown in the waiting and end states.
        if (ClientState == ClientState.WaitingForReady)
        {
            ClientState = ClientState.WaitingForOpponent;
            StopTimer(LobbyTimerType.KickTimer);
        }
        else if (ClientState == ClientState.GameFinished || ClientState == ClientState.RoundFinished)
        {
            StopTimer(LobbyTimerType.KickTimer);
        }
    }

    /// <summary>
    /// The callers use clip 0 when a member joins and clip 1 when one leaves.
    /// </summary>
    public void PlaySFX(int playerId, int id)
    {
        OnlineSelectScreen.Instance.PlaySound(playerId, audioClips[id]);
    }

}
