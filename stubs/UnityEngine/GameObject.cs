// Stand-in for UnityEngine.GameObject (Unity engine): a named object holding a Transform and components,
// active or not, as the scene's building block.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset;
		bool active = true;
		Transform ownTransform;

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
			Engine.Register(this);
		}

		internal GameObject(string name, bool registered)
		{
			this.name = name;
			ownTransform = new Transform();
			Attach(ownTransform);
		}

		public Transform transform { get { return ownTransform; } }

		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0..31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !active) return false;
				Transform p = ownTransform.parent;
				return ReferenceEquals(p, null) ? !asset : p.gameObject.activeInHierarchy;
			}
		}

		/// <summary>True for a prefab and everything under it.</summary>
		internal bool InAsset
		{
			get
			{
				Transform p = ownTransform.parent;
				return ReferenceEquals(p, null) ? asset : p.gameObject.InAsset;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			if (!value)
			{
				bool wasActive = activeInHierarchy;
				active = false;
				if (wasActive) Engine.OnDeactivated(this);
			}
			else
			{
				active = true;
				if (activeInHierarchy) Engine.OnActivated(this);
			}
		}

		internal void SetActiveRaw(bool value) { active = value; }

		internal void Attach(Component c)
		{
			c.owner = this;
			c.name = name;
			components.Add(c);
			Engine.Changed();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.OnComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (!c.destroyed && c is T)
					return (T)(object)c;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(found, includeInactive);
			return found.ToArray();
		}

		internal void Collect<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (!c.destroyed && c is T)
					found.Add((T)(object)c);
			foreach (Transform child in ownTransform)
				child.gameObject.Collect(found, includeInactive);
		}

		public override string name
		{
			get { return base.name; }
			set
			{
				base.name = value;
				foreach (Component c in components) c.name = value;
			}
		}
	}
}
