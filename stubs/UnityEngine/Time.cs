// Stand-in for Unity's Time, Application, PlayerPrefs, Resources, Debug, Input and script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now, unscaled;
		internal static float dt, udt;
		internal static int frames;
		internal static bool inFixed;
		public static float timeScale = 1f, fixedDeltaTime = 0.02f;
		public static float deltaTime => inFixed ? fixedDeltaTime : dt;
		public static float unscaledDeltaTime => udt;
		public static float time => (float)now;
		public static float unscaledTime => (float)unscaled;
		public static float realtimeSinceStartup => (float)unscaled;
		public static int frameCount => frames;
	}

	public static class Application
	{
		static string Temp(string n) => Path.Combine(Path.GetTempPath(), "unity-stand-in", n);
		/// <summary>
		/// Always true here, whereas Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static int targetFrameRate;
		public static string dataPath = Temp("Data"), persistentDataPath = Temp("Persistent");
		/// <summary>
		/// Only records the name in Engine.pending instead of loading the scene as Unity does.
		/// </summary>
		public static void LoadLevel(string name) => Engine.pending = name;
		/// <summary>
		/// Only logs the link, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Engine.log("OpenURL " + url);
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> cache;
		static string File_ => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, int> D => cache ??= File.Exists(File_) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(File_)) : new Dictionary<string, int>();
		public static void Save() { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(File_, JsonSerializer.Serialize(D)); }
		/// <summary>
		/// Writes the file on every SetInt, whereas Unity writes on Save or on quit.
		/// </summary>
		public static void SetInt(string key, int value) { D[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out int v) ? v : defaultValue;
		public static bool HasKey(string key) => D.ContainsKey(key);
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			string f = Path.Combine(AppContext.BaseDirectory, "Resources", path), dir = Path.GetDirectoryName(f);
			var hits = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(f) + ".*") : new string[0];
			return hits.Length == 0 ? null : new TextAsset { name = Path.GetFileName(f), text = File.ReadAllText(hits[0]) };
		}
		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public static class Debug
	{
		public static void LogError(object message) => Engine.log("Error: " + message);
		public static bool isDebugBuild => false;	// the host plays a release build
		/// <summary>
		/// Does nothing, where Unity pauses the editor.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
	}

	public struct Touch
	{
		public Vector2 position;
	}
	public enum KeyCode { Space = 32 }

	public static class Input
	{
		static Touch[] touchList = new Touch[0];
		static HashSet<KeyCode> next = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static bool touchSupported { get; set; }
		public static int touchCount => touchList.Length;
		public static Touch GetTouch(int index) => touchList[index];
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static void PressKey(KeyCode key) => next.Add(key);
		internal static void NextFrame() { (down, next) = (next, down); next.Clear(); }
		internal static void Reset() { next.Clear(); down.Clear(); mousePosition = Vector3.zero; touchSupported = false; }
	}

	public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	public class ExecuteInEditMode : Attribute { }
	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
}
