// Stand-in for the Unity engine (not Unity's code): the transform hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 local = Vector3.zero;
		private Quaternion localRotation = Quaternion.identity;
		private Vector3 scale = Vector3.one;

		/// <summary>Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				bool was = gameObject.activeInHierarchy;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				scale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				if (gameObject.inScene) Engine.HierarchyChanged(gameObject, was);
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public Vector3 localPosition { get { return local; } set { local = value; } }
		public Vector3 localScale { get { return scale; } set { scale = value; } }

		public Vector3 lossyScale
		{
			// The scales are multiplied axis by axis, so a parent's rotation has no effect here.
			// In Unity, a rotated parent can make lossyScale approximate.
			get { return parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale); }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? local : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, local); }
			set
			{
				if (parentTransform == null) { local = value; return; }
				Vector3 v = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), s = parentTransform.lossyScale;
				local = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>A direct child by name.</summary>
		public Transform FindChild(string name) { return children.Find(c => c.name == name); }

		internal IEnumerable<GameObject> Hierarchy()
		{
			yield return gameObject;
			foreach (Transform child in children.ToArray())
				foreach (GameObject go in child.Hierarchy()) yield return go;
		}

		internal void SetLocal(Transform newParent, Transform source)
		{
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			local = source.local;
			localRotation = source.localRotation;
			scale = source.scale;
		}
	}
}
