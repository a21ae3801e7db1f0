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
	[Fact]
	public void MenuComesUpAndItsButtonsOpenScreensThatGoBack()
	{
		using (GameRun game = new GameRun())
		{
			List<string> output = game.Output;
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.Contains("[ui] MainScreen in", output);
			Assert.Contains("[text] MenuAvatar/Name: tester", output);
			Assert.True(game.Focused("MainScreen/SinglePlayer"));

			game.Press(KeyCode.DownArrow);
			Assert.True(game.Focused("MainScreen/Multiplayer"));
			game.Press(KeyCode.Return);
			Assert.Equal(ScreenType.MULTI_MENU_SCREEN, GUIController.Instance.getCurrentState());
			Assert.Contains("[ui] MultiMenu in", output);
			game.Press(KeyCode.Escape);
			game.Frames(30);
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.True(game.Focused("MainScreen/Multiplayer"));

			Assert.True(game.Click("MainScreen/Options"));
			Assert.Equal(ScreenType.SETTING_SCREEN, GUIController.Instance.getCurrentState());
			Assert.Contains("[ui] Options in", output);
			game.Press(KeyCode.Escape);
			game.Frames(30);
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.True(game.Focused("MainScreen/Options"));

			Application.Quit();
			Assert.True(Engine.QuitRequested);
			Assert.True(File.Exists(Path.Combine(game.DataDir, "PlayerPrefs.txt")));
		}
	}
}
