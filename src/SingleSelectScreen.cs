/*
 * Single player character selection over a 4x4 grid of flyItems linked for focus navigation.
 * Selecting an unlocked item records it with PlayerFactory and shows a scaled preview of its
 * prefab. currentFlyId is -1 while nothing is chosen, and during that time randomObj is shown
 * instead of flyPanelObj.
 */
using UnityEngine;
using System;
using System.Collections;

public class SingleSelectScreen : GameScreen
{
	/// <summary>
	/// Set in Awake to the most recently awakened screen.
	/// </summary>
	static public SingleSelectScreen Instance;
	
	public System.Collections.Generic.List<FlySelectionItem> flyItems;
	
	public Transform flyPreviewTransform;

	public GameObject flyPanelObj;
	public GameObject randomObj;
	
	public LevelProgressBar levelProgressBar;
	
	private Player currentHeroObj;
	
	private int currentFlyId = -1;
	
	private Vector3 heroScale = new Vector3(4, 4, 1);
	
	void Awake()
	{
		Instance = this;
	}
	
	public override void show()
	{
		base.show();
		
		currentFlyId = -1;
		
		flyPanelObj.SetActive(false);
		randomObj.SetActive(true);
		
		SetUpFlyItems();
		
		DestroyCurrentFly();
		
		UpdateItemsConnections();
		
		levelProgressBar.PrepareProgressBar();
		
		// Player One's stored choice is set to -1, matching the cleared currentFlyId.
		PlayerFactory.SetCurrentPlayerID(PlayerID.One, -1);
	}
	
	public override void hide (bool hideNow = false)
	{
		base.hide(hideNow);
		
		// The preview is destroyed only on an immediate hide; otherwise it stays until the next
		// show or selection.
		if(hideNow)
		{
			DestroyCurrentFly();
		}
	}
	
	private void SetUpFlyItems()
	{
		for(int i = 0; i < flyItems.Count; i++)
		{
			flyItems[i].Show(i);
		}
	}
	
	/// <summary>
	/// Needs at least 16 flyItems laid out row by row at index r*4+c, so item 6 is row 1, column 2.
	/// The left column links left to buttons[0], the bottom row links down to buttons[1], and the
	/// right column and top row keep their existing right and up links.
	/// </summary>
	private void UpdateItemsConnections()
	{
		for(int r = 0; r < 4; r++)
		{
			for(int c = 0; c < 4; c++)
			{
				int index = r * 4 + c;
				
				if(c > 0)
				{
					flyItems[index].focusedButton.leftButton = flyItems[index - 1].focusedButton;
				}
				else
				{
					flyItems[index].focusedButton.leftButton = buttons[0];
				}
				
				if(c < 3)
				{
					flyItems[index].focusedButton.rightButton = flyItems[index + 1].focusedButton;
				}
				
				if(r > 0)
				{
					flyItems[index].focusedButton.upButton = flyItems[index - 4].focusedButton;
				}
				
				if(r < 3)
				{
					flyItems[index].focusedButton.downButton = flyItems[index + 4].focusedButton;
				}
				else
				{
					flyItems[index].focusedButton.downButton = buttons[1];
				}
				
				flyItems[index].focusedButton.CreateFocusList();
			}
		}
	}
	
	public void OnFlyItemSelected(FlySelectionItem item)
	{
		if(item.IsUnlocked)
		{
			int flyId = flyItems.IndexOf(item);
			
			// Reselecting the current item does nothing, so the preview is not rebuilt.
			if(currentFlyId == flyId)
			{
				return;
			}
			
			// The first selection swaps the random placeholder for the fly panel; later ones only
			// move the highlight.
			if(currentFlyId == -1)
			{
				flyPanelObj.SetActive(true);
				randomObj.SetActive(false);
			}
			else
			{
				flyItems[currentFlyId].SetFocusState(false);
			}
			
			currentFlyId = flyId;
			
			flyItems[currentFlyId].SetFocusState(true);
			
			PlayerFactory.SetCurrentPlayerID(PlayerID.One, currentFlyId);
			
			CreateHeroObj(PlayerFactory.GetPlayerPrefab(currentFlyId, PlayerID.One));
		}
		else
		{
			// Locked items play an animation and leave the selection unchanged.
			item.PlayLockedAnimation();
		}
	}
	
	public void OnReady()
	{
		GameEngine.Instance.StartSinglePlayer();
	}
	
	public void OnBack()
	{
		StartCoroutine(DelayMenu());
	}
	
	IEnumerator DelayMenu()
	{
		GUIController.Instance.HideCurrentScreen();
		
		yield return new WaitForSeconds(0.3f);
		
		GUIController.Instance.showState(ScreenType.MAIN_SCREEN);
		
		GUIController.Instance.ChangeFocusInCurrentScreen(0);
	}
	
	/// <summary>
	/// Returns false when no preview exists, so callers can tell whether a jump played.
	/// </summary>
	public bool PlayJump()
	{
		if(currentHeroObj != null)
		{
			currentHeroObj.playJump();
			
			return true;
		}
		
		return false;
	}
	
	public void CreateHeroObj(GameObject prefab)
	{
		if(currentHeroObj != null)
		{
			DestroyCurrentFly();
		}
		
		// The preview takes flyPreviewTransform's world position, then is reparented to that
		// transform's parent.
		GameObject tempObj = GUIController.Instance.createUIHero(prefab, null);
		tempObj.transform.position = flyPreviewTransform.position;	
		tempObj.transform.parent = flyPreviewTransform.parent;
		
		tempObj.transform.localScale = heroScale;
		
		currentHeroObj = tempObj.GetComponent<Player>();
	}
	
	private void DestroyCurrentFly()
	{
		if(currentHeroObj != null)
		{
			Destroy(currentHeroObj.gameObject);
		}
		
		currentHeroObj = null;
	}
	
	override public bool HandleBackPress()
	{
		base.HandleBackPress();
		
		OnBack();
		
		return true;
	}
}
