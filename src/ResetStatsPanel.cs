/*
 * Confirmation dialog for resetting saved stats, driven from OptionsScreen. Show focuses the first
 * button, SwitchButtons toggles between the two, and a press resets stats only when the second
 * button is selected.
 */
using UnityEngine;

public class ResetStatsPanel : MonoBehaviour
{
	public OptionsScreen optionsScreen;
	
	public GameObject parentObj;
	public FocusedButton[] buttons;
	
	private int currentButton = 0;
	
	private bool isVisible = false;
	
	public bool IsVisible { get { return isVisible; } }
	
	public void Show()
	{
		parentObj.SetActive(true);
		
		buttons[0].showFocus(false);
		buttons[1].showFocus(false);
		
		optionsScreen.setFocusOver(buttons[0]);
		
		currentButton = 0;
		
		isVisible = true;
	}
	
	public void SwitchButtons()
	{
		buttons[currentButton].showFocus(false);
		
		if(currentButton == 0)
		{
			currentButton = 1;
		}
		else
		{
			currentButton = 0;
		}
		
		buttons[currentButton].showFocus(true);
	}
	
	public void OnButtonPress()
	{
		if(currentButton == 1)
		{
			ResetStats();
		}
		
		Hide();
	}
	
	public void OnYes()
	{
		ResetStats();
		
		Hide();
	}
	
	public void OnNo()
	{
		Hide();
	}
	
	public void Hide()
	{
		parentObj.SetActive(false);
		
		// Focus returns to the options screen's buttons[5] whichever way the panel closes.
		optionsScreen.setFocusOver(optionsScreen.buttons[5]);
		
		isVisible = false;
	}
	
	public void ResetStats()
	{
		SaveManager.ResetStats();
	}
}
