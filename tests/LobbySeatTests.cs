using Steamworks;
using Xunit;

/// <summary>
/// How lobby members are seated: seat 0 is the local player's, others take the lowest free seat
/// and keep it, and empty seats are closed up before a match.
/// </summary>
public class LobbySeatTests
{
	[Fact]
	public void MembersTakeTheLowestFreeSeatAndSeatZeroIsTheLocalPlayers()
	{
		using (new GameRun())
		{
			LobbyMember first = new LobbyMember { steamID = new CSteamID(5) };
			LobbyMember second = new LobbyMember { steamID = new CSteamID(7) };
			LobbyMember local = new LobbyMember { steamID = SteamUser.GetSteamID() };
			LobbyMembersManager.UpdateLobbyMemberId(first);
			LobbyMembersManager.UpdateLobbyMemberId(second);
			LobbyMembersManager.UpdateLobbyMemberId(local);
			Assert.Equal(new[] { 1, 2, 0 }, new[] { first.playerId, second.playerId, local.playerId });

			first.playerId = 3;
			LobbyMembersManager.UpdateLobbyMemberId(first);
			Assert.Equal(1, first.playerId);

			LobbyMembersManager.ClearLobbyMember(1);
			LobbyMembersManager.UpdateEmptyLobbyMemberIds();
			Assert.Equal(7UL, LobbyMembersManager.GetPlayerSteamID(1));
			Assert.Equal(0UL, LobbyMembersManager.GetPlayerSteamID(2));
		}
	}
}
