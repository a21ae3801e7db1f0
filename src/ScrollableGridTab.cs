/*
 * Shop tab that lays items out in a grid filled column by column, pageHeight items per column and
 * pageWidth columns per page, with pages side by side along the scroll axis. Spawning sets the
 * scroll limits and creates one dot for each reachable focus position. Scrolling left or right
 * moves focus to the top item of the neighbouring column, slides the container to it, and lights
 * the matching dot.
 */
using UnityEngine;

public class ScrollableGridTab : ScrollableShopTab
{
    public Transform secondRowPos;
    public GameObject dotPrefab;
    public Transform dotsParent;
    public GameObject leftArrow;
    public GameObject rightArrow;
    protected Vector3 delta;

    protected Dot[] dots;

    public int pageWidth = 3;
    public int pageHeight = 3;

    private int totalColumns;

    protected override void spawnInitialItems(int currentItemId)
    {
        Vector3 pos = firstItemPosition.localPosition;

        // delta is the step from one column to the next and vertdelta the step down one row, both
        // in the container's local space.
        delta = nextItemPosition.localPosition - pos;
        Vector3 vertdelta = secondRowPos.localPosition - firstItemPosition.localPosition;

        int curRow = 0;
        int curCol = 0;
        int curPage = 0;
        // totalColumns counts the first column, then grows only when a column fills and more items
        // follow. With height 3, seven items give 3 columns and six items give 2.
        totalColumns = (items.Length > 0) ? 1 : 0;

        for (int i = 0; i < items.Length; i++)
        {
            GameObject item = (GameObject)GameObject.Instantiate(itemDataPrefab, pos, Quaternion.identity);
            item.transform.parent = scrollingContainer;
            item.transform.localPosition = pos;
            pos += vertdelta;

            ItemsGridObject iugo = item.GetComponent<ItemsGridObject>();
            bool unlock = gameEngine.isItemUnlocked(items[i]);
            iugo.init(items[i], !unlock, currentItemId == items[i].itemId, shopScreen);
            shopItems.Add(iugo);
            // Here curRow counts down a column and the second value is the global column across
            // pages, e.g. page 1, column 2 with width 3 gives 5.
            iugo.setLocation(curRow, curCol + curPage * pageWidth, curPage);
            ids.Add(items[i].itemId);


            curRow++;
            // When a column fills, placement restarts at the top of the next column. After the
            // last column of a page the page advances: with width and height 3, item 9 starts page
            // 1 at column offset 3.
            if (curRow == pageHeight)
            {
                curCol++;
                if (i < items.Length - 1)
                {
                    totalColumns++;
                }
                curRow = 0;
                if (curCol < pageWidth)
                {
                    pos = firstItemPosition.localPosition + (pageWidth * curPage + curCol) * delta;
                }
                else
                {
                    curPage++;
                    pos = firstItemPosition.localPosition + (pageWidth * curPage) * delta;
                    curCol = 0;
                }
            }
        }

        // maxX is the container's starting x. minX is that x minus the local x of the first item
        // on the last page and one more column step.
        maxX = scrollingContainer.localPosition.x;


        int itemsPerPage = pageWidth * pageHeight;

        // With 9 items per page, 10 items give last page 1 and index 9. 18 items also give index
        // 9, because an exact multiple is moved back one page.
        int lastPage = shopItems.Count / itemsPerPage;

        if (shopItems.Count % itemsPerPage == 0)
        {
            lastPage--;
        }

        int lastIndex = lastPage * itemsPerPage;

        minX = scrollingContainer.localPosition.x - shopItems[lastIndex].transform.localPosition.x
            - delta.x;

        // Two fewer dots than columns, covering the dot indices that scrollToSurfer can produce.
        createDots(totalColumns - 2);
    }

    protected void createDots(int dotsl)
    {
        dots = new Dot[dotsl];
        Vector3 pos = dotsParent.transform.position;

        Vector3 delt = new Vector3(0.3f, 0, 0);

        for (int i = 0; i < dotsl; i++)
        {
            GameObject item = (GameObject)GameObject.Instantiate(dotPrefab, pos, Quaternion.identity);
            item.transform.parent = dotsParent;
            pos += delt;
            dots[i] = item.GetComponent<Dot>();
        }
    }

    protected void activateDot(int ind)
    {
        // Only the dot at ind is marked current. The left arrow hides on the first dot and the
        // right arrow on the last.
        for (int i = 0; i < dots.Length; i++)
        {
            dots[i].setCurrent(ind == i);
        }

        if (ind == 0)
        {
            if (leftArrow.activeInHierarchy)
            {
                leftArrow.SetActive(false);
            }
        }
        else
        {
            if (!leftArrow.activeInHierarchy)
            {
                leftArrow.SetActive(true);
            }
        }

        if (ind == dots.Length - 1)
        {
            if (rightArrow.activeInHierarchy)
            {
                rightArrow.SetActive(false);
            }
        }
        else
        {
            if (!rightArrow.activeInHierarchy)
            {
                rightArrow.SetActive(true);
            }
        }
    }

    public override void scrollLeft()
    {
        // The column is global across pages. Moving left only happens above column 1, and the
        // target is the top item of the previous column because items are stored pageHeight per
        // column, e.g. column 4 with height 3 targets index 9.
        int col = ((ItemsGridObject)focusedElement).getColumn();
        if (col > 1)
        {
            int ni = (col - 1) * pageHeight;
            ShopUIObject dest = shopItems[ni];
            if (focusedElement != dest)
            {
                focusedElement.setFocus(false);
                focusedElement = dest;
                focusedElement.setFocus(true);
                gameEngine.notifyFocusedItem(focusedElement.getItem());
            }

            scrollToSurfer(dest);
        }

        // The click plays even when the column limit blocks the move.
        gameEngine.playClick();
    }

    public override void scrollRight()
    {
        int col = ((ItemsGridObject)focusedElement).getColumn();
        // col + 1 can be at most totalColumns - 2, so focus never moves right into the last
        // column.
        if (col < totalColumns - 2)
        {
            int ni = (col + 1) * pageHeight;
            ShopUIObject dest = shopItems[ni];
            if (focusedElement != dest)
            {
                focusedElement.setFocus(false);
                focusedElement = dest;
                focusedElement.setFocus(true);
                gameEngine.notifyFocusedItem(focusedElement.getItem());
            }

            scrollToSurfer(dest);
        }

        gameEngine.playClick();
    }

    protected override void scrollToSurfer(ShopUIObject obj)
    {
        // World-space distance that brings the object to the scroll start. The destination is
        // clamped so the container's x never exceeds maxX.
        float dx = scrollingStart.position.x - obj.transform.position.x;

        startAlignPos = scrollingContainer.transform.localPosition;

        destAlignPos = startAlignPos + dx * Vector3.right;

        if (destAlignPos.x > maxX)
        {
            destAlignPos = new Vector3(maxX, destAlignPos.y, destAlignPos.z);
        }
        // Columns map to dots by subtracting one, and column totalColumns - 2 is pulled back once
        // more. With 6 columns and 4 dots, columns 0 and 1 give dot 0, columns 2 to 4 give dots 1
        // to 3, and column 5 gives dot 3.
        int curc = ((ItemsGridObject)obj).getColumn();

        if (curc >= 1)
        {
            curc--;
        }

        if (curc == totalColumns - 2)
        {
            curc--;
        }
        activateDot(curc);

        aligning = true;
        alignTime = 0f;
        float mag = Mathf.Abs(dx);

        // Speed is alignSpeed divided by the distance, e.g. a distance of 2 gives half of
        // alignSpeed. A distance of zero uses alignSpeed unchanged.
        curAlignSpeed = (mag != 0) ? (1f / mag) * alignSpeed : alignSpeed;
    }

    public override void unlockItem(ShopItem item)
    {
        base.unlockItem(item);
        ((ItemsGridObject)selectedItem).handleSelected();
    }
}
