/*
 * Acts as the single menu controller that switches game screens, routes keyboard, gamepad and
 * mouse input to the active screen, and manages the menu hero previews, score counters and cursor
 * visibility. Awake publishes the instance as Instance and registers it with UIManager. screens is
 * indexed by (int)ScreenType, and currentScreen selects the screen that receives input. Update
 * polls input each frame outside gameplay, and the UI calls OnButtonOver, OnButtonOff,
 * OnButtonDown and OnButtonUp for mouse events. Mouse events count only while the cursor is
 * visible, and controller or keyboard navigation hides the cursor.
 */
using UnityEngine;
using System.Collections;

public class GUIController : MonoBehaviour, IGUIController
{
    public static GUIController Instance;
	protected bool tapVisible;
	public UIPanel tapPanel;
	
	public Transform mainScreenHeroPosition;
	protected GameObject mainScreenHero;
	protected Vector3 heroScale = new Vector3(6.0f, 6.0f, 1f);
	
	public Transform itemScreenHeroPosition;
	protected GameObject itemScreenHero;
	protected Vector3 heroItemScale = new Vector3(6.0f, 6.0f, 1f);
	
	/// <summary>
	/// Starts at ScreenType's default value until showState first changes it, and every screens
	/// lookup uses it as an index.
	/// </summary>
	protected ScreenType currentScreen;
	public GameScreen[] screens;
	public EndScreen endScreen;
	public LocalEndScreen localEndScreen;
	public OnlineEndScreen onlineEndScreen;
	public UIPanel blackPanel;
	public UIPanel menuBackground;
	protected bool menuBackgroundVisible = true;
	public GameScreen optionsScreen;
	public GameScreen pausePanel;
	public UIPanel logoPanel;
	public UIPanel statsButtonsPanel;
	public MenuAvatarPanel menuAvatar;
	public InGameScreen inGameScreen;
	public ScoreCounter[] scoreCounter;
	
	private void Awake()
    {
		Instance = this;
		UIManager.instance.guiInterface = this;
	}
	
	public void Initialize()
	{
		menuAvatar.Initialize();		
	}
	
	public void ShowMenuAvatar() 
	{
		menuAvatar.avatarPanel.BringIn();
	}
	
	public void HideMenuAvatar(bool hideNow = false) 
	{
		menuAvatar.avatarPanel.Dismiss();
	}
	
	public void ShowBlack()
	{
		blackPanel.BringIn();
	}
	
	public void HideBlack()
	{
		blackPanel.Dismiss();
	}
	
	/// <summary>
	/// Both coroutines start at once, so each delay counts from this call. For example,
	/// showBlack(0.5, 2) brings the panel in at 0.5 s and dismisses it at 2 s, and a hideTimeout
	/// shorter than time dismisses it before it appears.
	/// </summary>
	public void showBlack(float time, float hideTimeout)
	{
		StartCoroutine(scheduldedPanelShowHide(blackPanel, time, true));
		StartCoroutine(scheduldedPanelShowHide(blackPanel, hideTimeout, false));
	}
	
	public void playJump()
	{
		Player player = mainScreenHero.GetComponent<Player>();
		player.playJump();
	}
	
	/// <summary>
	/// Screens with a null entry in screens are skipped here and in every other screens lookup.
	/// </summary>
	public void HideCurrentScreen(bool hideNow = false)
	{
		if (screens[(int)currentScreen] != null)
		{
			screens[(int)currentScreen].hide(hideNow);
		}
	}
	
	public bool optionsOpened()
	{
		return optionsScreen.isVisible();
	}
	
	public void showOptions()
	{
		optionsScreen.show();
	}
	
	public void hideOptions()
	{
		optionsScreen.hide();
	}
	
	public ScreenType getCurrentState()
	{
		return currentScreen;
	}
	
	public void handlePressConfirm()
	{
		if (screens[(int)currentScreen] != null)
		{
			screens[(int)currentScreen].HandleSubmitPress();
		}
	}
	
	/// <summary>
	/// When the requested screen is already current nothing is hidden or shown. The IN_GAME branch
	/// below still runs and resets the counters.
	/// </summary>
	public void showState(ScreenType type, bool hideNow = false)
	{
		if (currentScreen != type)
		{
			// The in-game screen is not hidden when leaving it, so it stays up under menus until
			// HideInGamePanel is called.
			if (currentScreen != ScreenType.IN_GAME) 
			{
				if (screens[(int)currentScreen] != null)
				{
					screens[(int)currentScreen].hide(hideNow);
				}
			}
			currentScreen = type;			
			if (screens[(int)currentScreen] != null)
			{
				screens[(int)currentScreen].show();
			}
		}
		if(currentScreen == ScreenType.IN_GAME)
		{
			menuBackground.Dismiss();
			menuBackgroundVisible = false;
			SetUpCounters();
		}
	}
	
	public void HideInGamePanel()
	{
		if (screens[(int)ScreenType.IN_GAME] != null)
		{
			screens[(int)ScreenType.IN_GAME].hide();
		}		
	}
	
	public void UpdateInGamePanel(int count)
	{
		inGameScreen.UpdatePlayerWinsCounters(count);
	}
	
	/// <summary>
	/// Every counter except index 0 is deactivated first, and each mode then reactivates and places
	/// only the ones it uses. Local mode needs at least 2 counters and online mode at least 4,
	/// because it rescales indices 0 to 3 unconditionally.
	/// </summary>
	private void SetUpCounters()
	{
		for(int i = 1; i < scoreCounter.Length; i++)
		{
			scoreCounter[i].gameObject.SetActive(false);
		}
		switch(GameEngine.Instance.GameMode)
		{
			case GameMode.SinglePlayer:
			{
				scoreCounter[0].transform.localPosition = new Vector3(0.0f, -0.4f, -0.1f);
				scoreCounter[0].transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
				
			}break;
			case GameMode.MultiPlayer_Local:
			{
				scoreCounter[0].transform.localPosition = new Vector3(-4.0f, -7.0f, -0.1f);
				scoreCounter[1].gameObject.SetActive(true);
				scoreCounter[1].transform.localPosition = new Vector3(4.0f, -7.0f, -0.1f);
				scoreCounter[0].transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
				scoreCounter[1].transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
				
			}break;
			case GameMode.MultiPlayer_Online:
			{
				scoreCounter[0].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				scoreCounter[1].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				scoreCounter[2].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				scoreCounter[3].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				// With 3 or 4 online players the counters form a 2x2 grid at scale 1, with the
				// fourth only for 4 players. With 2 players they use the same two large bottom
				// slots as local mode.
				if(GameFactory.Instance.PlayersCount > 2)
				{
					scoreCounter[0].transform.localPosition = new Vector3(-3.25f, -3.6f, -0.1f);
					scoreCounter[1].gameObject.SetActive(true);
					scoreCounter[1].transform.localPosition = new Vector3(3.25f, -3.6f, -0.1f);
					scoreCounter[2].gameObject.SetActive(true);
					scoreCounter[2].transform.localPosition = new Vector3(-3.25f, -4.6f, -0.1f);
					if(GameFactory.Instance.PlayersCount > 3)
					{
						scoreCounter[3].gameObject.SetActive(true);
						scoreCounter[3].transform.localPosition = new Vector3(3.25f, -4.6f, -0.1f);
					}
				}
				else
				{
					scoreCounter[0].transform.localPosition = new Vector3(-4.0f, -7.0f, -0.1f);
					scoreCounter[1].gameObject.SetActive(true);
					scoreCounter[1].transform.localPosition = new Vector3(4.0f, -7.0f, -0.1f);
					scoreCounter[0].transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
					scoreCounter[1].transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
				}
				
			}break;
		}
	}
	
	/// <summary>
	/// tapVisible keeps repeated calls from bringing in or dismissing the panel more than once.
	/// </summary>
	public void hideTapPanel()
	{
		if(tapVisible)
		{
			tapPanel.Dismiss();
			tapVisible = false;
		}
	}
	
	public void showTapPanel()
	{
		if(!tapVisible)
		{
			tapPanel.BringIn();
			tapVisible = true;
		}
	}	

	public void showEnd(int score, int best, bool rec)
	{
		endScreen.initData(score, best, rec);
		showState(ScreenType.END_SCREEN);
	}

	public void showLocalEnd()
	{
		localEndScreen.initData();
		showState(ScreenType.LOCAL_END_SCREEN);
	}
	
	public void showOnlineEnd(int winnerId)
	{
		onlineEndScreen.initData(winnerId, true);
		showState(ScreenType.MULTI_END_SCREEN);
	}
	
	/// <summary>
	/// The hat layer is set here because the recursive UI layer change in createUIHero ran before
	/// this hat was added.
	/// </summary>
	public void initShopHero(GameObject itemPrefab)
	{
		if(itemScreenHero != null)
		{
			Player player = itemScreenHero.GetComponent<Player>();			
			player.initHat(itemPrefab);
			player.getHat().layer = GameEngine.LAYER_UI;
		}
	}

	/// <summary>
	/// Two separate hero instances are made, one for the main screen and one for the item screen,
	/// and any earlier ones are destroyed first. Each is placed at its anchor's world position
	/// before being reparented. The scale is set after reparenting, so it is relative to the
	/// anchor's parent.
	/// </summary>
	public void initHero(GameObject prefab, GameObject itemPrefab)
	{
		if(mainScreenHero != null)
		{
			Destroy(mainScreenHero);
		}		
		if(itemScreenHero != null)
		{
			Destroy(itemScreenHero);
		}
		
		GameObject playerObject = createUIHero(prefab, itemPrefab);
		playerObject.transform.position = mainScreenHeroPosition.position;
		playerObject.transform.parent = mainScreenHeroPosition.parent;
		playerObject.transform.localScale = heroScale;
		mainScreenHero = playerObject;
		
		GameObject itemObject = createUIHero(prefab, itemPrefab);
		itemObject.transform.position = itemScreenHeroPosition.position;
		itemObject.transform.parent = itemScreenHeroPosition.parent;
		itemObject.transform.localScale = heroItemScale;
		itemScreenHero = itemObject;
	}
	
	/// <summary>
	/// Adds the optional hat before the recursive layer change, so the hat also ends up on the UI
	/// layer.
	/// </summary>
	public GameObject createUIHero(GameObject prefab, GameObject itemPrefab)
	{
		GameObject player = (GameObject)Instantiate(prefab);
		
		if(itemPrefab != null)
		{
			Player playerP = player.GetComponent<Player>();
			playerP.initHat(itemPrefab);
		}
		GameEngine.SetLayerRecursively(player, GameEngine.LAYER_UI);
		
		return player;
	}

    public void hideEnd()
	{
        showState(ScreenType.IN_GAME);
	}
	
	public void HideEndPanel()
	{
		screens[(int)ScreenType.END_SCREEN].hide();
		screens[(int)ScreenType.LOCAL_END_SCREEN].hide();
	}
	
	/// <summary>
	/// playerId is cast directly to an index into scoreCounter, so counters must be ordered by
	/// PlayerID value.
	/// </summary>
	public void updateScore(PlayerID playerId, int score)
	{
		scoreCounter[(int)playerId].showScore(score);
	}
	
	private IEnumerator scheduldedPanelShowHide(UIPanel pan, float time, bool show)
	{
		yield return new WaitForSeconds(time);
		if(show)
		{
			pan.BringIn();
		}
		else
		{
			pan.Dismiss();
		}
	}
	
	public void showPause()
	{
		pausePanel.show();
	}	
	
	public void hidePause()
	{
		pausePanel.hide();
	}

	private bool cursorVisible;
	
	/// <summary>
	/// Saving the mouse position here gives HandleMouseUpdate the point from which movement is
	/// measured before the cursor shows again.
	/// </summary>
	public void HideCursor()
	{
		if(Cursor.visible)
		{
			cursorVisible = false;
			Cursor.visible = false;
			lastMousePos = Input.mousePosition;
		}
	}
	
	/// <summary>
	/// When a joystick is connected, showing the cursor restarts a 3 second timer that hides it
	/// again. StopCoroutine by name works here because the coroutine is also started by name. The
	/// button remembered from the last hover is put back into its normal control state.
	/// </summary>
	public void ShowCursor()
	{
		if(Cursor.visible == false)
		{
			cursorVisible = true;
			Cursor.visible = true;
			if(TeamUtility.IO.InputAdapter.Instance.JoystickCount > 0)
			{
				StopCoroutine("CursorHideDelay");
				StartCoroutine("CursorHideDelay");
			}
			if(mouseOverBtn != null)
			{ 
				mouseOverBtn.SetCursorOver();
			}
		}
	}
	
	private IEnumerator CursorHideDelay()
	{
		yield return new WaitForSeconds(3.0f);
		HideCursor();								
	}
	
	private Vector3 lastMousePos;
	private FocusedButton mouseOverBtn;
	
	/// <summary>
	/// Movement counts only past 10 pixels from lastMousePos, and the Vector3 values are compared
	/// as Vector2, so z is ignored. A visible cursor takes the new reference point and restarts the
	/// joystick hide timer, and a hidden one is shown.
	/// </summary>
	private void HandleMouseUpdate()
	{
		Vector3 pos = Input.mousePosition;	
		if(Vector2.Distance(lastMousePos, pos) > 10.0f)
		{
			if(Cursor.visible)
			{
				lastMousePos = Input.mousePosition;	
				if(TeamUtility.IO.InputAdapter.Instance.JoystickCount > 0)
				{
					StopCoroutine("CursorHideDelay");
					StartCoroutine("CursorHideDelay");
				}	
			}
			else
			{
				ShowCursor();
			}
		}
	}
	
	public void ChangeFocusInCurrentScreen(int buttonId)
	{
		if (screens[(int)currentScreen] != null)
		{
			screens[(int)currentScreen].setFocusOver(buttonId);
		}
	}
	
	/// <summary>
	/// Menu input is read only outside PLAYING and WAITING_FOR_START and while the multiplayer
	/// status bar is hidden. Mouse movement is checked whenever the game is outside those two
	/// states, even while the status bar is shown.
	/// </summary>
	private void Update()
	{
		if(GameEngine.Instance.CurrentState != GameState.PLAYING &&
		   GameEngine.Instance.CurrentState != GameState.WAITING_FOR_START &&
			MultiplayerManager.Instance.IsStatusBarVisible() == false)
		{
			HandleInput();	
		}
		if(GameEngine.Instance.CurrentState != GameState.PLAYING &&
		   GameEngine.Instance.CurrentState != GameState.WAITING_FOR_START)
		{
			HandleMouseUpdate();	
		}
	}
	
	/// <summary>
	/// Submit is checked first, then back, then directions. A submit or back that the screen
	/// reports as handled hides the cursor and ends input handling for this frame.
	/// </summary>
	protected void HandleInput()
	{
		if(UIManager.instance.blockInput)
		{ return; }
		
		bool startPressed = InputHandlerManager.Instance.StartPressed();
		if (startPressed)
		{
			if (screens[(int)currentScreen] != null && screens[(int)currentScreen].HandleSubmitPress())
		    {
				HideCursor();
		        return;
		    }
		}
		
		if (InputHandlerManager.Instance.BackPressed())
		{
			if (screens[(int)currentScreen] != null && screens[(int)currentScreen].HandleBackPress())
			{
				HideCursor();
				return;
			}
		}
		
		// All four directions are polled before any is applied, and each pressed one moves focus
		// in index order. Two directions pressed together therefore move focus twice in one frame.
		bool[] directionPressed = new bool[4];
		bool anyDirectionPressed = false;
		for (int i = 0; i < directionPressed.Length; i++)
		{
		    directionPressed[i] = InputHandlerManager.Instance.MenuDirectionPressed((Direction)i);
		    if (directionPressed[i]) 
			{ 
				anyDirectionPressed = true; 
			}			
		}
		
        if (anyDirectionPressed && screens[(int)currentScreen] != null)
        {
            for (int i = 0; i < directionPressed.Length; i++)
            {
                if (directionPressed[i])
				{
                    if(screens[(int)currentScreen].HandleFocusInDirection((Direction)i))
					{
						HideCursor();
					}
				}
            }
        }
	}

    /// <summary>
    /// Hover events are ignored while the cursor is hidden, so a resting mouse cannot take focus
    /// from controller navigation. A dontNavigate button is highlighted on its own. Any other
    /// button goes through the screen's focus, which unfocuses the previous button, and is
    /// remembered in mouseOverBtn for ShowCursor.
    /// </summary>
    public void OnButtonOver(GameObject button)
	{
		if(Cursor.visible == false || UIManager.instance.blockInput)
		{
			return;
		}		
		if(MultiplayerManager.Instance.IsStatusBarVisible())
		{
			MultiplayerManager.Instance.statusBarPanel.backButton.showFocus(true);
			return;	
		}
		FocusedButton focusBtn = button.GetComponent<FocusedButton>();
		if(focusBtn != null && focusBtn.IsEnabled() && focusBtn.IsFocused() == false)
		{
			if(focusBtn.dontNavigate)
			{
				focusBtn.showFocus(true);
			}
			else
			{
				mouseOverBtn = focusBtn;
				if(screens[(int)currentScreen] != null)
				{
					screens[(int)currentScreen].setFocusOver(focusBtn);
				}
			}	
		}
	}
	
	/// <summary>
	/// Only a focused button reacts, and a navigable one clears whatever the screen has as its
	/// current focus.
	/// </summary>
	public void OnButtonOff(GameObject button)
	{
		if(Cursor.visible == false || UIManager.instance.blockInput)
		{ return;	}
		if(MultiplayerManager.Instance.IsStatusBarVisible())
		{
			MultiplayerManager.Instance.statusBarPanel.backButton.showFocus(false);
			return;	
		}
		FocusedButton focusBtn = button.GetComponent<FocusedButton>();
		if(focusBtn != null && focusBtn.IsEnabled() && focusBtn.IsFocused())
		{
			if(focusBtn.dontNavigate)
			{
				focusBtn.showFocus(false);
			}
			else
			if(screens[(int)currentScreen] != null)
			{
				screens[(int)currentScreen].setCurrentFocusOff();
			}
		}
	}
	
	/// <summary>
	/// For navigable buttons the press tint goes to the screen's current focus, which after
	/// OnButtonOver is the button under the mouse.
	/// </summary>
	public void OnButtonDown(GameObject button)
	{
		if(Cursor.visible == false || UIManager.instance.blockInput)
		{
			return;
		}
		if(MultiplayerManager.Instance.IsStatusBarVisible())
		{
			MultiplayerManager.Instance.statusBarPanel.OnButtonDown();
			return;	
		}
		FocusedButton focusBtn = button.GetComponent<FocusedButton>();
		if(focusBtn != null && focusBtn.IsEnabled())
		{
			if(focusBtn.dontNavigate)
			{
				focusBtn.OnPressDown();
			}
			else
			if(screens[(int)currentScreen] != null)
			{
				screens[(int)currentScreen].CurrentButtonDown();
			}	
		}
	}
	
	public void OnButtonUp(GameObject button)
	{
		if(Cursor.visible == false || UIManager.instance.blockInput)
		{ return;}
		if(MultiplayerManager.Instance.IsStatusBarVisible())
		{
			MultiplayerManager.Instance.statusBarPanel.OnButtonUp();
			return;	
		}
		FocusedButton focusBtn = button.GetComponent<FocusedButton>();
		if(focusBtn != null && focusBtn.IsEnabled())
		{
			if(focusBtn.dontNavigate)
			{
				focusBtn.OnPressUp();
			}
			else
			if(screens[(int)currentScreen] != null)
			{
				screens[(int)currentScreen].CurrentButtonUp();
			}
		}
	}
}
