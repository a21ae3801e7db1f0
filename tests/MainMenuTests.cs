using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu, started through the host's scene: it comes up with the Steam name on the menu
/// avatar, and its buttons open their screens by keyboard and by mouse.
/// </summary>
public class MainMenuTests
{
	const float DeltaTime = 1f / 60f;

	[Fact]
	public void MenuComesUpAndItsButtonsOpenScreensThatGoBack()
	{
		string data = Directory.CreateTempSubdirectory().FullName;
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", data);
		System.Environment.SetEnvironmentVariable("STEAM_STANDIN_DIR", Directory.CreateTempSubdirectory().FullName);
		System.Environment.SetEnvironmentVariable("STEAM_STANDIN_USER", "tester");
		List<string> output = new List<string>();
		System.Action<string> console = Engine.Output;
		Engine.Output = output.Add;
		try
		{
			Scene.Build();
			Frames(5);
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.Contains("[ui] MainScreen in", output);
			Assert.Contains("[text] MenuAvatar/Name: tester", output);
			Assert.True(Focused("MainScreen/SinglePlayer"));

			Press(KeyCode.DownArrow);
			Assert.True(Focused("MainScreen/Multiplayer"));
			Press(KeyCode.Return);
			Assert.Equal(ScreenType.MULTI_MENU_SCREEN, GUIController.Instance.getCurrentState());
			Assert.Contains("[ui] MultiMenu in", output);
			Press(KeyCode.Escape);
			Frames(30);
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.True(Focused("MainScreen/Multiplayer"));

			Assert.True(Scene.Click(Scene.Find("MainScreen/Options"), DeltaTime));
			Frames(2);
			Assert.Equal(ScreenType.SETTING_SCREEN, GUIController.Instance.getCurrentState());
			Assert.Contains("[ui] Options in", output);
			Press(KeyCode.Escape);
			Frames(30);
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.True(Focused("MainScreen/Options"));

			Application.Quit();
			Assert.True(Engine.QuitRequested);
			Assert.True(File.Exists(Path.Combine(data, "PlayerPrefs.txt")));
		}
		finally
		{
			Engine.Output = console;
		}
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame(DeltaTime);
		}
	}

	/// <summary>Down on one frame, released on the next (Submit and Cancel act on the release).</summary>
	static void Press(KeyCode key)
	{
		Input.PressKey(key);
		Frames(3);
	}

	static bool Focused(string button)
	{
		return Scene.Find(button).GetComponent<FocusedButton>().IsFocused();
	}
}
