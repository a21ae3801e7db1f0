/*
 * Menu screen that, when shown, links a separate stats button to the screen's first button for
 * focus navigation. On a back press it hides itself and returns to the main menu after a short
 * delay.
 */
using UnityEngine;
using System.Collections;

public class LeaderboardsPanel : GameScreen {

    public FocusedButton statsButton;

    public override void show(){
        base.show();
        statsButton.leftButton = buttons[0];
        statsButton.upButton = buttons[0];
        statsButton.CreateFocusList();
    }

    public void OnBack(){
        StartCoroutine(DelayMenu());
    }

    private IEnumerator DelayMenu(){
        // Hiding first and then waiting 0.3 seconds keeps this screen's hide apart from the main
        // screen's show. The focus change runs only after the main screen is shown.
        GUIController.Instance.HideCurrentScreen(false);
        yield return new WaitForSeconds(0.3f);
        GUIController.Instance.showState(ScreenType.MAIN_SCREEN);
        GUIController.Instance.ChangeFocusInCurrentScreen(6);
    }

    public override bool HandleBackPress(){
        base.HandleBackPress();
        OnBack();
        return true;
    }
}
