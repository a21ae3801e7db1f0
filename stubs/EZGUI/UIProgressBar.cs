// Stand-in for EZ GUI's UIProgressBar and EZScreenPlacement (a Unity UI asset): a bar whose value stays
// in 0..1, and a placement that follows the camera.
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

public class EZScreenPlacement : MonoBehaviour
{
	/// <summary>Places the object again for the current screen size; with nothing drawn, the placement stays.</summary>
	public void UpdateCamera()
	{
	}
}
