/*
 * Keeps two text meshes showing the same string and caches the first mesh's rendered size each
 * time the text is set.
 */
using UnityEngine;

/// <summary>
/// Shadow text
/// </summary>
public class ShadowText : MonoBehaviour
{
	public TextMesh[] textMeshes;

	private Renderer thisRenderer;

	private float width;

	private float realWidth;

	private float height;

	private void Awake()
	{
		this.thisRenderer = this.textMeshes [0].GetComponent<Renderer>();
	}

	public string Text
	{
		get
		{
			return this.textMeshes [0].text;
		}
		set
		{
			this.textMeshes [0].text = value;
			this.textMeshes [1].text = value;
			// Width, RealWidth and Height are only recomputed here, so they stay as of the last
			// Text assignment.
			CalculateWidth();
		}
	}

	public float Width
	{
		get
		{
			return this.width;
		}
	}

	public float RealWidth
	{
		get
		{
			return this.realWidth;
		}
	}

	/// <summary>
	/// Gets the height.
	/// </summary>
	/// <value>The height.</value>
	public float Height
	{
		get
		{
			return this.height;
		}
	}

	public void SetColor(Color color)
	{
		this.textMeshes [0].color = color;
	}

	private void CalculateWidth()
	{
		// Text can be assigned before Awake has run, so the renderer is fetched on demand.
		if (this.thisRenderer == null)
		{
			this.thisRenderer = this.textMeshes [0].GetComponent<Renderer>();
		}
		Bounds bounds = this.thisRenderer.bounds;
		// A string 2 units wide gives Width 3.1, while RealWidth keeps the unpadded 2.
		this.width = bounds.size.x * 1.55f;
		this.realWidth = bounds.size.x;
		this.height = bounds.size.y;
	}
}
