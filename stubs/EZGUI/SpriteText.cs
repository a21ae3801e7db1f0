// Stand-in for EZ GUI's SpriteText (a Unity UI asset): a line of text. It keeps and prints its text; its
// width is the text's length times the character size.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	const float CharacterSize = 0.5f;
	string text;

	public string Text
	{
		get { return text; }
		set
		{
			if (text == value) return;
			text = value;
			if (!gameObject.InAsset) Engine.Print("[text] " + name + ": " + value);
		}
	}

	public float TotalWidth { get { return GetWidth(text); } }

	public float GetWidth(string str)
	{
		return str == null ? 0f : str.Length * CharacterSize;
	}
}
