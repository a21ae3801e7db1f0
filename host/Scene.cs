using System;
using System.Collections.Generic;
using PathologicalGames;
using TeamUtility.IO;
using UnityEngine;

/// <summary>
/// The game's scene, built in code as Unity would load it: named blank placeholders (no art) with
/// the inspector fields wired, the prefabs the shop hands out and the key bindings. Each object's
/// name says where it sits ("Screen/Part"); a text shadow is the text mesh itself.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Clock geometry: player locations at (+-Corner, +-Corner) around the clock centre, each hand's
	/// blade at the locations' distance along the hand (local +y, 12 o'clock at rotation 0).
	/// </summary>
	const float Corner = 1f;
	/// <summary>
	/// Each blade's trigger circle sits at the hand's tip.
	/// </summary>
	const float BladeRadius = 0.25f;
	/// <summary>
	/// Shared by the fly's circle and the star's trigger.
	/// </summary>
	const float FlyRadius = 0.25f;
	/// <summary>
	/// Fly cells, fly prefabs and avatars number 0 to 15. Fly cell 12 is used as Back's up
	/// neighbour, so this must stay above 12.
	/// </summary>
	const int Flies = 16;
	/// <summary>
	/// The hats tab is a grid of three-high columns whose arrows stop at every column but the first
	/// and last, so it takes more than three columns for left and right to move along it.
	/// </summary>
	const int Hats = 12;
	const int Clocks = 6;
	/// <summary>
	/// Round labels and objects are numbered 1 to Rounds.
	/// </summary>
	const int Rounds = 9;

	/// <summary>
	/// Every scene object and prefab by its full name. Register keeps names unique, so Find has one
	/// answer.
	/// </summary>
	static Dictionary<string, GameObject> named;
	static GameObject splat, handSplat, handTrace;
	static GameEngine engine;
	static Transform guiRoot;
	static GUIController gui;
	static SplitSelectScreen splitScreen;
	static Camera guiCamera;
	static FocusedButton statsButton, achievementsButton;

	/// <summary>
	/// Clears the previous scene and builds this one; every object gets its Awake once the whole
	/// scene is built, SteamManager's last.
	/// </summary>
	public static void Build()
	{
		Engine.BeginSceneLoad();
		named = new Dictionary<string, GameObject>();
		Bindings();
		// Made first, so its behaviour updates before the GUI's.
		engine = Make<GameEngine>("GameEngine", null);
		// The GUI camera ends at (0, 100, -10); at orthographic size 5 it covers y from 95 to 105,
		// well away from the game at the origin.
		guiRoot = Obj("GUI", null, new Vector3(0f, 100f, 0f)).transform;
		// Behaviours update in the order their objects were made. The split select screen reads
		// each player's keys before GUIController reads the menu keys of all players, so it comes
		// first.
		splitScreen = Make<SplitSelectScreen>("SplitSelect", guiRoot);
		gui = Make<GUIController>("GUIController", guiRoot);
		BuildEngine();
		BuildMenus();
		BuildGame();
		BuildOnline();
		BuildShop();
		Make<UIManager>("UIManager", null);
		// Takes its pool name from GameEngine.starsPool, so the two cannot differ.
		Make<SpawnPool>("Stars", null).poolName = GameEngine.starsPool;
		Make<SteamPlatform>("SteamPlatform", null);
		// Made last, so its Awake comes after every other object's.
		Make<SteamManager>("SteamManager", null);
		// Awake runs here, after every inspector field above has been wired.
		Engine.EndSceneLoad();
	}

	/// <summary>The scene object or prefab of that name, or null.</summary>
	public static GameObject Find(string name)
	{
		GameObject go;
		// Null before the first Build as well as for unknown names.
		return named != null && named.TryGetValue(name, out go) ? go : null;
	}

	/// <summary>
	/// A mouse click as a player makes it: the mouse moves (so the game shows the cursor again),
	/// one frame runs, then EZ GUI clicks the button. False when the button is not on screen or UI
	/// input is blocked.
	/// </summary>
	public static bool Click(GameObject button, float deltaTime)
	{
		Vector3 mouse = Input.mousePosition;
		// Each click moves the mouse 50 px right at half height, wrapping at the screen width:
		// with width 800, x 780 goes to 30.
		Input.mousePosition = new Vector3((mouse.x + 50f) % UnityEngine.Screen.width, UnityEngine.Screen.height / 2f, 0f);
		// The frame runs before the click, so the game sees the mouse move first.
		Engine.Frame(deltaTime);
		return OnScreen(button) && UIManager.instance.Click(button);
	}

	/// <summary>
	/// A button the mouse can reach: active, and not on a panel that has been dismissed.
	/// </summary>
	static bool OnScreen(GameObject button)
	{
		if (!button.activeInHierarchy) return false;
		// Starts at the button itself, so a hidden UIPanel on the button or on any parent hides
		// it.
		for (Transform t = button.transform; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null && !panel.IsShown) return false;
		}
		return true;
	}

	static void Bindings()
	{
		// Players One and Two each have keys of their own. Player Four has the arrows, Return,
		// Escape and Space.
		Bind(PlayerID.Four, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Escape, KeyCode.Space);
		Bind(PlayerID.One, KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.S, KeyCode.LeftShift, KeyCode.Tab, KeyCode.LeftControl);
		Bind(PlayerID.Two, KeyCode.L, KeyCode.J, KeyCode.I, KeyCode.K, KeyCode.RightShift, KeyCode.Backspace, KeyCode.RightControl);
	}

	static void Bind(PlayerID player, KeyCode right, KeyCode left, KeyCode up, KeyCode down, KeyCode submit, KeyCode cancel, KeyCode jump)
	{
		InputManager.SetBinding(player, "Horizontal", right, left);
		InputManager.SetBinding(player, "Vertical", up, down);
		InputManager.SetBinding(player, "Submit", submit);
		InputManager.SetBinding(player, "Cancel", cancel);
		InputManager.SetBinding(player, "Jump", jump);
	}

	// --- the engine, its sounds and cameras ---

	static void BuildEngine()
	{
		// The engine's own unnamed source, apart from the named children below.
		engine.gameObject.AddComponent<AudioSource>();
		engine.musicSource = Make<AudioSource>("GameEngine/Music", engine.transform);
		engine.guiSoundsSource = Make<AudioSource>("GameEngine/GuiSounds", engine.transform);
		// Four sources each, to match the four jump and splat clips (Jump1 to Jump4 and so on).
		engine.jumpAudioSrc = Sources("GameEngine/Jump", 4);
		engine.splatAudioSrc = Sources("GameEngine/Splat", 4);
		engine.scoreSource = Sources("GameEngine/Score", 4);
		engine.jumpClips = Clips("Jump", 4);
		engine.splatClips = Clips("Splat", 4);
		engine.plateClip = Clip("Plate");
		engine.clock = Clip("Clock");
		engine.menuMusic = Clip("MenuMusic");
		engine.gameMusic = Clip("GameMusic");
		engine.errorMusic = Clip("ErrorMusic");
		engine.recordClip = Clip("Record");
		engine.click = Clip("Click");
		engine.back = Clip("Back");
		engine.buy = Clip("Buy");
		engine.bestScoreClip = Clip("BestScore");
		engine.animatedCamera = Make<Camera>("GameCamera", null, new Vector3(0f, 0f, -10f));
		engine.shakeCamera = engine.animatedCamera.gameObject.AddComponent<ShakeCamera>();
		guiCamera = Make<Camera>("GUI/Camera", guiRoot, new Vector3(0f, 0f, -10f));
		guiCamera.orthographicSize = 5f;
		// The game and GUI cameras both go in this list.
		engine.cameraToApply = new Camera[] { engine.animatedCamera, guiCamera };
		engine.socialHandler = Make<SocialHandler>("GameEngine/Social", engine.transform);
		engine.guiController = gui;
	}

	// --- menus: main, multiplayer, options, help, statistics, leaderboards ---

	static void BuildMenus()
	{
		Transform t = guiRoot;
		// Sized by ScreenType's value count and indexed by (int)type in AsScreen, so the values
		// must run 0 to count - 1.
		gui.screens = new GameScreen[Enum.GetValues(typeof(ScreenType)).Length];
		gui.blackPanel = Panel("Black", t);
		gui.menuBackground = Panel("MenuBackground", t);
		gui.logoPanel = Panel("Logo", t);
		gui.tapPanel = Panel("TapHint", t);
		gui.statsButtonsPanel = Panel("StatsButtons", t);
		Make<EZScreenPlacement>("StatsButtons/Placement", gui.statsButtonsPanel.transform);
		gui.menuAvatar = MenuAvatar();

		MainScreen main = AsScreen(Make<MainScreen>("MainScreen", t), ScreenType.MAIN_SCREEN);
		engine.mainScreen = main;
		statsButton = Button("StatsButtons/Statistics", gui.statsButtonsPanel, main, "OnStatistics");
		achievementsButton = Button("StatsButtons/Achievements", gui.statsButtonsPanel, main, "OnLeadearboards");
		Link(statsButton, Direction.RIGHT, achievementsButton);
		FocusedButton single = Button("MainScreen/SinglePlayer", main, main, "OnSinglePlayer");
		FocusedButton multi = Button("MainScreen/Multiplayer", main, main, "OnMultiplayer");
		FocusedButton options = Button("MainScreen/Options", main, main, "OnOptions");
		FocusedButton help = Button("MainScreen/Help", main, main, "OnHelp");
		FocusedButton exit = Button("MainScreen/Exit", main, main, "OnExit");
		FocusedButton shop = Button("MainScreen/Shop", main, engine, "showShop");
		FocusedButton hats = Button("MainScreen/Hats", main, engine, "showHats");
		FocusedButton clocks = Button("MainScreen/Clocks", main, engine, "showClocks");
		Column(single, multi, options, help, exit, shop, hats, clocks);
		// These links go one way only. Right from these buttons reaches Statistics, but its left
		// is never set back, since every screen shares it.
		exit.rightButton = statsButton;
		shop.rightButton = statsButton;
		hats.rightButton = statsButton;
		clocks.rightButton = statsButton;
		// The shared Statistics and Achievements buttons go in each screen's list.
		main.buttons = List(single, multi, options, help, exit, statsButton, achievementsButton, shop, hats, clocks);
		main.statsButton = statsButton;
		gui.mainScreenHeroPosition = Obj("MainScreen/HeroPosition", main.transform, new Vector3(3f, 0f, 0f)).transform;

		MultiMenuScreen menu = AsScreen(Make<MultiMenuScreen>("MultiMenu", t), ScreenType.MULTI_MENU_SCREEN);
		FocusedButton split = Button("MultiMenu/SplitScreen", menu, menu, "OnSplitScreen");
		FocusedButton search = Button("MultiMenu/SearchGames", menu, menu, "OnSearchGames");
		FocusedButton invite = Button("MultiMenu/InviteFriend", menu, menu, "OnInviteFriend");
		FocusedButton create = Button("MultiMenu/CreateGame", menu, menu, "OnCreateGame");
		FocusedButton back = Button("MultiMenu/Back", menu, menu, "OnBack");
		Column(split, search, invite, create, back);
		back.rightButton = statsButton;
		menu.buttons = List(split, search, invite, create, back, statsButton, achievementsButton);
		menu.statsButton = statsButton;

		BuildOptions();

		HelpPanel helpScreen = AsScreen(Make<HelpPanel>("Help", t), ScreenType.HELP);
		back = Button("Help/Back", helpScreen, helpScreen, "OnBack");
		back.rightButton = statsButton;
		helpScreen.buttons = List(back, statsButton, achievementsButton);
		helpScreen.statsButton = statsButton;
		helpScreen.player1_sheme = new GameObject[] { Obj("Help/PlayerOneKeyboard", helpScreen.transform), Obj("Help/PlayerOnePad", helpScreen.transform) };
		helpScreen.player2_sheme = new GameObject[] { Obj("Help/PlayerTwoKeyboard", helpScreen.transform), Obj("Help/PlayerTwoPad", helpScreen.transform) };

		StatisticsPanel stats = AsScreen(Make<StatisticsPanel>("Statistics", t), ScreenType.STATISTICS);
		back = Button("Statistics/Back", stats, stats, "OnBack");
		back.rightButton = statsButton;
		stats.buttons = List(back, statsButton, achievementsButton);
		stats.statsButton = statsButton;
		// One text per StatisticID. The cast names each one after its member, as "Statistics/Your"
		// plus the member's name.
		stats.localStats = new ShadowText[(int)StatisticID.Count];
		stats.globalStats = new ShadowText[(int)StatisticID.Count];
		for (int i = 0; i < stats.localStats.Length; i++)
		{
			stats.localStats[i] = Text("Statistics/Your" + (StatisticID)i, stats.transform);
			stats.globalStats[i] = Text("Statistics/Global" + (StatisticID)i, stats.transform);
		}

		LeaderboardsPanel boards = AsScreen(Make<LeaderboardsPanel>("Leaderboards", t), ScreenType.LEADERBOARDS);
		back = Button("Leaderboards/Back", boards, boards, "OnBack");
		back.rightButton = statsButton;
		boards.buttons = List(back, statsButton, achievementsButton);
		boards.statsButton = statsButton;

		// Not a GameScreen slot: it gets its panel here instead of through AsScreen and goes to
		// gui.pausePanel.
		GameScreen pause = Make<GameScreen>("Pause", t);
		pause.panels = new UIPanel[] { pause.gameObject.AddComponent<UIPanel>() };
		FocusedButton resume = Button("Pause/Resume", pause, engine, "resume");
		FocusedButton home = Button("Pause/Home", pause, engine, "backHomeFromPause");
		Column(resume, home);
		pause.buttons = List(resume, home);
		gui.pausePanel = pause;
	}

	static MenuAvatarPanel MenuAvatar()
	{
		MenuAvatarPanel avatar = Avatar<MenuAvatarPanel>("MenuAvatar", guiRoot);
		avatar.notYetText = Obj("MenuAvatar/RankNotYet", avatar.avatarParent.transform);
		avatar.bkgTransform = Obj("MenuAvatar/Background", avatar.avatarParent.transform).transform;
		// On the menus from the start; the game brings it back in when a round ends.
		avatar.avatarPanel.BringIn();
		return avatar;
	}

	/// <summary>
	/// The parts that the menu avatar and the online avatars share.
	/// </summary>
	static T Avatar<T>(string name, Transform parent) where T : AvatarPanel
	{
		T avatar = Make<T>(name, parent);
		avatar.avatarPanel = avatar.gameObject.AddComponent<UIPanel>();
		avatar.avatarParent = Obj(name + "/Avatar", avatar.transform);
		Transform p = avatar.avatarParent.transform;
		avatar.avatarRenderer = Make<MeshRenderer>(name + "/Picture", p);
		avatar.avatarName = Text(name + "/Name", p);
		avatar.avatarLevel = Text(name + "/Level", p);
		avatar.avatarSkill = Text(name + "/Skill", p);
		avatar.avatarRank = Text(name + "/Rank", p);
		avatar.borderSprite = Make<PackedSprite>(name + "/Border", p);
		avatar.avatarDefaultTex = Picture(name + "/DefaultPicture");
		return avatar;
	}

	static void BuildOptions()
	{
		OptionsScreen o = AsScreen(Make<OptionsScreen>("Options", guiRoot), ScreenType.SETTING_SCREEN);
		gui.optionsScreen = o;
		FocusedButton prev = Button("Options/PrevResolution", o, o, "OnPrevResolution");
		FocusedButton next = Button("Options/NextResolution", o, o, "OnNextResolution");
		FocusedButton windowed = Button("Options/Windowed", o, o, "OnSwitchWindowed");
		FocusedButton music = Button("Options/Music", o, o, "OnSwitchMusic");
		FocusedButton sound = Button("Options/Sound", o, o, "OnSwitchSFX");
		FocusedButton reset = Button("Options/ResetStats", o, o, "OnResetStats");
		FocusedButton apply = Button("Options/Apply", o, o, "OnApply");
		FocusedButton back = Button("Options/Back", o, o, "OnBack");
		Link(prev, Direction.RIGHT, next);
		Link(prev, Direction.DOWN, windowed);
		// One way: down from Next reaches Windowed, but up from Windowed goes to Prev.
		next.downButton = windowed;
		Column(windowed, music, sound, reset, apply);
		Link(apply, Direction.RIGHT, back);
		// One way, past Apply, which sits on Back's left.
		back.upButton = reset;
		back.rightButton = statsButton;
		o.windowedSwitch = Switch(windowed);
		o.musicSwitch = Switch(music);
		o.sfxSwitch = Switch(sound);
		TextMesh resolution = Make<TextMesh>("Options/Resolution", o.transform);
		resolution.gameObject.AddComponent<MeshRenderer>();
		// One mesh in both slots, as Text does for its shadow.
		o.resolutionLabel = new TextMesh[] { resolution, resolution };

		ApplyScreen applyScreen = Make<ApplyScreen>("Options/ApplyPopup", o.transform);
		applyScreen.optionsScreen = o;
		// The popup's window starts inactive.
		applyScreen.parentObj = Obj("Options/ApplyPopup/Window", applyScreen.transform, Vector3.zero, false);
		TextMesh countdown = Make<TextMesh>("Options/ApplyPopup/Countdown", applyScreen.parentObj.transform);
		applyScreen.resetInText = new TextMesh[] { countdown, countdown };
		// Revert and Keep call the options screen's methods, not the popup's.
		FocusedButton revert = Button("Options/ApplyPopup/Revert", applyScreen.parentObj.transform, o, "OnApplyNo");
		FocusedButton keep = Button("Options/ApplyPopup/Keep", applyScreen.parentObj.transform, o, "OnApplyYes");
		Link(revert, Direction.RIGHT, keep);
		applyScreen.buttons = new FocusedButton[] { revert, keep };
		o.applyScreen = applyScreen;

		ResetStatsPanel resetPanel = Make<ResetStatsPanel>("Options/ResetPopup", o.transform);
		resetPanel.optionsScreen = o;
		resetPanel.parentObj = Obj("Options/ResetPopup/Window", resetPanel.transform, Vector3.zero, false);
		FocusedButton no = Button("Options/ResetPopup/No", resetPanel.parentObj.transform, resetPanel, "OnNo");
		FocusedButton yes = Button("Options/ResetPopup/Yes", resetPanel.parentObj.transform, resetPanel, "OnYes");
		Link(no, Direction.RIGHT, yes);
		resetPanel.buttons = new FocusedButton[] { no, yes };
		o.resetStatsPanel = resetPanel;

		// The popups' buttons are in the options screen's list too.
		o.buttons = List(prev, next, windowed, music, sound, reset, apply, back, statsButton, achievementsButton, revert, keep, no, yes);
		o.statsButton = statsButton;
	}

	static SwitchButton Switch(FocusedButton button)
	{
		SwitchButton s = button.gameObject.AddComponent<SwitchButton>();
		s.onButton = Obj(button.name + "/On", button.transform);
		s.offButton = Obj(button.name + "/Off", button.transform);
		return s;
	}

	// --- play: fly select, split select, in-game, warm-up, end screens, counters ---

	static void BuildGame()
	{
		Transform t = guiRoot;
		SingleSelectScreen single = AsScreen(Make<SingleSelectScreen>("SingleSelect", t), ScreenType.SINGLEPLAYER_SELECT);
		FocusedButton ready = Button("SingleSelect/Ready", single, single, "OnReady");
		FocusedButton back = Button("SingleSelect/Back", single, single, "OnBack");
		single.flyItems = FlyGrid("SingleSelect", single, false);
		Link(ready, Direction.RIGHT, single.flyItems[0].focusedButton);
		Link(ready, Direction.DOWN, back);
		// Overrides Back's up neighbour, which the Link above set to Ready; up from Back reaches
		// fly 12 while down from Ready still reaches Back.
		back.upButton = single.flyItems[12].focusedButton;
		single.buttons = List(ready, back);
		// The fly cells come after Ready and Back in the list.
		foreach (FlySelectionItem item in single.flyItems) single.buttons.Add(item.focusedButton);
		single.flyPreviewTransform = Obj("SingleSelect/Preview", single.transform).transform;
		single.flyPanelObj = Obj("SingleSelect/ChosenFly", single.transform);
		single.randomObj = Obj("SingleSelect/RandomFly", single.transform);
		single.levelProgressBar = Progress("SingleSelect/Level", single.transform);

		// Made early in Build for update order; here it is only wired and registered as a screen.
		SplitSelectScreen split = AsScreen(splitScreen, ScreenType.SPLIT_SELECT);
		back = Button("SplitSelect/Back", split, split, "OnBack");
		split.buttons = List(back);
		split.splitFlyPreview = new SplitScreenFlyPreview[] { SplitPreview("SplitSelect/PlayerOne", split, PlayerID.One), SplitPreview("SplitSelect/PlayerTwo", split, PlayerID.Two) };

		InGameScreen inGame = AsScreen(Make<InGameScreen>("InGame", t), ScreenType.IN_GAME);
		// Stays empty: the pause button below is made but never listed.
		inGame.buttons = new List<FocusedButton>();
		Button("InGame/Pause", inGame, engine, "pause").dontNavigate = true;
		inGame.playerWinsCounter = new PlayerWinsCounter[4];
		for (int i = 0; i < 4; i++) inGame.playerWinsCounter[i] = Wins("InGame/Player" + (i + 1) + "Wins", inGame.transform);
		inGame.localPlayerAvatars = new LocalPlayerAvatar[] { LocalAvatar("InGame/PlayerOneAvatar", inGame.transform), LocalAvatar("InGame/PlayerTwoAvatar", inGame.transform) };
		gui.inGameScreen = inGame;
		gui.scoreCounter = new ScoreCounter[4];
		for (int i = 0; i < 4; i++) gui.scoreCounter[i] = Counter("InGame/Player" + (i + 1) + "Score", inGame.transform);

		WarmupPanel warmup = Make<WarmupPanel>("Warmup", t);
		warmup.thisPanel = warmup.gameObject.AddComponent<UIPanel>();
		warmup.counterPanel = Panel("Warmup/Countdown", warmup.transform);
		warmup.roundPanel = Panel("Warmup/Round", warmup.transform);
		warmup.blackPanel = Panel("Warmup/Black", warmup.transform);
		// Index 0 shows 3, index 3 shows GO.
		warmup.countNumbers = new GameObject[] { Label("Warmup/Countdown/3", warmup.counterPanel.transform, "3"),
			Label("Warmup/Countdown/2", warmup.counterPanel.transform, "2"), Label("Warmup/Countdown/1", warmup.counterPanel.transform, "1"),
			Label("Warmup/Countdown/Go", warmup.counterPanel.transform, "GO") };
		// The prefix ends in "/", giving "Warmup/Round/1" to "Warmup/Round/9"; index 0 is round 1.
		warmup.roundNumbers = RoundLabels("Warmup/Round/", warmup.roundPanel.transform);
		warmup.countClip = Clip("Count");
		warmup.goClip = Clip("Go");
		warmup.audioSource = warmup.gameObject.AddComponent<AudioSource>();
		engine.warmUpPanel = warmup;

		EndScreen end = AsScreen(Make<EndScreen>("EndScreen", t), ScreenType.END_SCREEN);
		FocusedButton play = Button("EndScreen/Play", end, end, "OnPlay");
		FocusedButton quit = Button("EndScreen/Quit", end, end, "OnQuit");
		Link(play, Direction.RIGHT, quit);
		end.buttons = List(play, quit);
		end.levelProgressBar = Progress("EndScreen/Level", end.transform);
		end.scoreCounter = Counter("EndScreen/Score", end.transform);
		end.newRecord = Obj("EndScreen/NewRecord", end.transform, Vector3.zero, false);
		end.scoreSource = end.gameObject.AddComponent<AudioSource>();
		end.bestScoreText = Make<SpriteText>("EndScreen/Best", end.transform);
		gui.endScreen = end;

		LocalEndScreen local = AsScreen(Make<LocalEndScreen>("LocalEnd", t), ScreenType.LOCAL_END_SCREEN);
		local.buttons = EndButtons("LocalEnd", local);
		local.resultPlayerLabel = new ResultPlayerLabel[] { Result("LocalEnd/First", local.transform), Result("LocalEnd/Second", local.transform) };
		local.levelProgressBar = Progress("LocalEnd/Level", local.transform);
		local.resultObj = Label("LocalEnd/MatchResult", local.transform, "MATCH OVER");
		local.roundObj = Obj("LocalEnd/RoundResult", local.transform);
		// No slash here: "LocalEnd/RoundResult/Round1" and so on.
		local.roundNumber = RoundLabels("LocalEnd/RoundResult/Round", local.roundObj.transform);
		gui.localEndScreen = local;
	}

	static List<FocusedButton> EndButtons(string name, GameScreen screen)
	{
		FocusedButton next = Button(name + "/NextRound", screen, screen, "OnPlay");
		FocusedButton rematch = Button(name + "/Rematch", screen, screen, "OnRematch");
		FocusedButton quit = Button(name + "/Quit", screen, screen, "OnQuit");
		Link(next, Direction.RIGHT, quit);
		// One way: left from Quit goes to Next Round.
		rematch.rightButton = quit;
		return List(next, rematch, quit);
	}

	/// <summary>The 16 fly cells of a select screen, linked by the screen itself when shown.</summary>
	static List<FlySelectionItem> FlyGrid(string screen, GameScreen owner, bool online)
	{
		List<FlySelectionItem> items = new List<FlySelectionItem>();
		for (int i = 0; i < Flies; i++)
		{
			// Two digits: Fly00 to Fly15. The screen prefix keeps these apart from the fly prefabs
			// of the same number.
			string name = screen + "/Fly" + i.ToString("00");
			FocusedButton button = Button(name, owner, null, "OnSelected");
			FlySelectionItem item = button.gameObject.AddComponent<FlySelectionItem>();
			// The target is set only now, since the item lives on the button made just above.
			button.button.scriptWithMethodToInvoke = item;
			item.isOnline = online;
			item.focusedButton = button;
			item.notUnlockedObj = Obj(name + "/Locked", button.transform);
			item.notUnlockedObj.AddComponent<Animator>();
			item.heroObj = Obj(name + "/Fly", button.transform);
			item.newObj = Obj(name + "/New", button.transform);
			item.focusObj = Obj(name + "/Chosen", button.transform);
			items.Add(item);
		}
		return items;
	}

	static SplitScreenFlyPreview SplitPreview(string name, SplitSelectScreen screen, PlayerID player)
	{
		SplitScreenFlyPreview preview = Make<SplitScreenFlyPreview>(name, screen.transform);
		Transform p = preview.transform;
		preview.playerId = player;
		UIPanel prevPanel = Panel(name + "/PrevArrow", p);
		UIPanel nextPanel = Panel(name + "/NextArrow", p);
		Button(name + "/Prev", prevPanel, preview, "OnPrevFly");
		Button(name + "/Next", nextPanel, preview, "OnNextFly");
		FocusedButton ready = Button(name + "/Ready", preview, preview, "OnReady");
		// Covers Prev, Next and Ready; true also takes inactive children.
		foreach (FocusedButton b in preview.GetComponentsInChildren<FocusedButton>(true)) b.dontNavigate = true;
		preview.buttonPanels = new UIPanel[] { prevPanel, nextPanel };
		preview.readyButton = ready.gameObject;
		preview.readyTextObj = Obj(name + "/IsReady", p);
		preview.flyPreviewTransform = Obj(name + "/Preview", p).transform;
		preview.flyPanelObj = Obj(name + "/ChosenFly", p);
		preview.randomObj = Obj(name + "/RandomFly", p);
		return preview;
	}

	static LevelProgressBar Progress(string name, Transform parent)
	{
		LevelProgressBar bar = Make<LevelProgressBar>(name, parent);
		bar.progressBar = bar.gameObject.AddComponent<UIProgressBar>();
		// One hidden object per level, NextFly0 to NextFly(MaxLevel - 1).
		bar.nextItemSprites = Objects(name + "/NextFly", bar.transform, SaveManager.MaxLevel, 0);
		bar.nextLevelText = Make<TextMesh>(name + "/Next", bar.transform);
		bar.currentLevelText = Text(name + "/Current", bar.transform);
		return bar;
	}

	/// <summary>A score of three flip digits, lowest first; each digit shows one of ten numbers.</summary>
	static ScoreCounter Counter(string name, Transform parent)
	{
		ScoreCounter counter = Make<ScoreCounter>(name, parent);
		// A score of 47 shows 7 in digit 0, 4 in digit 1 and 0 in digit 2.
		counter.scores = new ScoreGUI[3];
		for (int d = 0; d < counter.scores.Length; d++)
		{
			ScoreGUI digit = Make<ScoreGUI>(name + "/Digit" + d, counter.transform);
			// Index n holds the plates for the number n.
			digit.numbers = new SingleNumber[10];
			for (int n = 0; n < 10; n++)
			{
				SingleNumber number = Make<SingleNumber>(digit.name + "/" + n, digit.transform);
				number.topPlate = Make<Plate>(number.name + "/Top", number.transform);
				number.bottomPlate = Make<Plate>(number.name + "/Bottom", number.transform);
				digit.numbers[n] = number;
			}
			counter.scores[d] = digit;
		}
		return counter;
	}

	static PlayerWinsCounter Wins(string name, Transform parent)
	{
		PlayerWinsCounter wins = Make<PlayerWinsCounter>(name, parent);
		wins.winProgressBar = wins.gameObject.AddComponent<UIProgressBar>();
		wins.cupSwitchers = new SwitchButton[3];
		for (int i = 0; i < 3; i++)
		{
			SwitchButton cup = Make<SwitchButton>(name + "/Cup" + (i + 1), wins.transform);
			cup.onButton = Label(cup.name + "/Won", cup.transform, "WON");
			cup.offButton = Obj(cup.name + "/Empty", cup.transform);
			wins.cupSwitchers[i] = cup;
		}
		return wins;
	}

	static LocalPlayerAvatar LocalAvatar(string name, Transform parent)
	{
		LocalPlayerAvatar avatar = Make<LocalPlayerAvatar>(name, parent);
		// One hidden object per fly, indexed by fly id.
		avatar.flyAvatars = Objects(name + "/Fly", avatar.transform, Flies, 0);
		avatar.playerNameText = Text(name + "/Name", avatar.transform);
		avatar.nameColors = new Color[] { new Color(1f, 0.8f, 0f, 1f), new Color(0f, 0.6f, 1f, 1f), new Color(0.2f, 0.8f, 0.2f, 1f), new Color(1f, 0.3f, 0.3f, 1f) };
		return avatar;
	}

	static ResultPlayerLabel Result(string name, Transform parent)
	{
		ResultPlayerLabel label = Make<ResultPlayerLabel>(name, parent);
		Transform p = label.transform;
		label.playerWinsCounter = Wins(name + "/Wins", p);
		label.localPlayerAvatar = LocalAvatar(name + "/LocalAvatar", p);
		// Each result label carries both a local and an online avatar.
		OnlinePlayerAvatar online = Make<OnlinePlayerAvatar>(name + "/OnlineAvatar", p);
		online.avatarRenderer = Make<MeshRenderer>(name + "/OnlineAvatar/Picture", online.transform);
		online.avatarName = Text(name + "/OnlineAvatar/Name", online.transform);
		online.avatarDefaultTex = Picture(name + "/OnlineAvatar/DefaultPicture");
		label.onlinePlayerAvatar = online;
		label.readyObj = Obj(name + "/Ready", p, Vector3.zero, false);
		label.localPlayerBkg = Obj(name + "/You", p);
		label.scoreLabel = Make<SpriteText>(name + "/Score", p);
		return label;
	}

	// --- online: select screen, end screen, status bars, timers, avatars, presentation ---

	static void BuildOnline()
	{
		Transform t = guiRoot;
		OnlineSelectScreen select = AsScreen(Make<OnlineSelectScreen>("OnlineSelect", t), ScreenType.ONLINE_SELECT);
		select.playerPanel = new OnlinePlayerPanel[4];
		for (int i = 0; i < 4; i++) select.playerPanel[i] = Make<OnlinePlayerPanel>("OnlineSelect/Player" + (i + 1), select.transform);
		// Ready and Play Now belong to player 1's panel; the other panels get plain objects below.
		FocusedButton ready = Button("OnlineSelect/Ready", select.playerPanel[0], select.playerPanel[0], "OnReady");
		FocusedButton back = Button("OnlineSelect/Back", select, select, "OnBack");
		FocusedButton playNow = Button("OnlineSelect/PlayNow", select.playerPanel[0], select, "OnPlayNow");
		select.flyItems = FlyGrid("OnlineSelect", select, true);
		FocusedButton firstFly = select.flyItems[0].focusedButton;
		Link(ready, Direction.RIGHT, firstFly);
		Link(ready, Direction.DOWN, back);
		playNow.rightButton = firstFly;
		Link(playNow, Direction.DOWN, back);
		playNow.upButton = ready;
		// Runs after both Links that set Back's up neighbour (to Ready, then to Play Now), so the
		// last one wins and up from Back goes to fly 12.
		back.upButton = select.flyItems[12].focusedButton;
		select.buttons = List(ready, back, playNow);
		foreach (FlySelectionItem item in select.flyItems) select.buttons.Add(item.focusedButton);
		select.levelProgressBar = Progress("OnlineSelect/Level", select.transform);
		for (int i = 0; i < 4; i++)
		{
			OnlinePlayerPanel panel = select.playerPanel[i];
			string name = panel.name;
			// Casts the panel index, so panel 0 gets PlayerID value 0.
			panel.playerId = (PlayerID)i;
			panel.readyButton = i == 0 ? ready.gameObject : Obj(name + "/ReadyButton", panel.transform);
			panel.playNowButton = i == 0 ? playNow.gameObject : Obj(name + "/PlayNowButton", panel.transform);
			panel.notReadyButton = Obj(name + "/NotReady", panel.transform);
			panel.lookingForLabel = Obj(name + "/Looking", panel.transform);
			panel.lookingText = Text(name + "/Looking/Text", panel.lookingForLabel.transform);
			panel.readyLabel = Obj(name + "/IsReady", panel.transform);
			panel.flyPreviewTransform = Obj(name + "/Preview", panel.transform).transform;
			panel.thisAudioSource = panel.gameObject.AddComponent<AudioSource>();
		}

		OnlineEndScreen end = AsScreen(Make<OnlineEndScreen>("OnlineEnd", t), ScreenType.MULTI_END_SCREEN);
		end.buttons = EndButtons("OnlineEnd", end);
		end.resultPlayerLabel = new ResultPlayerLabel[4];
		end.fakeObjs = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			end.resultPlayerLabel[i] = Result("OnlineEnd/Place" + (i + 1), end.transform);
			end.fakeObjs[i] = Obj("OnlineEnd/Place" + (i + 1) + "Empty", end.transform, Vector3.zero, false);
		}
		end.levelProgressBar = Progress("OnlineEnd/Level", end.transform);
		end.resultObj = Obj("OnlineEnd/MatchResult", end.transform);
		end.roundObj = Obj("OnlineEnd/RoundResult", end.transform);
		// Hidden objects Round1 to Round9 with no text, unlike the local end screen's labels.
		end.roundNumber = Objects("OnlineEnd/RoundResult/Round", end.roundObj.transform, Rounds, 1);
		RankChangePanel rank = Make<RankChangePanel>("OnlineEnd/RankChange", end.transform);
		rank.parentObj = Obj("OnlineEnd/RankChange/Window", rank.transform, Vector3.zero, false);
		rank.redColor = new Color(1f, 0.2f, 0.2f, 1f);
		rank.greenColor = new Color(0.2f, 1f, 0.2f, 1f);
		rank.rankText = Text("OnlineEnd/RankChange/Rank", rank.parentObj.transform);
		rank.skillText = Text("OnlineEnd/RankChange/Skill", rank.parentObj.transform);
		end.rankChangePanel = rank;
		gui.onlineEndScreen = end;

		AvatarsManager avatars = Make<AvatarsManager>("Avatars", t);
		avatars.borderColor = new Color[] { new Color(1f, 0.9f, 0f, 1f), new Color(1f, 0.2f, 0.2f, 1f), new Color(0.2f, 1f, 0.2f, 1f) };
		avatars.avatarPanel = new AvatarPanel[4];
		// Slot 0 is the menu avatar; slots 1 to 3 are Player2 to Player4.
		avatars.avatarPanel[0] = gui.menuAvatar;
		for (int i = 1; i < 4; i++)
		{
			OnlineAvatarPanel panel = Avatar<OnlineAvatarPanel>("Avatars/Player" + (i + 1), avatars.transform);
			panel.notYetText = Obj(panel.name + "/RankNotYet", panel.avatarParent.transform);
			panel.bkgTransform = Obj(panel.name + "/Background", panel.avatarParent.transform).transform;
			panel.avatarTransform = panel.avatarRenderer.transform;
			// True for Player2 and Player4 (i = 1 and 3).
			panel.isRightSide = i % 2 == 1;
			avatars.avatarPanel[i] = panel;
		}

		PresentationManager presentation = Make<PresentationManager>("Presentation", t);
		presentation.presentationPanel = new PresentationPanel[3];
		presentation.presentationObjs = new GameObject[3];
		presentation.heroPanels = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Player2 to Player4 for i from 0 to 2.
			string name = "Presentation/Player" + (i + 2);
			// The panel waits for the member's data while its info is hidden, so it stays active itself.
			PresentationPanel panel = Make<PresentationPanel>(name, presentation.transform);
			presentation.presentationObjs[i] = Obj(name + "/Info", panel.transform);
			panel.rankText = Text(name + "/Info/Rank", presentation.presentationObjs[i].transform);
			panel.winsText = Text(name + "/Info/Wins", presentation.presentationObjs[i].transform);
			panel.bestText = Text(name + "/Info/Best", presentation.presentationObjs[i].transform);
			presentation.presentationPanel[i] = panel;
			// No slash: "Presentation/Player2Hero" is a sibling of the panel, not inside it.
			presentation.heroPanels[i] = Obj(name + "Hero", presentation.transform);
		}

		MultiplayerManager manager = Make<MultiplayerManager>("Multiplayer", t);
		// Invite Friend makes a private lobby; its invite goes out once the lobby is entered.
		UIButton invite = Find("MultiMenu/InviteFriend").GetComponent<UIButton>();
		invite.scriptWithMethodToInvoke = manager;
		invite.methodToInvoke = "CreatePrivateLobby";
		manager.audioClips = new AudioClip[] { Clip("PlayerEntered"), Clip("PlayerLeft") };
		manager.screenStatusBar = StatusBar("Multiplayer/Status", manager.transform);
		StatusBarPanel bar = Make<StatusBarPanel>("StatusPanel", t);
		bar.thisPanel = bar.gameObject.AddComponent<UIPanel>();
		bar.blackPanel = Panel("StatusPanel/Black", bar.transform);
		bar.statusBar = StatusBar("StatusPanel/Status", bar.transform);
		bar.backButton = Button("StatusPanel/Back", bar, bar, "OnBack");
		manager.statusBarPanel = bar;
		LobbyTimerText timer = Make<LobbyTimerText>("LobbyTimer", t);
		timer.parentObj = Obj("LobbyTimer/Clock", timer.transform, Vector3.zero, false);
		timer.timerText = new ShadowText[] { Text("LobbyTimer/Seconds", timer.parentObj.transform), Text("LobbyTimer/Hundredths", timer.parentObj.transform) };
		manager.lobbyTimerText = new LobbyTimerText[] { timer };
	}

	static MultiplayerStatusBar StatusBar(string name, Transform parent)
	{
		MultiplayerStatusBar bar = Make<MultiplayerStatusBar>(name, parent);
		bar.statusMsg = Text(name + "/Message", bar.transform);
		bar.statusDots = Make<StatusDots>(name + "/Dots", bar.transform);
		bar.statusDots.dotsText = Text(name + "/Dots/Text", bar.statusDots.transform);
		// The dots start inactive.
		bar.statusDots.gameObject.SetActive(false);
		bar.progressBar = bar.gameObject.AddComponent<UIProgressBar>();
		return bar;
	}

	// --- the shop and the prefabs it hands out: flies, hats, clocks ---

	static void BuildShop()
	{
		ShopScreen shop = AsScreen(Make<ShopScreen>("Shop", guiRoot), ScreenType.SHOP_SCREEN);
		Transform t = shop.transform;
		engine.shopScreen = shop;
		// The shop hero stands at x -3, the main screen's at x 3.
		gui.itemScreenHeroPosition = Obj("Shop/HeroPosition", t, new Vector3(-3f, 0f, 0f)).transform;
		FocusedButton back = Button("Shop/Back", shop, engine, "backFromShop");
		FocusedButton select = Button("Shop/Select", shop, engine, "selectFocused");
		FocusedButton unlock = Button("Shop/Unlock", shop, engine, "unlockCurrentItemWithMoney");
		FocusedButton left = Button("Shop/ScrollLeft", shop, shop, "scrollLeft");
		FocusedButton right = Button("Shop/ScrollRight", shop, shop, "scrollRight");
		shop.buttons = List(back, select, unlock, left, right);
		shop.selectButton = select.gameObject;
		shop.unlockButton = unlock.gameObject;
		shop.selectedButton = Obj("Shop/Selected", t);
		shop.likeButton = Obj("Shop/Like", t);
		shop.unlockByVideo = Obj("Shop/UnlockByVideo", t);
		shop.itemsDescription = Obj("Shop/Description", t);
		Transform d = shop.itemsDescription.transform;
		shop.itemName = Make<SpriteText>("Shop/Description/Name", d);
		shop.itemPrize = Make<SpriteText>("Shop/Description/Stars", d);
		shop.itemScore = Make<SpriteText>("Shop/Description/Score", d);
		shop.hatPrice = Make<SpriteText>("Shop/Description/HatPrice", d);
		shop.unlockDesc = Obj("Shop/Description/Locked", d);
		shop.lockedPos = Obj("Shop/Description/LockedNamePosition", d).transform;
		shop.unlockedPos = Obj("Shop/Description/NamePosition", d).transform;
		shop.klodka = Obj("Shop/Description/Padlock", d).transform;
		shop.klodkaEnd = Obj("Shop/Description/Padlock/End", shop.klodka).transform;
		shop.normalHAtNamePos = Obj("Shop/Description/HatNamePosition", d).transform;
		shop.klodkaHat = Obj("Shop/Description/HatPadlock", d).transform;
		shop.klodkaHatEnd = Obj("Shop/Description/HatPadlock/End", shop.klodkaHat).transform;

		// These must exist before the flies are made, since Fly stores them.
		splat = Prefab("Splat");
		handSplat = Prefab("HandSplat");
		handTrace = Prefab("HandTrace");
		// One grid cell prefab serves both the flies and the hats tabs.
		GameObject gridCell = GridCell();
		GameObject listCell = Prefab("ShopCell");
		ShopUIObject cell = listCell.AddComponent<ShopUIObject>();
		cell.modelLocation = Obj("ShopCell/Model", listCell.transform).transform;
		GameObject arrow = Prefab("TutorialArrow");
		arrow.AddComponent<UIPanel>();
		Transform star = StarPrefab();

		shop.tabs = new TabSwitch[3];
		ShopItem[] flies = new ShopItem[Flies], hats = new ShopItem[Hats], clocks = new ShopItem[Clocks];
		for (int i = 0; i < Flies; i++) flies[i] = Item("Shop/FliesTab/Fly" + i.ToString("00"), i, ItemType.CHARACTER, Fly(i));
		for (int i = 0; i < Hats; i++) hats[i] = Item("Shop/HatsTab/Hat" + i, i, ItemType.ITEM, Hat(i));
		for (int i = 0; i < Clocks; i++) clocks[i] = Item("Shop/ClocksTab/Clock" + i, i, ItemType.BACKGROUND, Clock(i, arrow, star));
		// Each tab's index matches its slot in shop.tabs.
		shop.tabs[0] = Tab(shop, "Flies", 0, GridTab(shop, "Flies", flies, gridCell));
		shop.tabs[1] = Tab(shop, "Hats", 1, GridTab(shop, "Hats", hats, gridCell));
		shop.tabs[2] = Tab(shop, "Clocks", 2, RowTab<ScrollableShopTab>(shop, "Clocks", clocks, listCell));
	}

	static ShopItem Item(string name, int id, ItemType type, GameObject prefab)
	{
		// Made at the root; RowTab moves it under its tab.
		ShopItem item = Make<ShopItem>(name, null);
		item.itemId = id;
		item.itemType = type;
		item.playerPrefab = prefab;
		// For example "FLY03", "HAT5" or "CLOCK2".
		item.itemName = prefab.name.ToUpperInvariant();
		// Item 0 needs a score of 0, fly 15 needs 150.
		item.scoreToUnlock = 10 * id;
		item.unlockedObject = Obj(name + "/Unlocked", item.transform);
		item.lockedObject = Obj(name + "/Locked", item.transform);
		return item;
	}

	static TabSwitch Tab(ShopScreen shop, string name, int index, ShopTab tab)
	{
		// The target is set below, once the TabSwitch exists on this button.
		FocusedButton off = Button("Shop/" + name, shop, null, "setTab");
		TabSwitch s = off.gameObject.AddComponent<TabSwitch>();
		off.button.scriptWithMethodToInvoke = s;
		// Tab buttons follow the five shop buttons in the list, in tab order.
		shop.buttons.Add(off);
		s.tabIndex = index;
		s.offButton = off.gameObject;
		s.onButton = Obj("Shop/" + name + "Open", shop.transform);
		s.shopTab = tab;
		return s;
	}

	static T RowTab<T>(ShopScreen shop, string name, ShopItem[] items, GameObject cell) where T : ScrollableShopTab
	{
		T tab = Make<T>("Shop/" + name + "Tab", shop.transform);
		Transform p = tab.transform;
		tab.items = items;
		tab.itemDataPrefab = cell;
		tab.guiCamera = guiCamera;
		tab.scrollingContainer = Obj(tab.name + "/Items", p).transform;
		tab.scrollingStart = Obj(tab.name + "/Start", p).transform;
		tab.firstItemPosition = Obj(tab.name + "/First", p).transform;
		tab.nextItemPosition = Obj(tab.name + "/Next", p, new Vector3(2f, 0f, 0f)).transform;
		foreach (ShopItem item in items)
		{
			// Every item sits at the container's origin.
			item.transform.parent = tab.scrollingContainer;
			item.transform.localPosition = Vector3.zero;
		}
		return tab;
	}

	static ShopTab GridTab(ShopScreen shop, string name, ShopItem[] items, GameObject cell)
	{
		ScrollableGridTab tab = RowTab<ScrollableGridTab>(shop, name, items, cell);
		Transform p = tab.transform;
		tab.secondRowPos = Obj(tab.name + "/SecondRow", p, new Vector3(0f, -2f, 0f)).transform;
		tab.dotsParent = Obj(tab.name + "/Dots", p).transform;
		tab.leftArrow = Obj(tab.name + "/LeftArrow", p);
		tab.rightArrow = Obj(tab.name + "/RightArrow", p);
		// The tab's name with "Dot" added, as "Shop/FliesTabDot".
		GameObject dot = Prefab(tab.name + "Dot");
		Dot d = dot.AddComponent<Dot>();
		d.current = Obj(dot.name + "/Current", dot.transform);
		d.normal = Obj(dot.name + "/Normal", dot.transform);
		tab.dotPrefab = dot;
		return tab;
	}

	/// <summary>A shop grid cell; its looks follow GridItemState's order.</summary>
	static GameObject GridCell()
	{
		GameObject prefab = Prefab("ShopGridCell");
		ItemsGridObject cell = prefab.AddComponent<ItemsGridObject>();
		cell.modelLocation = Obj("ShopGridCell/Model", prefab.transform).transform;
		cell.stateObjects = new GameObject[4];
		// Children are named after GridItemState values 0 to 3, in that order.
		for (int i = 0; i < 4; i++) cell.stateObjects[i] = Obj("ShopGridCell/" + (GridItemState)i, prefab.transform);
		return prefab;
	}

	static Transform StarPrefab()
	{
		GameObject prefab = Prefab("Star");
		Star star = prefab.AddComponent<Star>();
		star.modelTransform = Obj("Star/Model", prefab.transform).transform;
		star.shadowTransform = Obj("Star/Shadow", prefab.transform).transform;
		GameObject body = Obj("Star/Body", prefab.transform);
		body.layer = GameEngine.LAYER_STAR;
		// A trigger as large as the fly's own circle.
		CircleCollider2D collider = body.AddComponent<CircleCollider2D>();
		collider.isTrigger = true;
		collider.radius = FlyRadius;
		star.collid = collider;
		star.audioSrc = prefab.AddComponent<AudioSource>();
		star.starClip = Clip("StarCollected");
		star.appearClip = Clip("StarAppears");
		star.animSprite = Make<PackedSprite>("Star/Sprite", star.modelTransform);
		star.animSprite.gameObject.AddComponent<MeshRenderer>();
		return prefab.transform;
	}

	/// <summary>
	/// A fly: the Player with its own circle (the hands' blades are the triggers that meet it), its
	/// model parts, hat location, shadow and the two wings it throws when it dies.
	/// </summary>
	static GameObject Fly(int id)
	{
		string n = "Fly" + id.ToString("00");
		GameObject root = Prefab(n);
		Player p = root.AddComponent<Player>();
		root.AddComponent<CircleCollider2D>().radius = FlyRadius;
		p.buzzSource = root.AddComponent<AudioSource>();
		p.buzzClip = Clip(n + "Buzz");
		p.jumpAnim = Make<Animator>(n + "/Jump", root.transform);
		p.topModel = Obj(n + "/Model", p.jumpAnim.transform);
		p.modelAnimation = p.topModel.AddComponent<Animator>();
		p.muchaGlowa = Obj(n + "/Head", p.topModel.transform).transform;
		p.czulki = Obj(n + "/Antennae", p.muchaGlowa);
		p.hatLocation = Obj(n + "/HatLocation", p.muchaGlowa, new Vector3(0f, 0.2f, 0f)).transform;
		p.ragdollElems = new Transform[] { Wing(n + "/LeftWing", p.topModel.transform), Wing(n + "/RightWing", p.topModel.transform) };
		// Starts inactive, 0.3 below the fly.
		p.bottomCollider = Obj(n + "/Ground", root.transform, new Vector3(0f, -0.3f, 0f), false).AddComponent<CircleCollider2D>();
		p.cienMuchy = Make<PackedSprite>(n + "/Shadow", root.transform);
		p.splatLoc = Obj(n + "/SplatLocation", root.transform).transform;
		p.muchaPanel = Make<UIPanel>(n + "/Panel", root.transform);
		p.splatPrefab = splat;
		p.traceSplatPrefab = handSplat;
		p.wskazowkaSlad = handTrace;
		return root;
	}

	/// <summary>A hat; a dying fly throws it like its wings, so it has a (resting) collider too.</summary>
	static GameObject Hat(int id)
	{
		GameObject hat = Prefab("Hat" + id);
		CircleCollider2D collider = hat.AddComponent<CircleCollider2D>();
		collider.radius = 0.1f;
		// Off until the fly dies.
		collider.enabled = false;
		return hat;
	}

	static Transform Wing(string name, Transform parent)
	{
		CircleCollider2D collider = Make<CircleCollider2D>(name, parent);
		collider.radius = 0.1f;
		collider.enabled = false;
		return collider.transform;
	}

	/// <summary>
	/// A clock, carried by the whole hand (the arm skins in hands[], one per light index): the face
	/// holds the four player locations and the two clock hands. Location i lies in the quarter that
	/// Player.GetQuarter numbers (i + 1) % 4 (bottom-left, bottom-right, top-right, top-left): the fly
	/// starts on the last location and a hop sends the quarter it leaves as the index of the
	/// location it heads to.
	/// </summary>
	static GameObject Clock(int id, GameObject arrow, Transform star)
	{
		string n = "Clock" + id;
		GameObject root = Prefab(n);
		Environment env = root.AddComponent<Environment>();
		Transform whole = Obj(n + "/WholeHand", root.transform).transform;
		env.wholeHand = whole;
		env.wholeHandDest = Obj(n + "/WholeHandDest", root.transform, new Vector3(0f, 0f, 1.1f)).transform;
		env.innerHand = Obj(n + "/InnerHand", whole).transform;
		env.innerHandDest = Obj(n + "/InnerHandDest", whole).transform;
		// Hidden Arm0 to Arm3.
		env.hands = Objects(n + "/Arm", whole, 4, 0);
		env.animatedPoint = Make<Animator>(n + "/FlyInPoint", whole);
		Transform face = Obj(n + "/Face", whole).transform;
		env.clockTransform = face;
		// From bottom-left counter-clockwise, at the corners of a square of side 2 * Corner.
		env.playerLocations = new Transform[] {
			Obj(n + "/Location0", face, new Vector3(-Corner, -Corner, 0f)).transform,
			Obj(n + "/Location1", face, new Vector3(Corner, -Corner, 0f)).transform,
			Obj(n + "/Location2", face, new Vector3(Corner, Corner, 0f)).transform,
			Obj(n + "/Location3", face, new Vector3(-Corner, Corner, 0f)).transform };
		// The minute hand's speed is 60, the hour hand's is 40.
		env.wskazowki = new Wskazowka[] { Hand(n + "/MinuteHand", face, 60f), Hand(n + "/HourHand", face, 40f) };
		env.zegarHandlers = new ZegarHandler[0];
		env.placeObjs = new GameObject[4];
		// Hidden Place1 to Place4.
		for (int i = 0; i < 4; i++) env.placeObjs[i] = Obj(n + "/Place" + (i + 1), root.transform, Vector3.zero, false);
		env.gameOverObj = Obj(n + "/GameOver", root.transform, Vector3.zero, false);
		env.gameOverPos = Obj(n + "/GameOverPosition", root.transform, new Vector3(0f, -10f, 1.1f)).transform;
		env.arrowPrefab = arrow;
		env.starPrefab = star;
		return root;
	}

	/// <summary>
	/// A clock hand pivoting at the clock centre, pointing along its local +y; its blade (a trigger
	/// circle on the obstacle layer) sits as far out as the player locations.
	/// </summary>
	static Wskazowka Hand(string name, Transform face, float speed)
	{
		// The distance from the centre to a corner location: with Corner 1, about 1.414. A blade
		// at this radius sweeps over all four locations.
		float length = Corner * (float)Math.Sqrt(2.0);
		// Slightly in front of the face, at z -0.1.
		Wskazowka hand = Make<Wskazowka>(name, face, new Vector3(0f, 0f, -0.1f));
		hand.rotateSpeed = speed;
		// The model is centred halfway out, at about 0.707.
		hand.wskazowkaModel = Obj(name + "/Model", hand.transform, new Vector3(0f, length / 2f, 0f)).transform;
		hand.cien = Obj(name + "/Shadow", hand.transform).transform;
		hand.bloodPlace = Obj(name + "/BloodPlace", hand.transform, new Vector3(0f, length, 0f)).transform;
		CircleCollider2D blade = Make<CircleCollider2D>(name + "/Blade", hand.transform, new Vector3(0f, length, 0f));
		blade.gameObject.layer = GameEngine.LAYER_OBSTACLE;
		blade.isTrigger = true;
		blade.radius = BladeRadius;
		return hand;
	}

	// --- building blocks ---

	static T AsScreen<T>(T screen, ScreenType type) where T : GameScreen
	{
		// One panel, on the screen object itself. A second screen of the same type replaces the
		// first in gui.screens.
		screen.panels = new UIPanel[] { screen.gameObject.AddComponent<UIPanel>() };
		gui.screens[(int)type] = screen;
		return screen;
	}

	/// <summary>
	/// A menu button: EZ GUI's button calling target's method when clicked, and the focusable
	/// entry around it, whose highlight is the panel "NAME/Focus".
	/// </summary>
	static FocusedButton Button(string name, Component parent, MonoBehaviour target, string method)
	{
		FocusedButton b = Make<FocusedButton>(name, parent.transform);
		b.button = b.gameObject.AddComponent<UIButton>();
		b.button.scriptWithMethodToInvoke = target;
		b.button.methodToInvoke = method;
		b.panel = Panel(name + "/Focus", b.transform);
		b.thisRenderer = new Renderer[] { b.gameObject.AddComponent<MeshRenderer>() };
		return b;
	}

	/// <summary>
	/// Neighbours both ways: to is right of (or below) from. FocusedButton.Awake makes the focus
	/// list from these links.
	/// </summary>
	static void Link(FocusedButton from, Direction dir, FocusedButton to)
	{
		// Anything but RIGHT links vertically.
		if (dir == Direction.RIGHT)
		{
			from.rightButton = to;
			to.leftButton = from;
		}
		else
		{
			from.downButton = to;
			to.upButton = from;
		}
	}

	static void Column(params FocusedButton[] buttons)
	{
		// Top to bottom. Fewer than two buttons make no links.
		for (int i = 1; i < buttons.Length; i++) Link(buttons[i - 1], Direction.DOWN, buttons[i]);
	}

	static List<FocusedButton> List(params FocusedButton[] buttons)
	{
		return new List<FocusedButton>(buttons);
	}

	/// <summary>A text with its shadow; the shadow is the text mesh itself (no art).</summary>
	static ShadowText Text(string name, Transform parent)
	{
		ShadowText text = Make<ShadowText>(name, parent);
		TextMesh mesh = text.gameObject.AddComponent<TextMesh>();
		text.gameObject.AddComponent<MeshRenderer>();
		text.textMeshes = new TextMesh[] { mesh, mesh };
		return text;
	}

	static UIPanel Panel(string name, Transform parent)
	{
		return Make<UIPanel>(name, parent);
	}

	static GameObject[] Objects(string prefix, Transform parent, int count, int first)
	{
		GameObject[] objects = new GameObject[count];
		// Hidden, named prefix plus number without a separator: ("Clock0/Arm", 4, 0) gives
		// Clock0/Arm0 to Clock0/Arm3.
		for (int i = 0; i < count; i++) objects[i] = Obj(prefix + (first + i), parent, Vector3.zero, false);
		return objects;
	}

	/// <summary>
	/// A picture of a word or number (no art): hidden, with a text mesh reading what it shows; the
	/// text prints when the picture is switched on.
	/// </summary>
	static GameObject Label(string name, Transform parent, string text)
	{
		GameObject go = Obj(name, parent, Vector3.zero, false);
		go.AddComponent<TextMesh>().text = text;
		return go;
	}

	static GameObject[] RoundLabels(string prefix, Transform parent)
	{
		GameObject[] labels = new GameObject[Rounds];
		for (int i = 0; i < Rounds; i++) labels[i] = Label(prefix + (i + 1), parent, "ROUND " + (i + 1));
		return labels;
	}

	static AudioSource[] Sources(string prefix, int count)
	{
		AudioSource[] sources = new AudioSource[count];
		for (int i = 0; i < count; i++) sources[i] = Make<AudioSource>(prefix + (i + 1), engine.transform);
		return sources;
	}

	static AudioClip[] Clips(string prefix, int count)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = Clip(prefix + (i + 1));
		return clips;
	}

	static AudioClip Clip(string name)
	{
		// A clip with a name and nothing else.
		return new AudioClip { name = name };
	}

	static Texture2D Picture(string name)
	{
		Texture2D texture = new Texture2D(64, 64, TextureFormat.RGBA32, false);
		texture.name = name;
		return texture;
	}

	static GameObject Prefab(string name)
	{
		GameObject go = Engine.Prefab(name);
		// Prefabs share the name space with scene objects, so neither can reuse a name.
		Register(go);
		return go;
	}

	static T Make<T>(string name, Transform parent) where T : Component
	{
		return Make<T>(name, parent, Vector3.zero);
	}

	static T Make<T>(string name, Transform parent, Vector3 position) where T : Component
	{
		// Each component gets an object of its own.
		return Obj(name, parent, position).AddComponent<T>();
	}

	static GameObject Obj(string name, Transform parent)
	{
		return Obj(name, parent, Vector3.zero);
	}

	/// <summary>A new object at that local position under the parent, active or not.</summary>
	static GameObject Obj(string name, Transform parent, Vector3 position, bool active = true)
	{
		GameObject go = new GameObject(name);
		Register(go);
		// With no parent the object stays at the scene root.
		if (parent != null) go.transform.parent = parent;
		// Set after parenting, so the position is relative to the parent. Rotation and scale reset
		// with it.
		go.transform.localPosition = position;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		// An active child still stays hidden under an inactive parent.
		go.SetActive(active);
		return go;
	}

	static void Register(GameObject go)
	{
		// Names are checked as given, whatever the parent, so each full "Screen/Part" name must be
		// unique.
		if (named.ContainsKey(go.name)) throw new InvalidOperationException("Two scene objects are named " + go.name);
		named[go.name] = go;
	}
}
