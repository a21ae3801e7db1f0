/*
 * Handles one digit position: numbers holds a SingleNumber for each digit value, and showNumber
 * hides the old digit and animates the new one only when the value changes.
 */
using UnityEngine;

public class ScoreGUI : MonoBehaviour
{
	protected int currentNumberIndex;
	public SingleNumber[] numbers;
	
	// Use this for initialization
	void Start ()
	{
		numbers[currentNumberIndex].setVisible(true);
		
		for(int i = 1; i < numbers.Length; i++)
		{
			numbers[i].setVisible(false);
		}
	}

	public void showNumber(int num)
	{
		if(currentNumberIndex != num)
		{
			numbers[currentNumberIndex].hide();
		
			currentNumberIndex = num;
		
			numbers[currentNumberIndex].show();
		}
	}
	
	/// <summary>
	/// Shows 0 at once instead of animating.
	/// </summary>
	public void Reset()
	{
		if(currentNumberIndex != 0)
		{
			numbers[currentNumberIndex].hide();
		
			currentNumberIndex = 0;
			
			numbers[currentNumberIndex].ShowNow();
		}
	}
}
