/*
 * One character slot in a selection list. Show binds it to an id, unlocks it when the saved
 * current level is greater than that id, marks it new when the level equals id + 1, and clears its
 * focus highlight. Selection is passed to the online select screen when isOnline is set, and to
 * the single-player select screen otherwise.
 */
using UnityEngine;

public class FlySelectionItem : MonoBehaviour
{
    public bool isOnline;

    public FocusedButton focusedButton;

    public GameObject notUnlockedObj;
    public GameObject heroObj;
    public GameObject newObj;
    public GameObject focusObj;

    private Animator lockedAnimation;

    private bool isUnlocked;

    private int thisId = -1;

    public bool IsUnlocked
    {
        get { return isUnlocked; }
    }

    private void Awake()
    {
        lockedAnimation = notUnlockedObj.GetComponent<Animator>();
    }

    public void Show(int id)
    {
        thisId = id;

        // Example: with current level 3, ids 0 to 2 are unlocked, and id 2 also gets the new
        // marker because 3 equals 2 + 1.
        SetUnlocked(SaveManager.GetCurrentLevel() > id);
        CheckIsNew();
        SetFocusState(false);
    }

    public void SetUnlocked(bool state)
    {
        notUnlockedObj.SetActive(!state);
        heroObj.SetActive(state);
        isUnlocked = state;
    }

    public void CheckIsNew()
    {
        newObj.SetActive(SaveManager.GetCurrentLevel() == thisId + 1);
    }

    public void SetFocusState(bool state)
    {
        focusObj.SetActive(state);
    }

    public void PlayLockedAnimation()
    {
        lockedAnimation.Play("flyLocked", 0, 0);
    }

    public void OnSelected()
    {
        if (!isOnline)
        {
            SingleSelectScreen.Instance.OnFlyItemSelected(this);
        }
        else
        {
            OnlineSelectScreen.Instance.OnFlyItemSelected(this);
        }
    }
}
