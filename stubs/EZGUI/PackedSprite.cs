// Stand-in for EZ GUI's PackedSprite and TextureAnim (a Unity sprite asset): a sprite that keeps its
// colour, width and the animation it plays, and draws nothing.
using UnityEngine;

public class PackedSprite : MonoBehaviour
{
	public float width = 1f;
	public TextureAnim[] textureAnimations = new TextureAnim[0];
	Color spriteColor = new Color(1f, 1f, 1f, 1f);
	string playing;

	public Color color { get { return spriteColor; } }

	public void SetColor(Color c)
	{
		spriteColor = c;
	}

	public void PlayAnim(int index)
	{
		playing = index.ToString();
	}

	public void PlayAnim(string name)
	{
		playing = name;
	}
}

public class TextureAnim
{
	public int loopCycles;
}
