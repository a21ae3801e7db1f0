/*
 * Wraps one ShopItem in a shop slot: init reparents the item's model under this object at
 * modelLocation's local position and keeps a lock flag in step with the item's own.
 */
using UnityEngine;

public class ShopUIObject : MonoBehaviour {
	
	public Transform modelLocation;

	protected bool locked;
	
	protected ShopItem item;
	
	protected ShopScreen shopScreen;
	
	public bool hideOnFocus;
	
	public virtual void init(ShopItem surf, bool locki, bool current, ShopScreen sh){
        
		locked = locki;
		shopScreen = sh;
		
		item = surf;
		
		item.transform.parent = transform;
		item.transform.localPosition = modelLocation.localPosition;
		
		item.setLocked(locki, sh);
	}
	
	public ShopItem getItem(){
		return item;
	}
	
	public bool isUnlocked(){
		return !locked;
	}
	
	public void refresh(bool locki){
		locked = locki;
		item.setLocked(locki, shopScreen);
	}
	
	public virtual void setUnlocked(bool focus = true, bool immediate = false){
		
		locked = false;
		item.setLocked(false, shopScreen);
		item.setFocus(focus);
	}
	
	public int getItemId(){
		return item.itemId;
	}
	
	public ShopItem getSurfer(){
		return item;
	}
	

	public virtual void setFocus(bool focus){
		item.setFocus(focus);
		
		// With hideOnFocus set, the model is turned off while focused and back on when focus
		// leaves.
		if(hideOnFocus){
			item.gameObject.SetActive(!focus);
		}
		
	}
	
	public virtual void setSelected(bool current){
	}
}
