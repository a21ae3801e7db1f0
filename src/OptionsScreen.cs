/*
 * Lets the player edit display resolution, windowed mode, music and sound effects, keeping for
 * each a current value and an initial value taken when the screen is shown. Toggles change only
 * the current value, except music, which is sent to GameEngine at once. OnApply switches the
 * display straight away when resolution or windowed mode differ and opens applyScreen to confirm.
 * OnApplyYes copies current into initial values and leaves, while OnApplyNo restores the initial
 * values. While applyScreen or resetStatsPanel is visible, direction, submit and back input go to
 * that dialog before the base screen.
 */
using UnityEngine;
using System.Collections;

public class OptionsScreen : GameScreen
{
	public FocusedButton statsButton;
	
	public SwitchButton sfxSwitch;
	public SwitchButton musicSwitch;
	public SwitchButton windowedSwitch;
	
	public ApplyScreen applyScreen;
	public ResetStatsPanel resetStatsPanel;
	
	public TextMesh[] resolutionLabel;
	
	/// <summary>
	/// Filled from Screen.resolutions in FindCurrentResolution; currentResId and initialResId are
	/// indices into it.
	/// </summary>
	private Resolution[] allRes;

	private int currentResId;
	private int initialResId;
	
	private bool currentWindowed;
	private bool initialWindowed;
	
	private bool currentMusic;
	private bool initialMusic;
	
	private bool currentSFX;
	private bool initialSFX;
	
	/// <summary>
	/// Cached once in Awake so ChangeResolution can reposition them after every display change.
	/// </summary>
	private EZScreenPlacement[] ezScreenPlacements;
	
	void Awake()
	{
		ezScreenPlacements = FindObjectsOfType<EZScreenPlacement>();
	}
	
	public override void show()
	{
		base.show();
		
		// Each Init call records the live setting as both current and initial, so later
		// comparisons see only edits made during this visit.
		InitResolution();
		
		InitWindowed();
		InitMusic();
		InitSFX();
		
		// These focus links point at entries of the base screen's buttons array, so its order must
		// match these indices.
		statsButton.leftButton = buttons[7];
		statsButton.upButton = buttons[5];
		statsButton.downButton = buttons[7];
		
		statsButton.CreateFocusList();
	}
	
	public override void hide (bool hideNow = false)
	{
		base.hide(hideNow);
	}
	
	private void UpdateResolutionText()
	{
		resolutionLabel[0].text = string.Format("{0}x{1}", allRes[currentResId].width, allRes[currentResId].height);
		resolutionLabel[1].text = resolutionLabel[0].text;
	}
	
	/// <summary>
	/// Picks the entry equal to the window size. If none matches, it takes the entry with the
	/// smallest sum of width and height differences: for a 1366x768 window, 1280x720 (86+48=134)
	/// beats 1920x1080 (554+312=866).
	/// </summary>
	public void FindCurrentResolution()
	{
		allRes = Screen.resolutions;
		
		int scrW = Screen.width;
		int scrH = Screen.height;
		
		currentResId = -1;
		
		System.Collections.Generic.List<int> diffXs = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> diffYs = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> idOptions = new System.Collections.Generic.List<int>();
		
		for(int i = 0; i < allRes.Length; i++)
		{
			// On an exact match the loop stops early and the distance lists stay partial, but they
			// are not read in that case.
			if(allRes[i].width == scrW && allRes[i].height == scrH)
			{
				currentResId = i;
				break;
			}
			
			diffXs.Add(Mathf.Abs(allRes[i].width - scrW));
			diffYs.Add(Mathf.Abs(allRes[i].height - scrH));
			
			idOptions.Add(i);
		}
		
		if(currentResId == -1)
		{
			int closest = int.MaxValue;
			
			int idClosest = -1;
			
			int dist = 0;
			
			// With no match, every index was appended in order, so j equals the resolution index.
			for(int j = 0; j < idOptions.Count; j++)
			{
				dist = diffXs[j] + diffYs[j];
				
				if(dist < closest)
				{
					closest = dist;
					
					idClosest = j;
				}
			}
			
			if(idClosest != -1)
			{
				currentResId = idClosest;
			}
			else
			{
				// Reached only when allRes is empty.
				currentResId = 0;
			}
 		}
		
		UpdateResolutionText();
	}
	
	public void InitResolution()
	{
		FindCurrentResolution();
		
		initialResId = currentResId;
	}
	
	public void InitWindowed()
	{
		currentWindowed = !Screen.fullScreen;
		
		initialWindowed = currentWindowed;
		
		windowedSwitch.setState(currentWindowed);
	}
	
	public void InitMusic()
	{
		currentMusic = GameEngine.isMusicOn;
		
		initialMusic = currentMusic;
		
		musicSwitch.setState(currentMusic);
	}
	
	public void InitSFX()
	{
		currentSFX = GameEngine.isSFXOn;
		
		initialSFX = currentSFX;
		
		sfxSwitch.setState(currentSFX);
	}
	
	public void OnNextResolution()
	{
		// Stepping stops at either end of allRes rather than wrapping; nothing reaches the display
		// until OnApply.
		if(currentResId < allRes.Length - 1)
		{
			currentResId++;
			
			UpdateResolutionText();
		}
	}
	
	public void OnPrevResolution()
	{
		if(currentResId > 0)
		{
			currentResId--;
			
			UpdateResolutionText();
		}
	}
	
	public void OnSwitchWindowed()
	{
		currentWindowed = !currentWindowed;
		
		windowedSwitch.setState(currentWindowed);
	}
	
	public void OnSwitchMusic()
	{
		currentMusic = !currentMusic;
		
		musicSwitch.setState(currentMusic);
		
		// Music takes effect on toggle; OnApplyNo sends the initial value back if the change is
		// rejected.
		GameEngine.Instance.onMusicSwitch(currentMusic);
	}
	
	public void OnSwitchSFX()
	{
		currentSFX = !currentSFX;
		
		// Sound effects reach GameEngine only in OnApplyYes or OnApplyNo.
		sfxSwitch.setState(currentSFX);
	}
	
	public void OnResetStats()
	{
		resetStatsPanel.Show();
	}
	
	public void OnApply()
    {
		// With no display change there is nothing to confirm, so audio changes are committed
		// directly.
		if(currentWindowed != initialWindowed || currentResId != initialResId)
		{
			// The third argument of Screen.SetResolution means fullscreen, hence the negation.
			Screen.SetResolution(allRes[currentResId].width, allRes[currentResId].height, !currentWindowed);
			
			StartCoroutine(ChangeResolution());
			
			applyScreen.Show();
		}
		else
		{
			OnApplyYes();
		}
    }
	
	public void OnBack()
	{
		// Leaving by back throws away uncommitted changes, including music and display settings,
		// before the screen closes.
		OnApplyNo();
		
		StartCoroutine(DelayMenu());
	}
	
	/// <summary>
	/// Hides this screen, waits 0.3 seconds, then shows the main screen with focus moved to its
	/// item 2.
	/// </summary>
	IEnumerator DelayMenu()
	{
		GUIController.Instance.HideCurrentScreen();
		
		yield return new WaitForSeconds(0.3f);
		
		GUIController.Instance.showState(ScreenType.MAIN_SCREEN);
		
		GUIController.Instance.ChangeFocusInCurrentScreen(2);
	}
	
	public void OnApplyYes()
	{
		applyScreen.Hide();
		
		// Copying current into initial makes the accepted values the baseline for the next
		// comparison.
		if(currentResId != initialResId)
		{
			initialResId = currentResId;
		}
		
		if(currentWindowed != initialWindowed)
		{
			initialWindowed = currentWindowed;
		}
		
		if(currentMusic != initialMusic)
		{
			initialMusic = currentMusic;
		}
		
		if(currentSFX != initialSFX)
		{
			initialSFX = currentSFX;
			
			GameEngine.Instance.onAudioSwitch(currentSFX);
		}
		
		StartCoroutine(DelayMenu());
	}
	
	public void OnApplyNo()
	{
		applyScreen.Hide();
		
		// SetResolution runs even when the display was not changed, so cancelling always
		// re-applies the initial mode.
		Screen.SetResolution(allRes[initialResId].width, allRes[initialResId].height, !initialWindowed);
		
		StartCoroutine(ChangeResolution());
		
		currentResId = initialResId;
		
		UpdateResolutionText();
		
		setFocusOver(buttons[6]);
		
		currentWindowed = initialWindowed;
		
		windowedSwitch.setState(currentWindowed);
		
		// Audio is sent to GameEngine again only when it really differs from the initial value.
		if(currentMusic != initialMusic)
		{
			currentMusic = initialMusic;
			
			musicSwitch.setState(currentMusic);
			
			GameEngine.Instance.onMusicSwitch(currentMusic);
		}
		
		if(currentSFX != initialSFX)
		{
			currentSFX = initialSFX;
			
			sfxSwitch.setState(currentSFX);
			
			GameEngine.Instance.onAudioSwitch(currentSFX);
		}
	}
	
	IEnumerator ChangeResolution()
	{
		// Waiting one frame lets the resolution change take effect before each EZScreenPlacement
		// recomputes against the camera.
		yield return null;
		
		for(int i = 0; i < ezScreenPlacements.Length; i++)
		{
			ezScreenPlacements[i].UpdateCamera();
		}
	}
	
	override public bool HandleFocusInDirection(Direction dir)
	{
		// While a two-button dialog is open, down and right toggle its selection, and other
		// directions return false without reaching the base screen's focus handling.
		if(applyScreen.IsVisible)
		{
			if(dir == Direction.DOWN || dir == Direction.RIGHT)
			{
				applyScreen.SwitchButtons();
				
				return true;
			}
			
			return false;
		}
		
		if(resetStatsPanel.IsVisible)
		{
			if(dir == Direction.DOWN || dir == Direction.RIGHT)
			{
				resetStatsPanel.SwitchButtons();
				
				return true;
			}
			
			return false;
		}
		
		return base.HandleFocusInDirection (dir);
	}
	
	override public bool HandleSubmitPress()
	{
		if(applyScreen.IsVisible)
		{
			applyScreen.OnButtonPress();

			return true;
		}
		
		if(resetStatsPanel.IsVisible)
		{
			resetStatsPanel.OnButtonPress();
			
			return true;
		}
		
		return base.HandleSubmitPress();
	}
	
	override public bool HandleBackPress()
	{
		// The base handler runs first and its result is ignored, so this screen always reports the
		// press as handled. Back cancels an open apply dialog, closes the reset panel, or
		// otherwise leaves the screen.
		base.HandleBackPress();
		
		if(applyScreen.IsVisible)
		{
			OnApplyNo();
		}
		else if(resetStatsPanel.IsVisible)
		{
			resetStatsPanel.Hide();
		}
		else
		{
			OnBack();
		}
		
		return true;
	}
}
