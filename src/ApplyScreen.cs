/*
 * Shows a confirmation panel with two buttons after display settings are applied, and runs a
 * ten-second countdown that calls optionsScreen.OnApplyNo itself if no choice is made. Show resets
 * the selection to index 0, the No button, so it must run before SwitchButtons or OnButtonPress;
 * Hide stops the countdown.
 */
using UnityEngine;
using System.Collections;

public class ApplyScreen : MonoBehaviour {
	public OptionsScreen optionsScreen;
	public GameObject parentObj;
	public TextMesh[] resetInText;
	public FocusedButton[] buttons;
	private int currentButton;
	private bool isVisible;

	public bool IsVisible{
		get{
			return isVisible;
		}
	}

	public void Show(){
		parentObj.SetActive(true);
		// Stopping by name first restarts the countdown from ten instead of running two timers
		// when Show is called again.
		StopCoroutine("Wait");
		StartCoroutine("Wait");
		buttons[0].showFocus(false);
		buttons[1].showFocus(false);
		optionsScreen.setFocusOver(buttons[0]);
		currentButton = 0;
		isVisible = true;
	}
	public void SwitchButtons(){
		buttons[currentButton].showFocus(false);
		if(currentButton == 0){
			currentButton = 1;
		}
		else{
			currentButton = 0;
		}
		buttons[currentButton].showFocus(true);
	}
	public void OnButtonPress(){
		if(currentButton == 0){
			optionsScreen.OnApplyNo();
		}
		else{
			optionsScreen.OnApplyYes();
		}
	}
	public void Hide(){
		StopCoroutine("Wait");
		parentObj.SetActive(false);
		isVisible = false;
	}
	private IEnumerator Wait(){
		int seconds = 10;
		float time = (float)seconds;
		resetInText[0].text = "Reverting to previous display"+'\n'+string.Format("settings in {0} seconds", seconds);
		resetInText[1].text = resetInText[0].text;
		do{
			yield return null;
			time -= Time.unscaledDeltaTime;
			// The shown number drops once the remaining time falls a full second below it, e.g.
			// time 8.98 with seconds 10 shows 9.
			if(time < seconds-1){
				seconds--;
				// Seconds reaches 0 only after time goes below 0, so the loop exits that frame
				// while the text still shows 1.
				if(seconds > 0){
					resetInText[0].text = "Reverting to previous display"+'\n'+string.Format("settings in {0} seconds", seconds);
					resetInText[1].text = resetInText[0].text;
				}
			}
		}while(time > 0f);
		optionsScreen.OnApplyNo();
	}
}
