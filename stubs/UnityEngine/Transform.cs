// Stand-in for UnityEngine.Transform (Unity engine): position, rotation and scale of a GameObject in a
// parent/child hierarchy, local and world.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parentTransform, null) ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = ReferenceEquals(parentTransform, null) ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(parentTransform, null) ? localRot : parentTransform.rotation * localRot; }
			set { localRot = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Multiplies axis by axis, ignoring parent rotation; with a rotated, unevenly scaled
			// parent Unity's value differs.
			get { return ReferenceEquals(parentTransform, null) ? localScl : Mul(parentTransform.lossyScale, localScl); }
		}

		/// <summary>Setting the parent keeps the world position, rotation and scale, as Unity does.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (!ReferenceEquals(parentTransform, null)) parentTransform.children.Remove(this);
				parentTransform = ReferenceEquals(value, null) || value.destroyed ? null : value;
				if (!ReferenceEquals(parentTransform, null)) parentTransform.children.Add(this);
				position = pos;
				rotation = rot;
				localScl = ReferenceEquals(parentTransform, null) ? scale : Div(scale, parentTransform.lossyScale);
			}
		}

		internal void SetParentRaw(Transform p)
		{
			parentTransform = p;
			if (!ReferenceEquals(p, null)) p.children.Add(this);
		}

		internal void Detach()
		{
			if (!ReferenceEquals(parentTransform, null)) parentTransform.children.Remove(this);
			parentTransform = null;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		/// <summary>Rotates by the Euler angles in local space.</summary>
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Mul(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			return Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
		}

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(D(a.x, b.x), D(a.y, b.y), D(a.z, b.z)); }
		static float D(float a, float b) { return b == 0f ? 0f : a / b; }
	}
}
