using UnityEngine;

/// <summary>
/// Status dots.
/// </summary>
public class StatusDots : MonoBehaviour
{
	public ShadowText dotsText;

	//keep track of dot time
	private float dotTime;

	void Start()
	{
		dotTime = 0f;
		dotsText.Text = string.Empty;
	}

	void Update()
	{
		UpdateDots();
	}

	/// <summary>
	/// Updates the dots number
	/// </summary>
	public void UpdateDots()
	{
		// Four steps a second: ".", ".." and "..." each show for 0.25 s, repeating every 0.75 s.
		dotTime += Time.deltaTime * 4f;
		int extraDots = Mathf.FloorToInt(dotTime) % 3;
		string dots = ".";
		for (int i = 0; i < extraDots; i++)
		{
			dots += ".";
		}
		dotsText.Text = dots;
	}
}
