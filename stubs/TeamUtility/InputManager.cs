// Stand-in for the TeamUtility input manager (a Unity input asset): named buttons and axes per player,
// read from UnityEngine.Input through the key bindings the scene configures. No joysticks.
using System.Collections.Generic;
using UnityEngine;

namespace TeamUtility.IO
{
	public sealed class InputManager
	{
		static readonly Dictionary<string, KeyCode[]> bindings = new Dictionary<string, KeyCode[]>();

		/// <summary>Binds a button (positive key only) or an axis (negative and positive keys) of a player.</summary>
		public static void SetBinding(global::PlayerID playerID, string name, KeyCode positive, KeyCode negative = KeyCode.None)
		{
			bindings[playerID + "/" + name] = new KeyCode[] { positive, negative };
		}

		static KeyCode[] Keys(string name, global::PlayerID playerID)
		{
			KeyCode[] keys;
			return bindings.TryGetValue(playerID + "/" + name, out keys) ? keys : new KeyCode[] { KeyCode.None, KeyCode.None };
		}

		/// <summary>-1, 0 or 1 from the axis's negative and positive keys.</summary>
		public static float GetAxis(string name, global::PlayerID playerID)
		{
			KeyCode[] keys = Keys(name, playerID);
			float value = 0f;
			if (keys[0] != KeyCode.None && Input.GetKey(keys[0])) value += 1f;
			if (keys[1] != KeyCode.None && Input.GetKey(keys[1])) value -= 1f;
			return value;
		}

		public static bool GetButtonDown(string name, global::PlayerID playerID)
		{
			KeyCode key = Keys(name, playerID)[0];
			return key != KeyCode.None && Input.GetKeyDown(key);
		}

		public static bool GetButtonUp(string name, global::PlayerID playerID)
		{
			KeyCode key = Keys(name, playerID)[0];
			return key != KeyCode.None && Input.GetKeyUp(key);
		}
	}

	public enum InputDevice
	{
		KeyboardAndMouse,
		Joystick
	}

	public class InputAdapter
	{
		static readonly InputAdapter adapter = new InputAdapter();

		public static InputAdapter Instance { get { return adapter; } }

		public static InputDevice inputDevice { get { return InputDevice.KeyboardAndMouse; } }

		public int JoystickCount { get { return 0; } }
	}
}
