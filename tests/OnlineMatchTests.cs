using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Steamworks;
using Xunit;

/// <summary>
/// Online play over the Steam stand-in: two host processes, Alice and Bob, share one Steam folder and
/// play a round; an invited player whose lobby is gone goes on searching; an opponent's hop that
/// arrives mid-flight is played later; a member who leaves before being seated is let go.
/// </summary>
public class OnlineMatchTests
{
	/// <summary>A host process of its own user, fed typed commands; its output is gathered as it comes.</summary>
	sealed class Peer : System.IDisposable
	{
		readonly Process process;
		readonly List<string> output = new List<string>();
		public readonly List<string> Errors = new List<string>();

		public Peer(string user, string steamDir)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Host.dll"));
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			start.Environment["STEAM_STANDIN_USER"] = user;
			start.Environment["STEAM_STANDIN_DIR"] = steamDir;
			start.Environment["GAME_DATA_DIR"] = Directory.CreateTempSubdirectory().FullName;
			process = new Process { StartInfo = start };
			process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
			process.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (Errors) Errors.Add(e.Data); };
			process.Start();
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
		}

		public void Type(params string[] lines)
		{
			foreach (string line in lines) process.StandardInput.WriteLine(line);
			process.StandardInput.Flush();
		}

		public bool Has(string line)
		{
			lock (output) return output.Contains(line);
		}

		/// <summary>Waits until the line has been printed, at most the given seconds.</summary>
		public bool WaitFor(string line, double seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!Has(line))
			{
				if (clock.Elapsed.TotalSeconds > seconds) return false;
				Thread.Sleep(50);
			}
			return true;
		}

		/// <summary>The text last shown on the named text.</summary>
		public string Text(string name)
		{
			string prefix = "[text] " + name + ": ";
			lock (output) return output.FindLast(line => line.StartsWith(prefix))?.Substring(prefix.Length);
		}

		public int Quit()
		{
			Type("quit");
			process.WaitForExit(20000);
			return process.HasExited ? process.ExitCode : -1;
		}

		public void Dispose()
		{
			if (!process.HasExited) process.Kill(true);
			process.Dispose();
		}
	}

	[Fact]
	public void TwoHostsPlayARoundAndAgreeOnItsWinner()
	{
		string steamDir = Directory.CreateTempSubdirectory().FullName;
		using (Peer alice = new Peer("Alice", steamDir))
		using (Peer bob = new Peer("Bob", steamDir))
		{
			alice.Type("click MainScreen/Multiplayer", "click MultiMenu/CreateGame");
			Assert.True(alice.WaitFor("[ui] OnlineSelect in", 30));
			bob.Type("click MainScreen/Multiplayer", "click MultiMenu/SearchGames");
			Assert.True(bob.WaitFor("[ui] OnlineSelect in", 30));
			Assert.True(alice.WaitFor("[text] Avatars/Player2/Name: Bob", 10));
			Assert.True(bob.WaitFor("[text] Avatars/Player2/Name: Alice", 10));
			Assert.Equal("LEVEL 1", bob.Text("Avatars/Player2/Level"));
			Assert.Equal("NOT YET", alice.Text("Presentation/Player2/Info/Rank"));

			bob.Type("click OnlineSelect/Ready");
			alice.Type("click OnlineSelect/Ready");
			// Play Now takes once Bob's ready has arrived and his presentation has ended.
			for (int i = 0; i < 30 && !alice.WaitFor("[text] StatusPanel/Status/Message: CONNECTING", 1); i++)
			{
				alice.Type("click OnlineSelect/PlayNow");
			}
			Assert.True(bob.WaitFor("[text] StatusPanel/Status/Message: CONNECTING", 10));
			Assert.True(alice.WaitFor("[ui] OnlineEnd in", 60));
			Assert.True(bob.WaitFor("[ui] OnlineEnd in", 10));
			// One round won: the winner leads the places on both screens (read before either quits,
			// which would make the other the match's winner).
			string winner = alice.Text("OnlineEnd/Place1/OnlineAvatar/Name");
			string loser = alice.Text("OnlineEnd/Place2/OnlineAvatar/Name");
			Assert.Contains(winner, new string[] { "Alice", "Bob" });
			Assert.NotEqual(winner, loser);
			Assert.Equal(winner, bob.Text("OnlineEnd/Place1/OnlineAvatar/Name"));
			Assert.Equal(loser, bob.Text("OnlineEnd/Place2/OnlineAvatar/Name"));

			Assert.Equal(0, alice.Quit());
			Assert.Equal(0, bob.Quit());
			foreach (Peer peer in new Peer[] { alice, bob })
			{
				Assert.True(peer.Has("[ui] Warmup/Countdown in"));
				Assert.DoesNotContain(peer.Errors, line => line.Contains("xception"));
			}
		}
	}

	[Fact]
	public void InviteNamesTheLobbyAndJoiningItOnceGoneFallsBackToSearching()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Click("MainScreen/Multiplayer"));
			Assert.True(game.Click("MultiMenu/InviteFriend"));
			game.Seconds(1);
			Assert.Equal(ScreenType.ONLINE_SELECT, GUIController.Instance.getCurrentState());
			string invite = game.Output.Find(line => line.StartsWith("[steam] invite: +connect_lobby "));
			Assert.NotNull(invite);
			ulong lobby = ulong.Parse(invite.Substring(invite.LastIndexOf(' ') + 1));
			Assert.True(game.Click("OnlineSelect/Back"));
			game.Seconds(1);

			// Taken up later, as a game started with +connect_lobby does, the invite finds its lobby gone.
			MultiplayerManager.Instance.JoinLobby(new CSteamID(lobby));
			game.Frames(5);
			Assert.Equal(ClientState.SearchingLobby, MultiplayerClientState.ClientState);
			game.Seconds(4.5f);
			Assert.Equal("SEARCHING GAME", game.Text("StatusPanel/Status/Message"));
			Assert.True(game.Click("StatusPanel/Back"));
			Assert.Equal(ClientState.None, MultiplayerClientState.ClientState);
		}
	}

	[Fact]
	public void OpponentHopThatArrivesMidFlightIsPlayedLaterAndTheNextStillLands()
	{
		using (GameRun game = new GameRun())
		{
			GameEngine.Instance.GameMode = GameMode.MultiPlayer_Online;
			GameEngine.Instance.InitOnlineMultiPlayerEnvironment(2);
			Environment clock = EnvironmentFactory.GetEnvironment(PlayerID.Two);
			Player fly = PlayerFactory.GetPlayer(PlayerID.Two);
			GameEngine.Instance.FakePlayerJump(PlayerID.Two, 0, 1);
			game.Frames(2);
			// The opponent's next hop comes in while its fly is still in the air: it is played on landing.
			Assert.True(fly.isFlying());
			GameEngine.Instance.FakePlayerJump(PlayerID.Two, 1, 2);
			game.Seconds(1);
			Assert.Equal(clock.playerLocations[1].position, fly.transform.position);

			GameEngine.Instance.FakePlayerJump(PlayerID.Two, 2, 3);
			game.Seconds(1);
			Assert.Equal(clock.playerLocations[2].position, fly.transform.position);
		}
	}

	[Fact]
	public void MemberWhoLeavesTheSelectScreenBeforeBeingSeatedRestartsTheOwnersSearchTimer()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Click("MainScreen/Multiplayer"));
			Assert.True(game.Click("MultiMenu/CreateGame"));
			// The owner alone looks for another lobby every 4 s; halfway there, Steam reports a
			// member gone whose data never arrived.
			UIProgressBar search = Scene.Find("Multiplayer/Status").GetComponent<UIProgressBar>();
			for (int i = 0; i < 300 && search.Value < 0.5f; i++) game.Frames(1);
			MultiplayerManager.Instance.MemberLeft(12345UL);
			game.Frames(2);
			Assert.InRange(search.Value, 0f, 0.1f);
			Assert.Equal(ScreenType.ONLINE_SELECT, GUIController.Instance.getCurrentState());
			Assert.Equal(ClientState.WaitingForOpponent, MultiplayerClientState.ClientState);
		}
	}
}
