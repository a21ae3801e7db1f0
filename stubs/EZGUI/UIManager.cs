// Stand-in for EZ GUI's UIManager (a Unity UI asset): the scene's single UI manager. It turns a mouse
// click on a button into the game's button events (guiInterface) and the button's own call, unless input
// is blocked.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	static UIManager found;
	bool blocked;

	public IGUIController guiInterface;

	/// <summary>The scene's UIManager, found when first asked.</summary>
	public static UIManager instance
	{
		get
		{
			if (found == null) found = (UIManager)FindObjectOfType(typeof(UIManager));
			return found;
		}
	}

	public bool myBlockInput { get; set; }

	/// <summary>True while input is blocked, by the manager itself or through myBlockInput.</summary>
	public bool blockInput
	{
		get { return blocked || myBlockInput; }
		set { blocked = value; }
	}

	/// <summary>A mouse click on the button: over, down, up, the button's call, then off. False when input
	/// is blocked.</summary>
	public bool Click(GameObject button)
	{
		if (blockInput) return false;
		if (guiInterface != null)
		{
			guiInterface.OnButtonOver(button);
			guiInterface.OnButtonDown(button);
			guiInterface.OnButtonUp(button);
		}
		UIButton b = button.GetComponent<UIButton>();
		if (b != null) b.Click();
		if (guiInterface != null) guiInterface.OnButtonOff(button);
		return true;
	}
}
