using Xunit;

/// <summary>
/// The round and match bookkeeping of GameFactory.
/// </summary>
public class GameFactoryTests
{
	[Fact]
	public void RoundIsOverOnlyWhenEveryPlayerHasDied()
	{
		GameFactory game = new GameFactory();
		game.StartNewGame(2);
		// A second death of the same seat must not end the round: IsGameOver still waits for seat
		// One to die.
		game.PlayerDied(PlayerID.Two);
		game.PlayerDied(PlayerID.Two);
		Assert.False(game.IsGameOver());
		game.PlayerDied(PlayerID.One);
		Assert.True(game.IsGameOver());

		game.StartNewRound();
		Assert.False(game.IsPlayerDead(PlayerID.One));
		// After one StartNewRound the round count reads 1.
		Assert.Equal(1, game.CurrentRound());
	}

	[Fact]
	public void MatchEndsAtThreeRoundWins()
	{
		GameFactory game = new GameFactory();
		game.StartNewGame(2);
		game.IncreasePlayerWins(PlayerID.Two);
		game.IncreasePlayerWins(PlayerID.Two);
		Assert.False(game.IsMatchOver());
		game.IncreasePlayerWins(PlayerID.Two);
		Assert.True(game.IsMatchOver());
	}

	[Fact]
	public void ProgressIsHalfWhenLevelAndFullOrEmptyTwelvePointsApart()
	{
		GameFactory game = new GameFactory();
		game.StartNewGame(2);
		game.SetPlayerPoints(PlayerID.One, 20);
		game.SetPlayerPoints(PlayerID.Two, 20);
		Assert.Equal(0.5f, game.GetProgress(PlayerID.One), 3);

		// Six points behind moves progress by a quarter: 0.5 - 6/24 = 0.25; twelve behind reaches
		// 0.
		game.SetPlayerPoints(PlayerID.Two, 26);
		Assert.Equal(0.25f, game.GetProgress(PlayerID.One), 3);

		game.SetPlayerPoints(PlayerID.Two, 32);
		Assert.Equal(0f, game.GetProgress(PlayerID.One), 3);
		Assert.Equal(1f, game.GetProgress(PlayerID.Two), 3);
	}

	[Fact]
	public void ResultListOrdersByRoundWinsWithTiesToTheHigherSeat()
	{
		GameFactory game = new GameFactory();
		game.StartNewGame(3);
		game.SetPlayerWins(PlayerID.One, 1);
		game.SetPlayerWins(PlayerID.Two, 3);
		game.SetPlayerWins(PlayerID.Three, 1);
		// Seat Two leads with 3 wins; One and Three tie at 1, and Three, the higher seat, comes
		// first.
		Assert.Equal(new[] { 1, 2, 0 }, game.GetPlayerResultList());
	}

	[Fact]
	public void OnlinePlacesListTheReportedWinnerOnceEvenWhenItDiedToo()
	{
		using (new GameRun())
		{
			GameEngine.Instance.GameMode = GameMode.MultiPlayer_Online;
			GameFactory game = new GameFactory();
			game.StartNewGame(2);
			// No round reported yet: the winner is seat 0, which then dies just after the other.
			game.PlayerDied(PlayerID.Two);
			game.PlayerDied(PlayerID.One);
			// Seat 0 is listed once, first, though it is also among the dead.
			Assert.Equal(new[] { 0, 1 }, game.GetPlayerPlaceList());
		}
	}
}
