// Stand-in for Unity's 2D physics (UnityEngine), plainly: circle colliders whose circles overlap in x/y
// send the trigger messages; rigidbodies keep their constraints and forces; 3D colliders are a flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public Vector2 offset;
	}

	public class Collider : Component
	{
		bool isEnabled = true;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public enum RigidbodyConstraints2D
	{
		None = 0
	}

	public sealed class Rigidbody2D : Component
	{
		public RigidbodyConstraints2D constraints { get; set; }
		Vector2 force;
		float torque;

		public void AddForce(Vector2 force) { this.force = new Vector2(this.force.x + force.x, this.force.y + force.y); }
		public void AddTorque(float torque) { this.torque += torque; }
	}

	static class Physics2D
	{
		static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

		/// <summary>Each pair of enabled circles on active objects that overlap, one at least a trigger, sends
		/// OnTriggerEnter2D once, then OnTriggerStay2D each frame, to the behaviours of both objects.</summary>
		internal static void Step()
		{
			List<CircleCollider2D> circles = new List<CircleCollider2D>();
			foreach (Collider2D c in Engine.Colliders())
				if (c is CircleCollider2D) circles.Add((CircleCollider2D)c);
			HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
			for (int i = 0; i < circles.Count; i++)
				for (int j = i + 1; j < circles.Count; j++)
				{
					CircleCollider2D a = circles[i], b = circles[j];
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b)) continue;
					Tuple<Collider2D, Collider2D> pair = Tuple.Create((Collider2D)a, (Collider2D)b);
					now.Add(pair);
					string message = touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
					Notify(a.gameObject, message, b);
					Notify(b.gameObject, message, a);
				}
			touching = now;
		}

		static bool Overlap(CircleCollider2D a, CircleCollider2D b)
		{
			Vector3 ca = a.transform.TransformPoint(a.offset), cb = b.transform.TransformPoint(b.offset);
			float dx = ca.x - cb.x, dy = ca.y - cb.y, r = Radius(a) + Radius(b);
			return dx * dx + dy * dy <= r * r;
		}

		static float Radius(CircleCollider2D c)
		{
			Vector3 s = c.transform.lossyScale;
			return c.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
		}

		static void Notify(GameObject go, string message, Collider2D other)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && ((MonoBehaviour)c).enabled && go.activeInHierarchy)
					Engine.Send((MonoBehaviour)c, message, other);
		}
	}
}
