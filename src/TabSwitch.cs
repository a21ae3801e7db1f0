/*
 * Ties a tab button to its ShopTab: it passes init and queries through to the tab and asks
 * ShopScreen to switch to tabIndex when used. setActive shows the on or off button and turns the
 * tab's content on only when the tab is active.
 */
using UnityEngine;

public class TabSwitch : MonoBehaviour {

	public GameObject onButton;
	public GameObject offButton;
	
	public int tabIndex;
	
	protected ShopScreen shopScreen;
	public ShopTab shopTab;
	
	public void init(ShopScreen scr, GameEngine gameE, int currentItemId){
		shopScreen = scr;
		shopTab.init(gameE, currentItemId, scr);
	}
	
	public int getSelectedId(){
		return shopTab.getSelectedItemId();
	}
	
	public ShopItem getSelectedItem(){
		return shopTab.getSelectedItem();
	}
	
	public void setFocusedSelected(){
		shopTab.setFocusedSelected();
	}
	
	public void refresh(){
		shopTab.refresh();
	}
	
	public ShopItem getFocusedItem(){
		return shopTab.getFocusedItem();
	}
	
	public void setTab(){
		shopScreen.switchTab(tabIndex);
	}
	
	public void setActive(bool flag){
		onButton.SetActive(flag);
		offButton.SetActive(!flag);
		
		shopTab.gameObject.SetActive(flag);
	}
}
