/*
 * Shows a player's win count by switching on the first count cup switches and the rest off, and
 * eases a progress bar toward a target in LateUpdate.
 */
using UnityEngine;

public class PlayerWinsCounter : MonoBehaviour 
{
	public SwitchButton[] cupSwitchers;
	
	public UIProgressBar winProgressBar;
	
	private bool updateValue = false;
	
	/// <summary>
	/// Bar units per second, so moving from 0.5 to 1.0 takes one second.
	/// </summary>
	private float lerpSpeed = 0.5f;
	private float targetValue = 0.5f;
	
	public void SetWinCount(int count)
	{
		for(int i = 0; i < cupSwitchers.Length; i++)
		{
			if(i < count)
			{
				cupSwitchers[i].setState(true);
			}
			else
			{
				cupSwitchers[i].setState(false);	
			}
		}
	}
	
	public void UpdateProgress(float value)
	{
		targetValue = value;
		
		updateValue = true;
	}
	
	public void ResetProgress()
	{
		updateValue = false;
		
		winProgressBar.Value = 0.5f;
	}
	
	void LateUpdate()
	{
		if(updateValue)	
		{
			// Each frame the value moves toward the target by at most deltaTime times lerpSpeed
			// and is clamped when it arrives, which also stops the updating.
			float val = winProgressBar.Value;
			
			if(val < targetValue)
			{
				val += Time.deltaTime * lerpSpeed;
				
				if(val >= targetValue)
				{
					val = targetValue;
					
					updateValue = false;
				}
				
				winProgressBar.Value = val;
			}
			
			if(val > targetValue)
			{
				val -= Time.deltaTime * lerpSpeed;
				
				if(val <= targetValue)
				{
					val = targetValue;
					
					updateValue = false;
				}
				
				winProgressBar.Value = val;
			}
		}
	}
}
