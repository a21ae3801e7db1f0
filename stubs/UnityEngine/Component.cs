// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): parts of a GameObject;
// MonoBehaviours get their messages from Engine and run coroutines and Invokes.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner.transform; } }

		public override string name
		{
			get { return base.name; }
			set
			{
				base.name = value;
				if (!ReferenceEquals(owner, null) && owner.name != value) owner.name = value;
			}
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return owner.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return owner.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set { isEnabled = value; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		/// <summary>Starts the IEnumerator method of that name, with the value as its one argument when it takes one.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
					int n = m.GetParameters().Length;
					if (n > 1 || (n == 1) != (value != null)) continue;
					IEnumerator routine = (IEnumerator)m.Invoke(this, n == 1 ? new object[] { value } : null);
					return Engine.StartCoroutine(this, routine, methodName);
				}
			}
			throw new MissingMethodException(GetType().Name, methodName);
		}

		/// <summary>Stops the coroutines started by that name.</summary>
		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null);
		}

		/// <summary>Calls the parameterless method of that name after the delay (scaled time).</summary>
		public void Invoke(string methodName, float time)
		{
			Engine.Invoke(this, methodName, time);
		}
	}
}
