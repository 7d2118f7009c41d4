// Stand-in for Unity (UnityEngine): the player's services: application, device info, log,
// frame clock, resources, asset bundles and downloads. The host feeds the clock
// (Time.Advance), reads the log (Debug.Logged) and the URLs the game opened
// (Application.OpenedURLs); downloads fail as offline.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsPlayer = 2,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		Android = 11,
	}

	public static class Application
	{
		// Host: the platform the game sees. A desktop player by default (keyboard and mouse
		// names for the pad input).
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;

		public static int targetFrameRate = -1;

		// Host: every URL the game asked to open, in order.
		public static readonly List<string> OpenedURLs = new List<string>();

		// Host: set when the game asks to quit.
		public static bool QuitRequested;

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
		}

		public static void Quit()
		{
			QuitRequested = true;
		}

		// Host: forgets the scene, the coroutines, the loaded resources, the clock, the input and
		// the records, as a fresh start of the player.
		public static void ResetPlayer()
		{
			foreach (GameObject obj in GameObject.scene.ToArray()) {
				Object.Destroy(obj);
			}
			GameObject.scene.Clear();
			MonoBehaviour.reset_all();
			Resources.reset_all();
			Time.reset_all();
			Input.reset_all();
			Font.RequestedText.Clear();
			Font.Loaded.Clear();
			OpenedURLs.Clear();
			QuitRequested = false;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return "Stand-in OS"; }
		}

		public static string graphicsDeviceName
		{
			get { return "Stand-in graphics"; }
		}

		// -1: the level can't be told, as Unity answers on a machine without a battery.
		public static float batteryLevel
		{
			get { return -1f; }
		}
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2,
	}

	public enum FullScreenMovieScalingMode
	{
		AspectFill = 2,
		Fill = 3,
	}

	// Vibration and movies: accepted and ignored.
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return false;
		}

		public static void Vibrate()
		{
		}
	}

	public static class Debug
	{
		// Host: receives every logged line; errors start with "Error: ".
		public static event Action<string> Logged;

		public static void Log(object message)
		{
			Action<string> h = Logged;
			if (h != null) {
				h(message == null ? "Null" : message.ToString());
			}
		}

		public static void LogError(object message)
		{
			Action<string> h = Logged;
			if (h != null) {
				h("Error: " + (message == null ? "Null" : message.ToString()));
			}
		}
	}

	// The frame clock: the host advances it once a frame; all values are in seconds of that clock.
	public static class Time
	{
		private static float cur_time;
		private static float delta;
		private static float real_time;
		private static int frames;

		public static float time
		{
			get { return cur_time; }
		}

		public static float deltaTime
		{
			get { return delta; }
		}

		public static float realtimeSinceStartup
		{
			get { return real_time; }
		}

		public static int frameCount
		{
			get { return frames; }
		}

		// Host: starts the next frame, dt seconds after the last one.
		public static void Advance(float dt)
		{
			delta = dt;
			cur_time += dt;
			real_time += dt;
			frames++;
		}

		internal static void reset_all()
		{
			cur_time = 0;
			delta = 0;
			real_time = 0;
			frames = 0;
		}
	}

	public class AsyncOperation
	{
	}

	// Loads from the game's Resources folder copied beside the build output. A name is a path
	// without extension; .png gives a Texture2D, .ttf/.otf/.fontsettings a Font,
	// .fbx/.prefab/.obj a model GameObject (not in the scene). Anything else, or no file: null.
	public static class Resources
	{
		// Host: the folder read; the build output's Resources/ by default.
		public static string RootPath = AppContext.BaseDirectory + "Resources/";

		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object obj;
			if (path == null) {
				return null;
			}
			if (cache.TryGetValue(path, out obj) && !obj.destroyed) {
				return obj;
			}
			obj = load_file(path);
			if ((object)obj != null) {
				cache[path] = obj;
			}
			return obj;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path) as T;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			string key = null;
			foreach (KeyValuePair<string, Object> kv in cache) {
				if (ReferenceEquals(kv.Value, assetToUnload)) {
					key = kv.Key;
					break;
				}
			}
			if (key != null) {
				cache.Remove(key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		internal static void reset_all()
		{
			cache.Clear();
		}

		private static Object load_file(string path)
		{
			string dir = Path.Combine(RootPath, Path.GetDirectoryName(path) ?? "");
			string base_name = Path.GetFileName(path);
			if (!Directory.Exists(dir) || base_name.Length == 0) {
				return null;
			}
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			// An exact name first, then one that differs only in case.
			for (int pass = 0; pass < 2; pass++) {
				StringComparison cmp = pass == 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
				foreach (string file in files) {
					if (!string.Equals(Path.GetFileNameWithoutExtension(file), base_name, cmp)) {
						continue;
					}
					Object obj = make_asset(file, Path.GetFileNameWithoutExtension(file));
					if ((object)obj != null) {
						return obj;
					}
				}
			}
			return null;
		}

		private static Object make_asset(string file, string name)
		{
			switch (Path.GetExtension(file).ToLowerInvariant()) {
			case ".png":
				Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				tex.LoadImage(File.ReadAllBytes(file));
				tex.name = name;
				return tex;
			case ".ttf":
			case ".otf":
			case ".fontsettings":
				Font font = new Font();
				font.name = name;
				return font;
			case ".fbx":
			case ".prefab":
			case ".obj":
				GameObject model = new GameObject(name, false);
				Animation anim = model.AddComponent<Animation>();
				anim.clip = new AnimationClip();
				anim.clip.name = name;
				return model;
			}
			return null;
		}
	}

	// Bundles cannot be read here: a file that exists opens, and holds no assets.
	public class AssetBundle : Object
	{
		public static AssetBundle LoadFromFile(string path)
		{
			if (path == null || !File.Exists(path)) {
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = Path.GetFileName(path);
			return bundle;
		}

		public Object LoadAsset(string name)
		{
			return null;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	// No network here: every request is done at once and failed.
	public class WWW : IDisposable
	{
		private readonly string url;

		public WWW(string url)
		{
			this.url = url;
		}

		public static string EscapeURL(string s)
		{
			return System.Net.WebUtility.UrlEncode(s);
		}

		public bool isDone
		{
			get { return true; }
		}

		public float progress
		{
			get { return 1f; }
		}

		public string error
		{
			get { return "offline: " + url; }
		}

		public byte[] bytes
		{
			get { return new byte[0]; }
		}

		public int bytesDownloaded
		{
			get { return 0; }
		}

		public string text
		{
			get { return ""; }
		}

		public void Dispose()
		{
		}
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}
}
