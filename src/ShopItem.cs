/*
 * Holds one shop entry's data and its on-screen model, showing lockedObject or unlockedObject
 * according to the lock state and easing its scale between a focused and an unfocused size.
 */
using UnityEngine;

public class ShopItem : MonoBehaviour {

	public int itemId;
	public int scoreToUnlock;
	
	public GameObject unlockedObject;
	public GameObject lockedObject;
	
	protected bool locked;
	
	protected bool focused;
	
	protected Vector3 destScale;
	protected Vector3 startScale;
	
	protected ShopScreen shopScreen;
	
	public GameObject playerPrefab;
	
	public bool unlockedByLike;
	public ItemType itemType;
	
	public int starsToUnlock = 100;
    public string itemName = "CZESIO";

    public float upScale = 2.3f;
    public float downScale = 1.3f;
	
    protected Vector3 focusedScale = new Vector3(2.3f, 2.3f, 1f);
    protected Vector3 unfocusedScale = new Vector3(1.3f, 1.3f, 1f);

    protected float timeFocus = 1.0f;
    public bool scaleOnFocus = true;

    public void setLocked(bool flag, ShopScreen shopSc){
		
		locked = flag;
		shopScreen = shopSc;
		unlockedObject.SetActive(!locked);
		lockedObject.SetActive(locked);
	}
	
	public bool isUnlocked(){
		return !locked;
	}
	
    private void Awake() {
		// Rebuilds both scales from upScale and downScale, replacing the field initializers, and
		// starts the model at the unfocused size.
		focusedScale = new Vector3(upScale, upScale, 1f);
		unfocusedScale = new Vector3(downScale, downScale, 1f);
		transform.localScale = unfocusedScale;
	}
	
	public virtual void setFocus(bool foc){
		
		// Only a change of state restarts the animation, and it starts from the model's current
		// scale, so a reversal part way through eases back smoothly.
		if(focused != foc){
			focused = foc;
			timeFocus = 0f;
			
			startScale = transform.localScale;
			
			if(focused){
				destScale = focusedScale;
			}else{
				destScale = unfocusedScale;
			}
		}
	}
	
	public void setForMenu(){
	}
	
	protected void handleScale(){
		if(timeFocus < 1f){
			// The animation takes 0.25 s: after 0.125 s an item growing from 1.3 to 2.3 is at 1.8.
			// timeFocus starts at 1, so nothing animates before the first setFocus.
			timeFocus += Time.deltaTime * 4f;
			
			transform.localScale = Vector3.Lerp(startScale, destScale, timeFocus);
		}
	}
	
    private void Update(){
        if(scaleOnFocus)
		    handleScale();
	}
}
