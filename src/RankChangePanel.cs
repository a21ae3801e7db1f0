/*
 * Shows rank and skill changes as signed text, green for zero or gains and red for losses. It
 * blocks game input while shown and hides itself after three seconds.
 */
using UnityEngine;
using System.Collections;

public class RankChangePanel : MonoBehaviour
{
	public GameObject parentObj;
	
	public Color redColor;
	public Color greenColor;
	
	public ShadowText rankText;
	public ShadowText skillText;
	
	private bool isVisible = false;
	
	public bool IsVisible { get { return isVisible; } }
	
	public void Show(int rankChange, int skillChange)
	{
		isVisible = true;
		
		parentObj.SetActive(true);
		
		UpdateRankChange(rankChange);
		
		if(skillChange >= 0)
		{
			skillText.Text = string.Format("+{0}", skillChange);

			skillText.SetColor(greenColor);
		}
		else
		{
			skillText.Text = string.Format("{0}", skillChange);
			
			skillText.SetColor(redColor);
		}
		
		GameEngine.Instance.DisableInput();
		
		// Stopping the named coroutine first restarts the three-second timer when Show is called
		// again while visible.
		StopCoroutine("Hide");
		
		StartCoroutine("Hide");
	}
	
	public void UpdateRankChange(int rankChange)
	{
		// Rank changes appear only once the saved multiplayer play count reaches 5; before that
		// the text reads NOT YET.
		if(SaveManager.GetULongValue(ULongKeys.TotalMultiPlays, 0) >= 5)
		{
			if(rankChange >= 0)
			{
				if(rankChange == 0)
				{
					rankText.Text = "-";
				}
				else
				{
					rankText.Text = string.Format("+{0}", rankChange);
				}
				
				rankText.SetColor(greenColor);
			}
			else
			{
				rankText.Text = string.Format("{0}", rankChange);
				
				rankText.SetColor(redColor);
			}
		}
		else
		{
			rankText.Text = "NOT YET";
			
			rankText.SetColor(redColor);
		}
	}
	
	IEnumerator Hide()
	{
		yield return new WaitForSeconds(3.0f);
		
		HideNow();
	}
	
	public void HideNow()
	{
		// Pairs with the DisableInput call in Show.
		GameEngine.Instance.EnableInput();
		
		isVisible = false;
		
		parentObj.SetActive(false);
	}
}
