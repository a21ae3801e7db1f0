// Part of the Unity engine stand-in, with no counterpart in Unity's API: the player loop that Unity
// runs for a game. It keeps the scene's objects, sends the lifecycle messages by name, runs coroutines,
// Invokes, 2D trigger checks and destruction, and prints what a player would see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Routine> routines = new List<Routine>();
		static List<Delayed> delayed = new List<Delayed>();
		static bool loading;
		static int frames;
		static readonly object printLock = new object();
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

		/// <summary>True while a scene is being built, before its Awakes.</summary>
		internal static bool Loading { get { return loading; } }

		/// <summary>True once Application.Quit ran: the host's loop ends.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Where everything a player would see is printed.</summary>
		public static Action<string> Output = line => Console.WriteLine(line);

		public static void Print(string line)
		{
			lock (printLock) Output(line);
		}

		/// <summary>Clears the scene (objects, coroutines, time, input) and starts loading a new one: the
		/// objects made until EndSceneLoad get their Awake only then, as Unity does when it loads a scene.</summary>
		public static void BeginSceneLoad()
		{
			foreach (GameObject go in objects) MarkDestroyed(go);
			objects = new List<GameObject>();
			behaviours = null;
			routines = new List<Routine>();
			delayed = new List<Delayed>();
			pendingDestroys = new List<PendingDestroy>();
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Cursor.visible = true;
			loading = true;
		}

		/// <summary>Ends the scene load: every active object of the scene gets its Awake, in the order made.</summary>
		public static void EndSceneLoad()
		{
			loading = false;
			foreach (GameObject go in new List<GameObject>(objects))
				if (go.activeInHierarchy) AwakeAll(go);
		}

		/// <summary>Makes an asset (a prefab): a root object that is never awake, updated or found in the scene,
		/// only copied by Instantiate.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.asset = true;
			return go;
		}

		/// <summary>Runs one frame of deltaTime seconds (real time; scaled by Time.timeScale).</summary>
		public static void Frame(float deltaTime)
		{
			frames++;
			Time.Advance(deltaTime);
			Input.BeginFrame();
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					object result = Send(mb, "Start");
					if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result, null);
				}
			Physics2D.Step();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && Runs(mb)) Send(mb, "Update");
			RunDelayed();
			RunRoutines(false);
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && Runs(mb)) Send(mb, "LateUpdate");
			RunRoutines(true);
			RunDestroys();
		}

		/// <summary>Sends a message with no argument (or with the one argument given) to every behaviour of the scene.</summary>
		public static void Broadcast(string message, object argument)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.awoken) Send(mb, message, argument);
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			behaviours = null;
		}

		/// <summary>Drops the list of behaviours, made again when next asked: a component was added or destroyed.</summary>
		internal static void Changed()
		{
			behaviours = null;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy;
		}

		static List<MonoBehaviour> behaviours;

		/// <summary>The scene's behaviours in the order made; the list is not changed once handed out.</summary>
		static List<MonoBehaviour> Behaviours()
		{
			if (behaviours != null) return behaviours;
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				if (!go.destroyed && !go.InAsset)
					foreach (Component c in go.components)
						if (c is MonoBehaviour && !c.destroyed) all.Add((MonoBehaviour)c);
			return behaviours = all;
		}

		internal static IEnumerable<Component> SceneComponents(Type type)
		{
			foreach (GameObject go in new List<GameObject>(objects))
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
		}

		internal static IEnumerable<Collider2D> Colliders()
		{
			foreach (GameObject go in objects)
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider2D && !c.destroyed && ((Collider2D)c).enabled) yield return (Collider2D)c;
		}

		/// <summary>Calls the method of that name declared on the behaviour's type or a base type, public or not.</summary>
		internal static object Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = Find(mb.GetType(), message);
			if (m == null) return null;
			object[] given = m.GetParameters().Length == 0 ? null : (args != null && args.Length > 0 ? args : new object[m.GetParameters().Length]);
			return Call(m, mb, given);
		}

		/// <summary>As in Unity, an exception thrown by a script is logged (to standard error) and the
		/// frame goes on.</summary>
		static object Call(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
				return null;
			}
		}

		static MethodInfo Find(Type type, string message)
		{
			string key = type.FullName + ":" + message;
			MethodInfo found;
			if (messages.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == message && m.GetParameters().Length <= 1) { found = m; break; }
			messages[key] = found;
			return found;
		}

		internal static void OnComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !loading && c.gameObject.activeInHierarchy) Awake(mb);
		}

		internal static void OnActivated(GameObject go)
		{
			if (loading) return;
			AwakeAll(go);
			foreach (TextMesh text in go.GetComponentsInChildren<TextMesh>(false)) text.ComeIntoView();
		}

		internal static void OnDeactivated(GameObject go)
		{
			foreach (Routine r in routines)
				if (!r.owner.gameObject.activeInHierarchy) r.handle.done = true;
			routines.RemoveAll(r => r.handle.done);
		}

		static void AwakeAll(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in new List<Component>(go.components))
				if (c is MonoBehaviour) Awake((MonoBehaviour)c);
			foreach (Transform child in go.transform)
				AwakeAll(child.gameObject);
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken || mb.destroyed) return;
			mb.awoken = true;
			Send(mb, "Awake");
		}

		internal static void AwakeClone(GameObject go)
		{
			if (!loading) AwakeAll(go);
		}

		// --- coroutines and Invoke ---

		class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object waitingFor;
			public int yieldedIn;
			public Coroutine handle;
		}

		class Delayed
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Routine r = new Routine { owner = owner, name = name, handle = new Coroutine() };
			if (routine == null || !owner.gameObject.activeInHierarchy) { r.handle.done = true; return r.handle; }
			r.stack.Push(routine);
			// Unity runs a new coroutine at once, up to its first yield.
			if (Step(r)) routines.Add(r);
			return r.handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Routine r in routines)
				if (r.owner == owner && (name == null || r.name == name)) r.handle.done = true;
			routines.RemoveAll(r => r.handle.done);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time)
		{
			delayed.Add(new Delayed { owner = owner, method = method, due = Time.time + time });
		}

		static void RunDelayed()
		{
			foreach (Delayed d in new List<Delayed>(delayed))
			{
				if (d.due > Time.time) continue;
				delayed.Remove(d);
				if (d.owner.destroyed) continue;
				MethodInfo m = Find(d.owner.GetType(), d.method);
				if (m == null) throw new MissingMethodException(d.owner.GetType().Name, d.method);
				Call(m, d.owner, null);
			}
		}

		static void RunRoutines(bool endOfFrame)
		{
			foreach (Routine r in new List<Routine>(routines))
			{
				if (r.handle.done) continue;
				if (r.owner.destroyed) { r.handle.done = true; continue; }
				// As in Unity, only the end of the frame comes back within the frame of the yield.
				if (r.yieldedIn == frames && !(r.waitingFor is WaitForEndOfFrame)) continue;
				if (!Due(r.waitingFor, endOfFrame)) continue;
				if (!Step(r)) r.handle.done = true;
			}
			routines.RemoveAll(r => r.handle.done);
		}

		static bool Due(object waitingFor, bool endOfFrame)
		{
			if (waitingFor is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (waitingFor is WaitForSeconds) return Time.time >= ((WaitForSeconds)waitingFor).until;
			if (waitingFor is Coroutine) return ((Coroutine)waitingFor).done;
			return true;
		}

		/// <summary>Advances the routine to its next yield; false once it has finished.</summary>
		static bool Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				try
				{
					if (!top.MoveNext()) { r.stack.Pop(); continue; }
				}
				catch (Exception e)
				{
					// A coroutine that throws ends there, logged as Unity logs it.
					Console.Error.WriteLine(e);
					return false;
				}
				object y = top.Current;
				if (y is IEnumerator) { r.stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) ((WaitForSeconds)y).until = Time.time + ((WaitForSeconds)y).seconds;
				r.waitingFor = y;
				r.yieldedIn = frames;
				return !r.handle.done;
			}
			return false;
		}

		// --- destruction ---

		class PendingDestroy
		{
			public Object target;
			public float due;
		}

		static List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();

		internal static void ScheduleDestroy(Object obj, float t)
		{
			pendingDestroys.Add(new PendingDestroy { target = obj, due = Time.time + t });
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy p in new List<PendingDestroy>(pendingDestroys))
			{
				if (p.due > Time.time) continue;
				pendingDestroys.Remove(p);
				if (p.target.destroyed) continue;
				if (p.target is GameObject)
				{
					GameObject go = (GameObject)p.target;
					go.transform.Detach();
					MarkDestroyed(go);
				}
				else if (p.target is Component)
				{
					p.target.destroyed = true;
					((Component)p.target).gameObject.components.Remove((Component)p.target);
					behaviours = null;
				}
				else p.target.destroyed = true;
			}
			if (objects.RemoveAll(go => go.destroyed) > 0) behaviours = null;
			routines.RemoveAll(r => r.owner.destroyed);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
		}
	}
}
