// Stand-in for EZ GUI's UIButton and UIButton3D (a Unity UI asset): a button with a control state and
// the method it calls, by name, on the script it names when it is clicked.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;
	CONTROL_STATE state;

	public bool controlIsEnabled { get { return state != CONTROL_STATE.DISABLED; } }

	public void SetControlState(CONTROL_STATE s)
	{
		state = s;
	}

	/// <summary>What EZ GUI does when the button is clicked: an enabled button calls its method.</summary>
	public void Click()
	{
		if (controlIsEnabled && scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
	}
}

/// <summary>The 3D button: it works as UIButton does.</summary>
public class UIButton3D : UIButton
{
}
