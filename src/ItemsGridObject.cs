/*
 * Shop grid cell that records its row, column and page, and shows exactly one of its state objects
 * for its locked and selected status. init and setUnlocked both refresh that visual state, and
 * handleSelected passes the cell back to the shop screen.
 */
using UnityEngine;

public class ItemsGridObject : ShopUIObject
{
    public GameObject[] stateObjects;

    protected GridItemState currentState;

    protected int row;
    protected int column;
    protected int page;

    public void setLocation(int r, int c, int p)
    {
        row = r;
        column = c;
        page = p;
    }

    public int getPage()
    {
        return page;
    }

    public int getRow()
    {
        return row;
    }

    public int getColumn()
    {
        return column;
    }

    public override void init(ShopItem surf, bool locki, bool current, ShopScreen sh)
    {
        base.init(surf, locki, current, sh);
        setSelected(current);
    }

    protected void setState(GridItemState st)
    {
        currentState = st;

        // stateObjects must be ordered to match GridItemState's numeric values. Each entry is
        // toggled only when its active state differs from the target.
        for (int i = 0; i < stateObjects.Length; i++)
        {
            if (i == (int)currentState)
            {
                if (!stateObjects[i].activeInHierarchy)
                {
                    stateObjects[i].SetActive(true);
                }
            }
            else
            {
                if (stateObjects[i].activeInHierarchy)
                {
                    stateObjects[i].SetActive(false);
                }
            }
        }
    }

    public override void setUnlocked(bool focus = true, bool immediate = false)
    {
        base.setUnlocked(focus, immediate);
        setSelected(focus);
    }

    public override void setSelected(bool current)
    {
        // Locked and unselected stays LOCKED, locked and selected becomes LOCKED_SELECTED, and
        // unlocked becomes UNLOCKED or UNLOCKED_SELECTED.
        GridItemState st = GridItemState.LOCKED;
        if (!locked)
        {
            if (current)
            {
                st = GridItemState.UNLOCKED_SELECTED;
            }
            else
            {
                st = GridItemState.UNLOCKED;
            }
        }
        else
        {
            if (current)
            {
                st = GridItemState.LOCKED_SELECTED;
            }
        }

        setState(st);
    }

    public void handleSelected()
    {
        shopScreen.handleSelected(this);
    }
}
