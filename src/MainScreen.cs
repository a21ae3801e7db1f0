/*
 * Main menu screen. When shown, it wires the stats button into focus navigation, brings in the
 * stats and logo panels, and sets avatar 0's border to yellow. Each action dismisses the panels
 * the next screen does not use and switches the GUI state. Exit blacks out the screen and quits
 * after a short delay.
 */
using UnityEngine;
using System.Collections;

public class MainScreen : GameScreen {

    public FocusedButton statsButton;

    public override void show(){
        base.show();
        // The stats button's left and down links both go to button 4, and its up link goes to
        // button 3.
        statsButton.leftButton = buttons[4];
        statsButton.upButton = buttons[3];
        statsButton.downButton = buttons[4];
        statsButton.CreateFocusList();

        GUIController.Instance.statsButtonsPanel.BringIn();
        GUIController.Instance.logoPanel.BringIn();

        AvatarsManager.Instance.SetAvatarBorderColor(0, BorderColorType.Yellow);
    }

    public override void hide(bool hideNow = true) {
        base.hide(hideNow);
    }
	
	public void OnSinglePlayer(){
        GUIController.Instance.logoPanel.Dismiss();
        GUIController.Instance.statsButtonsPanel.Dismiss();
        GUIController.Instance.showState(ScreenType.SINGLEPLAYER_SELECT);
	}
	
	/// <summary>
	/// Unlike the other actions, this leaves the logo and stats panels in place, and the
	/// multiplayer menu brings them in again on show.
	/// </summary>
	public void OnMultiplayer(){
        GUIController.Instance.showState(ScreenType.MULTI_MENU_SCREEN);
	}
	
	public void OnOptions(){
        GUIController.Instance.logoPanel.Dismiss();
        GUIController.Instance.showState(ScreenType.SETTING_SCREEN);
	}

    public void OnHelp(){
        GUIController.Instance.logoPanel.Dismiss();
        GUIController.Instance.showState(ScreenType.HELP);
    }
	
	public void OnExit(){
        // Input is disabled before the 0.3 second blackout, so no other menu action can start
        // while quitting.
        GameEngine.Instance.DisableInput();
        GUIController.Instance.ShowBlack();
        StartCoroutine(ExitDelay());
	}
    IEnumerator ExitDelay(){
        yield return new WaitForSeconds(0.3f);
        Application.Quit();
    }

    public void OnStatistics(){
        GUIController.Instance.logoPanel.Dismiss();
        GUIController.Instance.showState(ScreenType.STATISTICS);
    }

    /// <summary>
    /// Opens the platform's achievements view.
    /// </summary>
    public void OnLeadearboards(){
        Platform.Current.ShowAchievements();
    }

    public override bool HandleBackPress(){
        return base.HandleBackPress();
    }
}
