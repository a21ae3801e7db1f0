/*
 * Spreads a score over ScoreGUI digits, least significant first: 305 sets scores[0] to 5,
 * scores[1] to 0, scores[2] to 3 and the rest to 0. Digits beyond scores.Length are dropped, and
 * zero uses Reset.
 */
using UnityEngine;

public class ScoreCounter : MonoBehaviour 
{
	public ScoreGUI[] scores;
	
	public void showScore(int score)
	{
		if(score == 0)
		{
			for(int i = 0; i < scores.Length; i++)
			{
				scores[i].Reset();
			}
		}
		else
		{
			string scoreString = score.ToString();
			
			for(int i = 0; i < scoreString.Length && i < scores.Length; i++)
			{
				int val = int.Parse(scoreString[scoreString.Length-1-i].ToString());
				
				scores[i].showNumber(val);
			}
			
			for(int i = scoreString.Length; i < scores.Length; i++)
			{
				scores[i].showNumber(0);
			}
		}
	}
}
