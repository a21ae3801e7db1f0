using UnityEngine;

/// <summary>
/// Receives the mouse events that the UI manager sends for a button.
/// </summary>
public interface IGUIController
{
	void OnButtonOver(GameObject button);
	void OnButtonOff(GameObject button);
	void OnButtonDown(GameObject button);
	void OnButtonUp(GameObject button);
}
