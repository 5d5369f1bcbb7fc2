// Stand-in for Unity's runtime services: Time, Application, QualitySettings, Debug, Input,
// PlayerPrefs (kept in a plain text file) and Resources (files beside the program). Unity itself
// cannot be had here.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// 1/60 s times timeScale, set at the start of each frame.
		/// </summary>
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get; set; } = 1f;
	}

	public enum RuntimePlatform
	{
		LinuxPlayer,
		Android,
		IPhonePlayer
	}

	public enum SystemLanguage
	{
		ChineseSimplified,
		ChineseTraditional,
		Czech,
		Danish,
		Dutch,
		English,
		Finnish,
		French,
		German,
		Hungarian,
		Indonesian,
		Italian,
		Japanese,
		Korean,
		Norwegian,
		Polish,
		Portuguese,
		Romanian,
		Russian,
		Spanish,
		Swedish,
		Thai,
		Turkish,
		Vietnamese
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }

		/// <summary>
		/// From the environment variable UNITY_PLATFORM, LinuxPlayer when unset.
		/// </summary>
		public static RuntimePlatform platform {
			get {
				RuntimePlatform platform;
				return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out platform) ? platform : RuntimePlatform.LinuxPlayer;
			}
		}

		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static void OpenURL(string url)
		{
			Console.WriteLine("open " + url);
		}

		/// <summary>
		/// Ends the start program after the current command.
		/// </summary>
		public static void Quit()
		{
			Engine.HasQuit = true;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		/// <summary>
		/// Escape is down for the one frame after the host's Back.
		/// </summary>
		public static bool GetKeyDown(KeyCode key)
		{
			return key == KeyCode.Escape && Engine.escapeDown;
		}
	}

	/// <summary>
	/// Saved to a text file on each Set: the path comes from the environment variable PLAYERPREFS,
	/// by default a file in the user's home.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedPath;

		private static string FilePath {
			get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".playerprefs"); }
		}

		private static Dictionary<string, string> Values {
			get {
				if (values == null || loadedPath != FilePath) {
					loadedPath = FilePath;
					values = new Dictionary<string, string>();
					if (File.Exists(loadedPath)) {
						foreach (string line in File.ReadAllLines(loadedPath)) {
							string[] pair = line.Split('\t', 2);
							if (pair.Length == 2)
								values[pair[0]] = pair[1];
						}
					}
				}
				return values;
			}
		}

		private static void Save()
		{
			var lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
				lines.Add(pair.Key + "\t" + pair.Value);
			string folder = Path.GetDirectoryName(Path.GetFullPath(loadedPath));
			Directory.CreateDirectory(folder);
			File.WriteAllLines(loadedPath, lines);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			int value;
			return Values.TryGetValue(key, out string text) && int.TryParse(text, out value) ? value : 0;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString());
		}

		public static string GetString(string key)
		{
			return Values.TryGetValue(key, out string text) ? text : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		internal TextAsset(string text)
		{
			this.text = text;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Reads Resources/path.xml beside the program; null when it is absent.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
			if (typeof(T) != typeof(TextAsset) || !File.Exists(file))
				return null;
			return (T)(Object)new TextAsset(File.ReadAllText(file));
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Only here so that the namespace exists.
	/// </summary>
	public interface ILocalUser
	{
	}
}
