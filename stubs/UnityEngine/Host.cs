// A stand-in for the Unity engine, not the engine: time, input and screen are values that the
// host (the example) sets and the scripts read; levels, saved preferences and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, deltaTime, fixedDeltaTime = 0.02F;
		internal static float levelLoadTime;
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<string> buttons = new HashSet<string>();
		public static HashSet<string> keysDown = new HashSet<string>();
		public static Touch[] touches = new Touch[0];
		public static Vector3 acceleration;
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
		public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }
		public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
	}

	public static class Screen
	{
		public static int width = 960, height = 640;
	}

	public static class Application
	{
		public static string loadedLevelName { get; private set; }

		/// <summary>Empties the scene and restarts timeSinceLevelLoad; the host then builds the level.</summary>
		public static void LoadLevel(string name)
		{
			GameObject.scene.Clear();
			Time.levelLoadTime = Time.time;
			loadedLevelName = name;
		}
	}

	/// <summary>Kept in memory; Save writes them to PlayerPrefs.txt in the working folder, read back at first use.</summary>
	public static class PlayerPrefs
	{
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> prefs;

		static Dictionary<string, int> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1]))
						: new Dictionary<string, int>();
				}
				return prefs;
			}
		}

		public static int GetInt(string key) { int v; return Prefs.TryGetValue(key, out v) ? v : 0; }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void DeleteAll() { Prefs.Clear(); }
		public static void Save() { File.WriteAllLines(file, Prefs.Select(kv => kv.Key + "=" + kv.Value)); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}
