using UnityEngine;
using Xunit;

/// <summary>
/// The shop, opened from the main menu through the host's scene: the arrows move the open tab's
/// focus, Select makes the focused fly or hat the current one, and the menu hero is rebuilt with it.
/// </summary>
public class ShopTests
{
	[Fact]
	public void SelectingAnotherFlyAndHatRebuildsTheMenuHero()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Click("MainScreen/Shop"));
			Assert.Equal(ScreenType.SHOP_SCREEN, GUIController.Instance.getCurrentState());
			game.Press(KeyCode.RightArrow);
			Assert.True(game.Click("Shop/Select"));

			Assert.True(game.Click("Shop/Hats"));
			Assert.Contains("[text] Shop/Description/Name: HAT1", game.Output);
			// HAT1 is the current hat: the description shows it selected, with no Select button.
			Assert.False(game.Click("Shop/Select"));
			game.Press(KeyCode.RightArrow);
			Assert.Contains("[text] Shop/Description/Name: HAT3", game.Output);
			Assert.True(game.Click("Shop/Select"));

			Assert.True(game.Click("Shop/Back"));
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Player hero = Assert.Single(Scene.Find("MainScreen").GetComponentsInChildren<Player>(false));
			Assert.Equal("Fly03(Clone)", hero.name);
			Assert.Equal("Hat3(Clone)", hero.getHat().name);
		}
	}
}
