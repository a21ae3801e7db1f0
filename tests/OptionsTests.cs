using UnityEngine;
using Xunit;

/// <summary>
/// The options screen through the host's scene: an applied resolution reverts when its countdown
/// runs out and stays on Yes; switches are saved on Apply and undone by Back; Reset Stats clears
/// the statistics here and on Steam only once confirmed.
/// </summary>
public class OptionsTests
{
	[Fact]
	public void ResolutionRevertsUnlessKeptAndResetStatsClearsTheTotals()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Click("MainScreen/Options"));
			Assert.Contains("[text] Options/Resolution: 1280x720", game.Output);
			Assert.True(game.Click("Options/NextResolution"));
			Assert.True(game.Click("Options/Apply"));
			// Apply switches the resolution at once.
			Assert.Equal(1366, Screen.width);
			Assert.Contains("[text] Options/ApplyPopup/Countdown: Reverting to previous display\nsettings in 10 seconds", game.Output);
			// No answer within the 10 s countdown brings back 1280x720 and its label.
			game.Seconds(10f);
			Assert.Equal(1280, Screen.width);
			Assert.Equal("[text] Options/Resolution: 1280x720", game.Output.FindLast(line => line.StartsWith("[text] Options/Resolution")));

			Assert.True(game.Click("Options/NextResolution"));
			Assert.True(game.Click("Options/Windowed"));
			Assert.True(game.Click("Options/Apply"));
			// Keep leaves the new resolution in place after the countdown.
			Assert.True(game.Click("Options/ApplyPopup/Keep"));
			game.Seconds(10f);
			Assert.Equal(1366, Screen.width);
			Assert.True(Screen.fullScreen);

			Assert.True(game.Click("MainScreen/Options"));
			Assert.True(game.Click("Options/Music"));
			Assert.True(game.Click("Options/Sound"));
			Assert.True(game.Click("Options/Apply"));
			// Music and Sound, switched off, are saved on Apply.
			Assert.Equal(0, SaveManager.GetIntValue(IntKeys.SoundsOn));
			game.Seconds(0.5f);
			Assert.True(game.Click("MainScreen/Options"));
			Assert.True(game.Click("Options/Music"));
			Assert.True(game.Click("Options/Sound"));
			Assert.True(game.Click("Options/PrevResolution"));
			// Escape undoes the second round of switches and the resolution step: both stay off
			// and the label stays 1366x768.
			game.Press(KeyCode.Escape);
			Assert.False(GameEngine.isMusicOn || GameEngine.isSFXOn);
			Assert.Equal(0, SaveManager.GetIntValue(IntKeys.MusicOn));
			Assert.Equal("[text] Options/Resolution: 1366x768", game.Output.FindLast(line => line.StartsWith("[text] Options/Resolution")));

			SaveManager.UpdateStat(StatisticID.TotalJumps, 12);
			game.Seconds(0.5f);
			Assert.True(game.Click("MainScreen/Options"));
			Assert.True(game.Click("Options/ResetStats"));
			Assert.True(game.Click("Options/ResetPopup/No"));
			// No leaves the Steam statistic as it was.
			Assert.Equal(12, Platform.Current.GetIntUserStat(StatisticID.TotalJumps));
			Assert.True(game.Click("Options/ResetStats"));
			Assert.True(game.Click("Options/ResetPopup/Yes"));
			// Only Yes clears the saved total and the Steam statistic.
			Assert.Equal(0UL, SaveManager.GetULongValue(ULongKeys.TotalJumps));
			Assert.Equal(0, Platform.Current.GetIntUserStat(StatisticID.TotalJumps));
		}
	}
}
