/*
 * Local two-player character selection screen. show resets both preview halves, and Update polls
 * each unready player's input every frame while the screen is visible. The game starts only once
 * both halves report ready. Back hides the screen, waits 0.3 s, then opens the multiplayer menu
 * with focus on entry 0.
 */
using System.Collections;
using UnityEngine;

public class SplitSelectScreen : GameScreen
{
    /// <summary>
    /// Set in Awake so the preview halves can reach the screen. If several instances wake, the last
    /// one to do so is kept.
    /// </summary>
    public static SplitSelectScreen Instance;

    public SplitScreenFlyPreview[] splitFlyPreview;

    private void Awake()
    {
        Instance = this;
    }

    public override void show()
    {
        base.show();

        splitFlyPreview[0].Show();
        splitFlyPreview[1].Show();
    }

    public override void hide(bool hideNow = false)
    {
        base.hide(hideNow);

        // Preview heroes are destroyed only on an immediate hide. A normal hide leaves them in
        // place.
        if (hideNow)
        {
            splitFlyPreview[0].DestroyCurrentFly();
            splitFlyPreview[1].DestroyCurrentFly();
        }
    }

    public void OnReady()
    {
        if (splitFlyPreview[0].IsReady && splitFlyPreview[1].IsReady)
        {
            GameEngine.Instance.StartLocalMultiPlayer();
        }
    }

    public void OnBack()
    {
        StartCoroutine(DelayMenu());
    }

    private IEnumerator DelayMenu()
    {
        GUIController.Instance.HideCurrentScreen(false);

        yield return new WaitForSeconds(0.3f);

        GUIController.Instance.showState(ScreenType.MULTI_MENU_SCREEN, false);
        GUIController.Instance.ChangeFocusInCurrentScreen(0);
    }

    public bool PlayJump()
    {
        // Both previews are called before combining, so each side jumps. A direct || would skip
        // the second side when the first succeeds. The result is true if either side had a hero.
        bool played1 = splitFlyPreview[0].PlayJump();
        bool played2 = splitFlyPreview[1].PlayJump();

        return played1 || played2;
    }

    public override bool HandleBackPress()
    {
        // The base call's return value is ignored. After starting the delayed return to the menu,
        // this always reports the press as handled.
        base.HandleBackPress();
        OnBack();
        return true;
    }

    void Update()
    {
        if (isVisible())
        {
            HandleInput();
        }
    }

    protected void HandleInput()
    {
        if (UIManager.instance.blockInput)
        {
            return;
        }

        // Loop indices 0 and 1 are cast straight to PlayerID, so the preview array order must
        // match those ids.
        for (int i = 0; i < 2; i++)
        {
            if (splitFlyPreview[i].IsReady)
            {
                continue;
            }

            // Start confirms the choice; direction input on the same frame is then ignored.
            bool keyPressed = InputHandlerManager.Instance.StartPressed((PlayerID)i);
            if (keyPressed)
            {
                splitFlyPreview[i].OnReady();
                continue;
            }

            // All four directions are read before acting. Only LEFT and RIGHT change the
            // character, and if both are pressed in the same frame, both steps are applied.
            bool[] directions = new bool[4];
            bool wasKeyPressed = false;
            for (int j = 0; j < directions.Length; j++)
            {
                directions[j] = InputHandlerManager.Instance.MenuDirectionPressed((Direction)j, (PlayerID)i);
                if (directions[j])
                {
                    wasKeyPressed = true;
                }
            }

            if (wasKeyPressed)
            {
                for (int j = 0; j < directions.Length; j++)
                {
                    if (directions[j])
                    {
                        Direction dir = (Direction)j;
                        switch (dir)
                        {
                            case Direction.LEFT:
                                splitFlyPreview[i].OnPrevFly();
                                break;
                            case Direction.RIGHT:
                                splitFlyPreview[i].OnNextFly();
                                break;
                        }
                    }
                }
            }
        }
    }
}
