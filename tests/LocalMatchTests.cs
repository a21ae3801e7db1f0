using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A local match for two on one keyboard, through the host's scene: split select, warm-up, rounds
/// that end when a player falls 12 points behind, three round wins ending the match, Rematch and Quit.
/// </summary>
public class LocalMatchTests
{
	[Fact]
	public void PlayerTwelveBehindLosesTheRoundAndThreeRoundWinsEndTheMatch()
	{
		using (GameRun game = new GameRun())
		{
			List<string> output = game.Output;
			Assert.True(game.Click("MainScreen/Multiplayer"));
			Assert.True(game.Click("MultiMenu/SplitScreen"));
			Assert.Equal(ScreenType.SPLIT_SELECT, GUIController.Instance.getCurrentState());
			game.Press(KeyCode.D);
			game.Press(KeyCode.LeftShift);
			Assert.True(SplitSelectScreen.Instance.splitFlyPreview[0].IsReady);
			Assert.NotEqual(GameMode.MultiPlayer_Local, GameEngine.Instance.GameMode);
			game.Press(KeyCode.J);
			game.Press(KeyCode.RightShift);
			Assert.Equal(0, PlayerFactory.GetCurrentPlayerID(PlayerID.One));
			Assert.Equal(0, PlayerFactory.GetCurrentPlayerID(PlayerID.Two));
			game.Seconds(0.6f);

			// Both clocks side by side, their hands placed from one seed.
			Environment one = EnvironmentFactory.GetEnvironment(PlayerID.One), two = EnvironmentFactory.GetEnvironment(PlayerID.Two);
			Assert.True(one.clockTransform.position.x < 0f && two.clockTransform.position.x > 0f);
			Assert.Equal(one.wskazowki[0].getStartQuarter(), two.wskazowki[0].getStartQuarter());
			Assert.Equal(one.wskazowki[1].getStartQuarter(), two.wskazowki[1].getStartQuarter());
			Assert.Contains("[text] InGame/PlayerTwoAvatar/Name: PLAYER 2", output);

			for (int round = 1; round <= 3; round++)
			{
				PlayRound(game, round);
				Assert.Equal(round, GameFactory.Instance.GetPlayerWins(PlayerID.Two));
				Assert.Equal(0, GameFactory.Instance.GetPlayerWins(PlayerID.One));
				Assert.Contains("[text] InGame/Player2Wins/Cup" + round + "/Won: WON", output);
				Assert.Equal(round == 3, output.Contains("[text] LocalEnd/MatchResult: MATCH OVER"));
				if (round == 1)
				{
					Assert.Contains("[text] LocalEnd/First/LocalAvatar/Name: PLAYER 2", output);
					Assert.Contains("[text] LocalEnd/First/Score: 13", output);
					Assert.Contains("[text] LocalEnd/Second/Score: 1", output);
					Assert.Contains("[text] LocalEnd/RoundResult/Round1: ROUND 1", output);
					PlayerWinsCounter[] bars = GUIController.Instance.inGameScreen.playerWinsCounter;
					Assert.True(bars[0].winProgressBar.Value < 0.5f && bars[1].winProgressBar.Value > 0.5f);
					// The first death stopped the other clock.
					Quaternion hand = two.wskazowki[0].transform.rotation;
					game.Frames(10);
					Assert.Equal(hand.z, two.wskazowki[0].transform.rotation.z);
				}
				game.Seconds(1.3f);
				output.Clear();
				if (round < 3) game.Press(KeyCode.Return);
			}
			Assert.True(GameFactory.Instance.IsMatchOver());
			Assert.True(Scene.Find("LocalEnd/Rematch").activeSelf);
			Assert.False(Scene.Find("LocalEnd/NextRound").activeSelf);

			game.Press(KeyCode.Return);
			Assert.Equal(0, GameFactory.Instance.GetPlayerWins(PlayerID.Two));
			PlayRound(game, 1);
			Assert.Equal(1, GameFactory.Instance.GetPlayerWins(PlayerID.Two));
			game.Seconds(1.3f);
			Assert.True(game.Click("LocalEnd/Quit"));
			game.Seconds(0.5f);
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.True(EnvironmentFactory.GetEnvironment(PlayerID.Two) == null);
		}
	}

	/// <summary>
	/// One round from its warm-up; the hands cannot kill here, so the points decide: One hops once,
	/// Two hops until One is 12 behind, and One drops out.
	/// </summary>
	static void PlayRound(GameRun game, int round)
	{
		Assert.Contains("[text] Warmup/Round/" + round + ": ROUND " + round, game.Output);
		PlayerFactory.GetPlayer(PlayerID.One).DisableColliders();
		PlayerFactory.GetPlayer(PlayerID.Two).DisableColliders();
		game.Seconds(4.4f);
		Assert.Contains("[text] Warmup/Countdown/Go: GO", game.Output);
		Assert.Equal(GameState.PLAYING, GameEngine.Instance.CurrentState);
		Hop(game, KeyCode.LeftControl);
		for (int i = 0; i < 12; i++) Hop(game, KeyCode.RightControl);
		Assert.Equal(GameState.PLAYING, GameEngine.Instance.CurrentState);
		Hop(game, KeyCode.RightControl);
		Assert.True(GameFactory.Instance.IsPlayerDead(PlayerID.One));
		Assert.False(GameFactory.Instance.IsPlayerDead(PlayerID.Two));
		game.Seconds(0.5f);
		Assert.Equal(ScreenType.LOCAL_END_SCREEN, GUIController.Instance.getCurrentState());
	}

	static void Hop(GameRun game, KeyCode jump)
	{
		game.Press(jump);
		game.Seconds(0.2f);
	}
}
