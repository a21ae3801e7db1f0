// Stand-in for Steamworks.NET (the Steam client API): SteamAPI (sign-in and the per-frame callback run),
// Callback<T> and CallResult<T>. Callbacks and call results wait in a queue until the next RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		static Dictionary<Type, List<object>> callbacks = new Dictionary<Type, List<object>>();
		static Dictionary<ulong, object> callResults = new Dictionary<ulong, object>();
		static List<Action> queue = new List<Action>();
		static ulong lastCall;
		static bool running;

		/// <summary>Signs in the user named by STEAM_STANDIN_USER to the folder STEAM_STANDIN_DIR, read now.
		/// Nothing of an earlier Init in this process is kept: callbacks, pending results, lobbies, sessions,
		/// stats.</summary>
		public static bool Init()
		{
			callbacks = new Dictionary<Type, List<object>>();
			callResults = new Dictionary<ulong, object>();
			queue = new List<Action>();
			lastCall = 0;
			Server.SignIn();
			SteamMatchmaking.Reset();
			SteamNetworking.Reset();
			SteamUserStats.Reset();
			running = true;
			return true;
		}

		/// <summary>Reads what the folder holds for this user and drops the members gone from its lobbies, then
		/// delivers every callback and call result queued before this call; those queued while delivering wait
		/// for the next call.</summary>
		public static void RunCallbacks()
		{
			if (!running) return;
			Server.Receive();
			SteamMatchmaking.DropDisconnected();
			List<Action> due = queue;
			queue = new List<Action>();
			foreach (Action deliver in due) deliver();
		}

		internal static void Queue(Action deliver)
		{
			queue.Add(deliver);
		}

		/// <summary>Queues a callback for every Callback&lt;T&gt;.</summary>
		internal static void Post<T>(T data)
		{
			queue.Add(() => Dispatch(data));
		}

		/// <summary>Starts a call whose result is data: it goes to the CallResult set to the call, and to every
		/// Callback&lt;T&gt;, as Steam posts results.</summary>
		internal static SteamAPICall_t PostResult<T>(T data)
		{
			ulong call = ++lastCall;
			queue.Add(() =>
			{
				object waiting;
				if (callResults.TryGetValue(call, out waiting))
				{
					callResults.Remove(call);
					((CallResult<T>)waiting).Deliver(data);
				}
				Dispatch(data);
			});
			return new SteamAPICall_t { m_SteamAPICall = call };
		}

		/// <summary>Delivers a callback now, to every Callback&lt;T&gt;.</summary>
		internal static void Dispatch<T>(T data)
		{
			List<object> registered;
			if (callbacks.TryGetValue(typeof(T), out registered))
				foreach (Callback<T> callback in registered.ToArray()) callback.Deliver(data);
		}

		internal static void Register<T>(Callback<T> callback)
		{
			List<object> registered;
			if (!callbacks.TryGetValue(typeof(T), out registered)) callbacks[typeof(T)] = registered = new List<object>();
			registered.Add(callback);
		}

		internal static void Expect(ulong call, object callResult)
		{
			callResults[call] = callResult;
		}

		internal static void Forget(ulong call)
		{
			callResults.Remove(call);
		}
	}

	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		readonly DispatchDelegate func;

		Callback(DispatchDelegate func)
		{
			this.func = func;
		}

		/// <summary>Registers func for every callback of type T until the next SteamAPI.Init.</summary>
		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>(func);
			SteamAPI.Register(callback);
			return callback;
		}

		internal void Deliver(T data)
		{
			func(data);
		}
	}

	public sealed class CallResult<T>
	{
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		APIDispatchDelegate func;
		ulong call;

		public static CallResult<T> Create(APIDispatchDelegate func = null)
		{
			return new CallResult<T> { func = func };
		}

		/// <summary>Waits for the result of hAPICall; the result of a call set before and not yet delivered is
		/// dropped. The stand-in's calls never fail on the way, so bIOFailure is false.</summary>
		public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
		{
			if (func != null) this.func = func;
			if (call != 0) SteamAPI.Forget(call);
			call = hAPICall.m_SteamAPICall;
			if (call != 0) SteamAPI.Expect(call, this);
		}

		internal void Deliver(T data)
		{
			call = 0;
			if (func != null) func(data, false);
		}
	}
}
