using Xunit;

/// <summary>
/// The saved progress that the jobs rest on: levels from experience, statistic totals, skill.
/// </summary>
public class SaveManagerTests
{
	[Fact]
	public void LevelRisesEveryHundredExperienceUpToTheLastFly()
	{
		using (new GameRun())
		{
			Assert.Equal(1, SaveManager.GetCurrentLevel());
			SaveManager.SetFloatValue(FloatKeys.Experience, 250f);
			// 250 experience is 2 whole hundreds, so level 2 + 1 = 3, and 50 of the next 100 gives
			// progress 0.5.
			Assert.Equal(3, SaveManager.GetCurrentLevel());
			Assert.Equal(0.5f, SaveManager.GetLevelProgress(), 3);
			SaveManager.SetFloatValue(FloatKeys.Experience, 5000f);
			// 5000 experience stops at MaxLevel, where progress is full.
			Assert.Equal(SaveManager.MaxLevel, SaveManager.GetCurrentLevel());
			Assert.Equal(1f, SaveManager.GetLevelProgress());
		}
	}

	[Fact]
	public void StatUpdatesAddUpInTheirOwnTotalAndOnSteam()
	{
		using (new GameRun())
		{
			SaveManager.UpdateStat(StatisticID.TotalJumps, 7);
			SaveManager.UpdateStat(StatisticID.TotalJumps, 5);
			// 7 + 5 = 12 in the jump total only; other totals stay 0.
			Assert.Equal(12UL, SaveManager.GetULongValue(ULongKeys.TotalJumps));
			Assert.Equal(0UL, SaveManager.GetULongValue(ULongKeys.TotalDeaths));
			Assert.Equal(12, Platform.Current.GetIntUserStat(StatisticID.TotalJumps));
		}
	}

	[Fact]
	public void SkillStartsPositiveAndChangesAreReportedToTheSkillBoard()
	{
		using (GameRun game = new GameRun())
		{
			int start = SaveManager.GetIntValue(IntKeys.LastSkill);
			Assert.True(start > 0);
			SaveManager.UpdatePlayerSkill(-44, true);
			game.Frames(5);
			// The skill moves by exactly the change given.
			Assert.Equal(start - 44, SaveManager.GetIntValue(IntKeys.LastSkill));
			Assert.Contains(game.Output, line => line.StartsWith("[steam] leaderboard Skill: " + (start - 44)));
		}
	}
}
