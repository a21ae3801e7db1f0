/*
 * Shows the last three digits of the score, zero-padded: 7 becomes 007 and 1234 becomes 234.
 */
using UnityEngine;

public class ZegarHandlerText : ZegarHandler {
	public SpriteText label;

	public override void handleScore(int score){
		string scoreString = "000" + score;
		scoreString = scoreString.Substring(scoreString.Length - 3, 3);

		label.Text = scoreString;
	}
}
