/*
 * On/off toggle: setState stores the flag and shows the on object or the off object, never both.
 */
using UnityEngine;

public class SwitchButton : MonoBehaviour
{
	public GameObject onButton;
	public GameObject offButton;
	
	protected bool switchedOn = true;
	
	public void setState(bool ison)
	{
		switchedOn = ison;
		
		onButton.SetActive(switchedOn);
		offButton.SetActive(!switchedOn);
	}
	
	public void handleOff()
	{
		setState(false);
	}
	
	public void handleOn()
	{
		setState(true);
	}
}
