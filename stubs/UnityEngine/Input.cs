// Stand-in for UnityEngine.Input (Unity engine): keys and mouse as the host feeds them. A key the host
// presses is down, and held, for one frame, and released the frame after.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		static HashSet<KeyCode> queued = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly object inputLock = new object();

		public static Touch[] touches { get { return new Touch[0]; } }

		public static Vector3 mousePosition { get; set; }

		/// <summary>Presses the key (or mouse button, as KeyCode.Mouse0..) for the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			lock (inputLock) queued.Add(key);
		}

		internal static void Reset()
		{
			lock (inputLock)
			{
				queued = new HashSet<KeyCode>();
				down = new HashSet<KeyCode>();
				held = new HashSet<KeyCode>();
				up = new HashSet<KeyCode>();
			}
		}

		internal static void BeginFrame()
		{
			lock (inputLock)
			{
				up = held;
				up.ExceptWith(queued);
				down = queued;
				held = new HashSet<KeyCode>(queued);
				queued = new HashSet<KeyCode>();
			}
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	/// <summary>Unity's key codes for the keys the game and its bindings use.</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97, D = 100, I = 105, J = 106, K = 107, L = 108, S = 115, W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public class Cursor
	{
		static bool shown = true;

		public static bool visible { get { return shown; } set { shown = value; } }
	}
}
