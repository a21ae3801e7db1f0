/*
 * Lays shop items out in a horizontal strip under scrollingContainer and lets the player drag it
 * or step through it with scrollLeft and scrollRight. Each frame Update runs handleSwipe, which
 * follows the pointer and refocuses the item nearest scrollingStart, and then handleAlign, which
 * eases the container toward the target set by scrollToSurfer. Releasing the pointer calls align,
 * which snaps the strip to the focused item. The drag limits minX and maxX are fixed when
 * spawnInitialItems builds the strip.
 */
using UnityEngine;
using System;

public class ScrollableShopTab : ShopTab
{
	protected float minScrollDelta = 0.01f;
	
	protected bool canShowGetMore;
	protected bool scrolling;
	
	protected float xdel;

	protected float minX;
	protected float maxX;
	protected float xpos;
	protected float startpos;
	
	protected float scrollFactor = 2f;
	
	public Transform scrollingContainer;
	
	protected Vector3 startAlignPos;
	protected Vector3 destAlignPos;
	
	protected bool aligning;
	
	protected float alignTime;
	protected float alignSpeed = 30f;
	protected float curAlignSpeed;
	
	public Transform scrollingStart;
	
	public Transform selectedTick;
	public Vector3 selectedScale = new Vector3(0.55f,0.55f, 1f);
	public Vector3 selectedPosition = new Vector3(0.565f, 0.774f, -0.3f);
	public GameObject getPlayerPrefabById(int srId){
		for (int i = 0; i < items.Length; i++) {
				if (items[i].itemId == srId) {
										return items[i].playerPrefab;
				}
		}
		return null;
	}
	
	
	/// <summary>
	/// Unlocks the first UI object whose id matches, then scrolls to it and gives it focus; an
	/// unknown id does nothing.
	/// </summary>
	public void updateUnlocked(int surferId){
		for(int i = 0; i < shopItems.Count; i++){
			if(shopItems[i].getItemId() == surferId){
				shopItems[i].setUnlocked(true, false);
				scrollToSurfer(shopItems[i]);
				focusItem(shopItems[i]);
				break;
			}
		}
	}
	
	protected override void spawnInitialItems(int currentItemId){
		Vector3 spawnPosition = firstItemPosition.localPosition;
		
		Vector3 gap = nextItemPosition.localPosition - spawnPosition;
		for(int i = 0; i < items.Length; i++){
			GameObject surferObject = (GameObject)Instantiate(itemDataPrefab, spawnPosition, Quaternion.identity);
			surferObject.transform.parent = scrollingContainer;
			// Instantiate places the copy in world space, so the local position is set again after
			// parenting to keep item i at firstItemPosition plus i gaps inside the container.
			surferObject.transform.localPosition = spawnPosition;
			
			spawnPosition += gap;
			
			ShopUIObject surferList = surferObject.GetComponent<ShopUIObject>();
			surferList.init(items[i], !gameEngine.isItemUnlocked(items[i]), currentItemId == items[i].itemId, shopScreen);
			
			shopItems.Add(surferList);
			ids.Add(items[i].itemId);
		}
		
		// The container can scroll from its starting x down to that x minus the last item's local
		// x. Example: five items at local x 0..4 with the container at 2 give maxX 2 and minX -2,
		// where the last item lands on the container's starting x.
		maxX = scrollingContainer.localPosition.x;
		minX = scrollingContainer.localPosition.x - shopItems[shopItems.Count-1].transform.localPosition.x;
		
		
	}
	
	public ShopItem getItemById(int surferId){
		for(int i = 0; i < items.Length; i++){
			if(items[i].itemId == surferId)
				return items[i];
		}
		return null;
	}
	
	protected ShopUIObject getSurferObject(int surferId){
		for(int i = 0; i < shopItems.Count; i++){
			if(shopItems[i].getItemId() == surferId)
				return shopItems[i];
		}
		return null;
	}
	
	/// <summary>
	/// A press records the world point and the container x and cancels any alignment. While the
	/// button is held, the container moves once the pointer has travelled more than minScrollDelta.
	/// A release snaps to the nearest item, even after a plain tap with no drag.
	/// </summary>
	protected void handleSwipe(){
		if(shopScreen.isVisible()){
			if (Input.GetMouseButtonDown(0)) {
				pressPos = guiCamera.ScreenToWorldPoint(Input.mousePosition);
				startpos = scrollingContainer.transform.localPosition.x;
				
				aligning = false;
			}else if(Input.GetMouseButton(0)){
				touchPos = guiCamera.ScreenToWorldPoint(Input.mousePosition);
				// Once scrolling is set it stays set until the release, so a drag that crosses
				// minScrollDelta keeps moving even if it comes back near the press point.
				if(scrolling || Mathf.Abs(touchPos.x - pressPos.x) > minScrollDelta){
					scrolling = true;
				
				 	xdel = (touchPos.x - pressPos.x);
					
					// The drag is doubled by scrollFactor and clamped: from startpos 0 with maxX
					// 0.5, a 0.3 drag to the right gives 0.6, which is clamped to 0.5.
					xpos = startpos+ scrollFactor * xdel;
					
					if(xpos < minX)
						xpos = minX;
					else if(xpos > maxX)
						xpos = maxX;
					
					scrollingContainer.transform.localPosition = new Vector3(xpos, scrollingContainer.transform.localPosition.y, scrollingContainer.transform.localPosition.z);
				 	checkFocus();
				}
			}else if (Input.GetMouseButtonUp(0)) {
				scrolling = false;
				align();
			}
		}
	}
	
	/// <summary>
	/// Steps to the previous UI object. At the first one, or when the focused object is not in the
	/// list, nothing moves, but the click still plays.
	/// </summary>
	public override void scrollLeft(){
		int index = shopItems.IndexOf(focusedElement);
		if(index > 0){
			ShopUIObject obj = shopItems[index-1];
			
			if(focusedElement != obj){
				focusedElement.setFocus(false);
				focusedElement = obj;
				focusedElement.setFocus(true);
				gameEngine.notifyFocusedItem(focusedElement.getItem());
			}
			scrollToSurfer(obj);
		}
		
		gameEngine.playClick();
	}
	
	protected override void updateSelected(ShopUIObject obj){
		base.updateSelected(obj);
		// Reparents the tick under the selected ShopItem so it moves and scales with it, then
		// applies the fixed local pose again.
		if(selectedTick != null){
			selectedTick.transform.parent = obj.getItem().transform;
			selectedTick.localPosition = selectedPosition;
			selectedTick.localScale = selectedScale;
		}
	}
	
	public override void scrollRight(){
		
		int index = shopItems.IndexOf(focusedElement);
		
		if(index > -1 && index < shopItems.Count-1){
			ShopUIObject obj = shopItems[index+1];
			
			if(focusedElement != obj){
				focusedElement.setFocus(false);
				focusedElement = obj;
				focusedElement.setFocus(true);
				gameEngine.notifyFocusedItem(focusedElement.getItem());
			}
			scrollToSurfer(obj);
			
		}
		
		gameEngine.playClick();
	}
	
	protected void align(){
		float distance = checkFocus();
		
		scrollToSurfer(focusedElement);
	}
	
	protected override ShopUIObject scrollToItemById(int surferId){
		ShopUIObject itm = getSurferObject(surferId);
		scrollToSurfer(itm);
		
		return itm;
	}
	
	
	/// <summary>
	/// Targets a container shift of minus the item's world x and sets a speed inverse to that
	/// distance, so the glide moves at a steady rate. Example: dist 3 with alignSpeed 30 gives
	/// curAlignSpeed 10, so alignTime reaches 1 after 0.1 s; a zero distance uses alignSpeed
	/// itself.
	/// </summary>
	protected virtual void scrollToSurfer(ShopUIObject obj){
		
				
		float dist = -obj.transform.position.x;
		startAlignPos = scrollingContainer.transform.localPosition;
		destAlignPos = startAlignPos + dist * Vector3.right;
		aligning = true;
		alignTime = 0f;
		float ad = Mathf.Abs(dist);
		curAlignSpeed = ad!=0f ? (1f / ad) * alignSpeed : alignSpeed;
	}
	
	
	/// <summary>
	/// Picks the item whose world x is closest to scrollingStart, keeping the earlier item on a tie
	/// because the test is strict, and returns that distance.
	/// </summary>
	protected float checkFocus(){
		
		ShopUIObject elementToFocus = null;
		float minDif = float.MaxValue;
		for(int i = 0; i < shopItems.Count; i++){
			if(Mathf.Abs(shopItems[i].transform.position.x - scrollingStart.position.x) < minDif){
				minDif = Mathf.Abs(shopItems[i].transform.position.x - scrollingStart.position.x);
				elementToFocus = shopItems[i];
			}
		}
		
		if(focusedElement != elementToFocus){
			focusedElement.setFocus(false);
			focusedElement = elementToFocus;
			focusedElement.setFocus(true);
			gameEngine.notifyFocusedItem(focusedElement.getItem());
		}
		
		return minDif;
	}
	
	
	private void Update(){
		handleSwipe();
		handleAlign();
	}
	
	protected void handleAlign(){
		if(aligning){
			alignTime += Time.deltaTime * curAlignSpeed;
			scrollingContainer.localPosition = Vector3.Lerp(startAlignPos, destAlignPos, alignTime);
			if(alignTime >= 1f){
				aligning = false;
			}
		}
	}
	
	protected void updateItems(){
		for(int i = 0; i < shopItems.Count; i++){
			if(gameEngine.isItemUnlocked(shopItems[i].getItem())){
				if(focusedElement == shopItems[i]){
					shopItems[i].setUnlocked(true, true);
				}else{
					shopItems[i].setUnlocked(false, true);
				}
			}
		}
	}
}
