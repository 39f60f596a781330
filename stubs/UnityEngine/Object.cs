// Stand-in for the Unity engine (not Unity's code): objects, components and scripts, with only
// the members that the game's scripts call, behaving as those scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

		public override bool Equals(object o) { return o is Object other && this == other; }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Done at the end of the frame.</summary>
		public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			go.transform.root.gameObject.kept = true;
		}

		/// <summary>A copy of a loaded prefab, in the scene.</summary>
		public static Object Instantiate(Object original)
		{
			// The original is cast to GameObject, so a component passed in throws here. Unity also
			// accepts a component and returns that component's copy.
			GameObject copy = GameObject.Clone((GameObject)original, null);
			copy.name = original.name + "(Clone)";
			copy.AddToScene();
			return copy;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return Engine.ActiveComponents(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.ActiveComponents(typeof(T)).Cast<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool inScene;
		internal bool kept;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			components.Add(new Transform { gameObject = this });
			if (inScene) AddToScene();
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		internal void AddToScene()
		{
			foreach (GameObject go in transform.Hierarchy()) { go.inScene = true; Engine.objects.Add(go); }
			Engine.Activate(this);
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (inScene) Engine.HierarchyChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes<RequireComponent>(true))
				if (GetComponent(required.type) == null) AddComponent(required.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (inScene && activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return transform.Hierarchy().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
		}

		/// <summary>Calls each method of that name on the object's scripts, whatever its access.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
				Engine.Call(script, methodName, value);
		}

		public static GameObject Find(string name)
		{
			// The name is compared whole with each object's name. Unity would read a name
			// containing '/' as a path through parents and children, but here such a name finds
			// nothing.
			return Engine.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		/// <summary>A copy of the object, its children and their components: the fields that the
		/// engine keeps (public ones, and all of its own components'), not yet in the scene.</summary>
		internal static GameObject Clone(GameObject source, Transform parent)
		{
			GameObject copy = new GameObject(source.name, false) { active = source.active };
			copy.transform.SetLocal(parent, source.transform);
			// Each field value is set onto the clone as it is, so a field that refers to an object
			// inside the source hierarchy still refers to the source. Unity would point such
			// references at the matching part of the copy.
			foreach (Component c in source.components.Skip(1))
			{
				Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || t.Assembly == typeof(Object).Assembly))
							f.SetValue(clone, f.GetValue(c));
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			foreach (Transform child in source.transform.children) Clone(child.gameObject, copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObject_;
		public GameObject gameObject { get { return gameObject_; } internal set { gameObject_ = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Engine.Call(this, methodName, null));
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int resumeFrame;
		internal double resumeTime;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum SendMessageOptions { DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
