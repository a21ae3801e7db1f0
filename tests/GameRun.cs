using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A game started through the host's scene for one test: fresh save and Steam folders, the printed
/// output captured, frames stepped with a fixed delta time and keys pressed as the host does.
/// </summary>
public class GameRun : System.IDisposable
{
	public const float DeltaTime = 1f / 60f;

	public readonly List<string> Output = new List<string>();
	public readonly string DataDir;
	readonly System.Action<string> console;

	public GameRun(string user = "tester", string steamDir = null)
	{
		DataDir = Directory.CreateTempSubdirectory().FullName;
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		System.Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", steamDir ?? Directory.CreateTempSubdirectory().FullName);
		System.Environment.SetEnvironmentVariable("STEAM_STANDIN_USER", user);
		console = Engine.Output;
		Engine.Output = line => { lock (Output) Output.Add(line); };
		Scene.Build();
		Frames(5);
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame(DeltaTime);
		}
	}

	public void Seconds(float seconds)
	{
		Frames((int)(seconds / DeltaTime) + 1);
	}

	/// <summary>Down on one frame, released on the next (Submit and Cancel act on the release).</summary>
	public void Press(KeyCode key)
	{
		Input.PressKey(key);
		Frames(3);
	}

	/// <summary>Moves the mouse onto the named button and clicks it, as the host's click does.</summary>
	public bool Click(string button)
	{
		bool clicked = Scene.Click(Scene.Find(button), DeltaTime);
		Frames(2);
		return clicked;
	}

	/// <summary>The text last shown on the named text.</summary>
	public string Text(string name)
	{
		string prefix = "[text] " + name + ": ";
		return Output.FindLast(line => line.StartsWith(prefix))?.Substring(prefix.Length);
	}

	public bool Focused(string button)
	{
		return Scene.Find(button).GetComponent<FocusedButton>().IsFocused();
	}

	public void Dispose()
	{
		Engine.Output = console;
	}
}
