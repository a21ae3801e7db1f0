using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameEngine : MonoBehaviour {
	private static GameEngine instance;
	
	public WarmupPanel warmUpPanel;

	protected GameFactory gameFactory;
	protected GameMode currrentGameMode;
	public static bool isSFXOn = true;
	public static bool isMusicOn = true;
	public static bool showTutorial = true;
	public InputHandler[] inputHandlers;
	protected int bestScore;
	public GUIController guiController;
	protected GameState currentState;
	
	protected float currentSpeedFactor = 1f;
	protected int[] pointsToIncrease = {10,20,30,50,80,100,130,150,200};
	protected float[] increaseSpeedFactors = {0.1f, 0.08f, 0.07f, 0.06f, 0.05f, 0.04f, 0.03f, 0.02f, 0.001f};
	protected int currentIncreaseFactor;
	public AudioClip[] jumpClips;
	public AudioClip[] splatClips;
	protected AudioSource audioSrc;
	
	protected bool firstRun = true;
	public Camera[] cameraToApply;
	
	public AudioClip plateClip;
	
	public Camera animatedCamera;
	public AudioClip clock;
	
	public AudioClip menuMusic;
	public AudioClip gameMusic;
	public AudioClip errorMusic;
	
	public AudioSource musicSource;
	public ShopScreen shopScreen;
	
	protected List<int> currentItemsIds;
	protected List<int> unlockedCharacters;
	protected List<int> unlockedHats;
	protected List<int> unlockedEnvs;
	
	protected int randomId = 255;
	
	protected Vector3 posDelta = new Vector3(0f, 0.015f, -0.1f);
	
	public AudioSource[] splatAudioSrc;
	public AudioSource[] jumpAudioSrc;
	public AudioSource[] scoreSource;
	
	public AudioClip recordClip;
	
	protected int currentHandId;
	protected int prevPoints;
	protected int lastReportedScore;
	protected List<int> reportedAchievements;
	
	public AudioSource guiSoundsSource;
	
	public AudioClip click;
	public AudioClip back;
	public AudioClip buy;
	public AudioClip bestScoreClip;
	public SocialHandler socialHandler;
	
	public ShakeCamera shakeCamera;
	
	public MainScreen mainScreen;
	
	private bool leftApp;
	
	private bool allItemsUnlocked = true;
	/// <summary>
	/// Finds the engine lazily the first time it is used and throws if the scene has none, so a
	/// missing GameEngine fails loudly rather than as a null reference later.
	/// </summary>
	public static GameEngine Instance {
 		get {
 			if (instance == null) {
 				instance = FindObjectOfType (typeof(GameEngine)) as GameEngine;
 				if (instance == null) {
 					throw new UnityException ("GameEngine not found");
 				} 
 			} 
 			return instance; 
 		}
 	}
	
	public GameState CurrentState {
		get { return currentState; }
	}

	/// <summary>
	/// Preferences, the factory and the audio source are set up here and not in Start. Anything
	/// that uses gameFactory or bestScore depends on this being called first.
	/// </summary>
	public void OnSteamInitialized(){
		LoadGamePrefs();
		gameFactory = new GameFactory();
		audioSrc = GetComponent<AudioSource>();
	}

	public void Start(){
		PlayerFactory.Initialize ();
		EnvironmentFactory.Initialize();
		
		// A missing value (-1) or a stored skill of zero or less resets the skill before the first
		// use.
		if (SaveManager.GetIntValue (IntKeys.LastSkill, -1) <= 0) {
			SaveManager.ResetSkill();
		}
		
		currentHandId = 0;
		
		initShop();
		
		guiController.Initialize();
		
		guiController.initHero(getPlayerPrefab(), getItemPrefab());
		
		showMenu();		
	}
	
	protected int prevAudioInd = -1;
	
	private void Update(){
		if (GameMode == global::GameMode.MultiPlayer_Local) {
			HandleMultiplayerLocalInput();
		} else{
			HandleSinglePlayerInput();
		}
	}
	
	private void HandleSinglePlayerInput(){
		bool hasReacted = false;
		if (currentState == GameState.PLAYING) {
			// Online input is taken only while the network client state is Playing, even when the
			// local state is already PLAYING.
			if (GameMode == global::GameMode.MultiPlayer_Online && MultiplayerClientState.ClientState != ClientState.Playing){
				return;
			}
			if (InputHandlerManager.Instance.JumpPressed()){
				if (EnvironmentFactory.GetEnvironment(PlayerID.One).handlePress(Direction.LEFT)) {
					hasReacted = true;
					playClip(getJumpClip(), jumpAudioSrc[(int)PlayerID.One]);
					guiController.hideTapPanel();		
				}
				// Only jumps that the environment accepted are sent to the network, so rejected
				// taps are not copied to other clients.
				if (hasReacted && networkClient != null){
					networkClient.PlayerJump();
				}			
			}
		}
	}
	
	public void FakePlayerJump(PlayerID playerId, int quarter, int points){
		Environment env = EnvironmentFactory.GetEnvironment(playerId);
		if (env != null){
		 	if (env.MakeFakeMultiplayerJump(quarter, points)){
				playClip(getJumpClip(), jumpAudioSrc[(int)playerId]);	
			}
		}
	}
	
	private void HandleMultiplayerLocalInput(){
		if (currentState == GameState.PLAYING) {
			for (int i=0;i<2;i++){
				PlayerID p = (PlayerID)i;
				if (InputHandlerManager.Instance.JumpPressed(p)){
					if (EnvironmentFactory.GetEnvironment(p).handlePress(Direction.LEFT)) {
						playClip(getJumpClip(), jumpAudioSrc[i]);
						guiController.hideTapPanel();		
					}
				}
			}
		}	
	}
	public GameMode GameMode {
		get { return currrentGameMode; }
		set { currrentGameMode = value; }
	}
	
	protected void LoadGamePrefs(){
		MyPlayerPrefs.Initialize ();
		bestScore = SaveManager.GetIntValue (IntKeys.BestScore, 0);
		
		isMusicOn = SaveManager.GetIntValue (IntKeys.MusicOn, 1) == 1;
		isSFXOn = SaveManager.GetIntValue (IntKeys.SoundsOn, 1) == 1;

		int tutorialCompletions = SaveManager.GetIntValue (IntKeys.Tutorial, 0);

		// The tutorial is shown until it has been started four times. The count is raised on every
		// single-player start in HandleSinglePlayerRestart.
		if (tutorialCompletions < 4) {
			showTutorial = true;
		} else {
			showTutorial = false;
		}
	}
	
	protected void playGuiClip(AudioClip clp){
		if (isSFXOn) {
			guiSoundsSource.clip = clp;
			guiSoundsSource.Play();
		}
	}
	
	protected string topScoreTable = "flyoclocktopscore";
	protected string reportedAchivementsKey = "fdjkvdfjkfdsjkdfjks";

	protected string moreGamesUrl = "https://apps.example/developer/id000000000";
	protected string facebookUrl = "https://social.example/game-page";
	protected string facebookApp = "fb://profile/000000000000000";

	public void showMoreGames(){
		Application.OpenURL(moreGamesUrl);
	}

	public void playClick(){
		playGuiClip(click);
	}
	
	protected void playBack(){
		playGuiClip(back);
	}
	
	protected void playBuy(){
		playGuiClip(buy);
	}
	
	protected AudioClip getJumpClip(){
		return getRandomClip(jumpClips);
	}
	
	protected AudioClip getSplatClip(){
		return getRandomClip(splatClips);
	}
	
	protected AudioClip getRandomClip(AudioClip[] clps){
		// Picks an index in 0..Length-1. If the pick matches the previous one it moves to the next
		// index, wrapping to 0; with 4 clips, a repeat of 3 becomes 0.
		int rnd = UnityEngine.Random.Range(0, clps.Length);
		// prevAudioInd is shared by jump and splat clips, so the no-repeat rule compares against
		// whichever sound played last, not the last clip from the same array.
		if (rnd == prevAudioInd){
			rnd = (rnd+1) % (clps.Length);
		}
		prevAudioInd = rnd;
		return (clps[rnd]);
	}
	
	protected float endTimeout = 0.3f;
	
	public void showTapHint(){
		guiController.showTapPanel();
	}
	
	public void hideTapHint(){
		guiController.hideTapPanel();
	}
	
	public void onMusicSwitch(bool turnedOn){
		isMusicOn = turnedOn;
		SaveManager.SetIntValue (IntKeys.MusicOn, turnedOn ? 1 : 0);
		
		if (isMusicOn) {
			PlayMusic (menuMusic, true);
		} else {
			musicSource.Stop ();
		}
	}
	
	public void onAudioSwitch(bool turnedOn){
		isSFXOn = turnedOn;
		SaveManager.SetIntValue (IntKeys.SoundsOn, turnedOn ? 1 : 0);
	}
	
	public void showOptions(){
		guiController.showOptions();
	}
	
	public void backFromOptions(){
		guiController.hideOptions();
		playBack();
	}
	
	protected void playClip(AudioClip clp, AudioSource src){
		if (isSFXOn) {
			src.clip = clp;
			src.Play();
		}
	}
	
	protected void PlayMusic(AudioClip clp, bool llop = true){
		musicSource.loop = llop;
		musicSource.clip = clp;
		musicSource.volume = 0.6f;
		musicSource.Play();
	}
	
	protected void SetMusicVolume(float value){
		musicSource.volume = value;
	}
	
	private void OnApplicationPause(){
		leftApp = true;
	}
	
	
	private IEnumerator scheduledUnlock(ShopItem item, float time){
		yield return new WaitForSeconds(time);
		performItemUnlock(item);
		shopScreen.setUnlocked(item);
		playBuy();
	}
	
	protected void initShop(){
		int[] currentIndexies = new int[3];

		currentItemsIds = new List<int>();
		// Starting selections are ids 0, 1 and 2, one for each item type slot. They are copied
		// into an array for shopScreen.init.
		currentItemsIds.Add(0);
		currentItemsIds.Add(1);
		currentItemsIds.Add(2);
		
		currentIndexies[0] = currentItemsIds[0];
		currentIndexies[1] = currentItemsIds[1];
		currentIndexies[2] = currentItemsIds[2];
		
		shopScreen.init(this, currentIndexies);
	}
	
	public static int LAYER_OBSTACLE = 8;
	public static int LAYER_STAR = 10;
	public static int LAYER_UI = 5;
	public static string starsPool = "Stars";
	public static void SetLayerRecursively( GameObject go, int layerNumber ) {
		foreach( Transform trans in go.GetComponentsInChildren<Transform>(true) ) {
			trans.gameObject.layer = layerNumber;
		}
	}
	
	protected void showMenu(){
		if (isMusicOn) {
			PlayMusic (menuMusic, true);
		}
		guiController.showState(ScreenType.MAIN_SCREEN, false);
		currentState = GameState.MAIN_SCREEN;
	}
	
	public void handleStarted(){
		currentState = GameState.PLAYING;
		guiController.showState(ScreenType.IN_GAME, false);
		// The game music starts after 0.5 s. It is checked against isMusicOn at that moment, so
		// switching music off during the delay still stops it from playing.
		StartCoroutine (scheduledStartMusic(gameMusic, 0.5f));		
		guiController.HideCursor();
	}
	
	
	protected IEnumerator scheduledStartMusic(AudioClip clp, float time){
		yield return new WaitForSeconds(time);
		if (isMusicOn) {
			PlayMusic(clp);
		}
	}
	
	public void selectFocused(){
		ShopItem item = shopScreen.selectCurrentItem();
		setItemSelected(item.itemId, item.itemType);		
	}
	
	protected void setItemSelected(int itId, ItemType type){
		// The item type is used directly as the index into currentItemsIds, so the order of the
		// ItemType values must match the slots: 0 is character and 1 is item.
		currentItemsIds[(int)type] = itId;
		if (type == ItemType.CHARACTER)
			guiController.initHero(getPlayerPrefab(), getItemPrefab());
		if (type == ItemType.ITEM){
			guiController.initHero(getPlayerPrefab(), getItemPrefab());
		}
	}
	
	public void backHomeFromPause(){
	}
	
	private IEnumerator scheduledRunGame(float time){
		yield return new WaitForSeconds(time);
		Time.timeScale = 1f;
	}
	
	public void OnPlayerDied(Player player, float speed) {
		// Once a round is in the END state, further deaths are ignored. In single and local modes
		// this keeps the end screen from being scheduled twice.
		if (currentState != GameState.END) {
			playClip (getSplatClip(),splatAudioSrc[(int)player.PlayerID]);
			switch (GameMode) {
			   case global::GameMode.SinglePlayer:
					gameFactory.PlayerDied (player.PlayerID);
					OnSinglePlayerDied(player, speed);
					break;
				case global::GameMode.MultiPlayer_Local:
					gameFactory.PlayerDied (player.PlayerID);
					OnLocalPlayerDied(player, speed);
					break;
				case global::GameMode.MultiPlayer_Online:
					OnMultiPlayerDied(player, speed);
					break;
			}
		}
	}
		
	private void OnSinglePlayerDied(Player player, float speed) {
		currentState = GameState.END;
		DisableInput();
		
		SaveManager.UpdateStat (StatisticID.TotalDeaths, 1);
		
		StartCoroutine(ScheduledShowSinglePlayerEnd(endTimeout));
	}
	
	private void OnLocalPlayerDied(Player player, float speed){
		currentState = GameState.END;
		DisableInput ();
		// The environments of players still alive have their clocks stopped, so the survivor's
		// world freezes when the first player dies.
		for (int i=0; i<2;i++){
			PlayerID pId = (PlayerID)i;
			if (!gameFactory.IsPlayerDead(pId)){
				EnvironmentFactory.GetEnvironment(pId).StopClock();
			}
		}
		
		SaveManager.UpdateStat (StatisticID.TotalDeaths, 1);
		
		StartCoroutine(ScheduledShowLocalPlayerEnd(endTimeout));		
	}
	
	private void OnLocalFakePlayerDied(PlayerID playerID){
		currentState = GameState.END;
		DisableInput ();
		Player p = PlayerFactory.GetPlayer(playerID);
		if (p != null) {
			p.FakeDie (0);
			gameFactory.PlayerDied(p.PlayerID);
			p.Environment.OnPlayerDied();
			playClip (getSplatClip(),splatAudioSrc[(int)p.PlayerID]);
		}
		for (int i=0; i<2;i++){
			PlayerID pId = (PlayerID)i;
			if (!gameFactory.IsPlayerDead(pId)){
				EnvironmentFactory.GetEnvironment(pId).StopClock();
			}
		}
		
		SaveManager.UpdateStat (StatisticID.TotalDeaths, 1);
		
		StartCoroutine(ScheduledShowLocalPlayerEnd(endTimeout));		
	}
	

	private void OnMultiPlayerDied(Player player, float speed){
		// Only the local player (One) reports its own death to the network, and only once. The
		// IsPlayerDead check keeps a second death callback from sending the message again. Remote
		// players die through FakePlayerDied.
		if (!GameFactory.Instance.IsPlayerDead(PlayerID.One) && networkClient != null && player.PlayerID == PlayerID.One){
			gameFactory.PlayerDied(player.PlayerID);
			SaveManager.UpdateStat (StatisticID.TotalDeaths, 1);
			networkClient.PlayerDied(speed);
			guiController.inGameScreen.UpdatePlayerWinProgress((int)PlayerID.One, 0f);
			player.Environment.OnPlayerDied();
		}
	}
	
	public void OnOnlineFakePlayerDied(bool isLobbyOwner){
		if (isLobbyOwner && networkClient != null){
			networkClient.PlayerDied(0f);
		}
		SaveManager.UpdateStat (StatisticID.TotalDeaths, 1);
		FakePlayerDied (PlayerID.One, 0);
	}
	
	public void FakePlayerDied(PlayerID playerID, float speed){
		// The dead check makes repeated death messages for the same player do nothing, so a death
		// is counted and its sound played only once.
		if (!GameFactory.Instance.IsPlayerDead(playerID)){
		Player p = PlayerFactory.GetPlayer(playerID);
			if (p != null){
				guiController.inGameScreen.UpdatePlayerWinProgress(((int)playerID), 0f);
				p.FakeDie(speed);
				gameFactory.PlayerDied(p.PlayerID);
				p.Environment.OnPlayerDied();
				playClip (getSplatClip(),splatAudioSrc[(int)p.PlayerID]);
			}		
		}
	}
	
	public void OnOnlineEnd(){
		currentState = GameState.END;
		DisableInput ();
	}
	
	public void OnOnlineRoundEnd(){
		
		for (int i=0; i<gameFactory.PlayersCount;i++){
			PlayerID pId = (PlayerID)i;
			Environment env = EnvironmentFactory.GetEnvironment(pId);
			if (env != null){
				env.StopClock();
			}
		}
	}
	
	private IEnumerator ScheduledShowSinglePlayerEnd(float time){
		DisableInput ();
		yield return new WaitForSeconds (time);
		ShowSinglePlayerEnd();
	}
	
	protected void ShowSinglePlayerEnd(){
		bool isRecord = false;
		int points = gameFactory.GetPlayerPoints(PlayerID.One);
		SaveManager.UpdateStat (StatisticID.TotalJumps, points);
		SaveManager.UpdateStat (StatisticID.TotalPlays, 1);
		// The best score is saved only when it is strictly beaten, so an equal score is not a
		// record and plays the error music.
		if (points > bestScore){
			isRecord = true;
			bestScore = points;
			SaveManager.SetIntValue (IntKeys.BestScore, bestScore);
			playBestScore();
		}
		
		// This passes the stored best and not this run's points, so achievements already earned
		// are unlocked again each time, which is harmless.
		CheckScoreAchievement(bestScore);	
		
		guiController.showEnd(points, bestScore, isRecord);
		
		if (!isRecord) {
			if (isMusicOn) {
				PlayMusic (errorMusic, false);
			}
		} else {
			if (isMusicOn) {
				PlayMusic (recordClip, false);
			}
		}
		
		Platform.Current.ReportScore (LeaderboardID.Best, bestScore, null, false);
		Platform.Current.StoreStats ();
	}
	
	public void ShowOnlinePlayerEnd(int winnerId){
		bool isRecord = false;
		int points = gameFactory.GetPlayerPoints (PlayerID.One);
		SaveManager.UpdateStat (StatisticID.TotalJumps, points);
		SaveManager.UpdateStat (StatisticID.TotalPlays, 1);
		if (points > bestScore) {
			isRecord = true;
			bestScore = points;
			SaveManager.SetIntValue (IntKeys.BestScore, bestScore);
			playBestScore ();
		}

		if (!isRecord) {
			if (isMusicOn) {
				PlayMusic (errorMusic, false);
			}
		} else {
			if (isMusicOn) {
				PlayMusic (recordClip, false);
			}
		}
		
		guiController.showOnlineEnd (winnerId);
			
		Platform.Current.ReportScore (LeaderboardID.Best, bestScore, null, false);
		Platform.Current.StoreStats ();
	}
	
	private IEnumerator ScheduledShowLocalPlayerEnd(float time){
		DisableInput ();
		yield return new WaitForSeconds (time);
		if (isMusicOn) {
			PlayMusic (errorMusic, false);
		}
		ShowLocalPlayerEnd();
	}
	
	protected void ShowLocalPlayerEnd(){
		// Local rounds add both players' points into one TotalJumps figure. They do not update
		// bestScore or report to a leaderboard.
		int points = gameFactory.GetPlayerPoints(PlayerID.One) 
			+ gameFactory.GetPlayerPoints(PlayerID.Two);
		SaveManager.UpdateStat (StatisticID.TotalJumps, points);
		SaveManager.UpdateStat (StatisticID.TotalPlays, 1);
		
		guiController.showLocalEnd();
		
		Platform.Current.StoreStats ();
	}
	
	protected void playBestScore(){
		playGuiClip(bestScoreClip);
	}
	
	public void CheckScoreAchievement(float score){
		// The checks do not stop at the first match. A score of 160 unlocks the 30, 50, 100 and
		// 150 achievements in one call.
		if (score >=30){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_30);
		}
		if (score >= 50){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_50);
		}
		if (score >= 100){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_100);
		}
		if (score >= 150){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_150);
		}
		if (score >= 200){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_200);
		}
		if (score >= 250){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_250);
		}
		if (score >= 300){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_300);
		}
		if (score >= 350){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_350);
		}
		if (score >= 400){
				Platform.Current.UnlockAchievement(AchievementID.SCORE_400);
		}
	}
	
	protected GameObject getItemPrefab(){
		return shopScreen.getPrefab(ItemType.ITEM, currentItemsIds[(int)ItemType.ITEM]);
	}
	
	public GameObject GetRandomItemPrefab(ItemType itemType){
		return shopScreen.getRandomPrefab(itemType);
	}
		
	public GameObject GetPlayerPrefab(int id){
		return shopScreen.getPrefab(ItemType.CHARACTER, id);
	}
	
	protected GameObject getPlayerPrefab(){
		// The slot that holds randomId means a random character. The candidates are the unlocked
		// characters in tab 0 with the random entry left out, so random can never choose itself.
		if (currentItemsIds[(int)ItemType.CHARACTER] != randomId){
			return shopScreen.getPrefab(ItemType.CHARACTER, currentItemsIds[(int)ItemType.CHARACTER]);
		} else {
			Debug.Log ("Returning random prefab");
			List<int> available = new List<int>();
			ShopItem[] items = shopScreen.tabs[(int)ItemType.CHARACTER].shopTab.items;
			for (int i=0;i<items.Length;i++){
				if(isItemUnlocked(items[i]) && items[i].itemId != randomId){
					available.Add (items[i].itemId);
				}
			}
			return shopScreen.getRandomPrefab(ItemType.CHARACTER, available);
		}
	}
	
	protected GameObject getEnvironmentPrefab(){
		return shopScreen.getPrefab(ItemType.BACKGROUND, UnityEngine.Random.Range(0,6));
	}
	
	public void unlockCurrentItemWithMoney(){
	}
	
	protected void performItemUnlock(ShopItem item){
	}
	
	public void notifyFocusedItem(ShopItem item){
		if (item.itemType == ItemType.CHARACTER || item.itemType == ItemType.BACKGROUND || item.itemType == ItemType.ITEM){
			shopScreen.updateDescription(item);
			if (item.itemType == ItemType.ITEM){
				guiController.initShopHero(item.playerPrefab);
			}
		}
	}
	
	public void notifySelectedItem(ShopItem item){
		shopScreen.updateDescription(item);
		if (item.isUnlocked ()) {
			setItemSelected(item.itemId, item.itemType);
		}
	}
	
	public void showShop(){
		guiController.showState(ScreenType.SHOP_SCREEN, false);
		shopScreen.switchTab((int)ItemType.CHARACTER);
	}
	
	public void showShopFromEnd(){
	}
	
	public void backFromShop(){
		guiController.showState(ScreenType.MAIN_SCREEN, false);
		playBack();
	}
	
	public void BackToMenuFromSinglePlay(){
		guiController.HideCurrentScreen(false);
		currentState = GameState.MAIN_SCREEN;
		
		// Destroying the environments, the black fade and the screen swap all use the same 0.3 s
		// delay, so the old level is gone before the menu appears behind the fade.
		StartCoroutine(scheduledShowState(0.3f, ScreenType.MAIN_SCREEN));
		guiController.showBlack(0.0f, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.One, 0.3f);
		if (isMusicOn) {
			PlayMusic (menuMusic, true);
		}
		playBack();
	}
	
	public void BackToMenuLocalPlay(){
		guiController.HideCurrentScreen(false);
		currentState = GameState.MAIN_SCREEN;
	
		StartCoroutine(scheduledShowState(0.3f, ScreenType.MAIN_SCREEN));
		guiController.showBlack(0.0f, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.One, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Two, 0.3f);
		if (isMusicOn) {
			PlayMusic (menuMusic, true);
		}
		playBack();
	}
	
	public void BackToMenuFromOnlinePlay(){
		BackFromMultiplayerOnError();
	}
	
	public void BackFromMultiplayerOnError(){
		guiController.HideCurrentScreen(false);
		currentState = GameState.MAIN_SCREEN;
	
		StartCoroutine(scheduledShowState(0.3f, ScreenType.MAIN_SCREEN));
		guiController.showBlack(0.0f, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.One, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Two, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Three, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Four, 0.3f);
		if (isMusicOn) {
			PlayMusic (menuMusic, true);
		}
		playBack();
	}
	
	public void OnOnlineRematchCreateLobby(){
		EnvironmentFactory.DestroyEnvironment(PlayerID.One, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Two, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Three, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Four, 0.3f);
		guiController.HideInGamePanel ();
	}
	
	public void OnOnlineRematchReturnToLobby(){
		StartCoroutine (OnOnlineBackToSelectScreen());
	}
	
	/// <summary>
	/// The lobby is told about the rematch only after the 0.3 s black-out has covered the destroyed
	/// environments.
	/// </summary>
	private IEnumerator OnOnlineBackToSelectScreen(){
		guiController.HideEndPanel();
		guiController.ShowBlack();
		
		EnvironmentFactory.DestroyEnvironment(PlayerID.One, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Two, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Three, 0.3f);
		EnvironmentFactory.DestroyEnvironment(PlayerID.Four, 0.3f);
		
		yield return new WaitForSeconds (0.3f);

		guiController.HideInGamePanel ();

		MultiplayerManager.Instance.OnRematchBlackOut ();

	}
	
	public void StopEnvironments(){
		for (int i=0; i<gameFactory.PlayersCount ;i ++){
			Environment env = EnvironmentFactory.GetEnvironment((PlayerID)i);
			if (env != null){
				env.StopClock();
			}
		}
	}
	
	private IEnumerator scheduledShowState(float time, ScreenType type){
		yield return new WaitForSeconds(time);
		AvatarsManager.Instance.HideOtherAvatars();
		guiController.menuAvatar.BringIn ();
		guiController.HideInGamePanel ();
		guiController.showState(type, false);
	}
	
	public bool isItemUnlocked(ShopItem item){
		// While this flag is true, the per-type rules below are never reached. If it is false,
		// item 0 and any item whose scoreToUnlock is at or below bestScore are always unlocked.
		// The unlocked lists must be set before that, because nothing shown here fills them.
		if (allItemsUnlocked){
			return true;
		}
		if (item.itemType == ItemType.CHARACTER){
			return (item.itemId == 0 || item.itemId == randomId || bestScore >= item.scoreToUnlock || unlockedCharacters.Contains(item.itemId));
		} else if (item.itemType == ItemType.ITEM){
			return (item.itemId == 0 || bestScore >= item.scoreToUnlock || unlockedHats.Contains(item.itemId));
		} else if (item.itemType == ItemType.BACKGROUND){
			return (item.itemId == 0 || bestScore >= item.scoreToUnlock || unlockedEnvs.Contains(item.itemId));
		}
		return false;
	}
	
	public void handleScore(Player player, int score = -1){
		if (currentState == GameState.PLAYING) {
			PlayerID pId = player.PlayerID;
			int points = 0;
			// A positive score sets the total directly, for values that come from outside. Zero or
			// the default -1 adds one point through IncreasePlayerPoints.
			if (score > 0){
				points = gameFactory.SetPlayerPoints (pId, score);
			} else {
				points = gameFactory.IncreasePlayerPoints(pId);
			}

			guiController.updateScore (pId,points);
			EnvironmentFactory.HandleSpeedIncrease(pId);
			if (EnvironmentFactory.GetEnvironment(pId).checkWskazowkaStart()){
			}
			if (GameMode == global::GameMode.SinglePlayer){
				playClip(plateClip, scoreSource[(int)pId]);
			} else {
				// In multiplayer, every score update refreshes the win progress bars. In local
				// mode this can also end the round when a bar drops low enough.
				UpdatePlayerScoreProgressBars(true);
			}
		}
	}
	
	public void UpdatePlayerScoreProgressBars (bool sendPlayerDied)
	{
		float[] progress = new float[gameFactory.PlayersCount];
		for (int i=0;i<gameFactory.PlayersCount; i++){
			progress[i] = gameFactory.GetProgress ((PlayerID)i);
			if (gameFactory.IsPlayerDead ((PlayerID)i)){
				guiController.inGameScreen.UpdatePlayerWinProgress (i, 0f);
			} else {
				guiController.inGameScreen.UpdatePlayerWinProgress (i, progress[i]);
			}
		}


		if (GameMode == global::GameMode.MultiPlayer_Local) {
			for (int i = 0; i < gameFactory.PlayersCount; i++){
				// In local split-screen, a player whose progress falls to 0.01 or below is treated
				// as dead and the round ends. Each such player calls OnLocalFakePlayerDied, which
				// also counts a death and starts the end-screen coroutine.
				if (progress[i] <= 0.01f){
					OnLocalFakePlayerDied((PlayerID)i);
				}
			}
		} else {
			if (sendPlayerDied){
				MultiplayerManager.Instance.OnUpdatePlayerWinProgressBar (progress);
			}
		}
	}
	
	protected void InitVariables(){
		currentSpeedFactor = 1f;
		currentIncreaseFactor = 0;
		
		guiController.updateScore (PlayerID.One, 0);
		guiController.updateScore (PlayerID.Two, 0);
		guiController.updateScore (PlayerID.Three, 0);
		guiController.updateScore (PlayerID.Four, 0);

	}
	
	public void showHats(){
		guiController.showState(ScreenType.SHOP_SCREEN, false);
		shopScreen.switchTab((int)ItemType.ITEM);
	}
	
	public void showClocks(){
		guiController.showState(ScreenType.SHOP_SCREEN, false);
		shopScreen.switchTab((int)ItemType.BACKGROUND);
	}
	
	public void StartSinglePlayer(){
		DisableInput();
		GameMode = global::GameMode.SinglePlayer;
		if (SingleSelectScreen.Instance.PlayJump()){
			playClip(getJumpClip(), jumpAudioSrc[0]);
		}
		guiController.showBlack(0.3f,0.6f);
		StartCoroutine(ScheduledSinglePlayerStart());
	}
	
	/// <summary>
	/// The first 0.3 s matches the fade to black started by showBlack. Only then are the screens
	/// swapped, and after a second 0.3 s the level is built.
	/// </summary>
	private IEnumerator ScheduledSinglePlayerStart(){
		yield return new WaitForSeconds(0.3f);
		guiController.HideCurrentScreen(true);
		InitVariables();		
		WaitingForStart ();
		yield return new WaitForSeconds(0.3f);
		if (showTutorial) {
			HandleSinglePlayerRestart ();
		} else {
			HandleSinglePlayerRestart ();
		}
	}

	protected void HandleSinglePlayerRestart() {
		gameFactory.StartNewGame(1);
		PlayerFactory.InitPlayer (PlayerID.One);

		int backInd = UnityEngine.Random.Range (0,6);
		int lightInd = UnityEngine.Random.Range (0,4);
		int seed = MultiplayerManager.RandomizeNewSeed();
		// The count goes up on every start or restart, not only when the tutorial was actually
		// shown, so after four plays it is turned off.
		int count = SaveManager.GetIntValue (IntKeys.Tutorial, 0) + 1;
		SaveManager.SetIntValue (IntKeys.Tutorial, count);
		if (count >= 4) {
			showTutorial = false;
		}

		EnvironmentFactory.InitializeCurrentEnvironment(PlayerID.One, backInd, lightInd, seed);
		EnvironmentFactory.GetEnvironment (PlayerID.One).show (true);
				
		InitVariables();
		
		handleStarted();
	}
	
	public void OnRestartSinglePlayer(){
		guiController.hideEnd ();
		HandleSinglePlayerRestart ();
	}
	
	public void StartLocalMultiPlayer(){
		GameMode = global::GameMode.MultiPlayer_Local;
		if (SplitSelectScreen.Instance.PlayJump()){
			playClip(getJumpClip(), jumpAudioSrc[0]);
		}
		guiController.showBlack(0.3f,0.6f);
		StartCoroutine(ScheduledLocalMultiPlayerStart());
	}
	
	private IEnumerator ScheduledLocalMultiPlayerStart(){
		yield return new WaitForSeconds(0.3f);
		guiController.HideCurrentScreen(true);
		InitVariables();		
		WaitingForStart ();
		yield return new WaitForSeconds(0.3f);
	
		HandleLocalMultiPlayerNewGame ();
	}
	
	protected void HandleLocalMultiPlayerNewGame(){
		gameFactory.StartNewGame (2);

		guiController.inGameScreen.UpdatePlayerWinsCounters(2);
		
		InitLocalMultiPlayerEnvironment ();
		InitVariables();
		
		guiController.showState (ScreenType.IN_GAME, false);
		
	
		PlayNextRound();
	}
	
	public void InitLocalMultiPlayerEnvironment(){
		Player playerOne = PlayerFactory.InitPlayer (PlayerID.One);
		Player playerTwo = PlayerFactory.InitPlayer (PlayerID.Two);

		int backInd = UnityEngine.Random.Range (0,6);
		int lightInd = UnityEngine.Random.Range (0,4);
		int seed = MultiplayerManager.RandomizeNewSeed ();

		// Both local players share background 0, one light index and one seed, so both halves of
		// the screen show the same level. backInd is rolled but not used here.
		EnvironmentFactory.InitializeCurrentEnvironment(PlayerID.One, 0, lightInd, seed);
		EnvironmentFactory.InitializeCurrentEnvironment(PlayerID.Two, 0, lightInd, seed);

		EnvironmentFactory.GetEnvironment (PlayerID.One).show (true);
		EnvironmentFactory.GetEnvironment (PlayerID.Two).show (true);
	}

	public void OnLocalWarmupFinished(){
		handleStarted ();
		EnvironmentFactory.GetEnvironment (PlayerID.One).ForceMoving ();
		EnvironmentFactory.GetEnvironment (PlayerID.Two).ForceMoving ();
	}
	
	public void OnRestartLocalMultiPlayer(bool isNewGame){
		guiController.hideEnd ();
		if (isNewGame){
			HandleLocalMultiPlayerNewGame ();
		} else {
			gameFactory.StartNewRound ();
			InitLocalMultiPlayerEnvironment ();
			InitVariables();
			guiController.showState (ScreenType.IN_GAME, false);
			PlayNextRound();
		}
	}
	
	public void WaitingForStart(){
		currentState = GameState.WAITING_FOR_START;
		guiController.HideCursor();
		// The music is lowered during the load and warm-up. PlayMusic sets it back to 0.6 when the
		// next track starts.
		SetMusicVolume (0.2f);
	}
	
	public void StartOnlineMultiPlayer(){
		GameMode = global::GameMode.MultiPlayer_Online;		
		if (OnlineSelectScreen.Instance.PlayJump()){
			playClip(getJumpClip(), jumpAudioSrc[0]);
		}
		guiController.showBlack(0.3f,0.6f);
		StartCoroutine(ScheduledOnlineMultiPlayerStart());
	}
	
	private IEnumerator ScheduledOnlineMultiPlayerStart(){
		yield return new WaitForSeconds(0.3f);
		guiController.HideCurrentScreen(true);
		InitVariables();	
		WaitingForStart ();
		
		yield return new WaitForSeconds(0.3f);
		MultiplayerManager.Instance.BeforeEnvironmentLoad();
		HandleOnlineMultiPlayerNewGame();
	}
	
	protected void HandleOnlineMultiPlayerNewGame( ){
		int playersCount = LobbyMembersManager.GetMembersCount();
		gameFactory.StartNewGame(playersCount);
		guiController.inGameScreen.UpdatePlayerWinsCounters(playersCount);
		
		InitOnlineMultiPlayerEnvironment (playersCount);
		
		InitVariables();
		
		guiController.showState (ScreenType.IN_GAME, false);
		PrepareWarmup ();
		MultiplayerManager.Instance.OnEnvironmentInitialized();
	}
	
	public void InitOnlineMultiPlayerEnvironment(int count){
		int seed = MultiplayerManager.Instance.CurrentSeed;
		// The background and lighting indices come from the shared session seed, not from
		// UnityEngine.Random. That way every online client that draws the same seed picks the same
		// scene.
		SharpNeat.Utility.FastRandom random = new SharpNeat.Utility.FastRandom(seed);
		int backInd = random.Next(0,6);
		int lightInd = random.Next (0,4);
		for (int i=0;i<count;i++){
			PlayerID pId = (PlayerID)i;
			Player newPlayer = PlayerFactory.InitPlayer (pId);
			// Only the local player, index 0, keeps colliders. The other players' environments are
			// fed by FakePlayerJump and FakePlayerDied instead of by physics.
			if (i > 0) {
				newPlayer.DisableColliders ();
			}

			// Every player's environment is built from the same seed, so all online players get
			// the same level layout.
			EnvironmentFactory.InitializeCurrentEnvironment(pId, backInd, lightInd, MultiplayerManager.Instance.CurrentSeed);
			EnvironmentFactory.GetEnvironment (pId).show (true);		
		}
	}
	
	public void OnOnlineWarmupFinished(){
		MultiplayerManager.Instance.StartGame();
	}
	
	public void OnOnlineGameStarted(){
		handleStarted ();		
		for (int i=0; i<gameFactory.PlayersCount; i++){
			PlayerID pId =(PlayerID) i;
			EnvironmentFactory.GetEnvironment(pId).ForceMoving();
		}
	}
	
	public void OnRestartOnlineMultiPlayer( bool isNewGame){
		if (isNewGame){
			guiController.hideEnd ();
			HandleOnlineMultiPlayerNewGame ();
		} else {
			gameFactory.StartNewRound();
			MultiplayerManager.Instance.BeforeEnvironmentLoad();
			
			int playersCount = gameFactory.PlayersCount;
			guiController.inGameScreen.UpdatePlayerWinsCounters(playersCount);
			
			InitOnlineMultiPlayerEnvironment(playersCount);
			InitVariables();
			
			guiController.showState (ScreenType.IN_GAME, false);
			PrepareWarmup ();
			MultiplayerManager.Instance.OnEnvironmentInitialized();
		}
	}
	
	public void PrepareWarmup () {
		warmUpPanel.ShowWarmup (gameFactory.CurrentRound());
	}
	
	public void PlayNextOnlineRound () {
		warmUpPanel.PlayNextRound (gameFactory.CurrentRound(), OnWarmupFinished);
	}
	
	public void PlayNextRound () {
		warmUpPanel.PlayNextRound (gameFactory.CurrentRound(), OnWarmupFinished);
	}
	
	/// <summary>
	/// Step 1 is the only step that does anything: it starts play and then hands off per mode.
	/// Steps 0 and 2, and any other value, are ignored. handleStarted runs here and again inside
	/// OnLocalWarmupFinished, so the game music is scheduled twice.
	/// </summary>
	private void OnWarmupFinished (int step) {
		switch (step) {
		case 0:
			return;
		case 1:
			handleStarted ();
			if (GameMode == global::GameMode.MultiPlayer_Local){
				OnLocalWarmupFinished();
			} else {
				// For online play, handleStarted is also called later by OnOnlineGameStarted once
				// MultiplayerManager starts the game.
				OnOnlineWarmupFinished ();
			}
			break;
		case 2:
			break;
		}
	}
	
	public void pause(){
		// A time scale of zero freezes physics and WaitForSeconds coroutines until resume restores
		// it.
		Time.timeScale = 0f;
		guiController.showPause();
		currentState = GameState.PAUSED;
	}
	
	public void resume(){
		guiController.hidePause();
		// Resuming runs time at 0.02 scale for a brief moment before scheduledRunGame sets it back
		// to 1. WaitForSeconds counts scaled time, so the 0.01 wait lasts about half a real
		// second.
		Time.timeScale = 0.02f;
		StartCoroutine(scheduledRunGame(0.01f));
		currentState = GameState.PLAYING;
	}
	
	private bool inputEnabled = true;
	
	public bool IsInputEnabled{
		get { return inputEnabled; }
	}
	
	public void EnableInput(){
		inputEnabled = true;
		UIManager.instance.myBlockInput = false;
	}
	
	public void DisableInput(){
		// This sets both the local flag and the UI-wide block, so menus ignore input as well while
		// a transition runs.
		inputEnabled = false;
		UIManager.instance.myBlockInput = true;
	}
	
	protected INetworkClient networkClient;
	public void SetNetworkClient(INetworkClient client){
		networkClient = client;
	}
}
