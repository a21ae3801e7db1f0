// Stand-in for EZ GUI's UIPanel (a Unity UI asset): a panel that is brought in or dismissed. It keeps
// whether it is shown and prints each change, as a player would see it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	bool shown;

	public bool IsShown { get { return shown; } }

	public void BringIn()
	{
		Show(true);
	}

	public void Dismiss()
	{
		Show(false);
	}

	/// <summary>Dismisses the panel with the backward transition; the panel ends hidden all the same.</summary>
	public void DismissBack()
	{
		Show(false);
	}

	void Show(bool value)
	{
		if (shown == value) return;
		shown = value;
		if (!gameObject.InAsset) Engine.Print("[ui] " + name + (value ? " in" : " out"));
	}
}
