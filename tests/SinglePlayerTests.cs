using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A single-player round through the host's scene: the fly select screen, a round jumped to 30
/// points while the hop keeps clear of the hands, the hand that kills the standing fly, the end
/// screen, what is saved and reported, a new round from the end screen and back to the menu.
/// </summary>
public class SinglePlayerTests
{
	/// <summary>A hop lasts 0.2 s (12 frames) and lands on the next.</summary>
	const int Hop = 13;
	const int Horizon = 90;

	[Fact]
	public void RoundPlaysToTheEndScreenSavesAndGoesBackToTheMenu()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Click("MainScreen/SinglePlayer"));
			Assert.Equal(ScreenType.SINGLEPLAYER_SELECT, GUIController.Instance.getCurrentState());
			List<FlySelectionItem> flies = SingleSelectScreen.Instance.flyItems;
			Assert.Equal(16, flies.Count);
			Assert.True(flies[0].IsUnlocked);
			Assert.DoesNotContain(flies.GetRange(1, 15), item => item.IsUnlocked);
			Assert.True(game.Click("SingleSelect/Fly00"));
			Assert.True(game.Click("SingleSelect/Ready"));
			game.Seconds(1f);
			Assert.Equal(GameState.PLAYING, GameEngine.Instance.CurrentState);
			Environment clock = EnvironmentFactory.GetEnvironment(PlayerID.One);
			Player fly = PlayerFactory.GetPlayer(PlayerID.One);
			Assert.Equal(clock.playerLocations[3].position, fly.transform.position);
			Assert.Contains("[ui] TutorialArrow(Clone) in", game.Output);

			int jumps = 0, landsOn = -1;
			for (int frame = 0; GameEngine.Instance.CurrentState == GameState.PLAYING && frame < 60 * 120; frame++)
			{
				if (landsOn >= 0 && !fly.isFlying())
				{
					// A hop lands on the location that the quarter it left numbers, as an online
					// opponent's copy of the fly is sent there.
					Assert.Equal(clock.playerLocations[landsOn].position, fly.transform.position);
					landsOn = -1;
				}
				if (GameFactory.Instance.GetPlayerPoints(PlayerID.One) < 30 && !fly.isFlying() && HopIsClear(clock))
				{
					landsOn = fly.GetQuarter();
					Input.PressKey(KeyCode.Space);
					jumps++;
				}
				game.Frames(1);
			}
			Assert.True(fly.isDead());
			Assert.Equal(30, jumps);
			Assert.Equal(30, GameFactory.Instance.GetPlayerPoints(PlayerID.One));
			// 30 points made the hands 0.9 + 9 * 0.1 + 10 * 0.08 + 10 * 0.07 + 0.06 times as fast,
			// fast enough that the kill throws the wings off.
			Assert.Equal(3.36f, clock.wskazowki[0].GetSpeedFactor(), 3);
			Assert.NotEmpty(fly.GetComponentsInChildren<Rigidbody2D>(true));
			Assert.Contains(clock.GetComponentsInChildren<Transform>(true), part => part.name == "Splat(Clone)");
			game.Seconds(0.25f);
			Assert.Equal(ScreenType.IN_GAME, GUIController.Instance.getCurrentState());
			game.Seconds(0.1f);
			Assert.Equal(ScreenType.END_SCREEN, GUIController.Instance.getCurrentState());
			Assert.Contains("[text] EndScreen/Best: 30", game.Output);
			Assert.True(Scene.Find("EndScreen/NewRecord").activeSelf);
			Assert.Contains("[steam] achievement unlocked: SCORE_30", game.Output);
			Assert.DoesNotContain("[steam] achievement unlocked: SCORE_50", game.Output);
			Assert.Contains("[steam] leaderboard Best: 30 (rank 1)", game.Output);
			game.Seconds(1.5f);
			// The score's flip digits show 30, and the bar has a tenth of it.
			Assert.Equal(1f, Scene.Find("EndScreen/Score/Digit1/3/Top").transform.localScale.y);
			Assert.Equal(0f, Scene.Find("EndScreen/Score/Digit1/0/Top").transform.localScale.y);
			Assert.Equal(3f, SaveManager.GetFloatValue(FloatKeys.Experience, 0f), 3);

			Assert.True(game.Click("EndScreen/Play"));
			Assert.Equal(GameState.PLAYING, GameEngine.Instance.CurrentState);
			Assert.Equal(0, GameFactory.Instance.GetPlayerPoints(PlayerID.One));
			int second = PlayBlind(game);
			Assert.InRange(second, 1, 29);
			Assert.Equal(ScreenType.END_SCREEN, GUIController.Instance.getCurrentState());
			Assert.False(Scene.Find("EndScreen/NewRecord").activeSelf);
			game.Press(KeyCode.Escape);
			game.Seconds(0.4f);
			Assert.Equal(ScreenType.MAIN_SCREEN, GUIController.Instance.getCurrentState());
			Assert.True(EnvironmentFactory.GetEnvironment(PlayerID.One) == null);

			Application.Quit();
			string[] saved = File.ReadAllLines(Path.Combine(game.DataDir, "PlayerPrefs.txt"));
			Assert.Contains("BestScore=30", saved);
			Assert.Contains("TotalPlays=2", saved);
			Assert.Contains("TotalDeaths=2", saved);
			Assert.Contains("TotalJumps=" + (30 + second), saved);
		}
	}

	/// <summary>
	/// Jumps every half second until a hand kills the fly, then waits until the end screen takes
	/// input (0.3 s + 1.3 s); the round's points.
	/// </summary>
	internal static int PlayBlind(GameRun game)
	{
		for (int frame = 0; GameEngine.Instance.CurrentState != GameState.END && frame < 60 * 120; frame++)
		{
			if (frame % 30 == 0) Input.PressKey(KeyCode.Space);
			game.Frames(1);
		}
		game.Seconds(2f);
		return GameFactory.Instance.GetPlayerPoints(PlayerID.One);
	}

	/// <summary>
	/// Whether a hop now still leaves a way (waits and hops) to keep clear of the hands for the
	/// next 1.5 s. The scene's locations are at 135, 225, 315 and 45 degrees of a hand's turn.
	/// </summary>
	static bool HopIsClear(Environment clock)
	{
		bool[,] alive = new bool[4, Horizon + Hop + 1];
		for (int f = Horizon + Hop; f >= 0; f--)
		{
			for (int loc = 0; loc < 4; loc++)
			{
				alive[loc, f] = f >= Horizon || Clear(clock, 135f + 90f * loc, f * GameRun.DeltaTime)
					&& (alive[loc, f + 1] || alive[(loc + 1) % 4, f + Hop]);
			}
		}
		return alive[(clock.getCurrentLocationIndex() + 1) % 4, Hop];
	}

	/// <summary>No hand near that angle t seconds from now, with a margin for the speed-ups.</summary>
	static bool Clear(Environment clock, float angle, float t)
	{
		foreach (Wskazowka hand in clock.wskazowki)
		{
			float z = hand.transform.eulerAngles.z;
			if (Apart(z - hand.getSpeed() * t, angle) < 23f + 10f * t || hand.isWaiting() && Apart(z, angle) < 23f) return false;
		}
		return true;
	}

	static float Apart(float a, float b)
	{
		float d = ((a - b) % 360f + 360f) % 360f;
		return System.Math.Min(d, 360f - d);
	}
}
