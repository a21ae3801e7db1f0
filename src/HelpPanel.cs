/*
 * Shows the help screen, links its stats button back to the first button for navigation, and shows
 * the control scheme images that match the number of connected joysticks. Back hides the screen,
 * then returns to the main screen with button 3 focused.
 */
using UnityEngine;
using System.Collections;

public class HelpPanel : GameScreen
{
	public FocusedButton statsButton;
	public GameObject[] player1_sheme;
	public GameObject[] player2_sheme;
	
	public override void show()
	{
		base.show();
		statsButton.leftButton = buttons[0];
		statsButton.upButton = buttons[0];
		// The neighbour list is rebuilt because links assigned after Awake are not seen by
		// navigation until then.
		statsButton.CreateFocusList();
		int jc = TeamUtility.IO.InputAdapter.Instance.JoystickCount;
		// With 0 joysticks both players show the first image, with 1 player 1 shows the second,
		// and with 2 or more both show the second.
		player1_sheme[0].SetActive(jc == 0);
		player1_sheme[1].SetActive(jc >= 1);
		player2_sheme[0].SetActive(jc <= 1);
		player2_sheme[1].SetActive(jc >= 2);
	}
	
	public void OnBack()
	{
		StartCoroutine(DelayMenu());
	}
	
	private IEnumerator DelayMenu()
	{
		GUIController.Instance.HideCurrentScreen();
		yield return new WaitForSeconds(0.3f);
		GUIController.Instance.showState(ScreenType.MAIN_SCREEN);
		GUIController.Instance.ChangeFocusInCurrentScreen(3);
	}
	
	public override bool HandleBackPress()
	{
		base.HandleBackPress();
		OnBack();	
		return true;
	}
}
