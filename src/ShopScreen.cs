/*
 * Runs a tabbed shop screen with one TabSwitch per ItemType, where the enum value is used as the
 * index into tabs. init wires each tab and opens the CHARACTER tab. Navigation, scrolling and
 * selection go to the current tab's shopTab, and each change calls updateDescription to sync the
 * name, price, score and button panel with the focused item. Prefab lookups also go through the
 * tabs by type, so tab order must match ItemType.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.UI;

public class ShopScreen : GameScreen {

	public TabSwitch[] tabs;
	
	protected GameEngine gameEngine;
	/// <summary>
	/// Used as an index into tabs, so it must stay within tabs.Length.
	/// </summary>
	protected ItemType currentTabType;

	public SpriteText itemName;
	public SpriteText itemPrize;
	public SpriteText itemScore;
	public GameObject itemsDescription;

	public GameObject unlockDesc;

	public GameObject selectButton;
	public GameObject selectedButton;

	public SpriteText hatPrice;

	protected int[] selectedIds;

	public Transform lockedPos;
	public Transform unlockedPos;

	public Transform klodka;
	public Transform klodkaEnd;
	protected float klodkaWidth;

	public Transform normalHAtNamePos;
	public Transform klodkaHat;
	public Transform klodkaHatEnd;
	//unlock by video
	public GameObject unlockByVideo;
	public GameObject unlockButton;

	public GameObject likeButton;

	/// <summary>
	/// Empty body; calling it has no effect.
	/// </summary>
	public void handleUnlock(ShopItem item)
	{
	}
	
	public override bool HandleSubmitPress ()
	{

		return false;
	}

	/// <summary>
	/// Scrolls the current tab left or right; other directions do nothing, and the method returns
	/// false in every case.
	/// </summary>
	public override bool HandleFocusInDirection(Direction dir)
	{
		Debug.Log ("shop screen focus " + Time.time + " " + dir);
		if(dir == Direction.LEFT)
		{
			getCurrentTab().shopTab.scrollLeft();
		}
		else if(dir == Direction.RIGHT)
		{
			getCurrentTab().shopTab.scrollRight();
		}
		return false;
	}

	public ShopItem selectCurrentItem()
	{
		getCurrentTab().setFocusedSelected();
		ShopItem item = getCurrentTab().getFocusedItem();
		this.updateDescription(item);

		return item;
	}

	public ShopItem getCurrentItem()
	{
		TabSwitch tab = getCurrentTab();

		return getCurrentTab().getFocusedItem ();
	}

	public void scrollRight()
	{
		getCurrentTab().shopTab.scrollRight();
	}

	public void scrollLeft()
	{
		getCurrentTab().shopTab.scrollLeft();
	}

	/// <summary>
	/// ids supplies one starting value per tab in tab order, so it needs at least tabs.Length
	/// entries or the loop throws.
	/// </summary>
	public void init(GameEngine gameE, int[] ids)
	{
		this.gameEngine = gameE;

		for(int i = 0; i < tabs.Length; i++)
		{
			tabs[i].init(this, gameE, ids[i]);
		}
		this.switchTab((int)ItemType.CHARACTER);
	}

	public void setUnlocked(ShopItem item)
	{
		this.getCurrentTab().shopTab.unlockItem(item);
		
		this.updateDescription(item);
	}

	/// <summary>
	/// Activates only the tab at index and deactivates the rest, then refocuses it and refreshes
	/// the description for its focused item.
	/// </summary>
	public void switchTab(int index)
	{
		for(int i = 0; i < tabs.Length; i++)
		{
			tabs[i].setActive(i == index);
		}
		
		this.currentTabType = (ItemType)index;

		this.getCurrentTab().shopTab.focusCurrent();
		this.updateDescription(this.getCurrentTab().getFocusedItem());
	}

	protected TabSwitch getCurrentTab()
	{
		return this.tabs[(int)this.currentTabType];
	}

	/// <summary>
	/// Refreshes every tab before the description so it reads current item state.
	/// </summary>
	public override void show()
	{
		base.show();
		this.updateVals();
		this.updateDescription(this.getCurrentTab().getFocusedItem());
	}

	protected void updateVals()
	{
		for(int i = 0; i < tabs.Length; i++)
		{
			tabs[i].refresh();
		}
	}

	public void handleSelected(ShopUIObject obj)
	{
		Debug.Log ("Selected hat!");

		this.getCurrentTab().shopTab.selectItem(obj);
	}

	public GameObject getPrefab(ItemType type, int id)
	{
		return tabs[(int)type].shopTab.getPrefab(id);
	}

	public GameObject getRandomPrefab(ItemType type, List<int> ids)
	{
		return tabs[(int)type].shopTab.getRandomPrefab(ids);
	}

	public GameObject getRandomPrefab(ItemType type)
	{
		return tabs[(int)type].shopTab.getRandomPrefab();
	}

	/// <summary>
	/// Places klodka so that it and the name together are centered on posCenter, then puts the name
	/// just past klodkaEnd. For example, a name width of 4, klodkaWidth 1 and a center x of 10 put
	/// klodka at x 7.5 and the name's center at klodkaEnd.x plus 2.
	/// </summary>
	protected void positionKlodka(Vector3 posCenter)
	{
		float width = 
			itemName.GetWidth (itemName.Text) + 
				klodkaWidth;
		klodka.position = new Vector3 (posCenter.x - width / 2, posCenter.y, posCenter.z);
		itemName.transform.position = klodkaEnd.position + 
			Vector3.right * itemName.GetWidth (this.itemName.Text) / 2.0f;

	}
	protected void updateUnlockByVideo()
	{
	}

	/// <summary>
	/// Only the HAT, BACKGROUND and ITEM tabs get a description; other tab types leave the panel
	/// untouched.
	/// </summary>
	public void updateDescription (ShopItem item)
	{
		if(this.currentTabType == ItemType.HAT || 
		   	this.currentTabType == ItemType.BACKGROUND || 
			   this.currentTabType == ItemType.ITEM)
		{
			if (!itemsDescription.activeInHierarchy)
				itemsDescription.SetActive (true);

			// With no item, the panel stays visible but keeps the previous item's text.
			if(item == null)
				return;
			
			itemName.Text = item.itemName;
			itemPrize.Text = "" + item.starsToUnlock;
			itemScore.Text = "SCORE: " + item.scoreToUnlock;
			
			if(item.isUnlocked())
			{
				unlockDesc.SetActive(false);

				itemName.transform.position = this.unlockedPos.position;

				// The Selected button shows only when this item is the tab's chosen one; otherwise
				// Select is offered.
				if(this.getCurrentTab().getSelectedId() == item.itemId)
				{
					selectedButton.SetActive(true);
					selectButton.SetActive(false);
				}
				else
				{
					selectedButton.SetActive(false);
					selectButton.SetActive(true);
				}
			}
			else
			{
				itemName.transform.position = this.lockedPos.position;
				
				unlockDesc.SetActive(true);
				this.positionKlodka(this.lockedPos.position);
				
				selectedButton.SetActive(false);
				selectButton.SetActive(false);

				// Exactly one of the like or unlock buttons is shown, chosen by how the item gets
				// unlocked.
				likeButton.SetActive(item.unlockedByLike);
				unlockButton.SetActive(!item.unlockedByLike);
			}
		}
	}

}
