/*
 * Base for one shop tab: it keeps the UI objects built for its items, tracks which one is focused
 * and which one is selected, and reports focus and selection changes to GameEngine. init must run
 * first, because it creates the lists, lets a subclass spawn items through spawnInitialItems, and
 * gets the focused object from scrollToItemById, which returns null in this class. Focus follows
 * the cursor, while selection is the chosen item whose id getSelectedItemId returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopTab : MonoBehaviour
{
	public ShopItem[] items;
	
	public GameObject itemDataPrefab;

	public Transform firstItemPosition;
	public Transform nextItemPosition;

	protected List<ShopUIObject> shopItems;
	protected GameEngine gameEngine;
	public Camera guiCamera;

	protected Vector3 pressPos;
	protected Vector3 touchPos;
	
	protected ShopScreen shopScreen;

	protected ShopUIObject focusedElement;
	
	protected int currentItemId;
	
	protected List<int> ids;
	
	protected ShopUIObject selectedItem;
	
	protected Vector3 initialScrollingPosition;
	
	public void init(GameEngine gameE, int currentItem, ShopScreen shopScr){
		initialScrollingPosition = transform.position;
		shopScreen = shopScr;
		gameEngine = gameE;
		currentItemId = currentItem;
		shopItems = new List<ShopUIObject>();
		ids = new List<int>();
		// The order matters: the items must exist before scrollToItemById can find the current
		// one.
		spawnInitialItems(currentItemId);

		focusedElement = scrollToItemById(currentItemId);
		
		if(focusedElement != null)
			focusedElement.setFocus(true);
		
        updateSelected(focusedElement);
		
		
	}
	
	/// <summary>
	/// Compares references with the ends of the items array, not with the spawned UI objects.
	/// </summary>
	public bool isFirstItem(ShopItem it){
		return (it == items[0]);
	}
	
	public bool isLastItem(ShopItem it){
		return (it == items[items.Length-1]);
	}
	
	protected virtual void updateSelected(ShopUIObject obj){
		selectedItem = obj;
		
		// Marks one UI object as selected, or none if obj is not in the list.
		for(int i = 0; i < shopItems.Count; i++){
			shopItems[i].setSelected((obj == shopItems[i]));
		}
	}
	
	public ShopItem getSelectedItem(){
		return selectedItem.getItem();
	}
	
	public void selectItem(ShopUIObject obj){
		updateSelected(obj);
		
		focusItem(obj);
		
		currentItemId = obj.getItemId();
		
		gameEngine.notifySelectedItem(obj.getItem());
	}
	
	public GameObject getPrefab(int id){
		for(int i = 0; i < shopItems.Count; i++){
			if(shopItems[i].getItem().itemId == id)
				return shopItems[i].getItem().playerPrefab;
		}
		
		return null;
	}
	
	/// <summary>
	/// Keeps the prefabs of the UI objects whose item id is in ids. Random.Range with ints excludes
	/// the upper bound, so the pick is an index from 0 to Count-1.
	/// </summary>
	public GameObject getRandomPrefab(List<int> ids){
		
		List<GameObject> objects = new List<GameObject>();
		for(int i = 0; i < shopItems.Count; i++){
			if(ids.Contains(shopItems[i].getItem().itemId))
				objects.Add(shopItems[i].getItem().playerPrefab);
		}
		
		Debug.Log("Randoming from: " + objects.Count);
		
		// An empty match list makes objects[0] throw.
		int random = UnityEngine.Random.Range(0, objects.Count);
		
		return objects[random];
	}
	
	public GameObject getRandomPrefab(){
		List<GameObject> objects = new List<GameObject>();
		for(int i = 0; i < shopItems.Count; i++){
			objects.Add(shopItems[i].getItem().playerPrefab);
		}
		
		int random = UnityEngine.Random.Range(0, objects.Count);
		
		return objects[random];
	}
	
	
	
	protected virtual ShopUIObject scrollToItemById(int i){
		return null;
	}
	
	public int getSelectedItemId(){
		return currentItemId;
	}
	
	public void setFocusedSelected(){
		currentItemId = focusedElement.getItem().itemId;
		updateSelected(focusedElement);
	}
	
	public virtual void unlockItem(ShopItem item){
		for(int i = 0; i < shopItems.Count; i++){
			if(shopItems[i].getItem() == item){
				shopItems[i].setUnlocked(true, true);
			}
		}
	}
	
	public void refresh(){
		for(int i = 0; i < shopItems.Count; i++){
			// Reads the lock state of every object again from GameEngine, then scrolls back to the
			// current selection and focuses it.
			shopItems[i].refresh(!gameEngine.isItemUnlocked(shopItems[i].getItem()));
		}
		
		focusCurrent();
		
	}
	
	public void focusCurrent(){
		ShopUIObject elementToFocus = scrollToItemById(currentItemId);
		
		focusItem(elementToFocus);
	}
	
	protected void focusItem(ShopUIObject toFocus){
		// Does nothing if toFocus is already focused, so GameEngine hears only real changes.
		if(focusedElement != toFocus){
			
			focusedElement.setFocus(false);
			
			
			focusedElement = toFocus;
			focusedElement.setFocus(true);
			
			gameEngine.notifyFocusedItem(focusedElement.getItem());
		}
	}
	
	
	public ShopItem getFocusedItem(){
		
		if(focusedElement != null){
			return focusedElement.getItem(); 
		}
		return null;
	}
	
	protected virtual void spawnInitialItems(int currentItemId){
	
	}

	public virtual void scrollLeft(){
	}

	public virtual void scrollRight(){
	}
}
