// Stand-in for Unity's rendering types (UnityEngine): renderers, materials, textures, text meshes and
// cameras keep their state and draw nothing. A TextMesh prints its text when it changes and when it
// comes into view (its object or a parent is switched on); a scene's own texts print only then.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public sealed class Texture2D : Texture
	{
		byte[] pixels;

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			pixels = new byte[width * height * (textureFormat == TextureFormat.RGBA32 ? 4 : 3)];
		}

		public void LoadRawTextureData(byte[] data) { pixels = (byte[])data.Clone(); }
		public void Apply() { }
		public void ReadPixels(Rect source, int destX, int destY) { }
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Color color { get; set; }
	}

	public struct Bounds
	{
		public Vector3 size { get; set; }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class Renderer : Component
	{
		bool isEnabled = true;
		Material ownMaterial;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		/// <summary>This renderer's own material, made on first use.</summary>
		public Material material
		{
			get { return ownMaterial ?? (ownMaterial = new Material { color = new Color(1f, 1f, 1f, 1f) }); }
			set { ownMaterial = value; }
		}

		/// <summary>World-space size: a text mesh's characters times its character size, else the object's scale.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				TextMesh text = GetComponent<TextMesh>();
				if (text != null)
				{
					int length = text.text == null ? 0 : text.text.Length;
					return new Bounds { size = new Vector3(length * TextMesh.CharacterSize * System.Math.Abs(scale.x), TextMesh.CharacterSize * System.Math.Abs(scale.y), 0f) };
				}
				return new Bounds { size = new Vector3(System.Math.Abs(scale.x), System.Math.Abs(scale.y), System.Math.Abs(scale.z)) };
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class TextMesh : Component
	{
		string shown;

		internal const float CharacterSize = 0.1f;

		public string text
		{
			get { return shown; }
			set
			{
				if (shown == value) return;
				shown = value;
				if (!gameObject.InAsset && !Engine.Loading) Engine.Print("[text] " + name + ": " + value);
			}
		}

		internal void ComeIntoView()
		{
			if (shown != null) Engine.Print("[text] " + name + ": " + shown);
		}

		public Color color { get; set; }
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; }

		/// <summary>Screen pixels to world units for an orthographic camera at this transform.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = 2f * orthographicSize / Screen.height;
			Vector3 centre = transform.position;
			return new Vector3(centre.x + (position.x - Screen.width / 2f) * unitsPerPixel,
				centre.y + (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
		}
	}
}
