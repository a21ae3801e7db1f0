/*
 * Tracks up to two touches and turns drags into swipe states that other code polls. Update gives
 * each new finger a free SwipeTouch slot. It compares how far the finger has moved from its start
 * point against swipeDelta vertically or horSwipeDelta horizontally, and resets the slot when the
 * finger lifts. getSwipeState returns and clears the first recorded swipe. getTouchesDir sums up
 * and down swipes and marks them as used. setForPlaying limits detection to vertical swipes, and
 * blockForTimeout ignores all input for lockTimeout seconds.
 */
using UnityEngine;
using System.Collections;

public class SwipeTouch
{
	public Vector3 startPos = Vector3.zero;
	public int fingerId = 0;
	public MultiSwipeState currentState = MultiSwipeState.NONE;
}

public class MultitouchSwipeInputHandler : MonoBehaviour 
{
	/// <summary>
	/// Touch positions are in screen pixels, so a drag must move strictly more than 3 pixels
	/// vertically, or 5 horizontally, before a swipe is recorded.
	/// </summary>
	protected float halfW, halfH, swipeDelta = 3f;
	protected float horSwipeDelta = 5f;
	/// <summary>
	/// Number of fingers that hold slots; Update keeps it between 0 and 2.
	/// </summary>
	protected int currentFingers = 0;
	protected float currentDel;
	protected float currentDelX;
	/// <summary>
	/// When true, Update detects only UP and DOWN; it is set through setForPlaying.
	/// </summary>
	protected bool handlingGameplay = false;
	protected float lockTimeout = 0.3f;

	/// <summary>
	/// Two slots, one for each tracked finger; a third finger that lands while both are held is
	/// ignored.
	/// </summary>
	protected SwipeTouch[] touches = new SwipeTouch[2];
	
	/// <summary>
	/// Both slots must be created here before Update or the query methods read them.
	/// </summary>
	void Start() {
		halfW = Screen.width / 2.0f;
		halfH = Screen.height / 2.0f;
		touches[0] = new SwipeTouch();
		touches[1] = new SwipeTouch();
	}
	
	/// <summary>
	/// While true, Update ignores every touch; scheduledUnlock clears it.
	/// </summary>
	protected bool blocked = false;
	/// <summary>
	/// Loop index shared by every slot scan; each scan resets it to zero first.
	/// </summary>
	int k;
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {
		if(blocked)
			return;
		k = 0;
		for(int i = 0; i < Input.touches.Length; i ++) {
			if(Input.touches[i].phase == TouchPhase.Began) {
				// The first finger always takes slot 0; a second finger takes the first slot whose
				// state is NONE.
				if(currentFingers == 0) {
					touches[0].startPos = Input.touches[i].position;
					touches[0].fingerId = Input.touches[i].fingerId;
					touches[0].currentState = MultiSwipeState.PRESSED;
					currentFingers = 1;
				}else if(currentFingers == 1) {
					k = 0;
					while(k < touches.Length) {
						if(touches[k].currentState == MultiSwipeState.NONE) {
							touches[k].startPos = Input.touches[i].position;
							touches[k].fingerId = Input.touches[i].fingerId;
							touches[k].currentState = MultiSwipeState.PRESSED;
							currentFingers = 2;
							break;
						}
						k ++;
					}
				}
			}else if(Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary) {
				// In gameplay mode only vertical distance counts: a start y of 100 and a current y
				// of 104 give +4, which is more than 3, so the slot becomes UP.
				if(this.handlingGameplay) {
					k = 0;
					while(k < touches.Length) {
						// Only a slot that is still PRESSED gets a direction, so a recorded swipe
						// stays until it is read, and later movement of the same finger cannot
						// change it.
						if(touches[k].currentState == MultiSwipeState.PRESSED && touches[k].fingerId == Input.touches[i].fingerId) {
							currentDel = Input.touches[i].position.y - touches[k].startPos.y;
							if(currentDel > swipeDelta) {
								touches[k].currentState = MultiSwipeState.UP;
							}else if(currentDel < -swipeDelta) {
								touches[k].currentState = MultiSwipeState.DOWN;
							}
						}
						k ++;
					}
				}else{
					k = 0;
					while(k < touches.Length) {
						if(touches[k].currentState == MultiSwipeState.PRESSED && touches[k].fingerId == Input.touches[i].fingerId) {
							currentDel = Input.touches[i].position.y - touches[k].startPos.y;
							currentDelX = Input.touches[i].position.x - touches[k].startPos.x;
							// The axis that moved farther decides. If the horizontal move is
							// larger but within horSwipeDelta, nothing is recorded and the
							// vertical check is not tried. For example, dx 4 and dy 2: 4 is more
							// than 2 but not more than 5, so the slot stays PRESSED.
							if(Mathf.Abs(currentDelX) > Mathf.Abs(currentDel)) {
								if(currentDelX > horSwipeDelta) {
									touches[k].currentState = MultiSwipeState.RIGHT;
								}else if(currentDelX < -horSwipeDelta) {
									touches[k].currentState = MultiSwipeState.LEFT;
								}
							}else if(currentDel > swipeDelta) {
								touches[k].currentState = MultiSwipeState.UP;
							}else if(currentDel < -swipeDelta) {
								touches[k].currentState = MultiSwipeState.DOWN;
							}
						}
						k ++;
					}
				}
			}else if(Input.touches[i].phase == TouchPhase.Ended || Input.touches[i].phase == TouchPhase.Canceled) {
				k = 0;
				while(k < touches.Length) {
					// Every slot with a matching fingerId is reset and lowers the finger count,
					// which is then held at zero or above.
					if(touches[k].fingerId == Input.touches[i].fingerId) {
						touches[k].currentState = MultiSwipeState.NONE;
						currentFingers --;
						if(currentFingers < 0)
							currentFingers = 0;
					}
					k ++;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the direction of the first slot that holds one and resets that slot to NONE, so each
	/// swipe is reported once; slots marked SWIPPED_UP or SWIPPED_DOWN are skipped.
	/// </summary>
	public MultiSwipeState getSwipeState() {
		MultiSwipeState res;
		for(int i = 0; i < touches.Length; i ++) {
			if(touches[i].currentState == MultiSwipeState.LEFT || touches[i].currentState == MultiSwipeState.RIGHT || touches[i].currentState == MultiSwipeState.DOWN || touches[i].currentState == MultiSwipeState.UP) {
				res = touches[i].currentState;
				bool lockSwipe = false;
				if(!lockSwipe)
					touches[i].currentState = MultiSwipeState.NONE;
				return res;
			}
		}
		return MultiSwipeState.NONE;
	}
	
	public void setForPlaying(bool flag) {
		this.handlingGameplay = flag;
	}
	
	/// <summary>
	/// Clears all slots and the finger count, then ignores input for lockTimeout seconds, 0.3 by
	/// default.
	/// </summary>
	public void blockForTimeout() {
		blocked = true;
		for(int i = 0; i < touches.Length; i ++) {
			touches[i].currentState = MultiSwipeState.NONE;
		}
		currentFingers = 0;
		// A block still pending is replaced, so input stays ignored for the whole timeout.
		StopAllCoroutines();
		StartCoroutine(scheduledUnlock(lockTimeout));
	}
	
	/// <summary>
	/// Waits t seconds of scaled game time, then lets Update read touches again.
	/// </summary>
	IEnumerator scheduledUnlock(float t) {
		yield return new WaitForSeconds(t);
		blocked = false;
	}
	
	/// <summary>
	/// Net vertical swipe count: each UP adds 1 and each DOWN subtracts 1, so one up and one down
	/// give 0. Counted slots become SWIPPED_UP or SWIPPED_DOWN, so later calls to either query skip
	/// them until the finger lifts.
	/// </summary>
	public int getTouchesDir() {
		int acc = 0;
		for(int i = 0; i < touches.Length; i ++) {
			if(touches[i].currentState == MultiSwipeState.UP) {
				acc ++;
				touches[i].currentState = MultiSwipeState.SWIPPED_UP;
			}else if(touches[i].currentState == MultiSwipeState.DOWN) {
				acc --;
				touches[i].currentState = MultiSwipeState.SWIPPED_DOWN;
			}
		}
		return acc;
	}
}
