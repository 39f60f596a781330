// Stand-in for the Unity engine (not Unity's code): the player, its folders, the prefabs in
// Resources (a plain JSON form of their objects, names and components) and asset bundles (a
// placeholder bundle lists its blank sprites' names, one a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor, OSXEditor, WindowsPlayer, OSXPlayer, IPhonePlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static int targetFrameRate { get; set; }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		/// <summary>Where saves go; the host can set it.</summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-save");
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>At the end of the frame the scene's objects end, but those kept by
		/// DontDestroyOnLoad, and the host builds the level of that name.</summary>
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
	}

	public static class Resources
	{
		private static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

		public static Object Load(string path)
		{
			GameObject prefab;
			if (!loaded.TryGetValue(path, out prefab))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
				if (!File.Exists(file)) return null;
				using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(file)))
					loaded[path] = prefab = Read(json.RootElement, null);
			}
			return prefab;
		}

		private static GameObject Read(JsonElement e, Transform parent)
		{
			GameObject go = new GameObject(e.GetProperty("name").GetString(), false);
			if (parent != null) go.transform.parent = parent;
			JsonElement value;
			if (e.TryGetProperty("position", out value)) go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3));
			if (e.TryGetProperty("components", out value))
				foreach (JsonElement c in value.EnumerateArray())
				{
					string typeName = c.GetProperty("type").GetString();
					Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
					Component component = go.GetComponent(type) ?? go.AddComponent(type);
					foreach (JsonProperty p in c.EnumerateObject().Where(p => p.Name != "type"))
					{
						var field = type.GetField(p.Name);
						field.SetValue(component, Convert(p.Value, field.FieldType));
					}
				}
			if (e.TryGetProperty("children", out value))
				foreach (JsonElement child in value.EnumerateArray()) Read(child, go.transform);
			return go;
		}

		private static object Convert(JsonElement v, Type type)
		{
			if (type == typeof(Vector2)) return new Vector2(v[0].GetSingle(), v[1].GetSingle());
			if (type == typeof(Vector3)) return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v.GetArrayLength() > 2 ? v[2].GetSingle() : 0);
			if (type == typeof(bool)) return v.GetBoolean();
			if (type == typeof(int)) return v.GetInt32();
			return v.GetSingle();
		}
	}

	public class AssetBundle : Object
	{
		private string[] names;

		/// <summary>Null where there is no such bundle.</summary>
		public static AssetBundle LoadFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { names = File.ReadAllLines(path).Where(l => l.Trim() != "").ToArray() } : null;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return names.Select(n =>
			{
				Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(50, 50), 100);
				sprite.name = n;
				return (T)(Object)sprite;
			}).ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
