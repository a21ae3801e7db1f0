// Stand-in for Steamworks.NET's SteamMatchmaking (Steam's lobbies). A lobby is a file in the shared folder,
// changed under its lock; each change is announced to the members through their inboxes
// (LobbyChatUpdate_t for members entering, leaving and disconnecting, LobbyDataUpdate_t for lobby and
// member data). A member whose process has ended is dropped, as Steam drops a client whose connection is gone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Steamworks
{
	internal sealed class LobbyRecord
	{
		public ulong Id { get; set; }
		public long Created { get; set; }
		public ELobbyType Type { get; set; }
		public int Limit { get; set; }
		public ulong Owner { get; set; }
		public List<ulong> Members { get; set; } = new List<ulong>();
		public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
		public Dictionary<ulong, Dictionary<string, string>> MemberData { get; set; } = new Dictionary<ulong, Dictionary<string, string>>();
		public Dictionary<ulong, string> Connections { get; set; } = new Dictionary<ulong, string>();
	}

	public static class SteamMatchmaking
	{
		static List<KeyValuePair<string, string>> stringFilters;
		static int resultCount;
		static List<CSteamID> lobbyList;
		// The lobbies this session is in: events of any other lobby are not delivered.
		static HashSet<ulong> entered;

		internal static void Reset()
		{
			stringFilters = new List<KeyValuePair<string, string>>();
			resultCount = 0;
			lobbyList = new List<CSteamID>();
			entered = new HashSet<ulong>();
		}

		static string PathOf(ulong lobby)
		{
			return Path.Combine(Server.Folder("lobbies"), lobby + ".json");
		}

		static LobbyRecord Load(CSteamID lobby)
		{
			return Server.ReadJson<LobbyRecord>(PathOf(lobby.m_SteamID));
		}

		static IDisposable Lock(ulong lobby)
		{
			return Server.Lock("lobby-" + lobby);
		}

		/// <summary>Makes a lobby with the caller as owner and only member: LobbyCreated_t, then LobbyEnter_t.</summary>
		public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
		{
			CSteamID me = Server.User;
			LobbyRecord record = new LobbyRecord { Created = DateTime.UtcNow.Ticks, Type = eLobbyType, Limit = cMaxMembers, Owner = me.m_SteamID };
			record.Members.Add(me.m_SteamID);
			record.Connections[me.m_SteamID] = Server.Connection();
			// Lobby ids look like Steam's: chat account type, lobby instance, a random account number.
			while (record.Id == 0)
			{
				ulong id = 0x0186000000000000UL | (uint)Random.Shared.Next(1, int.MaxValue);
				using (Lock(id))
				{
					if (File.Exists(PathOf(id))) continue;
					record.Id = id;
					Server.WriteJson(PathOf(id), record);
				}
			}
			entered.Add(record.Id);
			SteamAPICall_t call = SteamAPI.PostResult(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = record.Id });
			SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = record.Id, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
			return call;
		}

		/// <summary>Only lobbies whose data has this value under this key are listed (Equal is the only comparison).</summary>
		public static void AddRequestLobbyListStringFilter(string pchKeyToMatch, string pchValueToMatch, ELobbyComparison eComparisonType)
		{
			stringFilters.Add(new KeyValuePair<string, string>(pchKeyToMatch, pchValueToMatch));
		}

		public static void AddRequestLobbyListResultCountFilter(int cMaxResults)
		{
			resultCount = cMaxResults;
		}

		/// <summary>Every process runs on this machine, so every lobby is near enough.</summary>
		public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter)
		{
		}

		/// <summary>Lists the public lobbies that match the filters and have room, oldest first (LobbyMatchList_t;
		/// read them with GetLobbyByIndex). The filters are cleared for the next request.</summary>
		public static SteamAPICall_t RequestLobbyList()
		{
			List<LobbyRecord> found = new List<LobbyRecord>();
			foreach (string file in Directory.GetFiles(Server.Folder("lobbies"), "*.json"))
			{
				LobbyRecord record = LoadConnected(ulong.Parse(Path.GetFileNameWithoutExtension(file)));
				if (record == null || record.Type != ELobbyType.k_ELobbyTypePublic || record.Members.Count >= record.Limit) continue;
				bool matches = true;
				foreach (KeyValuePair<string, string> filter in stringFilters)
				{
					string value;
					if (!record.Data.TryGetValue(filter.Key, out value) || value != filter.Value) matches = false;
				}
				if (matches) found.Add(record);
			}
			found.Sort((a, b) => a.Created.CompareTo(b.Created));
			if (resultCount > 0 && found.Count > resultCount) found.RemoveRange(resultCount, found.Count - resultCount);
			lobbyList = found.ConvertAll(record => new CSteamID(record.Id));
			stringFilters = new List<KeyValuePair<string, string>>();
			resultCount = 0;
			return SteamAPI.PostResult(new LobbyMatchList_t { m_nLobbiesMatching = (uint)lobbyList.Count });
		}

		public static CSteamID GetLobbyByIndex(int iLobby)
		{
			return iLobby >= 0 && iLobby < lobbyList.Count ? lobbyList[iLobby] : CSteamID.Nil;
		}

		/// <summary>Enters the lobby (LobbyEnter_t; a lobby that is gone or full answers with that response) and
		/// announces the newcomer to the members.</summary>
		public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
		{
			CSteamID me = Server.User;
			EChatRoomEnterResponse response = EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
			using (Lock(steamIDLobby.m_SteamID))
			{
				LobbyRecord record = Load(steamIDLobby);
				if (record != null) record = DropDisconnected(record);
				if (record == null)
				{
					response = EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
				}
				else if (!record.Members.Contains(me.m_SteamID))
				{
					if (record.Members.Count >= record.Limit)
					{
						response = EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
					}
					else
					{
						record.Members.Add(me.m_SteamID);
						record.Connections[me.m_SteamID] = Server.Connection();
						Server.WriteJson(PathOf(record.Id), record);
						Announce(record, string.Format("chat {0} {1} {2}", record.Id, me, (uint)EChatMemberStateChange.k_EChatMemberStateChangeEntered), false);
					}
				}
			}
			if (response == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) entered.Add(steamIDLobby.m_SteamID);
			return SteamAPI.PostResult(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response });
		}

		/// <summary>Leaves the lobby and announces it to the members left.</summary>
		public static void LeaveLobby(CSteamID steamIDLobby)
		{
			ulong me = Server.User.m_SteamID;
			entered.Remove(steamIDLobby.m_SteamID);
			using (Lock(steamIDLobby.m_SteamID))
			{
				LobbyRecord record = Load(steamIDLobby);
				if (record != null && record.Members.Contains(me)) Remove(record, me, EChatMemberStateChange.k_EChatMemberStateChangeLeft, false);
			}
		}

		/// <summary>Takes the member out of the lobby and announces the change to the members left (and to the
		/// caller, when asked); the owner's role passes to the next member, and a lobby left empty is removed.
		/// Under the lobby's lock; the lobby as it is now, null once it is removed.</summary>
		static LobbyRecord Remove(LobbyRecord record, ulong member, EChatMemberStateChange change, bool toMe)
		{
			record.Members.Remove(member);
			record.MemberData.Remove(member);
			record.Connections.Remove(member);
			if (record.Members.Count == 0)
			{
				File.Delete(PathOf(record.Id));
				return null;
			}
			if (record.Owner == member) record.Owner = record.Members[0];
			Server.WriteJson(PathOf(record.Id), record);
			Announce(record, string.Format("chat {0} {1} {2}", record.Id, member, (uint)change), toMe);
			return record;
		}

		/// <summary>Drops the members whose process has ended, as disconnected. Under the lobby's lock; the lobby
		/// as it is now, null once it is removed.</summary>
		static LobbyRecord DropDisconnected(LobbyRecord record)
		{
			foreach (ulong member in record.Members.ToArray())
			{
				if (record != null && !Connected(record, member))
					record = Remove(record, member, EChatMemberStateChange.k_EChatMemberStateChangeDisconnected, true);
			}
			return record;
		}

		/// <summary>Whether the member's process still runs (a member kept without one is gone).</summary>
		static bool Connected(LobbyRecord record, ulong member)
		{
			string connection;
			return record.Connections.TryGetValue(member, out connection) && Server.Connected(connection);
		}

		/// <summary>The lobby, null when there is none, once the members whose process has ended are dropped.</summary>
		static LobbyRecord LoadConnected(ulong lobby)
		{
			LobbyRecord record = Load(new CSteamID(lobby));
			if (record == null || record.Members.TrueForAll(member => Connected(record, member))) return record;
			using (Lock(lobby))
			{
				record = Load(new CSteamID(lobby));
				return record == null ? null : DropDisconnected(record);
			}
		}

		/// <summary>Drops the members gone from the lobbies this session is in; RunCallbacks calls it.</summary>
		internal static void DropDisconnected()
		{
			foreach (ulong lobby in entered) LoadConnected(lobby);
		}

		/// <summary>The owner can change the lobby's type; a lobby that is not public is not listed.</summary>
		public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType)
		{
			return Change(steamIDLobby, false, record => record.Type = eLobbyType);
		}

		/// <summary>The owner can change the member limit; the members are told as of a change of lobby data.</summary>
		public static bool SetLobbyMemberLimit(CSteamID steamIDLobby, int cMaxMembers)
		{
			return Change(steamIDLobby, true, record => record.Limit = cMaxMembers);
		}

		/// <summary>0 for a lobby that does not exist.</summary>
		public static int GetLobbyMemberLimit(CSteamID steamIDLobby)
		{
			LobbyRecord record = Load(steamIDLobby);
			return record == null ? 0 : record.Limit;
		}

		public static int GetNumLobbyMembers(CSteamID steamIDLobby)
		{
			LobbyRecord record = Load(steamIDLobby);
			return record == null ? 0 : record.Members.Count;
		}

		/// <summary>Members in the order they entered.</summary>
		public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
		{
			LobbyRecord record = Load(steamIDLobby);
			return record != null && iMember >= 0 && iMember < record.Members.Count ? new CSteamID(record.Members[iMember]) : CSteamID.Nil;
		}

		public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
		{
			LobbyRecord record = Load(steamIDLobby);
			return record == null ? CSteamID.Nil : new CSteamID(record.Owner);
		}

		/// <summary>Only the owner sets lobby data; every member is told (LobbyDataUpdate_t with the lobby's id
		/// as member).</summary>
		public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
		{
			return Change(steamIDLobby, true, record => record.Data[pchKey] = pchValue);
		}

		/// <summary>"" when the lobby or the key does not exist.</summary>
		public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
		{
			LobbyRecord record = Load(steamIDLobby);
			string value;
			return record != null && record.Data.TryGetValue(pchKey, out value) ? value : "";
		}

		/// <summary>Sets the caller's own data in a lobby it is in; every member is told (LobbyDataUpdate_t with
		/// the caller as member).</summary>
		public static void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue)
		{
			ulong me = Server.User.m_SteamID;
			using (Lock(steamIDLobby.m_SteamID))
			{
				LobbyRecord record = Load(steamIDLobby);
				if (record == null || !record.Members.Contains(me)) return;
				Dictionary<string, string> data;
				if (!record.MemberData.TryGetValue(me, out data)) record.MemberData[me] = data = new Dictionary<string, string>();
				data[pchKey] = pchValue;
				Server.WriteJson(PathOf(record.Id), record);
				Announce(record, string.Format("data {0} {1}", record.Id, me), true);
			}
		}

		/// <summary>"" when the user is not in the lobby or has no such key.</summary>
		public static string GetLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, string pchKey)
		{
			LobbyRecord record = Load(steamIDLobby);
			Dictionary<string, string> data;
			string value;
			if (record == null || !record.MemberData.TryGetValue(steamIDUser.m_SteamID, out data) || !data.TryGetValue(pchKey, out value)) return "";
			return value;
		}

		/// <summary>Changes a lobby the caller owns and, when asked, tells the members that the lobby's data changed.</summary>
		static bool Change(CSteamID steamIDLobby, bool announce, Action<LobbyRecord> change)
		{
			using (Lock(steamIDLobby.m_SteamID))
			{
				LobbyRecord record = Load(steamIDLobby);
				if (record == null || record.Owner != Server.User.m_SteamID) return false;
				change(record);
				Server.WriteJson(PathOf(record.Id), record);
				if (announce) Announce(record, string.Format("data {0} {0}", record.Id), true);
				return true;
			}
		}

		/// <summary>Sends the event to every member but the caller, and queues it for the caller too when asked.</summary>
		static void Announce(LobbyRecord record, string lobbyEvent, bool toMe)
		{
			foreach (ulong member in record.Members)
			{
				if (member != Server.User.m_SteamID) Server.Send(new CSteamID(member), "evt", 0, Encoding.UTF8.GetBytes(lobbyEvent));
				else if (toMe) Receive(lobbyEvent);
			}
		}

		/// <summary>Queues a lobby event for the next RunCallbacks. It is delivered only while this session is
		/// still in the lobby, and a member's data change only while that member is.</summary>
		internal static void Receive(string lobbyEvent)
		{
			string[] parts = lobbyEvent.Split(' ');
			ulong lobby = ulong.Parse(parts[1]);
			ulong user = ulong.Parse(parts[2]);
			if (parts[0] == "chat")
			{
				LobbyChatUpdate_t update = new LobbyChatUpdate_t { m_ulSteamIDUserChanged = user, m_rgfChatMemberStateChange = uint.Parse(parts[3]) };
				SteamAPI.Queue(() =>
				{
					if (entered.Contains(lobby)) SteamAPI.Dispatch(update);
				});
			}
			else
			{
				LobbyDataUpdate_t update = new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby, m_ulSteamIDMember = user, m_bSuccess = 1 };
				SteamAPI.Queue(() =>
				{
					if (!entered.Contains(lobby)) return;
					if (user != lobby)
					{
						LobbyRecord record = Load(new CSteamID(lobby));
						if (record == null || !record.Members.Contains(user)) return;
					}
					SteamAPI.Dispatch(update);
				});
			}
		}
	}
}
