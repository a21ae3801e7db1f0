/*
 * Multiplayer menu. When shown, it links the stats button into focus navigation, shows the menu
 * avatar, and brings in the stats and logo panels. Split screen dismisses these and switches to
 * the split select state, while search and create pass on to MultiplayerManager. Back hides the
 * screen, waits 0.3 seconds, returns to the main menu and moves focus there.
 */
using UnityEngine;
using System.Collections;

public class MultiMenuScreen : GameScreen {

    public FocusedButton statsButton;

    public override void show(){
        base.show();
        statsButton.leftButton = buttons[4];
        statsButton.upButton = buttons[3];
        statsButton.downButton = buttons[4];
        statsButton.CreateFocusList();

        GUIController.Instance.ShowMenuAvatar();
        GUIController.Instance.statsButtonsPanel.BringIn();
        GUIController.Instance.logoPanel.BringIn();

        AvatarsManager.Instance.SetAvatarBorderColor(0, BorderColorType.Yellow);
    }

    public override void hide(bool hideNow = true) {
        base.hide(hideNow);
    }

    public void OnSplitScreen(){
        GUIController.Instance.showState(ScreenType.SPLIT_SELECT);

        GUIController.Instance.HideMenuAvatar(false);

        GUIController.Instance.logoPanel.Dismiss();
        GUIController.Instance.statsButtonsPanel.Dismiss();
    }

    public void OnSearchGames(){
        MultiplayerManager.Instance.SearchGames();
    }

    public void OnInviteFriend(){

    }

    public void OnCreateGame(){
        MultiplayerManager.Instance.CreateLobby();
    }

    public void OnBack(){
        StartCoroutine(DelayMenu());
    }

    private IEnumerator DelayMenu(){
        GUIController.Instance.HideCurrentScreen(false);
        yield return new WaitForSeconds(0.3f);
        GUIController.Instance.showState(ScreenType.MAIN_SCREEN);
        GUIController.Instance.ChangeFocusInCurrentScreen(1);
    }
    
    public override bool HandleBackPress(){
        // OnBack only starts the coroutine, so the base handling below runs before the screen is
        // actually hidden. The base result is returned unchanged.
        OnBack();
        return base.HandleBackPress();
    }
}
