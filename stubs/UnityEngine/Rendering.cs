// Stand-in for the Unity engine (not Unity's code): sprites, cameras, animators and sound keep
// the values the scripts give them; nothing is drawn, animated or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int height;
		public Texture2D(int width, int height) { this.height = height; }
	}

	/// <summary>A blank sprite: its size and pivot, in pixels.</summary>
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds { get { return new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0) }; } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) { floats[name] = value; }
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public int sortingOrder;
		public int sortingLayerID;
		[System.NonSerialized] private Material instance;
		public Material material { get { return instance ?? (instance = new Material()); } }
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	public struct AnimatorStateInfo
	{
		internal string state;
		public bool IsName(string name) { return name == state; }
	}

	/// <summary>Keeps the values it is given and the state last played.</summary>
	public class Animator : Behaviour
	{
		[System.NonSerialized] private Dictionary<string, bool> bools;
		private string state;
		public void SetBool(string name, bool value) { (bools ?? (bools = new Dictionary<string, bool>()))[name] = value; }
		public bool GetBool(string name) { bool v; return bools != null && bools.TryGetValue(name, out v) && v; }
		public void Play(string stateName) { state = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { state = state }; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>Playing from Play until its clip's length has passed in frame time.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		[System.NonSerialized] private double end = -1;
		public bool isPlaying { get { return Engine.time < end; } }
		public void Play() { end = Engine.time + (clip == null ? 0 : clip.length); }
		public void Stop() { end = -1; }
		public void Pause() { end = -1; }
	}

	/// <summary>100 screen pixels a world unit, origin at the bottom left.</summary>
	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0, 0, 1, 1);
		public float aspect = 4 / 3f;

		/// <summary>
		/// The first active Camera is returned, or a new one is created if there is none. Unity
		/// instead looks for an enabled camera tagged MainCamera and gives null when it finds none.
		/// </summary>
		public static Camera main { get { return Object.FindObjectOfType<Camera>() ?? new GameObject("Main Camera").AddComponent<Camera>(); } }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return new Vector3(position.x / 100, position.y / 100, 0); }

		public void ResetAspect() { aspect = Screen.width * rect.width / (Screen.height * rect.height); }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; private set; }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
	}
}
