// Stand-in for UnityEngine.Screen (Unity engine): a virtual display with a short list of resolutions;
// SetResolution changes its size and window mode.
namespace UnityEngine
{
	public sealed class Screen
	{
		static readonly Resolution[] modes =
		{
			new Resolution { width = 800, height = 600 },
			new Resolution { width = 1024, height = 768 },
			new Resolution { width = 1280, height = 720 },
			new Resolution { width = 1366, height = 768 },
			new Resolution { width = 1920, height = 1080 },
		};

		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; set; }
		public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }

		static Screen() { Reset(); }

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}
}
