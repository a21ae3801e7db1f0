using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu's other jobs through the host's scene: statistics after played rounds (the
/// player's own totals and those of every user of the shared Steam folder), help, the achievements
/// overlay, the rank on the menu avatar, and the exit.
/// </summary>
public class StatisticsAndExitTests
{
	[Fact]
	public void StatisticsAfterRoundsShowOwnAndEveryUsersTotalsAndExitQuitsSaving()
	{
		string steam = Directory.CreateTempSubdirectory().FullName;
		int alice;
		using (GameRun game = new GameRun("alice", steam))
		{
			alice = PlayRound(game);
		}
		using (GameRun game = new GameRun("bob", steam))
		{
			int bob = PlayRound(game);
			Assert.True(game.Click("StatsButtons/Statistics"));
			Assert.Equal("---", Scene.Find("Statistics/YourTotalPlays").GetComponent<ShadowText>().Text);
			game.Seconds(0.4f);
			Assert.Contains("[text] Statistics/YourTotalPlays: 1", game.Output);
			Assert.Contains("[text] Statistics/YourTotalDeaths: 1", game.Output);
			Assert.Contains("[text] Statistics/YourTotalJumps: " + bob, game.Output);
			Assert.Contains("[text] Statistics/YourTotalWins: 0", game.Output);
			Assert.Contains("[text] Statistics/GlobalTotalPlays: 2", game.Output);
			Assert.Contains("[text] Statistics/GlobalTotalDeaths: 2", game.Output);
			Assert.Contains("[text] Statistics/GlobalTotalJumps: " + (alice + bob), game.Output);
			game.Press(KeyCode.Escape);
			game.Seconds(0.4f);

			Assert.True(game.Click("MainScreen/Help"));
			Assert.Equal(ScreenType.HELP, GUIController.Instance.getCurrentState());
			Assert.True(Scene.Find("Help/PlayerOneKeyboard").activeSelf && Scene.Find("Help/PlayerTwoKeyboard").activeSelf);
			Assert.False(Scene.Find("Help/PlayerOnePad").activeSelf || Scene.Find("Help/PlayerTwoPad").activeSelf);
			Assert.True(game.Click("Help/Back"));
			game.Seconds(0.4f);
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.True(game.Click("StatsButtons/Achievements"));
			Assert.Contains("[steam] overlay: Achievements", game.Output);

			Assert.True(game.Click("MainScreen/Exit"));
			Assert.True(Scene.Find("Black").GetComponent<UIPanel>().IsShown);
			game.Seconds(0.2f);
			Assert.False(Engine.QuitRequested);
			game.Seconds(0.15f);
			Assert.True(Engine.QuitRequested);
			Assert.Contains("TotalPlays=1", File.ReadAllLines(Path.Combine(game.DataDir, "PlayerPrefs.txt")));
		}
	}

	/// <summary>
	/// The rank shows from the fifth rated multiplayer game on, and each skill upload (the rating
	/// change at a match's end) brings the new skill and rank, also while a lobby is open, where
	/// the lobby's member data is updated too.
	/// </summary>
	[Fact]
	public void MenuAvatarShowsTheRankAfterFiveRatedGames()
	{
		string steam = Directory.CreateTempSubdirectory().FullName;
		using (GameRun game = new GameRun("alice", steam))
		{
			Won(game, 5);
		}
		using (GameRun game = new GameRun("bob", steam))
		{
			Assert.True(game.Click("MainScreen/Multiplayer"));
			Assert.True(game.Click("MultiMenu/CreateGame"));
			game.Seconds(1);
			Assert.Equal(ScreenType.ONLINE_SELECT, GUIController.Instance.getCurrentState());
			for (int played = 0; played < 5; played++)
			{
				Assert.False(Scene.Find("MenuAvatar/Rank").activeSelf);
				Won(game, 1);
			}
			Assert.True(Scene.Find("MenuAvatar/Rank").activeSelf);
			Assert.Equal("6250", game.Text("MenuAvatar/Skill"));
			Assert.Equal("2", game.Text("MenuAvatar/Rank"));
			Won(game, 1);
			Assert.Equal("6300", game.Text("MenuAvatar/Skill"));
			Assert.Equal("1", game.Text("MenuAvatar/Rank"));
		}
	}

	/// <summary>The rating changes of won matches (50 points each, without known opponents).</summary>
	static void Won(GameRun game, int matches)
	{
		for (int i = 0; i < matches; i++)
		{
			MultiplayerManager.Instance.CalculateEloChange(true);
			game.Frames(5);
		}
	}

	static int PlayRound(GameRun game)
	{
		Assert.True(game.Click("MainScreen/SinglePlayer"));
		Assert.True(game.Click("SingleSelect/Ready"));
		int points = SinglePlayerTests.PlayBlind(game);
		game.Press(KeyCode.Escape);
		game.Seconds(0.4f);
		Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
		return points;
	}
}
